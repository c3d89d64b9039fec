using System;
using System.IO;
using Renci.SshNet;
using Renci.SshNet.Common;

namespace Agilent.Analytical.FirmwareUpdate
{
    /// <summary>
    /// The login name an instrument's SSH session uses; ToString gives the name sent to the
    /// instrument.
    /// </summary>
    public sealed class SshUserName
    {
        public static readonly SshUserName Root = new SshUserName("root");

        private SshUserName(string name)
        {
            m_name = name;
        }

        public override string ToString()
        {
            return m_name;
        }

        private readonly string m_name;
    }

    /// <summary>
    /// What a command printed on the instrument.
    /// </summary>
    public class FirmwareSSHResult
    {
        public FirmwareSSHResult(string standardOut)
        {
            m_standardOut = standardOut;
        }

        public string StandardOut
        {
            get { return m_standardOut; }
        }

        private readonly string m_standardOut;
    }

    /// <summary>
    /// One SSH session to an instrument on port 22 (SSH.NET): runs commands and copies files by
    /// scp. Failures are reported through LogEntry and give null or false. The instrument's host
    /// key is checked against KnownHostsFile.
    /// </summary>
    public class FirmwareConnectorSshNet
    {
        private const int SshPort = 22;

        /// <summary>
        /// The known-hosts file (OpenSSH's known_hosts lines) that host keys are checked against;
        /// known_hosts beside the plug-in.
        /// </summary>
        public static string KnownHostsFile { get; set; } = Path.Combine(Path.GetDirectoryName(typeof(FirmwareConnectorSshNet).Assembly.Location), "known_hosts");

        public FirmwareConnectorSshNet(string address)
        {
            m_address = address;
        }

        public event EventHandler<LogEntryEventArgs> LogEntry;

        public bool Connect(SshUserName user, PrivateKeyFile[] privateKeys)
        {
            Disconnect();
            try
            {
                m_client = new SshClient(m_address, SshPort, user.ToString(), privateKeys);
                m_client.HostKeyReceived += (sender, e) => { e.CanTrust = IsKnownHostKey(e); };
                m_client.Connect();
                return m_client.IsConnected;
            }
            catch (Exception ex)
            {
                OnLogEntry("SSH connection to " + m_address + " failed", ex);
                Disconnect();
                return false;
            }
        }

        public void Disconnect()
        {
            if (m_client != null)
            {
                try
                {
                    if (m_client.IsConnected)
                    {
                        m_client.Disconnect();
                    }
                }
                catch (Exception ex)
                {
                    OnLogEntry(null, ex);
                }

                m_client.Dispose();
                m_client = null;
            }
        }

        public FirmwareSSHResult SendCommand(string command)
        {
            if (m_client == null || !m_client.IsConnected)
            {
                return null;
            }

            try
            {
                using (SshCommand cmd = m_client.RunCommand(command))
                {
                    return new FirmwareSSHResult(cmd.Result);
                }
            }
            catch (Exception ex)
            {
                OnLogEntry("Command '" + command + "' failed", ex);
                return null;
            }
        }

        /// <summary>
        /// Copies the local file at path to destination/name on the instrument.
        /// </summary>
        public bool SendFile(string path, string name, string destination)
        {
            if (m_client == null || !m_client.IsConnected)
            {
                return false;
            }

            try
            {
                using (ScpClient scp = new ScpClient(m_client.ConnectionInfo))
                {
                    scp.HostKeyReceived += (sender, e) => { e.CanTrust = IsKnownHostKey(e); };
                    scp.Connect();
                    scp.Upload(new FileInfo(path), destination.TrimEnd('/') + "/" + name);
                    scp.Disconnect();
                }

                return true;
            }
            catch (Exception ex)
            {
                OnLogEntry("Sending '" + name + "' failed", ex);
                return false;
            }
        }

        /// <summary>
        /// Trusts a host key that KnownHostsFile records for this address. An address not in the file
        /// yet is recorded there with its key and trusted (trust on first use); one recorded with a
        /// different key is refused.
        /// </summary>
        private bool IsKnownHostKey(HostKeyEventArgs e)
        {
            // On port 22 a known_hosts line names the host alone (other ports: [host]:port).
            string host = m_address;
            string key = e.HostKeyName + " " + Convert.ToBase64String(e.HostKey);
            bool known = false;
            if (File.Exists(KnownHostsFile))
            {
                foreach (string line in File.ReadAllLines(KnownHostsFile))
                {
                    string[] fields = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                    if (fields.Length >= 3 && Array.IndexOf(fields[0].Split(','), host) >= 0)
                    {
                        if (fields[1] + " " + fields[2] == key)
                        {
                            return true;
                        }

                        known = true;
                    }
                }
            }

            if (known)
            {
                OnLogEntry("The host key of " + host + " differs from the one recorded in " + KnownHostsFile, null);
                return false;
            }

            File.AppendAllText(KnownHostsFile, host + " " + key + Environment.NewLine);
            return true;
        }

        private void OnLogEntry(string entry, Exception exception)
        {
            LogEntry?.Invoke(this, new LogEntryEventArgs(entry, exception));
        }

        private readonly string m_address;
        private SshClient m_client;
    }
}
