/*
 * Declares the COM contract for pretreatment UI components, with the same base, control,
 * modify-state and resolution layering as the method UI interfaces. The base takes configuration
 * and pretreatment settings as XML, returns the edited settings and validates them. Events sit in
 * separate interfaces that are not COM visible.
 */
using Agilent.RapidControl.DataInterfaces;
using System;
using System.Runtime.InteropServices;
using Agilent.RapidControl.Types;

namespace Agilent.RapidControl.UI.PretreatInterfaces
{
    [ComVisible(true)]
    [Guid("240A5280-1815-4dea-8376-212020F3AB51")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCUIPretreatBase : IRCIFBase, IRCUIPretreatBaseEvents
    {
        void SetConfigSettings(String xmlConfigSettings);
        void SetPretreatSettings(String xmlPretreatSettings);
        void GetPretreatSettings(out String xmlPretreatSettings);
        bool ValidatePretreatSettings();
        void ShowHelp();
    }

    [ComVisible(false)]
    public interface IRCUIPretreatBaseEvents : IRCIFBase
    {
        event DriverRequestEventHandler DriverRequest;
        event LogEntryEventHandler LogEntry;
    }

    [ComVisible(true)]
    [Guid("65F3E7D1-F2ED-4b68-9C12-80D994CABD13")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCUIPretreatControl : IRCUIPretreatBase, IRCUIPretreatControlEvents
    {
        /// <summary>
        /// Unlike the method and status UI versions, this SetDeviceStatus returns a bool, so the
        /// caller gets a result back from the status update.
        /// </summary>
        bool SetDeviceStatus(String xmlStatus);
        void ReturnedRequestResponse(String xmlResponse);
    }

    [ComVisible(false)]
    public interface IRCUIPretreatControlEvents : IRCIFBase
    {
        event DirectControlEventHandler DirectControl;
        event RequestResponseEventHandler RequestResponse;
    }

    [ComVisible(true)]
    [Guid("EA7F68D4-D463-4f54-94AC-9CAD50985B58")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCUIPretreatModifyState : IRCUIPretreatBase, IRCUIPretreatModifyStateEvents
    {
        bool IsDirty();
        void SetReadOnlyMode(bool readOnly);
    }

    [ComVisible(false)]
    public interface IRCUIPretreatModifyStateEvents : IRCIFBase
    {
        event DirtyEventHandler DirtyEvent;
    }

    [ComVisible(true)]
    [Guid("0020FF0D-42BE-4a65-8808-73BC3996310D")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCUIPretreatResolution : IRCUIPretreatBase
    {
        /// <summary>
        /// Returns nothing, so any resolved settings must be read through another member such as
        /// GetPretreatSettings.
        /// </summary>
        void ResolvePretreat(String xmlPretreatSettings);
    }
}
