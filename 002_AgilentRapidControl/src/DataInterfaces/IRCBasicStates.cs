/*
 * Read-only snapshot of a device's ready, error, connection and run states. ReadyStateEventHandler
 * and RunStateEventHandler each report one of these enum types on its own.
 */
using System;
using System.Runtime.InteropServices;
using Agilent.RapidControl.Types;

namespace Agilent.RapidControl.DataInterfaces
{
  [Guid("2D8CE235-612F-4c2e-B0B6-A5431278FB8C")]
  [InterfaceType(ComInterfaceType.InterfaceIsDual)]
  [ComVisible(true)]
  public interface IRCBasicStates
  {
    EDeviceReadyStates ReadyState { get; }
    EDeviceErrorStates ErrorState { get; }
    EDeviceConnectionStates ConnectionState { get; }
    EDeviceRunStates RunState { get; }
  }
}
