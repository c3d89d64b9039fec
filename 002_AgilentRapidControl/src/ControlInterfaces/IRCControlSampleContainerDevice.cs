using System;
using System.Runtime.InteropServices;

using Agilent.RapidControl.Types;

namespace Agilent.RapidControl.ControlInterfaces
{
    /// <summary>
    /// Event half of the sample container device interface. It is separate from the fraction
    /// collector variant, which has its own Guid, so a device can implement either one
    /// independently.
    /// </summary>
    [Guid("BC109723-3F08-4DD1-9400-655E038072CA")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    public interface IRCControlSampleContainerDeviceEvents : IRCIFBase
    {
        // Events
        event SampleContainerDeviceChangedHandler SampleContainerDeviceChanged;
    }

    /// <summary>
    /// This class provides set/get sample containers of a device
    /// </summary>
    [Guid("C939ABA2-1315-413C-81E4-204C1848672F")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    public interface IRCControlSampleContainerDevice : IRCControlIFBase, IRCControlSampleContainerDeviceEvents
    {
        ///<summary>
        /// Uploads the current definition of the sample container device
        /// </summary>
        /// <returns> A string that represents the whole definition of the sample container device</returns>
        string UploadSampleContainerDevice();

        ///<summary>
        /// Assigns the sample container description to the container location of the instrument.
        /// </summary>
        /// <param name="containerLocationAddress">Address of the container location</param>
        /// <param name="container">The sample container description</param>
        void SetSampleContainer(string containerLocationAddress, IRCSampleContainerDesciption container);

        ///<summary>
        /// Uploads the definition of the sample container
        /// </summary>
        /// <param name="containerId">Id of the container that should be uploaded</param>
        /// <returns> A string that represents the whole definition of the sample container</returns>
        string UploadSampleContainer(string containerId);

        ///<summary>
        /// Downloads the definition of the sample container
        /// </summary>
        /// <param name="definitions">Array of definitions of sample containers</param>
        void DownloadSampleContainers(string[] definitions);
    }
}
