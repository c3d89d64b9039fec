/*
 * Runs a gasifier firmware update over SSH: the constructor stores connection settings and fixed
 * local and remote hex image paths, and the update step runs the remote updater on that file,
 * echoing output and judging success by exit status.
 */
using Renci.SshNet;
using Renci.SshNet.Common;
using System.Net.Cache;

namespace ugc_fwupdate_cli.Services
{
    public class ugc_gasifier_fwupdate_service : ugc_fwupdate_cliService
    {
        public ugc_gasifier_fwupdate_service(string hostIp, int port, string userName, string password)
        {
            this.HostIp = hostIp;
            this.Port = port;
            this.UserName = userName;
            this.Password = password;
            this.IsInRecoveryMode = false;
            this.FirmwareFileSourcePath = "./990Gasifier_update.hex";
            // The updater command is built from this path, so the image must already sit here
            // before SendFirmwareUpdateCommand runs.
            this.FirmwareFileTargetPath = "/home/agilent/webupdate/990Gasifier_update.hex";
        }

        protected override bool SendFirmwareUpdateCommand(SshClient client)
        {
            int progressFrom = 45;
            int progressTo = 90;
            PrintAndLog("Start to update firmware", true);
            SshCommand sshCommand = client.CreateCommand(@"/home/agilent/webupdate/GasifierFwUpdate -f " + this.FirmwareFileTargetPath);
            int commandTimeout = 0;
            ReadResponse(client, sshCommand, 500, 500, 0, false, ref commandTimeout, (normalRespone, errorResponse) =>
            {
                if(this.Verbose)
                {
                    this.PrintAndLog(errorResponse + normalRespone, false);
                }
                if (!string.IsNullOrWhiteSpace(errorResponse + normalRespone))
                {
                    // Each non-blank output chunk raises the counter by one, clamped at 90; after
                    // 50 chunks it holds at 90, not 95.
                    progressFrom++;
                    if (progressFrom >= progressTo)
                        progressFrom = progressTo;
                    UpdateProgress();
                }
                return true;
            }, true, false, null);
            // Success depends only on the remote exit code, not on printed text.
            if (sshCommand.ExitStatus == 0)
            {
                PrintAndLog("Successfully update firmware complete", true);
                return true;
            }
            else
            {
                PrintAndLog("Failed update firmware complete", true);
                return false;
            }
        }
    }
}
