using System.Runtime.InteropServices;

namespace Agilent.RapidControl.ControlInterfaces
{
    /// <summary>
    /// Provides mass spec data events.
    /// </summary>
    [ComVisible(false)]
    public interface IRCControlIFMassSpecData : IRCControlIFBase
    {
        /// <summary>
        /// Mass spec data event. This interface is not visible to COM, so only managed code can
        /// receive it.
        /// </summary>
        event MassSpecDataEventHandler MassSpecData;
    }
}
