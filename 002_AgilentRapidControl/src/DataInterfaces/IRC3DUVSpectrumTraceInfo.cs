/*
 * Adds a slice-axis title and multiplier to UV spectrum trace info, and also lists
 * IRCTraceInfoBase directly among its bases.
 */
using System;
using System.Runtime.InteropServices;

namespace Agilent.RapidControl.DataInterfaces
{
  [Guid("EC51375A-3107-46f4-8B6D-25F5D5313E84")]
  [InterfaceType(ComInterfaceType.InterfaceIsDual)]
  [ComVisible(true)]
  public interface IRC3DUVSpectrumTraceInfo : IRCUVSpectrumTraceInfo, IRCTraceInfoBase
  {
    string SliceAxisTitle { get; set; }
    double SliceAxisMult { get; set; }
  }
}
