using System.Runtime.InteropServices;

namespace Agilent.RapidControl.DriverBusInterfaces
{
	/// <summary>
	/// This interface can be used by all device-components that want
	/// to communicate via the driver bus.
	/// A utility-component will register itself with the method
    /// RegisterBusConsumer of the interface IRCProcessIFDriverBusEvents.
	/// The driver-bus then uses SetBus in the IRCBusConsumer-interface
	/// to inform the component about its valid identity on the driver
	/// bus (BusConsumerDescriptor) and the interface it can use to send and receive messages.
	/// With RemoveBus a component will be informed that it won't be
	/// able to send and receive bus messages anymore.
	/// </summary>
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	[Guid("D8365AE1-A9A5-4DA1-B58B-D3C6CC307407")]
	public interface IRCBusConsumer
	{
		/// <summary>
		/// returns the identifier for this bus consumer. The bus-interface
		/// can be used by this bus consumer to send messages to other bus
		/// consumers and receive messages from other bus consumers that
		/// do reference this bus consumer.
		/// </summary>
		/// <param name="ircDriverBus"></param>
		/// <param name="busRegistrationInfo"></param>
		/// <returns></returns>
		RCBusConsumerDescriptor SetBus(IRCDriverBus ircDriverBus, RCBusRegistrationInfo busRegistrationInfo);

		/// <summary>
		/// releases the identifier for this bus consumer. As a consequence
		/// the bus-interface can no longer be used by this bus consumer
		/// to either send or receive messages.
		/// </summary>
		/// <param name="identifier"></param>
		void RemoveBus(RCBusConsumerDescriptor identifier);
	}

	/// <summary>
	/// This interface can be used by all device-components that want
	/// to communicate via the driver bus.
	/// A utility-component will register itself with the method
    /// RegisterBusConsumer of the interface IRCProcessIFDriverBusEvents.
	/// The driver-bus then uses SetBus in the IRCBusConsumer-interface
	/// to inform the component about its valid identity on the driver
	/// bus (BusConsumerDescriptor) and the interface it can use to send and receive messages.
	/// With RemoveBus a component will be informed that it won't be
	/// able to send and receive bus messages anymore.
	/// </summary>
	public interface IRCBusConsumerV2: IRCBusConsumerComponent
	{
		/// <summary>
		/// returns the identifier for this bus consumer. The bus-interface
		/// can be used by this bus consumer to send messages to other bus
		/// consumers and receive messages from other bus consumers that
		/// do reference this bus consumer.
		/// </summary>
		RCBusConsumerDescriptor SetBus(IRCDriverBusV2 ircDriverBus, RCBusRegistrationInfo busRegistrationInfo);

		/// <summary>
		/// releases the identifier for this bus consumer. As a consequence
		/// the bus-interface can no longer be used by this bus consumer
		/// to either send or receive messages.
		/// </summary>
		/// <param name="identifier"></param>
		void RemoveBus(RCBusConsumerDescriptor identifier);
	}
}
