using System;
using System.Runtime.InteropServices;

using Agilent.RapidControl.Types;

namespace Agilent.RapidControl.ControlInterfaces
{
  /// <summary>
  /// This class provides Post-Run Acquisition Support for an instrument which uses it.
    /// </summary>
  [Guid("2DA7BF51-F26F-4abb-B2AB-466784908B93")]
  [InterfaceType(ComInterfaceType.InterfaceIsDual)]
  [ComVisible(true)]
  public interface IRCControlPostRunSupport: IRCControlIFBase
  {

    /// <summary>
    /// This method is used when calling into the managed Device code indicating
    /// that the main run has finished and AcqWork is gathering the responses
    /// of the detectors. This call does not go into a blocking mode.
    /// </summary>
    void StartPostRunACQ();
  }
}
