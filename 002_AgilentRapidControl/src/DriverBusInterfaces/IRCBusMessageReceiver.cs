/*
 * Receiver contracts for bus consumers. Each one lists the message descriptors it handles and has
 * a Receive method.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Agilent.RapidControl.DriverBusInterfaces
{
	[ComVisible(false)]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	[Guid("A72F4E3D-A48D-4791-9A28-3AEB8F529940")]
	public interface IRCBusMessageReceiver : IRCBusConsumer
	{
		IEnumerable<RCBusMessageDescriptor> MessageDescriptors { get; }
		/// <summary>
		/// The V1 receiver returns an RCBusMessage straight back to the caller.
		/// </summary>
		RCBusMessage Receive(RCBusMessage message);
	}

	[ComVisible(false)]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	[Guid("218cd014-c818-4408-ba73-2cd777eac503")]
	public interface IRCBusMessageReceiverV2 : IRCBusConsumerV2, IRCBusConsumerComponent
	{
		IEnumerable<RCBusMessageDescriptor> MessageDescriptors { get; }
		/// <summary>
		/// This returns nothing, so unlike the V1 Receive it hands no reply back to the caller.
		/// </summary>
		void Receive(IRCBusMessageV2 message);
	}
}
