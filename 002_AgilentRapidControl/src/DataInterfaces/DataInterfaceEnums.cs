/*
 * Declares the COM-visible enumerations used by the data interfaces: driver data access mode and
 * scope, driver request results, an emission or excitation spectrum type, peak status codes and
 * vial status.
 */
using System;
using System.Runtime.InteropServices;

namespace Agilent.RapidControl.DataInterfaces
{
  [Guid("A9FD3FC2-56E4-48fb-A37D-D24FB7386900")]
  [ComVisible(true)]
  public enum EDriverDataMode
  {
    Read = 0,
    ReadWrite = 1,
  }

  [Guid("6C328AD0-B7F0-452c-90F2-72220AEF2975")]
  [ComVisible(true)]
  public enum EDriverDataScope
  {
    Global = 0,
    InstrumentLocal = 1,
    UserLocal = 2,
  }

  /// <summary>
  /// Unlike the other enums in this file, this one carries no Guid or ComVisible attribute.
  /// </summary>
  public enum EDriverRequestReturnValue
  {
    eSuccess = 0,
    eNotSupported = 1,
    eCurrentlyNotAvailable = 2,
  }

  [Guid("51409442-F76E-4ff5-8044-D7BCBBF29477")]
  [ComVisible(true)]
  public enum EFldSpectumType
  {
    Emission = 0,
    Excitation = 1,
  }

  /// <summary>
  /// The explicit, non-contiguous values are what cross the COM boundary, so existing members must
  /// not be renumbered.
  /// </summary>
  [Guid("C1EFDB2D-45FA-4235-93A2-076448F01536")]
  [ComVisible(true)]
  public enum EPeakStatus
  {
    Inflection_point_upslope = 4,
    Inflection_point_downslope = 6,
    Begin_of_peak = 9,
    Top_of_peak = 10,
    Valley = 13,
    End_of_peak = 14,
    Unknown = 15,
    Force_baseline = 16,
    Periodic = 80,
    All_in_peak = 81,
  }

  [Guid("153F9140-CFB9-4644-B088-83F234C2025E")]
  [ComVisible(true)]
  public enum ERCVialStatus
  {
    ASVialStatusNormal = 0,
    ASVialStatusSuccess = 1,
    ASVialStatusFail = 2,
  }
}
