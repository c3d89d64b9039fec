using System;
using System.Collections.Generic;
using System.Drawing;

namespace Agilent.Analytical.FirmwareUpdate
{
    /// <summary>
    /// One row of the firmware control: an instrument (or component) with its image, name and
    /// version, and in AdvancedMode the rows of its sub-components.
    /// </summary>
    public class FirmwareComponentItem
    {
        /// <param name="updatable">False shows the rows without their update buttons enabled.</param>
        public FirmwareComponentItem(bool updatable)
        {
            m_updatable = updatable;
        }

        public bool Updatable
        {
            get { return m_updatable; }
        }

        public string ComponentName { get; set; }

        public string CurrentVersion { get; set; }

        public Image Image { get; set; }

        public string AcceptableFileTypes { get; set; }

        public List<FirmwareSubComponentItem> SubComponentItems { get; set; }

        /// <summary>
        /// Shows the sub-component rows.
        /// </summary>
        public bool AdvancedMode { get; set; }

        /// <summary>
        /// Shows a check box on the row that switches AdvancedMode.
        /// </summary>
        public bool ShowAdvancedButton { get; set; }

        /// <summary>
        /// Kept with the row's settings; the control offers updates per sub-component only.
        /// </summary>
        public bool ShowUpdateButton { get; set; }

        /// <summary>
        /// Set while an update of this component runs; the control clears it when the update ends.
        /// </summary>
        public bool InProgress { get; set; }

        private readonly bool m_updatable;
    }

    /// <summary>
    /// A sub-component row: a board with its name and current version.
    /// </summary>
    public class FirmwareSubComponentItem
    {
        public FirmwareSubComponentItem(string name, string currentVersion)
        {
            m_name = name;
            m_currentVersion = currentVersion;
        }

        public string Name
        {
            get { return m_name; }
        }

        public string CurrentVersion
        {
            get { return m_currentVersion; }
        }

        private readonly string m_name;
        private readonly string m_currentVersion;
    }

    /// <summary>
    /// A sub-component that can be updated from a file matching AcceptableFileTypes (for example
    /// "*.tgz;*.7z;"). The control's update button raises UpdateSubComponent with the chosen file.
    /// </summary>
    public class FirmwareSubComponentUpdatableItem : FirmwareSubComponentItem
    {
        public FirmwareSubComponentUpdatableItem(string name, string currentVersion)
            : base(name, currentVersion)
        {
        }

        public string AcceptableFileTypes { get; set; }

        public event EventHandler<FirmwareUpdateRequestEventArgs> UpdateSubComponent;

        public void RequestUpdate(string filePath)
        {
            UpdateSubComponent?.Invoke(this, new FirmwareUpdateRequestEventArgs(filePath));
        }
    }

    public class FirmwareUpdateRequestEventArgs : EventArgs
    {
        public FirmwareUpdateRequestEventArgs(string filePath)
        {
            m_filePath = filePath;
        }

        public string FilePath
        {
            get { return m_filePath; }
        }

        private readonly string m_filePath;
    }
}
