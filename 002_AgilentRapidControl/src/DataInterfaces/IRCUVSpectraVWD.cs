namespace Agilent.RapidControl.DataInterfaces
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// The IRCUVSpectraVWD is the interface to allow a driver to
    /// send specific UV Spectra injection information to the core software.  This
    /// object is used typically in the ReceiveSpectraUpdate command.
    /// </summary>
    [ComVisible(true)]
    [Guid("DFB3DE25-E317-48a1-9471-BDA124C466DC")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCUVSpectraVWD: IRCUVSpectra
    {
        /// <summary>
        /// The device will set the exposure time of the
        /// UV spectra.
        /// </summary>
        [DispId(8)]
        double ExposureTime
        {
            get;
            // Exposure time for this spectrum.
            set;
        }
    }
}
