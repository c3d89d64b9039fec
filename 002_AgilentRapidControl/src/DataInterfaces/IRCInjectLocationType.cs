namespace Agilent.RapidControl.DataInterfaces
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// The IRCInjectLocationType interface is used to 
    /// inform a Rapid Control Program that this device
    /// supports a specific injection location.
    /// </summary>
    [ComVisible(true)]
    [Guid("380A5AB4-5026-4401-BD5E-1C4F30BC54CF")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCInjectLocationType
    {
        /// <summary>
        /// The device will set the "all injectors" label string
        /// value that will be put into the user interface to inform
        /// the user that "all injectors" will be communicating with
        /// the same specific injector location as defined by this 
        /// injection location type.
        /// </summary>
        [DispId(1)]
        string AllInjectorsName
        {
            // Label the UI shows when every injector shares this one location.
            set;
            get;
        }

        /// <summary>
        /// The device will set the injector descriptions array
        /// that will provide the descriptions of each injector
        /// this injection location type will support.
        /// </summary>
        [DispId(2)]
        IRCInjectorDescription[] InjectorDescriptions
        {
            // One entry for each injector at this location; each ID should match the
            // InjectorTypeID on an IRCInjectorType.
            set;
            get;
        }

        /// <summary>
        /// The device or driver will have to establish the name of the 
        /// injection location to be displayed within the Rapid Control Prorgam.
        /// </summary>
        [DispId(3)]
        string Name
        {
            // Display name only; LocationID is what identifies the location.
            set;
            get;
        }

        /// <summary>
        /// The device or driver will set the true or false state of Multi-Inject
        /// supported at this injector location.
        /// </summary>
        [DispId(4)]
        bool MultiInjectSupport
        {
            // States whether multi-inject is supported at this location.
            set;
            get;
        }

        /// <summary>
        /// The device or driver will set the string ID of the 
        /// injection location.
        /// </summary>
        [DispId(5)]
        string LocationID
        {
            // String identifier of the location; Name is only the text shown for it.
            set;
            get;
        }
    }
}
