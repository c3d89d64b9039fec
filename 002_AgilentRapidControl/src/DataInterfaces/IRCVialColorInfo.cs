using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace Agilent.RapidControl.DataInterfaces
{
    /// <summary>
    /// The IRCVialColorInfo is the interface to allow a driver to
    /// send specific vial color information to the core software.
    /// 
    /// For device drivers to send vial color commands, they must send the commands from the
    /// SendDeviceDataDeviceStatus.
    /// </summary>
    [ComVisible(true)]
    [Guid("B7325A92-8994-46fc-87BC-BEA07E7B1677")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCVialColorInfo
    {
        /// <summary>
        /// VialName is the name of the vial were defining as part of an injection.
        /// </summary>
        [DispId(2)]
        string VialName
        {
            // Names the vial; the IDs start at 2.
            get;
            set;
        }

        /// <summary>
        /// RGBColorRed is the red color value of an RGB color.
        /// </summary>
        [DispId(3)]
        int RGBColorRed
        {
            get;
            // The type is int, so the 0-255 range is not enforced here.
            set;
        }
        /// <summary>
        /// RGBColorGreen is the green color value of an RGB color.
        /// </summary>
        [DispId(4)]
        int RGBColorGreen
        {
            get;
            // The type is int, so the 0-255 range is not enforced here.
            set;
        }
        /// <summary>
        /// RGBColorBlue is the blue color value of an RGB color.
        /// </summary>
        [DispId(5)]
        int RGBColorBlue
        {
            get;
            // The type is int, so the 0-255 range is not enforced here.
            set;
        }
    }
}
