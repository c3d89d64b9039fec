using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Agilent.Analytical.FirmwareUpdate;
using Tests.Desktop;
using Tests.Cli;
using ugc_fwupdate_cli.Utility;
using Xunit;

namespace Tests.Plugin990
{
    /// <summary>
    /// The 990 plug-in as the desktop program opens it (GC tile, then the 990 tile), against the stand-in.
    /// </summary>
    [Collection("Gui")]
    public class Plugin990Tests
    {
        private static readonly Random s_random = new Random();

        private static FirmwareUpdateControl990 Open(MainWindow window)
        {
            Gc990.UseKey();
            window.Click("gcPB");
            window.ClickTile("990 Micro GC");
            return (FirmwareUpdateControl990)window.Panels.Peek();
        }

        private static void Connect(FirmwareUpdateControl990 control)
        {
            control.InstrumentAddress = Instrument.Address;
            Gui.Find<Button>(control, "connectButton").PerformClick();
        }

        /// <summary>Chooses the file on the board's row, clicks its Update and waits until the control unlocks.</summary>
        private static void Update(FirmwareUpdateControl990 control, string board, string file)
        {
            Gui.Find<TextBox>(control, "file:" + board).Text = file;
            Gui.Find<Button>(control, "update:" + board).PerformClick();
            Assert.False(Gui.Find<Button>(control, "disconnectButton").Enabled);
            Gui.WaitFor(() => Gui.Find<Button>(control, "disconnectButton").Enabled, 240);
        }

        private static string Shown(Control control, string name) => Gui.Find<Control>(control, name).Text;

        private static string NewVersion() => "7." + s_random.Next(100, 999) + "." + s_random.Next(100, 999);

        [Fact]
        public void ConnectShowsEveryBoardWithItsVersion_LabOrMobileByTheChargeBoard()
        {
            using (var window = new MainWindow())
            {
                var control = Open(window);
                Gc990.RebootToGolden(0);
                foreach (var key in new[] { "MPU", "channel_1", "channel_2", "channel_3", "channel_4", "pump_1", "pump_2", "gasifier" })
                {
                    Instrument.SetVersion(key, "2.2." + key.Length);
                }

                Instrument.SetVersion("field_case", null);
                Connect(control);
                Assert.True(window.Field<bool>("m_uiLocked"));
                var device = control.FirmwareUpdateComponents.Single();
                Assert.Equal("990 Micro GC", device.ComponentName);
                Assert.Equal("LAB Version", device.CurrentVersion);
                Assert.Equal(new[] { "Main Board", "Channel 1", "Channel 2", "Channel 3", "Channel 4", "Pump 1", "Pump 2", "Gasifier" },
                    device.SubComponentItems.Select(item => item.Name));
                Assert.Equal("2.2.3", Shown(control, "version:Main Board"));
                Assert.Equal("2.2.9", Shown(control, "version:Channel 4"));
                Assert.Equal("2.2.8", Shown(control, "version:Gasifier"));

                Gui.Find<Button>(control, "disconnectButton").PerformClick();
                Assert.False(window.Field<bool>("m_uiLocked"));
                Assert.Empty(control.FirmwareUpdateComponents);

                Instrument.SetVersion("field_case", "6.0.2");
                Connect(control);
                device = control.FirmwareUpdateComponents.Single();
                Assert.Equal("Mobile Version", device.CurrentVersion);
                Assert.Equal("6.0.2", Shown(control, "version:Charge Board"));
            }
        }

        [Fact]
        public void AHostKeyOtherThanTheRecordedOneIsRefused_AnUnrecordedHostIsRecorded()
        {
            string knownHosts = Path.GetTempFileName(), setting = AppConfigHelper.GetValueByKey("knownhosts");
            string other = Instrument.Address + " ssh-ed25519 AAAAC3NzaC1lZDI1NTE5AAAAIM8zCIn8kYwaFxINyEA8jinxaqwxeHC20EvL1vDgsz7h\n";
            File.WriteAllText(knownHosts, other);
            AppConfigHelper.SetValueByKey("knownhosts", knownHosts);
            try
            {
                using (var window = new MainWindow())
                {
                    var control = Open(window);
                    Gc990.RebootToGolden(0);
                    Connect(control);
                    Assert.Empty(control.FirmwareUpdateComponents);
                    Gui.WaitFor(() => Shown(control, "logBox").Contains(Instrument.Address + " differs from the one recorded in " + knownHosts), 10);
                    Assert.Equal(other, File.ReadAllText(knownHosts));

                    File.Delete(knownHosts);
                    Connect(control);
                    Assert.Single(control.FirmwareUpdateComponents);
                    string hostKey = string.Join(" ", File.ReadAllText(Gc990.Home + "/host_ed25519.pub").Split(' ').Take(2));
                    Assert.Equal(Instrument.Address + " " + hostKey + "\n", File.ReadAllText(knownHosts));
                }
            }
            finally
            {
                AppConfigHelper.SetValueByKey("knownhosts", setting ?? "");
                File.Delete(knownHosts);
            }
        }

        [Fact]
        public void AnInstrumentWithoutLogInItsStoreIsNotA990AndIsRefused()
        {
            using (var window = new MainWindow())
            using (var dialogs = new Dialogs(DialogResult.OK))
            {
                var control = Open(window);
                string log = Gc990.StatePath("/mnt/store/log");
                Directory.Move(log, log + ".away");
                try
                {
                    Connect(control);
                }
                finally
                {
                    Directory.Move(log + ".away", log);
                }

                Assert.Contains("Instrument verify failed: This instrumment is not a 990 micro GC.", dialogs.All);
                Assert.Contains("This instrumment is not a 990 micro GC.", Shown(control, "statusLabel"));
                Assert.Empty(control.FirmwareUpdateComponents);
                Assert.True(Gui.Find<Button>(control, "connectButton").Enabled);
                Assert.False(window.Field<bool>("m_uiLocked"));
            }
        }

        [Fact]
        public void MainBoardUpdateFromATgzKeepsTheExtensionAndRereadsTheVersions()
        {
            using (var window = new MainWindow())
            using (var dialogs = new Dialogs(DialogResult.OK))
            {
                var control = Open(window);
                Gc990.RebootToGolden(0);
                Instrument.SetVersion("MPU", "2.2.182");
                Connect(control);
                string version = NewVersion();
                string file = Instrument.FirmwareFile("main.tgz", version);

                Update(control, "Main Board", file);

                Assert.Empty(dialogs.Seen);
                Assert.Equal(version, Shown(control, "version:Main Board"));
                Assert.Equal("Update firmware complete", Shown(control, "statusLabel"));
                Assert.Equal(100, Gui.Find<ProgressBar>(control, "progressBar").Value);
                Assert.Contains("Update complete!", Shown(control, "logBox"));
                Assert.Equal(File.ReadAllBytes(file), File.ReadAllBytes(Gc990.StatePath("/home/agilent/webupdate/firmware990.tgz")));
            }
        }

        [Theory]
        [InlineData("2.2.181", "*.mcs", "chan.mcs", "fwUpdate -t 'chan2' -f '/home/agilent/webupdate/990ChanBoard_update.mcs'")]
        [InlineData("2.2.182", "*.tgz", "chan.tgz", "fwUpdate.sh chan2")]
        public void ChannelUpdateTakesMcsOrTgzAndItsCommandByTheMainBoardVersion(string mainBoard, string filter, string fileName, string command)
        {
            using (var window = new MainWindow())
            using (var dialogs = new Dialogs(DialogResult.OK))
            {
                var control = Open(window);
                Gc990.RebootToGolden(1);
                Instrument.SetVersion("MPU", mainBoard);
                Connect(control);
                var channel = control.FirmwareUpdateComponents.Single().SubComponentItems.OfType<FirmwareSubComponentUpdatableItem>().Single(item => item.Name == "Channel 2");
                Assert.Equal(filter, channel.AcceptableFileTypes);
                Instrument.ForgetSent();
                string version = NewVersion();
                // The user reboots the instrument by hand once the program asks for it.
                dialogs.Answered = said => Gc990.RebootToGolden(0);

                Update(control, "Channel 2", Instrument.FirmwareFile(fileName, version));

                Assert.Contains("Please reboot instrument manually", dialogs.All);
                Assert.Contains(command, Instrument.Sent);
                Assert.Equal(version, Shown(control, "version:Channel 2"));
                Assert.Equal("Update firmware complete", Shown(control, "statusLabel"));
            }
        }

        [Theory]
        [InlineData("Pump 1", "pump.hex", "fwUpdate -t 'pump1' -f '/home/agilent/webupdate/pump.hex'")]
        [InlineData("Gasifier", "gas.hex", "GasifierFwUpdate -f /home/agilent/webupdate/990Gasifier_update.hex")]
        public void PumpAndGasifierUpdatesRunTheirUpdaterAndRereadTheVersions(string board, string fileName, string command)
        {
            using (var window = new MainWindow())
            using (var dialogs = new Dialogs(DialogResult.OK))
            {
                var control = Open(window);
                Gc990.RebootToGolden(1);
                Connect(control);
                Instrument.ForgetSent();
                string version = NewVersion();

                Update(control, board, Instrument.FirmwareFile(fileName, version));

                Assert.Empty(dialogs.Seen);
                Assert.Contains(command, Instrument.Sent);
                Assert.Equal(version, Shown(control, "version:" + board));
                Assert.Equal("Update firmware complete", Shown(control, "statusLabel"));
            }
        }

        [Fact]
        public void AFileWithoutAVersionEndsInTheFailurePathAndUnlocks()
        {
            using (var window = new MainWindow())
            using (var dialogs = new Dialogs(DialogResult.OK))
            {
                var control = Open(window);
                Gc990.RebootToGolden(1);
                Connect(control);
                string before = Shown(control, "version:Pump 2");

                Update(control, "Pump 2", Instrument.FirmwareFile("broken.hex", null));

                string reason = "An error occures. Detail: Update Firmware failed. Click OK to reboot instrument.";
                Assert.Contains("Firmware update error: " + reason, dialogs.All);
                Assert.Equal(reason, Shown(control, "statusLabel"));
                Assert.Contains("Canceling update!", Shown(control, "logBox"));
                Assert.Equal(before, Shown(control, "version:Pump 2"));
                Assert.True(Gui.Find<TextBox>(control, "file:Pump 2").Enabled);
            }
        }

        [Fact]
        public void AMainBoardUpdateAlreadyRunningIsADuplicateProcessAndCancels()
        {
            using (var window = new MainWindow())
            using (var dialogs = new Dialogs(DialogResult.OK))
            {
                var control = Open(window);
                Gc990.RebootToGolden(1);
                File.WriteAllText(Gc990.StatePath("/var/run/programmer.pid"), "4242\n");
                try
                {
                    Connect(control);
                    string before = Shown(control, "version:Main Board");

                    Update(control, "Main Board", Instrument.FirmwareFile("main.tgz", NewVersion()));

                    Assert.Empty(dialogs.Seen);
                    Assert.Contains("Result: Firmware update process already exists", Shown(control, "logBox"));
                    Assert.Equal("Canceling update!", Shown(control, "statusLabel"));
                    Assert.Equal(before, Shown(control, "version:Main Board"));
                }
                finally
                {
                    Gc990.RebootToGolden(0);
                }
            }
        }
    }
}
