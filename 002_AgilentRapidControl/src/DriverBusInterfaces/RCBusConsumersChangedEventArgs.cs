/*
 * Event data carrying one or more consumer changes on the bus; the list is filled once in a
 * constructor and is only read after that.
 */
using System;
using System.Runtime.InteropServices;

namespace Agilent.RapidControl.DriverBusInterfaces
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("F268E764-9D73-4DB5-A09D-F84DDD4CD635")]
    public sealed class RCBusConsumersChangedEventArgs : EventArgs
    {
        private readonly System.Collections.Generic.List<RCBusChangeInfo> m_changedConsumers = new System.Collections.Generic.List<RCBusChangeInfo>();

        public RCBusConsumersChangedEventArgs(RCBusChangeInfo changedConsumer)
        {
            // The single change is added as given, so a null argument becomes a null entry in the
            // list.
            m_changedConsumers.Add(changedConsumer);            
        }

        public RCBusConsumersChangedEventArgs(System.Collections.Generic.IEnumerable<RCBusChangeInfo> changedConsumers)
        {
            m_changedConsumers.AddRange(changedConsumers);
        }

        /// <summary>
        /// Returns a new array copy on each read, so callers cannot change the stored list, and
        /// every read allocates.
        /// </summary>
        public RCBusChangeInfo[] ChangedConsumers
        {
            get { return m_changedConsumers.ToArray(); }
        }
    }
}
