namespace Agilent.RapidControl.DataInterfaces
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// IRCTraceInfoBase is an interface that describes elements
    /// common for all trace types such as monitors and injections.
    /// </summary>
    [ComVisible(true)]
    [Guid("8352E76B-7B44-420b-AB40-EBFEFE075385")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCTraceInfoBase
    {
        /// <summary>
        /// TraceName is the human readable trace name throughout the data analysis system 
        /// </summary>
        [DispId(1)]
        string TraceName
        {
            get;
            // The same readable name that is used throughout the data analysis system.
            set;
        }

        /// <summary>
        /// DetectorName is a non conventional label indicating the detector trace description. Ex: AD-A, UV-A
        /// </summary>
        [DispId(2)]
        string DetectorName
        {
            get;
            // A short detector label, for example AD-A or UV-A.
            set;
        }

        /// <summary>
        /// YAxisTitle is the Y axis title
        /// </summary>
        [DispId(3)]
        string YAxisTitle
        {
            get;
            // Title shown on the Y axis.
            set;
        }

        /// <summary>
        /// YAxisMult is the multiplier to the Y axis data
        /// </summary>
        [DispId(4)]
        double YAxisMult
        {
            get;
            // Y data is multiplied by this; a value of 1 leaves it unchanged.
            set;
        }
    }
}
