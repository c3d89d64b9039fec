/*
 * Declares the COM contract for method editing UI components, which take configuration and method
 * settings as XML, return the edited settings and validate them. Control, modify-state and
 * resolution interfaces extend the base, and events live in separate interfaces not marked COM
 * visible. The layering mirrors the configuration and pretreatment UI contracts, with an extra
 * expected-trace event and a device status setter.
 */
using Agilent.RapidControl.DataInterfaces;
using System;
using System.Runtime.InteropServices;
using Agilent.RapidControl.ConfigInterfaces;
using Agilent.RapidControl.Types;

namespace Agilent.RapidControl.UI.MethodInterfaces
{
    [ComVisible(true)]
    [Guid("1049EED9-4B16-4b17-8200-A23D943E6B4D")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCUIMethodBase : IRCIFBase, IRCUIMethodBaseEvents
    {
        /// <summary>
        /// The method UI receives configuration XML here but has no getter for it, only for method
        /// settings.
        /// </summary>
        void SetConfigSettings(String xmlConfigSettings);
        void SetMethodSettings(String xmlMethodSettings);
        void GetMethodSettings(out String xmlMethodSettings);
        bool ValidateMethodSettings();
        void ShowHelp();

        [Obsolete("This method is obsolete.")]
        void ActivateTab(int deviceType, int data);
    }

    [ComVisible(false)]
    public interface IRCUIMethodBaseEvents : IRCIFBase
    {
        event DriverRequestEventHandler DriverRequest;
        event LogEntryEventHandler LogEntry;
        event UpdateExpectedTraceEventHandler UpdateExpectedTrace;
    }
    
    [ComVisible(true)]
    [Guid("032B2E37-F2FD-4065-8699-F0C38BAD1CCB")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCUIMethodControl : IRCUIMethodBase, IRCUIMethodControlEvents
    {
        void SetDeviceStatus(String xmlStatus);
        void ReturnedRequestResponse(String xmlResponse);
    }

    [ComVisible(false)]
    public interface IRCUIMethodControlEvents : IRCIFBase
    {
        event DirectControlEventHandler DirectControl;
        event RequestResponseEventHandler RequestResponse;
    }

    [ComVisible(true)]
    [Guid("7F4E5D9D-E95C-4a6d-9703-B55A49655BF6")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCUIMethodModifyState : IRCUIMethodBase, IRCUIMethodModifyStateEvents
    {
        bool IsDirty();
        void SetReadOnlyMode(bool readOnly);
    }

    [ComVisible(false)]
    public interface IRCUIMethodModifyStateEvents : IRCIFBase
    {
        event DirtyEventHandler DirtyEvent;
    }

    [ComVisible(true)]
    [Guid("45C39A58-198C-443b-9FED-ADF6A38C4AC8")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCUIMethodResolution : IRCUIMethodBase
    {
        /// <summary>
        /// Returns nothing, so any resolved result has to be read through another member.
        /// </summary>
        void ResolveMethod(String xmlMethodSettings);
    }
}
