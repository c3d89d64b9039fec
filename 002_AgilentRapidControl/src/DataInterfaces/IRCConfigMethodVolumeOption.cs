namespace Agilent.RapidControl.DataInterfaces
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// The IRCConfigMethodVolumeOption is an interface to 
    /// inform a Rapid Control Program that it should support wanting 
    /// the method to have a Volume defined that will be used in all
    /// injections within the sequence.
    /// </summary>
    [ComVisible(true)]
    [Guid("48F08632-C1D5-4e55-895A-785A39E2AD66")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCConfigMethodVolumeOption : IRCConfigOptions
    {
        /// <summary>
        /// The property will indicate if the device wants a
        /// Method Volume defined that will be used for all injections
        /// within a sequence.
        /// </summary>
        [DispId(1)]
        bool MethodVolumeOption { get; set; }
    }
}
