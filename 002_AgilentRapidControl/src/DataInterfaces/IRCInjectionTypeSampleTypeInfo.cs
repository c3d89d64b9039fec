using System;
using System.Runtime.InteropServices;

namespace Agilent.RapidControl.DataInterfaces
{
    /// <summary>
    /// Adds the sample type from a programmable injector; both members are get-only.
    /// </summary>
    [ComVisible(true)]
    [Guid("95438249-CC5C-4BA6-BCFE-466EAB6D92F2")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCInjectionTypeSampleTypeInfo : IRCInjectionType
    {
        /// <summary>
        /// The SampleType indicates the IRCInjectionTypeSampleName type as indicated in the 
        /// programmable injector.
        /// </summary>
        [DispId(1)]
        string SampleType
        {
            // Meaningful only when SampleTypeSpecified is true.
            get;
        }

        /// <summary>
        /// SampleTypeSpecified indicates if the SampleType
        /// was specified by the user in the Rapid Control Methods 
        /// injection information for the programmable injector.
        /// </summary>
        [DispId(2)]
        bool SampleTypeSpecified
        {
            // False means the user entered no sample type in the method's injection information.
            get;
        }
    }
}
