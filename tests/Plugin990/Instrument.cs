using System.IO;
using System.Text.RegularExpressions;
using Tests.Cli;

namespace Tests.Plugin990
{
    /// <summary>
    /// The 990 stand-in that test.sh starts on 127.0.0.1:22 (tests/Cli/Gc990): the versions it reports and
    /// the commands it was sent.
    /// </summary>
    internal static class Instrument
    {
        public const string Address = "127.0.0.1";

        /// <summary>The commands sent since the last ForgetSent.</summary>
        public static string Sent => File.ReadAllText(Gc990.StatePath("/mnt/store/log/messages"));

        public static void ForgetSent() => File.WriteAllText(Gc990.StatePath("/mnt/store/log/messages"), "");

        /// <summary>Sets what the instrument reports for a board (a key of gc.version; null for none).</summary>
        public static void SetVersion(string key, string version)
        {
            string file = Gc990.StatePath("/redis/gc.version");
            string value = version == null ? "null" : "\"" + version + "\"";
            File.WriteAllText(file, Regex.Replace(File.ReadAllText(file), "\"" + key + "\":(null|\"[^\"]*\")", "\"" + key + "\":" + value));
        }

        /// <summary>A firmware file whose content carries the version, or none.</summary>
        public static string FirmwareFile(string name, string version) =>
            Gc990.FirmwareFile(name, version == null ? "no version\n" : "version=" + version + "\n");
    }
}
