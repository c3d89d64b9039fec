// Stand-in for the gas chromatograph's SOAP service (the LanteNor contract), not the instrument.
// It keeps the instrument's state in memory: license keys with their expiry and the single
// OWNER slot, stored methods (also those stored under a path) and sequences with their
// revisions, the running sequence, samples and the vial IDs of home locations, interlocks,
// counters, keyboard lock, display lines and mode, sleep state, clock, serial number and
// manufacturing date, the GC, communication and transfer line information, and the event and
// maintenance logs; and it calls the event subscribers back through LanteNorEventClient. A
// missing, unknown, released or expired key gets the fault "15 ..." that the driver reconnects
// on. Operations that no public call of LanteNorConnection reaches answer plainly
// (LanteNorService.Plain.cs). Pass-through commands are answered by a loopback device that
// returns the command.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading;
using Agilent.Analytical.Drivers.LanteNor;

namespace LanteNorStandIn
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple, IncludeExceptionDetailInFaults = true)]
    public partial class LanteNorService : LanteNor
    {
        private class License
        {
            public PrivilegeLevel Level;
            public string Name;
            public DateTime Expires;
        }

        private class StoredMethod
        {
            public MethodSetpoints Setpoints;
            public string Name;
            public uint Revision;
        }

        private class StoredSequence
        {
            public List<SequenceElement> Elements = new List<SequenceElement>();
            public string Name;
            public uint Revision;
        }

        private class Counter
        {
            public uint Value;
            public uint Threshold;
        }

        private enum RunState { Idle, Running, Paused }

        private readonly object m_lock = new object();
        private readonly Dictionary<string, License> m_licenses = new Dictionary<string, License>();
        private string m_ownerKey;
        private readonly Dictionary<Tuple<StorageDomainSelector, int>, StoredMethod> m_methods = new Dictionary<Tuple<StorageDomainSelector, int>, StoredMethod>();
        private readonly Dictionary<Tuple<StorageDomainSelector, int>, StoredSequence> m_sequences = new Dictionary<Tuple<StorageDomainSelector, int>, StoredSequence>();
        private readonly Dictionary<byte, SampleInfo> m_samples = new Dictionary<byte, SampleInfo>();
        private readonly Dictionary<CounterSelector, Counter> m_counters = new Dictionary<CounterSelector, Counter>();
        private readonly Dictionary<string, HashSet<string>> m_subscribers = new Dictionary<string, HashSet<string>>();
        private StorageObjectSelector m_runningSequence;
        private RunState m_runState = RunState.Idle;
        private DateTime m_runStart;
        private UserConfiguration m_userConfiguration = new UserConfiguration();
        private uint m_userConfigurationRevision;
        private OnOffState m_keyboardLock = OnOffState.OFF;
        private DisplayMode m_displayMode = DisplayMode.LOCAL;
        private string[] m_remoteLines = new string[0];
        private SleepWakeState m_sleepState = SleepWakeState.SWS_AWAKE;
        private TimeSpan m_clockOffset = TimeSpan.Zero;
        private string m_serialNumber = "SN-STANDIN";
        private DateTime? m_manufacturingDate;
        private OnOffState m_interlock = OnOffState.OFF;
        private readonly HashSet<Tuple<VialLocationDomainSelector, byte>> m_vialInterlocks = new HashSet<Tuple<VialLocationDomainSelector, byte>>();
        private readonly Dictionary<Tuple<VialLocationDomainSelector, byte>, byte> m_vialIDs = new Dictionary<Tuple<VialLocationDomainSelector, byte>, byte>();
        private uint m_sampleCatalogRevision;
        private readonly Dictionary<string, MethodPlus> m_pathMethods = new Dictionary<string, MethodPlus>();
        private GCInformation m_gcInfo;
        private GCCommunicationInformation m_communicationInfo;
        private TransferLineInfo m_transferLineInfo;
        private readonly List<EventLogEntry> m_eventLog = new List<EventLogEntry>();
        private readonly List<MaintenanceLogEntry> m_maintenanceLog = new List<MaintenanceLogEntry>();

        /// <summary>Seconds one vial takes in a schedule.</summary>
        public const uint SecondsPerVial = 60;

        /// <summary>How many times Reboot was received.</summary>
        public int Reboots { get; private set; }

        public LanteNorService()
        {
            foreach (CounterSelector c in Enum.GetValues(typeof(CounterSelector)))
                if (c != CounterSelector.UNKNOWN)
                    m_counters[c] = new Counter();
        }

        #region licensing

        /// <summary>
        /// The license key of the request. Mono leaves the [MessageHeader] field null, so it is read
        /// from the incoming headers; the driver's message classes put the header in more than one
        /// namespace, so it is found by name alone.
        /// </summary>
        private static string RequestKey()
        {
            MessageHeaders headers = OperationContext.Current.IncomingMessageHeaders;
            for (int i = 0; i < headers.Count; i++)
                if (headers[i].Name == "RequestHeader")
                    return headers.GetHeader<string>(i);
            return null;
        }

        /// <summary>
        /// Throws the "15" fault unless the request's key is held and has not expired.
        /// </summary>
        private License Check()
        {
            string key = RequestKey();
            lock (m_lock)
            {
                License license;
                if (string.IsNullOrEmpty(key) || !m_licenses.TryGetValue(key, out license))
                    throw new FaultException("15 License key is not valid");
                if (license.Expires < DateTime.UtcNow)
                {
                    Drop(key);
                    throw new FaultException("15 License key has expired");
                }
                return license;
            }
        }

        private void Drop(string key)
        {
            m_licenses.Remove(key);
            if (m_ownerKey == key)
                m_ownerKey = null;
        }

        private static DateTime ExpiryOf(uint seconds)
        {
            // A duration of 0 asks for no limit.
            return seconds == 0 ? DateTime.MaxValue : DateTime.UtcNow.AddSeconds(seconds);
        }

        private string OwnerName()
        {
            License owner;
            if (m_ownerKey != null && m_licenses.TryGetValue(m_ownerKey, out owner) && owner.Expires >= DateTime.UtcNow)
                return owner.Name;
            return null;
        }

        public RequestLicenseResponse1 RequestLicense(RequestLicenseRequest request)
        {
            LicenseRequestArgs args = request.LicenseRequest;
            lock (m_lock)
            {
                RequestLicenseResponse response = new RequestLicenseResponse();
                string owner = OwnerName();
                if (args.PrivilegeLevel == PrivilegeLevel.OWNER && owner != null)
                {
                    // The single OWNER slot is taken: no key, and the holder's name.
                    response.OwnerName = owner;
                    return new RequestLicenseResponse1(response);
                }
                if (owner == null && m_ownerKey != null)
                    Drop(m_ownerKey);
                string key = Guid.NewGuid().ToString("N");
                m_licenses[key] = new License { Level = args.PrivilegeLevel, Name = args.RequestorName, Expires = ExpiryOf(args.Duration) };
                if (args.PrivilegeLevel == PrivilegeLevel.OWNER)
                    m_ownerKey = key;
                response.LicenseKey = key;
                response.OwnerName = OwnerName();
                return new RequestLicenseResponse1(response);
            }
        }

        public RenewLicenseResponse RenewLicense(RenewLicenseRequest request)
        {
            License license = Check();
            lock (m_lock)
                license.Expires = ExpiryOf(request.RenewLicenseRequest1);
            return new RenewLicenseResponse();
        }

        public ReleaseLicenseResponse ReleaseLicense(ReleaseLicenseRequest request)
        {
            Check();
            string key = RequestKey();
            lock (m_lock)
                Drop(key);
            return new ReleaseLicenseResponse();
        }

        /// <summary>
        /// The owner of the calling key. Owner holds no fields, so the answer shows only that the
        /// key is held.
        /// </summary>
        public ConfirmLicenseResponse ConfirmLicense(ConfirmLicenseRequest request)
        {
            Check();
            return new ConfirmLicenseResponse(new Owner());
        }

        /// <summary>Whether the given key is held and has not expired.</summary>
        public bool IsLicenseValid(string key)
        {
            lock (m_lock)
            {
                License license;
                return key != null && m_licenses.TryGetValue(key, out license) && license.Expires >= DateTime.UtcNow;
            }
        }

        #endregion

        #region identity, status, clock, configuration

        public EchoResponse Echo(EchoRequest request)
        {
            Check();
            return new EchoResponse(request.EchoRequest1);
        }

        public GetIDResponse GetID(GetIDRequest request)
        {
            Check();
            return new GetIDResponse(new InstrumentID());
        }

        public GetStatusResponse GetStatus(GetStatusRequest request)
        {
            Check();
            return new GetStatusResponse(new Status());
        }

        public GetSerialNumberResponse GetSerialNumber(GetSerialNumberRequest request)
        {
            Check();
            lock (m_lock)
                return new GetSerialNumberResponse(m_serialNumber);
        }

        public SetSerialNumberResponse SetSerialNumber(SetSerialNumberRequest request)
        {
            Check();
            lock (m_lock)
                m_serialNumber = request.SetSerialNumberRequest1;
            return new SetSerialNumberResponse();
        }

        public GetClockDateTimeResponse GetClockDateTime(GetClockDateTimeRequest request)
        {
            Check();
            lock (m_lock)
                return new GetClockDateTimeResponse(new ClockDateTime { Value = DateTime.UtcNow + m_clockOffset });
        }

        public SetClockDateTimeResponse SetClockDateTime(SetClockDateTimeRequest request)
        {
            Check();
            lock (m_lock)
                m_clockOffset = request.SetClockDateTimeRequest1.Value.ToUniversalTime() - DateTime.UtcNow;
            return new SetClockDateTimeResponse();
        }

        public GetUserConfigurationResponse GetUserConfiguration(GetUserConfigurationRequest request)
        {
            Check();
            lock (m_lock)
                return new GetUserConfigurationResponse(new GetUserConfigurationResponseArgs { UserConfiguration = m_userConfiguration, Revision = m_userConfigurationRevision });
        }

        public SetUserConfigurationResponse SetUserConfiguration(SetUserConfigurationRequest request)
        {
            Check();
            lock (m_lock)
            {
                m_userConfiguration = request.SetUserConfigurationRequest1;
                return new SetUserConfigurationResponse(new SetUserConfigurationResponseArgs { Revision = ++m_userConfigurationRevision });
            }
        }

        /// <summary>The user configuration goes back to its defaults, under a new revision.</summary>
        public ResetUserConfigurationResponse ResetUserConfiguration(ResetUserConfigurationRequest request)
        {
            Check();
            lock (m_lock)
            {
                m_userConfiguration = new UserConfiguration();
                m_userConfigurationRevision++;
                m_maintenanceLog.Add(new MaintenanceLogEntry());
            }
            return new ResetUserConfigurationResponse();
        }

        /// <summary>
        /// The user configuration over the fixed one; the fixed configuration (the hardware) is
        /// never changed here, so its revision stays 0.
        /// </summary>
        public GetEffectiveConfigurationResponse GetEffectiveConfiguration(GetEffectiveConfigurationRequest request)
        {
            Check();
            lock (m_lock)
                return new GetEffectiveConfigurationResponse(new GetEffectiveConfigurationResponseArgs { EffectiveConfiguration = new EffectiveConfiguration(), FixedRevision = 0, UserRevision = m_userConfigurationRevision });
        }

        public GetFixedConfigurationResponse GetFixedConfiguration(GetFixedConfigurationRequest request)
        {
            Check();
            return new GetFixedConfigurationResponse(new GetFixedConfigurationResponseArgs { FixedConfiguration = new FixedConfiguration(), Revision = 0 });
        }

        public GetPowerUpStatusResponse GetPowerUpStatus(GetPowerUpStatusRequest request)
        {
            Check();
            return new GetPowerUpStatusResponse(new PowerUpStatus());
        }

        public GetManufacturingDateResponse GetManufacturingDate(GetManufacturingDateRequest request)
        {
            Check();
            lock (m_lock)
                return new GetManufacturingDateResponse(new GetManufacturingDateResponseArgs { ManufacturingDate = m_manufacturingDate.GetValueOrDefault(), ManufacturingDateSpecified = m_manufacturingDate.HasValue });
        }

        public SetManufacturingDateResponse SetManufacturingDate(SetManufacturingDateRequest request)
        {
            Check();
            lock (m_lock)
                m_manufacturingDate = request.SetManufacturingDateRequest1;
            return new SetManufacturingDateResponse();
        }

        public GetGCInfoResponse GetGCInfo(GetGCInfoRequest request)
        {
            Check();
            lock (m_lock)
                return new GetGCInfoResponse(m_gcInfo);
        }

        public SetGCInfoResponse SetGCInfo(SetGCInfoRequest request)
        {
            Check();
            lock (m_lock)
                m_gcInfo = request.SetGCInfoRequest1;
            return new SetGCInfoResponse();
        }

        public GetGCCommunicationInfoResponse GetGCCommunicationInfo(GetGCCommunicationInfoRequest request)
        {
            Check();
            lock (m_lock)
                return new GetGCCommunicationInfoResponse(m_communicationInfo);
        }

        public SetGCCommunicationInfoResponse SetGCCommunicationInfo(SetGCCommunicationInfoRequest request)
        {
            Check();
            lock (m_lock)
                m_communicationInfo = request.SetGCCommunicationInfoRequest1;
            return new SetGCCommunicationInfoResponse();
        }

        public GetTransferLineInfoResponse GetTransferLineInfo(GetTransferLineInfoRequest request)
        {
            Check();
            lock (m_lock)
                return new GetTransferLineInfoResponse(m_transferLineInfo);
        }

        public SetTransferLineInfoResponse SetTransferLineInfo(SetTransferLineInfoRequest request)
        {
            Check();
            lock (m_lock)
                m_transferLineInfo = request.SetTransferLineInfoRequest1;
            return new SetTransferLineInfoResponse();
        }

        #endregion

        #region methods

        private static Tuple<StorageDomainSelector, int> Key(StorageObjectSelector selector)
        {
            return Tuple.Create(selector.Domain, selector.ID);
        }

        private StoredMethod Method(StorageObjectSelector selector)
        {
            StoredMethod method;
            if (!m_methods.TryGetValue(Key(selector), out method))
                throw new FaultException("No method " + selector.ID + " in " + selector.Domain);
            return method;
        }

        public GetMethodCatalogResponse GetMethodCatalog(GetMethodCatalogRequest request)
        {
            Check();
            lock (m_lock)
            {
                MethodCatalog catalog = new MethodCatalog();
                catalog.Method = m_methods.Where(m => m.Key.Item1 == request.GetMethodCatalogRequest1).OrderBy(m => m.Key.Item2)
                    .Select(m => new MethodCatalogMethod { ID = (ushort)m.Key.Item2, Name = m.Value.Name }).ToArray();
                return new GetMethodCatalogResponse(catalog);
            }
        }

        public SetMethodResponse SetMethod(SetMethodRequest request)
        {
            Check();
            SetMethodRequestArgs args = request.SetMethodRequest1;
            uint revision;
            lock (m_lock)
            {
                StoredMethod method;
                if (!m_methods.TryGetValue(Key(args.Selector), out method))
                    m_methods[Key(args.Selector)] = method = new StoredMethod { Name = "Method " + args.Selector.ID };
                method.Setpoints = args.Method;
                revision = ++method.Revision;
            }
            MethodChangeEventArgs changed = new MethodChangeEventArgs { Method = args.Selector, Revision = revision, When = DateTime.UtcNow, WhenSpecified = true };
            Notify(EventSelector2.MethodChangeEvent.ToString(), client => client.MethodChangeEvent(changed));
            return new SetMethodResponse(new SetMethodResponseArgs { Revision = revision });
        }

        public GetMethodResponse GetMethod(GetMethodRequest request)
        {
            Check();
            lock (m_lock)
            {
                StoredMethod method = Method(request.GetMethodRequest1);
                return new GetMethodResponse(new GetMethodResponseArgs { MethodSetpoints = method.Setpoints, Revision = method.Revision });
            }
        }

        public GetMethodNameResponse GetMethodName(GetMethodNameRequest request)
        {
            Check();
            lock (m_lock)
                return new GetMethodNameResponse(Method(request.GetMethodNameRequest1).Name);
        }

        public SetMethodNameResponse SetMethodName(SetMethodNameRequest request)
        {
            Check();
            lock (m_lock)
                Method(request.SetMethodNameRequest1.Selector).Name = request.SetMethodNameRequest1.Name;
            return new SetMethodNameResponse();
        }

        /// <summary>A method stored under a path; each store there moves its revision.</summary>
        public SetMethodPlusResponse SetMethodPlus(SetMethodPlusRequest request)
        {
            Check();
            SetMethodPlusRequestArgs args = request.SetMethodPlusRequest1;
            if (string.IsNullOrEmpty(args.Path))
                throw new FaultException("No method path");
            lock (m_lock)
            {
                MethodPlus stored;
                uint revision = m_pathMethods.TryGetValue(args.Path, out stored) ? stored.Revision + 1 : 1;
                m_pathMethods[args.Path] = new MethodPlus { Revision = revision, MethodSetpoints = args.MethodPlus.MethodSetpoints, Configuration = args.MethodPlus.Configuration };
                return new SetMethodPlusResponse(new SetMethodPlusResponseArgs { Revision = revision });
            }
        }

        public GetMethodPlusResponse GetMethodPlus(GetMethodPlusRequest request)
        {
            Check();
            string path = request.GetMethodPlusRequest1.Path;
            lock (m_lock)
            {
                MethodPlus stored;
                if (path == null || !m_pathMethods.TryGetValue(path, out stored))
                    throw new FaultException("No method at " + path);
                return new GetMethodPlusResponse(stored);
            }
        }

        #endregion

        #region sequences

        private StoredSequence Sequence(StorageDomainSelector domain, int id)
        {
            StoredSequence sequence;
            if (!m_sequences.TryGetValue(Tuple.Create(domain, id), out sequence))
                m_sequences[Tuple.Create(domain, id)] = sequence = new StoredSequence();
            return sequence;
        }

        public AppendSequenceElementsResponse AppendSequenceElements(AppendSequenceElementsRequest request)
        {
            Check();
            AppendSequenceElementsRequestArgs args = request.AppendSequenceElementsRequest1;
            lock (m_lock)
            {
                StoredSequence sequence = Sequence(args.Domain, args.ID);
                sequence.Elements.AddRange(args.Items ?? new SequenceElement[0]);
                if (args.SequenceName != null)
                    sequence.Name = args.SequenceName;
                return new AppendSequenceElementsResponse(new AppendSequenceElementsResponseArgs { Revision = ++sequence.Revision });
            }
        }

        public InsertSequenceElementsResponse InsertSequenceElements(InsertSequenceElementsRequest request)
        {
            Check();
            InsertSequenceElementsRequestArgs args = request.InsertSequenceElementsRequest1;
            lock (m_lock)
            {
                StoredSequence sequence = Sequence(args.Domain, args.ID);
                sequence.Elements.InsertRange(Math.Min((int)args.Before, sequence.Elements.Count), args.Items ?? new SequenceElement[0]);
                return new InsertSequenceElementsResponse(new InsertSequenceElementsResponseArgs { Revision = ++sequence.Revision });
            }
        }

        public RemoveSequenceElementsResponse RemoveSequenceElements(RemoveSequenceElementsRequest request)
        {
            Check();
            RemoveSequenceElementsRequestArgs args = request.RemoveSequenceElementsRequest1;
            lock (m_lock)
            {
                StoredSequence sequence = Sequence(args.Domain, args.ID);
                int first = Math.Min((int)args.First, sequence.Elements.Count);
                sequence.Elements.RemoveRange(first, Math.Min((int)args.MaxItems, sequence.Elements.Count - first));
                return new RemoveSequenceElementsResponse(new RemoveSequenceElementsResponseArgs { Revision = ++sequence.Revision });
            }
        }

        public ClearSequenceResponse ClearSequence(ClearSequenceRequest request)
        {
            Check();
            ClearSequenceRequestArgs args = request.ClearSequenceRequest1;
            lock (m_lock)
            {
                StoredSequence sequence = Sequence(args.Domain, args.ID);
                sequence.Elements.Clear();
                return new ClearSequenceResponse(new ClearSequenceResponseArgs { Revision = ++sequence.Revision });
            }
        }

        public GetSequenceElementsResponse GetSequenceElements(GetSequenceElementsRequest request)
        {
            Check();
            GetSequenceElementsRequestArgs args = request.GetSequenceElementsRequest1;
            lock (m_lock)
            {
                StoredSequence sequence = Sequence(args.Domain, args.ID);
                SequenceElement[] elements = sequence.Elements.Skip(args.First).Take(args.MaxItems).ToArray();
                return new GetSequenceElementsResponse(new GetSequenceElementsResponseArgs { Element = elements, Revision = sequence.Revision });
            }
        }

        /// <summary>The catalog holds one entry per sequence ID, from 0 to the highest ID stored.</summary>
        public GetSequenceCatalogResponse GetSequenceCatalog(GetSequenceCatalogRequest request)
        {
            Check();
            lock (m_lock)
            {
                StorageDomainSelector domain = request.GetSequenceCatalogRequest1;
                int count = m_sequences.Keys.Where(k => k.Item1 == domain).Select(k => k.Item2 + 1).DefaultIfEmpty(0).Max();
                SequenceCatalog catalog = new SequenceCatalog();
                catalog.Sequence = Enumerable.Range(0, count).Select(id =>
                {
                    StoredSequence s;
                    m_sequences.TryGetValue(Tuple.Create(domain, id), out s);
                    return new SequenceCatalogSequence { Size = (ushort)(s == null ? 0 : s.Elements.Count), Revision = s == null ? 0 : s.Revision };
                }).ToArray();
                return new GetSequenceCatalogResponse(catalog);
            }
        }

        public StartSequenceResponse StartSequence(StartSequenceRequest request)
        {
            Check();
            lock (m_lock)
            {
                if (m_runState != RunState.Idle)
                    throw new FaultException("A sequence is already running");
                StorageObjectSelector which = request.StartSequenceRequest1;
                StoredSequence sequence = Sequence(which.Domain, which.ID);
                if (sequence.Elements.Count == 0)
                    throw new FaultException("Sequence " + which.ID + " in " + which.Domain + " is empty");
                m_runningSequence = which;
                m_runState = RunState.Running;
                m_runStart = DateTime.UtcNow;
                Counter injections;
                // The INJECTIONS counter takes every vial of the sequence when it starts, whether
                // or not the run is stopped later. Elements of vials 1 to 3 and 5 to 6 add 5. An
                // instrument counts each injection as it is made.
                if (m_counters.TryGetValue(CounterSelector.INJECTIONS, out injections))
                    injections.Value += (uint)Expand(sequence, which, 0, int.MaxValue).Count;
            }
            return new StartSequenceResponse();
        }

        public PauseCurrentSequenceResponse PauseCurrentSequence(PauseCurrentSequenceRequest request)
        {
            Check();
            lock (m_lock)
            {
                if (m_runState != RunState.Running)
                    throw new FaultException("No sequence is running");
                m_runState = RunState.Paused;
                if (!request.PauseCurrentSequenceRequest1.UnlockKeyboard)
                    m_keyboardLock = OnOffState.ON;
            }
            return new PauseCurrentSequenceResponse();
        }

        public ResumeCurrentSequenceResponse ResumeCurrentSequence(ResumeCurrentSequenceRequest request)
        {
            Check();
            lock (m_lock)
            {
                if (m_runState != RunState.Paused)
                    throw new FaultException("No sequence is paused");
                m_runState = RunState.Running;
            }
            return new ResumeCurrentSequenceResponse();
        }

        public StopCurrentSequenceResponse StopCurrentSequence(StopCurrentSequenceRequest request)
        {
            Check();
            lock (m_lock)
            {
                m_runState = RunState.Idle;
                m_runningSequence = null;
            }
            return new StopCurrentSequenceResponse();
        }

        /// <summary>
        /// One schedule element per vial of each sequence element from the given element on, at
        /// most max of them.
        /// </summary>
        private static List<AbsoluteScheduleElement> Expand(StoredSequence sequence, StorageObjectSelector which, int firstElement, int max)
        {
            List<AbsoluteScheduleElement> result = new List<AbsoluteScheduleElement>();
            for (int e = firstElement; e < sequence.Elements.Count && result.Count < max; e++)
            {
                SequenceElement element = sequence.Elements[e];
                int vials = element.LastVial - element.FirstVial + 1;
                for (int v = 0; v < vials && result.Count < max; v++)
                {
                    result.Add(new AbsoluteScheduleElement
                    {
                        Action = ScheduleElementAction.INJECT,
                        Duration = SecondsPerVial,
                        VialID = (byte)(element.FirstVial + v),
                        N = (byte)(v + 1), NSpecified = true,
                        OfN = (byte)vials, OfNSpecified = true,
                        Sequence = new ScheduleElementSequence { Domain = which.Domain, ID = (ushort)which.ID, Element = (ushort)e },
                    });
                }
            }
            return result;
        }

        public GetSequenceScheduleResponse GetSequenceSchedule(GetSequenceScheduleRequest request)
        {
            Check();
            GetSequenceScheduleRequestArgs args = request.GetSequenceScheduleRequest1;
            lock (m_lock)
            {
                StorageObjectSelector which = args.InitialState.Sequence;
                StoredSequence sequence = Sequence(which.Domain, which.ID);
                List<AbsoluteScheduleElement> elements = Expand(sequence, which, (int)args.InitialState.Element, args.ProjectedElements);
                uint next = elements.Count == 0 ? args.InitialState.Element : (uint)elements[elements.Count - 1].Sequence.Element + 1;
                ScheduleElement[] schedule = elements.Select(a => new ScheduleElement { Action = a.Action, Duration = a.Duration, VialID = a.VialID, N = a.N, NSpecified = true, OfN = a.OfN, OfNSpecified = true, Sequence = a.Sequence }).ToArray();
                return new GetSequenceScheduleResponse(new GetSequenceScheduleResponseArgs { Schedule = schedule, ProjectedState = new RelativeSequenceSystemState(next, which) });
            }
        }

        public GetActiveScheduleResponse GetActiveSchedule(GetActiveScheduleRequest request)
        {
            Check();
            lock (m_lock)
            {
                if (m_runningSequence == null)
                    return new GetActiveScheduleResponse(new GetActiveScheduleResponseArgs { Schedule = new AbsoluteScheduleElement[0] });
                StoredSequence sequence = Sequence(m_runningSequence.Domain, m_runningSequence.ID);
                List<AbsoluteScheduleElement> elements = Expand(sequence, m_runningSequence, 0, request.GetActiveScheduleRequest1.ProjectedElements);
                for (int i = 0; i < elements.Count; i++)
                {
                    // Starts are laid out from the run start, SecondsPerVial apart, and element 0
                    // stays the active one, so this schedule never moves on with time as a running
                    // instrument's would. With a run started at 10:00:00, the third vial is given
                    // 10:02:00.
                    elements[i].Start = m_runStart.AddSeconds(i * SecondsPerVial);
                    elements[i].Active = i == 0 && m_runState == RunState.Running;
                }
                return new GetActiveScheduleResponse(new GetActiveScheduleResponseArgs { Schedule = elements.ToArray(), ProjectedState = new RelativeSequenceSystemState((uint)sequence.Elements.Count, m_runningSequence) });
            }
        }

        /// <summary>SequenceVialStatus holds no fields: the answer shows only that the call succeeds.</summary>
        public GetSequenceVialStatusResponse GetSequenceVialStatus(GetSequenceVialStatusRequest request)
        {
            Check();
            return new GetSequenceVialStatusResponse(new SequenceVialStatus());
        }

        /// <summary>SequenceLog holds no fields: the answer shows only that the call succeeds.</summary>
        public GetSequenceLogResponse GetSequenceLog(GetSequenceLogRequest request)
        {
            Check();
            return new GetSequenceLogResponse(new SequenceLog());
        }

        #endregion

        #region samples, vials and counters

        public SetSampleInfoResponse SetSampleInfo(SetSampleInfoRequest request)
        {
            Check();
            lock (m_lock)
            {
                m_samples[request.SetSampleInfoRequest1.VialID] = request.SetSampleInfoRequest1.Info;
                m_sampleCatalogRevision++;
            }
            return new SetSampleInfoResponse();
        }

        /// <summary>SampleCatalog holds no fields; its revision moves with each sample stored or reset.</summary>
        public GetSampleCatalogResponse GetSampleCatalog(GetSampleCatalogRequest request)
        {
            Check();
            lock (m_lock)
                return new GetSampleCatalogResponse(new GetSampleCatalogResponseArgs { SampleCatalog = new SampleCatalog(), Revision = m_sampleCatalogRevision });
        }

        public ResetSampleCatalogResponse ResetSampleCatalog(ResetSampleCatalogRequest request)
        {
            Check();
            lock (m_lock)
            {
                m_samples.Clear();
                m_sampleCatalogRevision++;
                m_maintenanceLog.Add(new MaintenanceLogEntry());
            }
            return new ResetSampleCatalogResponse();
        }

        /// <summary>
        /// The vial ID of a home location; a location without one gets the lowest free ID when
        /// asked to allocate, else 0 (no vial).
        /// </summary>
        public GetVialIDResponse GetVialID(GetVialIDRequest request)
        {
            Check();
            GetVialIDRequestArgs args = request.GetVialIDRequest1;
            lock (m_lock)
            {
                byte id;
                if (!m_vialIDs.TryGetValue(Tuple.Create(args.Domain, args.Location), out id) && args.AllocateNewIfNone)
                {
                    for (id = 1; m_vialIDs.ContainsValue(id); id++) { }
                    m_vialIDs[Tuple.Create(args.Domain, args.Location)] = id;
                }
                return new GetVialIDResponse(id);
            }
        }

        /// <summary>
        /// Reads the barcode of the vial at a location: the expected barcode of its sample.
        /// </summary>
        public ReadBarcodeResponse ReadBarcode(ReadBarcodeRequest request)
        {
            Check();
            ReadBarcodeRequestArgs args = request.ReadBarcodeRequest1;
            BarcodeReadEventArgs read;
            lock (m_lock)
            {
                byte vial;
                SampleInfo info;
                if (!m_vialIDs.TryGetValue(Tuple.Create(args.Domain, args.Location), out vial))
                    throw new FaultException("No vial at " + args.Domain + " " + args.Location);
                if (!m_samples.TryGetValue(vial, out info) || info.Barcode == null)
                    throw new FaultException("No barcode on vial " + vial);
                read = new BarcodeReadEventArgs { Barcode = info.Barcode.Expected, Symbology = args.Symbology, VialID = vial, When = DateTime.UtcNow, WhenSpecified = true };
            }
            Notify(EventSelector2.BarcodeReadEvent.ToString(), client => client.BarcodeReadEvent(read));
            return new ReadBarcodeResponse(new ReadBarcodeResponseArgs { Barcode = read.Barcode, Symbology = read.Symbology });
        }

        public SetInterlockResponse SetInterlock(SetInterlockRequest request)
        {
            Check();
            lock (m_lock)
                m_interlock = request.SetInterlockRequest1;
            return new SetInterlockResponse();
        }

        public GetInterlockResponse GetInterlock(GetInterlockRequest request)
        {
            Check();
            lock (m_lock)
                return new GetInterlockResponse(m_interlock);
        }

        /// <summary>Interlocks or frees the locations Min to Max of a domain.</summary>
        public SetVialInterlockResponse SetVialInterlock(SetVialInterlockRequest request)
        {
            Check();
            SetVialInterlockRequestArgs args = request.SetVialInterlockRequest1;
            lock (m_lock)
            {
                for (int location = args.Min; location <= args.Max; location++)
                {
                    if (args.Interlock)
                        m_vialInterlocks.Add(Tuple.Create(args.Domain, (byte)location));
                    else
                        m_vialInterlocks.Remove(Tuple.Create(args.Domain, (byte)location));
                }
            }
            return new SetVialInterlockResponse();
        }

        public GetVialInterlockResponse GetVialInterlock(GetVialInterlockRequest request)
        {
            Check();
            VialLocationSelector selector = request.GetVialInterlockRequest1;
            lock (m_lock)
                return new GetVialInterlockResponse(m_vialInterlocks.Contains(Tuple.Create(selector.Domain, selector.Location)));
        }

        public GetSampleStatusResponse GetSampleStatus(GetSampleStatusRequest request)
        {
            Check();
            lock (m_lock)
            {
                SampleInfo info;
                if (!m_samples.TryGetValue(request.GetSampleStatusRequest1, out info))
                    throw new FaultException("No sample in vial " + request.GetSampleStatusRequest1);
                return new GetSampleStatusResponse(new SampleStatus { Info = info });
            }
        }

        /// <summary>The counters a selector names; UNKNOWN names them all.</summary>
        private IEnumerable<CounterSelector> Counters(IEnumerable<CounterSelector> which)
        {
            foreach (CounterSelector s in which ?? new CounterSelector[0])
            {
                if (s == CounterSelector.UNKNOWN)
                {
                    foreach (CounterSelector c in m_counters.Keys)
                        yield return c;
                }
                else if (m_counters.ContainsKey(s))
                    yield return s;
                else
                    throw new FaultException("No counter " + s);
            }
        }

        public GetCounterStatusResponse GetCounterStatus(GetCounterStatusRequest request)
        {
            Check();
            lock (m_lock)
                return new GetCounterStatusResponse(Counters(request.GetCounterStatusRequest1.Counters).Distinct()
                    .Select(c => new CounterStatusElement { Counter = c, Value = m_counters[c].Value, Threshold = m_counters[c].Threshold }).ToArray());
        }

        public SetCounterThresholdResponse SetCounterThreshold(SetCounterThresholdRequest request)
        {
            Check();
            SetCounterThresholdRequestArgs args = request.SetCounterThresholdRequest1;
            if (!args.CountSpecified)
                throw new FaultException("Only count thresholds are kept by this instrument");
            lock (m_lock)
                foreach (CounterSelector c in Counters(args.Counter))
                    m_counters[c].Threshold = args.Count;
            return new SetCounterThresholdResponse();
        }

        public ResetCounterThresholdResponse ResetCounterThreshold(ResetCounterThresholdRequest request)
        {
            Check();
            lock (m_lock)
                foreach (CounterSelector c in Counters(new[] { request.ResetCounterThresholdRequest1 }))
                    m_counters[c].Threshold = 0;
            return new ResetCounterThresholdResponse();
        }

        public ResetCounterValueResponse ResetCounterValue(ResetCounterValueRequest request)
        {
            Check();
            lock (m_lock)
                foreach (CounterSelector c in Counters(new[] { request.ResetCounterValueRequest1 }))
                    m_counters[c].Value = 0;
            return new ResetCounterValueResponse();
        }

        public ClearCounterResponse ClearCounter(ClearCounterRequest request)
        {
            Check();
            lock (m_lock)
                foreach (CounterSelector c in Counters(new[] { request.ClearCounterRequest1 }))
                    m_counters[c] = new Counter();
            return new ClearCounterResponse();
        }

        #endregion

        #region panel and display

        public SetKeyboardLockResponse SetKeyboardLock(SetKeyboardLockRequest request)
        {
            Check();
            lock (m_lock)
                m_keyboardLock = request.SetKeyboardLockRequest1;
            return new SetKeyboardLockResponse();
        }

        public GetKeyboardLockResponse GetKeyboardLock(GetKeyboardLockRequest request)
        {
            Check();
            lock (m_lock)
                return new GetKeyboardLockResponse(m_keyboardLock);
        }

        public SetRemoteDisplayLinesResponse SetRemoteDisplayLines(SetRemoteDisplayLinesRequest request)
        {
            Check();
            lock (m_lock)
                m_remoteLines = request.SetRemoteDisplayLinesRequest1.Line ?? new string[0];
            return new SetRemoteDisplayLinesResponse();
        }

        public GetRemoteDisplayLinesResponse GetRemoteDisplayLines(GetRemoteDisplayLinesRequest request)
        {
            Check();
            lock (m_lock)
                return new GetRemoteDisplayLinesResponse(new DisplayLines { Line = m_remoteLines });
        }

        /// <summary>
        /// The front panel shows the remote lines in REMOTE mode, else the instrument's own state.
        /// </summary>
        public GetLocalDisplayLinesResponse GetLocalDisplayLines(GetLocalDisplayLinesRequest request)
        {
            Check();
            lock (m_lock)
            {
                string[] lines = m_displayMode == DisplayMode.REMOTE ? m_remoteLines : new[]
                {
                    m_sleepState == SleepWakeState.SWS_ASLEEP ? "ASLEEP" : "AWAKE",
                    "Sequence " + m_runState,
                    "Keyboard lock " + m_keyboardLock,
                };
                return new GetLocalDisplayLinesResponse(new DisplayLines { Line = lines });
            }
        }

        public GetDisplayModeResponse GetDisplayMode(GetDisplayModeRequest request)
        {
            Check();
            lock (m_lock)
                return new GetDisplayModeResponse(m_displayMode);
        }

        public SetDisplayModeResponse SetDisplayMode(SetDisplayModeRequest request)
        {
            Check();
            lock (m_lock)
                m_displayMode = request.SetDisplayModeRequest1;
            return new SetDisplayModeResponse();
        }

        /// <summary>Each key played is pressed on the panel: one KeyPressEvent a key, in order.</summary>
        public PlayKeystrokesResponse PlayKeystrokes(PlayKeystrokesRequest request)
        {
            Check();
            foreach (KeystrokeSelector key in request.PlayKeystrokesRequest1.Keys ?? new KeystrokeSelector[0])
            {
                KeyPressEventArgs pressed = new KeyPressEventArgs { When = DateTime.UtcNow, WhenSpecified = true };
                Notify("KeyPressEvent", client => client.KeyPressEvent(pressed));
            }
            return new PlayKeystrokesResponse();
        }

        #endregion

        #region events

        private void Subscribe(string target, IEnumerable<string> events)
        {
            lock (m_lock)
            {
                HashSet<string> selected;
                if (!m_subscribers.TryGetValue(target, out selected))
                    m_subscribers[target] = selected = new HashSet<string>();
                selected.UnionWith(events);
            }
        }

        private void Unsubscribe(string target, IEnumerable<string> events)
        {
            lock (m_lock)
            {
                HashSet<string> selected;
                if (!m_subscribers.TryGetValue(target, out selected))
                    return;
                selected.ExceptWith(events);
                if (selected.Count == 0)
                    m_subscribers.Remove(target);
            }
        }

        /// <summary>
        /// Enters an event in the event log and sends it, after the reply to the current request, to
        /// every subscriber of it or of all events ("*", SubscribeToEvents3). A subscriber that
        /// cannot be reached is dropped.
        /// </summary>
        private void Notify(string eventName, Action<LanteNorEventClient> send)
        {
            List<string> targets;
            lock (m_lock)
            {
                m_eventLog.Add(new EventLogEntry());
                targets = m_subscribers.Where(s => s.Value.Contains(eventName) || s.Value.Contains("*")).Select(s => s.Key).ToList();
            }
            foreach (string target in targets)
            {
                ThreadPool.QueueUserWorkItem(_ =>
                {
                    LanteNorEventClient client = new LanteNorEventClient(new LanteNorBinding(), new EndpointAddress(target));
                    try
                    {
                        send(client);
                        client.Close();
                    }
                    catch (Exception)
                    {
                        client.Abort();
                        lock (m_lock)
                            m_subscribers.Remove(target);
                    }
                });
            }
        }

        public SubscribeToEventsResponse SubscribeToEvents(SubscribeToEventsRequest request)
        {
            Check();
            Subscribe(request.SubscribeToEventsRequest1.TargetURI, (request.SubscribeToEventsRequest1.Select ?? new EventSelector[0]).Select(e => e.ToString()));
            return new SubscribeToEventsResponse();
        }

        public SubscribeToEvents2Response SubscribeToEvents2(SubscribeToEvents2Request request)
        {
            Check();
            Subscribe(request.SubscribeToEvents2Request1.TargetURI, (request.SubscribeToEvents2Request1.Select ?? new EventSelector2[0]).Select(e => e.ToString()));
            return new SubscribeToEvents2Response();
        }

        public SubscribeToEvents3Response SubscribeToEvents3(SubscribeToEvents3Request request)
        {
            Check();
            Subscribe(request.SubscribeToEvents3Request1.TargetURI, new[] { "*" });
            return new SubscribeToEvents3Response();
        }

        public UnsubscribeFromEventsResponse UnsubscribeFromEvents(UnsubscribeFromEventsRequest request)
        {
            Check();
            Unsubscribe(request.UnsubscribeFromEventsRequest1.TargetURI, (request.UnsubscribeFromEventsRequest1.Select ?? new EventSelector[0]).Select(e => e.ToString()));
            return new UnsubscribeFromEventsResponse();
        }

        public UnsubscribeFromEvents2Response UnsubscribeFromEvents2(UnsubscribeFromEvents2Request request)
        {
            Check();
            Unsubscribe(request.UnsubscribeFromEvents2Request1.TargetURI, (request.UnsubscribeFromEvents2Request1.Select ?? new EventSelector2[0]).Select(e => e.ToString()));
            return new UnsubscribeFromEvents2Response();
        }

        public UnsubscribeFromEvents3Response UnsubscribeFromEvents3(UnsubscribeFromEvents3Request request)
        {
            Check();
            Unsubscribe(request.UnsubscribeFromEvents3Request1.TargetURI, new[] { "*" });
            return new UnsubscribeFromEvents3Response();
        }

        public GetIsEventSubscriberResponse GetIsEventSubscriber(GetIsEventSubscriberRequest request)
        {
            Check();
            lock (m_lock)
                return new GetIsEventSubscriberResponse(m_subscribers.ContainsKey(request.GetIsEventSubscriberRequest1));
        }

        public GetEventSubscribersResponse GetEventSubscribers(GetEventSubscribersRequest request)
        {
            Check();
            lock (m_lock)
                return new GetEventSubscribersResponse(m_subscribers.Keys.Select(k => new EventSubscriberInfo()).ToArray());
        }

        /// <summary>Raises the Test Event, naming the requestor.</summary>
        public TestEventResponse TestEvent(TestEventRequest request)
        {
            License license = Check();
            TestEventArgs raised = new TestEventArgs { Message = request.TestEventRequest1 ?? "Test event for " + license.Name, When = DateTime.UtcNow, WhenSpecified = true };
            Notify(EventSelector2.TestEvent.ToString(), client => client.TestEvent(raised));
            return new TestEventResponse();
        }

        /// <summary>One entry a raised event; EventLogEntry holds no fields.</summary>
        public GetEventLogResponse GetEventLog(GetEventLogRequest request)
        {
            Check();
            lock (m_lock)
                return new GetEventLogResponse(m_eventLog.ToArray());
        }

        #endregion

        #region tests, data acquisition and maintenance log

        /// <summary>The leak test is logged and its status change announced.</summary>
        public StartVialLeakTestResponse StartVialLeakTest(StartVialLeakTestRequest request)
        {
            Check();
            lock (m_lock)
                m_maintenanceLog.Add(new MaintenanceLogEntry());
            // The test ends with the call: the status event goes out with the reply and carries
            // only its time, where an instrument's leak test runs for a while before its status
            // changes.
            VialLeakTestStatusChangeEventArgs changed = new VialLeakTestStatusChangeEventArgs { When = DateTime.UtcNow, WhenSpecified = true };
            Notify("VialLeakTestStatusChangeEvent", client => client.VialLeakTestStatusChangeEvent(changed));
            return new StartVialLeakTestResponse();
        }

        /// <summary>VialLeakTestStatus holds no fields: the answer shows only that the call succeeds.</summary>
        public GetVialLeakTestStatusResponse GetVialLeakTestStatus(GetVialLeakTestStatusRequest request)
        {
            Check();
            return new GetVialLeakTestStatusResponse(new VialLeakTestStatus());
        }

        /// <summary>The zone test is logged and its result announced.</summary>
        public StartZoneTestResponse StartZoneTest(StartZoneTestRequest request)
        {
            Check();
            lock (m_lock)
                m_maintenanceLog.Add(new MaintenanceLogEntry());
            // The result is announced with the reply and carries only its time, so a zone test
            // here takes no time and measures nothing.
            ZoneTestResultEventArgs result = new ZoneTestResultEventArgs { When = DateTime.UtcNow, WhenSpecified = true };
            Notify(EventSelector2.TestZoneEvent.ToString(), client => client.TestZoneEvent(result));
            return new StartZoneTestResponse();
        }

        /// <summary>Move data of the axis is acquired at once: one MoveDataEvent.</summary>
        public SetMoveDataAcquisitionResponse SetMoveDataAcquisition(SetMoveDataAcquisitionRequest request)
        {
            Check();
            MoveDataEventArgs acquired = new MoveDataEventArgs { When = DateTime.UtcNow, WhenSpecified = true };
            Notify("MoveDataEvent", client => client.MoveDataEvent(acquired));
            return new SetMoveDataAcquisitionResponse();
        }

        /// <summary>One entry a test run or reset; MaintenanceLogEntry holds no fields.</summary>
        public GetMaintenanceLogResponse GetMaintenanceLog(GetMaintenanceLogRequest request)
        {
            Check();
            lock (m_lock)
                return new GetMaintenanceLogResponse(m_maintenanceLog.ToArray());
        }

        #endregion

        #region sleep, wake, reboot, pass-through

        public SetSleepWakeStateResponse SetSleepWakeState(SetSleepWakeStateRequest request)
        {
            Check();
            SleepWakeEventArgs changed;
            lock (m_lock)
            {
                changed = new SleepWakeEventArgs { OldState = m_sleepState, NewState = request.SetSleepWakeStateRequest1, When = DateTime.UtcNow, WhenSpecified = true };
                m_sleepState = request.SetSleepWakeStateRequest1;
            }
            Notify(EventSelector2.SleepWakeEvent.ToString(), client => client.SleepWakeEvent(changed));
            return new SetSleepWakeStateResponse();
        }

        /// <summary>Whether the instrument is asleep.</summary>
        public bool IsAsleep
        {
            get { lock (m_lock) return m_sleepState == SleepWakeState.SWS_ASLEEP; }
        }

        /// <summary>
        /// A reboot ends the running sequence, wakes the instrument, unlocks the keyboard and
        /// clears what the VOLATILE domain and the remote display held. Licenses are kept.
        /// </summary>
        public void Reboot(Reboot request)
        {
            Check();
            lock (m_lock)
            {
                // The call returns at once and the service goes on answering with the same
                // licenses, unlike an instrument, which cannot be reached while it restarts.
                Reboots++;
                m_runState = RunState.Idle;
                m_runningSequence = null;
                m_sleepState = SleepWakeState.SWS_AWAKE;
                m_keyboardLock = OnOffState.OFF;
                m_remoteLines = new string[0];
                foreach (var key in m_methods.Keys.Where(k => k.Item1 == StorageDomainSelector.VOLATILE).ToList())
                    m_methods.Remove(key);
                foreach (var key in m_sequences.Keys.Where(k => k.Item1 == StorageDomainSelector.VOLATILE).ToList())
                    m_sequences.Remove(key);
            }
        }

        public PassThroughCommandResponse PassThroughCommand(PassThroughCommandRequest request)
        {
            Check();
            PassThroughCommandRequestArgs args = request.PassThroughCommandRequest1;
            if (string.IsNullOrEmpty(args.Target))
                throw new FaultException("No pass-through target");
            return new PassThroughCommandResponse(new PassThroughCommandResponseArgs { TransactionID = args.TransactionID, Value = args.Value });
        }

        #endregion
    }
}
