/*
 * Immutable pair of a bus consumer descriptor and the reason that consumer changed, exposed to COM
 * through a dual class interface under a fixed GUID.
 */
using System;
using System.Runtime.InteropServices;

namespace Agilent.RapidControl.DriverBusInterfaces
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("4F3E8B89-BD43-417C-9C53-F2408215C299")]
    public sealed class RCBusChangeInfo
    {
        public RCBusChangeInfo(RCBusConsumerDescriptor changedConsumer, BusConsumerChangeReason reason)
        {
            // A null consumer is rejected here, and the private setters are only used in this
            // constructor, so ChangedConsumer is never null afterwards; the reason is not checked.
            if (changedConsumer == null)
            {
                throw new ArgumentNullException("RCBusConsumerDescriptor is null");
            }

            ChangedConsumer = changedConsumer;
            Reason = reason;
        }

        public BusConsumerChangeReason Reason { get; private set; }

        public RCBusConsumerDescriptor ChangedConsumer { get; private set; }
    }
}
