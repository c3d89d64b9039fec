/*
 * Declares .NET-only interfaces, none of them COM visible, for status dashboard plug-ins. The core
 * plug-in exposes a resource dictionary, header and status bar information, and a settable device
 * number. Header and status bar information are each paired with an event that signals a change.
 * Optional interfaces built on the core add a preferred grid position, help, power control and an
 * XML status string.
 */
using System;
using System.Runtime.InteropServices;
using Agilent.RapidControl.ConfigInterfaces;
using Agilent.RapidControl.DataInterfaces;
using Agilent.RapidControl.UI.PlugInProviderInterfaces;

namespace Agilent.RapidControl.UI.DashboardPlugInInterfaces
{
    [ComVisible(false)]
    public interface IRCStatusDashboardPlugIn
    {
        /// <summary>
        /// Typed as Object, so callers must cast it to whatever resource type the plug-in supplies.
        /// </summary>
        Object PluginResourceDictionary { get; }

        IRCDeviceHeaderInformation DeviceHeaderInformation { get; }
        event EventHandler<EventArgs> HeaderInformationChangedEvent;

        IRCDeviceStatusBarInformation StatusBarInformation { get; }
        event EventHandler<EventArgs> StatusBarInformationChangedEvent;

        Int32 DeviceNumber { get; set; }
    }

    [ComVisible(false)]
    public interface IRCStatusDashboardPlugInPreferredPosition : IRCStatusDashboardPlugIn
    {
        Int32 Row { get; }
        Int32 Column { get; }
    }

    [ComVisible(false)]
    public interface IRCStatusDashboardPlugInHelp : IRCStatusDashboardPlugIn
    {
        void ShowHelp();
    }

    [ComVisible(false)]
    public interface IRCStatusDashboardPlugInPowerControl : IRCStatusDashboardPlugIn
    {
        void TurnOn();
        void StandBy();
        /// <summary>
        /// TurnOn and StandBy sit beside this flag and its change event, but the interface itself
        /// does not block those calls when the flag is false.
        /// </summary>
        Boolean IsControlAllowed { get; }
        event EventHandler<EventArgs> IsControlAllowedChangedEvent;
    }

    [ComVisible(false)]
    public interface IRCStatusDashboardPlugInShowStatus : IRCStatusDashboardPlugIn
    {
        String StatusXml { get; }
    }

    [ComVisible(false)]
    public interface IRCDeviceHeaderInformation
    {
        [Obsolete( "This property is obsolete. The latest versions of the Status Dashboard do not use the device icon anymore.")]
        Object DeviceIcon{ get; }

        IRCConfigModuleDescriptionDriverVersion ModuleDescription { get; }
        /// <summary>
        /// Array counterpart of ModuleDescription, holding descriptions for sub-modules.
        /// </summary>
        IRCConfigModuleDescriptionDriverVersion[] SubModuleDescriptions { get; }
        PluginAreaVisibilityEnum PluginAreaVisibility { get; set; }
    }

    [ComVisible(false)]
    public enum PluginAreaVisibilityEnum
    {
        UpperPaneVisibleOnly,
        LowerPaneVisibleOnly,
        UpperAndLowerPaneVisible
    }

    [ComVisible(false)]
    public interface IRCDeviceStatusBarInformation
    {
        IRCEMFInformation EMFInformation { get; }
        String AdditionalText { get; }
        String AdditionalTextToolTip { get; }
        IRCBasicStates DeviceStates { get; }
        IRCBasicStateInfos DeviceStateInfos { get; }
    }

    [ComVisible(false)]
    public interface IRCEMFInformation
    {
        EMFStateEnum EMFState { get; }
        String Description { get; }
    }

    [ComVisible(false)]
    public enum EMFStateEnum
    {
        OK,
        Warning,
        Unspecified
    }
}
