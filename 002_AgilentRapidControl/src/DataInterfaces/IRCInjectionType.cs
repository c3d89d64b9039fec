namespace Agilent.RapidControl.DataInterfaces
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// The IRCInjectionType is describes a general purpose
    /// injection type that will contain information that 
    /// all injection types will contain. This interface
    /// items can be used to determine the source of the injection
    /// to handling the requirements of the injection.
    /// </summary>
    [ComVisible(true)]
    [Guid("164AF049-58CA-44c3-941B-10C90AC8A9A2")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCInjectionType
    {
        /// <summary>
        /// The Driver will set the InjectorVialType value.
        /// The InjectorVialType will describe the type of vial this injector holds.
        /// </summary>
        [DispId(1)]
        string InjectionVial
        {
            // Although the XML comment speaks of InjectorVialType, the member is named
            // InjectionVial; it describes the vial this injector holds.
            get;
            set;
        }

        /// <summary>
        /// Specifies the volume set by the user in the injection editor
        /// for this injection. 
        /// </summary>
        [DispId(2)]
        double InjectionVolume
        {
            // Valid only when VolumeSpecified is true; otherwise the value is not a user entry.
            get;
            set;
        }

        /// <summary>
        /// Identifies if the volume was specified on the injection editor or not.
        /// </summary>
        [DispId(3)]
        bool VolumeSpecified
        {
            get;
            // Check this before using InjectionVolume, since a zero volume alone does not show
            // that nothing was entered.
            set;
        }

        /// <summary>
        /// Specifies the Sample ID configuration. 
        /// </summary>
        [DispId(4)]
        string SampleID
        {
            get;
            // Used together with SampleName when the sample identification option is on.
            set;
        }

        /// <summary>
        /// The Driver will set the OnSampleIDMismatch value.
        /// The value will describe the action expected by the diver when the
        /// Sample Identification does not match the method. 
        /// </summary>
        [DispId(5)]
        string OnSampleIDMismatch
        {
            get;
            // A free-form string naming the driver's action when the sample identification does
            // not match the method.
            set;
        }
    }
}
