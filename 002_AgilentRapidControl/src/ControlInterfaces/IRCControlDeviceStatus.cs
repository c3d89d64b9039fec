using System;
using System.Runtime.InteropServices;

namespace Agilent.RapidControl.ControlInterfaces
{
  /// <summary>
  /// This class provides access to retrieving a device's status.
  /// </summary>
  [Guid("811AA8AD-CE71-40eb-863A-B4C3DF2BFFE7")]
  [InterfaceType(ComInterfaceType.InterfaceIsDual)]
  [ComVisible(true)]
  public interface IRCControlDeviceStatus : IRCControlIFBase
  {
    /// <summary>
    /// Gethers the device status.
    /// </summary>
    /// <param name="xmlStatus">The device status (using <see cref="Agilent.RapidControl.DataInterfaces.IRCStatusResult"/>).
    /// For example, running cycles and/or running s steps, pump solvent levels, etc.) The XML is a string
    /// representation of an RCStatusResult to a description for a specific device.
    /// This should be called periodically (about once per second)
    /// from the ACQ console as long as the console is running. The status result is displayed
    /// on a status sheet on the ACQ console. The information is appended without any delimiter to
    /// the ACQ process status line (below the NT line). Should no information be available, an empty string
    /// should be provided.</param>
    void GetDeviceStatus(out string xmlStatus);
  }
}
