using System;
using System.Runtime.InteropServices;

using Agilent.RapidControl.Types;

namespace Agilent.RapidControl.ControlInterfaces
{
  /// <summary>
  /// This interface enables calls into the Post Sequence Phase (of an Autosampler, for example).    
  /// </summary>
  [Guid("278F3C2F-28EC-42ba-AC16-2C1417956463")]
  [InterfaceType(ComInterfaceType.InterfaceIsDual)]
  [ComVisible(true)]
  public interface IRCControlPostSequencePhase : IRCControlIFBase
  {
    /// <summary>
    /// This method is used when calling into a managed device (but is a non-blocking) method.
    /// For example, this instructs an autosampler to initialize for the post-sequence phase.
    /// </summary>
    void InitializeDeviceForPostSequencePhase();

    /// <summary>
      /// Checks if the device is initialized for the post-sequence phase.
    /// </summary>
    /// <returns></returns>
    bool IsDeviceInitializedForPostSequencePhase();

    /// <summary>
    /// Step 3 in the PostSequence Phase for managed devices.
    /// </summary>
    void PerformPostSequencePhase();

    /// <summary>
    /// Step 4 in the PostSequence phase for managed devices.
    /// </summary>
    /// <returns></returns>
    bool IsPostSequencePhaseComplete();

  }
}
