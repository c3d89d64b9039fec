namespace Agilent.RapidControl.DataInterfaces
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// The IRCConfigTrayUIOption is an interface to 
    /// inform a Rapid Control Program that it create a 
    /// tray ui tab within a configuration application to
    /// associate information within.
    /// </summary>
    [ComVisible(true)]
    [Guid("729BE35D-A2BA-47f5-AE73-046675E6B400")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [Obsolete("TrayUI has been depreciated.")]
    public interface IRCConfigTrayUIOption : IRCConfigOptions
    {
        /// <summary>
        /// The EnableTrayUI describes whether the driver supports a tray UI or not
        /// </summary>
        [DispId(1)]
        bool EnableTrayUI
        {
            // Kept on an obsolete interface so that drivers already built against its GUID still
            // bind; a host may read it but should not depend on it.
            get;
        }
    }
}
