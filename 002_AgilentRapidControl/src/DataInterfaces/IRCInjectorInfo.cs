using System;
using System.Runtime.InteropServices;

namespace Agilent.RapidControl.DataInterfaces
{
    /// <summary>
    /// The IRCInjectorInfo interface is the object that the driver can
    /// send the core software to describe the injection locations their
    /// device supports.
    /// </summary>
    [ComVisible(true)]
    [Guid("2D564020-C1B6-4c79-BB91-1FEB8F0EE51B")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCInjectorInfo
    {
        /// <summary>
        /// Each entry describes one injection location the device supports.
        /// </summary>
        [DispId(1)]
        IRCInjectLocationType[] InjectLocation
        {
            get;
            set;
        }
    }
}
