using System;
using System.Runtime.InteropServices;
using Agilent.RapidControl.DataInterfaces;
using Agilent.RapidControl.Types;

namespace Agilent.RapidControl.ControlInterfaces
{
  /// <summary>
  /// This interface enables the control of a device run.
  /// </summary>
  [Guid("F463AFF5-241F-4b90-9825-12840302CA71")]
  [InterfaceType(ComInterfaceType.InterfaceIsDual)]
  [ComVisible(true)]
  public interface IRCControlRun : IRCControlIFBase, IRCControlBasicRunStatesEvents
  {
    /// <summary>
    /// Initializes the device for the run.
    /// </summary>
    /// <param name="flags">Initialization flags.</param>
    void InitializeDeviceForRun(IRCInitializeDeviceFlags flags);

    /// <summary>
    /// Checks if the device is initialized for the run.
    /// </summary>
    bool IsDeviceInitializedForRun();

    /// <summary>
    /// Downloads the method settings to the device.
    /// </summary>
    /// <param name="method">The method.</param>
    /// <param name="downloadInfo">Download information.</param>
    void DownloadSettings(string method, IRCDownloadInfo downloadInfo);

    /// <summary>
    /// Checks if the device is ready for injection.
    /// </summary>
    EDeviceReadyForInjection IsDeviceReadyForInjection();

    /// <summary>
    /// Notifies the device that the system is ready for the run.
    /// </summary>
    void SystemIsReadyForRun();

    /// <summary>
    /// Notifies the device that the run has been triggered.
    /// </summary>
    void RunHasBeenTriggered();

    /// <summary>
    /// Notifies the device that the acquisition is complete.
    /// </summary>
    void AcquisitionIsComplete();

    /// <summary>
    /// Checks if the device run is complete.
    /// </summary>
    bool IsDeviceRunComplete();
  }
}
