/*
 * Formatting hints for double-valued keys: a step increment and the number of decimal places.
 */
using System.Runtime.InteropServices;

namespace Agilent.RapidControl.KeyValueIdentificationInterfaces
{
	[ComVisible(true)]
	[Guid("3FD4A9A6-41D9-453c-A3B4-46A1B599DCC0")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IRCKeyIdentificationFormattingDouble : IRCKeyIdentificationFormatting
	{
		double Increment { get; }
		int DecimalPlaces { get; }
	}
}
