/*
 * Drives firmware updates of a 990 micro GC over SSH. Connect opens an SSH session with the
 * configured private key, checks that the instrument looks like a 990, and reads its component
 * versions from a redis key into m_device. BeginUpdate picks an update service for the requested
 * component type and runs the install on a background task. It then waits for the instrument to
 * come back, either by polling after a manual reboot for channel boards or through the service's
 * reboot wait, and reconnects to refresh the versions. Results are reported through progress,
 * status, error and completion events, and m_connection and m_device are shared by all of these
 * paths.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Agilent.Analytical.FirmwareUpdate
{
    public class FirmwareRelease990 : FirmwareRelease
    {
        #region Public Properties
        /// <summary>
        /// Always false; the manual reboot for channel boards is handled inside BeginUpdate
        /// instead.
        /// </summary>
        public bool ManualRebootRequired
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Always false; whether the instrument reboots is set per update from
        /// FirmwareUpdateComponent990.RebootRequired, which BeginUpdate hands to the service.
        /// </summary>
        public override bool RebootAfterUpdate
        {
            get { return false; }
        }
        #endregion

        #region Public Methods

        public override bool Connect()
        {
            bool success = false;

            // Disconnect(false) sets m_connection to null, so a reconnect after an update builds a
            // fresh connector here and subscribes its log event again.
            if (m_connection == null)
            {
                m_connection = new FirmwareConnectorSshNet(m_address);
                m_connection.LogEntry += M_connection_LogEntry;
            }

            // Once Reboot has set m_rebooting, later connects skip the tool version line.
            if (m_rebooting == false)
            {
                Log.NewEntry("Using Firmware Update Tool v." + FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location).FileVersion);
            }

            try
            {
                // Logs in as root with the private key from app config; true here only means the
                // SSH session opened, and the device check happens in RetrieveVersionInfo.
                success = m_connection.Connect(SshUserName.Root, ugc_fwupdate_cli.Utility.AppConfigHelper.GetPrivateKey());

                if (success == true)
                {
                    // Success now also requires the 990 check to pass; on failure
                    // RetrieveVersionInfo has already disconnected.
                    success = RetrieveVersionInfo();
                }
                else
                {
                    Log.NewEntry("Unable to connect to device!");
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and become a false result, which the reconnect loop in
                // BeginUpdate treats as a failed try.
                Log.NewEntry(ex);
            }

            return success;
        }

        public override void Disconnect()
        {
            Disconnect(false);
        }

        /// <summary>
        /// Always the same Updateable990Device object; RetrieveVersionInfo replaces its components
        /// in place.
        /// </summary>
        public override UpdateableDevice ConnectedDevice
        {
            get
            {
                return m_device;
            }
        }

        public override void BeginUpdate(string fwUpdateFile)
        {
            MessageBox.Show("Implement 'Update' code!", "Agilent Technologies, Inc.", MessageBoxButtons.OK);
        }

        /// <summary>
        /// Returns at once. The install, the reboot wait and the reconnect all run on a thread-pool
        /// task, and their outcome reaches callers only through the progress, status, error and
        /// completion events.
        /// </summary>
        public void BeginUpdate(string fwUpdateFile, FirmwareUpdateComponent990 component)
        {
            Log.NewEntry("FW File: " + fwUpdateFile);
            Log.NewEntry("Selected option: " + component.Name);

            // Set only when the install returns a code other than OK or DUPLICATE_PROCESS, then
            // passed to CancelUpdate as the status text; for DUPLICATE_PROCESS it stays empty, so
            // that cancel posts no status.
            string moreDetail = "";
            Task.Factory.StartNew(delegate
            {
                try
                {
                    ugc_fwupdate_cli.Services.ugc_fwupdate_cliService service = null;

                    switch (component.Type)
                    {
                        case "mainboard":
                            service = new ugc_fwupdate_cli.Services.ugc_mainboard_fwupdate_cliService(m_address, m_portNum, m_user.ToString(),"", "-b");
            
                            // For a local file named firmware.7z, ".7z" is appended to whatever
                            // target path the mainboard service starts with.
                            string ext = Path.GetExtension(fwUpdateFile);
                            service.FirmwareFileTargetPath += ext;
                            // Copied back into the component because the service target path is
                            // set from the component again after the switch.
                            component.FirmwareFileTargetPath = service.FirmwareFileTargetPath;
                            break;
                        case "chan1":
                        case "chan2":
                        case "chan3":
                        case "chan4":
                            service = new ugc_fwupdate_cli.Services.ugc_channel_fwupdate_service(m_address, m_portNum, m_user.ToString(), "");
                            // Compares the mainboard version field by field against 2.2.182. 2.3.0
                            // and 3.0.0 pass on Major or Minor, 2.2.182 passes on Build, and
                            // 2.2.181 fails and keeps the component's .mcs target.
                            // FirmwareUpdateControl990.CreateSubComponentList uses the same
                            // threshold to offer *.tgz or *.mcs, so both must change together.
                            int[] fw1760 = { 2, 2, 182 };
                            if ((m_device.MainBoard.Version.Major > fw1760[0])
                            || (m_device.MainBoard.Version.Major == fw1760[0] && m_device.MainBoard.Version.Minor > fw1760[1])
                            || ((m_device.MainBoard.Version.Major == fw1760[0] && m_device.MainBoard.Version.Minor == fw1760[1]) && m_device.MainBoard.Version.Build >= fw1760[2]))
                            {
                                // After the switch the source path is replaced with the chosen file,
                                // so only the target path and the command added here take effect.
                                service.FirmwareFileSourcePath = @"./990ChanBoard_update.tgz";
                                service.FirmwareFileTargetPath = @"/home/agilent/webupdate/990ChanBoard_update.tgz";
                                component.FirmwareFileTargetPath = service.FirmwareFileTargetPath;
                                string cmdChannelUpdate = string.Format("/home/agilent/webupdate/fwUpdate.sh {0}", component.Type);
                                // Adds a remote command keyed "fwupdate" that runs the script with
                                // the channel type, for example "fwUpdate.sh chan2".
                                service.SendCommandList.Add("fwupdate", cmdChannelUpdate);
                            }
                            break;
                        case "pump1":
                        case "pump2":
                            service = new ugc_fwupdate_cli.Services.ugc_pumpboard_fwupdate_cliService(m_address, m_portNum, m_user.ToString(), "");
                            break;
                        case "cb":
                            service = new ugc_fwupdate_cli.Services.ugc_fieldcase_fwupdate_service(m_address, m_portNum, m_user.ToString(), "");
                            break;
                        case "gasifier":
                            service = new ugc_fwupdate_cli.Services.ugc_gasifier_fwupdate_service(m_address, m_portNum, m_user.ToString(), "");
                            break;
                        // An unknown type raises a fatal error and leaves the task without calling
                        // CancelUpdate or raising completion.
                        default:
                            OnErrorOccurred(new ErrorOccurredEventArgs("Invalid paramerter type: " + component.ToString(), true));
                            return;
                    }
                    // The handlers are attached before InstallFirmwareToGc, so progress, status
                    // and log lines from the install surface as this class's events.
                    service.ProgressUpdate += ugc_fwupdate_cliService_Progress;
                    service.StatusUpdate += ugc_fwupdate_cliService_Status;
                    service.LogEntry += ugc_fwupdate_cliService_Log;
                    service.PrivateKeyFileArray = ugc_fwupdate_cli.Utility.AppConfigHelper.GetPrivateKey();
                    // Always the file the user picked, replacing any source path set in the
                    // switch.
                    service.FirmwareFileSourcePath = fwUpdateFile;
                    service.FirmwareFileTargetPath = component.FirmwareFileTargetPath;
                    service.Verbose = true;
                    // True for mainboard, pumps and gasifier, and false for channels and charge
                    // board, as set in FirmwareUpdateComponent990.
                    service.Reboot = component.RebootRequired;
                    service.FirmwareType = component.Type;

                    // A blocking call on the background task; its ResultCode selects the path
                    // below.
                    var res = service.InstallFirmwareToGc();

                    // Another update process is already running, so this path skips both the
                    // reboot wait and the reconnect. Because the code is not OK, the block at the
                    // end still cancels the update.
                    if (res.ResultCode == ugc_fwupdate_cli.Models.ResultCode.DUPLICATE_PROCESS)
                    {
                        OnProgressChanged(new ProgressEventArgs(95));
                        Log.NewEntry("Result: " + res.Message);
                    }
                    else
                    {
                        if (res.ResultCode != ugc_fwupdate_cli.Models.ResultCode.OK)
                        {
                            ugc_fwupdate_cliService_Status(service, "Update firmware failed, please see log for details.");
                            moreDetail = "An error occures. Detail: " + res.Message + ". Click OK to reboot instrument.";
                            // Blocks the background task until the user clicks OK, and only then
                            // does the reboot wait begin.
                            MessageBox.Show(moreDetail, "Firmware update error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        }

                        // After channel update need manually reboot
                        if (component.Type == "chan1" ||
                            component.Type == "chan2" ||
                            component.Type == "chan3" ||
                            component.Type == "chan4")
                        {
                            Log.NewEntry("GC need reboot manually");
                            MessageBox.Show("Please reboot instrument manually in 5 minutes to complete firmware update and tool will get instrument version auto./r/n Otherwise you may reconnect to instrument to get instrument version after a timeout reboot.");
                            OnProgressChanged(new ProgressEventArgs(96));
                            // Starts as true so the loop runs at least once; a null result also
                            // keeps polling, because only an explicit false ends the wait.
                            bool? recoveryMode = true;
                            // Each poll sleeps one second before its check, so giving up takes at
                            // least 300 seconds.
                            int timeout = 300;

                            while (recoveryMode != false && timeout > 0)
                            {
                                Log.NewEntry("Checking manually reboot status");
                                Thread.Sleep(1000);
                                recoveryMode = service.SendCheckRevoceryModeCommand();
                                timeout--;
                            }
                            // Reached only when all 300 polls pass without a false; the reconnect
                            // below still runs.
                            if (timeout <= 0)
                                MessageBox.Show("Wait manually reboot timeout, please reboot instrument to normal model and then reconnect to get instrument version.");
                        }
                        else
                        {
                            //Wait for reboot before check version info
                            Log.NewEntry("Wait GC reboot...");
                            ugc_fwupdate_cliService_Status(service, "Wait GC reboot...");
                            OnProgressChanged(new ProgressEventArgs(91));
                            // A fixed 10-second pause before WaitGCReboot starts its own wait.
                            Thread.Sleep(10000);
                            service.WaitGCReboot();
                            OnProgressChanged(new ProgressEventArgs(95));
                            ugc_fwupdate_cliService_Status(service, "Retrieve firmware information!");
                        }
                        Log.NewEntry("Retrieve firmware information!");
                        OnProgressChanged(new ProgressEventArgs(96));
                        // Retry get version info after channel update or an error occur.
                        Disconnect();
                        // Connect is tried at most five times, with a 5-second pause after every
                        // failed try, including the last. An instrument that never answers
                        // therefore costs about 25 seconds plus connect time, and each successful
                        // Connect re-reads the versions into m_device.
                        for (int i = 5; i > 0 && (Connect() == false); i--)
                        {
                            OnProgressChanged(new ProgressEventArgs(98));
                            Thread.Sleep(5000);
                        }
                    }
                    // Only OK leads to a successful completion; DUPLICATE_PROCESS and every error
                    // code end in CancelUpdate.
                    if (res.ResultCode == ugc_fwupdate_cli.Models.ResultCode.OK)
                    {
                        OnProgressChanged(new ProgressEventArgs(99));
                        Log.NewEntry("Result: " + res.Message);
                        ugc_fwupdate_cliService_Status(service, "Update firmware complete");
                        Log.NewEntry("Update complete!");
                        OnProgressChanged(new ProgressEventArgs(100));
                        // Final stop
                        OnUpdateCompleted(new UpdateCompletedEventArgs(true));
                    }
                    else
                    {
                        ugc_fwupdate_cliService_Status(service, "Update firmware failed, please see log for details.");
                        CancelUpdate(true, moreDetail);
                    }
                }
                catch (Exception ex)
                {
                    // Any exception from the service, the reconnect or an event handler ends here:
                    // it is reported as fatal, and then the update is cancelled with this text as
                    // status.
                    string error = "Error occurred updating firmware!";
                    OnErrorOccurred(new ErrorOccurredEventArgs(error, ex, true));
                    CancelUpdate(true, error);
                }
            });
        }

        /// <summary>
        /// Sets m_rebooting, which Connect checks before logging the tool version; nothing in this
        /// class resets it.
        /// </summary>
        public void Reboot()
        {
            m_rebooting = true;
            MessageBox.Show("Implement 'Reboot' code!", "Agilent Technologies, Inc.", MessageBoxButtons.OK);
        }
        #endregion Public Methods

        #region Protected Methods
        protected void CancelUpdate(bool error)
        {
            CancelUpdate(error, "Update canceled!");
        }

        protected void CancelUpdate(bool error, string reason)
        {
            // The lock stops concurrent cancels from interleaving their error, status and
            // completion events.
            lock (m_cancelingUpdate)
            {
                if (error)
                {
                    OnErrorOccurred(new ErrorOccurredEventArgs("Canceling update!"));
                }
                else
                {
                    Log.NewEntry("Canceling update!");
                }

                // A null or empty reason produces no status event, only the cancel notice and the
                // completion.
                if (string.IsNullOrEmpty(reason) == false)
                {
                    OnStatusChanged(new StatusEventArgs(reason));
                }

                // Always ends with a failed completion event, whatever the reason.
                OnUpdateCompleted(new UpdateCompletedEventArgs(false, false));
            }
        }

        /// <summary>
        /// When rebooting is true the connector object is kept; when false it is dropped, and
        /// Connect creates a new one. OnDisconnected is raised in both cases, even when no
        /// connector existed.
        /// </summary>
        protected void Disconnect(bool rebooting)
        {
            if (m_connection != null)
            {
                m_connection.Disconnect();
            }

            OnDisconnected(new DisconnectedEventArgs(true));

            if (rebooting == false)
            {
                m_connection = null;
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Returns standard output, or null when there is no connector or no result. In
        /// RetrieveVersionInfo a null listing throws at Split and is handled by its catch.
        /// </summary>
        private string SendCommand(string command)
        {
            FirmwareSSHResult res = null;

            if (m_connection != null)
            {
                res = m_connection.SendCommand(command);
            }

            return (res == null ? null : res.StandardOut);
        }

        /// <summary>
        /// Sends only when the local file exists, keeping its file name under destinationPath; a
        /// missing file returns false without a log line.
        /// </summary>
        private bool SendFile(string filepath, string destinationPath)
        {
            bool res = false;
            FileInfo info = new FileInfo(filepath);


            if (info.Exists)
            {
                Log.NewEntry("Sending file '" + info.Name + "'");
                res = m_connection.SendFile(filepath, info.Name, destinationPath);
            }

            return res;
        }

        /// <summary>
        /// Two checks. The /mnt/store listing must contain a line that is exactly "log" for the
        /// instrument to count as a 990, and the redis key gc.version then supplies the component
        /// versions. Returns false only on a failed device check or an exception, and disconnects
        /// in both cases.
        /// </summary>
        private bool RetrieveVersionInfo()
        {
            try
            {
                string diskRes = SendCommand("ls /mnt/store");
                string[] diskRetArray = diskRes.Split('\n');
                if (!string.IsNullOrEmpty(diskRes) && diskRetArray != null && diskRetArray.Length > 0 &&
                    Array.Exists(diskRetArray, item => (item == "log")))
                {
                    string res = SendCommand("/usr/local/bin/redis-cli --raw get gc.config");
                    res = SendCommand("/usr/local/bin/redis-cli --raw get gc.version");

                    if (!string.IsNullOrEmpty(res))
                    {
                        // Each component is rebuilt from its type name and the matching version
                        // string in the JSON.
                        var gcInfo = Newtonsoft.Json.JsonConvert.DeserializeObject<Json990MicroGCVersionInfo>(res);
                        m_device.MainBoard = new UpdateableComponent("mainboard", gcInfo.version.MPU);
                        m_device.Channel1 = new UpdateableComponent("chan1", gcInfo.version.channel_1);
                        m_device.Channel2 = new UpdateableComponent("chan2", gcInfo.version.channel_2);
                        m_device.Channel3 = new UpdateableComponent("chan3", gcInfo.version.channel_3);
                        m_device.Channel4 = new UpdateableComponent("chan4", gcInfo.version.channel_4);
                        m_device.Pump1 = new UpdateableComponent("pump1", gcInfo.version.pump_1);
                        m_device.Pump2 = new UpdateableComponent("pump2", gcInfo.version.pump_2);
                        m_device.ChargeBoard = new UpdateableComponent("cb", gcInfo.version.field_case);
                        m_device.Gasifier = new UpdateableComponent("gasifier", gcInfo.version.gasifier);

                        OnVersionAquired();
                    }
                    else
                    {
                        // An empty gc.version still counts as success. Only the mainboard is
                        // replaced, with "No version info", and the other components keep whatever
                        // they held before.
                        Log.NewEntry("Unable to get firmware information, only allow update mainboard");
                        m_device.MainBoard = new UpdateableComponent("mainboard", "No version info");
                        OnVersionAquired();
                    }
                }
                else
                {
                    // device is not 990 Micro GC
                    string detail = "This instrumment is not a 990 micro GC.";
                    // Modal message on the calling thread, which during BeginUpdate's reconnect is
                    // the background task.
                    MessageBox.Show(detail, "Instrument verify failed");
                    Log.NewEntry(detail);
                    Disconnect();
                    return false;
                }
            }
            catch (Exception ex)
            {
                Log.NewEntry(ex);
                Disconnect();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Text and exception are logged separately, so an entry carrying both produces two log
        /// lines.
        /// </summary>
        private void M_connection_LogEntry(object sender, LogEntryEventArgs e)
        {
            if (string.IsNullOrEmpty(e.LogEntry) == false)
            {
                Log.NewEntry(e.LogEntry);
            }

            if (e.Exception != null)
            {
                Log.NewEntry(e.Exception);
            }
        }

        #endregion

        /// <summary>
        /// Placeholder model and serial; the object itself is never replaced, only its components.
        /// </summary>
        private Updateable990Device m_device = new Updateable990Device("Unknown", "Unknown");
        private FirmwareConnectorSshNet m_connection;
        private string m_address = string.Empty;
        /// <summary>
        /// SSH port handed to every update service; the connector is created from the address
        /// alone.
        /// </summary>
        private int m_portNum = 22;

        /// <summary>
        /// Its ToString() is passed to the services as the user name, while Connect passes the enum
        /// value directly.
        /// </summary>
        private SshUserName m_user = SshUserName.Root;

        private bool m_rebooting = false;

        private readonly object m_cancelingUpdate = new object();


        /// <summary>
        /// Creates and subscribes the connector up front, so the first Connect reuses it.
        /// </summary>
        public FirmwareRelease990(string address)
            : base(address)
        {
            m_address = address;
            m_connection = new FirmwareConnectorSshNet(m_address);
            m_connection.LogEntry += M_connection_LogEntry;
        }

        private void ugc_fwupdate_cliService_Log(object sender, string logEntry)
        {
            if (string.IsNullOrEmpty(logEntry) == false)
            {
                Log.NewEntry(logEntry);
            }
        }

        /// <summary>
        /// Service progress and status are re-raised unchanged as this release's own events.
        /// </summary>
        private void ugc_fwupdate_cliService_Progress(object sender, int newProgress)
        {
             OnProgressChanged(new ProgressEventArgs(newProgress));
        }

        private void ugc_fwupdate_cliService_Status(object sender, string newStatus)
        {
            OnStatusChanged(new StatusEventArgs(newStatus));
        }
    }
}
