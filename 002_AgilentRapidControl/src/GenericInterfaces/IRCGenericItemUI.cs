/*
 * A generic item with a user interface. It creates its control, has a caption and a mode, can
 * refuse to close, and raises Close.
 */
using System.Runtime.InteropServices;

namespace Agilent.RapidControl.GenericInterfaces
{
	[ComVisible(true)]
	[Guid("2E8B9EF6-3B55-4815-B509-7EC7DA2BC3E8")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IRCGenericItemUI : IRCGenericItem, IRCGenericItemObjectClosedEvent
	{
		EUIMode Mode { get; }
		IRCIFBase CreateControl();
		bool CanClose();
		string Caption { get; }
	}
}
