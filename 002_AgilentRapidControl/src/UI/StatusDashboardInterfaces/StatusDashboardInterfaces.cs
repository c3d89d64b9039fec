/*
 * Declares the dashboard host interfaces: a COM one that receives plug-in providers and plug-in
 * positions, and a .NET extension that reads and writes the layout as a string. By their names,
 * BeginConfiguration and EndConfiguration bracket the setup, but nothing here enforces that order.
 */
using System;
using System.Runtime.InteropServices;
using Agilent.RapidControl.UI.PlugInProviderInterfaces;
using Agilent.RapidControl.Types;
using Agilent.RapidControl.DataInterfaces;

namespace Agilent.RapidControl.UI.StatusDashboardInterfaces
{
    [ComVisible(true)]
    [Guid("196E0ECF-E4C5-4912-9870-8311D7069B52")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCStatusDashboard : IRCIFBase
    {
        void BeginConfiguration();

        void EndConfiguration();

        void SetPlugInProviders(IRCStatusDashboardPlugInProviderBase[] plugInProviders);

        void SetPlugInPosition(Int32 deviceId, Int32 row, Int32 col);
    }

    public interface IRCStatusDashboardLayout : IRCStatusDashboard
    {
        String GetLayout();

        void SetLayout(String layout);
    }
}
