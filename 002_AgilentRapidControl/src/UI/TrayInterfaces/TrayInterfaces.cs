/*
 * Declares the tray UI interfaces, all marked obsolete. They cover a COM legend element, a base
 * interface that receives configuration, vial color, status and blinking arrays and device status,
 * and a legend extension. Events, including the vial action event, are in an interface not marked
 * COM visible. The Obsolete attributes only raise warnings, so existing implementations still
 * compile.
 */
using Agilent.RapidControl.DataInterfaces;
using System;
using System.Runtime.InteropServices;
using Agilent.RapidControl.Types;
using Agilent.RapidControl.ConfigInterfaces;

namespace Agilent.RapidControl.UI.TrayInterfaces
{
    #region TrayInterfaces

    /// <summary>Defines a legend element in the Rapid Control Tray
    /// </summary>
    [ComVisible(true)]
    [Guid("1E69C3A7-F4AA-4e13-9093-4AF9A987DADD")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [Obsolete("TrayUI has been depreciated.")]
    public interface IRCLegendElement
    {
        String ID { get; }
        String Symbol { get; }
        String Description { get; }
        String SymbolFontFamily { get; }
    }

    [ComVisible(true)]
    [Guid("33E4C24D-4B13-4aaa-9342-DA0B32D64A7A")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [Obsolete("TrayUI has been depreciated.")]
    public interface IRCUITrayBase : IRCIFBase, IRCUITrayBaseEvents
    {
        void SetConfigSettings(String xmlConfigSettings);
        /// <summary>
        /// Passed by ref as a SAFEARRAY, so the implementation may hand a different array back to
        /// the caller.
        /// </summary>
        void SetVialColor([MarshalAs(UnmanagedType.SafeArray)] ref IRCVialColorInfo[] VialInfo);
        void SetVialStatus([MarshalAs(UnmanagedType.SafeArray)] ref IRCVialStatusInfo[] vialInfo);
        void SetVialBlinking([MarshalAs(UnmanagedType.SafeArray)] ref IRCVialBlinkingInfo[] vialInfo);
        void SetDeviceStatus(String xmlStatus);
        void ShowHelp();
    }

    [ComVisible(false)]
    [Obsolete("TrayUI has been depreciated.")]
    public interface IRCUITrayBaseEvents : IRCIFBase
    {
        event DriverRequestEventHandler DriverRequest;
        event LogEntryEventHandler LogEntry;
        event VialActionEventHandler VialAction;
    }

    [ComVisible(true)]
    [Guid("2D4E0474-7B79-42dd-B216-F0AB6FF5464C")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [Obsolete("TrayUI has been depreciated.")]
    public interface IRCUITrayLegend : IRCUITrayBase, IRCUITrayBaseEvents
    {
        /// <summary>
        /// Unlike the vial setters in the base interface, these arrays are passed by value, so
        /// replacing the array reference does not reach the caller.
        /// </summary>
        void SetLegend([MarshalAs(UnmanagedType.SafeArray)] IRCLegendElement[] legendInfo);
        void SetVialSymbol([MarshalAs(UnmanagedType.SafeArray)] IRCVialSymbolInfo[] vialInfo);
    }
    #endregion
}
