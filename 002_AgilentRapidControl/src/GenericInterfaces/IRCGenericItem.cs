/*
 * Base data for a generic item: identifier, name, description, whether it shows a check mark,
 * whether it is enabled, and a Changed event.
 */
using System.Runtime.InteropServices;

namespace Agilent.RapidControl.GenericInterfaces
{
	[ComVisible(true)]
	[Guid("FE80D6B2-F3CA-4b66-ADA1-96FCB9F296CA")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IRCGenericItem : IRCGenericItemBase, IRCGenericItemObjectChangedEvent
	{
		string ID { get; }
		string Name { get; }
		string Description { get; }
		bool IsCheckStyleItem { get; }
		bool Enabled { get; }
	}
}
