using System;
using System.Runtime.InteropServices;

using Agilent.RapidControl.DataInterfaces;

namespace Agilent.RapidControl.ControlInterfaces
{ 
  /// <summary>
    /// This interface sends Post Run Uv Spectrum Traces.
  /// </summary>
  [Guid("3C09C7A5-53B6-4735-A942-0F79F76540E1")]
  [InterfaceType(ComInterfaceType.InterfaceIsDual)]
  [ComVisible(true)]
  public interface IRCControlPostUVSpectrumTraces : IRCControlIFBase
  {
    /// <summary>
    /// Called by ACQWork to get the next chunk of Post Run Uv Spectrum Trace data.
    /// </summary>
    /// <param name="traceNumber">The Post Run Uv Spectrum trace. A positive value is used.</param>
    /// <param name="UVSpectraArray">Returns the data in an type defined by the trace definition (AU, mAU, etc.).</param>
    /// <param name="traceDataInfo">Returns information about the last data chunk, cf. <see cref="IRCUVSpectrumTraceDataInfo"/></param>
    void GetUVSpectrumPostRunTraceData(int traceNumber, [MarshalAs(UnmanagedType.SafeArray)] out IRCUVSpectra[] UVSpectraArray,
                                       out IRCUVSpectrumTraceDataInfo traceDataInfo);
  }
}
