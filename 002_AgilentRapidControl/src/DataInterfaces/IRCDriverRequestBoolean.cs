using System;
using System.Runtime.InteropServices;

namespace Agilent.RapidControl.DataInterfaces
{
    /// <summary>
    /// Boolean form of the driver request; RequestValue takes DispId 2 so that it follows the base
    /// members.
    /// </summary>
    [ComVisible(true)]
    [Guid("7473D240-8692-423e-9289-C4C44131A257")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCDriverRequestBoolean : IRCDriverRequest
    {
        /// <summary>
        /// The RequestValue is the actual value the driver
        /// wants the application to set.  After the application sets this value
        /// the driver MUST read the ReturnValue before beginning to read this value.
        /// </summary>
        [DispId(2)]
        bool RequestValue 
        {
            // Read ReturnValue first, because it tells the driver how the application handled this
            // value.
            get;
            set;
        }
    }
}
