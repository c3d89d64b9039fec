/*
 * Runs a mainboard firmware update over SSH as a concrete ugc_fwupdate_cliService, overriding its
 * in-progress check and its update-command step. The update script is started with nohup writing
 * into nohup.out, while tail -f on that file streams the output back through the inherited
 * ReadResponse. Each non-empty chunk of output and each elapsed five seconds advance the shared
 * fromProgress counter, capped at toProgress. Completion is read from two marker lines, after
 * which a second SSH connection kills the lingering tail process. SetDefaultPrivateKey loads the
 * keys these connections use from config.
 */
using Renci.SshNet;
using Renci.SshNet.Common;
using System;
using System.Linq;
using ugc_fwupdate_cli.Utility;

namespace ugc_fwupdate_cli.Services
{
    public class ugc_mainboard_fwupdate_cliService: ugc_fwupdate_cliService
    {
        /// <summary>
        /// Shared between the output callback and SendFirmwareUpdateCommand; once set, every later
        /// callback also asks to stop reading.
        /// </summary>
        private bool updateComplete = false;
        private string additionalArguments = "";
        /// <summary>
        /// Fixes the local package path and the remote target path; additionalArguments is inserted
        /// unquoted before the quoted target path in the update command.
        /// </summary>
        public ugc_mainboard_fwupdate_cliService(string hostIp,int port, string userName,string password, string additionalArguments="")
        {
            this.HostIp = hostIp;
            this.Port = port;
            this.UserName = userName;
            this.Password = password;
            this.IsInRecoveryMode = false;
            this.FirmwareFileSourcePath = "./firmware990.tgz";
            this.FirmwareFileTargetPath = "/home/agilent/webupdate/firmware990";
            this.additionalArguments = additionalArguments;


        }

        public void SetDefaultPrivateKey()
        {
            this.PrivateKeyFileArray = AppConfigHelper.GetPrivateKey();
        }

        protected override bool CheckFimewareInProgress(SshClient client)
        {
            string command = "cat /var/run/programmer.pid";
            // Non-empty contents of /var/run/programmer.pid are taken to mean that another update
            // is running; empty output gives false.
            if (!string.IsNullOrWhiteSpace(client.CreateCommand(command).Execute().Trim()))
            {
                this.PrintAndLog("The firmware update process is already in progress", true);
                return true;


            }

            return false;
        }

        protected override bool SendFirmwareUpdateCommand(SshClient client)
        {
            bool updateSuccess = false;
            updateComplete = false;
            // stdout is already redirected into nohup.out, so the pipe to tail carries nothing and
            // the file is the only channel the output comes back through.
            string firmwareCommand = @"nohup /home/agilent/webupdate/webupdate_main.sh " + this.additionalArguments + " " + QuoteForShell(this.FirmwareFileTargetPath) +" > nohup.out";
            string subCommand = @"tail -f nohup.out";
            string completeSuccessKeyWord = "webupdate_main.sh SUCCESS!";
            string completeExitKeyWord = "webupdate_main.sh EXIT!";
            this.PrintAndLog("Start to update firmware", true);
            // Truncates nohup.out to a single newline first, so tail -f cannot show a SUCCESS or
            // EXIT marker left by an earlier run.
            client.CreateCommand("echo > nohup.out").Execute();
            SshCommand execCommand = client.CreateCommand(firmwareCommand + " | " + subCommand);
            // Passed by ref; the value left in it after ReadResponse returns is checked, and zero
            // or less counts as a timeout.
            int command_timeout = 600;
            int progressWithTickInSecond = 5;
            this.ReadResponse(client, execCommand, 500, 500, 0, false, ref command_timeout, (string normalRespone, string errorResponse) =>
            {
                if (Verbose)
                {
                    this.PrintAndLog(errorResponse + normalRespone, false);
                }
                if (!string.IsNullOrWhiteSpace(errorResponse + normalRespone))
                {
                    // Each non-empty chunk moves progress one step, held at toProgress so it never
                    // goes past the end.
                    fromProgress++;
                    if (fromProgress >= toProgress)
                    {
                        fromProgress = toProgress;
                    }

                    this.UpdateProgress();
                }
                // The callback returns false once either marker is seen or completion was already
                // recorded, and true to keep reading; SUCCESS is tested first, so a chunk holding
                // both markers counts as success.
                if (normalRespone.Contains(completeSuccessKeyWord))
                {
                    updateSuccess = true;
                    updateComplete = true;
                    return false;

                }
                else if (normalRespone.Contains(completeExitKeyWord))
                {
                    updateSuccess = false;
                    updateComplete = true;
                    return false;

                }
                else if (updateComplete)
                {
                    return false;
                }

                return true;

            }, true, true,delegate(int tickTime){
                // Subtracts each tick from a 5-second countdown, and when it lands exactly on zero
                // resets it and advances progress, so progress keeps moving while output is quiet;
                // with ticks of 1 it advances on every fifth call.
                progressWithTickInSecond -= tickTime;
                if (progressWithTickInSecond == 0)
                {
                    progressWithTickInSecond = 5;
                    fromProgress++;
                    if (fromProgress >= toProgress)
                    {
                        fromProgress = toProgress;
                    }

                    this.UpdateProgress();

                }
            });

            // A timeout overrides any success marker already seen.
            if (command_timeout <= 0)
            {
                updateSuccess = false;
            }
            // tail -f never exits on its own, so it is killed once reading ends, whatever the
            // outcome.
            this.ClearUpdateCommand(subCommand);


            if (updateSuccess)
            {
                this.PrintAndLog("Successfully update firmware complete", true);
                return true;
            }
            else
            {
                if (command_timeout <= 0)
                {
                    this.PrintAndLog("Failed update firmware complete: Reason: timeout", true);
                }
                else
                {
                    this.PrintAndLog("Failed update firmware complete: Reason: unknown", true);
                }
                return false;
            }
            
        }


        /// <summary>
        /// Opens a separate SSH connection, lists processes through ps | grep, and kills each one
        /// whose command text equals subCommandString exactly.
        /// </summary>
        private void ClearUpdateCommand(string subCommandString)
        {
            using (SshClient sshClient = new SshClient(this.HostIp, this.Port, this.UserName, PrivateKeyFileArray))
            {
                sshClient.HostKeyReceived += (object sender, HostKeyEventArgs e) =>
                {
                    e.CanTrust = KnownHosts.Check(this.HostIp, this.Port, e, message => this.PrintAndLog(message));
                };
                sshClient.Connect();

                var ret = sshClient.CreateCommand("ps | grep -i \""+ subCommandString + "\"").Execute().Split('\n');
                if (ret != null)
                {
                    if (ret.Length > 0)
                    {
                        foreach (string strResult in ret)
                        {
                            // Lines are split on single spaces, so runs of spaces give empty
                            // fields; field 1 is taken as the pid and fields 13 onward are
                            // rejoined as the command, and lines with fewer than 13 fields are
                            // skipped.
                            string[] oneResult = strResult.Split(' ');
                            if (oneResult != null)
                            {
                                if (oneResult.Length >= 13)
                                {
                                    string pid = oneResult[1];
                                    string[] tempArray = new string[oneResult.Length - 13];
                                    Array.Copy(oneResult, 13, tempArray, 0, oneResult.Length - 13);
                                    string command = string.Join(" ", tempArray);
                                    if (command == subCommandString)
                                    {
                                        sshClient.CreateCommand("kill " + pid).Execute();
                                    }

                                }
                            }
                        }
                    }
                }

                sshClient.Disconnect();
            }
        }

        private static string QuoteForShell(string value)
        {
            // Wraps the value in single quotes and turns each embedded ' into '\'' (close, escaped
            // quote, reopen), so a'b becomes 'a'\''b' and null becomes ''.
            return "'" + (value ?? "").Replace("'", "'\\''") + "'";
        }


    }
}
