/*
 * Declares the COM contract for status display UI components. They receive configuration and
 * device status as XML but, unlike the config and method UIs, have no settings getter or
 * validator. A control interface adds a request-response return path, and its events are kept in
 * an interface not marked COM visible.
 */
using Agilent.RapidControl.DataInterfaces;
using System;
using System.Runtime.InteropServices;
using Agilent.RapidControl.Types;
using Agilent.RapidControl.ConfigInterfaces;

namespace Agilent.RapidControl.UI.StatusInterfaces
{
    [ComVisible(true)]
    [Guid("341BC13B-94F8-4e59-A0A5-69070737EF8A")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCUIStatusBase : IRCIFBase, IRCUIStatusBaseEvents
    {
        void SetConfigSettings(String xmlConfigSettings);
        void SetDeviceStatus(String xmlStatus);
        void ShowHelp();
    }

    [ComVisible(false)]
    public interface IRCUIStatusBaseEvents : IRCIFBase
    {
        event DriverRequestEventHandler DriverRequest;
        event LogEntryEventHandler LogEntry;
    }
    
    [ComVisible(true)]
    [Guid("7AEC7195-3CE5-4409-89D1-DACC84C1DB65")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCUIStatusControl : IRCUIStatusBase, IRCUIStatusControlEvents
    {
        /// <summary>
        /// Receives the XML answer to a request raised through the RequestResponse event.
        /// </summary>
        void ReturnedRequestResponse(String xmlResponse);
    }

    [ComVisible(false)]
    public interface IRCUIStatusControlEvents : IRCIFBase
    {
        event DirectControlEventHandler DirectControl;
        event RequestResponseEventHandler RequestResponse;
    }
}
