using System;
using System.IO;
using Renci.SshNet;
using ugc_fwupdate_cli.Utility;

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
    /// key is checked by 006's KnownHosts.
    /// </summary>
    public class FirmwareConnectorSshNet
    {
        private const int SshPort = 22;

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
                m_client.HostKeyReceived += (sender, e) => { e.CanTrust = KnownHosts.Check(m_address, SshPort, e, message => OnLogEntry(message, null)); };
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
                    scp.HostKeyReceived += (sender, e) => { e.CanTrust = KnownHosts.Check(m_address, SshPort, e, message => OnLogEntry(message, null)); };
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

        private void OnLogEntry(string entry, Exception exception)
        {
            LogEntry?.Invoke(this, new LogEntryEventArgs(entry, exception));
        }

        private readonly string m_address;
        private SshClient m_client;
    }
}
