using System;
using System.Runtime.InteropServices;
using Agilent.RapidControl.DataInterfaces;

namespace Agilent.RapidControl.ControlInterfaces
{
    /// <summary>
  /// This interface sends Post Run Detector Traces (Aux traces) to ACQWork
    /// </summary>
  [Guid("A8009F1C-04FE-412f-BA0B-93827A4A7A6A")]
  [InterfaceType(ComInterfaceType.InterfaceIsDual)]
  [ComVisible(true)]
  public interface IRCControlPostAuxTraces : IRCControlAuxTraces
  {
    /// <summary>
    /// Called by ACQWork to get the next chunk of Post Run Detector Trace data.
    /// </summary>
    /// <param name="traceNumber">The Post Run Detector trace. A positive value is used.</param>
    /// <param name="time">Returns the time array in seconds.</param>
    /// <param name="data">Returns the data in an type defined by the trace definition (AU, mAU, etc.).</param>
    /// <param name="traceDataInfo">Returns information about the last data chunk, cf. <see cref="IRCAuxTraceDataInfo"/></param>
    void GetAuxPostRunTraceData(int traceNumber, [MarshalAs(UnmanagedType.SafeArray)] out double[] time, [MarshalAs(UnmanagedType.SafeArray)] out double[] data,
                                 out IRCAuxTraceDataInfo traceDataInfo);

  }
}
