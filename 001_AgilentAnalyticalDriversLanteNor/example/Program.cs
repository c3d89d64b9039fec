// Example: drives an instrument (or the stand-in in stubs/lantenor) through LanteNorConnection.
// Usage: mono LanteNorExample.exe http://127.0.0.1:8090/LanteNor
using System;
using System.Collections.Generic;
using System.Threading;
using Agilent.Analytical.Drivers.LanteNor;

public static class Program
{
    public static int Main(string[] args)
    {
        // Without an argument this connects to the same default URI shown in the usage line.
        InstrumentUri instrument = new InstrumentUri(args.Length > 0 ? args[0] : "http://127.0.0.1:8090/LanteNor");
        // The using block disposes the connection when the block ends, including when any call
        // below throws.
        using (LanteNorConnection gc = new LanteNorConnection(instrument, PrivilegeLevel.USER, TimeSpan.FromMinutes(5)))
        {
            // OwnerName can be null, and is printed as "none" in that case.
            Console.WriteLine("license " + gc.LicenseKey + ", owner " + (gc.OwnerName ?? "none"));
            gc.RenewLicense(TimeSpan.FromMinutes(10));
            gc.RequestOwnership(false, true, TimeSpan.FromMinutes(5));
            Console.WriteLine("owner: " + gc.IsOwner);
            Console.WriteLine("confirm license: " + gc.ConfirmLicense().Replace(Environment.NewLine, " "));

            Console.WriteLine("ID " + (gc.ID != null) + ", status " + (gc.Status != null) + ", serial " + gc.SerialNumber + ", power-up status " + (gc.PowerUpStatus != null));
            DateTime made;
            Console.WriteLine("manufacturing date defined: " + gc.GetManufacturingDate(out made));
            gc.ManufacturingDate = new DateTime(2019, 3, 4, 0, 0, 0, DateTimeKind.Utc);
            Console.WriteLine("manufacturing date " + gc.ManufacturingDate.ToString("yyyy-MM-dd"));
            gc.SetGCInformation(new GCInformation());
            gc.SetGCCommunicationInformation(new GCCommunicationInformation());
            gc.SetTransferLineInfo(new TransferLineInfo());
            Console.WriteLine("GC info " + (gc.GetGCInformation() != null) + ", communication info " + (gc.GetGCCommunicationInformation() != null) + ", transfer line info " + (gc.GetTransferLineInfo() != null));
            gc.ClockDateTime = new ClockDateTime { Value = new DateTime(2030, 1, 2, 3, 4, 5, DateTimeKind.Utc) };
            Console.WriteLine("clock " + gc.ClockDateTime.Value.ToString("u"));
            uint rev = gc.SetUserConfiguration(new UserConfiguration());
            Console.WriteLine("user configuration revision " + rev);
            gc.ResetUserConfiguration();
            uint fixedRev, userRev;
            gc.GetEffectiveConfiguration(out fixedRev, out userRev);
            // This overwrites fixedRev from the call above, so the printed fixed revision comes
            // from GetFixedConfiguration. Only userRev comes from the effective configuration.
            gc.GetFixedConfiguration(out fixedRev);
            Console.WriteLine("after reset: effective configuration user revision " + userRev + ", fixed revision " + fixedRev);

            // The handler signals this event from the notification path. The main thread blocks on
            // it further down.
            AutoResetEvent changed = new AutoResetEvent(false);
            // The handler is attached before subscribing, so a notification that arrives right
            // after subscribing is not dropped.
            gc.MethodChangeEvent += (s, e) => { Console.WriteLine("event: method " + e.Args.Method.ID + " revision " + e.Args.Revision); changed.Set(); };
            gc.SubscribeToEvents2(EventSelector2.MethodChangeEvent);
            gc.SetMethod(new MethodUri(StorageDomain.PERSISTENT, 1), new MethodSetpoints());
            gc.SetMethodName(new MethodUri(StorageDomain.PERSISTENT, 1), "Oven ramp");
            // The space in the name is escaped as %20. It must match the name given to method 1 on
            // the line above.
            Console.WriteLine("method by name: id " + gc.GetMethodID(new MethodUri("method://PERSISTENT/Oven%20ramp")) + ", catalog " + gc.GetMethodCatalog(StorageDomain.PERSISTENT).Method.Length);
            // WaitOne returns false after 5000 ms without a signal; it does not throw.
            Console.WriteLine("event received: " + changed.WaitOne(5000));
            gc.UnsubscribeFromEvents2(EventSelector2.MethodChangeEvent);
            gc.SetMethodPlus("methods/oven.M", new MethodSetpoints());
            gc.SetMethodPlus("methods/oven.M", new MethodSetpoints());
            // The revision read back follows the second of two writes to the same path.
            gc.GetMethodPlus("methods/oven.M", out rev);
            Console.WriteLine("method plus methods/oven.M revision " + rev);

            StorageUri sequence = new StorageUri("sequence://PERSISTENT/0");
            // FirstVial and LastVial are both inclusive, so this covers vials 1, 2 and 3. It uses
            // method 1, the same ID written by SetMethod above.
            SequenceElement vials1to3 = new SequenceElement { FirstVial = 1, LastVial = 3, Method = new StorageObjectSelector(StorageDomain.PERSISTENT, 1) };
            gc.AppendSequenceElements(sequence, new SequenceElements { Element = new[] { vials1to3 } }, "Example");
            gc.InsertSequenceElements(sequence, new SequenceElements { Element = new[] { new SequenceElement { FirstVial = 7, LastVial = 7 } } }, 0, out rev);
            gc.StartSequence(sequence);
            gc.PauseSequence(true);
            gc.ResumeSequence();
            Console.WriteLine("sequence vial status " + (gc.GetSequenceVialStatus() != null) + ", sequence log " + (gc.SequenceLog != null));
            Console.WriteLine("schedule: " + gc.GetSequenceSchedule(sequence, 10).Elements.Length + " vials, active " + gc.GetActiveSchedule(0, 10).Elements.Length);
            gc.StopSequence(SequenceStopMode.IMMEDIATE);
            gc.RemoveFromSequence(sequence, 0, 1, out rev);
            gc.ClearSequence(sequence);

            Console.WriteLine("vial ID at reader 1 before allocation: " + gc.GetVialID(VialLocationDomainSelector.BAR_CODE_READER, 1, false));
            // Only this second call, with the last argument true, supplies the vial used below.
            byte vial = gc.GetVialID(VialLocationDomainSelector.BAR_CODE_READER, 1, true);
            // The sample ID is built from the vial number; vial 12 gives "S-12".
            gc.SetSampleInfo(vial, new SampleInfo { SampleID = "S-" + vial, Barcode = new SampleInfoBarcode { Expected = "123" }, VialSize = new SampleInfoVialSize { Expected = "20" } });
            Console.WriteLine("sample in vial " + vial + ": " + gc.GetSampleStatus(vial).Info.SampleID);
            gc.GetSampleCatalog(out rev);
            Console.WriteLine("sample catalog revision " + rev);

            gc.SetInterlock(OnOffState.ON);
            gc.SetVialInterlock(VialLocationDomain.BAR_CODE_READER, 2, 4, true);
            // Vial 3 lies inside the 2 to 4 span passed to SetVialInterlock, and vial 5 lies just
            // outside it.
            Console.WriteLine("interlock " + gc.GetInterlock() + ", vial 3 interlocked " + gc.GetVialInterlock(new VialLocationSelector { Domain = VialLocationDomainSelector.BAR_CODE_READER, Location = 3 })
                + ", vial 5 interlocked " + gc.GetVialInterlock(new VialLocationSelector { Domain = VialLocationDomainSelector.BAR_CODE_READER, Location = 5 }));

            // The count of 7 is one signal each from barcode, test, zone, leak-test and move-data,
            // plus two key presses for the two keystrokes played. CountdownEvent.Signal throws
            // InvalidOperationException once the count is already zero.
            CountdownEvent pushed = new CountdownEvent(7);
            gc.BarcodeReadEvent += (s, e) => { Console.WriteLine("event: barcode " + e.Args.Barcode + " read on vial " + e.Args.VialID); pushed.Signal(); };
            gc.TestEvent += (s, e) => { Console.WriteLine("event: test, " + e.Args.Message); pushed.Signal(); };
            gc.TestZoneEvent += (s, e) => { Console.WriteLine("event: zone test result"); pushed.Signal(); };
            gc.VialLeakTestStatusChangeEvent += (s, e) => { Console.WriteLine("event: vial leak test status change"); pushed.Signal(); };
            gc.MoveDataEvent += (s, e) => { Console.WriteLine("event: move data"); pushed.Signal(); };
            gc.KeyPressEvent += (s, e) => { Console.WriteLine("event: key press"); pushed.Signal(); };
            // All handlers are attached before subscribing, so no early notification misses its
            // handler.
            gc.SubscribeToEvents3();
            Console.WriteLine("barcode at reader 1: " + gc.ReadVialBarcode());
            gc.CallTestEvent("example");
            gc.StartZoneTest(gc.LicenseKey);
            gc.StartVialLeakTest(0);
            gc.SetMoveDataAcquisitionParams(MoveDataAxis.UNKNOWN, 10, 100);
            gc.PlayKeystrokes(new List<KeystrokeSelector> { KeystrokeSelector.UNKNOWN, KeystrokeSelector.UNKNOWN });
            // Wait returns false if fewer than seven signals arrive within 5000 ms.
            Console.WriteLine("events received: " + pushed.Wait(5000) + ", leak test status " + (gc.VialLeakTestStatus != null));
            gc.UnsubscribeFromEvents3();
            Console.WriteLine("event log " + gc.EventLog.Entries.Length + " entries, maintenance log " + gc.MaintenanceLog.Item.Length + " entries");
            gc.ResetSampleCatalog();
            gc.GetSampleCatalog(out rev);
            Console.WriteLine("sample catalog revision after reset " + rev);

            gc.SetCounterThreshold(CounterSelector.INJECTIONS, 500u);
            // The indexer yields null when the reply lacks this counter.
            CounterStatusElement injections = gc.GetCounterStatus(new[] { CounterSelector.INJECTIONS })[CounterSelector.INJECTIONS];
            Console.WriteLine("injections " + injections.Value + " of " + injections.Threshold);
            gc.ResetCounterValue(CounterSelector.INJECTIONS);
            gc.ResetCounterThreshold(CounterSelector.INJECTIONS);

            gc.SetKeyboardLock(OnOffState.ON);
            gc.RemoteDisplayLines = new DisplayLines { Line = new[] { "Remote control", "by example" } };
            gc.DisplayMode = DisplayMode.REMOTE;
            Console.WriteLine("keyboard " + gc.GetKeyboardLock() + ", panel: " + string.Join(" | ", gc.LocalDisplayLines.Line));

            gc.Sleep();
            gc.Wake();
            Console.WriteLine("pass-through reply: " + gc.PassThroughCommand(gc.LicenseKey, "ALS", "1", "VERSION?").Value);
            gc.Reboot("<RebootRequestArgs/>");
            // Ownership is released before the license, the reverse of the order they were taken
            // at the start.
            gc.ReleaseOwnership();
            Console.WriteLine("owner after release: " + gc.IsOwner);
            gc.ReleaseLicense();
            Console.WriteLine("connected after release: " + gc.IsConnected);
        }
        return 0;
    }
}
