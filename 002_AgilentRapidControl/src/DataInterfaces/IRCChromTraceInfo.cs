/*
 * Describes a chromatic trace with multi-channel, integrable and equidistant flags, plus an
 * obsolete ChemStation info link.
 */
using System;
using System.Runtime.InteropServices;

namespace Agilent.RapidControl.DataInterfaces
{
  [Guid("087ED3F9-6CED-4934-A1EA-6DC59FE2DC8F")]
  [InterfaceType(ComInterfaceType.InterfaceIsDual)]
  [ComVisible(true)]
  public interface IRCChromTraceInfo : IRCTraceInfoBase
  {
    /// <summary>
    /// The name is spelled with three n's. Dual-interface clients bind to it as written, so
    /// renaming it would break them.
    /// </summary>
    bool WantMultiChannnel { get; set; }
    bool IsIntegrable { get; set; }
    bool IsEquidistant { get; set; }

    [Obsolete("This property is obsolete and should not be used. Use IRCTraceInfoEx on the implementation of IRCChromTraceInfo instead.")]
    IRCChemStationTraceInfo ChemStationTraceInfo { get; set; }
  }
}
