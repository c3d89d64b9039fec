namespace Agilent.RapidControl.DataInterfaces
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// The IRCMonitoring3DSpectra is the interface to allow a driver to
    /// send 3D spectra data.  This is used for 3D spectra monitor data
    /// injections with the ReceiveMonitorUpdate command.
    /// </summary>
    [ComVisible(true)]
    [Guid("B86921FA-8114-4665-BCC4-5D04D8CB0127")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCMonitoring3DSpectra: IRCMonitoringSpectra
    {
        /// <summary>
        /// The device will populate the Z value of the 3D spectra data.
        /// </summary>
        [DispId(1)]
        double ZValue
        {
            get;
            // The single Z coordinate shared by this whole slice of X and Y values.
            set;
        }

        /// <summary>
        /// The device will populate the array of x Values of the 3D spectra data.
        /// </summary>
        [DispId(2)]
        double[] XValues
        {
            get;
            // Paired with YValues, so the two arrays should be the same length.
            set;
        }

        /// <summary>
        /// The device will populate the array of y Values of the 3D spectra data.
        /// </summary>
        [DispId(3)]
        double[] YValues
        {
            get;
            // YValues[i] goes with XValues[i].
            set;
        }
    }
}
