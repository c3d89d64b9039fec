/*
 * Internal contract that maps a V2 bus message to a topic string.
 */
namespace Agilent.RapidControl.DriverBusInterfaces
{
    internal interface IRCBusTopicProvider
    {
        string ProvideTopicFor(IRCBusMessageV2 msg);
    }
}
