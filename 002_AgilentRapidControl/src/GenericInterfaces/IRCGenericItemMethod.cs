/*
 * A generic item that accepts method settings as an XML string.
 */
using System.Runtime.InteropServices;

namespace Agilent.RapidControl.GenericInterfaces
{
	[ComVisible(true)]
	[Guid("82A64FE7-125D-427c-ACC9-73E9B28D2090")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IRCGenericItemMethod : IRCGenericItem
	{
		void SetMethodSettings(string xmlMethodSettings);
	}
}
