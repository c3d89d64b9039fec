/*
 * Minimal identity of a key: an identifier and a display name, both read-only.
 */
using System.Runtime.InteropServices;

namespace Agilent.RapidControl.KeyValueIdentificationInterfaces
{
	[ComVisible(true)]
	[Guid("DEE1D76B-0C4E-4513-A2EA-BCB3E608E433")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IRCKeyIdentification
	{
		string ID { get; }
		string Name { get; }
	}
}
