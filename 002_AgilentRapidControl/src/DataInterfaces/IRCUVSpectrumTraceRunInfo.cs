namespace Agilent.RapidControl.DataInterfaces
{
    using System;
    using System.Linq;
    using System.Runtime.InteropServices;

    /// <summary>
    /// The IRCUVSpectrumTraceRunInfo is the interface to describe
    /// UV Spectrum parameters used during a run.
    /// </summary>
    [ComVisible(true)]
    [Guid("A5D23461-AD1A-4025-968A-E5A13ECC2A5F")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCUVSpectrumTraceRunInfo :
        IRCTraceRunInfoBase
    {
        /// <summary>
        /// Describes whether the spectra should be acquired.
        /// </summary>
        [DispId(1)]
        bool Acquire
        {
            get;
            // When false, the wavelength settings below are not used.
            set;
        }

        /// <summary>
        /// Describes the runtime delay number in milliseconds for the start
        /// of the acquired spectra.
        /// </summary>
        [DispId(2)]
        double RunDelayTime
        {
            get;
            // Delay in milliseconds before spectra start.
            set;
        }

        /// <summary>
        /// Describes the spectra from wavelength in nanometers.
        /// </summary>
        [DispId(3)]
        double FromWavelength
        {
            get;
            // Start of the range in nm.
            set;
        }

        /// <summary>
        /// Describes the spectra to wavelength in nanometers.
        /// </summary>
        [DispId(4)]
        double ToWavelength
        {
            get;
            // End of the range in nm, included in the range.
            set;
        }

        /// <summary>
        /// Describes the wavelength step in nanometers.
        /// </summary>
        [DispId(5)]
        double Step
        {
            get;
            // Step in nm; the count is (To - From) / Step + 1.
            set;
        }

        /// <summary>
        /// Describes whether a UV Spectra will be acquired at the start
        /// of the sample acquisition.
        /// </summary>
        [DispId(6)]
        bool EnabledBackgroundSpectrum
        {
            get;
            // Takes a background spectrum when the sample acquisition starts.
            set;
        }

        /// <summary>
        /// Describes the post run acquisition settings for an acquired device.
        /// </summary>
        [DispId(7)]
        IRCTraceRunInfoPostRunACQ PostRunACQ
        {
            get;
            // Post-run acquisition settings; the object may be absent.
            set;
        }

        /// <summary>
        /// IRCChromTraceRunInfoSignalAssociation refers to the association between the collected signal
        /// and an instrument.  For example, when collecting data from a UV spectrum and ammeter to
        /// a MS ADChannel.
        /// </summary>
        [DispId(8)]
        IRCChromTraceRunInfoSignalAssociation SignalAssociation
        {
            get;
            // Links this signal to another instrument's channel.
            set;
        }
    }
}
