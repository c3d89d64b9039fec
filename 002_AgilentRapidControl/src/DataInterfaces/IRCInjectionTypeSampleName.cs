namespace Agilent.RapidControl.DataInterfaces
{
    using System;
    using System.Linq;
    using System.Runtime.InteropServices;

    /// <summary>
    /// This interface inherits from the IRCInjectionType and
    /// also describes the name of the sample.  
    /// 
    /// This is applicable in the SampleID functionality.
    /// </summary>
    [ComVisible(true)]
    [Guid("92328171-3087-4513-AA35-EC683728E282")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCInjectionTypeSampleName :
        IRCInjectionType
    {
        /// <summary>
        /// The Driver will set the SampleName value.
        /// The SampleName will describe the identity of the sample name
        /// to match with within SampleIdentification functionality. 
        /// </summary>
        [DispId(1)]
        string SampleName
        {
            // The identity that sample identification matches against, alongside SampleID from the
            // base interface.
            get;
            set;
        }
    }
}
