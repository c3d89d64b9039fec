namespace Agilent.RapidControl.DataInterfaces
{
    using System;
    using System.Linq;
    using System.Runtime.InteropServices;

    /// <summary>
    /// The IRCVialBlinkingInfo is the interface to allow a driver to
    /// send specific vial blinking information to the core software.
    /// 
    /// For device drivers to send vial blink commands, they must send the commands from the
    /// SendDeviceDataDeviceStatus.
    /// </summary>
    [ComVisible(true)]
    [Guid("B779ACAC-A418-4fe9-90E2-A75E731DDA49")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCVialBlinkingInfo
    {
        /// <summary>
        /// VialName is the name of the vial were defining as part of an injection.
        /// </summary>
        [DispId(2)]
        string VialName
        {
            // Names the vial in the sequence; the IDs start at 2.
            get;
            set;
        }

        /// <summary>
        /// This is a boolean value indicating if the vial is defined as blinking or not within the
        /// Rapid Control Sequence.
        /// </summary>
        [DispId(3)]
        bool Blinking
        {
            get;
            // True makes the vial blink in the sequence display.
            set;
        }
    }
}
