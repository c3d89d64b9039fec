namespace Agilent.RapidControl.DataInterfaces
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// The IRCUVSpectra is the interface to allow a driver to
    /// send specific UV Spectra information to the core software.  This
    /// object is used typically in the ReceiveSpectraUpdate command.
    /// </summary>
    [ComVisible(true)]
    [Guid("7C3E2D80-BB58-48f6-887E-2F4F96348455")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCUVSpectra
    {
        /// <summary>
        /// The device will set the time the spectra occured during chromatographic acquisition.
        /// </summary>
        [DispId(1)]
        double MillisecondsSinceStartOfRun
        {
            get;
            // Time since the start of the run, in milliseconds.
            set;
        }

        /// <summary>
        /// The device will set the start wavelength value for the UV spectra.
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
        /// The device will set the end wavelength value for the UV spectra.
        /// </summary>
        [DispId(3)]
        double SpectrumWavelengthTo
        {
            get;
            // Last wavelength of the range, so the range includes both ends.
            set;
        }

        /// <summary>
        /// The device will set the wavelength nanometer step size for the UV spectra.
        /// </summary>
        [DispId(4)]
        double SpectrumWavelengthStep
        {
            get;
            // Step in nm; it must divide the range for the count formula to give a whole number.
            set;
        }

        /// <summary>
        /// The device will set the peakStatus value. This value will
        /// specify the "peak saturation" +/-20 mAU deviation of baseline.
        /// </summary>
        [DispId(5)]
        EPeakStatus PeakStatus
        {
            get;
            // Gives the peak saturation state.
            set;
        }

        /// <summary>
        /// The device will set the array of data values for this spectra.
        /// this array will contain MUST contain the [SpectrumWavelengthTo - SpectrumWavelengthStart] / SpectrumWavelengthStep + 1 
        /// value items.
        /// </summary>
        [DispId(7)]
        double[] DataStream
        {
            get;
            // Length = (To - Start) / Step + 1; for example (400 - 200) / 2 + 1 = 101 values.
            set;
        }
    }
}
