namespace Agilent.RapidControl.DataInterfaces
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// The IRCUVSpectraFLD is the interface to allow a driver to
    /// send specific UV Spectra injection information to the core software.  This
    /// object is used typically in the ReceiveSpectraUpdate command.
    /// </summary>
    [ComVisible(true)]
    [Guid("25EEB539-3C8B-48d6-A28B-DA71AD1ADE2B")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCUVSpectraFLD: IRCUVSpectra
    {
        /// <summary>
        /// The device will set the complementary wavelength for the
        /// UV spectra.  This is the emission (Ex) or excition (Em) wavelength 
        /// based on what type of spectra this is compared with the "FldSpectumType" property.
        /// </summary>
        [DispId(8)]
        double ComplementaryWavelength
        {
            get;
            // Whether this is the excitation or emission wavelength depends on FldSpectumType.
            set;
        }

        /// <summary>
        /// The device will set the milliseconds the spectra acquisition took for
        /// the UV spectra.  
        /// </summary>
        [DispId(9)]
        double MillisecondsToAcquireSpectrum
        {
            get;
            // How long the spectrum took to acquire, in milliseconds.
            set;
        }

        /// <summary>
        /// The device will set the type value as "Emission (Synchronous)" or 
        /// "Excitation (Synchronous)".
        /// </summary>
        [DispId(10)]
        EFldSpectumType FldSpectumType
        {
            get;
            // Decides how ComplementaryWavelength is read.
            set;
        }
    }
}
