using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Agilent.Analytical.FirmwareUpdate
{
    /// <summary>
    /// The visible firmware-update control of an instrument whose boards are updated one by one:
    /// the address the user types with Connect and Disconnect, a status line, one row per
    /// FirmwareUpdateComponents entry (in AdvancedMode with a row per sub-component, its file and
    /// its update button), then the progress bar and the log. A derived control makes the release
    /// (CreateRelease) and turns its device into rows (SetVersionInfo, CreateSubComponentList).
    /// </summary>
    public abstract class FirmwareUpdateControlReleaseStructureInstruments : FirmwareUpdateControlUI
    {
        protected FirmwareUpdateControlReleaseStructureInstruments()
        {
            m_addressBox = new TextBox();
            m_addressBox.Name = "addressBox";
            m_addressBox.Width = 180;
            m_connectButton = NewButton("connectButton", "Connect");
            m_connectButton.Click += delegate { ConnectToInstrument(); };
            m_disconnectButton = NewButton("disconnectButton", "Disconnect");
            m_disconnectButton.Click += delegate { Disconnect(); };

            FlowLayoutPanel connectionRow = NewRow(FlowDirection.LeftToRight);
            connectionRow.Dock = DockStyle.Top;
            connectionRow.Controls.Add(NewLabel("Instrument address:", 130));
            connectionRow.Controls.Add(m_addressBox);
            connectionRow.Controls.Add(m_connectButton);
            connectionRow.Controls.Add(m_disconnectButton);

            m_statusLabel = NewLabel(string.Empty, 0);
            m_statusLabel.Name = "statusLabel";
            m_statusLabel.Dock = DockStyle.Top;

            m_componentsPanel = NewRow(FlowDirection.TopDown);
            m_componentsPanel.AutoSize = false;
            m_componentsPanel.AutoScroll = true;
            m_componentsPanel.Dock = DockStyle.Fill;

            m_progressBar = new ProgressBar();
            m_progressBar.Name = "progressBar";
            m_progressBar.Dock = DockStyle.Bottom;

            m_logBox = new TextBox();
            m_logBox.Name = "logBox";
            m_logBox.Multiline = true;
            m_logBox.ReadOnly = true;
            m_logBox.ScrollBars = ScrollBars.Vertical;
            m_logBox.Height = 100;
            m_logBox.Dock = DockStyle.Bottom;

            // Docking runs from the last control added to the first: the log and the progress bar
            // take the bottom, the address row and the status line the top, the rows the rest.
            Panel body = new Panel();
            body.Dock = DockStyle.Fill;
            body.Controls.Add(m_componentsPanel);
            body.Controls.Add(m_statusLabel);
            body.Controls.Add(connectionRow);
            body.Controls.Add(m_progressBar);
            body.Controls.Add(m_logBox);
            Controls.Add(body);
            body.BringToFront();

            // Starts unconnected and unlocked: address and Connect are enabled, Disconnect is not.
            UpdateEnabledState();
        }

        #region Public Properties
        public string InstrumentAddress
        {
            // Surrounding blanks are trimmed, so " host " is read as "host".
            get { return m_addressBox.Text.Trim(); }
            set { m_addressBox.Text = value; }
        }

        public string StatusLabel
        {
            get { return m_statusLabel.Text; }
            set { m_statusLabel.Text = value; }
        }

        /// <summary>
        /// The release that CreateRelease made on the last Connect.
        /// </summary>
        public FirmwareRelease FirmwareFile
        {
            get { return m_release; }
        }

        /// <summary>
        /// The rows shown; setting it redraws them.
        /// </summary>
        public List<FirmwareComponentItem> FirmwareUpdateComponents
        {
            get { return m_components; }
            set
            {
                // Null becomes an empty list, so ShowComponents and Release_UpdateCompleted never
                // loop over null.
                m_components = value ?? new List<FirmwareComponentItem>();
                ShowComponents();
            }
        }
        #endregion

        #region Protected Methods
        protected abstract FirmwareRelease CreateRelease();

        protected abstract void SetVersionInfo(UpdateableDevice device);

        protected abstract List<FirmwareSubComponentItem> CreateSubComponentList(UpdateableDevice device);

        /// <summary>
        /// Makes a new release for InstrumentAddress, listens to its events and connects it.
        /// </summary>
        protected virtual bool Connect()
        {
            // Unhooks the previous release, so its late events no longer reach this control.
            if (m_release != null)
            {
                DetachRelease(m_release);
            }

            m_release = CreateRelease();
            AttachRelease(m_release);
            // m_release stays set even when Connect fails, so Disconnect and FirmwareFile still
            // see it.
            return m_release.Connect();
        }

        /// <summary>
        /// Clears the rows and raises Disconnected even when no release was ever made.
        /// </summary>
        protected void Disconnect()
        {
            if (m_release != null)
            {
                m_release.Disconnect();
            }

            m_connected = false;
            FirmwareUpdateComponents = new List<FirmwareComponentItem>();
            UpdateEnabledState();
            OnDisconnected(EventArgs.Empty);
        }

        /// <summary>
        /// Disables the connection buttons and the rows until the release raises UpdateCompleted.
        /// </summary>
        protected void Lock()
        {
            // Only Release_UpdateCompleted clears m_locked again.
            m_locked = true;
            m_progressBar.Value = 0;
            UpdateEnabledState();
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            // Hooked only once a handle exists, because RunOnUIThread's BeginInvoke needs one.
            // Unhooked on destroy so the static Log no longer holds this control.
            Log.EntryAdded += Log_EntryAdded;
        }

        protected override void OnHandleDestroyed(EventArgs e)
        {
            Log.EntryAdded -= Log_EntryAdded;
            base.OnHandleDestroyed(e);
        }
        #endregion

        #region Private Methods
        private void ConnectToInstrument()
        {
            // Cleared so that the failure message below reflects only this attempt.
            StatusLabel = string.Empty;
            m_lastLogEntry = null;
            Cursor = Cursors.WaitCursor;
            try
            {
                m_connected = Connect();
            }
            finally
            {
                // The cursor is restored even if Connect throws; the exception still propagates
                // and m_connected keeps its old value.
                Cursor = Cursors.Default;
            }

            if (m_connected)
            {
                OnConnected(EventArgs.Empty);
            }
            else if (string.IsNullOrEmpty(StatusLabel))
            {
                // Writes its own message only when nothing set the status during Connect. It shows
                // the newest log entry, or "no answer" when nothing was logged.
                StatusLabel = "Unable to connect to " + InstrumentAddress + ": " + (m_lastLogEntry ?? "no answer");
            }

            UpdateEnabledState();
        }

        private void UpdateEnabledState()
        {
            // Address and Connect only when neither connected nor locked; Disconnect only when
            // connected and unlocked; the rows are disabled while locked.
            m_addressBox.Enabled = !m_connected && !m_locked;
            m_connectButton.Enabled = !m_connected && !m_locked;
            m_disconnectButton.Enabled = m_connected && !m_locked;
            m_componentsPanel.Enabled = !m_locked;
        }

        private void AttachRelease(FirmwareRelease release)
        {
            release.ErrorOccurred += Release_ErrorOccurred;
            release.ProgressChanged += Release_ProgressChanged;
            release.StatusChanged += Release_StatusChanged;
            release.UpdateCompleted += Release_UpdateCompleted;
            release.VersionAquired += Release_VersionAquired;
        }

        private void DetachRelease(FirmwareRelease release)
        {
            release.ErrorOccurred -= Release_ErrorOccurred;
            release.ProgressChanged -= Release_ProgressChanged;
            release.StatusChanged -= Release_StatusChanged;
            release.UpdateCompleted -= Release_UpdateCompleted;
            release.VersionAquired -= Release_VersionAquired;
        }

        /// <summary>
        /// The release raises its events from its update task; the control changes only on its
        /// own thread.
        /// </summary>
        private void RunOnUIThread(MethodInvoker action)
        {
            if (InvokeRequired)
            {
                // BeginInvoke does not wait, so the update task is never held up by the UI; the
                // posted actions run in the order they were posted.
                BeginInvoke(action);
            }
            else
            {
                action();
            }
        }

        private void Release_ErrorOccurred(object sender, ErrorOccurredEventArgs e)
        {
            RunOnUIThread(delegate { StatusLabel = e.Message; });
        }

        private void Release_ProgressChanged(object sender, ProgressEventArgs e)
        {
            // ProgressBar.Value throws outside Minimum..Maximum, so the value is clamped; with
            // 0..100, 120 shows as 100 and -5 as 0.
            RunOnUIThread(delegate { m_progressBar.Value = Math.Max(m_progressBar.Minimum, Math.Min(m_progressBar.Maximum, e.Progress)); });
        }

        private void Release_StatusChanged(object sender, StatusEventArgs e)
        {
            RunOnUIThread(delegate { StatusLabel = e.Status; });
        }

        private void Release_UpdateCompleted(object sender, UpdateCompletedEventArgs e)
        {
            RunOnUIThread(delegate
            {
                // Clears the busy mark on every row before unlocking; the rows are not redrawn
                // here.
                foreach (FirmwareComponentItem component in m_components)
                {
                    component.InProgress = false;
                }

                m_locked = false;
                UpdateEnabledState();
            });
        }

        private void Release_VersionAquired(object sender, EventArgs e)
        {
            FirmwareRelease release = sender as FirmwareRelease;
            RunOnUIThread(delegate { SetVersionInfo(release.ConnectedDevice); });
        }

        private void Log_EntryAdded(object sender, LogEntryEventArgs e)
        {
            // The text is built on the writing thread. An exception shows as its type name and
            // message, for example "IOException: ...".
            string text = e.Exception == null ? e.LogEntry : e.Exception.GetType().Name + ": " + e.Exception.Message;
            RunOnUIThread(delegate
            {
                // Kept for the connect-failure message in ConnectToInstrument.
                m_lastLogEntry = text;
                // Newest entry first: appending would scroll the box, and under Mono a scroll waits on
                // the X server while a message box of the update task runs its own loop, which can
                // block both threads.
                m_logBox.Text = DateTime.Now.ToString("HH:mm:ss ") + text + Environment.NewLine + m_logBox.Text;
            });
        }

        private void ShowComponents()
        {
            // Layout is suspended so the rows are laid out once, not once per added row.
            m_componentsPanel.SuspendLayout();
            m_componentsPanel.Controls.Clear();
            foreach (FirmwareComponentItem component in m_components)
            {
                m_componentsPanel.Controls.Add(CreateComponentRow(component));
            }

            m_componentsPanel.ResumeLayout();
        }

        private Control CreateComponentRow(FirmwareComponentItem component)
        {
            PictureBox image = new PictureBox();
            image.Image = component.Image;
            image.Size = new Size(170, 150);
            image.SizeMode = PictureBoxSizeMode.Zoom;
            image.BorderStyle = BorderStyle.FixedSingle;

            FlowLayoutPanel text = NewRow(FlowDirection.TopDown);
            Label name = NewLabel(component.ComponentName, 300);
            name.Font = new Font(Font, FontStyle.Bold);
            text.Controls.Add(name);
            text.Controls.Add(NewLabel(component.CurrentVersion, 300));
            if (component.ShowAdvancedButton)
            {
                CheckBox advanced = new CheckBox();
                advanced.Text = "Advanced";
                advanced.Checked = component.AdvancedMode;
                // The choice lives in component.AdvancedMode, so redrawing every row from
                // m_components keeps it.
                advanced.CheckedChanged += delegate
                {
                    component.AdvancedMode = advanced.Checked;
                    ShowComponents();
                };
                text.Controls.Add(advanced);
            }

            // Sub-component rows appear only in advanced mode and only when the list is not null.
            if (component.AdvancedMode && component.SubComponentItems != null)
            {
                foreach (FirmwareSubComponentItem item in component.SubComponentItems)
                {
                    text.Controls.Add(CreateSubComponentRow(item, component.Updatable));
                }
            }

            FlowLayoutPanel row = NewRow(FlowDirection.LeftToRight);
            row.Controls.Add(image);
            row.Controls.Add(text);
            return row;
        }

        private Control CreateSubComponentRow(FirmwareSubComponentItem item, bool updatable)
        {
            FlowLayoutPanel row = NewRow(FlowDirection.LeftToRight);
            row.Controls.Add(NewLabel(item.Name, 90));
            Label version = NewLabel(item.CurrentVersion, 120);
            // Control names carry the item name, so two items with the same name give controls
            // with the same name.
            version.Name = "version:" + item.Name;
            row.Controls.Add(version);

            FirmwareSubComponentUpdatableItem updatableItem = item as FirmwareSubComponentUpdatableItem;
            if (updatableItem != null)
            {
                TextBox file = new TextBox();
                file.Name = "file:" + item.Name;
                file.Width = 220;
                file.Enabled = updatable;
                Button browse = NewButton("browse:" + item.Name, "...");
                browse.Enabled = updatable;
                Button update = NewButton("update:" + item.Name, "Update");
                // Enabled only while the component is updatable and the file box holds non-blank
                // text.
                update.Enabled = false;

                file.TextChanged += delegate { update.Enabled = updatable && file.Text.Trim().Length > 0; };
                browse.Click += delegate
                {
                    using (OpenFileDialog dialog = new OpenFileDialog())
                    {
                        dialog.Filter = FileFilter(updatableItem.AcceptableFileTypes);
                        if (dialog.ShowDialog(this) == DialogResult.OK)
                        {
                            file.Text = dialog.FileName;
                        }
                    }
                };
                // The trimmed path is handed to the item as typed; nothing here checks that the
                // file exists.
                update.Click += delegate { updatableItem.RequestUpdate(file.Text.Trim()); };

                row.Controls.Add(file);
                row.Controls.Add(browse);
                row.Controls.Add(update);
            }

            return row;
        }

        /// <summary>
        /// "*.tgz;*.7z;" gives the open-file filter "Firmware files (*.tgz;*.7z)|*.tgz;*.7z".
        /// </summary>
        private static string FileFilter(string acceptableFileTypes)
        {
            // Null, blank or ";" give "*.*", which shows every file; "*.tgz;" gives "*.tgz".
            string patterns = (acceptableFileTypes ?? string.Empty).Trim().Trim(';');
            if (patterns.Length == 0)
            {
                patterns = "*.*";
            }

            return "Firmware files (" + patterns + ")|" + patterns;
        }

        private static FlowLayoutPanel NewRow(FlowDirection direction)
        {
            FlowLayoutPanel row = new FlowLayoutPanel();
            row.FlowDirection = direction;
            // No wrapping, so each row stays on one line and the panel scrolls instead.
            row.WrapContents = false;
            row.AutoSize = true;
            // GrowAndShrink lets a row shrink again when Advanced is switched off.
            row.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            return row;
        }

        private static Label NewLabel(string text, int width)
        {
            Label label = new Label();
            label.Text = text;
            label.TextAlign = ContentAlignment.MiddleLeft;
            label.Height = 24;
            // A width of 0 keeps the default width; the status line gets its width from docking.
            if (width > 0)
            {
                label.Width = width;
            }

            return label;
        }

        private static Button NewButton(string name, string text)
        {
            Button button = new Button();
            button.Name = name;
            button.Text = text;
            button.AutoSize = true;
            return button;
        }
        #endregion

        private readonly TextBox m_addressBox;
        private readonly Button m_connectButton;
        private readonly Button m_disconnectButton;
        private readonly Label m_statusLabel;
        private readonly FlowLayoutPanel m_componentsPanel;
        private readonly ProgressBar m_progressBar;
        private readonly TextBox m_logBox;
        private List<FirmwareComponentItem> m_components = new List<FirmwareComponentItem>();
        private FirmwareRelease m_release;
        private bool m_connected;
        private bool m_locked;
        private string m_lastLogEntry;
    }
}
