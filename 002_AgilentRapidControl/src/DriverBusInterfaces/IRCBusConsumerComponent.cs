namespace Agilent.RapidControl.DriverBusInterfaces
{
    /// <summary>
    /// Base of the V2 bus consumers.
    /// </summary>
    public interface IRCBusConsumerComponent
    {
    }

    /// <summary>
    /// Optional context of a V2 send.
    /// </summary>
    public interface IRCDriverBusSendContext
    {
    }
}
