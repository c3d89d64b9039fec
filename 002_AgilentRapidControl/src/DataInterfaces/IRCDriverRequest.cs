using System;
using System.Runtime.InteropServices;

namespace Agilent.RapidControl.DataInterfaces
{
    /// <summary>
    /// Base of a request from a driver to the application; the typed subinterfaces add RequestValue
    /// at DispId 2 after the two members here at 0 and 1.
    /// </summary>
    [ComVisible(true)]
    [Guid("945E141D-3C36-4631-A1F6-94A609651D7A")]    
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCDriverRequest
    {
        /// <summary>
        /// Identifier defines the "name" of the return value.
        /// This Identifier should be recognized by the driver,
        /// such that it can read the ReturnValue.
        /// </summary>
        [DispId(0)]
        string Identifier
        {
            // Only a driver that recognises this name can interpret the ReturnValue that goes with
            // it.
            get;
            set;
        }

        /// <summary>
        /// ReturnValue tells the driver in what manner the
        /// RequestValue property was acted on.
        /// </summary>
        [DispId(1)]
        EDriverRequestReturnValue ReturnValue
        {
            // Set by the application once it has acted on RequestValue; the driver reads this
            // before it reads RequestValue.
            get;
            set;
        }
    }
}
