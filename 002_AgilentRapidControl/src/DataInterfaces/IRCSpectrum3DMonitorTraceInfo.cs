namespace Agilent.RapidControl.DataInterfaces
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// The IRCSpectrum3DMonitorTraceInfo is the interface to allow a driver to
    /// send specific Spectrum3D monitor trace information to the core software.  These
    /// traces have a third axis defined by ZAxisTitle.
    /// </summary>
    [ComVisible(true)]
    [Guid("27A7641F-D50F-4E2A-8E27-192A889E5CFD")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCSpectrum3DMonitorTraceInfo:
        IRCTraceInfoBase
    {
        /// <summary>
        /// XAxisTitle is the X axis title
        /// </summary>
        [DispId(1)]
        String XAxisTitle
        {
            // Title shown on the X axis.
            get;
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

        /// <summary>
        /// ZAxisTitle is the Z axis title
        /// </summary>
        [DispId(3)]
        String ZAxisTitle
        {
            get;
            // Title for the third axis that sets these traces apart from 2D ones.
            set;
        }
    }
}
