/*
 * Describes an aux trace on top of IRCTraceInfoBase. Its only added property is marked Obsolete,
 * so any use of that property is flagged as obsolete.
 */
using System;
using System.Runtime.InteropServices;

namespace Agilent.RapidControl.DataInterfaces
{
  [Guid("5F12F62A-86A5-44da-A411-10E1AAFC7390")]
  [InterfaceType(ComInterfaceType.InterfaceIsDual)]
  [ComVisible(true)]
  public interface IRCAuxTraceInfo : IRCTraceInfoBase
  {
    [Obsolete("This property is obsolete and should not be used. Use IRCTraceInfoEx on the implementation of IRCUVSpectrumTraceInfo instead.")]
    IRCChemStationTraceInfo ChemStationTraceInfo { get; set; }
  }
}
