namespace Agilent.RapidControl.DataInterfaces
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// The IRCUVSpectraMonitorTraceDataInfo is the interface to allow a driver to
    /// send specific UV spectra monitor trace information to the core software.
    /// </summary>
    [ComVisible(true)]
    [Guid("7D82CC34-4139-4632-9228-67D1EB725BBF")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCUVSpectraMonitorTraceDataInfo :
        IRCMonitorTraceDataInfo
    {
        /// <summary>
        /// XAxisTitle is the X axis title
        /// </summary>
        [DispId(1)]
        String XAxisTitle
        {
            get;
            // Title shown on the X axis.
            set;
        }

        /// <summary>
        /// XAxisMult is the multiplier to the X axis data
        /// </summary>
        [DispId(2)]
        double XAxisMult
        {
            get;
            // X data is multiplied by this; a value of 1 leaves it unchanged.
            set;
        }
    }
}
