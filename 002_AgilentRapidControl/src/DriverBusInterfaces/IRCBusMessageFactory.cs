namespace Agilent.RapidControl.DriverBusInterfaces
{
    /// <summary>
    /// Do not use. The DriverBus does not serialize RCBusMessage any longer.
    /// </summary>
    internal interface IRCBusMessageFactory
    {
        /// <summary>
        /// Both methods leave body and correspondence id null unless given; a correspondence id
        /// links a reply to its request.
        /// </summary>
        RCBusMessage CreateMessage(RCBusMessageType messageType, string body = null, string correspondenceId = null);
        RCBusMessage CreateRequestMessage(RCBusMessageType messageType, string body = null, string correspondenceId = null);
    }
}
