/*
 * A generic item that can be executed and reports a three-state check state.
 */
using System.Runtime.InteropServices;

namespace Agilent.RapidControl.GenericInterfaces
{
	[ComVisible(true)]
	[Guid("3CD252B2-702A-4f80-A143-83075518487C")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IRCGenericItemAction : IRCGenericItem
	{
		void Execute();
		EItemCheckState CheckState { get; }
	}
}
