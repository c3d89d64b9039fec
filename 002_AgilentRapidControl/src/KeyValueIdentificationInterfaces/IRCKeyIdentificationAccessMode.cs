/*
 * Reports the access mode of a key identification as an eKeyIdentificationAccessModeTypes value.
 */
using System.Runtime.InteropServices;

namespace Agilent.RapidControl.KeyValueIdentificationInterfaces
{
	[ComVisible(true)]
	[Guid("0957CA23-A428-4838-BC68-54DB721D9011")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IRCKeyIdentificationAccessMode
	{
		eKeyIdentificationAccessModeTypes AccessMode { get; }
	}
}
