/*
 * A generic item that holds child items, so items can form a tree.
 */
using System.Runtime.InteropServices;

namespace Agilent.RapidControl.GenericInterfaces
{
	[ComVisible(true)]
	[Guid("F54E6153-F4EF-4fc1-81A8-CC80C8B6190B")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IRCGenericItemContainer : IRCGenericItem
	{
		IRCGenericItemBase[] ChildItems { get; }
	}
}
