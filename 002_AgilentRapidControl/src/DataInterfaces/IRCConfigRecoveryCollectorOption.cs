namespace Agilent.RapidControl.DataInterfaces
{
    using System;
    using System.Runtime.InteropServices;
    
    /// <summary>
    /// The IRCConfigRecoveryCollectorOption is an interface to 
    /// inform a Rapid Control Program a host of options.
    /// </summary>
    [ComVisible(true)]
    [Guid("3C268725-EAAD-478D-9532-9F67F4D1D622")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCConfigRecoveryCollectorOption: IRCConfigOptions
    {
        /// <summary>
        /// "EnableRecoveryStartLocation allows the user 
        /// to select a recovery start location. The devices Driver
        /// must support a startFractionCollection in its 
        /// StartRun command handling.
        /// </summary>
        [DispId(1)]
        bool EnableRecoveryStartLocation
        {
            // Get-only and read by the host; a driver that returns true takes on the
            // startFractionCollection handling in StartRun described above.
            get;
        }
    }
}
