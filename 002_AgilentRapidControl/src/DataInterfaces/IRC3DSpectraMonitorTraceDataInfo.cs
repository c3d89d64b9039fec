/*
 * Extends monitor trace data info with X and Z axis titles, an X-axis multiplier, a 3D data type
 * and value annotations. An instance can be returned wherever IRCMonitorTraceDataInfo is, as in
 * GetSpectraMonitorTraceData.
 */
using System;
using System.Runtime.InteropServices;
using Agilent.RapidControl.Types;

namespace Agilent.RapidControl.DataInterfaces
{
  [Guid("86E95FE1-29E3-4980-9643-FFDAF6D85B8F")]
  [InterfaceType(ComInterfaceType.InterfaceIsDual)]
  [ComVisible(true)]
  public interface IRC3DSpectraMonitorTraceDataInfo : IRCMonitorTraceDataInfo
  {
    string XAxisTitle { get; set; }
    double XAxisMult { get; set; }
    string ZAxisTitle { get; set; }
    E3DMonitorTraceDataType DataType { get; set; }
    IRCValueAnnotationBase[] Annotations { get; set; }
  }
}
