using System;
using System.Runtime.InteropServices;

namespace Agilent.RapidControl.DataInterfaces
{
    /// <summary>
    /// Double form of the driver request; RequestValue takes DispId 2 so that it follows the base
    /// members.
    /// </summary>
    [ComVisible(true)]
    [Guid("5305C6D6-2CF2-4e8d-BD13-B4294D36ED50")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCDriverRequestDouble : IRCDriverRequest
    {
        /// <summary>
        /// The RequestValue is the actual value the driver
        /// wants the application to set.  After the application sets this value
        /// the driver MUST read the ReturnValue before beginning to read this value.
        /// </summary>
        [DispId(2)]
        double RequestValue
        {
            // Read ReturnValue first, because it tells the driver how the application handled this
            // value.
            get;
            set;
        }
    }
}
