namespace Agilent.RapidControl.DataInterfaces
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// The IRCInjectorType is the interface to assocate an Injector
    /// description with its Injection info.
    /// </summary>
    [ComVisible(true)]
    [Guid("AE72949D-2F7C-4199-B092-875636BE34FB")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCInjectorType
    {
        /// <summary>
        /// The device will set the InjectorTypeID to match with
        /// a particular IRCInjectorDescription in order to set the
        /// preferences for that particular injector.
        /// </summary>
        [DispId(1)]
        string InjectorTypeID
        {
            // Ties this entry to the IRCInjectorDescription that has the same ID.
            get;
            set;
        }

        /// <summary>
        /// The device will set the IRCInjectionType object to describe
        /// what the device wants to inject.
        /// </summary>
        [DispId(2)]
        IRCInjectionType Injection
        {
            // The injection the device currently wants.
            get;
            set;
        }

        /// <summary>
        /// The device will set the IRCInjectionType object to describe
        /// what the device wants to drag and drop next to inject.
        /// </summary>
        [DispId(3)]
        IRCInjectionType NextInjection
        {
            // The injection the device offers to drag and drop next.
            get;
            set;
        }
    }
}
