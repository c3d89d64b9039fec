/*
 * Event contract through which driver data is requested, stored and unlocked by ID. The request
 * handler fills in the data and an int cookie by ref. Store and unlock take a cookie by value, so
 * the cookie set on request can be passed to those later calls.
 */
using System.Runtime.InteropServices;
using Agilent.RapidControl.DataInterfaces;

namespace Agilent.RapidControl.DriverStorageInterfaces
{
    /// <summary>
    /// The ref parameters let the handler hand back the data and the cookie to whoever raised the
    /// event.
    /// </summary>
    [ComVisible(false)]
    public delegate void RequestDriverDataEventHandler(string ID, IRCDriverDataOptions options, ref IRCDriverData data, ref int cookie);
    [ComVisible(false)]
    public delegate void StoreDriverDataEventHandler(string ID, IRCDriverDataOptions options, IRCDriverData data, int cookie);
    [ComVisible(false)]
    public delegate void UnlockDriverDataEventHandler(string ID, IRCDriverDataOptions options, int cookie);

    [ComVisible(true)]
    [Guid("D57BECD4-B0AD-4552-B355-62F45F71A531")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCDriverDataEventsIF : IRCIFBase
    {
        event RequestDriverDataEventHandler RequestDriverData;

        event StoreDriverDataEventHandler StoreDriverData;

        event UnlockDriverDataEventHandler UnlockDriverData;
    }
}
