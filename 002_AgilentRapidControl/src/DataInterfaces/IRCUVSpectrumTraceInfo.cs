namespace Agilent.RapidControl.DataInterfaces
{
    using System;
    using System.Linq;
    using System.Runtime.InteropServices;

    /// <summary>
    /// IRCUVSpectrumTraceInfo is an interface describing
    /// the UV Spectrum Trace Run Info information used 
    /// when defining a method or the Device Initialization.
    /// </summary>
    [ComVisible(true)]
    [Guid("287CAAB6-C215-48e8-B7AB-2932E7F689BF")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCUVSpectrumTraceInfo : IRCTraceInfoBase
    {
        /// <summary>
        /// ChemStationTraceInfo is the class containing information passed from 
        /// the Agilent ChemStation to define the acquired trace.
        /// </summary>
        [DispId(1)]
        [Obsolete("This property is obsolete and should not be used. Use IRCTraceInfoEx on the implementation of IRCUVSpectrumTraceInfo instead.")]
        IRCChemStationTraceInfo ChemStationTraceInfo
        {
            get;
            // Obsolete: use IRCTraceInfoEx on the same object instead.
            set;
        }

        /// <summary>
        /// Type describes the type of Spectrum trace based on the value below:
        /// 0 - Uv Spectra 
        /// 2 - FLD Excitation Spectrum (Ex) 
        /// 3 - FLD Emission Sepectrum (Em)
        /// </summary>
        [DispId(2)]
        int Type
        {
            get;
            // Codes 0, 2 and 3 only; the value 1 is not defined.
            set;
        }

        /// <summary>
        /// XAxisTitle - the X axis title
        /// </summary>
        [DispId(3)]
        String XAxisTitle
        {
            get;
            // Title shown on the X axis.
            set;
        }

        /// <summary>
        /// XAxisMult - the multiplier to the X axis data
        /// </summary>
        [DispId(4)]
        double XAxisMult
        {
            get;
            // X data is multiplied by this; a value of 1 leaves it unchanged.
            set;
        }
    }
}
