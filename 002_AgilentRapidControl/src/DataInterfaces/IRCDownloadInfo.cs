namespace Agilent.RapidControl.DataInterfaces
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// IRCDownloadInfo is a mechanism to describe download only information and/or 
    /// injection information.
    /// </summary>
    [ComVisible(true)]
    [Guid("5BEDA039-7B89-4d3d-92AD-0A8543BB3312")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCDownloadInfo : IRCIFBase
    {
        /// <summary>
        /// DownloadOnly indicates that this method was created on a remote instrument
        /// and should be downloaded only and only injectable through the Rapid Control remote control.
        /// </summary>
        [DispId(1)]
        bool DownloadOnly
        {
            // When true, the method can be injected only through the remote control path, not from
            // a local run.
            get; set;
        }

        /// <summary>
        /// InjectionLocation defines a vendor specific injection location on
        /// the module.
        /// </summary>
        [DispId(2)]
        string InjectionLocation
        {
            // The format is vendor specific, so the host passes it through without interpreting
            // it.
            get; set;
        }
    }
}
