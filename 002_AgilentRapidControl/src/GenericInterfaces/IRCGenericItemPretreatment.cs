/*
 * A generic item that accepts pretreatment settings as an XML string.
 */
using System.Runtime.InteropServices;

namespace Agilent.RapidControl.GenericInterfaces
{
	[ComVisible(true)]
	[Guid("2CC79368-3AD7-45b1-B208-99EFD7840CD4")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IRCGenericItemPretreatment : IRCGenericItem
	{
		void SetPretreatmentSettings(string xmlPretreatmentSettings);
	}
}
