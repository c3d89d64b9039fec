namespace Agilent.RapidControl.DataInterfaces
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// The IRCInitializeDeviceFlags type is an interface to describe the details of the
    /// current run context of a device when it is Initialized. 
    /// </summary>
    [ComVisible(true)]
    [Guid("5844FE79-06B5-4aba-BF79-424A58C94396")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCInitializeDeviceFlags
    {
        /// <summary>
        /// The WantPreview member of the IRCInitializeDeviceFlags will be set to true when the
        /// InitializeDevice command will be used to initialize the device only, without the intention of
        /// running.
        /// </summary>
        [DispId(1)]
        bool Preview
        {
            // True means initialise only, with no run to follow; the XML comment still calls this
            // member WantPreview.
            get;
            set;
        }

        /// <summary>
        /// Baseline Check a type of InitializeDevice with no intention to run a sample.
        /// The purpose is for the driver to prep itself for what it needs to do to collect a
        /// baseline.
        /// </summary>
        [DispId(2)]
        bool BaselineCheck
        {
            // When true, the driver prepares to collect a baseline and no sample run follows.
            get;
            set;
        }

        /// <summary>
        /// Shutdown is a type of InitializeDevice with no intention to run sample.
        /// The type of Initialization is expected to be an Instrument shutdown type of initialization.
        /// </summary>
        [DispId(3)]
        bool Shutdown
        {
            // When true, the initialisation is a shutdown and no sample will be run.
            get;
            set;
        }
    }
}
