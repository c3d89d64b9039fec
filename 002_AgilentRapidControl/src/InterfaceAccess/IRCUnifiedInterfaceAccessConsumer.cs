/*
 * Same as IRCInterfaceAccessConsumer, except the setter also names the device number the provider
 * is for.
 */
using System.Runtime.InteropServices;

namespace Agilent.RapidControl.InterfaceAccess
{
	[ComVisible(true)]
	[Guid("07397B8E-957A-444b-A713-2DD409CA63AF")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IRCUnifiedInterfaceAccessConsumer
	{
		void SetInterfaceAccessProvider(int deviceNum, IRCInterfaceAccessProvider interfaceAccess);
	}
}
