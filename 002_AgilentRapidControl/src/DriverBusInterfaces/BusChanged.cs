/*
 * Reasons a bus consumer changed, and the handler type for bus-change notifications.
 */
namespace Agilent.RapidControl.DriverBusInterfaces
{
    public enum BusConsumerChangeReason
    {
        Added,
        Removed,
        Updated
    }

    public delegate void RCBusChangedEventHandler(RCBusConsumersChangedEventArgs args);
}
