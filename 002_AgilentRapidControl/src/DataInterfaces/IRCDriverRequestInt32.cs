using System;
using System.Runtime.InteropServices;

namespace Agilent.RapidControl.DataInterfaces
{
    /// <summary>
    /// Int32 form of the driver request; RequestValue takes DispId 2 so that it follows the base
    /// members.
    /// </summary>
    [ComVisible(true)]
    [Guid("4BABCDE1-8BF5-40a6-AF79-1519F0D9A226")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCDriverRequestInt32 : IRCDriverRequest
    {
        /// <summary>
        /// The RequestValue is the actual value the driver
        /// wants the application to set.  After the application sets this value
        /// the driver MUST read the ReturnValue before beginning to read this value.
        /// </summary>
        [DispId(2)]
        int RequestValue
        {
            // Read ReturnValue first, because it tells the driver how the application handled this
            // value.
            get;
            set;
        }
    }
}
