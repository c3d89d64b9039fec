namespace Agilent.RapidControl.DataInterfaces
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// This interface describes certain requirements applicable when the driver
    /// reads and writes IRCDriverData.
    /// </summary>
    [ComVisible(true)]
    [Guid("0A55D42F-EB47-4185-AA3B-686767F37E9D")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCDriverDataOptions
    {
        /// <summary>
        /// Driver defined the Mode.  The Mode describes whether the driver
        /// desires to just READ IDriverData or if it should also perform
        /// write operations.  
        /// </summary>
        [DispId(1)]
        EDriverDataMode Mode
        {
            // Get-only: the driver states whether it only reads DriverData or also writes it back.
            get;
        }
        /// <summary>
        /// Driver defines the Scope.  The Scope defines for which commands the
        /// IRCDriverData paramter should be filled with driver data. 
        /// </summary>
        [DispId(2)]
        EDriverDataScope Scope
        {
            // Scope decides which commands receive a filled IRCDriverData; commands outside the
            // scope should expect nothing populated.
            get;
        }


    }
}
