/*
 * Entry point for generic items. It takes an XML configuration and returns either all items or one
 * item by identifier, each through an out parameter.
 */
using System.Runtime.InteropServices;

namespace Agilent.RapidControl.GenericInterfaces
{
    [ComVisible(true)]
    [Guid("CFCADFAE-D7CB-4378-8713-6F6BB0B1AC5D")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRCGenericIF : IRCIFBase
    {
        /// <summary>
        /// Method to set the configuration settings
        /// </summary>
        /// <param name="xmlConfig"></param>
        void SetConfigSettings(string xmlConfig);

        void GetAllItems(out IRCGenericItemBase[] genericItems);

        /// <summary>
        /// What genericItem holds for an unknown identifier is left to the implementer.
        /// </summary>
        void GetItem(string identifier, out IRCGenericItemBase genericItem);
    }
}
