using System;
using System.Text.RegularExpressions;

namespace Agilent.Analytical.FirmwareUpdate
{
    /// <summary>
    /// An instrument whose firmware can be updated, known by its model and serial number.
    /// </summary>
    public class UpdateableDevice
    {
        public UpdateableDevice(string model, string serial)
        {
            m_model = model;
            m_serial = serial;
        }

        public string Model
        {
            get { return m_model; }
        }

        public string Serial
        {
            get { return m_serial; }
        }

        private readonly string m_model;
        private readonly string m_serial;
    }

    /// <summary>
    /// One board of an instrument: its name, the version text the instrument reports (Label) and
    /// that text read as a Version. A label without a version number, such as "No version info",
    /// reads as 0.0.
    /// </summary>
    public class UpdateableComponent
    {
        public UpdateableComponent()
            : this(string.Empty, string.Empty)
        {
        }

        public UpdateableComponent(string name, string version)
        {
            m_name = name;
            m_label = version;
            m_version = ParseVersion(version);
        }

        public string Name
        {
            get { return m_name; }
        }

        public string Label
        {
            get { return m_label; }
        }

        public Version Version
        {
            get { return m_version; }
        }

        private static Version ParseVersion(string label)
        {
            Version version;
            Match match = Regex.Match(label ?? string.Empty, @"\d+(\.\d+){1,3}");
            if (match.Success && Version.TryParse(match.Value, out version))
            {
                return version;
            }

            return new Version(0, 0);
        }

        private readonly string m_name;
        private readonly string m_label;
        private readonly Version m_version;
    }
}
