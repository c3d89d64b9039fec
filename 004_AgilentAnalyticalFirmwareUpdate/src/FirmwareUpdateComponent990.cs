/*
 * Describes the updatable parts of a 990. Each static property builds a new instance holding a
 * display name, the type string BeginUpdate switches on, a default remote target path and whether
 * the instrument reboots after the install. Because every access returns a fresh object,
 * BeginUpdate can rewrite FirmwareFileTargetPath without affecting later requests.
 */
using System;

namespace Agilent.Analytical.FirmwareUpdate
{
    public class FirmwareUpdateComponent990
    {
        public string Name { get; set; }

        public string Type { get; set; }

        public bool RebootRequired { get; set; }

        public string FirmwareFileTargetPath { get; set; }

        /// <summary>
        /// These type strings must match the case labels in FirmwareRelease990.BeginUpdate; any
        /// other value ends that update with an error.
        /// </summary>
        public static FirmwareUpdateComponent990 MainBoard
        {
            get { return new FirmwareUpdateComponent990("Main Board", "mainboard", @"/home/agilent/webupdate/firmware990.tgz", true); }
        }
        public static FirmwareUpdateComponent990 Channel1
        {
            get { return new FirmwareUpdateComponent990("Channel 1", "chan1", @"/home/agilent/webupdate/990ChanBoard_update.mcs", false); }
        }
        public static FirmwareUpdateComponent990 Channel2
        {
            get { return new FirmwareUpdateComponent990("Channel 2", "chan2", @"/home/agilent/webupdate/990ChanBoard_update.mcs", false); }
        }
        public static FirmwareUpdateComponent990 Channel3
        {
            get { return new FirmwareUpdateComponent990("Channel 3", "chan3", @"/home/agilent/webupdate/990ChanBoard_update.mcs", false); }
        }
        public static FirmwareUpdateComponent990 Channel4
        {
            get { return new FirmwareUpdateComponent990("Channel 4", "chan4", @"/home/agilent/webupdate/990ChanBoard_update.mcs", false); }
        }
        public static FirmwareUpdateComponent990 Pump1
        {
            get { return new FirmwareUpdateComponent990("Pump 1", "pump1", @"/home/agilent/webupdate/990PumpBoard_update.hex", true); }
        }
        public static FirmwareUpdateComponent990 Pump2
        {
            get { return new FirmwareUpdateComponent990("Pump 2", "pump2", @"/home/agilent/webupdate/990PumpBoard_update.hex", true); }
        }
        public static FirmwareUpdateComponent990 ChargeBoard
        {
            get { return new FirmwareUpdateComponent990("Charge Board", "cb", @"/home/agilent/webupdate/990FieldCase_update.hex", false); }
        }
        public static FirmwareUpdateComponent990 Gasifier
        {
            get { return new FirmwareUpdateComponent990("Gasifier", "gasifier", @"/home/agilent/webupdate/990Gasifier_update.hex", true); }
        }

        #region Private Constructor

        /// <summary>
        /// Private, so only the fixed set of properties above can create instances.
        /// </summary>
        private FirmwareUpdateComponent990(string name, string type, string targetPath, bool reboot)
        {
            Name = name;
            Type = type;
            RebootRequired = reboot;
            FirmwareFileTargetPath = targetPath;
        }
        #endregion
    }
}
