namespace Agilent.RapidControl.DataInterfaces
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// The IRCConfigPretreatmentOption is an interface to 
    /// inform a Rapid Control Program a host of pretreatment options.
    /// </summary>
    [ComVisible(true)]
    [Guid("720A3785-2631-40e0-829B-79685A8145E2")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCConfigPretreatmentOption : IRCConfigOptions
    {
        /// <summary>
        /// EnablePretreatment allows the user to configure the Rapid Control configuration
        /// application to show pretreatment tracking for the method associated with 
        /// this driver's configuration.
        /// </summary>
        [DispId(1)]
        bool EnablePretreatment
        {
            // Get-only: the host reads the option from the driver and cannot switch pretreatment
            // tracking on through this interface.
            get;
        }
    }
}
