/*
 * Declares a COM-callable provider that returns an IRCResources object for a string identifier
 * through an out parameter, plus a .NET-only interface that exposes a Changed event.
 */
using System;
using System.Runtime.InteropServices;

namespace Agilent.RapidControl.ResourceInterfaces
{
    #region IRCResourcesProvider

    [Guid("519D7065-9B2D-4e46-8B55-F5B4CBF698C5")]
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCResourcesProvider
    {
        void GetResourceInterface(string identifier, out IRCResources resources);
    }
    #endregion

    #region IRCResourcesChangedEvent
    [ComVisible(false)]
    public interface IRCResourcesChangedEvent
    {
        event Agilent.RapidControl.GenericInterfaces.ObjectChangedEventHandler Changed;
    }
    #endregion
}
