/*
 * Lets a key identification build an IRCKeyValue that holds its default value.
 */
using System.Runtime.InteropServices;
using Agilent.RapidControl.KeyValueInterfaces;
using Agilent.RapidControl.KeyValueIdentificationInterfaces;

namespace Agilent.RapidControl.KeyValueIdentificationInterfaces
{
	[ComVisible(true)]
	[Guid("D4DD2749-0B7A-46d4-8BB5-A36F2355CA0F")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IRCKeyIdentificationDefault
	{
		IRCKeyValue CreateDefaultValue();
	}
}
