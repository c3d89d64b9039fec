/*
 * Obsolete trace identification by signal index, signal ID and storage name. It is still reachable
 * through the obsolete ChemStationTraceInfo properties of aux and chromatic trace info.
 */
using System;
using System.Runtime.InteropServices;

namespace Agilent.RapidControl.DataInterfaces
{
  [Obsolete("This interface has been replaced with IRCTraceInfoEx")]
  [Guid("0870B71C-9371-40e6-86D5-72DF47A6406F")]
  [InterfaceType(ComInterfaceType.InterfaceIsDual)]
  [ComVisible(true)]
  public interface IRCChemStationTraceInfo
  {
    int SignalIndex { get; set; }
    string SignalID { get; set; }
    string StorageName { get; set; }
  }
}
