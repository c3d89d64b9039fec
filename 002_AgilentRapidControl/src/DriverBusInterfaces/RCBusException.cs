/*
 * Base exception for bus errors, marked serializable and visible to COM. The protected constructor
 * taking SerializationInfo and StreamingContext lets serialization rebuild the exception,
 * including its message and inner exception.
 */
using System;
using System.Runtime.Serialization;
using System.Runtime.InteropServices;

namespace Agilent.RapidControl.DriverBusInterfaces
{
    [Serializable()]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("037E7F42-375A-4FED-A540-F49674A31BF0")]
    public class RCBusException : Exception
    {
        public RCBusException(string message) : base(message)
        {
        }

        public RCBusException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected RCBusException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
