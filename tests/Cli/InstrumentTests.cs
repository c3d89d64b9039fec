using System;
using System.IO;
using System.Linq;
using System.Threading;
using ugc_fwupdate_cli.Services;
using ugc_fwupdate_cli.Utility;
using Xunit;
using static Tests.Cli.CliTests;

namespace Tests.Cli
{
    /// <summary>The instrument jobs, run from the program's start against the 990 stand-in (stubs/gc990).</summary>
    [Collection("Console")]
    public class InstrumentTests
    {
        private static readonly Random random = new Random();

        public InstrumentTests()
        {
            Gc990.UseKey();
        }

        private static string NewVersion()
        {
            return "4." + random.Next(100, 999) + "." + random.Next(1000, 9999);
        }

        [Fact]
        public void InstallMainBoardRebootsToRecoveryRunsTheUpdaterAndRebootsBack()
        {
            Gc990.RebootToGolden(0);
            string version = NewVersion();
            string file = Gc990.FirmwareFile("firmware990.tgz", "version=" + version + "\n");

            var (code, output) = Run("install", "-v", "ip=127.0.0.1", "type=main_board", "sourcepath=" + file,
                "targetpath=/home/agilent/webupdate/firmware990.tgz");

            Assert.Equal(0, code);
            Assert.Contains("End to check recovery mode：False", output);
            Assert.Contains("Reboot instrument：1", output);
            Assert.Contains("webupdate_main.sh SUCCESS!", output);
            Assert.False(Gc990.InRecoveryMode());
            var (versionCode, versions) = Run("version", "ip=127.0.0.1");
            Assert.Equal(0, versionCode);
            Assert.Contains("MPU: " + version, versions);
        }

        [Theory]
        [InlineData("chan3", "channel_3")]
        [InlineData("pump2", "pump_2")]
        [InlineData("gasifier", "gasifier")]
        [InlineData("cb", "field_case")]
        public void InstallInRecoveryModeWritesTheFileVersion(string type, string key)
        {
            Gc990.RebootToGolden(1);
            string version = NewVersion();
            string file = Gc990.FirmwareFile(type + "_update.hex", ":020000040000FA\nversion=" + version + "\n");

            var (code, output) = Run("install", "-a", "ip=127.0.0.1", "type=" + type, "sourcepath=" + file);

            Assert.Equal(0, code);
            Assert.Contains("End to check recovery mode：True", output);
            Assert.DoesNotContain("Reboot instrument", output);
            Assert.Contains("\"" + key + "\":\"" + version + "\"", Gc990.VersionJson());
        }

        [Theory]
        [InlineData("main_board", "firmware990.tgz")]
        [InlineData("pump1", "990PumpBoard_update.hex")]
        public void InstallOfAFileWithoutVersionFails(string type, string name)
        {
            Gc990.RebootToGolden(1);
            string before = Gc990.VersionJson();
            string file = Gc990.FirmwareFile(name, "no version here\n");

            var (code, output) = Run("install", "-a", "ip=127.0.0.1", "type=" + type, "sourcepath=" + file);

            Assert.Equal(-1, code);
            Assert.Contains("Update Firmware failed", output);
            Assert.Equal(before, Gc990.VersionJson());
        }

        [Fact]
        public void InstallIsRefusedWhileAProgrammerPidIsSet()
        {
            Gc990.RebootToGolden(1);
            string target = "/home/agilent/webupdate/" + Guid.NewGuid().ToString("N") + ".tgz";
            File.WriteAllText(Gc990.StatePath("/var/run/programmer.pid"), "4242\n");
            try
            {
                string file = Gc990.FirmwareFile("firmware990.tgz", "version=" + NewVersion() + "\n");
                var (code, output) = Run("install", "-a", "ip=127.0.0.1", "type=main_board", "sourcepath=" + file, "targetpath=" + target);

                Assert.Equal(-5, code);
                Assert.Contains("Firmware update process already exists", output);
                Assert.False(File.Exists(Gc990.StatePath(target)));
            }
            finally
            {
                File.Delete(Gc990.StatePath("/var/run/programmer.pid"));
            }
        }

        [Fact]
        public void RebootLeavesRecoveryMode()
        {
            Gc990.RebootToGolden(1);

            var (code, _) = Run("reboot", "ip=127.0.0.1");

            Assert.Equal(0, code);
            Assert.False(Gc990.InRecoveryMode());
        }

        [Fact]
        public void CleanLogEmptiesTheInstrumentLogs()
        {
            File.WriteAllText(Gc990.StatePath("/mnt/store/log/test.log"), "some log lines\n");

            var (code, _) = Run("clean_log", "ip=127.0.0.1");

            Assert.Equal(0, code);
            Assert.All(Directory.GetFiles(Gc990.StatePath("/mnt/store/log")), log => Assert.Equal(0, new FileInfo(log).Length));
        }

        [Fact]
        public void PerformanceRecordsTheWatchedProcessesUntilEnter()
        {
            string folder = Path.Combine(Path.GetTempPath(), "gc990-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string previousFolder = Environment.CurrentDirectory;
            TextReader previousIn = Console.In;
            Environment.CurrentDirectory = folder;
            Console.SetIn(new EnterWhenRecorded(folder));
            try
            {
                var (code, _) = Run("performance", "ip=127.0.0.1");

                Assert.Equal(0, code);
                string csv = File.ReadAllText(Directory.GetFiles(folder, "*.csv").Single());
                Assert.StartsWith("Time,ProcessName,CPU%,Virtual Memory(%)", csv);
                Assert.Contains(",4900app.exe,", csv);
                Assert.Contains(",redis-server,", csv);
                Assert.Contains(",nginx: worker process,", csv);
            }
            finally
            {
                Console.SetIn(previousIn);
                Environment.CurrentDirectory = previousFolder;
            }
        }

        /// <summary>The user pressing Enter once the first round of rows is in the CSV (or after 30 s).</summary>
        private class EnterWhenRecorded : TextReader
        {
            private readonly string folder;

            public EnterWhenRecorded(string folder)
            {
                this.folder = folder;
            }

            public override string ReadLine()
            {
                for (int i = 0; i < 300 && !Directory.GetFiles(folder, "*.csv").Any(csv => File.ReadAllText(csv).Contains("990dataviewer.exe")); i++)
                {
                    Thread.Sleep(100);
                }

                return "";
            }
        }

        [Fact]
        public void PortReachesTheSecondInstrument()
        {
            Gc990.RebootToGolden(1, 2222);
            string version = NewVersion();
            string file = Gc990.FirmwareFile("990Gasifier_update.hex", "version=" + version + "\n");

            Assert.Equal(0, Run("install", "-a", "ip=127.0.0.1", "port=2222", "type=gasifier", "sourcepath=" + file).Code);
            var (code, versions) = Run("version", "ip=127.0.0.1", "port=2222");

            Assert.Equal(0, code);
            Assert.Contains("gasifier: " + version, versions);
            Assert.DoesNotContain(version, Gc990.VersionJson(22));
        }

        [Fact]
        public void TheHostKeyIsRecordedOnFirstUseAndAnotherKeyIsRefused()
        {
            string file = Path.GetTempFileName();
            string previous = AppConfigHelper.GetValueByKey("knownhosts");
            AppConfigHelper.SetValueByKey("knownhosts", file);
            try
            {
                Assert.Equal(0, Run("version", "ip=127.0.0.1").Code);
                string hostKey = string.Join(" ", File.ReadAllText(Gc990.Home + "/host_ed25519.pub").Split(' ').Take(2));
                Assert.Equal("127.0.0.1 " + hostKey + "\n", File.ReadAllText(file));

                string other = "127.0.0.1 ssh-ed25519 AAAAC3NzaC1lZDI1NTE5AAAAIM8zCIn8kYwaFxINyEA8jinxaqwxeHC20EvL1vDgsz7h\n";
                File.WriteAllText(file, other);
                var (code, output) = Run("version", "ip=127.0.0.1");

                Assert.Equal(-1, code);
                Assert.Contains("The host key of 127.0.0.1 differs from the one recorded in " + file, output);
                Assert.Equal(other, File.ReadAllText(file));
            }
            finally
            {
                AppConfigHelper.SetValueByKey("knownhosts", previous ?? "");
                File.Delete(file);
            }
        }

        [Fact]
        public void ProcessResultSplitsATopLineIntoItsColumns()
        {
            var columns = new ugc_performance_service().ProcessResult(" 1234     1 root     S    12345  1.5   0  2.5 nginx: worker process", 9);

            Assert.Equal(new[] { "1234", "1", "root", "S", "12345", "1.5", "0", "2.5", "nginx: worker process" }, columns);
        }
    }
}
