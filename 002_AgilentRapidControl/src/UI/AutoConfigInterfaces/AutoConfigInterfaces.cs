/*
 * Declares COM-visible dual interfaces for auto-configuration UI components. One returns
 * auto-configuration info as XML and validates it, and a derived interface adds
 * UsingCombinedConfigUI. A separate post-auto-configuration interface exchanges device identifiers
 * and settings as string arrays. Each interface has a fixed Guid, so COM clients depend on its
 * member order and signatures staying unchanged.
 */
using Agilent.RapidControl.DataInterfaces;
using System;
using System.Runtime.InteropServices;
using Agilent.RapidControl.Types;
using Agilent.RapidControl.ConfigInterfaces;

namespace Agilent.RapidControl.UI.AutoConfigInterfaces
{
    [ComVisible(true)]
    [Guid("286495F4-92D1-44ce-B007-EEB65B0C9A5C")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCUIAutoConfig : IRCIFBase
    {
        void GetAutoConfigInfo(out String xmlAutoConfigInfo);
        bool ValidateAutoConfigInfo();
       
        void GetConnectionInfo(out IRCConnectionInfo connectionInfo);
        void ShowHelp();
       
    }
    [ComVisible(true)]
    [Guid("E49E2420-4ABD-4b2b-9169-0D8F4A71D72D")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCUIAutoConfigCombined : IRCUIAutoConfig
    { 
        void UsingCombinedConfigUI();
    }
     
    [ComVisible(true)]
    [Guid("6B92CA28-0B22-4661-8DEB-8F46BF2A7ADC")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCUIPostAutoConfig : IRCIFBase
    {
        /// <summary>
        /// Both arrays are marshaled as COM SAFEARRAYs, and nothing here ties their lengths
        /// together.
        /// </summary>
        void GetDeviceInformation([MarshalAs(UnmanagedType.SafeArray)] out String[] deviceID,
            [MarshalAs(UnmanagedType.SafeArray)]out String[] autoConfigSettings);

        void SetDeviceInformation([MarshalAs(UnmanagedType.SafeArray)] String[] deviceID,
            [MarshalAs(UnmanagedType.SafeArray)] String[] autoConfigSettings);
             
        void ShowHelp();
        
    }
}
