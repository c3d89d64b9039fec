/*
 * Wraps a single integer signal association so that IRCChromTraceRunInfo can expose it as a
 * settable COM object.
 */
using System;
using System.Runtime.InteropServices;

namespace Agilent.RapidControl.DataInterfaces
{
  [Guid("AA1C1D40-0D05-42d3-B66E-69B19863F3E1")]
  [InterfaceType(ComInterfaceType.InterfaceIsDual)]
  [ComVisible(true)]
  public interface IRCChromTraceRunInfoSignalAssociation
  {
    int SignalAssociation { get; set; }
  }
}
