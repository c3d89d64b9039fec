namespace Agilent.RapidControl.DataInterfaces
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// The IRCMassSpecScanData is the interface to allow a driver to
    /// send specific scan related information to the core software.
    /// </summary>
    [ComVisible(true)]
    [Guid("B4A53EC5-FF1C-4B1E-B84F-D021DB51B310")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCMassSpecScanData
    {
        /// <summary>
        /// The device will set the identifier of what type of 
        /// scan data this object references in a string value.
        /// </summary>
        [DispId(1)]
        string ID
        {
            // Says which kind of scan data this block carries.
            get;
        }

        /// <summary>
        /// The device will set the schema of information which would
        /// be contained within the Data part of this object.
        /// </summary>
        [DispId(2)]
        string DataInfo
        {
            // Schema for Data; the length of the byte array is fixed by this schema.
            get;
        }

        /// <summary>
        /// The device will set the actual data of the IRCMassSccanScanData object.
        /// This data will be a byte array with the length determined by the DataInfo
        /// schema.
        /// </summary>
        [DispId(3)]
        byte[] Data
        {
            // Raw bytes that can be read only through the DataInfo schema.
            get;
        }
    }
}
