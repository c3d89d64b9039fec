/*
 * A generic item that receives the device status as an XML string.
 */
using System.Runtime.InteropServices;

namespace Agilent.RapidControl.GenericInterfaces
{
	[ComVisible(true)]
	[Guid("4326F75B-FBBF-4523-9D9A-0EB2CF022573")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IRCGenericItemStatus : IRCGenericItem
	{
		void SetDeviceStatus(string xmlStatus);
	}
}
