namespace Agilent.RapidControl.DataInterfaces
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// IRCTraceRunInfoBase is an interface that describes elements
    /// common for all trace run types such as monitors and injections.
    /// </summary>
    [ComVisible(true)]
    [Guid("CBE92395-B81A-47d6-A73A-1E0655CD0506")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCTraceRunInfoBase
    {
        /// <summary>
        /// RunTime is the runtime of the method
        /// </summary>
        [DispId(1)]
        double RunTime
        {
            get;
            // Runtime of the method.
            set;
        }

        /// <summary>
        /// SampleFreq is the sample frequency
        /// </summary>
        [DispId(2)]
        double SampleFreq
        {
            get;
            // The rate at which samples are taken.
            set;
        }

        /// <summary>
        /// TraceName is the human readable trace name throughout the data analysis system 
        /// </summary>
        [DispId(3)]
        string TraceName
        {
            get;
            // The same readable name that is used throughout the data analysis system.
            set;
        }

        /// <summary>
        /// YAxisTitle is the Y axis title
        /// </summary>
        [DispId(4)]
        string YAxisTitle
        {
            get;
            // Title shown on the Y axis.
            set;
        }

        /// <summary>
        /// YAxisMult is the multiplier to the Y axis data
        /// </summary>
        [DispId(5)]
        double YAxisMult
        {
            get;
            // Y data is multiplied by this; a value of 1 leaves it unchanged.
            set;
        }
    }
}
