namespace Agilent.RapidControl.DataInterfaces
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// IRCTraceInfoEx is an interface that describes elements
    /// that the instance doesn't necessarily own.
    /// </summary>
    [ComVisible(true)]
    [Guid("F0213A8C-2F10-44c5-804F-594648ACF91B")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCTraceInfoEx
    {
        /// <summary>
        /// SignalIndex refers to the 1-based index the underlying implementation
        /// has assigned to a particular trace within its own table.  An example of this is
        /// the channel number for an AD channel in a GCMS_ADCHANNEL table definition.
        /// This is a rapid control recognized index value, versus the SignalID which is an
        /// external value.
        /// </summary>
        [DispId(1)]
        int SignalIndex
        {
            // One-based and assigned internally, so 0 is not a valid index.
            get; set;
        }

        /// <summary>
        /// SignalID refers to the actual identifier of the trace based on the vendor specific tag.
        /// For CSD traces, this would be the vendor's identifier number, such as "1" for an AD channel1,
        /// or "33" for UV spectra in Masshunter.
        /// </summary>
        [DispId(2)]
        string SignalID
        {
            // The vendor's own external identifier, kept as a string, for example "1" or "33".
            get; set;
        }

        /// <summary>
        /// DeviceShortName refers to the DeviceShortName term which is the ui label of the module.  An
        /// example of this would be the "Device1" in a GCMS AD, or UV spectrum.
        /// </summary>
        [DispId(3)]
        string DeviceShortName
        {
            // The module's UI label.
            get; set;
        }

        /// <summary>
        /// DetectorPositionID refers to the position ID of the detector adjacent to the actual
        /// detector in the candidate vendor environments.  An examples of this would be 1, 2, 3, or 4
        /// values seen in ChemStation for UV detector positions.
        /// </summary>
        [DispId(4)]
        string DetectorPositionID
        {
            // A position ID kept as a string, for example "1" to "4".
            get; set;
        }
    }
}
