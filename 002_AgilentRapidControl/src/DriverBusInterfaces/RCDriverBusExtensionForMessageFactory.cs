namespace Agilent.RapidControl.DriverBusInterfaces
{
    /// <summary>
    /// Creates messages for use on a driver bus. The message class is chosen by RCBusMessage's
    /// factory: the bus's own implementation when its assembly is loaded.
    /// </summary>
    public static class RCDriverBusExtensionForMessageFactory
    {
        public static RCBusMessage CreateMessage(this IRCDriverBus driverBus, RCBusMessageType messageType, string body = null, string correspondenceId = null)
        {
            return RCBusMessage.Create(messageType, body, correspondenceId);
        }
    }
}
