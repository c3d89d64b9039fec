namespace Agilent.RapidControl.DataInterfaces
{
    using System.Linq;
    using System.Runtime.InteropServices;
    
    /// <summary>
    /// IRCDriverData is used to pass data from the consuming application
    /// to a driver at various points.
    /// </summary>
    [ComVisible(true)]
    [Guid("EBB0DB23-0852-4638-A041-71A1BA625EEC")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCDriverData
    {
        /// <summary>
        /// DriverData represents the driver data to be passed to the driver.
        /// During ConfigureDevice, the data is loaded prior to calling the driver.
        /// During IdentifyDevice, the data is loaded prior to calling the driver.
        /// During RefreshDevice, the data is loaded prior to calling the driver.
        /// During InitializeDevice, the data is loaded prior to calling the driver.
        /// During StartRun, when loaded from a method, the data is loaded prior to calling the driver.  
        /// </summary>
        [DispId(1)]
        string DriverData
        {
            // A string payload that the host only carries; its format belongs to the driver.
            get;
            // The host loads this value before each listed call, so a driver should read it inside
            // the call and not cache it from an earlier one.
            set;
        }
    }
}
