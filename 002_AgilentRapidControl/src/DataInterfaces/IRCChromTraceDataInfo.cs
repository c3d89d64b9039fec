/*
 * Holds the EndOfData flag that is returned alongside each chunk from GetChromTraceData and
 * GetChromPostRunTraceData.
 */
using System;
using System.Runtime.InteropServices;

namespace Agilent.RapidControl.DataInterfaces
{
  [Guid("D96E7B09-D2E6-4024-B54A-02DE134F6C8C")]
  [InterfaceType(ComInterfaceType.InterfaceIsDual)]
  [ComVisible(true)]
  public interface IRCChromTraceDataInfo
  {
    bool EndOfData { get; set; }
  }
}
