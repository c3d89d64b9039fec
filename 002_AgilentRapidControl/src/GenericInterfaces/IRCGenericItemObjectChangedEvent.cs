/*
 * Parameterless change notification, so listeners must query the item again to learn what changed.
 */
using System.Runtime.InteropServices;

namespace Agilent.RapidControl.GenericInterfaces
{
	public delegate void ObjectChangedEventHandler();

	[ComVisible(false)]
	public interface IRCGenericItemObjectChangedEvent
	{
		event ObjectChangedEventHandler Changed;
	}
}
