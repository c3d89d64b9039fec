/*
 * Run settings for a chromatic trace: acquire, integrable and equidistant flags, a run delay time,
 * and post-run acquisition and signal association settings held as sub-interfaces.
 */
using System;
using System.Runtime.InteropServices;

namespace Agilent.RapidControl.DataInterfaces
{
  [Guid("F8685D45-59B8-405f-879A-088E39C22880")]
  [InterfaceType(ComInterfaceType.InterfaceIsDual)]
  [ComVisible(true)]
  public interface IRCChromTraceRunInfo : IRCTraceRunInfoBase
  {
    bool Acquire { get; set; }
    bool IsIntegrable { get; set; }
    bool IsEquidistant { get; set; }
    double RunDelayTime { get; set; }
    IRCTraceRunInfoPostRunACQ PostRunACQ { get; set; }
    IRCChromTraceRunInfoSignalAssociation SignalAssociation { get; set; }
  }
}
