/*
 * Updates the field case board over SSH. Before upload the remote path is derived from the local
 * file name; the update step runs fwUpdate with that path, refreshes progress on output, and on a
 * zero exit status starts the follow-up cb command.
 */
using Renci.SshNet;
using System;
using System.IO;

namespace ugc_fwupdate_cli.Services
{
    public class ugc_fieldcase_fwupdate_service:ugc_fwupdate_cliService
    {
        public ugc_fieldcase_fwupdate_service(string hostIp, int port, string userName, string password)
        {
            this.HostIp = hostIp;
            this.Port = port;
            this.UserName = userName;
            this.Password = password;
            this.IsInRecoveryMode = false;
            this.FirmwareFileSourcePath = "./990FieldCase_update.hex";
            this.FirmwareFileTargetPath = "/home/agilent/webupdate/990FieldCase_update.hex";


        }

        /// <summary>
        /// Keeps the local file name and puts it under the fixed webupdate directory, so
        /// ./990FieldCase_update.hex maps to /home/agilent/webupdate/990FieldCase_update.hex
        /// whatever path the constructor set.
        /// </summary>
        protected override void BeforeUploadFirmwareFile()
        {
            string filename = Path.GetFileName(FirmwareFileSourcePath);
            FirmwareFileTargetPath = "/home/agilent/webupdate/" + filename;
        }

        protected override bool SendFirmwareUpdateCommand(SshClient client)
        {
            // Clears the inherited Reboot flag on every field case update, before the command even
            // runs.
            this.Reboot = false;
            int fromProgress = 45;
            int toProgress = 90;
            this.PrintAndLog("Start to update firmware", true);
            SshCommand execCommand = client.CreateCommand(string.Format(@"/home/agilent/webupdate/fwUpdate -t {0} -f {1}", QuoteForShell(this.FirmwareType), QuoteForShell(this.FirmwareFileTargetPath)));
            int command_timeout = 0;
            this.ReadResponse(client, execCommand, 500, 500, 0, false, ref command_timeout, (string normalRespone, string errorResponse) =>
            {
                if (Verbose)
                {
                    this.PrintAndLog(errorResponse + normalRespone, false);
                }
                // The counter starts at 45 and rises by one per non-blank output chunk, held at
                // 90.
                if (!string.IsNullOrWhiteSpace(errorResponse + normalRespone))
                {
                    fromProgress++;
                    if (fromProgress >= toProgress)
                    {
                        fromProgress = toProgress;
                    }

                    this.UpdateProgress();
                }
                return true;

            }, true, false, null);
            if (execCommand.ExitStatus == 0)
            {
                // The follow-up cb command is started with BeginExecute and not awaited, so true
                // is returned without knowing its outcome.
                this.PrintAndLog("Successfully update firmware complete", true);
                // If we update the field case, please execute command: fwUpdate -r cb ,otherwise the service in GC cannot get the init success flag.
                client.CreateCommand(@"/home/agilent/webupdate/fwUpdate -r cb").BeginExecute();
                return true;
            }
            else
            {
                this.PrintAndLog("Failed update firmware complete", true);
                return false;
            }
        }

        /// <summary>
        /// Same single-quote escaping as the other services; a null type becomes the empty quoted
        /// argument ''.
        /// </summary>
        private static string QuoteForShell(string value)
        {
            return "'" + (value ?? "").Replace("'", "'\\''") + "'";
        }
    }
}
