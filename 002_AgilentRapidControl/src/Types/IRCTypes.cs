/*
 * Declares the shared types the control drivers exchange: event delegates, state and result enums,
 * string identifier constants, and COM interfaces that describe sample container locations and how
 * they are formatted. Delegates are marked ComVisible(false), which keeps them out of COM export,
 * while the interfaces carry fixed Guids and dual binding so COM clients can call them. Several 2
 * variants add Boolean Specified flags beside unsigned values so that an unset value can be told
 * apart from zero. Most Unified delegates repeat a single-device delegate and add a device number
 * parameter. A second namespace holds unit-system quantities.
 */
using System;
using System.Runtime.InteropServices;

namespace Agilent.RapidControl.Types
{
    /// <summary>
    /// Handlers get the notification kind from EDeviceNotification and its details as an XML
    /// string.
    /// </summary>
    [ComVisible(false)]
    public delegate void DataChangedNotificationEventHandler(EDeviceNotification notifyID, string xmlNotify);
    /// <summary>
    /// identifiers is passed by value but driverRequestList by ref, so a handler can replace the
    /// whole array and the code that raised the event sees the new array after the invocation
    /// returns.
    /// </summary>
    [ComVisible(false)]
    public delegate void DriverRequestEventHandler(String[] identifiers, ref DataInterfaces.IRCDriverRequest[] driverRequestList);
    [ComVisible(false)]
    public delegate void DirtyEventHandler();
    [ComVisible(false)]
    public delegate void ControlLogError2EventHandler(object sender, ExtendedLogEventArg eventArgs);

    [ComVisible(false)]
    public delegate void RequestResponseEventHandler(string xmlData);

    [ComVisible(false)]
    public delegate void DirectControlEventHandler(string xmlData);

    /// <summary>
    /// Same shape as RequestResponseEventHandler with a device number in front, so one handler can
    /// serve several devices.
    /// </summary>
    [ComVisible(false)]
    public delegate void UnifiedRequestResponseEventHandler(int nDeviceNum, string xmlData);

    [ComVisible(false)]
    public delegate void UnifiedDirectControlEventHandler(int nDeviceNum, string xmlData);

    [ComVisible(false)]
    public delegate void LogEntryEventHandler(string strLogMessage, string strENErrorMessage);

    /// <summary>
    /// eUnknown is 0, so a field that was never assigned reads as unknown rather than as no error.
    /// </summary>
    public enum EDeviceErrorStates
    {
        eUnknown,
        eError,
        eNoError
    }

    /// <summary>
    /// eNotInitialized is 0 and is therefore the default value of any field of this type.
    /// </summary>
    public enum EDeviceConnectionStates
    {
        eNotInitialized,
        eOnline,
        eOffline,
        eMonitor
    }

    public enum EDeviceReadyStates
    {
        eUnknown,
        eReady,
        eNotReady
    }

    /// <summary>
    /// Members take implicit values from 0, so eRRun is 5 and eTuneWithData is 8; any code that
    /// stores or sends these as integers depends on this order.
    /// </summary>
    public enum EDeviceRunStates
    {
        eUnknown,
        eRStandby,
        eRIdle,
        eRPrerun,
        eRInjecting,
        eRRun,
        eRPostrun,
        eTune,
        eTuneWithData
    }

    public enum EDeviceNotification
    {
        eConfigChanged,
        eMethodChanged,
        ePretreatChanged
    }

    /// <summary>
    /// eUnknown is 0 and is the default; every other member has a fixed explicit code.
    /// </summary>
    public enum ELogErrorCodes
    {
        eUnknown = 0,
        /// <summary>
        /// These hex literals exceed int.MaxValue, so they are unsigned literals and need an
        /// unchecked cast to fit the int base type; the stored values are negative.
        /// </summary>
        eLogAndAbortSequence = unchecked((int)0x8A001001),        //abort whole sequence without stopping current run
        eLogAndAbortCurrentRunOnly = unchecked((int)0x8A001002),        //normal abort
        eLogAndAbortSequenceAfterRunCompletes = unchecked((int)0x8A001003), //abort after run
        eLogWarningMessage = unchecked((int)0x8A001004), //warning message
        eLogInformationMessage = unchecked((int)0x8A001005),
        eLogDataAuditTrailEntry = unchecked((int)0x8A001006),
        eLogAndUserStoppedCurrentRun = unchecked((int)0x8A001007)
    }

    public enum ERCDeviceActivityState
    {
        eInactive,
        eActive
    }

    /// <summary>
    /// The identifiers are strings, so compare them as text; ordinal ordering puts "11" before "2",
    /// so do not sort them as if they were numbers.
    /// </summary>
    public static class DriverRequestIdentifiers
    {
        // Instrument status=Ready && RunState=Idle
        public const string IsInstrumentInOnlineMode = "1";

        // If Instrument is within a Run but not Standby (A run state is (1) held since the beginning of the Run using IdleHold(2); or (2) the run is started and ended by interactions with instrument T/K canned methods, firmware, or front panel operation; (3) after instrument error)
        public const string IsInstrumentInRun = "2";

        // Instrument Setup can be updated.(config/methods/resources)
        public const string IsInstrumentSetupModificationAllowed = "3";

        // Method calibration is allowed
        public const string IsMethodCalibrationAllowed = "4";

        // Direct Control is allowed but only outside of a Run
        public const string IsDirectControlAllowedOutsideRun = "5";

        // Direct Control is allowed anytime
        public const string IsDirectControlAllowedAnytime = "6";

        public const string IsMsManualTuningAllowed = "11";

        public const string IsMsAutotuningAllowed = "12";

        public const string IsInstrumentConfigurationChangeAllowed = "13";
    }


    /// <summary>
    /// Pairs one unsigned index with one location ID string; IRCLocationID2IndexMapping2 keeps the
    /// same pair and adds compatible IDs.
    /// </summary>
    [ComVisible(true)]
    [Guid("38650164-2F78-47DC-8895-32F5904D6666")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCLocationID2IndexMapping
    {
        UInt32 Index { get; }
        String LocationID { get; }
    }


    /// <summary>
    /// Because it derives from IRCSampleContainerDeviceFormattingInfo, an instance can be passed to
    /// Format and Parse wherever the base formatting info is expected.
    /// </summary>
    [ComVisible(true)]
    [Guid("F2FF39FB-0F3B-4B2B-AD9B-AFE1BD8C6CC1")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCSampleContainerIndex2IDFormattingInfo : IRCSampleContainerDeviceFormattingInfo
    {
        IRCLocationID2IndexMapping[] LocationID2IndexMapping { get; }
    }


    [ComVisible(true)]
    [Guid("4E2666B0-94B9-447E-839B-5F93B6EE1EF9")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCSampleContainerLocationFormatter
    {
        /// <summary>
        /// Format builds a String from a location identifier and Parse builds an identifier from a
        /// String; both take the device formatting info that shapes the text.
        /// </summary>
        String Format(IRCSampleLocationIdentifier address, IRCSampleContainerDeviceFormattingInfo sampleContainerDeviceFormattingInfo);
        IRCSampleLocationIdentifier Parse(String addressString, IRCSampleContainerDeviceFormattingInfo sampleContainerDeviceFormattingInfo);
    }

    [ComVisible(true)]
    [Guid("D5F1EE62-C38A-4168-912F-F33A89616E99")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCSampleLocationFormattingConsumer
    {
        /// <summary>
        /// The formatter arrives through this setter, so the consumer works with whatever formatter
        /// it is given.
        /// </summary>
        void SetSampleContainerLocationFormatter(IRCSampleContainerLocationFormatter formatter);
    }

    [ComVisible(true)]
    [Guid("0154BC11-8447-4DF5-8768-18C6FE6719B4")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCCartesianSampleContainerDesciption : IRCSampleContainerDesciption
    {
        /// <summary>
        /// RotationSpecified tells whether Rotation holds a value, since a Double here has no null
        /// to mark that it is absent.
        /// </summary>
        Double Rotation { get; }

        Boolean RotationSpecified { get; }
    }


    [ComVisible(true)]
    [Guid("5A7D7511-2A93-4EBD-AA7B-CC875BED2115")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCLinearSampleContainerAddress : IRCSampleContainerAddress
    {
        /// <summary>
        /// A linear container addresses a sample with a single number, while the row and column
        /// form below uses two.
        /// </summary>
        UInt32 SampleAddress { get; }
    }


    [ComVisible(true)]
    [Guid("6B6D8957-4326-492B-8F35-E07A985201DB")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCRowColumnSampleContainerAddress : IRCSampleContainerAddress
    {
        UInt32 Row { get; }

        UInt32 Column { get; }
    }


    [ComVisible(true)]
    [Guid("0D301FEF-4ED5-416B-A7A0-1DE251B14D74")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCSampleContainerDeviceAddressIndexIDMapping : IRCSampleContainerDeviceAddress
    {
        UInt32 Index { get; }
    }


    [ComVisible(true)]
    [Guid("DD8FFFB9-13FE-4265-B4F3-272654651DD8")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCSampleContainerLocationFormatter2 : IRCSampleContainerLocationFormatter
    {
        /// <summary>
        /// Format2 and Parse2 work on the 2 variants of the identifier and formatting info; Format
        /// and Parse are still inherited, so any implementer must provide both pairs.
        /// </summary>
        String Format2(IRCSampleLocationIdentifier2 address, IRCSampleContainerDeviceFormattingInfo2 sampleContainerDeviceFormattingInfo);
        IRCSampleLocationIdentifier2 Parse2(String addressString, IRCSampleContainerDeviceFormattingInfo2 sampleContainerDeviceFormattingInfo);
    }


    [ComVisible(true)]
    [Guid("D518DDFB-CDF9-4425-9369-E0DA0CF93779")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCFractionCollectorSampleLocationFormattingConsumer
    {
        /// <summary>
        /// Same single method as IRCSampleLocationFormattingConsumer but under its own Guid; one C#
        /// class that implements both interfaces can satisfy both with a single public method.
        /// </summary>
        void SetSampleContainerLocationFormatter(IRCSampleContainerLocationFormatter formatter);
    }


    [ComVisible(true)]
    [Guid("B0561219-A79E-439D-861E-DA8B62B8AC11")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCSampleContainerAssignment
    {
        String ContainerLocationAddress { get; }
        IRCSampleContainerDesciption Container { get; }
    }

    [ComVisible(true)]
    [Guid("8BC97349-C14E-49B6-A078-76A61423FBAA")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCRecoverableErrorBehavior
    {
        String ID { get; }
        /// <summary>
        /// Reaction comes from ConfigurableErrorReaction, a closed set of five choices.
        /// </summary>
        ConfigurableErrorReaction Reaction { get; }
    }

    [ComVisible(true)]
    [Guid("853E2374-C85B-4768-822C-0373AAA13251")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCSampleContainerDesciption
    {
        String ContainerID { get; }
    }



    /// <summary>
    /// Abort is 0, so an unset reaction field defaults to Abort.
    /// </summary>
    public enum ConfigurableErrorReaction
    {
        Abort,
        Skip,
        Continue,
        Pause,
        Stop
    }

    [ComVisible(true)]
    [Guid("E2FAFC48-D9DB-4EF3-92DA-E9BEC2F1968D")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCSampleContainerDeviceAddressIndexIDMapping2 : IRCSampleContainerDeviceAddress2
    {
        UInt32 Index { get; }

        /// <summary>
        /// IndexSpecified separates an Index of 0 that was set from one that was never given, since
        /// a UInt32 cannot be null.
        /// </summary>
        Boolean IndexSpecified { get; }
    }


    [ComVisible(true)]
    [Guid("9195A09D-F217-4B95-BB33-08FECC14B38F")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCSampleContainerIndex2IDFormattingInfo2 : IRCSampleContainerDeviceFormattingInfo2
    {
        /// <summary>
        /// Uses the 2 mapping type, which adds CompatibleLocationIDs to each index entry.
        /// </summary>
        IRCLocationID2IndexMapping2[] LocationID2IndexMapping { get; }
    }


    [ComVisible(true)]
    [Guid("4DE12F55-AA2A-4B32-A9CB-52318E91E9D0")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCSampleLocationIdentifier
    {
        IRCSampleContainerDeviceAddress SampleContainerDeviceAddress { get; }
        IRCSampleContainerAddress SampleContainerAddress { get; }
    }


    [ComVisible(true)]
    [Guid("F5044A61-C87D-4674-9FB1-C6427691E5E8")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCRowColumnSampleContainerAddress2 : IRCSampleContainerAddress2
    {
        UInt32 Column { get; }

        /// <summary>
        /// Each coordinate has its own Specified flag, so a row can be given without a column or
        /// the other way round.
        /// </summary>
        Boolean ColumnSpecified { get; }

        UInt32 Row { get; }

        Boolean RowSpecified { get; }
    }

    [ComVisible(true)]
    [Guid("D23F1937-D607-4757-898E-89ED23C95308")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCLocationID2IndexMapping2
    {
        UInt32 Index { get; }
        String LocationID { get; }
        /// <summary>
        /// Holds further location IDs alongside LocationID for the same Index.
        /// </summary>
        String[] CompatibleLocationIDs { get; }
    }

    [ComVisible(true)]
    [Guid("17CFE081-3F27-4A97-9569-77212853FD51")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCLinearSampleContainerAddress2 : IRCSampleContainerAddress2
    {
        UInt32 SampleAddress { get; }
        /// <summary>
        /// Same pattern as Index and IndexSpecified: the flag, not a zero, tells whether an address
        /// was given.
        /// </summary>
        Boolean SampleAddressSpecified { get; }
    }

    [ComVisible(true)]
    [Guid("BCF94D56-B17F-4008-BE4F-EDCB293A3388")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCSampleLocationIdentifier2
    {
        IRCSampleContainerDeviceAddress2 SampleContainerDeviceAddress { get; }
        IRCSampleContainerAddress2 SampleContainerAddress { get; }
    }

    /// <summary>
    /// Values start at 1, so default(E3DMonitorTraceDataType), which is 0, matches no named member.
    /// </summary>
    public enum E3DMonitorTraceDataType
    {
        eDiscrete = 1,
        eContinuous = 2
    }

    /// <summary>
    /// eDeviceNotReadyButInjectable is 1, between eDeviceNotReady at 0 and eDeviceReady at 2;
    /// ordered comparisons on these values depend on that order.
    /// </summary>
    public enum EDeviceReadyForInjection
    {
        eDeviceNotReady,
        eDeviceNotReadyButInjectable,
        eDeviceReady
    }

    /// <summary>
    /// eNotCompared is 0 and the default, so a new value means no comparison has been made yet, not
    /// a mismatch.
    /// </summary>
    public enum ESampleIdentifierCompareStates
    {
        eNotCompared,
        eMatch,
        eMismatch
    }

    [ComVisible(false)]
    public delegate void SampleContainerDeviceChangedHandler(object sender, SampleContainerDeviceChangedEventArgs eventArgs);



    /// <summary>
    /// Unlike most Unified handlers, the device number here comes after sender rather than first.
    /// </summary>
    [ComVisible(false)]
    public delegate void UnifiedControlLogError2EventHandler(object sender, int nDeviceNum, ExtendedLogEventArg eventArgs);
    [ComVisible(false)]
    public delegate void UnifiedSampleContainerDeviceChangedHandler(object sender, int deviceNum, SampleContainerDeviceChangedEventArgs eventArgs);
    [ComVisible(false)]
    public delegate void UnifiedDeviceNotificationEventHandler(int nDeviceNum, EDeviceNotification eNotifyID, string xmlNotify);
    [ComVisible(false)]
    public delegate void UnifiedConnectionStateEventHandler(int nDeviceNum, EDeviceConnectionStates eState);
    [ComVisible(false)]
    public delegate void UnifiedErrorStateEventHandler(int nDeviceNum, EDeviceErrorStates eState);
    [ComVisible(false)]
    public delegate void UnifiedReadyStateEventHandler(int nDeviceNum, EDeviceReadyStates eState);
    [ComVisible(false)]
    public delegate void UnifiedRunStateEventHandler(int nDeviceNum, EDeviceRunStates eState);
    /// <summary>
    /// Trace data arrives as two parallel arrays of times and values together with the trace
    /// number.
    /// </summary>
    [ComVisible(false)]
    public delegate void UpdateExpectedTraceEventHandler(int nTraceNumber, double[] dTime, double[] dData);
    /// <summary>
    /// Keeps the ref array of DriverRequestEventHandler and adds no device number.
    /// </summary>
    [ComVisible(false)]
    public delegate void UnifiedDriverRequestEventHandler(string[] identifiers, ref Agilent.RapidControl.DataInterfaces.IRCDriverRequest[] DriverRequestList);
    /// <summary>
    /// Has the same parameters as LogEntryEventHandler; no device number is passed.
    /// </summary>
    [ComVisible(false)]
    public delegate void UnifiedLogEntryEventHandler(string strLogMessage, string strENErrorMessage);
    /// <summary>
    /// Unlike ControlLogError2EventHandler, this passes an ELogErrorCodes value and two message
    /// strings directly instead of an event argument object.
    /// </summary>
    [ComVisible(false)]
    public delegate void UnifiedLogErrorEventHandler(int nDeviceNum, ELogErrorCodes nErrorCode, string strErrorMessage, string strENErrorMessage);



    /// <summary>
    /// These are string IDs rather than an enum, so matching them with ordinary string equality is
    /// case-sensitive.
    /// </summary>
    public static class RecoverableErrorId
    {

        public const String MissingVial = "MISSING_VIAL";
        public const String SampleIdMismatch = "SAMPLEID_MISMATCH";
        public const String SampleIdNotFound = "SAMPLEID_NOTFOUND";

    }


    /// <summary>
    /// Marked Obsolete with a message, so any use produces a warning at build time; the enum it
    /// takes is marked the same way.
    /// </summary>
    [ComVisible(false)]
    [Obsolete("The TrayUI interfaces have been depreciated.")]
    public delegate void VialActionEventHandler(String strVial, ERCVialActions Action);


    [Obsolete("The TrayUI interfaces have been depreciated.")]
    public enum ERCVialActions
    {
        /// <summary>
        /// Values start at 1, so the default value 0 is not a named action.
        /// </summary>
        eVialClick = 1,
        eRunVial = 2,
        eOpenData = 3,
        eOpenMethod = 4,
        eOpenPretreat = 5
    }

    /// <summary>
    /// Retry appears here but not in ConfigurableErrorReaction, which has Continue and Pause
    /// instead; Abort is 0 in both.
    /// </summary>
    public enum InteractiveErrorReaction
    {
        Abort,
        Skip,
        Retry,
        Stop
    }
}

namespace Agilent.RapidControl.Types.UnitSystems
{
    /// <summary>
    /// Specifies the physical base quantity dimensions: length, mass, time, electric current, thermodynamic temperature, amount of substance, and luminous intensity.
    /// </summary>
    public enum EPhysicalBaseQuantityDimension
    {
        /// <summary>
        /// Seven dimensions take implicit values 0 to 6, so Length is the default.
        /// </summary>
        Length,
        Mass,
        Time,
        ElectricCurrent,
        ThermodynamicTemperature,
        AmountOfSubstance,
        LuminousIntensity
    }

    /// <summary>
    /// Specifies the values of non-physical based, abstract quantity dimensions.
    /// </summary>
    public static class NumbersSymbol
    {
        /// <summary>
        /// These are plain strings, separate from EPhysicalBaseQuantityDimension, so they cannot be
        /// stored in a field of that enum type.
        /// </summary>
        public const string pH = "pH";

        public const string counts = "counts";
    }
}
