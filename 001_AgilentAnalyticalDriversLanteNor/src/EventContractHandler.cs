/*
 * Receives instrument event notifications over WCF and turns each one into a typed args object
 * that is passed to the matching OnXxx handler of this class. Requests arrive in two shapes. Most
 * dedicated contract operations already carry a ready args object, which is wrapped and forwarded
 * unchanged. The generic SimpleEvent operation carries one flat notification that is split by its
 * selector into the right args type, field by field. For vial-process notifications, SimpleEvent
 * also deserializes a JSON string into private mirror classes and maps their strings to enums
 * through two lookup helpers. The service runs as one shared instance, so every call from every
 * client lands on this object.
 */
using System;
using System.ServiceModel;
using System.Web.Script.Serialization;

namespace Agilent.Analytical.Drivers.LanteNor
{
    /// <summary>
    /// Implementation of the event-only contract for WCF
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, IncludeExceptionDetailInFaults = true)]
    public class EventContractHandler : LanteNorConnectionEvents, LanteNorEvent
    {
        // This class mimics ScheduleElement for JSON serialization from SW
        private class SeqInfo
        {
            /// <summary>
            /// Public fields with the same names as the JSON members let JavaScriptSerializer fill
            /// them by name. Domain stays a string here and is converted to StorageDomainSelector
            /// later by StringToStorageDomainSelector.
            /// </summary>
            public string Domain;
            public ushort ID;
            public ushort Element;
            /// <summary>
            /// JavaScriptSerializer needs a parameterless constructor to create the instance before
            /// it sets the fields.
            /// </summary>
            public SeqInfo() { }
            public SeqInfo(string d, ushort i, ushort e) { Domain = d; ID = i; Element = e; }
        }

        // This class mimics AbsoluteScheduleElement for JSON serialization from SW
        private class AbsSchedElement
        {
            /// <summary>
            /// Action stays as text and is converted afterwards by StringToAction, so a name
            /// missing from that table becomes UNKNOWN.
            /// </summary>
            public string Action;
            public uint Duration;
            /// <summary>
            /// Read as int, but narrowed to byte when copied into AbsoluteScheduleElement.VialID.
            /// </summary>
            public int VialID;
            public byte N;
            public byte OfN;
            public bool Skipped;
            public bool Done;
            public bool Active;
            /// <summary>
            /// Kept as a string. The VialProcessEvent branch parses it with DateTime.TryParse and
            /// falls back to the current UTC time if parsing fails.
            /// </summary>
            public string Start;
            /// <summary>
            /// The JSON must contain this nested object, because the VialProcessEvent branch reads
            /// its members with no null check.
            /// </summary>
            public SeqInfo Sequence;
            /// <summary>
            /// Parameterless constructor used by JavaScriptSerializer during deserialization.
            /// </summary>
            public AbsSchedElement() { }
            public AbsSchedElement(string a, uint d, int v, byte n, byte o, bool s, bool dn, bool av, string st, SeqInfo si) { Action = a; Duration = d; VialID = v;  N = n;  OfN = o;  Skipped = s;  Done = dn;  Active = av; Start = st; Sequence = si;}
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public EventContractHandler()
        {
        }

        /// <summary>
        /// Maps an action name to ScheduleElementAction by exact, case-sensitive comparison,
        /// testing each name in turn until one matches. Any other input returns UNKNOWN, including
        /// null, an empty string or a different case such as "inject", so this step never throws.
        /// </summary>
        private ScheduleElementAction StringToAction(string s)
        {
            if (s == "UNKNOWN") { return ScheduleElementAction.UNKNOWN; }
            if (s == "VIAL_BEGIN") { return ScheduleElementAction.VIAL_BEGIN; }
            if (s == "TRAY_TO_SHUTTER") { return ScheduleElementAction.TRAY_TO_SHUTTER; }
            if (s == "TRAY_TO_BCR") { return ScheduleElementAction.TRAY_TO_BCR; }
            if (s == "READ_BARCODE") { return ScheduleElementAction.READ_BARCODE; }
            if (s == "BCR_TO_SHUTTER") { return ScheduleElementAction.BCR_TO_SHUTTER; }
            if (s == "SHUTTER_TO_OVEN") { return ScheduleElementAction.SHUTTER_TO_OVEN; }
            if (s == "TRIGGER") { return ScheduleElementAction.TRIGGER; }
            if (s == "BEGIN_REPETITION") { return ScheduleElementAction.BEGIN_REPETITION; }
            if (s == "EQUILIBRATE_IN_OVEN") { return ScheduleElementAction.EQUILIBRATE_IN_OVEN; }
            if (s == "EQUILIBRATE_ON_PROBE") { return ScheduleElementAction.EQUILIBRATE_ON_PROBE; }
            if (s == "WAIT_READY") { return ScheduleElementAction.WAIT_READY; }
            if (s == "BEGIN_EXTRACTION") { return ScheduleElementAction.BEGIN_EXTRACTION; }
            if (s == "PRESSURIZE") { return ScheduleElementAction.PRESSURIZE; }
            if (s == "EXTRACT") { return ScheduleElementAction.EXTRACT; }
            if (s == "INJECT") { return ScheduleElementAction.INJECT; }
            if (s == "DESORB") { return ScheduleElementAction.DESORB; }
            if (s == "PURGE") { return ScheduleElementAction.PURGE; }
            if (s == "OVEN_TO_SHUTTER") { return ScheduleElementAction.OVEN_TO_SHUTTER; }
            if (s == "SHUTTER_TO_TRAY") { return ScheduleElementAction.SHUTTER_TO_TRAY; }
            if (s == "SHUTTER_TO_COOL") { return ScheduleElementAction.SHUTTER_TO_COOL; }
            if (s == "COOL") { return ScheduleElementAction.COOL; }
            if (s == "COOL_TO_TRAY") { return ScheduleElementAction.COOL_TO_TRAY; }
            if (s == "SHUTTER_TO_BCR") { return ScheduleElementAction.SHUTTER_TO_BCR; }
            if (s == "COOL_TO_BCR") { return ScheduleElementAction.COOL_TO_BCR; }
            if (s == "BCR_TO_TRAY") { return ScheduleElementAction.BCR_TO_TRAY; }
            if (s == "VIAL_END") { return ScheduleElementAction.VIAL_END; }
            if (s == "WAITING") { return ScheduleElementAction.WAITING; }
            if (s == "WAITING_FOR_EXTERNAL") { return ScheduleElementAction.WAITING_FOR_EXTERNAL; }
            if (s == "WAITING_FOR_DATA_SYSTEM") { return ScheduleElementAction.WAITING_FOR_DATA_SYSTEM; }
            if (s == "WAITING_FOR_TRAY") { return ScheduleElementAction.WAITING_FOR_TRAY; }
            return ScheduleElementAction.UNKNOWN;
        }

        /// <summary>
        /// Uses the same pattern for the sequence's storage domain: exact matches on eight names.
        /// Anything else, null included, yields UNKNOWN.
        /// </summary>
        private StorageDomainSelector StringToStorageDomainSelector(string s)
        {
            if (s == "UNKNOWN") { return StorageDomainSelector.UNKNOWN; }
            if (s == "ACTIVE") { return StorageDomainSelector.ACTIVE; }
            if (s == "VOLATILE") { return StorageDomainSelector.VOLATILE; }
            if (s == "PERSISTENT") { return StorageDomainSelector.PERSISTENT; }
            if (s == "FIXED") { return StorageDomainSelector.FIXED; }
            if (s == "SLEEP") { return StorageDomainSelector.SLEEP; }
            if (s == "WAKEUP") { return StorageDomainSelector.WAKEUP; }
            if (s == "PRIORITY") { return StorageDomainSelector.PRIORITY; }
            return StorageDomainSelector.UNKNOWN;
        }

        /// <summary>
        /// The selector picks which args type to build, fields are copied from the flat
        /// EventSimpleNotification, and one OnXxx handler is called per matched case. A selector
        /// with no case leaves the switch without calling any handler. Every branch builds When by
        /// adding eventTime, a count of seconds, to 1970-01-01 00:00. For example, 86400 gives
        /// 1970-01-02 00:00, and the resulting DateTime has Unspecified kind.
        /// </summary>
        void LanteNorEvent.SimpleEvent(SimpleEvent request )
        {
            // EventSimpleNotification is dereferenced throughout without a null check, so the
            // request must carry it.
            EventSelector2 selector = request.EventSimpleNotification.@event;

            switch (selector)
            {
                case EventSelector2.AsynchronousErrorEvent:
                    AsynchronousErrorEventArgs errorArgs = new AsynchronousErrorEventArgs();
                    // ErrorDetail is created before the optional fields so the args always carry
                    // one. Each field is copied only when its Specified flag is set; otherwise it
                    // keeps the ErrorDetail default.
                    errorArgs.ErrorCode = new ErrorDetail();
                    if (request.EventSimpleNotification.errorCodeSpecified == true)
                    {
                        errorArgs.ErrorCode.ErrorCode = request.EventSimpleNotification.errorCode;
                    }
                    if (request.EventSimpleNotification.errorSeveritySpecified == true)
                    {
                        errorArgs.ErrorCode.Severity = request.EventSimpleNotification.errorSeverity;
                    }
                    if (request.EventSimpleNotification.subsystemSpecified == true)
                    {
                        errorArgs.ErrorCode.Context = request.EventSimpleNotification.subsystem;
                    }
                    // sParm1 carries the error's argument text and is copied unconditionally, null
                    // included.
                    errorArgs.ErrorCode.Arguments = request.EventSimpleNotification.sParm1;
                    errorArgs.When = new DateTime(1970, 1, 1).AddSeconds(request.EventSimpleNotification.eventTime);
                    // WhenSpecified is set in every branch, because When is always filled from
                    // eventTime.
                    errorArgs.WhenSpecified = true;
                    this.OnAsynchronousErrorEvent(this, new LanteNorConnectionEventArgs<AsynchronousErrorEventArgs>(errorArgs));
                    break;

                case EventSelector2.BarcodeReadEvent:
                    BarcodeReadEventArgs barcodeArgs = new BarcodeReadEventArgs();
                    // For a barcode read, sParm1 is the barcode text and vialID identifies the
                    // vial it came from.
                    barcodeArgs.Barcode = request.EventSimpleNotification.sParm1;
                    barcodeArgs.Symbology = request.EventSimpleNotification.barcodeSymbology;
                    barcodeArgs.VialID = request.EventSimpleNotification.vialID;
                    barcodeArgs.When = new DateTime(1970, 1, 1).AddSeconds(request.EventSimpleNotification.eventTime);
                    barcodeArgs.WhenSpecified = true;
                    this.OnBarcodeReadEvent(this, new LanteNorConnectionEventArgs<BarcodeReadEventArgs>(barcodeArgs));
                    break;

                case EventSelector2.ChallengeLicenseEvent:
                    ChallengeLicenseEventArgs challengeEvent = new ChallengeLicenseEventArgs();
                    // The license key travels in sParm1, for both challenge and release
                    // notifications.
                    challengeEvent.LicenseKey = request.EventSimpleNotification.sParm1;
                    challengeEvent.When = new DateTime(1970, 1, 1).AddSeconds(request.EventSimpleNotification.eventTime);
                    challengeEvent.WhenSpecified = true;
                    this.OnChallengeLicenseEvent(this, new LanteNorConnectionEventArgs<ChallengeLicenseEventArgs>(challengeEvent));
                    break;

                case EventSelector2.ConfigurationChangeEvent:
                    ConfigurationChangeEventArgs configurationArgs = new ConfigurationChangeEventArgs();
                    // Both revisions and the configuration selection are copied directly, with no
                    // Specified-flag checks.
                    configurationArgs.FixedConfigurationRevision = request.EventSimpleNotification.fixedConfigurationRevision;
                    configurationArgs.UserConfigurationRevision = request.EventSimpleNotification.userConfigurationRevision;
                    configurationArgs.When = new DateTime(1970, 1, 1).AddSeconds(request.EventSimpleNotification.eventTime);
                    configurationArgs.WhenSpecified = true;
                    configurationArgs.Which = request.EventSimpleNotification.configurationSelection;
                    this.OnConfigurationChangeEvent(this, new LanteNorConnectionEventArgs<ConfigurationChangeEventArgs>(configurationArgs));
                    break;

                case EventSelector2.MethodChangeEvent:
                    MethodChangeEventArgs methodArgs = new MethodChangeEventArgs();
                    // The method selector is built from storageDomain and methodID. The domain is
                    // assigned here without a cast, whereas the SequenceChangeEvent branch casts
                    // it to StorageDomain.
                    methodArgs.Method = new StorageObjectSelector();
                    methodArgs.Method.Domain = request.EventSimpleNotification.storageDomain;
                    methodArgs.Method.ID = request.EventSimpleNotification.methodID;
                    methodArgs.Revision = request.EventSimpleNotification.methodRevision;
                    methodArgs.When = new DateTime(1970, 1, 1).AddSeconds(request.EventSimpleNotification.eventTime);
                    methodArgs.WhenSpecified = true;
                    this.OnMethodChangeEvent(this, new LanteNorConnectionEventArgs<MethodChangeEventArgs>(methodArgs));
                    break;

                case EventSelector2.ParameterIncrementedEvent:
                    ParameterIncrementedEventArgs incrementArgs = new ParameterIncrementedEventArgs();
                    // An absent increment selector is reported as MethodIncrementSelector.NONE
                    // rather than left unset.
                    if (request.EventSimpleNotification.methodIncrementSelectorSpecified == true)
                    {
                        incrementArgs.What = request.EventSimpleNotification.methodIncrementSelector;
                    }
                    else
                    {
                        incrementArgs.What = MethodIncrementSelector.NONE;
                    }
                    // Each loop and transfer-line value is narrowed to ushort and marked Specified
                    // only when the notification flags it. Unflagged values leave both the value
                    // and its Specified flag at their defaults.
                    if (request.EventSimpleNotification.newLoopValueSpecified == true)
                    {
                        incrementArgs.NewLoopValue = (ushort)request.EventSimpleNotification.newLoopValue;
                        incrementArgs.NewLoopValueSpecified = true;
                    }
                    if (request.EventSimpleNotification.oldLoopValueSpecified == true)
                    {
                        incrementArgs.OldLoopValue = (ushort)request.EventSimpleNotification.oldLoopValue;
                        incrementArgs.OldLoopValueSpecified = true;
                    }
                    if (request.EventSimpleNotification.newTransferLineValueSpecified == true)
                    {
                        incrementArgs.NewTransferLineValue = (ushort)request.EventSimpleNotification.newTransferLineValue;
                        incrementArgs.NewTransferLineValueSpecified = true;
                    }
                    if (request.EventSimpleNotification.oldTransferLineValueSpecified == true)
                    {
                        incrementArgs.OldTransferLineValue = (ushort)request.EventSimpleNotification.oldTransferLineValue;
                        incrementArgs.OldTransferLineValueSpecified = true;
                    }
                    // sParm1 holds the old value and sParm2 the new one, as text. A null or empty
                    // string becomes a fixed placeholder, so OldValue and NewValue are never null
                    // or empty after this branch.
                    if (request.EventSimpleNotification.sParm1 != null && request.EventSimpleNotification.sParm1 != "")
                    {
                        incrementArgs.OldValue = request.EventSimpleNotification.sParm1;
                    }
                    else
                    {
                        incrementArgs.OldValue = "Unknown old Value";
                    }
                    if (request.EventSimpleNotification.sParm2 != null && request.EventSimpleNotification.sParm2 != "")
                    {
                        incrementArgs.NewValue = request.EventSimpleNotification.sParm2;
                    }
                    else
                    {
                        incrementArgs.NewValue = "Unknown new value";
                    }
                    incrementArgs.When = new DateTime(1970, 1, 1).AddSeconds(request.EventSimpleNotification.eventTime);
                    incrementArgs.WhenSpecified = true;
                    this.OnParameterIncrementedEvent(this, new LanteNorConnectionEventArgs<ParameterIncrementedEventArgs>(incrementArgs));
                    break;

                case EventSelector2.ReleaseLicenseEvent:
                    ReleaseLicenseEventArgs licenseEvent = new ReleaseLicenseEventArgs();
                    licenseEvent.LicenseKey = request.EventSimpleNotification.sParm1;
                    licenseEvent.When = new DateTime(1970, 1, 1).AddSeconds(request.EventSimpleNotification.eventTime);
                    licenseEvent.WhenSpecified = true;
                    this.OnReleaseLicenseEvent(this, new LanteNorConnectionEventArgs<ReleaseLicenseEventArgs>(licenseEvent));
                    break;

                case EventSelector2.SequenceChangeEvent:
                    SequenceChangeEventArgs sequenceArgs = new SequenceChangeEventArgs();
                    sequenceArgs.When = new DateTime(1970, 1, 1).AddSeconds(request.EventSimpleNotification.eventTime);
                    sequenceArgs.WhenSpecified = true;
                    // The sequence is identified by storageDomain, cast to StorageDomain, plus
                    // iParm1 as its ID. The simple notification carries no sequence revision, so
                    // Revision is set to 0.
                    sequenceArgs.Sequence = new StorageObjectSelector((StorageDomain)(request.EventSimpleNotification.storageDomain),request.EventSimpleNotification.iParm1);
                    sequenceArgs.Revision = 0;
                    this.OnSequenceChangeEvent(this, new LanteNorConnectionEventArgs<SequenceChangeEventArgs>(sequenceArgs));
                    break;

                case EventSelector2.SequencePauseEvent:
                    // This EventArgs has a When member, so it is the namespace's own type and not
                    // System.EventArgs; types in the enclosing namespace take precedence over the
                    // using directive. Pause, resume, start and tick notifications carry only a
                    // time, so this type is enough for them.
                    EventArgs pauseArgs = new EventArgs();
                    pauseArgs.When = new DateTime(1970, 1, 1).AddSeconds(request.EventSimpleNotification.eventTime);
                    pauseArgs.WhenSpecified = true;
                    this.OnSequencePauseEvent(this, new LanteNorConnectionEventArgs<EventArgs>(pauseArgs));
                    break;

                case EventSelector2.SequenceResumeEvent:
                    EventArgs resumeArgs = new EventArgs();
                    resumeArgs.When = new DateTime(1970, 1, 1).AddSeconds(request.EventSimpleNotification.eventTime);
                    resumeArgs.WhenSpecified = true;
                    this.OnSequenceResumeEvent(this, new LanteNorConnectionEventArgs<EventArgs>(resumeArgs));
                    break;

                case EventSelector2.SequenceStartEvent:
                    EventArgs startArgs = new EventArgs();
                    startArgs.When = new DateTime(1970, 1, 1).AddSeconds(request.EventSimpleNotification.eventTime);
                    startArgs.WhenSpecified = true;
                    this.OnSequenceStartEvent(this, new LanteNorConnectionEventArgs<EventArgs>(startArgs));
                    break;

                case EventSelector2.SequenceStopEvent:
                    SequenceStopEventArgs stopArgs = new SequenceStopEventArgs();
                    // stopReason is copied as-is; the branch adds no default or Specified check.
                    stopArgs.Reason = request.EventSimpleNotification.stopReason;
                    stopArgs.When = new DateTime(1970, 1, 1).AddSeconds(request.EventSimpleNotification.eventTime);
                    stopArgs.WhenSpecified = true;
                    this.OnSequenceStopEvent(this, new LanteNorConnectionEventArgs<SequenceStopEventArgs>(stopArgs));
                    break;

                case EventSelector2.SleepWakeEvent:
                    SleepWakeEventArgs sleepWakeArgs = new SleepWakeEventArgs();
                    sleepWakeArgs.NewState = request.EventSimpleNotification.newState;
                    sleepWakeArgs.OldState = request.EventSimpleNotification.oldState;
                    // UsePriorActiveSpecified is set to true regardless of the source, so
                    // usePreviousActiveMethod is always reported as present.
                    sleepWakeArgs.UsePriorActive = request.EventSimpleNotification.usePreviousActiveMethod;
                    sleepWakeArgs.UsePriorActiveSpecified = true;
                    sleepWakeArgs.When = new DateTime(1970, 1, 1).AddSeconds(request.EventSimpleNotification.eventTime);
                    sleepWakeArgs.WhenSpecified = true;
                    this.OnSleepWakeEvent(this, new LanteNorConnectionEventArgs<SleepWakeEventArgs>(sleepWakeArgs));
                    break;

                case EventSelector2.StatusChangeEvent:
                    StatusChangeEventArgs statusArgs = new StatusChangeEventArgs();
                    // readyState becomes the new State, and no previous state is carried.
                    statusArgs.State = request.EventSimpleNotification.readyState;
                    statusArgs.When = new DateTime(1970, 1, 1).AddSeconds(request.EventSimpleNotification.eventTime);
                    statusArgs.WhenSpecified = true;
                    this.OnStatusChangeEvent(this, new LanteNorConnectionEventArgs<StatusChangeEventArgs>(statusArgs));
                    break;

                case EventSelector2.TestZoneEvent:
                    // Only the time is filled. The zone test result args receive no other data
                    // from the simple notification.
                    ZoneTestResultEventArgs zoneTestArgs = new ZoneTestResultEventArgs();
                    zoneTestArgs.When = new DateTime(1970, 1, 1).AddSeconds(request.EventSimpleNotification.eventTime);
                    zoneTestArgs.WhenSpecified = true;
                    this.OnTestZoneEvent(this, new LanteNorConnectionEventArgs<ZoneTestResultEventArgs>(zoneTestArgs));
                    break;

                case EventSelector2.TestEvent:
                    TestEventArgs testArgs = new TestEventArgs();
                    // The test message text travels in sParm1.
                    testArgs.Message = request.EventSimpleNotification.sParm1;
                    testArgs.When = new DateTime(1970, 1, 1).AddSeconds(request.EventSimpleNotification.eventTime);
                    testArgs.WhenSpecified = true;
                    this.OnTestEvent(this, new LanteNorConnectionEventArgs<TestEventArgs>(testArgs));
                    break;

                case EventSelector2.TickEvent:
                    EventArgs tickArgs = new EventArgs();
                    tickArgs.When = new DateTime(1970, 1, 1).AddSeconds(request.EventSimpleNotification.eventTime);
                    tickArgs.WhenSpecified = true;
                    this.OnTickEvent(this, new LanteNorConnectionEventArgs<EventArgs>(tickArgs));
                    break;

                case EventSelector2.VialNotFoundEvent:
                    VialNotFoundEventArgs notFoundArgs = new VialNotFoundEventArgs();
                    // The missing vial's place comes from the from-domain and from-location
                    // fields, the same pair a transfer uses for its source.
                    notFoundArgs.Domain = request.EventSimpleNotification.fromVialDomain;
                    notFoundArgs.Location = request.EventSimpleNotification.fromLocation;
                    notFoundArgs.When = new DateTime(1970, 1, 1).AddSeconds(request.EventSimpleNotification.eventTime);
                    notFoundArgs.WhenSpecified = true;
                    this.OnVialNotFoundEvent(this, new LanteNorConnectionEventArgs<VialNotFoundEventArgs>(notFoundArgs));
                    break;

                case EventSelector2.VialProcessEvent:
                    VialProcessEventArgs processArgs = new VialProcessEventArgs();
                    // ScheduleElement and its Sequence are created first, so the assignments below
                    // have objects to write into.
                    processArgs.ScheduleElement = new AbsoluteScheduleElement();
                    processArgs.ScheduleElement.Sequence = new ScheduleElementSequence();
                    // ovenPosition and priorityVial are plain notification fields and are copied
                    // before the JSON is touched.
                    processArgs.OvenPosition = request.EventSimpleNotification.ovenPosition;
                    processArgs.PriorityVial = request.EventSimpleNotification.priorityVial;
                    // SW sends a string JSON-encoded AbsoluteScheduleElement (unlike many other events)
                    // So, we first JSON deserialize into the local private class, then parse/assign everything we got:
                    JavaScriptSerializer serializer = new JavaScriptSerializer();
                    // sParm1 must hold a JSON object. A malformed string makes Deserialize throw,
                    // and because IncludeExceptionDetailInFaults is on, the exception detail goes
                    // back to the caller as a fault and no handler runs.
                    var ase = serializer.Deserialize<AbsSchedElement>(request.EventSimpleNotification.sParm1);
                    // The string action name becomes the enum through StringToAction, so unknown
                    // names arrive as UNKNOWN.
                    processArgs.ScheduleElement.Action = StringToAction(ase.Action);
                    processArgs.ScheduleElement.Active = ase.Active;
                    processArgs.ScheduleElement.Done = ase.Done;
                    processArgs.ScheduleElement.Duration = ase.Duration;
                    // N and OfN are always marked specified. If the JSON omitted them, they are
                    // still reported, with the value 0.
                    processArgs.ScheduleElement.NSpecified = true;
                    processArgs.ScheduleElement.N = ase.N;
                    processArgs.ScheduleElement.OfNSpecified = true;
                    processArgs.ScheduleElement.OfN = ase.OfN;
                    processArgs.ScheduleElement.Skipped = ase.Skipped;
                    DateTime aseStart;
                    // TryParse uses the current culture. A parsed time without an offset is
                    // treated as local by ToUniversalTime and shifted to UTC. A null, missing or
                    // unparseable Start becomes the moment this line runs.
                    if (DateTime.TryParse(ase.Start, out aseStart) == true)
                    {
                        processArgs.ScheduleElement.Start = aseStart.ToUniversalTime();
                    }
                    else
                    {
                        processArgs.ScheduleElement.Start = DateTime.UtcNow;
                    }
                    // Narrowing int to byte: a VialID above 255 does not fit, and in an unchecked
                    // context it wraps, so 300 becomes 44.
                    processArgs.ScheduleElement.VialID = (byte)ase.VialID;
                    // If the JSON had no Sequence object, ase.Sequence is null here and this line
                    // throws NullReferenceException.
                    processArgs.ScheduleElement.Sequence.Domain = StringToStorageDomainSelector(ase.Sequence.Domain);
                    processArgs.ScheduleElement.Sequence.Element = ase.Sequence.Element;
                    processArgs.ScheduleElement.Sequence.ID = ase.Sequence.ID;
                    // When comes from eventTime, not from the schedule element's Start, so the two
                    // can differ.
                    processArgs.When = new DateTime(1970, 1, 1).AddSeconds(request.EventSimpleNotification.eventTime);
                    processArgs.WhenSpecified = true;
                    this.OnVialProcessEvent(this, new LanteNorConnectionEventArgs<VialProcessEventArgs>(processArgs));
                    break;

                case EventSelector2.VialSkippedEvent:
                    VialSkippedEventArgs skippedArgs = new VialSkippedEventArgs();
                    // The skipped vial is identified by vialID alone; no domain or location is
                    // passed.
                    skippedArgs.Vial = request.EventSimpleNotification.vialID;
                    skippedArgs.When = new DateTime(1970, 1, 1).AddSeconds(request.EventSimpleNotification.eventTime);
                    skippedArgs.WhenSpecified = true;
                    this.OnVialSkippedEvent(this, new LanteNorConnectionEventArgs<VialSkippedEventArgs>(skippedArgs));
                    break;

                case EventSelector2.VialTransferEvent:
                    VialTransferEventArgs transferArgs = new VialTransferEventArgs();
                    // From and To are separate generated types, each filled with its own domain
                    // and location.
                    transferArgs.From = new VialTransferEventArgsFrom();
                    transferArgs.From.Domain = request.EventSimpleNotification.fromVialDomain;
                    transferArgs.From.Location = request.EventSimpleNotification.fromLocation;
                    transferArgs.To = new VialTransferEventArgsTO();
                    transferArgs.To.Domain = request.EventSimpleNotification.toVialDomain;
                    transferArgs.To.Location = request.EventSimpleNotification.toLocation;
                    // vialID identifies which vial moved between the two places.
                    transferArgs.Vial = request.EventSimpleNotification.vialID;
                    transferArgs.When = new DateTime(1970, 1, 1).AddSeconds(request.EventSimpleNotification.eventTime);
                    transferArgs.WhenSpecified = true;
                    this.OnVialTransferEvent(this, new LanteNorConnectionEventArgs<VialTransferEventArgs>(transferArgs));
                    break;
            }
        }


        /// <summary>
        /// The dedicated operations receive a notification that already has the args type. Each one
        /// only wraps it in LanteNorConnectionEventArgs and calls the same OnXxx handler that
        /// SimpleEvent uses for that event, where SimpleEvent has a case for it.
        /// </summary>
        void LanteNorEvent.ActiveScheduleChangeEvent(ActiveScheduleChangeEvent request)
        {
            this.OnActiveScheduleChangeEvent(this, new LanteNorConnectionEventArgs<ActiveScheduleChangeEventArgs>(request.ActiveScheduleChangeEventNotification));
        }

        void LanteNorEvent.AsynchronousErrorEvent(AsynchronousErrorEvent request)
        {
            // Reaches the same handler as the AsynchronousErrorEvent case in SimpleEvent, but the
            // args arrive prebuilt, with whatever When and ErrorCode the sender set.
            this.OnAsynchronousErrorEvent(this, new LanteNorConnectionEventArgs<AsynchronousErrorEventArgs>(request.AsynchronousErrorEventNotification));
        }

        void LanteNorEvent.AsynchronousTraceEvent(AsynchronousTraceEvent request)
        {
            // There is no SimpleEvent case for trace events, so this operation is the only route
            // to OnAsynchronousTraceEvent.
            this.OnAsynchronousTraceEvent(this, new LanteNorConnectionEventArgs<AsynchronousTraceEventArgs>(request.AsynchronousTraceEventNotification));
        }

        void LanteNorEvent.BarcodeErrorEvent(BarcodeErrorEvent request)
        {
            this.OnBarcodeErrorEvent(this, new LanteNorConnectionEventArgs<BarcodeErrorEventArgs>(request.BarcodeErrorEventNotification));
        }

        void LanteNorEvent.BarcodeMismatchEvent(BarcodeMismatchEvent request)
        {
            this.OnBarcodeMismatchEvent(this, new LanteNorConnectionEventArgs<BarcodeMismatchEventArgs>(request.BarcodeMismatchEventNotification));
        }

        void LanteNorEvent.BarcodeReadEvent(BarcodeReadEvent request)
        {
            // Unlike the SimpleEvent branch, nothing is copied or converted here; the notification
            // is forwarded as received.
            this.OnBarcodeReadEvent(this, new LanteNorConnectionEventArgs<BarcodeReadEventArgs>(request.BarcodeReadEventNotification));
        }

        void LanteNorEvent.ChallengeLicenseEvent(ChallengeLicenseEvent request)
        {
            this.OnChallengeLicenseEvent(this, new LanteNorConnectionEventArgs<ChallengeLicenseEventArgs>(request.ChallengeLicenseEventNotification));
        }

        void LanteNorEvent.ConfigurationChangeEvent(ConfigurationChangeEvent request)
        {
            this.OnConfigurationChangeEvent(this, new LanteNorConnectionEventArgs<ConfigurationChangeEventArgs>(request.ConfigurationChangeEventNotification));
        }

        void LanteNorEvent.DisplayChangeEvent(DisplayChangeEvent request)
        {
            // Display, ID, key-press and leak-test notifications have no SimpleEvent case, so
            // these operations are their only route to a handler.
            this.OnDisplayChangeEvent(this, new LanteNorConnectionEventArgs<DisplayChangeEventArgs>(request.DisplayChangeEventNotification));
        }

        void LanteNorEvent.EndTestEvent(EndTestEvent request)
        {
            this.OnEndTestEvent(this, new LanteNorConnectionEventArgs<EndTestEventArgs>(request.EndTestEventNotification));
        }

        void LanteNorEvent.IDChangeEvent(IDChangeEvent request)
        {
            this.OnIDChangeEvent(this, new LanteNorConnectionEventArgs<IDChangeEventArgs>(request.IDChangeEventNotification));
        }

        void LanteNorEvent.KeyPressEvent(KeyPressEvent request)
        {
            this.OnKeyPressEvent(this, new LanteNorConnectionEventArgs<KeyPressEventArgs>(request.KeyPressEventNotification));
        }

        void LanteNorEvent.VialLeakTestStatusChangeEvent(VialLeakTestStatusChangeEvent request)
        {
            this.OnVialLeakTestStatusChangeEvent(this, new LanteNorConnectionEventArgs<VialLeakTestStatusChangeEventArgs>(request.VialLeakTestStatusChangeEventNotification));
        }

        void LanteNorEvent.MethodChangeEvent(MethodChangeEvent request)
        {
            this.OnMethodChangeEvent(this, new LanteNorConnectionEventArgs<MethodChangeEventArgs>(request.MethodChangeEventNotification));
        }

        void LanteNorEvent.MethodNameChangeEvent(MethodNameChangeEvent request)
        {
            this.OnMethodNameChangeEvent(this, new LanteNorConnectionEventArgs<MethodNameChangeEventArgs>(request.MethodNameChangeEventNotification));
        }

        void LanteNorEvent.MoveDataEvent(MoveDataEvent request)
        {
            // Forwarded unchanged; there is no SimpleEvent case for move-data notifications.
            this.OnMoveDataEvent(this, new LanteNorConnectionEventArgs<MoveDataEventArgs>(request.MoveDataEventNotification));
        }

        void LanteNorEvent.OvenTestEvent(OvenTestEvent request)
        {
            this.OnOvenTestEvent(this, new LanteNorConnectionEventArgs<OvenTestEventArgs>(request.OvenTestEventNotification));
        }

        void LanteNorEvent.PneumaticsTestEvent(PneumaticsTestEvent request)
        {
            // The operation name and the args type differ here (PneumaticsTestEvent and
            // PneumaticTestResultEventArgs), so the type argument must match the notification's
            // type.
            this.OnPneumaticsTestEvent(this, new LanteNorConnectionEventArgs<PneumaticTestResultEventArgs>(request.PneumaticsTestEventNotification));
        }

        void LanteNorEvent.RackInsertEvent(RackInsertEvent request)
        {
            this.OnRackInsertEvent(this, new LanteNorConnectionEventArgs<RackInsertEventArgs>(request.RackInsertEventNotification));
        }

        void LanteNorEvent.RackRemoveEvent(RackRemoveEvent request)
        {
            this.OnRackRemoveEvent(this, new LanteNorConnectionEventArgs<RackRemoveEventArgs>(request.RackRemoveEventNotification));
        }

        void LanteNorEvent.ReleaseLicenseEvent(ReleaseLicenseEvent request)
        {
            this.OnReleaseLicenseEvent(this, new LanteNorConnectionEventArgs<ReleaseLicenseEventArgs>(request.ReleaseLicenseEventNotification));
        }

        void LanteNorEvent.SampleStatusChangeEvent(SampleStatusChangeEvent request)
        {
            this.OnSampleStatusChangeEvent(this, new LanteNorConnectionEventArgs<SampleStatusChangeEventArgs>(request.SampleStatusChangeEventNotification));
        }

        void LanteNorEvent.SequenceChangeEvent(SequenceChangeEvent request)
        {
            // The args come prebuilt here, so Revision is whatever the sender supplied, not the 0
            // that the SimpleEvent branch sets.
            this.OnSequenceChangeEvent(this, new LanteNorConnectionEventArgs<SequenceChangeEventArgs>(request.SequenceChangeEventNotification));
        }

        void LanteNorEvent.SequencePauseEvent(SequencePauseEvent request)
        {
            // SequencePauseEventNotification is already the namespace's EventArgs type, which is
            // the same args type the SimpleEvent pause branch builds.
            this.OnSequencePauseEvent(this, new LanteNorConnectionEventArgs<EventArgs>(request.SequencePauseEventNotification));
        }

        void LanteNorEvent.SequenceResumeEvent(SequenceResumeEvent request)
        {
            this.OnSequenceResumeEvent(this, new LanteNorConnectionEventArgs<EventArgs>(request.SequenceResumeEventNotification));
        }

        void LanteNorEvent.SequenceStartEvent(SequenceStartEvent request)
        {
            this.OnSequenceStartEvent(this, new LanteNorConnectionEventArgs<EventArgs>(request.SequenceStartEventNotification));
        }

        void LanteNorEvent.SequenceStopEvent(SequenceStopEvent request)
        {
            this.OnSequenceStopEvent(this, new LanteNorConnectionEventArgs<SequenceStopEventArgs>(request.SequenceStopEventNotification));
        }

        void LanteNorEvent.SetClockDateTimeEvent(SetClockDateTimeEvent request)
        {
            // Clock-set notifications have no SimpleEvent case and reach their handler only
            // through this operation.
            this.OnSetClockDateTimeEvent(this, new LanteNorConnectionEventArgs<SetClockDateTimeEventArgs>(request.SetClockDateTimeEventNotification));
        }

        void LanteNorEvent.StatusChangeEvent(StatusChangeEvent request)
        {
            this.OnStatusChangeEvent(this, new LanteNorConnectionEventArgs<StatusChangeEventArgs>(request.StatusChangeEventNotification));
        }

        void LanteNorEvent.TestEvent(TestEvent request)
        {
            this.OnTestEvent(this, new LanteNorConnectionEventArgs<TestEventArgs>(request.TestEventNotification));
        }

        void LanteNorEvent.StartTestEvent(StartTestEvent request)
        {
            this.OnStartTestEvent(this, new LanteNorConnectionEventArgs<StartTestEventArgs>(request.StartTestEventNotification));
        }

        void LanteNorEvent.TestZoneEvent(TestZoneEvent request)
        {
            // Shares OnTestZoneEvent with the SimpleEvent branch, but here the zone test result
            // fields arrive filled in rather than time-only.
            this.OnTestZoneEvent(this, new LanteNorConnectionEventArgs<ZoneTestResultEventArgs>(request.TestZoneEventNotification));
        }

        void LanteNorEvent.TickEvent(TickEvent request)
        {
            // Tick notifications arrive as the namespace's EventArgs with the sender's When and
            // are forwarded without change.
            this.OnTickEvent(this, new LanteNorConnectionEventArgs<EventArgs>(request.TickEventNotification));
        }

        void LanteNorEvent.VialDelayEvent(VialDelayEvent request)
        {
            this.OnVialDelayEvent(this, new LanteNorConnectionEventArgs<VialDelayEventArgs>(request.VialDelayEventNotification));
        }

        void LanteNorEvent.VialNotFoundEvent(VialNotFoundEvent request)
        {
            this.OnVialNotFoundEvent(this, new LanteNorConnectionEventArgs<VialNotFoundEventArgs>(request.VialNotFoundEventNotification));
        }

        void LanteNorEvent.VialProcessEvent(VialProcessEvent request)
        {
            // No JSON parsing happens on this route; the ScheduleElement arrives already typed, so
            // the Start fallback and byte narrowing of the SimpleEvent branch do not apply.
            this.OnVialProcessEvent(this, new LanteNorConnectionEventArgs<VialProcessEventArgs>(request.VialProcessEventNotification));
        }

        void LanteNorEvent.VialSkippedEvent(VialSkippedEvent request)
        {
            this.OnVialSkippedEvent(this, new LanteNorConnectionEventArgs<VialSkippedEventArgs>(request.VialSkippedEventNotification));
        }

        void LanteNorEvent.VialTransferEvent(VialTransferEvent request)
        {
            // From and To arrive already built and are passed through without any copying.
            this.OnVialTransferEvent(this, new LanteNorConnectionEventArgs<VialTransferEventArgs>(request.VialTransferEventNotification));
        }
        void LanteNorEvent.ParameterIncrementedEvent(ParameterIncrementedEvent request)
        {
            // The placeholder old and new values that SimpleEvent inserts for empty strings are
            // not applied on this route, so OldValue and NewValue may arrive null or empty.
            this.OnParameterIncrementedEvent(this, new LanteNorConnectionEventArgs<ParameterIncrementedEventArgs>(request.ParameterIncrementedEventNotification));
        }

        void LanteNorEvent.SleepWakeEvent(SleepWakeEvent request)
        {
            // UsePriorActiveSpecified keeps whatever the sender set, unlike the SimpleEvent
            // branch, which always sets it to true.
            this.OnSleepWakeEvent(this, new LanteNorConnectionEventArgs<SleepWakeEventArgs>(request.SleepWakeEventNotification));
        }
    }
}
