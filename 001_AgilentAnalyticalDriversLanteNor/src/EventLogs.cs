namespace Agilent.Analytical.Drivers.LanteNor
{
    /// <summary>
    /// The instrument's event log as read from it.
    /// </summary>
    public class EventLog
    {
        public EventLog(EventLogEntry[] entries)
        {
            Entries = entries ?? new EventLogEntry[0];
        }

        public EventLogEntry[] Entries { get; private set; }
    }

    /// <summary>
    /// The clients the instrument sends events to.
    /// </summary>
    public class EventSubscribers
    {
        public EventSubscribers(EventSubscriberInfo[] subscribers)
        {
            Subscribers = subscribers ?? new EventSubscriberInfo[0];
        }

        public EventSubscriberInfo[] Subscribers { get; private set; }
    }
}
