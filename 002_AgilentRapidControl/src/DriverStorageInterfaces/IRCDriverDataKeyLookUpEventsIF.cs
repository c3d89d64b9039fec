/*
 * Adds a key lookup to the driver data events. The handler gets a search filter and sets the
 * matched-key array through the ref parameter.
 */
using System.Runtime.InteropServices;

namespace Agilent.RapidControl.DriverStorageInterfaces
{
    [ComVisible(false)]
    public delegate void DriverDataKeyLookUpEventHandler(string searchFilter, ref string[] matchedKeys);

    [ComVisible(true)]
    [Guid("2C4B9A96-CCBB-4C8A-B06D-FF29DA9F7161")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCDriverDataKeyLookUpEventsIF : IRCDriverDataEventsIF
    {
        /// <summary>
        /// The handler's replacement array reaches the raiser because the parameter is passed by
        /// ref.
        /// </summary>
        event DriverDataKeyLookUpEventHandler DriverDataKeyLookUpEvent;
    }
}
