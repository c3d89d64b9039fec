using System;
using System.Runtime.InteropServices;

namespace Agilent.RapidControl.ControlInterfaces
{
  /// <summary>
  /// This class provides access to extending a run (when peak rate based integration extends the length of a run).
  /// </summary>
  [Guid("F8777A9E-BDA0-485d-9191-BBA442AAFD3C")]
  [InterfaceType(ComInterfaceType.InterfaceIsDual)]
  [ComVisible(true)]
  public interface IRCControlExtendRun : IRCControlIFBase
  {
     /// <summary>
     /// Set this value to Agilent AcqWork to extend the run because peak rate based integration requires a longer run than the instrument methodence requires.
     /// </summary>
     /// <param name="extendTime">Time to extend the run in milliseconds.</param>
     void ExtendRun(double extendTime);
  } 
}
