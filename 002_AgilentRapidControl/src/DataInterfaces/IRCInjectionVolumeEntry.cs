using System;
using System.Runtime.InteropServices;

namespace Agilent.RapidControl.DataInterfaces
{
    [ComVisible(true)]
    [Guid("23C0557C-923F-4aab-86C4-1A91B2D3FB63")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCInjectionVolumeEntry
    {
        /// <summary>
        /// The driver will set the injection volume to populate
        /// the injection volume within the injection editor ui.
        /// </summary>
        [DispId(1)]
        double InjectionVolume
        {
            // Numeric volume used to fill the injection editor.
            get;
            set;
        }

        /// <summary>
        /// Provides a mechanism to display something different
        /// than the InjectionVolume. Populated by driver.
        /// </summary>
        [DispId(2)]
        string DisplayVolume
        {
            // Text shown in place of InjectionVolume; the numeric value stays the one that is
            // used.
            get;
            set;
        }
    }
}
