using System;
using System.Runtime.InteropServices;

namespace Agilent.RapidControl.ControlInterfaces
{
  /// <summary>
  /// This interface provides deviceGroup runtime    
  /// </summary>
  [Guid("99B5B291-67B6-41e1-8EF9-FCFAA3F2CB85")]
  [InterfaceType(ComInterfaceType.InterfaceIsDual)]
  [ComVisible(true)]
  public interface IRCControlDeviceGroupRuntime : IRCControlIFBase
  {

    /// <summary>
    /// This method sets the device runtime.
    /// </summary>
    void SetDeviceRuntime(Double deviceRuntime);


  }
}
