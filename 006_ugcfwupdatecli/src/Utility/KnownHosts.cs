using System;
using System.IO;
using System.Linq;
using Renci.SshNet.Common;

namespace ugc_fwupdate_cli.Utility
{
    /// <summary>
    /// Checks an instrument's SSH host key against the known-hosts file named by the knownhosts setting
    /// (OpenSSH's known_hosts lines; a relative path is taken from the program's folder). A host not yet in
    /// the file is recorded and trusted; a recorded host is trusted only with a recorded key.
    /// </summary>
    public class KnownHosts
    {
        public static bool Check(string host, int port, HostKeyEventArgs e, Action<string> report)
        {
            string setting = AppConfigHelper.GetValueByKey("knownhosts");
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, string.IsNullOrWhiteSpace(setting) ? "known_hosts" : setting);
            string name = port == 22 ? host : "[" + host + "]:" + port;
            string key = e.HostKeyName + " " + Convert.ToBase64String(e.HostKey);
            string text = File.Exists(path) ? File.ReadAllText(path) : "";
            string[] recorded = text.Split('\n')
                .Select(line => line.Split(new[] { ' ', '\t', '\r' }, StringSplitOptions.RemoveEmptyEntries))
                .Where(fields => fields.Length >= 3 && fields[0].Split(',').Contains(name))
                .Select(fields => fields[1] + " " + fields[2]).ToArray();
            if (recorded.Length == 0)
            {
                File.AppendAllText(path, (text.Length > 0 && !text.EndsWith("\n") ? "\n" : "") + name + " " + key + "\n");
                return true;
            }

            if (recorded.Contains(key))
            {
                return true;
            }

            report("The host key of " + name + " differs from the one recorded in " + path + ", connection refused");
            return false;
        }
    }
}
