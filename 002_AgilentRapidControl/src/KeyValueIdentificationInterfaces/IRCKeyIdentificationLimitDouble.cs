/*
 * Adds lower and upper bounds for double-valued keys to the limit base interface.
 */
using System.Runtime.InteropServices;

namespace Agilent.RapidControl.KeyValueIdentificationInterfaces
{
	[ComVisible(true)]
	[Guid("5134614F-5852-45a6-BC71-6B1AFFD12797")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IRCKeyIdentificationLimitDouble : IRCKeyIdentificationLimit
	{
		double MaxValue { get; }
		double MinValue { get; }
	}
}
