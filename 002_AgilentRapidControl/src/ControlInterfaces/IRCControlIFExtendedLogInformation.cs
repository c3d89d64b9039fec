/*
 * Publishes the extended error-logging event LogError2 on a dual COM interface. Unlike
 * IRCControlIFBaseEvents, it inherits no base interface, so a device implements it separately.
 */
using System;
using System.Runtime.InteropServices;
using Agilent.RapidControl.DataInterfaces;
using Agilent.RapidControl.Types;

namespace Agilent.RapidControl.ControlInterfaces
{
  /// <summary>
  /// Provides the extended log error event.
  /// </summary>
  [Guid("80A559C8-41F3-40AA-A0AA-52BE002529AB")]
  [InterfaceType(ComInterfaceType.InterfaceIsDual)]
  [ComVisible(true)]
  public interface IRCControlIFExtendedLogInformation
    {
        event ControlLogError2EventHandler LogError2;
    }
}
