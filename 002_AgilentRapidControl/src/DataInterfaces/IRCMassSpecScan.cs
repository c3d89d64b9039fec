namespace Agilent.RapidControl.DataInterfaces
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// The IRCMassSpecScan is the interface to allow a driver to
    /// send specific scan related information to the core software.
    /// </summary>
    [ComVisible(true)]
    [Guid("BE899C7F-40BF-4ED8-9BDC-4F9B06939926")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCMassSpecScan
    {
        /// <summary>
        /// The device will set an array of IRCMassSccanScanData objects.
        /// </summary>
        [DispId(1)]
        IRCMassSpecScanData[] Data
        {
            // Get-only array of scan data blocks sent by the driver.
            get;
        }
    }
}
