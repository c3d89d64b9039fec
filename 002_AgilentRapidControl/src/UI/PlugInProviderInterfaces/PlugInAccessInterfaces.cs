/*
 * Declares interfaces for providers that supply status dashboard plug-ins. The COM-visible
 * provider interfaces take device status and request responses together with a device number.
 * Unified control events, runtime and action change events, and direct plug-in access stay .NET
 * only. Through the access interface a host fetches plug-in instances with GetPlugIns and reads
 * provider-wide basic states, with BasicStatesChangedEvent signaling updates.
 */
using Agilent.RapidControl.ComponentProvider;
using Agilent.RapidControl.ConfigInterfaces;
using System;
using System.Runtime.InteropServices;
using Agilent.RapidControl.Types;
using Agilent.RapidControl.UI.DashboardPlugInInterfaces;
using Agilent.RapidControl.DataInterfaces;

namespace Agilent.RapidControl.UI.PlugInProviderInterfaces
{
    [ComVisible(true)]
    [Guid("B319538C-0F99-4ac5-9974-98DA9EE631E9")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCStatusDashboardPlugInProviderBase : IRCComponentProviderBase, IRCComponentProviderBaseEvents, IRCIFBase
    {
        /// <summary>
        /// Unlike the per-UI SetDeviceStatus methods elsewhere, this one carries a device id
        /// alongside the XML.
        /// </summary>
        void SetDeviceStatus(int deviceId, String xmlStatus);
    }

    [ComVisible(true)]
    [Guid("57FD7A6F-C9D1-4dec-B938-0F8A15C9BE27")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCStatusDashboardPlugInProviderControl : IRCComponentProviderBase, IRCComponentProviderBaseEvents, IRCIFBase, IRCStatusDashboardPlugInProviderEvents
    {
        void ReturnedRequestResponse(Int32 deviceNum, String xmlResponse);
    }

    [ComVisible(false)]
    public interface IRCStatusDashboardPlugInProviderEvents : IRCIFBase
    {
        event UnifiedDirectControlEventHandler UnifiedDirectControl;
        event UnifiedRequestResponseEventHandler UnifiedRequestResponse;
    }

    [ComVisible(false)]
    public interface IRCStatusDashboardPlugInsRuntimeChanged : IRCComponentProviderBase, IRCComponentProviderBaseEvents, IRCIFBase
    {
        event EventHandler<RuntimeChangedEventArgs> RuntimeChangedEvent;
    }

    [ComVisible(false)]
    public interface IRCStatusDashboardPlugInsActionChanged : IRCComponentProviderBase, IRCComponentProviderBaseEvents, IRCIFBase
    {
        event EventHandler<ActionChangedEventArgs> ActionChangedEvent;
    }

    /// <summary>
    /// This enum and RuntimeStateEnum carry no ComVisible attribute, so the assembly default
    /// applies to them.
    /// </summary>
    public enum TimeToCompleteModeEnum
    {
        Time,
        Infinity
    }

    public enum RuntimeStateEnum
    {
        Idle,
        Active
    }

    [ComVisible(false)]
    public interface IRCStatusDashboardPlugInProviderPlugInAccess
    {
        IRCStatusDashboardPlugIn[] GetPlugIns();
        IRCStatusDashboardPlugInProviderBasicStates BasicStates { get; }
        event EventHandler<EventArgs> BasicStatesChangedEvent;
    }

    [ComVisible(false)]
    public interface IRCStatusDashboardPlugInProviderBasicStates
    {
        /// <summary>
        /// Groups the state values and their descriptive infos that the provider exposes through
        /// BasicStates.
        /// </summary>
        IRCBasicStates BasicStates { get; }
        IRCBasicStateInfos BasicStateInfos { get; }
    }
}
