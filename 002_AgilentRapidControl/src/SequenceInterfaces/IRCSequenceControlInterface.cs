using System;
using System.Linq;
using Agilent.RapidControl.DataInterfaces;
using System.Runtime.InteropServices;

namespace Agilent.RapidControl.SequenceInterfaces
{
    /// <summary>
    /// Not COM visible because it declares a .NET event; COM clients learn locked lines through
    /// RequestLockedLineNumber instead.
    /// </summary>
    [ComVisible(false)]
    public interface IRCFullSequenceDownloadEvents
    {
        event Agilent.RapidControl.SequenceInterfaces.SequenceLockEventHandler sequenceLock;
    }

    /// <summary>
    /// Same event as the single-device form, with the device number added so one handler can serve
    /// several devices.
    /// </summary>
    [ComVisible(false)]
    public interface IRCUnifiedControlFullSequenceDownloadEvents
    {
        event Agilent.RapidControl.SequenceInterfaces.UnifiedControlSequenceLockEventHandler sequenceLock;
    }

    /// <summary>
    /// The common interface to support Full Sequence mode
    /// </summary>
    [Guid("00CA3839-3F17-447b-8E12-650F50AA88E6")]
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCControlFullSequence : IRCIFBase
    {
        /// <summary>
        /// Entering Full Sequence mode.
        /// </summary>
        void StartFullSequenceMode();

        /// <summary>
        /// Exiting Full Sequence mode
        /// </summary>
        /// <param name="reason">The describes the reason of exiting Full Sequence mode.</param>
        void EndFullSequenceMode(ESequenceModeEndReason reason);

        /// <summary>
        /// Beginning of updating entries of the device real time table.
        /// </summary>
        /// <param name="nStartLineNumber">Start line.</param>
        /// <returns>Returns the operation result. eSuccess means beginning the update operation is successful.</returns>
        eBeginSequenceUpdateResult BeginSequenceUpdate(int nStartLineNumber);

        /// <summary>
        /// Ending of updating entries of the device real time table.
        /// </summary>
        void EndSequenceUpdate();

        /// <summary>
        /// Provides the device-specific method settings for running on-the-fly validation.
        /// </summary>
        /// <param name="idMethod">Method id.</param>
        /// <param name="xmlSettings">Device-specific method settings.</param>
        /// <param name="methodName">Method name.</param>
        void AddMethodSettings(int idMethod, string xmlSettings, string methodName);

        /// <summary>
        /// Provides the device-specific pretreatment parameter settings for running on-the-fly validation.
        /// </summary>
        /// <param name="idPretreat">Pretreatment type id.</param>
        /// <param name="xmlSettings">Parameter setting of the pretreatment in xml format.</param>
        /// <param name="pretreatName">Name of the pretreatment</param>
        void AddPretreatSettings(int idPretreat, string xmlSettings, string pretreatName);

        /// <summary>
        /// Provides the sequence settings for running on-the-fly validation.
        /// </summary>
        /// <param name="sequence">Sequence setting.</param>
        void DownloadSequence(IRCSequence sequence);

        /// <summary>
        /// Checks if there is a line(s) are locked from update and returns the smallest locked line number
        /// </summary>
        /// <returns>Returns the line number</returns>
        int RequestLockedLineNumber();
    }

    /// <summary>
    /// Full Sequence mode with skipping of lines.
    /// </summary>
    public interface IRCControlFullSequenceError : IRCControlFullSequence, IRCIFBase
    {
        /// <summary>
        /// Declared without a GUID or ComInterfaceType, so COM only sees what the inherited
        /// IRCControlFullSequence exposes.
        /// </summary>
        void SkipLine(int line);
    }

    /// <summary>
    /// Full Sequence mode with pausing and resuming.
    /// </summary>
    public interface IRCControlFullSequencePause : IRCControlFullSequence, IRCIFBase
    {
        /// <summary>
        /// The line argument names where the pause applies; Resume takes none and continues from
        /// the paused state.
        /// </summary>
        void Pause(int line);

        void Resume();
    }

    /// <summary>
    /// The common interface to support Full Sequence mode for several devices
    /// </summary>
    [Guid("7E15E2EA-E091-46D1-A34F-E1BA3AF8AB4C")]
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCUnifiedControlFullSequence : IRCIFBase
    {
        /// <summary>
        /// Every member mirrors IRCControlFullSequence with a leading deviceNum, so the per-call
        /// order rules of the single-device form apply per device.
        /// </summary>
        void StartFullSequenceMode(int deviceNum);

        void EndFullSequenceMode(int deviceNum, ESequenceModeEndReason reason);

        /// <summary>
        /// Returns eSequenceUpdateAlreadyStarted when a second update begins before
        /// EndSequenceUpdate for the same device.
        /// </summary>
        eBeginSequenceUpdateResult BeginSequenceUpdate(int deviceNum, int nStartLineNumber);

        void EndSequenceUpdate(int deviceNum);

        void AddMethodSettings(int deviceNum, int idMethod, string xmlSettings, string methodName);

        void AddPretreatSettings(int deviceNum, int idPretreat, string xmlSettings, string pretreatName);

        void DownloadSequence(int deviceNum, IRCSequence sequence);

        /// <summary>
        /// Lets a caller choose a start line for BeginSequenceUpdate that avoids
        /// eStartLineNumberAlreadyLocked.
        /// </summary>
        int RequestLockedLineNumber(int deviceNum);
    }

    /// <summary>
    /// Declared without a GUID, so COM sees only the inherited unified interface members.
    /// </summary>
    public interface IRCUnifiedControlFullSequenceError : IRCUnifiedControlFullSequence, IRCIFBase
    {
        void SkipLine(int deviceNum, int line);
    }

    /// <summary>
    /// Declared without a GUID; the members follow IRCControlFullSequencePause with the device
    /// number added.
    /// </summary>
    public interface IRCUnifedControlFullSequencePause : IRCUnifiedControlFullSequence, IRCIFBase
    {
        void Pause(int deviceNum, int line);

        void Resume(int deviceNum);
    }

    /// <summary>
    /// The interface to support authoritative resource reservation.
    /// </summary>
    [Guid("E1EAD0E8-4023-453a-8283-C6568063D7AB")]
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCControlFullSequenceResources
    {
        /// <summary>
        /// Reserves resources, generally before or at start of a run, and generally during an active run, including full sequence.
        /// This interface is optional and generally available only if the driver supports simultaneous multiple users.
        /// This method will be called during online operation to check the reservation of resources.
        /// </summary>
        /// <param name="force">Resources are reserved                                                                                            .
        /// If true, the driver must respond as if reservations are not present and must respond only in terms of conditions which are known already.
        /// If false, the driver must report failure in any case where a reservation conflict might otherwise occur.        
        /// </param>
        /// <param name="xmlResources">Resources required by the current or next run, represented as an RCResources structure serialized to an XML string.</param>
        /// <param name="errors">errors which prevented the reservations from succeeding (failed reservations).
        /// Called on online task with client credentials.</param>
        /// <returns>hot -- return warnings as a success failure result. FailureResult has list of errors.
        /// </returns>
        bool Reserve(bool force, string xmlResources, out IRCSequenceErrors errors);

        /// <summary>
        /// If failures are detected, the client will call ResetReservations and free reserved resources for other clients.
        /// </summary>
        void ResetReservations();

        /// <summary>
        /// Called on client to remove reservations of released resources from driver instance.
        /// If reservation does not exist in the driver instance, no failure is reported.  
        /// If not implemented by the driver, has the same effect as ResetReservations.
        /// </summary>
        /// <param name="xmlResources">Resources which are no longer reserved, represented as an RCResources structure serialized to an XML string</param>        
        void RemoveReservation(string xmlResources);
    }


    /// <summary>
    /// Sequence validation interface
    /// The following is the basic usage of this interface:
    /// process software creates the necessary driver interface object to act as the source for the sequence entries and device setting entries(StartSequenceValidation).
    /// process software add the pretreatments settings and method settings you need to use(AddMethodSettings, AddPretreatSettings)
    /// process software set the sequence entries (SetSequence)
    /// process software tells the driver to end the preparation phase and kick-off the sequence validation(EndSequenceValidation)
    /// process software calls ValidateSequence to start the actual validation process
    /// What information should the client validate?
    /// The Client has the control of the level of validation that they want by ValidateSequence(…):
    /// NONE : no validation done, 
    /// SYNTAX: process control syntax verification, (analogous to what’s done in the FPGA on instrument and headless systems), 
    /// SEQUENCE_OVERLAPPED: what can be validated for inter-line parameter overlapped schedule conflicts (e.g. time overlaps), 
    /// SEQUENCE_RESOURCES: resource conflicts (which require consideration of sequence as a whole)
    /// 
    /// Validate the sequence on the process software or something else?
    /// Below is the entity that validates/generates error messages;
    /// NONE: no validation,
    /// PC: validation on the PC, 
    /// INSTRUMENT: validation on an already existing instrument.
    /// </summary>
    [Guid("ACEB54D6-2238-4d87-B51A-5F230B7F32E6")]
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCProcessIFFullSequenceBase
    {
        /// <summary>
        /// Starts sequence validation
        /// </summary>
        void StartSequenceValidation();

        /// <summary> 
        /// Provides the device-specific method settings for running on-the-fly validation 
        /// </summary> 
        /// <param name="idMethod">Method id.</param> 
        /// <param name="xmlMethodSettings">Device-specific method settings.</param> 
        void AddMethodSettings(int idMethod, string xmlMethodSettings);

        /// <summary> 
        /// Provides the device-specific pretreatment settings 
        /// </summary> 
        /// <param name="idPretreat">Pretreatment id.</param> 
        /// <param name="xmlPretreatSettings">Device-specific pretreatment settings.</param> 
        void AddPretreatSettings(int idPretreat, string xmlPretreatSettings);

        /// <summary>
        /// Provides the sequence settings for running on-the-fly validation.
        /// </summary>
        /// <param name="sequence">Sequence setting</param>
        void SetSequence(IRCSequence sequence);

        /// <summary>
        /// Ending sequence validation
        /// </summary>
        void EndSequenceValidation();
    }

    /// <summary>
    /// The interface to support sequence validation.
    /// </summary>
    [Guid("7FB5F8B8-6AA4-473a-BEC2-15E163F38C4C")]
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCProcessIFValidateSequence : IRCProcessIFFullSequenceBase
    {
        /// <summary>
        ///  Checks if the sequence table contents are OK to run. 
        /// </summary>
        /// <param name="errors">Error list</param>
        /// <returns>Returns the validation result</returns>
        ESequenceValidationResult ValidateSequence(out IRCSequenceErrors errors);
    }

    /// <summary>
    /// The interface to support retrieval of expected resource usage for a sequence.
    /// </summary>
    [Guid("F3BFDF2A-DE2A-4924-9593-4A234880B27B")]
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCProcessIFResourceCalculation : IRCProcessIFFullSequenceBase
    {
        /// <summary>
        /// Gets the expected resource usage
        /// </summary>
        /// <returns>Returns an xml string of RCResources type</returns>
        String CalculateResources();
    }

    /// <summary>
    /// The interface to support the check of resource reservations for current state of instrument.
    /// </summary>
    [Guid("C2478C1C-4215-48e1-9C1B-37F8562BDEF2")]
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCProcessIFResourceAvailability
    {
        /// <summary>
        /// This method is called on online process task prior to each run, when operating in online mode or shadow mode, and called only for previously unchecked resource requirements (if resources for the line were previously checked, no additional call shall be made).
        /// <para>It is also called for each method when a method is loaded (prior to each run, in this case), or when the driver's configuration is different from previous.</para>
        /// <para>Sequence validation may occur in normal error conditions, such as when resources have not yet been made available.</para>
        /// <para>This call is only made if the control driver has implemented the IRCProcessResourceCheck interface.
        /// The driver can return ResourceAvailabilityResult.Sucess or return various warnings. 
        /// These warning values and their meanings are listed below.
        /// </para>
        /// </summary>
        /// <param name="xmlResources">Resources required by the current or next run represented as an RCResources.</param>
        /// <param name="errors">On return, all issues reported and status at time the availability status is checked.
        /// ReplenishRequired, RecoverableError, and FatalError refer to the success level of the requirement</param>
        /// <returns>0: Success -- not all items may be connected or ready, but the run can proceed.
        /// 1: ReplenishRequired -- e.g. A replenish is required but not yet available.
        /// 2: RecoverableError -- e.g. Autosampler has not been homed (quick recovery possible).
        /// 3: FatalError -- e.g. Device connections mismatch current sequence entry and requested resources.
        /// </returns>
        EResourceAvailabilityResult CheckResourceAvailability(String xmlResources, out IRCSequenceErrors errors);
    }



    /// <summary>
    /// Sequence data handed to DownloadSequence and SetSequence; both properties are settable so
    /// the caller fills one object and passes it.
    /// </summary>
    [Guid("9E12461E-AC5B-48b8-831B-8D342CFFD81A")]
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]    
    public interface IRCSequence
    {
        /// <summary>
        /// Identifies the sequence as a whole; entries carry their own line numbers.
        /// </summary>
        String SequenceID
        {
            get;
            set;
        }

        /// <summary>
        /// Entries of this sequence
        /// </summary>
        IRCSequenceEntry[] SequenceEntries
        {
            // An array crosses COM as a SAFEARRAY, so callers replace the whole array rather than
            // edit one element in place.
            get;
            set;
        }
    }

    /// <summary>
    /// One line of a sequence; MethodId and PretreatId refer to ids given earlier through
    /// AddMethodSettings and AddPretreatSettings.
    /// </summary>
    [Guid("47255BB8-E30E-4897-A8F1-B0F46D33B013")]
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCSequenceEntry
    {
        /// <summary>
        /// Line number of this sequence entry
        /// </summary>
        Int32 LineNumber
        {
            // Matches the line numbers used by BeginSequenceUpdate, SkipLine, Pause and the
            // sequence lock events.
            get;
            set;
        }


        /// <summary>
        /// Method ID specified in this sequence entry
        /// </summary>
        Int32 MethodId
        {
            // Expected to match an idMethod already passed to AddMethodSettings in the same
            // session.
            get;
            set;
        }

        /// <summary>
        /// Pretreatment ID specified in this sequence entry
        /// </summary>
        Int32 PretreatId
        {
            // Expected to match an idPretreat already passed to AddPretreatSettings in the same
            // session.
            get;
            set;
        }

        /// <summary>
        /// Info related to this sampling
        /// </summary>
        IRCInjectionInfo InjectionInfo
        {
            get;
            set;
        }


        /// <summary>
        /// Number of repetitions for the line
        /// </summary>
        Int32 Repetitions
        {
            // Repetition count for this line; one entry can stand for several runs.
            get;
            set;
        }        
    }

    /// <summary>
    /// Extends a sequence entry with per-error reactions; callers test for it with a cast and fall
    /// back to the base entry.
    /// </summary>
    [Guid("30E9DAC4-BEF6-4A26-9AB6-42331DBE437F")]
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCSequenceEntry_RecoverableError : IRCSequenceEntry
    {
        /// <summary>
        /// Each item pairs a RecoverableErrorId string with a ConfigurableErrorReaction.
        /// </summary>
        Agilent.RapidControl.Types.IRCRecoverableErrorBehavior[] ErrorBehavior
        {
            get;
        }
    }

    /// <summary>
    /// One message per problem; it is read-only because the driver fills it.
    /// </summary>
    [Guid("9484ADBB-3A6D-448e-8600-438C33606CDF")]
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCSequenceError
    {
        String Reason
        {
            get;
            
        }
    }

    /// <summary>
    /// Wrapper so the list can travel as a single out parameter of Reserve, ValidateSequence and
    /// CheckResourceAvailability.
    /// </summary>
    [Guid("DA634F3B-7762-4927-8F14-2DA8114B674A")]
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCSequenceErrors
    {
        IRCSequenceError[] Errors
        {
            get;
        }
    }

    /// <summary>
    /// Values are 0, 1, 2 in rising severity, so appending keeps existing codes stable.
    /// </summary>
    public enum ESequenceValidationResult
    {
        Success,
        RecoverableError,
        FatalError
    }


    /// <summary>
    /// Values 0 to 3 match the numbered results listed on CheckResourceAvailability; reordering
    /// would change that contract.
    /// </summary>
    public enum EResourceAvailabilityResult
    {
        Success,
        ReplenishRequired,
        RecoverableError,
        FatalError
    }

    /// <summary>
    /// Passed to EndFullSequenceMode so the driver can tell a normal finish from a stop or an
    /// abort.
    /// </summary>
    public enum ESequenceModeEndReason
    {
        NormalCompletion,
        SequenceStopped,
        SequenceAborted
    }

    /// <summary>
    /// Raised with the lowest locked line, the same value RequestLockedLineNumber returns.
    /// </summary>
    [ComVisible(false)]
    public delegate void SequenceLockEventHandler(int lockedLineNumber);

    [ComVisible(false)]
    public delegate void UnifiedControlSequenceLockEventHandler(int deviceNum, int lockedLineNumber);



    /// <summary>
    /// eSuccess is 0; the other values explain why BeginSequenceUpdate refused, so append new
    /// reasons at the end.
    /// </summary>
    public enum eBeginSequenceUpdateResult
    {
        eSuccess,
        eStartLineNumberAlreadyLocked,
        eInvalidStartLineNumber,
        eSequenceUpdateAlreadyStarted		
    }
}
