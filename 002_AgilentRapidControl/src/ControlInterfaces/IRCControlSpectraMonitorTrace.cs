using System;
using System.Runtime.InteropServices;
using Agilent.RapidControl.DataInterfaces;

namespace Agilent.RapidControl.ControlInterfaces
{
  /// <summary>
  /// This interface is used when the device supports the monitoring of spectra.
  /// </summary>
  [Guid("58A5C3B1-B4AA-4679-85A8-C78024CF8026")]
  [InterfaceType(ComInterfaceType.InterfaceIsDual)]
  [ComVisible(true)]
  public interface IRCControlSpectraMonitorTrace : IRCControlIFBase
  {
    /// <summary>
    /// Gets the spectra monitor trace data.
    /// </summary>
    /// <param name="traceNumber">Any traces must be sent with a positive trace index.</param>
    /// <param name="signalInfo">Contains Monitor trace information on how to use/store the data.</param>
    /// <param name="data">Contains the spectra.</param>
    void GetSpectraMonitorTraceData(int traceNumber, out IRCMonitorTraceDataInfo signalInfo,
                                    [MarshalAs(UnmanagedType.SafeArray)] out IRCMonitoringSpectra[] data);
  }
}
