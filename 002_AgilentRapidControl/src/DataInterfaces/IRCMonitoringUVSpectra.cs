namespace Agilent.RapidControl.DataInterfaces
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// The IRCMonitorUVSpectra is the interface to allow a driver to
    /// send specific UV monitor spectra information to the core software.
    /// </summary>
    [ComVisible(true)]
    [Guid("68F44C12-F3B5-4d3d-A3D6-D426805813C3")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCMonitoringUVSpectra: IRCMonitoringSpectra
    {
        /// <summary>
        /// The device will set the time the spectra occured during chromatographic monitor
        /// acquisition.
        /// </summary>
        [DispId(1)]
        double Time
        {
            get;
            // Time within the monitor acquisition.
            set;
        }

        /// <summary>
        /// The device will set the start wavelength value for the UV monitor spectra.
        /// This start wavelength will correspond to index 0 for this spectra's array.
        /// </summary>
        [DispId(2)]
        double SpectrumWavelengthStart
        {
            get;
            // DataStream[0] is at this wavelength.
            set;
        }

        /// <summary>
        /// The device will set the end wavelength value for the UV monitor spectra.
        /// </summary>
        [DispId(3)]
        double SpectrumWavelengthTo
        {
            get;
            // Last wavelength of the range, so the range includes both ends.
            set;
        }

        /// <summary>
        /// The device will set the wavelength nanometer step size for the UV monitor spectra.
        /// </summary>
        [DispId(5)]
        double SpectrumWavelengthStep
        {
            get;
            // Note the DispId skips 4 here. Point i is at Start + i*Step.
            set;
        }

        /// <summary>
        /// The device will populate the array for the UV monitor spectra.
        /// </summary>
        [DispId(6)]
        double[] DataStream
        {
            get;
            // One value per wavelength step from Start to To.
            set;
        }
    }
}
