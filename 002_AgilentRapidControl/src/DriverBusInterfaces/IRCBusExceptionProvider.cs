/*
 * Lets an object expose the RCBusException it carries through one read-only property.
 */
namespace Agilent.RapidControl.DriverBusInterfaces
{
    public interface IRCBusExceptionProvider
    {
        RCBusException Exception { get; }
    }
}
