/*
 * Formatting hint for integer-valued keys: the step increment between values.
 */
using System.Runtime.InteropServices;

namespace Agilent.RapidControl.KeyValueIdentificationInterfaces
{
	[ComVisible(true)]
	[Guid("2A8DC75A-2A04-4fda-9F31-F673B6355FBA")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IRCKeyIdentificationFormattingInt : IRCKeyIdentificationFormatting
	{
		int Increment { get; }
	}
}
