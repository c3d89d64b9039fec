using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Agilent.Analytical.Drivers.LanteNor;
using LanteNorStandIn;
using Xunit;

namespace Tests.LanteNor
{
    // Each test starts its own stand-in of the instrument's service on a free loopback port.
    public class LanteNorTests : IDisposable
    {
        /// <summary>
        /// Port 0 lets the host pick a free port. The Uri is read only after Start.
        /// </summary>
        private readonly LanteNorStandInHost m_standIn = new LanteNorStandInHost(0);
        private readonly InstrumentUri m_uri;

        public LanteNorTests()
        {
            m_standIn.Start();
            m_uri = new InstrumentUri(m_standIn.Uri);
        }

        public void Dispose()
        {
            // This also runs after a test has already disposed the host itself.
            m_standIn.Dispose();
        }

        private LanteNorConnection Open(string requestor = null, PrivilegeLevel level = PrivilegeLevel.USER, uint seconds = 120)
        {
            // The requestor defaults to LanteNorConnection.ClientName. The crossed-wires test
            // relies on both connections sharing that name.
            LicenseRequestArgs args = new LicenseRequestArgs { PrivilegeLevel = level, Duration = seconds, Synchronous = true, RequestorName = requestor ?? LanteNorConnection.ClientName };
            return new LanteNorConnection(m_uri, args);
        }

        private static readonly MethodUri Method2 = new MethodUri(StorageDomain.PERSISTENT, 2);
        private static readonly StorageUri Sequence0 = new StorageUri("sequence://PERSISTENT/0");

        private static SequenceElements Vials(byte first, byte last)
        {
            // One element covers first to last inclusive, so Vials(1, 3) schedules vials 1, 2 and
            // 3.
            return new SequenceElements { Element = new[] { new SequenceElement { FirstVial = first, LastVial = last } } };
        }

        [Fact]
        public void UserLicenseIsRenewedAndReleased()
        {
            using (LanteNorConnection gc = Open(seconds: 1))
            {
                string key = gc.LicenseKey;
                Assert.True(m_standIn.Service.IsLicenseValid(key));
                // The license was granted for 1 s. After this renewal the key is still valid at
                // 1.1 s, past its first lifetime.
                gc.RenewLicense(TimeSpan.FromMinutes(1));
                Thread.Sleep(1100);
                Assert.True(m_standIn.Service.IsLicenseValid(key));
                gc.ReleaseLicense();
                // Releasing the license also ends the connection.
                Assert.False(gc.IsConnected);
                Assert.False(m_standIn.Service.IsLicenseValid(key));
            }
        }

        [Fact]
        public void OwnershipIsTakenReleasedAndRefusedToASecondClientMeanwhile()
        {
            using (LanteNorConnection first = Open("client A"))
            using (LanteNorConnection second = Open("client B"))
            {
                // A concatenation is never null. The assert only forces both keys to be fetched.
                Assert.NotNull(first.LicenseKey + second.LicenseKey);
                first.RequestOwnership("client A", false, true, TimeSpan.FromMinutes(1));
                Assert.True(first.IsOwner);
                second.RequestOwnership("client B", false, true, TimeSpan.FromMinutes(1));
                // The refusal still reports who holds ownership.
                Assert.False(second.IsOwner);
                Assert.Equal("client A", second.OwnerName);
                // No OWNER-level license can be had while another client owns the instrument.
                using (LanteNorConnection third = Open("client C", PrivilegeLevel.OWNER))
                    Assert.Throws<LicenseUnavailableException>(() => third.LicenseKey);

                first.ReleaseOwnership();
                Assert.False(first.IsOwner);
                // Giving up ownership keeps the connection and its user license.
                Assert.True(first.IsConnected);
                second.RequestOwnership("client B", false, true, TimeSpan.FromMinutes(1));
                Assert.True(second.IsOwner);
            }
        }

        [Fact]
        public void OwnerSlotHeldUnderThisProcessesNameIsTakenAsCrossedWires()
        {
            using (LanteNorConnection first = Open())
            using (LanteNorConnection second = Open())
            {
                Assert.NotNull(first.LicenseKey);
                first.RequestOwnership(false, true, TimeSpan.FromMinutes(1));
                string secondKey = second.LicenseKey;
                second.RequestOwnership(false, true, TimeSpan.FromMinutes(1));
                // Refused by the instrument, but the owner's name is this process's own: the
                // connection counts itself owner again with the last key it was granted.
                Assert.True(second.IsOwner);
                Assert.Equal(secondKey, second.LicenseKey);
                Assert.Equal(LanteNorConnection.ClientName, second.OwnerName);
            }
        }

        [Fact]
        public void IdentityStatusSerialNumberAndClockAreReadAndSet()
        {
            using (LanteNorConnection gc = Open())
            {
                Assert.NotNull(gc.ID);
                Assert.NotNull(gc.Status);
                gc.SerialNumber = "US12345678";
                Assert.Equal("US12345678", gc.SerialNumber);
                // The set time is UTC, and the read-back is turned back to UTC. The drift may be 0
                // to 5 s: the clock may run on between set and get, but not fall behind.
                DateTime when = new DateTime(2031, 5, 6, 7, 8, 9, DateTimeKind.Utc);
                gc.ClockDateTime = new ClockDateTime { Value = when };
                TimeSpan drift = gc.ClockDateTime.Value.ToUniversalTime() - when;
                Assert.InRange(drift.TotalSeconds, 0, 5);
            }
        }

        [Fact]
        public void UserConfigurationIsSetAndReadBackWithItsRevision()
        {
            using (LanteNorConnection gc = Open())
            {
                uint before;
                Assert.NotNull(gc.GetUserConfiguration(out before));
                uint set = gc.SetUserConfiguration(new UserConfiguration());
                uint after;
                gc.GetUserConfiguration(out after);
                // Each set returns the new revision, one above the previous. The next get reports
                // that same revision.
                Assert.Equal(before + 1, set);
                Assert.Equal(set, after);
                Assert.Throws<ArgumentNullException>(() => gc.SetUserConfiguration(null));
            }
        }

        [Fact]
        public void MethodIsSetNamedAndReadBackByName()
        {
            using (LanteNorConnection gc = Open())
            {
                // The first set of a method gives revision 1.
                Assert.Equal(1u, gc.SetMethod(Method2, new MethodSetpoints()));
                gc.SetMethodName(Method2, "Oven ramp");
                MethodCatalog catalog = gc.GetMethodCatalog(StorageDomain.PERSISTENT);
                Assert.Equal(new[] { "Oven ramp" }, catalog.Method.Select(m => m.Name));

                // The name in the URI is percent-encoded: "Oven%20ramp" names "Oven ramp". It
                // resolves to method 2, so setting by name gives that method revision 2.
                MethodUri byName = new MethodUri("method://PERSISTENT/Oven%20ramp");
                Assert.Equal(2, gc.GetMethodID(byName));
                Assert.Equal(2u, gc.SetMethod(byName, new MethodSetpoints()));
                uint revision;
                Assert.NotNull(gc.GetMethod(byName, out revision));
                Assert.Equal(2u, revision);
                Assert.Equal("Oven ramp", gc.GetMethodName(Method2));
                Assert.Throws<ArgumentException>(() => gc.GetMethodID(new MethodUri("method://PERSISTENT/missing")));
            }
        }

        [Fact]
        public void SequenceIsBuiltRunAndScheduled()
        {
            using (LanteNorConnection gc = Open())
            {
                uint rev;
                gc.AppendSequenceElements(Sequence0, Vials(1, 3), "Batch");
                // Inserting at index 0 puts vial 7 ahead of the 1-3 element. Two edits leave the
                // sequence at revision 2.
                gc.InsertSequenceElements(Sequence0, Vials(7, 7), 0, out rev);
                SequenceElements elements = gc.GetSequenceElements(Sequence0, 0, 10, out rev);
                Assert.Equal(new byte[] { 7, 1 }, elements.Element.Select(e => e.FirstVial));
                Assert.Equal(2u, rev);
                // Removing one element at index 0 leaves only vials 1-3.
                gc.RemoveFromSequence(Sequence0, 0, 1, out rev);

                RelativeSchedule schedule = gc.GetSequenceSchedule(Sequence0, 10);
                Assert.Equal(new byte[] { 1, 2, 3 }, schedule.Elements.Select(e => e.VialID));
                Assert.Equal(1u, schedule.ProjectedState.Element);

                gc.StartSequence(Sequence0);
                gc.PauseSequence(true);
                gc.ResumeSequence();
                // Asks for two entries from index 0; the first is the one running.
                AbsoluteSchedule active = gc.GetActiveSchedule(0, 2);
                Assert.Equal(2, active.Elements.Length);
                Assert.True(active.Elements[0].Active);
                gc.StopSequence(SequenceStopMode.IMMEDIATE);
                Assert.Empty(gc.GetActiveSchedule(0, 2).Elements);

                gc.ClearSequence(Sequence0);
                // A cleared sequence reads as null, not as an empty list.
                Assert.Null(gc.GetSequenceElements(Sequence0, 0, 10, out rev));
            }
        }

        [Fact]
        public void SampleInfoIsStoredAndAnUnknownVialFaultsWithoutReconnecting()
        {
            using (LanteNorConnection gc = Open())
            {
                Assert.NotNull(gc.LicenseKey);
                // Counting starts after the key is held. The fault for vial 6 must then come back
                // without a new connection.
                int connects = 0;
                gc.Connected += (s, e) => connects++;
                gc.SetSampleInfo(5, new SampleInfo { SampleID = "S-5", Barcode = new SampleInfoBarcode { Expected = "0042" }, VialSize = new SampleInfoVialSize { Expected = "20" } });
                SampleStatus status = gc.GetSampleStatus(5);
                Assert.Equal("S-5", status.Info.SampleID);
                Assert.Equal("0042", status.Info.Barcode.Expected);
                Exception fault = Record.Exception(() => gc.GetSampleStatus(6));
                // A generic FaultException's type name carries a suffix, hence StartsWith.
                Assert.StartsWith("FaultException", fault.GetType().Name);
                Assert.StartsWith("No sample", fault.Message);
                Assert.Equal(0, connects);
            }
        }

        [Fact]
        public void CountersReportThresholdsAndAreReset()
        {
            using (LanteNorConnection gc = Open())
            {
                gc.AppendSequenceElements(Sequence0, Vials(1, 4), "Batch");
                gc.StartSequence(Sequence0);
                gc.StopSequence(SequenceStopMode.IMMEDIATE);
                gc.SetCounterThresholds(new[] { CounterSelector.INJECTIONS }, (object)500u);
                // The result is indexed by INJECTIONS even though the request named UNKNOWN.
                CounterStatusElement injections = gc.GetCounterStatus(new[] { CounterSelector.UNKNOWN })[CounterSelector.INJECTIONS];
                // Vials 1-4 were started and stopped at once, yet the counter shows 4.
                Assert.Equal(4u, injections.Value);
                Assert.Equal(500u, injections.Threshold);

                gc.ResetCounterValue(CounterSelector.INJECTIONS);
                gc.ResetCounterThreshold(CounterSelector.INJECTIONS);
                injections = gc.GetCounterStatus(new[] { CounterSelector.INJECTIONS })[CounterSelector.INJECTIONS];
                Assert.Equal(0u, injections.Value);
                Assert.Equal(0u, injections.Threshold);
            }
        }

        [Fact]
        public void KeyboardLockAndDisplayLinesReachThePanel()
        {
            using (LanteNorConnection gc = Open())
            {
                gc.SetKeyboardLock(OnOffState.ON);
                Assert.Equal(OnOffState.ON, gc.GetKeyboardLock());
                gc.RemoteDisplayLines = new DisplayLines { Line = new[] { "Remote", "control" } };
                // Remote lines reach the panel only once the display mode is REMOTE.
                Assert.DoesNotContain("Remote", gc.LocalDisplayLines.Line);
                gc.DisplayMode = DisplayMode.REMOTE;
                Assert.Equal(DisplayMode.REMOTE, gc.DisplayMode);
                Assert.Equal(new[] { "Remote", "control" }, gc.LocalDisplayLines.Line);
            }
        }

        [Fact]
        public void ValuesSetOnTheInstrumentAreReadBack()
        {
            using (LanteNorConnection gc = Open())
            {
                gc.SetInterlock(OnOffState.ON);
                Assert.Equal(OnOffState.ON, gc.GetInterlock());

                gc.SetVialInterlock(VialLocationDomain.BAR_CODE_READER, 2, 4, true);
                gc.SetVialInterlock(new VialLocationSelector { Domain = VialLocationDomainSelector.BAR_CODE_READER, Location = 3 }, false);
                // Locations 2-4 are set, then 3 is cleared, so locations 1 to 5 read false, true,
                // false, true, false.
                Assert.Equal(new[] { false, true, false, true, false }, new byte[] { 1, 2, 3, 4, 5 }.Select(l =>
                    gc.GetVialInterlock(new VialLocationSelector { Domain = VialLocationDomainSelector.BAR_CODE_READER, Location = l })));

                DateTime made;
                // With no date stored, Get reports false and the property throws.
                Assert.False(gc.GetManufacturingDate(out made));
                Assert.Throws<InvalidOperationException>(() => gc.ManufacturingDate);
                gc.ManufacturingDate = new DateTime(2019, 3, 4, 0, 0, 0, DateTimeKind.Utc);
                // Compared as a UTC date, so the local time zone cannot move the day.
                Assert.Equal(new DateTime(2019, 3, 4), gc.ManufacturingDate.ToUniversalTime().Date);

                // These data types hold no fields: the round trip shows that the calls succeed.
                gc.SetGCInformation(new GCInformation());
                gc.SetGCCommunicationInformation(new GCCommunicationInformation());
                gc.SetTransferLineInfo(new TransferLineInfo());
                Assert.NotNull(gc.GetGCInformation());
                Assert.NotNull(gc.GetGCCommunicationInformation());
                Assert.NotNull(gc.GetTransferLineInfo());

                // Revisions count per path: 1 on the first set, 2 on the set with a configuration.
                Assert.Equal(1u, gc.SetMethodPlus("methods/oven.M", new MethodSetpoints()));
                Assert.Equal(2u, gc.SetMethodPlus("methods/oven.M", new MethodSetpoints(), new EffectiveConfiguration()));
                uint revision;
                Assert.NotNull(gc.GetMethodPlus("methods/oven.M", out revision).MethodSetpoints);
                Assert.Equal(2u, revision);
                Assert.StartsWith("No method", Record.Exception(() => gc.GetMethodPlus("methods/other.M", out revision)).Message);

                // With false no ID is assigned and 0 means none. With true a nonzero ID is
                // assigned, kept for that location and different for another location.
                Assert.Equal(0, gc.GetVialID(VialLocationDomainSelector.BAR_CODE_READER, 7, false));
                byte vial = gc.GetVialID(VialLocationDomainSelector.BAR_CODE_READER, 7, true);
                Assert.NotEqual(0, vial);
                Assert.Equal(vial, gc.GetVialID(VialLocationDomainSelector.BAR_CODE_READER, 7, false));
                Assert.NotEqual(vial, gc.GetVialID(VialLocationDomainSelector.BAR_CODE_READER, 8, true));
            }
        }

        [Fact]
        public void TestsResetsBarcodeAndLogsShowWhatTheInstrumentDid()
        {
            using (LanteNorConnection gc = Open())
            {
                // ConfirmLicense opens no connection of its own.
                Assert.Throws<InvalidOperationException>(() => gc.ConfirmLicense());
                // Any other call connects first. After that, ConfirmLicense returns the owner XML.
                Assert.NotNull(gc.PowerUpStatus);
                Assert.Contains("<Owner", gc.ConfirmLicense());
                uint fixedRevision, userRevision;
                Assert.NotNull(gc.GetEffectiveConfiguration(out fixedRevision, out userRevision));
                Assert.NotNull(gc.GetFixedConfiguration(out fixedRevision));
                gc.SetUserConfiguration(new UserConfiguration());
                // Resetting counts as a revision, so set then reset leaves revision 2.
                gc.ResetUserConfiguration();
                gc.GetUserConfiguration(out userRevision);
                Assert.Equal(2u, userRevision);

                gc.AppendSequenceElements(Sequence0, Vials(1, 2), "Batch");
                gc.StartSequence(Sequence0);
                Assert.NotNull(gc.GetSequenceVialStatus());
                Assert.NotNull(gc.SequenceLog);
                gc.StopSequence(SequenceStopMode.IMMEDIATE);

                BlockingQueue<string> received = new BlockingQueue<string>();
                gc.BarcodeReadEvent += (s, e) => received.Add("barcode " + e.Args.Barcode + " vial " + e.Args.VialID);
                gc.TestEvent += (s, e) => received.Add("test");
                gc.TestZoneEvent += (s, e) => received.Add("zone test");
                gc.VialLeakTestStatusChangeEvent += (s, e) => received.Add("leak test");
                gc.MoveDataEvent += (s, e) => received.Add("move data");
                gc.KeyPressEvent += (s, e) => received.Add("key");
                // Handlers are attached before subscribing, so no pushed event is missed.
                gc.SubscribeToEvents3();

                byte vial = gc.GetVialID(VialLocationDomainSelector.BAR_CODE_READER, 1, true);
                gc.SetSampleInfo(vial, new SampleInfo { SampleID = "S-1", Barcode = new SampleInfoBarcode { Expected = "0042" }, VialSize = new SampleInfoVialSize { Expected = "20" } });
                Assert.Equal("0042", gc.ReadVialBarcode());
                gc.CallTestEvent("test");
                gc.StartZoneTest(gc.LicenseKey);
                gc.StartVialLeakTest(0);
                Assert.NotNull(gc.VialLeakTestStatus);
                gc.SetMoveDataAcquisitionParams(MoveDataAxis.UNKNOWN, 10, 100);
                gc.PlayKeystrokes(new List<KeystrokeSelector> { KeystrokeSelector.UNKNOWN, KeystrokeSelector.UNKNOWN });
                // Events arrive on other threads in any order. All seven are taken, each waiting
                // up to 5 s, and compared sorted ordinally. The two keystrokes give two "key"
                // entries.
                List<string> events = Enumerable.Range(0, 7).Select(i => received.Take(5000)).ToList();
                Assert.Equal(new[] { "barcode 0042 vial " + vial, "key", "key", "leak test", "move data", "test", "zone test" }, events.OrderBy(e => e, StringComparer.Ordinal));
                Assert.Equal(7, gc.EventLog.Entries.Length);
                Assert.Equal(3, gc.MaintenanceLog.Item.Length);

                uint before, after;
                gc.GetSampleCatalog(out before);
                gc.ResetSampleCatalog();
                gc.GetSampleCatalog(out after);
                // Resetting the catalogue changes its revision and drops the vial's sample info.
                Assert.NotEqual(before, after);
                Assert.StartsWith("No sample", Record.Exception(() => gc.GetSampleStatus(vial)).Message);
            }
        }

        [Fact]
        public void PushedEventReachesTheSubscriberUntilItUnsubscribes()
        {
            using (LanteNorConnection gc = Open())
            {
                BlockingQueue<MethodChangeEventArgs> received = new BlockingQueue<MethodChangeEventArgs>();
                gc.MethodChangeEvent += (s, e) => received.Add(e.Args);
                gc.SubscribeToEvents2(EventSelector2.MethodChangeEvent);
                gc.SetMethod(Method2, new MethodSetpoints());
                MethodChangeEventArgs changed = received.Take(5000);
                Assert.Equal(2, changed.Method.ID);
                Assert.Equal(1u, changed.Revision);

                gc.UnsubscribeFromEvents2(EventSelector2.MethodChangeEvent);
                gc.SetMethod(Method2, new MethodSetpoints());
                // After unsubscribing, nothing may arrive within 500 ms.
                Assert.Null(received.Take(500));
            }
        }

        [Fact]
        public void SleepWakeRebootAndPassThroughReachTheInstrument()
        {
            using (LanteNorConnection gc = Open())
            {
                gc.Sleep();
                Assert.True(m_standIn.Service.IsAsleep);
                gc.Wake();
                Assert.False(m_standIn.Service.IsAsleep);

                string reply = gc.PassThroughCommand("<PassThroughCommandRequestArgs Target=\"ALS\" TransactionID=\"7\" Value=\"VERSION?\" />");
                Assert.Contains("TransactionID=\"7\"", reply);
                Assert.Contains("Value=\"VERSION?\"", reply);

                gc.Reboot("<RebootRequestArgs />");
                // The reboot is handled asynchronously, so this polls up to 50 × 20 ms = 1 s.
                for (int i = 0; i < 50 && m_standIn.Service.Reboots == 0; i++)
                    Thread.Sleep(20);
                Assert.Equal(1, m_standIn.Service.Reboots);
            }
        }

        [Fact]
        public void ExpiredKeyReconnectsOnceAndTheRetriedCallSucceeds()
        {
            using (LanteNorConnection gc = Open(seconds: 1))
            {
                string expired = gc.LicenseKey;
                int connects = 0, disconnects = 0;
                gc.Connected += (s, e) => connects++;
                gc.Disconnected += (s, e) => disconnects++;
                // The 1 s key expires here. The next call must disconnect once and reconnect once.
                Thread.Sleep(1100);
                // The retry after the reconnect sends the new key.
                Assert.Equal("SN-STANDIN", gc.SerialNumber);
                Assert.Equal(1, disconnects);
                Assert.Equal(1, connects);
                Assert.NotEqual(expired, gc.LicenseKey);
                Assert.True(m_standIn.Service.IsLicenseValid(gc.LicenseKey));
            }
        }

        [Fact]
        public void UnreachableOrTimedOutInstrumentIsReportedAsADisconnect()
        {
            // Under Mono a short OperationTimeout surfaces either as TimeoutException or as the
            // web request's own WebException, so the timeout rule is driven through HSAccessor.
            using (LanteNorConnection gc = Open())
            {
                int disconnects = 0;
                gc.Disconnected += (s, e) => disconnects++;
                Assert.NotNull(gc.LicenseKey);
                // The wrapped call throws TimeoutException. AccessHS returns null and reports a
                // disconnect instead of throwing.
                var accessor = new LanteNorConnection.HSAccessor<object, string>((license, request) => throw new TimeoutException(), gc);
                Assert.Null(accessor.AccessHS(gc.LicenseKey, null));
                Assert.Equal(1, disconnects);
                Assert.False(gc.IsConnected);
            }

            using (LanteNorConnection gc = Open())
            {
                int disconnects = 0;
                gc.Disconnected += (s, e) => disconnects++;
                Assert.NotNull(gc.LicenseKey);
                // With the host gone, the next call returns null instead of throwing, and
                // Disconnected is raised once.
                m_standIn.Dispose();
                Assert.Null(gc.SerialNumber);
                Assert.Equal(1, disconnects);
                Assert.False(gc.IsConnected);
            }
        }

        // A queue the event handler fills and the test waits on; Take gives null after the timeout.
        private class BlockingQueue<T> where T : class
        {
            private readonly System.Collections.Concurrent.BlockingCollection<T> m_items = new System.Collections.Concurrent.BlockingCollection<T>();

            public void Add(T item)
            {
                m_items.Add(item);
            }

            public T Take(int milliseconds)
            {
                T item;
                // On timeout TryTake returns false. T is a class so that null can mean nothing
                // arrived.
                return m_items.TryTake(out item, milliseconds) ? item : null;
            }
        }
    }
}
