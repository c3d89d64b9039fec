/*
 * Holds the EndOfData flag that is returned with each aux trace chunk from GetAuxPostRunTraceData.
 */
using System;
using System.Runtime.InteropServices;

namespace Agilent.RapidControl.DataInterfaces
{
  [Guid("DA2CB4F8-3026-4fee-84AB-A9BE54F08A83")]
  [InterfaceType(ComInterfaceType.InterfaceIsDual)]
  [ComVisible(true)]
  public interface IRCAuxTraceDataInfo
  {
    bool EndOfData { get; set; }
  }
}
