using System;
using System.Runtime.InteropServices;
using Agilent.RapidControl.DataInterfaces;

namespace Agilent.RapidControl.ControlInterfaces
{
    /// <summary>
  /// This interface is used when the device supports sending Post Run Chromatic Traces (like a 2 or 3 Wavelength DAD)
    /// </summary>
  [Guid("8F69E1A2-ADF9-4cf2-8BAC-9AA27EAD45B9")]
  [InterfaceType(ComInterfaceType.InterfaceIsDual)]
  [ComVisible(true)]
  public interface IRCControlPostChromTraces : IRCControlChromTraces
  {
    /// <summary>
    /// Called by ACQWork to get the next chunk of Post Run Chromatic Trace data.
    /// </summary>
    /// <param name="traceNumber">The Post Run Chromatic trace. A positive value is used. </param>
    /// <param name="time">Returns the time array in seconds.</param>
    /// <param name="chromData">Returns the data in an type defined by the trace definition (AU, mAU, etc.).</param>
    /// <param name="traceDataInfo">Returns information about the last data chunk, cf. <see cref="IRCChromTraceDataInfo"/></param>
    void GetChromPostRunTraceData(int traceNumber, [MarshalAs(UnmanagedType.SafeArray)] out double[] time, [MarshalAs(UnmanagedType.SafeArray)] out double[] chromData,
                                    out IRCChromTraceDataInfo traceDataInfo);

    /// <summary>
    /// Address the questions to the Post-Run Chromatic Trace (PostRun Uv Spectrum Trace) for which the offsetTime has to be retrieved in complete seconds.
    /// If the Post-Run Chromatic Trace is an EP Trace, the EP Waveform Storage Modes eLateEPData and eEarlyAndLateEPData will be supported in the Console.
    /// For these EP Waveform Storage Modes the start time of the EP Trace will typically not be the same with the start time of the Post-Run Chromatic Trace.
    /// <br></br>EP Offset time = offsetTime - seconds
    /// <br></br>If this method is not addressed and implemented the default value 0 (IRCControlChromTraces::GetChromTraceDataStartOffset()) will be returned with a warning.
    /// The result of the incorrect setting for EP Waveform Storage or Alignment which is not equal to eRetentionTimeAlignment could be:
    /// <li>no data in a trace for EP Waveform Storage Mode eLateEPData</li>
    /// <li>not all data in a trace for EP Waveform Storage Mode eEarlyAndLateEPData</li>
    /// If eChronologicalAlignment is not defined as Alignment, the post EP data might not update in the Data Display (AcqWorks).
    /// </summary>
    /// <param name="traceNumber">Any Post Run Chromatic Trace must be sent with a positive index.</param>
    /// <param name="offsetTime">The start time of the Post Run Chromatic Trace in <b>complete</b> seconds.</param>
    void GetChromPostRunTraceDataStartOffset(int traceNumber, out double offsetTime);
  }
}
