namespace Agilent.RapidControl.DataInterfaces
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// The IRCUVSpectrumTraceDataInfo is the interface to allow a driver to
    /// send specific UV spectrum information to the core software.
    /// </summary>
    [ComVisible(true)]
    [Guid("F1BBE51A-D265-4fc4-9A64-413FD6BAA9AF")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCUVSpectrumTraceDataInfo
    {
        /// <summary>
        /// The device will set a bool value to indicate if this array of data
        /// contains the last spectrum data.  This allows a driver to send 
        /// ALL data at once, or buffer the data to the client as the 
        /// instrument is acquiring the data.
        /// </summary>
        [DispId(1)]
        bool EndOfData
        {
            get;
            // Set to true on the last batch; false means more data is to come.
            set;
        }
    }
}
