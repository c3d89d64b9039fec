namespace Agilent.RapidControl.DataInterfaces
{
    using System;
    using System.Linq;
    using System.Runtime.InteropServices;

    /// <summary>
    /// The IRCVialStatusInfo is the interface to allow a driver to
    /// send specific vial status blinking information to the core software.
    /// 
    /// For device drivers to send vial status commands, they must send the commands from the
    /// SendDeviceDataDeviceStatus.
    /// </summary>
    [ComVisible(true)]
    [Guid("DAEED82D-E45E-4f54-89FE-DFBF629A8038")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCVialStatusInfo
    {
        /// <summary>
        /// VialName is the name of the vial were defining as part of an injection.
        /// </summary>
        [DispId(2)]
        string VialName
        {
            get;
            // Names the vial; the IDs start at 2.
            set;
        }

        /// <summary>
        /// This is an enum value indicating if the vial is defined as Normal, Empty, Unknown.
        /// </summary>
        [DispId(3)]
        ERCVialStatus VialStatus
        {
            get;
            // Normal, Empty or Unknown.
            set;
        }
    }
}
