using System;
using System.Runtime.InteropServices;
using Agilent.RapidControl.DataInterfaces;
using Agilent.RapidControl.Types;

namespace Agilent.RapidControl.ControlInterfaces
{
  /// <summary>
  /// This interface provides notifications of the running device activity state.
  ///</summary>
  [Guid("1C673DF3-38AB-4ead-BABB-8FA332FCFB5E")]
  [InterfaceType(ComInterfaceType.InterfaceIsDual)]
  [ComVisible(true)]
  public interface IRCControlDeviceActivityState
  {
      /// <summary>
     /// Sets the device activity state.
     /// This is called after (CRCDemo::Run() returns) RunHasBeenTriggered() (usually
     /// at the same time as NotifyRun(eDRSStart).
     /// </summary>
     /// <param name="eState">Determines the device activity state.
     /// This enumeration type tells the device whether or not the status
     /// strings of the device (model) and the running device should have an influence on the ACQ Process.
     /// or more generally, what should be displayed on the ACQ console status sheet.
     /// Even though a running device might enter an error state, for example, the ACQ process should not be stopped.
     /// For example, the CMicroDegas::Run() can return the state eRCDASQueued, so the running device
     /// (model) status strings should not be succeeded on the ACQ console status sheet. 
     /// (eRCDASRunning) and newStateInformation. When (and only when) this state is eRCDASNormal,
     /// the status strings are shown on the ACQ Console status sheet of the Console UI.</param>
    void SetDeviceActivityState(ERCDeviceActivityState eState);
  }
}
