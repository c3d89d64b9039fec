using System;
using System.Runtime.InteropServices;
using Agilent.RapidControl.DataInterfaces;
using Agilent.RapidControl.Types;

namespace Agilent.RapidControl.ControlInterfaces
{
  /// <summary>
  /// Delegate for a log error event. This delegate handles the event of
  /// logging an error with AcqWork (to log the AcqWork error file).
  /// </summary>
  [ComVisible(false)]
  public delegate void LogErrorEventHandler(ELogErrorCodes errorCode, string errorMessage, string ENerrorMessage);

  /// <summary>
  /// Delegate for a device ready state event.
  /// </summary>
  [ComVisible(false)]
  public delegate void ReadyStateEventHandler(EDeviceReadyStates state);

  /// <summary>
  /// Delegate for a mass spec data event.
  /// </summary>
  public delegate void MassSpecDataEventHandler(object sender, MassSpecDataEventArgs eventArgs);

  /// <summary>
  /// Delegate for a device run state event. It is not visible to COM, so only managed callers can
  /// subscribe.
  /// </summary>
  [ComVisible(false)]
  public delegate void RunStateEventHandler(EDeviceRunStates state);

    /// <summary>
    /// Delegate for a basic state info changed event.
    /// </summary>
    [ComVisible(false)]
    public delegate void StateInfoChangedEventHandler(IRCBasicStateInfos newStateInfos);

  /// <summary>
  /// All information between AcqWork (ACQProcess notification) and the RC instrument
  /// go through the events defined below. For example; LogError(.C++,managed), DeviceNotification(.C++,managed),
  /// DriverRequest(IRCControlIFBaseEvents,IRCDriverEvents, .Managed,C++ Proxy,C++ Support),
  /// RCSharedConsoleEvents, ACQProcessEvents, ID2LCDeviceEvents, SampleContainerDeviceEvents.
  /// </summary>
  [ComVisible(false)]
  public interface IRCControlIFBaseEvents: IRCIFBase
  {      
    // Events
    event LogErrorEventHandler LogError;
    /// <summary>
    /// Raised by a device to send a notification to AcqWork. The handler type is declared
    /// elsewhere.
    /// </summary>
    event DeviceNotificationEventHandler DeviceNotification;
    /// <summary>
    /// Raised by a device to send a request to AcqWork. The handler type is declared elsewhere.
    /// </summary>
    event DriverRequestEventHandler DriverRequest;
  }
}
