using System;
using System.Runtime.InteropServices;

using Agilent.RapidControl.Types;

namespace Agilent.RapidControl.ControlInterfaces
{
    /// <summary>
    /// Event half of the fraction collector container interface, kept separate so the device
    /// interface can inherit it. The Guid is part of the COM contract, so changing it breaks
    /// existing callers that bind by this identity.
    /// </summary>
    [Guid("B9500F6A-161E-4157-B7DC-03CB34723646")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    public interface IRCControlFractionCollectorSampleContainerDeviceEvents : IRCIFBase
    {
        // Events
        event SampleContainerDeviceChangedHandler SampleContainerDeviceChanged;
    }

    /// <summary>
    /// This class provides set/get sample containers of a device
    /// </summary>
    [Guid("DB252123-9273-4F5A-A69D-31B52E74D79F")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    public interface IRCControlFractionCollectorSampleContainerDevice : IRCControlIFBase, IRCControlFractionCollectorSampleContainerDeviceEvents
    {
        ///<summary>
        /// Uploads the current definition of the sample container device <br></br>
        /// </summary>
        /// <returns> A string that represents the whole definition of the sample container device</returns>
        string UploadSampleContainerDevice();

        ///<summary>
        /// Some devices (fraction collectors) have sample containers assigned to specific container locations.
        /// Only after the sample container description has been assigned to the specific container location
        /// the sample container description is known (for example tube volume).
        /// 
        /// This information is user information and is necessary for the fractionation process.
        /// 
        /// This method assigns the sample container description to the container locations of the instrument
        /// NOTE The method call happens in a worker thread of the ACQ task and NOT in the MAIN thread.
        /// </summary>
        /// <param name="containerAssignments">the sample container assignment information</param>      
        void SetSampleContainers(IRCSampleContainerAssignment[] containerAssignments);

        ///<summary>
        /// Uploads the definition of the sample container <br></br>
        /// ==> value = "" ==> no current definition of the sample container
        /// ==> value != "" ==> current definition of the sample container
        /// <br></br>Calling this method will request the definition of the specified <paramref name="containerId"/>
        /// you provide. It's up to the driver implementation to act on this request or to just return the value
        /// of the last provisioned call to 
        /// <see cref="Agilent.RapidControl.ControlInterfaces.IRCControlFractionCollectorSampleContainerDevice.UploadSampleContainerDevice()"/>
        /// or 
        /// <see cref="Agilent.RapidControl.ControlInterfaces.IRCControlFractionCollectorSampleContainerDevice.DownloadSampleContainers(string[])"/>
        /// </summary>
        /// <param name="containerId">Id of the container that should be uploaded</param>
        /// <returns> A string that represents the whole definition of the sample container</returns>
        string UploadSampleContainer(string containerId);

        ///<summary>
        /// Downloads the definition of the sample container <br></br>
        /// </summary>
        /// <param name="definitions">Array of definitions of sample containers</param>
        void DownloadSampleContainers(string[] definitions);
    }
}
