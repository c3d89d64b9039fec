using System;
using System.Runtime.InteropServices;
using Agilent.RapidControl.DataInterfaces;

namespace Agilent.RapidControl.ControlInterfaces
{
    /// <summary>
  /// This interface is used when the device support the monitoring of characteristic values.
    /// </summary>
  [Guid("4F74972E-1011-41b4-A801-293E0143B180")]
  [InterfaceType(ComInterfaceType.InterfaceIsDual)]
  [ComVisible(true)]
  public interface IRCControlMonitorTrace : IRCControlIFBase
  {
    /// <summary>
      /// Gets the monitor trace data.
    /// </summary>
    /// <param name="traceNumber">Any traces must be sent with a positive trace index.</param>
    /// <param name="signalInfo">Contains Monitor trace information on how to use/store the data.</param>
    /// <param name="time">Contains the sent time samples in seconds.</param>
    /// <param name="data">Contains the trace data.</param>
    void GetMonitorTraceData(int traceNumber, out IRCMonitorTraceDataInfo signalInfo, [MarshalAs(UnmanagedType.SafeArray)] out double[] time,
                                 [MarshalAs(UnmanagedType.SafeArray)] out double[] data);
  }
}
