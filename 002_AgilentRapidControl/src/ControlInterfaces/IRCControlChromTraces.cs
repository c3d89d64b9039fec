using System;
using System.Runtime.InteropServices;
using Agilent.RapidControl.DataInterfaces;

namespace Agilent.RapidControl.ControlInterfaces
{
  /// <summary>
  /// This interface is used when the device supports sending Chromatic Traces.
  /// </summary>
  [Guid("D6B3AE4B-7AE4-4929-BC6D-ABCB6D2DA449")]
  [InterfaceType(ComInterfaceType.InterfaceIsDual)]
  [ComVisible(true)]
  public interface IRCControlChromTraces : IRCControlIFBase
  {
    /// <summary>
    /// Called by ACQWork to get the next chunk of Chromatic Trace data.
    /// </summary>
    /// <param name="traceNumber">The Chromatic trace. A positive value is used.</param>
    /// <param name="time">Returns the time array in seconds.</param>
    /// <param name="chromData">Returns the data in an type defined by the trace definition.</param>
    /// <param name="traceDataInfo">Returns information about the last data chunk, cf. <see cref="IRCChromTraceDataInfo"/></param>
    void GetChromTraceData(int traceNumber, [MarshalAs(UnmanagedType.SafeArray)] out double[] time, [MarshalAs(UnmanagedType.SafeArray)] out double[] chromData,
                           out IRCChromTraceDataInfo traceDataInfo);

    /// <summary>
    /// Gets the start offset of the Chromatic Trace.
    /// </summary>
    /// <param name="traceNumber">Any Chromatic Trace must be sent with a positive index.</param>
    /// <param name="offsetTime">The start time of the Chromatic Trace in seconds.</param>
    void GetChromTraceDataStartOffset(int traceNumber, out double offsetTime);
  }
}
