namespace Agilent.RapidControl.DataInterfaces
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// The IRCMSDataWriterInfo describes the data writer used for
    /// mass spectrum data.
    /// </summary>
    [ComVisible(true)]
    [Guid("D9321689-687A-4ED8-B91B-D72C04EE7A06")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCMSDataWriterInfo
    {
        /// <summary>
        /// The identifier of the data writer.
        /// </summary>
        string ID
        {
            // This interface declares no DispId attributes, so its ids are assigned by the runtime
            // and depend on member order; reordering the members changes them.
            get;
        }

        /// <summary>
        /// The information used to initialize the data writer.
        /// </summary>
        string InitializationInfo
        {
            // A string that the data writer named by ID interprets; this interface does not define
            // its format.
            get;
        }
    }
}
