/*
 * Implemented by components that are given an IRCInterfaceAccessProvider through a single setter.
 */
using System.Runtime.InteropServices;

namespace Agilent.RapidControl.InterfaceAccess
{
	[ComVisible(true)]
	[Guid("2FB817A9-A136-4c0c-A1AE-59BC675E3C47")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IRCInterfaceAccessConsumer
	{
		void SetInterfaceAccessProvider(IRCInterfaceAccessProvider interfaceAccess);
	}
}
