// Example: drives an instrument (or the stand-in in stubs/lantenor) through LanteNorConnection.
// Usage: mono LanteNorExample.exe http://127.0.0.1:8090/LanteNor
using System;
using System.Threading;
using Agilent.Analytical.Drivers.LanteNor;

public static class Program
{
    public static int Main(string[] args)
    {
        InstrumentUri instrument = new InstrumentUri(args.Length > 0 ? args[0] : "http://127.0.0.1:8090/LanteNor");
        using (LanteNorConnection gc = new LanteNorConnection(instrument, PrivilegeLevel.USER, TimeSpan.FromMinutes(5)))
        {
            Console.WriteLine("license " + gc.LicenseKey + ", owner " + (gc.OwnerName ?? "none"));
            gc.RenewLicense(TimeSpan.FromMinutes(10));
            gc.RequestOwnership(false, true, TimeSpan.FromMinutes(5));
            Console.WriteLine("owner: " + gc.IsOwner);

            Console.WriteLine("ID " + (gc.ID != null) + ", status " + (gc.Status != null) + ", serial " + gc.SerialNumber);
            gc.ClockDateTime = new ClockDateTime { Value = new DateTime(2030, 1, 2, 3, 4, 5, DateTimeKind.Utc) };
            Console.WriteLine("clock " + gc.ClockDateTime.Value.ToString("u"));
            uint rev = gc.SetUserConfiguration(new UserConfiguration());
            Console.WriteLine("user configuration revision " + rev);

            AutoResetEvent changed = new AutoResetEvent(false);
            gc.MethodChangeEvent += (s, e) => { Console.WriteLine("event: method " + e.Args.Method.ID + " revision " + e.Args.Revision); changed.Set(); };
            gc.SubscribeToEvents2(EventSelector2.MethodChangeEvent);
            gc.SetMethod(new MethodUri(StorageDomain.PERSISTENT, 1), new MethodSetpoints());
            gc.SetMethodName(new MethodUri(StorageDomain.PERSISTENT, 1), "Oven ramp");
            Console.WriteLine("method by name: id " + gc.GetMethodID(new MethodUri("method://PERSISTENT/Oven%20ramp")) + ", catalog " + gc.GetMethodCatalog(StorageDomain.PERSISTENT).Method.Length);
            Console.WriteLine("event received: " + changed.WaitOne(5000));
            gc.UnsubscribeFromEvents2(EventSelector2.MethodChangeEvent);

            StorageUri sequence = new StorageUri("sequence://PERSISTENT/0");
            SequenceElement vials1to3 = new SequenceElement { FirstVial = 1, LastVial = 3, Method = new StorageObjectSelector(StorageDomain.PERSISTENT, 1) };
            gc.AppendSequenceElements(sequence, new SequenceElements { Element = new[] { vials1to3 } }, "Example");
            gc.InsertSequenceElements(sequence, new SequenceElements { Element = new[] { new SequenceElement { FirstVial = 7, LastVial = 7 } } }, 0, out rev);
            gc.StartSequence(sequence);
            gc.PauseSequence(true);
            gc.ResumeSequence();
            Console.WriteLine("schedule: " + gc.GetSequenceSchedule(sequence, 10).Elements.Length + " vials, active " + gc.GetActiveSchedule(0, 10).Elements.Length);
            gc.StopSequence(SequenceStopMode.IMMEDIATE);
            gc.RemoveFromSequence(sequence, 0, 1, out rev);
            gc.ClearSequence(sequence);

            gc.SetSampleInfo(7, new SampleInfo { SampleID = "S-7", Barcode = new SampleInfoBarcode { Expected = "123" }, VialSize = new SampleInfoVialSize { Expected = "20" } });
            Console.WriteLine("sample in vial 7: " + gc.GetSampleStatus(7).Info.SampleID);

            gc.SetCounterThreshold(CounterSelector.INJECTIONS, 500u);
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
            gc.ReleaseOwnership();
            Console.WriteLine("owner after release: " + gc.IsOwner);
            gc.ReleaseLicense();
            Console.WriteLine("connected after release: " + gc.IsConnected);
        }
        return 0;
    }
}
