using Renci.SshNet;
using System;
using System.Threading;
using ugc_fwupdate_cli.Utility;

namespace ugc_fwupdate_cli.Services
{
    public class ugc_clean_log_cliservice
    {
        public string HostIp { get; set; }
        public int Port { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public PrivateKeyFile[] PrivateKeyFileArray { get; set; }
        public bool CleanLog()
        {
            try
            {
                using (var client = new SshClient(HostIp, Port, UserName, PrivateKeyFileArray))
                {
                    client.HostKeyReceived += (sender, e) => { e.CanTrust = KnownHosts.Check(HostIp, Port, e, Console.WriteLine); };
                    client.Connect();
                    SendCleanLogCommand(client);
                    client.Disconnect();
                }
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        protected bool SendCleanLogCommand(SshClient client)
        {
            Console.WriteLine("Clean log");
            client.CreateCommand("/usr/bin/truncate_logs").Execute();
            Thread.Sleep(2000);
            return true;
        }
    }
}
