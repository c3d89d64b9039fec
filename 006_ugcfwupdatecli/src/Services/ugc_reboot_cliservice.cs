/*
 * Connects to a host over SSH with key authentication and runs /sbin/reboot2golden with mode 0.
 * Reboot reports only whether the connection was made: any exception is swallowed, and once
 * connected it returns true even if a later step throws.
 */
using Renci.SshNet;
using System;
using ugc_fwupdate_cli.Utility;

namespace ugc_fwupdate_cli.Services
{
    public class ugc_reboot_cliservice
    {
        public string HostIp { get; set; }
        public int Port { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public PrivateKeyFile[] PrivateKeyFileArray { get; set; }

        public bool Reboot()
        {
            bool connected = false;
            try
            {
                using (SshClient sshClient = new SshClient(this.HostIp, this.Port, this.UserName, PrivateKeyFileArray))
                {
                    sshClient.HostKeyReceived += (object sender, Renci.SshNet.Common.HostKeyEventArgs e) =>
                    {
                        e.CanTrust = KnownHosts.Check(this.HostIp, this.Port, e, Console.WriteLine);
                    };
                    sshClient.Connect();
                    connected = true;
                    this.SendRebootForRecoveryModeCommand(sshClient, 0);
                    sshClient.Disconnect();
                }
            }
            catch (Exception ex)
            {

            }

            return connected;
        }

        /// <summary>
        /// Logs the mode, runs the command with the mode as its argument, then pauses 2 seconds, so
        /// the caller's disconnect comes after that pause; it always returns true.
        /// </summary>
        protected bool SendRebootForRecoveryModeCommand(SshClient client,int mode)
        {
            Console.WriteLine("Reboot instrument："+mode);
            client.CreateCommand("/sbin/reboot2golden " + mode.ToString()).Execute(); 
            
            System.Threading.Thread.Sleep(2000);
            return true;
        }
    }
}
