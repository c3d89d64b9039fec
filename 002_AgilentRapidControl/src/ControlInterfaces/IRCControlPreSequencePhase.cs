using System;
using System.Runtime.InteropServices;

using Agilent.RapidControl.Types;

namespace Agilent.RapidControl.ControlInterfaces
{
  /// <summary>
  /// This interface enables calls into the Pre-Sequence Phase (of an Autosampler, for example).    
  /// </summary>
  [Guid("DE321E71-E8C2-4038-8829-809A061C3BE1")]
  [InterfaceType(ComInterfaceType.InterfaceIsDual)]
  [ComVisible(true)]
  public interface IRCControlPreSequencePhase : IRCControlIFBase
  {
    /// <summary>
    /// This method is used when calling into a managed device (but is a non-blocking) method.
    /// For example, this instructs an autosampler to initialize for the pre-sequence phase.
    /// </summary>
    void InitializeDeviceForPreSequencePhase();

    /// <summary>
    /// Checks if the device is initialized for the pre-sequence phase.
    /// </summary>
    /// <returns></returns>
    bool IsDeviceInitializedForPreSequencePhase();

    /// <summary>
    /// Step 3 in the PreSequence Phase for managed devices.
    /// </summary>
    void PerformPreSequencePhase();

    /// <summary>
    /// Step 4 in the PreSequence phase for managed devices.
    /// </summary>
    /// <returns></returns>
    bool IsPreSequencePhaseComplete();

  }
}
