using System;
using System.Diagnostics;
using System.IO;
using ugc_fwupdate_cli.Utility;

namespace Tests.Cli
{
    /// <summary>
    /// The 990 stand-in (stubs/gc990) that test.sh starts on 127.0.0.1 ports 22 and 2222: its client key and
    /// the state folder that holds each instrument's paths.
    /// </summary>
    internal static class Gc990
    {
        public static readonly string Home = Environment.GetEnvironmentVariable("GC990_HOME") ?? "/tmp/gc990";

        /// <summary>The file of the state folder that stands for an instrument path.</summary>
        public static string StatePath(string instrumentPath, int port = 22)
        {
            return Home + "/" + port + "/state" + instrumentPath;
        }

        public static void UseKey()
        {
            AppConfigHelper.SetValueByKey("privatekey", Home + "/id_rsa");
        }

        /// <summary>Runs the instrument's own reboot2golden: 1 enters recovery mode, 0 leaves it.</summary>
        public static void RebootToGolden(int mode, int port = 22)
        {
            Exec(StatePath("/sbin/reboot2golden", port), mode.ToString());
        }

        public static bool InRecoveryMode(int port = 22)
        {
            return File.Exists(StatePath("/home/agilent/webupdate/webupdate_main.sh", port));
        }

        public static string VersionJson(int port = 22)
        {
            return File.ReadAllText(StatePath("/redis/gc.version", port));
        }

        /// <summary>A firmware file with the given text; a .tgz name packs the text as a member with tar.</summary>
        public static string FirmwareFile(string name, string text)
        {
            string folder = Path.Combine(Path.GetTempPath(), "gc990-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string file = Path.Combine(folder, name);
            if (!name.EndsWith(".tgz"))
            {
                File.WriteAllText(file, text);
                return file;
            }

            Directory.CreateDirectory(Path.Combine(folder, "package"));
            File.WriteAllText(Path.Combine(folder, "package", "VERSION"), text);
            Exec("tar", "-czf " + file + " -C " + Path.Combine(folder, "package") + " .");
            return file;
        }

        private static void Exec(string program, string arguments)
        {
            var start = new ProcessStartInfo(program, arguments) { UseShellExecute = false, RedirectStandardOutput = true };
            using (var process = Process.Start(start))
            {
                process.StandardOutput.ReadToEnd();
                process.WaitForExit();
            }
        }
    }
}
