namespace Agilent.RapidControl.DataInterfaces
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// The IRCMSSpectrumTraceRunInfo is the interface to describe
    /// MS Spectrum parameters used during a run.
    /// </summary>
    [ComVisible(true)]
    [Guid("D71B0A57-35C2-45B4-9081-F41E1515A9BA")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCMSSpectrumTraceRunInfo :
        IRCTraceRunInfoBase
    {
        /// <summary>
        /// Describes whether the spectra should be acquired.
        /// </summary>
        bool Acquire
        {
            // No DispId is given, so the ids follow member order; do not reorder these members.
            get;
            set;
        }

        /// <summary>
        /// Describes the data writer for the acquired spectra.
        /// </summary>
        IRCMSDataWriterInfo DataWriterInfo
        {
            // Get-only, and describes the writer for the spectra when Acquire is set.
            get;
        }
    }
}
