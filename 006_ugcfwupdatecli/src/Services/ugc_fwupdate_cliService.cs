/*
 * Drives a firmware update of a networked instrument over SSH and SCP, and reports log lines,
 * progress percentages and status text through events. InstallFirmwareToGc is the main path. It
 * pings the host, checks over SSH whether the instrument is in recovery mode and reboots it there
 * if not, then waits for it to answer pings again. After that it uploads the firmware file by SCP
 * and calls the overridable install hook on a fresh connection, optionally rebooting back to
 * normal mode at the end. Remote commands that need streaming output go through ReadResponse,
 * which reads stdout and stderr on two background tasks while the calling thread enforces a
 * per-second timeout. The recovery-mode flag is shared state:
 * SendCheckRevoceryModeCommand(SshClient) sets it, and InstallFirmwareToGc reads it later.
 */
using Newtonsoft.Json;
using Renci.SshNet;
using Renci.SshNet.Common;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using ugc_fwupdate_cli.Models;
using ugc_fwupdate_cli.Utility;
namespace ugc_fwupdate_cli.Services
{
    public class ugc_fwupdate_cliService
    {
        /// <summary>
        /// UpdateProgress reports fromProgress. The defaults 45 and 90 are the same percentages
        /// InstallFirmwareToGc reports just before and just after SendFirmwareUpdateCommand.
        /// </summary>
        protected int fromProgress = 45;
        protected int toProgress = 90;
        #region Properties
        public string HostIp { get; set; }
        public int Port { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        /// <summary>
        /// Every SSH and SCP connection in this class is built from HostIp, Port, UserName and this
        /// key file array.
        /// </summary>
        public PrivateKeyFile[] PrivateKeyFileArray { get; set; }
        public string FirmwareFileSourcePath { get; set; }
        public string FirmwareFileTargetPath { get; set; }
        public bool Verbose { get; set; }
        public bool Reboot { get; set; }
        public string FirmwareType { get; set; }
        /// <summary>
        /// Set only by the protected SendCheckRevoceryModeCommand(SshClient) overload.
        /// InstallFirmwareToGc reads it afterwards to decide whether to reboot into recovery and
        /// wait for the instrument to return.
        /// </summary>
        protected bool IsInRecoveryMode { get; set; }
        public object Data { get; set; }
        public Dictionary<string, string> SendCommandList { get; set; }
        #endregion Properties

        #region Events
        public event LogDelegate LogEntry;
        public event ProgressDelegate ProgressUpdate;
        public event StatusDelegate StatusUpdate;
        #endregion Events

        #region Events处理程序
        /// <summary>
        /// Raises ProgressUpdate with the current fromProgress value, so a derived class can change
        /// that field and then call this to report an intermediate percentage.
        /// </summary>
        public void UpdateProgress()
        {
            if (ProgressUpdate != null)
            {
                ProgressUpdate(this, fromProgress);
            }
        }

        /// <summary>
        /// Null, empty or whitespace-only messages are dropped entirely. Console output happens
        /// only when SystemConstants.ConsoleModel is set, but LogEntry subscribers receive the
        /// message in either case.
        /// </summary>
        public void PrintAndLog(string message, bool lineBreak = true)
        {
            if (!string.IsNullOrWhiteSpace(message))
            {
                if (Models.SystemConstants.ConsoleModel)
                {
                    if (lineBreak)
                    {
                        Console.WriteLine(message);
                    }
                    else
                    {
                        Console.Write(message);
                    }
                }

                if (LogEntry != null)
                {
                    LogEntry(this, message);
                }
            }
        }
        #endregion Events处理程序

        #region Ssh helper functions
        /// <summary>
        /// Polls the command's stderr stream until the command completes, stderr text appears, the
        /// callback asks to stop, or the retry budget runs out. The callback receives the chunk as
        /// its second argument with an empty first argument. A retryTimes of 0 means the loop runs
        /// until one of the break conditions is met.
        /// </summary>
        protected string ReadErrorResponse(IAsyncResult result, SshClient client, SshCommand cmd, int firstWaitMs, int intervalBetweenInMs,
        int retryTimes, bool sendTerminalCmdWhenStop, ref bool forceClose, CommandResponseDelegate stopWhenMeet = null, bool ignoreError = false)
        {
            // With retryTimes 0, flag turns false on the first pass but the loop still continues,
            // so only a break can end it.
            bool indefiniteLoop = (retryTimes == 0);
            StringBuilder totalResponse = new StringBuilder();
            char[] buff = new char[1024];
            System.Threading.Tasks.Task<int> readTask = null;
            using (var sr = new System.IO.StreamReader(cmd.ExtendedOutputStream, Encoding.UTF8, true, 1024))
            {
                bool flag = true;
                // Runs once before polling starts. The total minimum wait is firstWaitMs plus one
                // interval per pass, and a budget of N gives N + 1 passes.
                System.Threading.Thread.Sleep(firstWaitMs);
                while (flag || indefiniteLoop)
                {
                    if (retryTimes <= 0)
                    {
                        flag = false;
                    }
                    else
                    {
                        retryTimes--;
                    }

                    Thread.Sleep(intervalBetweenInMs);
                    string respone = "";
                    readTask = sr.ReadAsync(buff, 0, buff.Length);
                    // Taking Result blocks this reader task until the read finishes. A zero count
                    // leaves the chunk empty.
                    if (readTask.Result > 0)
                    {
                        respone = new string(buff, 0, readTask.Result);
                    }

                    totalResponse.Append(respone);

                    if (stopWhenMeet != null)
                    {
                        // The callback returns true to keep reading. A false result sets the flag
                        // that is shared through ReadResponse, which also ends the polling loop
                        // there.
                        forceClose = !stopWhenMeet("", respone);
                        if (forceClose)
                        {
                            break;
                        }
                    }

                    // Once the command has finished, one more read picks up stderr that arrived
                    // after the last poll. The loop then ends.
                    if (result.IsCompleted)
                    {
                        readTask = sr.ReadAsync(buff, 0, buff.Length);
                        if (readTask.Result > 0)
                        {
                            respone = new string(buff, 0, readTask.Result);
                        }

                        totalResponse.Append(respone);
                        break;
                    }
                    else if (!string.IsNullOrWhiteSpace(cmd.Error) && !ignoreError)
                    {
                        break;
                    }

                    // On the final pass of a bounded loop, the caller can have the control
                    // character \x3 sent as a separate command on the same client. Its result is
                    // appended to the collected output.
                    if (!indefiniteLoop && !flag && sendTerminalCmdWhenStop)
                    {
                        SshCommand terminalCmd = client.RunCommand("\x3");
                        Thread.Sleep(firstWaitMs);
                        totalResponse.Append(terminalCmd.Result);
                    }
                }
            }

            return totalResponse.ToString();
        }

        /// <summary>
        /// Works like ReadErrorResponse but on stdout. It hands each chunk to the callback as the
        /// first argument with an empty error argument, and does not stop early on cmd.Error.
        /// </summary>
        protected string ReadStandardResponse(IAsyncResult result, SshClient client, SshCommand cmd,
            int firstWaitMs, int intervalBetweenInMs, int retryTimes, bool sendTerminalCmdWhenStop, ref bool forcrClose, CommandResponseDelegate stopWhenMeet = null, bool ignoreError = false)
        {
            // Example with retryTimes 5, firstWaitMs 1000 and intervalBetweenInMs 500: the counter
            // runs 5 down to 0 over five passes, and the sixth pass clears flag and is the last.
            // That gives at least 1000 + 6 × 500 = 4000 ms before the loop ends without a break.
            bool indefiniteLoop = (retryTimes == 0);
            StringBuilder totalResponse = new StringBuilder();
            char[] buff = new char[1024];
            System.Threading.Tasks.Task<int> readTask = null;
            using (var sr = new System.IO.StreamReader(cmd.OutputStream, Encoding.UTF8, true, 1024))
            {
                bool flag = true;
                System.Threading.Thread.Sleep(firstWaitMs);
                while (flag || indefiniteLoop)
                {
                    if (retryTimes <= 0)
                    {
                        flag = false;
                    }
                    else
                    {
                        retryTimes--;
                    }

                    System.Threading.Thread.Sleep(intervalBetweenInMs);
                    string respone = "";
                    string errorResponse = "";
                    readTask = sr.ReadAsync(buff, 0, buff.Length);
                    // Wait(100) waits at most 100 ms, but the following Result waits for the read
                    // to finish regardless.
                    readTask.Wait(100);
                    if (readTask.Result > 0)
                    {
                        respone = new string(buff, 0, readTask.Result);
                    }

                    totalResponse.Append(respone);

                    if (stopWhenMeet != null)
                    {
                        forcrClose = !stopWhenMeet(respone, errorResponse);
                        if (forcrClose)
                        {
                            break;
                        }
                    }

                    if (result.IsCompleted)
                    {
                        readTask = sr.ReadAsync(buff, 0, buff.Length);
                        readTask.Wait(100);
                        if (readTask.Result > 0)
                        {
                            respone = new string(buff, 0, readTask.Result);
                        }

                        totalResponse.Append(respone);
                        // errorResponse is always empty here, so only stdout text is collected by
                        // this method.
                        totalResponse.Append(errorResponse);
                        break;
                    }

                    if (!indefiniteLoop && !flag && sendTerminalCmdWhenStop)
                    {
                        SshCommand terminalCmd = client.RunCommand("\x3");
                        System.Threading.Thread.Sleep(firstWaitMs);
                        totalResponse.Append(terminalCmd.Result);
                    }
                }
            }

            return totalResponse.ToString();
        }

        /// <summary>
        /// Starts the command asynchronously and runs the stdout and stderr readers on two tasks
        /// that share forceClose. The calling thread wakes every second to call tickCallback and
        /// count down timeOutInSeconds. The loop stops when the command completes, when either
        /// reader's callback returns false, or when the timeout reaches zero.
        /// </summary>
        protected void ReadResponse(SshClient client, SshCommand cmd, int firstWaitMs, int intervalBetweenInMs,
            int retryTimes, bool sendTerminalCmdWhenStop, ref int timeOutInSeconds, CommandResponseDelegate stopWhenMeet = null, bool ignoreError = false, bool closeSSH = false, Tick tickCallback
            = null)
        {
            // Captured by both reader lambdas and passed on by ref, so either reader or the
            // timeout below can end the wait loop.
            bool forceClose = false;
            IAsyncResult result = cmd.BeginExecute();
            Task standardTask = Task.Factory.StartNew(() =>
            {
                try
                {
                    ReadStandardResponse(result, client, cmd, firstWaitMs, intervalBetweenInMs, retryTimes, sendTerminalCmdWhenStop, ref forceClose, stopWhenMeet, ignoreError);
                }
                catch (Exception ex)
                {
                    PrintAndLog("Exception:" + ex.Message);
                }
                finally
                {
                    // If a reader stops while the command is still running, it either drops the
                    // whole SSH connection when closeSSH is set, or waits for the command to end
                    // via EndExecute. Exceptions from either path are only logged.
                    if (!result.IsCompleted)
                    {
                        try
                        {
                            if (closeSSH)
                            {
                                client.Disconnect();
                            }
                            else
                            {
                                cmd.EndExecute(result);
                            }
                        }
                        catch (Exception e)
                        {
                            PrintAndLog("Exception:" + e.Message);
                        }
                    }
                }
            });

            Task errorTask = Task.Factory.StartNew(() =>
            {
                try
                {
                    ReadErrorResponse(result, client, cmd, firstWaitMs, intervalBetweenInMs, retryTimes, sendTerminalCmdWhenStop, ref forceClose, stopWhenMeet, ignoreError);
                }
                catch (Exception ex)
                {
                    PrintAndLog("Exception:" + ex.Message);
                }
                finally
                {
                    try
                    {
                        // Same shutdown rule as the stdout reader. Both readers may run it, so
                        // either may be the one to disconnect or end the command.
                        if (!result.IsCompleted)
                        {
                            if (closeSSH)
                            {
                                client.Disconnect();
                            }
                            else
                            {
                                cmd.EndExecute(result);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        PrintAndLog("Exception:" + e.Message);
                    }
                }
            });
            standardTask.ConfigureAwait(false);
            errorTask.ConfigureAwait(false);
            List<Task> taskList = new List<Task>();
            taskList.Add(standardTask);
            taskList.Add(errorTask);
            do
            {
                Thread.Sleep(1000);//默认1秒检查一次
                if (tickCallback != null)
                {
                    tickCallback(1);//每秒回调外部1次
                }

                if (timeOutInSeconds != 0)//0表示不启动超时检测
                {
                    timeOutInSeconds--;//每秒-1
                    if (timeOutInSeconds <= 0)
                    {
                        // A timeout is treated like a stop request from the callback. The cleanup
                        // below then picks disconnect or EndExecute from the same flag.
                        forceClose = true;
                    }
                }
            }
            while (!result.IsCompleted && !forceClose);
            // Both output streams are closed first. The client is disconnected only when the run
            // was force-closed and closeSSH is set, otherwise EndExecute is called. Any exception
            // here is swallowed.
            try
            {
                cmd.ExtendedOutputStream.Close();
                cmd.OutputStream.Close();
                if (!forceClose || !closeSSH)
                {
                    cmd.EndExecute(result);
                }
                else
                {
                    client.Disconnect();
                }
            }
            catch (Exception)
            {
            }

            // Returns only after both reader tasks have finished, so the callback is no longer
            // being called when the caller continues.
            Task.WaitAll(taskList.ToArray());
        }
        #endregion Ssh helper functions

        #region Firmware update functions
        /// <summary>
        /// Detects recovery mode by listing one script path on the instrument: exit status 0 means
        /// the path exists. Uses the caller's open connection, no timeout, and five retries of 500
        /// ms after a 1 s first wait. The result is stored in IsInRecoveryMode.
        /// </summary>
        protected bool SendCheckRevoceryModeCommand(SshClient client)
        {
            PrintAndLog("Start to check recovery mode");
            IsInRecoveryMode = false;
            SshCommand cmd = client.CreateCommand("ls /home/agilent/webupdate/webupdate_main.sh");
            int timeOutInSeconds = 0;
            // The callback always returns true, so it never stops the read early. With Verbose set
            // it echoes output without line breaks.
            ReadResponse(client, cmd, 1000, 500, 5, false, ref timeOutInSeconds, (normalRespone, errorResponse) =>
            {
                if (Verbose)
                {
                    PrintAndLog(errorResponse + normalRespone, false);
                }

                return true;
            });
            if (cmd.ExitStatus == 0)
            {
                IsInRecoveryMode = true;
            }
            else
            {
                IsInRecoveryMode = false;
            }

            PrintAndLog("End to check recovery mode：" + IsInRecoveryMode);
            return IsInRecoveryMode;
        }

        /// <summary>
        /// Opens and immediately closes one SSH connection. The host key is accepted only when
        /// KnownHosts.Check approves it, and any exception, including a rejected key, yields false.
        /// </summary>
        public bool TryConnect()
        {
            using (var client = new SshClient(HostIp, Port, UserName, PrivateKeyFileArray))
            {
                try
                {
                    client.HostKeyReceived += (sender, e) => { e.CanTrust = KnownHosts.Check(HostIp, Port, e, message => PrintAndLog(message)); };
                    client.Connect();
                    bool isConnected = client.IsConnected;
                    client.Disconnect();
                    return isConnected;
                }
                catch (Exception)
                {
                    client.Disconnect();
                    return false;
                }
            }
        }

        /// <summary>
        /// Returns OK with a null ExtraData when /mnt/store lacks a "log" entry or the gc.version
        /// value is empty. Any connection, command or JSON error turns the result into ERROR
        /// carrying the exception message.
        /// </summary>
        public CommandResult GetVersionInfo()
        {
            CommandResult commandResult = new CommandResult();
            commandResult.ResultCode = ResultCode.OK;
            MicroGC990VersionInfo gCVersionInfo = null;
            using (var client = new SshClient(HostIp, Port, UserName, PrivateKeyFileArray))
            {
                try
                {
                    client.HostKeyReceived += (sender, e) => { e.CanTrust = KnownHosts.Check(HostIp, Port, e, message => PrintAndLog(message)); };

                    client.Connect();
                    string lsStore = client.RunCommand("ls /mnt/store").Result;
                    // The ls output is split on newlines only, and an entry must equal "log"
                    // exactly to match.
                    string[] lines = lsStore.Split('\n');
                    if (!string.IsNullOrEmpty(lsStore) && lines != null && lines.Length > 0)
                    {
                        if (Array.Exists(lines, item => item == "log"))
                        {
                            client.RunCommand("/usr/local/bin/redis-cli --raw get gc.config");
                            string version = client.RunCommand("/usr/local/bin/redis-cli --raw get gc.version").Result;
                            if (!string.IsNullOrEmpty(version))
                            {
                                // The gc.version value returned by redis-cli is parsed as JSON
                                // into the version model.
                                gCVersionInfo = Newtonsoft.Json.JsonConvert.DeserializeObject<ugc_fwupdate_cli.Models.MicroGC990VersionInfo>(version);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    commandResult.ResultCode = ResultCode.ERROR;
                    commandResult.Message = ex.Message;
                }
                finally
                {
                    client.Disconnect();
                }
                commandResult.ExtraData = gCVersionInfo;
            }
            return commandResult;
        }

        /// <summary>
        /// Standalone variant that opens its own connection and does not touch IsInRecoveryMode. It
        /// returns true or false from the exit status, or null when the check itself throws.
        /// Exceptions from creating or connecting the client propagate to the caller.
        /// </summary>
        public bool? SendCheckRevoceryModeCommand()
        {
            using (var client = new SshClient(HostIp, Port, UserName, PrivateKeyFileArray))
            {
                try
                {
                    bool? returnValue = null;
                    client.HostKeyReceived += (sender, e) => { e.CanTrust = KnownHosts.Check(HostIp, Port, e, message => PrintAndLog(message)); };
                    client.Connect();

                    try
                    {
                        PrintAndLog("Start to check recovery mode");
                        SshCommand cmd = client.CreateCommand("ls /home/agilent/webupdate/webupdate_main.sh");
                        int timeOutInSeconds = 0;
                        ReadResponse(client, cmd, 1000, 500, 5, false, ref timeOutInSeconds, (normalRespone, errorResponse) =>
                        {
                            if (Verbose)
                            {
                                PrintAndLog(errorResponse + normalRespone, false);
                            }

                            return true;
                        });
                        if (cmd.ExitStatus == 0)
                        {
                            returnValue = true;
                        }
                        else
                        {
                            returnValue = false;
                        }

                        PrintAndLog("End to check recovery mode：" + returnValue);
                        return returnValue;
                    }
                    catch (Exception ex)
                    {
                        PrintAndLog(ex.Message);
                        return null;
                    }
                    finally
                    {
                        client.Disconnect();
                    }
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// The mode argument is passed straight to the reboot script. InstallFirmwareToGc uses 1
        /// with its recovery-mode status text and 0 with its normal-mode status text. Waits a fixed
        /// 5 s afterwards and always returns true.
        /// </summary>
        protected bool SendRebootForRecoveryModeCommand(SshClient client, int mode)
        {
            PrintAndLog("Reboot instrument：" + mode);
            var normalCmdStr = client.CreateCommand("/sbin/reboot2golden " + mode).Execute();
            if (Verbose)
            {
                PrintAndLog(normalCmdStr);
            }

            Thread.Sleep(5000);
            return true;
        }

        /// <summary>
        /// Polls by ping up to 30 times with a 2 s sleep before each ping, roughly a minute plus
        /// ping time. It returns OK on the first reply and ERROR if none of the 30 pings is
        /// answered. A dot is logged on each attempt.
        /// </summary>
        public CommandResult WaitGCReboot()
        {
            PrintAndLog("Wait for instrument reboot");
            CommandResult commandResult = new CommandResult() { ResultCode = ResultCode.OK, Message = "" };
            int count = 30;
            bool reply = false;
            while (count > 0)
            {
                PrintAndLog(".");
                count--;
                Thread.Sleep(2000);
                reply = NetworkUtil.PingHost(HostIp);
                if (reply)
                {
                    break;
                }
            }

            if (!reply)
            {
                commandResult.ResultCode = ResultCode.ERROR;
                commandResult.Message = "Error occures. Gc does not reboot successfully.";
                PrintAndLog("Instrument reboot timeout....");
            }
            else
            {
                PrintAndLog("Instrument reboot complete");
            }

            return commandResult;
        }

        /// <summary>
        /// Opens a separate SCP connection with the same credentials and host-key check. Upload or
        /// connect errors are not caught here and reach InstallFirmwareToGc's handler as an ERROR
        /// result.
        /// </summary>
        protected void UploadFileToInstrument()
        {
            PrintAndLog("Start to upload firmware");
            using (ScpClient client = new ScpClient(HostIp, Port, UserName, PrivateKeyFileArray))
            {
                client.HostKeyReceived += (sender, e) => { e.CanTrust = KnownHosts.Check(HostIp, Port, e, message => PrintAndLog(message)); };
                client.Connect();
                client.Upload(new System.IO.FileInfo(FirmwareFileSourcePath), FirmwareFileTargetPath);
                client.Disconnect();
            }

            PrintAndLog("Upload firmware successfully");
        }

        /// <summary>
        /// Hook for derived classes. Returning true makes InstallFirmwareToGc stop with
        /// DUPLICATE_PROCESS before uploading, and the base version never blocks.
        /// </summary>
        protected virtual bool CheckFimewareInProgress(SshClient client)
        {
            return false;
        }

        /// <summary>
        /// Install hook run on its own connection between the 45 and 90 progress reports. Its
        /// return value alone decides whether the update is reported as successful, and the base
        /// version reports success.
        /// </summary>
        protected virtual bool SendFirmwareUpdateCommand(SshClient client)
        {
            return true;
        }

        /// <summary>
        /// Hook run right after the 30 progress report and before the SCP upload. The base version
        /// does nothing.
        /// </summary>
        protected virtual void BeforeUploadFirmwareFile()
        {
        }

        /// <summary>
        /// Runs the whole update on a series of separate connections: check and reboot, duplicate
        /// check, upload, install, and the optional reboot to normal mode. Progress goes 5, 10, 15,
        /// 20, 25, 26 to 28, 30, 40, 45, 90. Early returns carry ERROR or DUPLICATE_PROCESS, and
        /// the final status depends only on the install hook's result.
        /// </summary>
        public CommandResult InstallFirmwareToGc()
        {
            CommandResult commandResult = new CommandResult() { ResultCode = ResultCode.OK, Message = "" };

            bool reply = false;
            int pingTime = 3;
            ProgressUpdate?.Invoke(this, 5);
            // pingTime counts 3, 2, 1, 0 before the check, so the host gets up to four pings with
            // no delay between them.
            while (pingTime >= 0)
            {
                pingTime--;
                reply = NetworkUtil.PingHost(HostIp);
                if (reply)
                {
                    StatusUpdate?.Invoke(this, "Start to update firmware");
                    PrintAndLog("Start to update firmware");
                    PrintAndLog(string.Format("Ip:{0},Port:{1}", HostIp, Port));
                    break;
                }
            }

            ProgressUpdate?.Invoke(this, 10);
            if (!reply)
            {
                StatusUpdate?.Invoke(this, "Cann't ping to " + HostIp);
                PrintAndLog("Cann't ping to " + HostIp);
                commandResult.ResultCode = ResultCode.ERROR;
                commandResult.Message = "Get reply from " + HostIp + " failed";
                return commandResult;
            }

            ProgressUpdate?.Invoke(this, 15);
            try
            {
                using (var client = new SshClient(HostIp, Port, UserName, PrivateKeyFileArray))
                {
                    client.HostKeyReceived += (sender, e) => { e.CanTrust = KnownHosts.Check(HostIp, Port, e, message => PrintAndLog(message)); };
                    client.Connect();

                    /*检查是否处于恢复模式*/
                    StatusUpdate?.Invoke(this, "Check if GC is already in Recovery mode");
                    // Sets IsInRecoveryMode, which decides both the reboot below and the wait for
                    // the reboot after this connection closes.
                    SendCheckRevoceryModeCommand(client);
                    ProgressUpdate?.Invoke(this, 20);
                    try
                    {
                        if (!IsInRecoveryMode)
                        {
                            StatusUpdate?.Invoke(this, "Reboot to recovery model");
                            SendRebootForRecoveryModeCommand(client, 1);
                        }

                        ProgressUpdate?.Invoke(this, 25);
                    }
                    catch (Exception ex)
                    {
                        PrintAndLog(ex.Message);
                    }
                    finally
                    {
                        client.Disconnect();
                    }
                }

                ProgressUpdate?.Invoke(this, 26);
                if (!IsInRecoveryMode)
                {
                    StatusUpdate?.Invoke(this, "Check reboot status...");
                    PrintAndLog("Check reboot status after 15 seconds");
                    PrintAndLog("........");
                    // Gives the instrument time to go down after the reboot command, so the ping
                    // loop does not succeed on the still-running system. The result is only
                    // checked for OK.
                    Thread.Sleep(15 * 1000);//启动过程很慢，先sleep 15s
                    ProgressUpdate?.Invoke(this, 27);
                    var result = WaitGCReboot();
                    ProgressUpdate?.Invoke(this, 28);
                    if (result.ResultCode != ResultCode.OK)
                    {
                        commandResult = result;
                        return commandResult;
                    }
                }

                using (var client = new SshClient(HostIp, Port, UserName, PrivateKeyFileArray))
                {
                    client.HostKeyReceived += (sender, e) => { e.CanTrust = KnownHosts.Check(HostIp, Port, e, message => PrintAndLog(message)); };
                    client.Connect();
                    // Exceptions from the duplicate check are logged and ignored, so the update
                    // goes ahead as if no other update process existed.
                    try
                    {
                        /*检测升级进程是否已经存在*/
                        if (CheckFimewareInProgress(client))
                        {
                            commandResult.ResultCode = ResultCode.DUPLICATE_PROCESS;
                            StatusUpdate?.Invoke(this, "Firmware update process already exists");
                            commandResult.Message = "Firmware update process already exists";
                            PrintAndLog("Firmware update process already exists");
                            // The using block disposes the client even though Disconnect below is
                            // skipped on this return.
                            return commandResult;
                        }
                    }
                    catch (Exception ex)
                    {
                        PrintAndLog(ex.Message);
                    }

                    client.Disconnect();
                }

                //reboot success
                StatusUpdate?.Invoke(this, "Upload firmware file...");
                PrintAndLog("Upload firmware file...");
                ProgressUpdate?.Invoke(this, 30);
                BeforeUploadFirmwareFile();

                /*上传文件到目标服务器*/
                UploadFileToInstrument();
                StatusUpdate?.Invoke(this, "Upload firmware file complete");
                PrintAndLog("Upload firmware file complete");
                ProgressUpdate?.Invoke(this, 40);
            }
            catch (Exception ex)
            {
                commandResult.ResultCode = ResultCode.ERROR;
                commandResult.Message = ex.Message;
                return commandResult;
            }

            // Stays false if anything throws before the install hook returns, so such failures are
            // reported as "Update Firmware failed".
            bool updateSucceeded = false;
            try
            {
                using (var client = new SshClient(HostIp, Port, UserName, PrivateKeyFileArray))
                {
                    client.HostKeyReceived += (sender, e) => { e.CanTrust = KnownHosts.Check(HostIp, Port, e, message => PrintAndLog(message)); };
                    client.Connect();
                    StatusUpdate?.Invoke(this, "Start to install firmware...This will take a few minutes.");
                    ProgressUpdate?.Invoke(this, 45);
                    updateSucceeded = SendFirmwareUpdateCommand(client);
                    ProgressUpdate?.Invoke(this, 90);

                    //重启安装会可能会关闭ssh，所以update firmware命令在外面执行
                    client.Disconnect();
                }

                // The optional reboot to normal mode uses a fresh connection. An error here, or in
                // the install connection, is only written to the console, not through PrintAndLog.
                // A successful install result therefore remains successful even if this reboot
                // step fails.
                using (var client = new SshClient(HostIp, Port, UserName, PrivateKeyFileArray))
                {
                    client.HostKeyReceived += (sender, e) => { e.CanTrust = KnownHosts.Check(HostIp, Port, e, message => PrintAndLog(message)); };
                    client.Connect();
                    if (Reboot)
                    {
                        StatusUpdate?.Invoke(this, "Send reboot to normal model");
                        SendRebootForRecoveryModeCommand(client, 0);
                    }

                    client.Disconnect();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

            // The result still says OK at this point unless the install hook returned false or
            // threw, because the earlier failure paths have already returned.
            if (updateSucceeded == false)
            {
                commandResult.ResultCode = ResultCode.ERROR;
                StatusUpdate?.Invoke(this, "Update Firmware failed");
                commandResult.Message = "Update Firmware failed";
                PrintAndLog("Update Firmware failed");
            }
            else
            {
                StatusUpdate?.Invoke(this, "Update Firmware successfully");
                PrintAndLog("Update Firmware successfully");
            }

            return commandResult;
        }

        #endregion Firmware update functions
    }
}
