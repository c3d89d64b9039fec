namespace Agilent.RapidControl.DataInterfaces
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// The IRCUVSpectrumMonitorTraceInfo is the interface to 
    /// contain UV Spectrum Monitor Trace information.
    /// </summary>
    [ComVisible(true)]
    [Guid("B2946C85-7C76-4f9d-A876-041E135A1AD6")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCUVSpectrumMonitorTraceInfo :
        IRCTraceInfoBase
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
