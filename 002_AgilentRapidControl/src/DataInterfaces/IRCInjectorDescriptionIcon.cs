namespace Agilent.RapidControl.DataInterfaces
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// The IRCInjectorDescriptionIcon is the interface to
    /// determine the look of the icon for an injection location.
    /// </summary>
    [ComVisible(true)]
    [Guid("B2CCBE51-E99F-4894-81EA-09A407DEA91F")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCInjectorDescriptionIcon
    {
        /// <summary>
        /// The device will set the location of the source
        /// of the icon, it can be a source of a file or
        /// a .dll, .exe, etc.
        /// </summary>
        [DispId(1)]
        string Source
        {
            // A file path or a module such as a .dll or .exe that holds the icon resources.
            get;
            set;
        }

        /// <summary>
        /// The device will set the 0-based index to indicate which 
        /// icon within the source it wants to use.
        /// </summary>
        [DispId(2)]
        int Index
        {
            // Zero-based, so the first icon in Source is index 0.
            get;
            set;
        }
    }
}
