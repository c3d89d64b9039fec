namespace Agilent.RapidControl.DataInterfaces
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// The IRCMonitorTraceDataInfo is the interface to allow a driver to
    /// send specific monitor trace information to the core software.
    /// </summary>
    [ComVisible(true)]
    [Guid("59B732AC-65FB-4145-986C-D302F5F6F5CE")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCMonitorTraceDataInfo
    {
        /// <summary>
        /// The device will set a bool value indicating if the trace identifier
        /// is included within the trace.  If this property is set to FALSE,
        /// the trace identifier value is NOT a valid value.
        /// </summary>
        [DispId(1)]
        bool ContainsStart
        {
            get;
            // When false, the trace index is not valid and must not be read.
            set;
        }

        /// <summary>
        /// The device will populate the short based trace index that the data
        /// will be contained within.  This is used for multi-trace data monitor traces.
        /// </summary>
        [DispId(2)]
        int StartIndex
        {
            get;
            // Used only when ContainsStart is true; it selects the trace in a multi-trace monitor.
            set;
        }

        /// <summary>
        /// The device will set the ResetData true/false flag to indicate if
        /// it wants the monitor trace buffer to be cleared before this data is
        /// filled into the monitor trace.  
        /// </summary>
        [DispId(3)]
        bool ResetData
        {
            get;
            // True clears the monitor buffer before this data goes in; false appends to it.
            set;
        }

        /// <summary>
        /// TraceName is the human readable trace name throughout the data analysis system 
        /// </summary>
        [DispId(4)]
        string TraceName
        {
            get;
            // The same readable name that is used throughout the data analysis system.
            set;
        }

        /// <summary>
        /// YAxisTitle is the Y axis title
        /// </summary>
        [DispId(5)]
        string YAxisTitle
        {
            get;
            // Title shown on the Y axis.
            set;
        }

        /// <summary>
        /// YAxisMult is the multiplier to the Y axis data
        /// </summary>
        [DispId(6)]
        double YAxisMult
        {
            get;
            // Y data is multiplied by this; a value of 1 leaves the data unchanged.
            set;
        }
    }
}
