namespace Agilent.RapidControl.DataInterfaces
{
    using System;
    using System.Linq;
    using System.Runtime.InteropServices;

    /// <summary>
    /// The IRCConfigOptions is an interface to 
    /// inform a Rapid Control Program of a set of options that it
    /// should support from the devices Definition.
    /// </summary>
    [ComVisible(true)]
    [Guid("AE2C9C94-43BF-4b2f-A4A6-BEEFC4FE2F97")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCConfigOptions
    {
        /// <summary>
        /// The device will set the unique storage name used for configuring
        /// the location of where the methods, audit trail and other configuration
        /// documents are saved to.Examples would be "UV_VIS", "GCRI_MS" 
        /// and "RapidControl":
        /// 
        /// "UV_VIS" would correspond to the methods and audittrails directory being
        /// saved to a "UV_VIS" subdirectory of the methods and audittrails
        /// root directory.
        /// 
        /// "GCRI_MS" would correspond to the methods and audittrails directory being
        /// saved to a "GCRI_MS" subdirectory of the methods and audittrails
        /// root directory.
        /// 
        /// "RapidControl" would correspond to the methods and audittrails to be
        /// located in the root directory as they did in previous versions of Rapid Control
        /// methods and audittrails.
        /// 
        /// This property is NOT configurable within a driver.
        /// </summary>
        [DispId(1)]
        string UniqueStorageName { get; set; }

        /// <summary>
        /// The device will set the tab label that is put or appended
        /// to the main configuration tree "Instruments" tab.  This tab will
        /// have any configurable driver and device properties available
        /// within it's information.
        /// 
        /// This value is the tab label identifier that you want within
        /// the main configuration tree application's Instruments tab 
        /// display to.
        /// </summary>
        [DispId(2)]
        string TabLabel { get; set; }

        /// <summary>
        /// The device will set the AS tray ui label identifier that you
        /// want the AS to display the driver's tray ui as.
        /// 
        /// ***This value is NOT configurable within a driver.***
        /// </summary>
        [DispId(3)]
        [Obsolete("TrayUI has been depreciated.")]
        string ASTrayLabel
        {
            // Dual interface: DispIds here are part of the COM contract, so renumbering or reusing
            // them would break late-bound callers. The gaps at 4-6, 11 and 19 leave those ids
            // unassigned, and a new member should not take them without checking compiled clients.
            get;
            // The setter stays despite the Obsolete attribute because taking a member out of a
            // dual interface changes its vtable layout for existing COM clients.
            set;
        }

        /// <summary>
        /// The WantFractionCollection boolean value will allow the
        /// Driver to receive fractionation commands such as AddSplitMarkerAndUnsplitMarker
        /// to add split and unsplit markers.
        /// </summary>
        [DispId(7)]
        bool WantFractionCollection { get; set; }

        /// <summary>
        /// The WantPrePostSequencePhases boolean value will allow the
        /// Driver to receive PrepForSequence and PostSequenceCleanup
        /// driver commands.  These commands will occur once at 
        /// the start of a sequence and one at the end of a sequence
        /// respectively.
        /// </summary>
        [DispId(8)]
        bool WantPrePostSequencePhases { get; set; }

        /// <summary>
        /// When "WantDownloadTabSupport" is set to true, the Rapid Control
        /// application will enable the Download Method context menu option
        /// from within the Configuration application for this driver only.
        /// </summary>
        [DispId(9)]
        bool WantDownloadTabSupport { get; set; }

        /// <summary>
        /// When "WantUploadMethodSupport" is set to true, the Rapid Control
        /// application will enable the Upload Method context menu option
        /// from within the Configuration application for this driver only.
        /// </summary>
        [DispId(10)]
        bool WantUploadMethodSupport { get; set; }

        /// <summary>
        /// When "HideExpectedTraceGraph is set to true, the Rapid Control
        /// application will hide the "Expected" trace legend from
        /// a monitor trace database.
        /// </summary>
        [DispId(12)]
        bool HideExpectedTraceGraph { get; set; }

        /// <summary>
        /// When "EnableSystemSuitability is set to true, the Rapid Control
        /// application will read the SystemSuitability tag and enable or disable the 
        /// system suitability feature for this driver.
        /// </summary>
        [DispId(13)]
        bool EnableSystemSuitability { get; set; }

        /// <summary>
        /// When "EnableSEC is set to true, the Rapid Control
        /// application will read the SEC tag and enable or disable the
        /// SEC feature for this driver.
        /// </summary>
        [DispId(14)]
        bool EnableSEC { get; set; }

        /// <summary>
        /// When "EnablePDA is set to true, the Rapid Control
        /// application will read the PDA tag and enable or disable the
        /// PDA feature for this driver.
        /// </summary>
        [DispId(15)]
        bool EnablePDA { get; set; }

        /// <summary>
        /// When "EnableSystemCheck is set to true, the Rapid Control
        /// application will read the SystemCheck feature and
        /// enable or disable the 
        /// system check feature for this driver.
        /// </summary>
        [DispId(16)]
        bool EnableSystemCheck { get; set; }

        /// <summary>
        /// When "EnableBaselineCheck is set to true, the Rapid Control
        /// application will read the BaselineCheck feature and
        /// enable or disable the 
        /// baseline check feature for this driver.
        /// </summary>
        [DispId(17)]
        bool EnableBaselineCheck { get; set; }

        /// <summary>
        /// When "SampleIdentification is set to true, the Rapid Control
        /// application will provide functionality to recognize the
        /// injected sample and apply an injected sample preference
        /// to the sample through the IRCInitializeDeviceFlags instance.
        /// </summary>
        [DispId(18)]
        bool SampleIdentification { get; set; }

        /// <summary>
        /// Allows the device driver to set the SerialNumber of the module.
        /// The Rapid Control Core will look for a SerialNumber as part of the driver's call
        /// of initialize(). Once specified, this serial number will be unique per module,
        /// it will be used in conjunction with other methods to verify that the
        /// the correct module is being used with the stored configuration files.
        /// </summary>
        [DispId(20)]
        string SerialNumber { get; set; }

        /// <summary>
        /// Allows the device driver to set the FirmwareRevision of the module.
        /// The Rapid Control Core will look for this property at device connect time.
        /// This information will be displayed on the device's tray user interface.
        /// </summary>
        [DispId(21)]
        string FirmwareRevision { get; set; }

        /// <summary>
        /// Allows the device driver to set the ModuleID of the device.
        /// The Rapid Control Core will look for the ModuleID as part of the driver's
        /// intial call of initialize(). Once specified, this module ID will be unique
        /// per module, it will be used in conjunction with other methods to verify that the
        /// the correct module is being used with the stored configuration files.
        /// </summary>
        [DispId(22)]
        string ModuleID { get; set; }
    }
}
