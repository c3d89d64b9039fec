/*
 * Describes a bus message by its type (id and version), the CLR type of its payload and the CLR
 * type of its response. A missing response type is stored as void, and that alone makes the
 * descriptor an information descriptor rather than a request. Equality and hashing combine all
 * three parts, so descriptors can serve as dictionary keys.
 */
using System;

namespace Agilent.RapidControl.DriverBusInterfaces
{
    public sealed class RCBusMessageDescriptor : IEquatable<RCBusMessageDescriptor>
    {
        /// <summary>
        /// With only id and version given, the payload type defaults to object and the response
        /// type to void, which gives an information descriptor.
        /// </summary>
        public RCBusMessageDescriptor(string messageTypeId, int version)
            : this(new RCBusMessageType(messageTypeId, version), typeof(object), null)
        {
        }

        public RCBusMessageDescriptor(string messageTypeId, int version, Type payloadType, Type responseType = null)
            : this(new RCBusMessageType(messageTypeId, version), payloadType, responseType)
        {
        }

        public RCBusMessageDescriptor(RCBusMessageType messageType, Type payloadType, Type responseType = null)
        {
            MessageType = messageType;
            PayloadType = payloadType;
            ResponseType = responseType ?? typeof(void);
        }

        public RCBusMessageType MessageType { get; }

        public Type PayloadType { get; }

        public Type ResponseType { get; }

        public bool IsRequest
        {
            get { return !IsInformation; }
        }

        public bool IsInformation
        {
            // Any response type other than void, even object, makes IsRequest true.
            get { return ResponseType == typeof(void); }
        }

        public override string ToString()
        {
            // For ("Foo", 2) this prints "Void Foo(Object payload) [V2,Information]".
            return string.Format("{0} {1}({2} payload) [V{3},{4}]", ResponseType.Name, MessageType.Id, PayloadType.Name,
                MessageType.Version, IsInformation ? "Information" : "Request");
        }



        public bool Equals(RCBusMessageDescriptor other)
        {
            if (other == null)
                return false;
            if (ReferenceEquals(this, other))
                return true;
            // Types are compared by reference, and RCBusMessageType compares id and version, so
            // the same id with another version or another payload type is a different descriptor.
            return MessageType.Equals(other.MessageType) && PayloadType == other.PayloadType &&
                   ResponseType == other.ResponseType;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            if (ReferenceEquals(this, obj))
                return true;

            if (obj.GetType() != GetType())
                return false;

            return Equals((RCBusMessageDescriptor)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = MessageType.GetHashCode();
                hashCode = (hashCode * 397) ^ PayloadType.GetHashCode();
                hashCode = (hashCode * 397) ^ ResponseType.GetHashCode();
                return hashCode;
            }
        }
    }
}
