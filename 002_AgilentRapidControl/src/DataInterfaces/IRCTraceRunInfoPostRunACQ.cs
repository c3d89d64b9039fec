namespace Agilent.RapidControl.DataInterfaces
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// IRCChromTraceRunInfoPostRunACQ is an interface that describes post run acquisition elements.
    /// </summary>
    [ComVisible(true)]
    [Guid("48453806-A482-4a63-881F-CC54A2FCB760")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCTraceRunInfoPostRunACQ
    {

        /// <summary>
        /// EnablePostRunACQ - Boolean to enable Post Run Acquisition
        /// </summary>
        [DispId(1)]
        bool EnablePostRunACQ
        {
            get;
            // Turns on post-run acquisition; ClearData takes effect only with this.
            set;
        }

        /// <summary>
        /// ClearData - Boolean to clear the data during Post Run Acquisition
        /// </summary>
        [DispId(2)]
        bool ClearData
        {
            get;
            // Clears the data during post-run acquisition.
            set;
        }
    }
}
