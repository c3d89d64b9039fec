/*
 * Sealed bus exception for a consumer that is not registered with the bus. It only passes the
 * message and inner exception on to RCBusException and, unlike that base, declares no
 * serialization constructor.
 */
using System;
using System.Runtime.InteropServices;

namespace Agilent.RapidControl.DriverBusInterfaces
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("959DAC6A-6E36-42D2-9AC5-034BD172230A")]
    public sealed class RCConsumerNotRegisteredException : RCBusException
    {
        public RCConsumerNotRegisteredException(string message)
            : base(message)
        {
        }

        public RCConsumerNotRegisteredException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
