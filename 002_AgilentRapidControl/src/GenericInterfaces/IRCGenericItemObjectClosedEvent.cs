/*
 * Adds a Close event, raised through the parameterless CloseEventHandler.
 */
using System.Runtime.InteropServices;

namespace Agilent.RapidControl.GenericInterfaces
{
	[ComVisible(false)]
	public interface IRCGenericItemObjectClosedEvent
	{
		event CloseEventHandler Close;
	}
}
