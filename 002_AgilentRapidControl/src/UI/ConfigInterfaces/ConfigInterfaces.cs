/*
 * Declares the COM contract for configuration UI components. The base interface takes and returns
 * configuration settings and connection info, and the control and modify-state interfaces extend
 * it. Events sit in separate interfaces marked not COM visible, which the COM interfaces inherit,
 * so the event declarations stay outside the Guid-bound interfaces.
 */
using Agilent.RapidControl.DataInterfaces;
using System;
using System.Runtime.InteropServices;
using Agilent.RapidControl.Types;

namespace Agilent.RapidControl.UI.ConfigInterfaces
{
    [ComVisible(true)]
    [Guid("927A6040-3DDB-44a1-8E86-866BFB0B4B7B")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCUIConfigBase : IRCIFBase, IRCUIConfigBaseEvents
    {
        void SetConfigSettings(String xmlConfigSettings);
        /// <summary>
        /// Returns the XML through an out parameter rather than as the return value, like the other
        /// getters here.
        /// </summary>
        void GetConfigSettings(out String xmlConfigSettings);
        bool ValidateConfigSettings();
        void ShowHelp();

        void SetConnectionInfo(IRCConnectionInfo connectionInfo);
        void GetConnectionInfo(out IRCConnectionInfo connectionInfo);
    }

    [ComVisible(false)]
    public interface IRCUIConfigBaseEvents : IRCIFBase
    {
        event DriverRequestEventHandler DriverRequest;
        event LogEntryEventHandler LogEntry;
    }
        
    [ComVisible(true)]
    [Guid("5D6E6D9A-5B92-43c9-894C-9EEF60E7E929")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCUIConfigControl : IRCUIConfigBase, IRCUIConfigControlEvents
    {
        /// <summary>
        /// Receives an XML response; nothing in the interface links it to a particular
        /// RequestResponse event raised earlier.
        /// </summary>
        void ReturnedRequestResponse(String xmlResponse);
    }

    [ComVisible(false)]
    public interface IRCUIConfigControlEvents : IRCIFBase
    {
        event DirectControlEventHandler DirectControl;
        event RequestResponseEventHandler RequestResponse;
    }

    [ComVisible(true)]
    [Guid("E3948364-EB3E-44a8-9A93-8F89E750A04F")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCUIConfigModifyState : IRCUIConfigBase, IRCUIConfigModifyStateEvents
    {
        bool IsDirty();
        void SetReadOnlyMode(bool readOnly);
    }

    [ComVisible(false)]
    public interface IRCUIConfigModifyStateEvents : IRCIFBase
    {
        event DirtyEventHandler DirtyEvent;
    }
}
