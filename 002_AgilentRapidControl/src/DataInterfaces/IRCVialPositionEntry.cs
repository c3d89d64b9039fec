namespace Agilent.RapidControl.DataInterfaces
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// The IRCVialPositionEntry is an object which is used by
    /// a driver to define its vial positions and their description.
    /// 
    /// This interface will be available through the IRCDeviceInfo 
    /// interface.
    /// </summary>
    [ComVisible(true)]
    [Guid("A6F2834E-76AD-456b-961D-137CA495A278")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCVialPositionEntry
    {
        /// <summary>
        /// VialPosition indicates the text representing the device vial position.
        /// This value is extremely driver and instrument dependent on what the string
        /// represents as VialPosition information. For example for some instruments this
        /// may be just a simple value of 1,2,3, etc... for some instruments this may be more
        /// elaborate such as R2-P1... Rack2-Position1
        /// </summary>
        [DispId(1)]
        string VialPosition
        {
            get;
            // The format is driver defined, for example 1 or R2-P1.
            set;
        }

        /// <summary>
        /// Description indicates the human readable text representing 
        /// the display value in any given choosing dialog that a driver
        /// defines.
        /// </summary>
        [DispId(2)]
        string Description
        {
            get;
            // Text shown in the driver's choosing dialogs.
            set;
        }
    }
}
