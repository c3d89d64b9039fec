using System.Runtime.InteropServices;
using Agilent.RapidControl.AnalyticalResults;
using Agilent.RapidControl.KeyValueInterfaces;

namespace Agilent.RapidControl.AnalyticalFractionResults
{
    #region API

    /// <summary>
    /// Trigger reasons of a fraction.
    /// </summary>
    [ComVisible(true)]
    [Guid("CFA7FD16-0290-4e73-B85F-74E07698A958")]
    public enum EFractionTriggerReason
    {
        /// <summary>
        /// Not yet available
        /// </summary>
        eUnknown = 0,

        /// <summary>
        /// Peak detector logic
        /// </summary>
        ePeakDetector = 1,
        
        /// <summary>
        /// Time-based time slice logic
        /// </summary>
        eTimeBasedTimeSlice = 2,
        
        /// <summary>
        /// Time-based number of fractions logic
        /// </summary>
        eTimeBasedNumberOfFractions = 3,
        
        /// <summary>
        /// Volume based logic.
        /// </summary>
        eVolume = 4,

        /// <summary>
        /// Digital trigger logic. The trigger source is not the preparative detector but a different digital instrument.
        /// </summary>
        eDigitalTrigger = 5,

        /// <summary>
        /// Recovery mode, the previous trigger event got lost (e.g. some detectors may not support digital triggering)
        /// </summary>
		eRecovery = 6,

        /// <summary>
        /// External, not based on any of the above logics.
        /// (e.g. various needle maintenance commands may have led to a need to switch fractions - typically uses name/reason pair to specify further )
        /// </summary>
        eExternal = 7,

        /// <summary>
        /// Overfill state. Fraction filled up to the brim without separation system observing a command.
        /// </summary>
        eOverfill = 8,
    }

    /// <summary>
    /// Container for all fraction result custom data
    /// </summary>
    [ComVisible(true)]
    [Guid("FCC831B7-1FCC-4bb9-B6A0-EC88F4427D5C")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCAnalyticalFractionResultData : IRCAnalyticalResultData
    {
        /// <summary>
        /// ID of this fraction.
        /// </summary>
        int FractionID
        {
            // A dual interface exposes members by vtable order to early-bound COM clients, so
            // members must not be reordered or inserted once published.
            get;
        }

        /// <summary>
        /// Fraction Location ID combining current fraction slot and current well.
        /// </summary>
        string Location
        {
            get;
        }

        /// <summary>
        /// Indicates if fraction volume in ml has a valid value
        /// </summary>
        bool VolumeSpecified
        {
            // Read Volume only when this is true; otherwise its value carries no meaning.
            get;
        }

        /// <summary>
        /// Fraction volume in ml.
        /// This is not the result of a measurement, but the amount of volume that the system has decided is in the fraction, usually by accounting for the
        /// fraction delay and tube length.
        /// </summary>
        double Volume
        {
            // Computed from fraction delay and tube length, not measured.
            get;
        }

        /// <summary>
        /// Fraction start time in min.
        /// </summary>
        double StartTime
        {
            get;
        }

        /// <summary>
        /// Fraction end time in min.
        /// </summary>
        double EndTime
        {
            get;
        }

        /// <summary>
        /// The reason that starts the fraction.
        /// </summary>
        EFractionTriggerReason StartReason
        {
            // eUnknown (0) means the reason is not yet available, not that no trigger occurred.
            get;
        }

        /// <summary>
        /// The reason that ends the fraction.
        /// </summary>
        EFractionTriggerReason EndReason
        {
            get;
        }

        /// <summary>
        /// Gets the information about the peak detectors.
        /// </summary>
        IRCPeakDetectorFractionInfo[] PeakDetectorInfos
        {
            // Holds per-fraction detector data; the run-level list in
            // IRCAnalyticalFractionResultRunInfo instead marks unused detectors with IsUsed.
            get;
        }
    }

    /// <summary>
    /// Container to provide the the optional annotation for a fraction.
    /// </summary>
    [ComVisible(true)]
    [Guid("450FB93A-49C9-4DBE-BA43-B93595D18C7B")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCAnalyticalFractionResultDataAnnotation : IRCAnalyticalFractionResultData
    {
        /// <summary>
        /// ID of this annotation
        /// </summary>
        string ID
        {
            // Optional data is exposed by a derived interface, so a consumer tests for it with a
            // cast or QueryInterface instead of a flag.
            get;
        }

        /// <summary>
        /// Fraction annotation message in user defined language
        /// </summary>
        string Message
        {
            get;
        }

        /// <summary>
        /// Fraction annotation message in English language
        /// </summary>
        string MessageEN
        {
            get;
        }
    }

    /// <summary>
    /// Container to provide the the optional fraction start volume
    /// </summary>
    [ComVisible(true)]
    [Guid("8E4607EA-A1A2-4355-9B76-4DBB22209F4A")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCAnalyticalFractionResultDataStartVolume : IRCAnalyticalFractionResultData
    {
        /// <summary>
        /// Fraction start volume in ml.
        /// </summary>
        double StartVolume
        {
            get;
        }

        /// <summary>
        /// Indicates if the start volume in ml has a valid value
        /// </summary>
        bool StartVolumeSpecified
        {
            // Read StartVolume only when this is true.
            get;
        }
    }

    /// <summary>
    /// Container for all fraction result run information.
    /// </summary>
    [ComVisible(true)]
    [Guid("14F9389E-822C-42ff-9854-6CA47174CA6F")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCAnalyticalFractionResultRunInfo : IRCAnalyticalResultRunInfo
    {
        /// <summary>
        /// Gets the information about the peak detectors.
        /// The peak detectors that are not used for this result have IsUsed set to FALSE.
        /// </summary>
        IRCPeakDetectorRunInfo[] PeakDetectorInfos
        {
            // Detectors not used for this result stay in the array with IsUsed false, so callers
            // must filter rather than assume every entry applies.
            get;
        }
    }

    /// <summary>
    /// Container for information about the peak detectors.
    /// </summary>
    [ComVisible(true)]
    [Guid("C9EA3306-1B98-4a80-8C52-4231442CD908")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCPeakDetectorModuleInfo
    {
        /// <summary>
        /// Peak Detector hardware ID.
        /// </summary>
        string ModuleID
        {
            get;
        }

        /// <summary>
        /// Peak Detector serial number.
        /// </summary>
        string SerialNumber
        {
            get;
        }

        /// <summary>
        /// Peak Trigger source hardware ID.
        /// </summary>
        string PeakTriggerSourceID
        {
            get;
        }
    }

    /// <summary>
    /// Container for the run information about the peak detectors.
    /// </summary>
    [ComVisible(true)]
    [Guid("2D62E857-0440-4f1e-A748-6F796DB90467")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCPeakDetectorRunInfo
    {
        /// <summary>
        /// Peak Detector and related trigger source information.
        /// </summary>
        IRCPeakDetectorModuleInfo PeakDetector
        {
            get;
        }

        /// <summary>
        /// true: the peak detector is used for the analytical result.
        /// false: the peak detector isn't used for the analytical result.
        /// </summary>
        bool IsUsed
        {
            get;
        }
    }

    /// <summary>
    /// Container for the result information about the peak detectors.
    /// </summary>
    [ComVisible(true)]
    [Guid("1485D303-837E-449b-B066-1AEFFD78EA1B")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCPeakDetectorFractionInfo
    {
        /// <summary>
        /// Peak Detector and related trigger source information.
        /// </summary>
        IRCPeakDetectorModuleInfo PeakDetector
        {
            get;
        }

        /// <summary>
        /// delay time start
        /// </summary>
        double DelayTime
        {
            get;
        }

        /// <summary>
        /// true if the peak detector has detected a peak
        /// </summary>
        bool PeakDetected
        {
            get;
        }
    }

    /// <summary>
    /// Container for the result information about the peak detectors when using time slicing with less slices than expected.
    /// </summary>
    [ComVisible(true)]
    [Guid("BF4DB79A-1178-4893-8C3E-87CF9A33EE13")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCPeakDetectorFractionInfoDelayTimeFractionEnd : IRCPeakDetectorFractionInfo
    {
        /// <summary>
        /// delay time end
        /// Slice L="11" DelayTimeEnd="0.707" DelayTimeStart="0.673"
        /// </summary>
        double DelayTimeEnd
        {
            // The value pairs with DelayTime as start and end, e.g. start 0.673 and end 0.707 give
            // a window of 0.034; use it only when DelayTimeEndSpecified is true.
            get;
        }

        /// <summary>
        /// Indicates if the end delay time has a valid value
        /// </summary>
        bool DelayTimeEndSpecified
        {
            get;
        }
    }


    #endregion
}
