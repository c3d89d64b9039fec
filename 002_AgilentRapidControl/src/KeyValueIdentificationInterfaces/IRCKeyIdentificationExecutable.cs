/*
 * Describes something callable by its input and output parameter lists, each given as a key
 * identification collection.
 */
using System.Runtime.InteropServices;

namespace Agilent.RapidControl.KeyValueIdentificationInterfaces
{
	[ComVisible(true)]
	[Guid("DD312593-A997-46d0-A68C-54878EBD5D5E")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IRCKeyIdentificationExecutable
	{
		IRCKeyIdentificationCollection InParameters { get; }
		IRCKeyIdentificationCollection OutParameters { get; }
	}
}
