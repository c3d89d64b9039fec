/*
 * A key identification that groups further key identifications. Since a collection is itself an
 * entry type, collections can nest.
 */
using System.Runtime.InteropServices;

namespace Agilent.RapidControl.KeyValueIdentificationInterfaces
{
	[ComVisible(true)]
	[Guid("CFF4DF5F-A948-49e0-86CD-4C2CD582C551")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IRCKeyIdentificationCollection : IRCKeyIdentification
	{
		IRCKeyIdentification[] Entries { get; }
	}
}
