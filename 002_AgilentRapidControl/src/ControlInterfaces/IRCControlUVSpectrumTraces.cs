using System;
using System.Runtime.InteropServices;
using Agilent.RapidControl.DataInterfaces;

namespace Agilent.RapidControl.ControlInterfaces
{
  /// <summary>
  /// This interface sends Uv Spectrum Traces.
  /// </summary>
  [Guid("2029D867-B195-4c12-AFC3-A4AAEB5827BF")]
  [InterfaceType(ComInterfaceType.InterfaceIsDual)]
  [ComVisible(true)]
  public interface IRCControlUVSpectrumTraces : IRCControlIFBase
  {
    /// <summary>
    /// Called by ACQWork to get the next chunk of Uv Spectrum Trace data.
    /// </summary>
    /// <param name="traceNumber">The Uv Spectrum trace. A positive value is used.</param>
    /// <param name="UVSpectraArray">Returns the spectra.</param>
    /// <param name="traceDataInfo">Returns information about the last data chunk, cf. <see cref="IRCUVSpectrumTraceDataInfo"/></param>
    void GetUVSpectrumRunTraceData(int traceNumber, [MarshalAs(UnmanagedType.SafeArray)] out IRCUVSpectra[] UVSpectraArray,
                                   out IRCUVSpectrumTraceDataInfo traceDataInfo);

    /// <summary>
    /// Gets the start offset of the Uv Spectrum Trace.
    /// </summary>
    /// <param name="traceNumber">The Uv Spectrum trace. A positive value is used.</param>
    /// <param name="offSetTime">The start time of the trace in seconds.</param>
    void GetUVSpectrumRunTraceDataStartOffset(int traceNumber, out double offSetTime);
  }
}
