/*
 * Adds X-axis and slice-axis titles and multipliers to UV spectrum trace run info, and also lists
 * IRCTraceRunInfoBase directly among its bases.
 */
using System;
using System.Runtime.InteropServices;

namespace Agilent.RapidControl.DataInterfaces
{
  [Guid("146EC93C-96D4-454a-B190-AA3B806FAF69")]
  [InterfaceType(ComInterfaceType.InterfaceIsDual)]
  [ComVisible(true)]
  public interface IRC3DUVSpectrumTraceRunInfo : IRCUVSpectrumTraceRunInfo, IRCTraceRunInfoBase
  {
    string XAxisTitle { get; set; }
    double XAxisMult { get; set; }
    string SliceAxisTitle { get; set; }
    double SliceAxisMult { get; set; }
  }
}
