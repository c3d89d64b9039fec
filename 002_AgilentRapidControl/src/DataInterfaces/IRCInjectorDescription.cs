namespace Agilent.RapidControl.DataInterfaces
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// The IRCInjectorDescription is the interface to
    /// describe an injector based on the supported 
    /// injection location.
    /// </summary>
    [ComVisible(true)]
    [Guid("8589AF25-6AA6-4d0c-BE81-AF47EA6897C9")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCInjectorDescription
    {
        /// <summary>
        /// The device will set the ID string to match the injector
        /// id to the Injector comboboxes of an injector.
        /// </summary>
        [DispId(1)]
        string ID
        {
            // Must match the InjectorTypeID on an IRCInjectorType so that its preferences are
            // applied to this injector.
            get;
            set;
        }

        /// <summary>
        /// The device will set the label name to be displayed within
        /// the injector comboboxes of an injector.
        /// </summary>
        [DispId(2)]
        string Name
        {
            // Display label in the injector combo boxes; ID is what is used to match.
            get;
            set;
        }

        /// <summary>
        /// The device will set the IRCInjectorDescriptionIcon to
        /// determine how this injector is represented within the
        /// graphic editor.
        /// </summary>
        [DispId(3)]
        IRCInjectorDescriptionIcon Icon
        {
            // Controls how this injector appears in the graphic editor.
            get;
            set;
        }
    }
}
