namespace Agilent.RapidControl.DataInterfaces
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// The IRCInjectionInfo is the interface to describe the
    /// house array of injectors which describes what is injectable
    /// to which and what will be drawn on the graphic editor.
    /// </summary>
    [ComVisible(true)]
    [Guid("8A70CAC6-928C-4121-A05B-9DE8974B3B84")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCInjectionInfo
    {
        /// <summary>
        /// The device or driver will set the array of Injectors.
        /// Each item within the array will correspond to an injector
        /// the device supports injecting into.
        /// </summary>
        [DispId(1)]
        IRCInjectorType[] Injectors
        {
            // One entry per injector the device can inject into; the host draws the graphic editor
            // from this array.
            get;
            set;
        }
    }
}
