using System;
using System.Runtime.InteropServices;

using Agilent.RapidControl.Types;

namespace Agilent.RapidControl.ControlInterfaces
{
  /// <summary>
  /// This interface enables reading the barcode with barcode readers (as device).
  /// </summary>
  [Guid("CA0E0EFA-00AC-4baa-9295-BBD9EA2CD84B")]
  [InterfaceType(ComInterfaceType.InterfaceIsDual)]
  [ComVisible(true)]
  public interface IRCControlReadSampleIdentifier : IRCControlIFBase
  {
    /// <summary>
    /// Reads the sample identifier of this barcode reader, takes that reader's default location address.
    /// </summary>
    /// <param name="sampleIdentifier"></param>
    void ReadSampleIdentifier(out string sampleIdentifier);

    /// <summary>
    /// Reads the sample identifier at the passed location address.
    /// </summary>
    /// <param name="sampleLocation">The sample location to read.</param>
    /// <param name="sampleIdentifier"></param>
    void ReadSampleIdentifierAt(string sampleLocation, out string sampleIdentifier);

    /// <summary>
    /// Gets the sample identifier for a user sample. If this is a physically readable device, the method
    /// performs a read operation (with an informal QC check afterwards). For non-readable devices,
    /// an empty method is called. The method takes the bar code reader's default location address.
    /// </summary>
    /// <param name="injectorID">ID for the handling instrument</param>
    /// <param name="sampleIdentifier"> sample ID at runtime</param>
    /// <param name="compareState"> State of comparison of sample ID at method setup and at runtime</param>
    void GetRuntimeSampleIdentifier( string injectorID, out string sampleIdentifier, out ESampleIdentifierCompareStates compareState);

  }
}
