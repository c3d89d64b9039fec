using System;
using System.Runtime.InteropServices;

namespace Agilent.RapidControl.DataInterfaces
{
    /// <summary>
    /// String form of the driver request; RequestValue takes DispId 2 so that it follows the base
    /// members.
    /// </summary>
    [ComVisible(true)]
    [Guid("2B3BA6BC-9B7F-490a-B35B-BF890B966253")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCDriverRequestString : IRCDriverRequest
    {
        /// <summary>
        /// The RequestValue is the actual value the driver
        /// wants the application to set.  After the application sets this value
        /// the driver MUST read the ReturnValue before beginning to read this value.
        /// </summary>
        [DispId(2)]
        string RequestValue
        {
            // Read ReturnValue first, because it tells the driver how the application handled this
            // value.
            get;
            set;
        }
    }
}
