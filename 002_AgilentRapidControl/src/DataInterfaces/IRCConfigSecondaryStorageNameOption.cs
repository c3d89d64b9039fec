namespace Agilent.RapidControl.DataInterfaces
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// The IRCConfigSecondaryStorageNameOption is an interface to 
    /// inform a Rapid Control Program that it should support setting
    /// the secondary storage name values.
    /// </summary>
    [ComVisible(true)]
    [Guid("96DC9B95-5210-4F33-8405-D4484B38D4B4")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCConfigSecondaryStorageNameOption : IRCConfigOptions
    {
        /// <summary>
        /// The device will set the storage name values that it supports.
        /// </summary>
        [DispId(1)]
        string[] SupportedStorageNames
        {
            // The array comes from the driver, so the host has to allow for null and for an empty
            // array when offering storage names.
            get;
        }
    }
}
