/*
 * Immutable registration record for a bus consumer: an instance id, a token and a device number,
 * plus a flag telling whether that number was given. Identity rests on the instance id alone; ==,
 * !=, both Equals overloads and GetHashCode all go through it, so two records with the same id but
 * a different token or device number are equal.
 */
using System;
using System.Runtime.InteropServices;

namespace Agilent.RapidControl.DriverBusInterfaces
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("479AC9AA-B607-40A8-BE29-42248CA7BFC0")]
    public sealed class RCBusRegistrationInfo : IEquatable<RCBusRegistrationInfo>
    {
        #region fields
        private readonly string m_busConsumerInstanceId;
        private readonly string m_token;
        private readonly Int32 m_deviceNumber;
        /// <summary>
        /// Only stored and returned; nothing in this class reads it to interpret DeviceNumber.
        /// </summary>
        private readonly bool m_deviceNumberSpecified;
        #endregion

        #region properties

        public string BusConsumerInstanceId
        {
             get { return m_busConsumerInstanceId; }
        }

        public int DeviceNumber
        {
            get { return m_deviceNumber; }
        }

        public bool DeviceNumberSpecified
        {
             get { return m_deviceNumberSpecified; }
        }

        public string Token
        {
            get { return m_token; }
        }
        #endregion

        #region constructor

        public RCBusRegistrationInfo(string busConsumerInstanceId, string token, Int32 deviceNumber, bool deviceNumberSpecified)
        {
            // Null or empty instance ids are rejected, so every record has an id to compare on;
            // the token may be null.
            if (string.IsNullOrEmpty(busConsumerInstanceId))
            {
                throw new ArgumentNullException("Bus Consumer Instance Id is null");
            }

            m_busConsumerInstanceId = busConsumerInstanceId;
            m_token = token;
            m_deviceNumber = deviceNumber;
            m_deviceNumberSpecified = deviceNumberSpecified;
        }
        #endregion

        #region methods
        /// <summary>
        /// The same reference, including two nulls, is equal; exactly one null is unequal;
        /// otherwise the instance ids are compared ordinally.
        /// </summary>
        public static bool operator==(RCBusRegistrationInfo self, RCBusRegistrationInfo other)
        {
            if (ReferenceEquals(self, other))
            {
               return true;
            }
            else if(ReferenceEquals(self, null) || ReferenceEquals(other, null))
            {
                return false;
            }

            return (self.BusConsumerInstanceId == other.BusConsumerInstanceId);
        }
        
        public static bool operator !=(RCBusRegistrationInfo self, RCBusRegistrationInfo other)
        {
            return !(self == other);
        }

        public new bool Equals(RCBusRegistrationInfo other)
        {
            return (this == other);
        }

        public override bool Equals(object obj)
        {
            // Objects of any other type turn into null through the as cast and so compare unequal.
            return (this == (obj as RCBusRegistrationInfo));
        }

        /// <summary>
        /// Hashes the instance id, the same value == compares, so equal records share a hash code.
        /// </summary>
        public override int GetHashCode()
        {
            if(string.IsNullOrEmpty(BusConsumerInstanceId))
            {
                return base.GetHashCode();
            }
            return BusConsumerInstanceId.GetHashCode();
        }
        #endregion
    }
}
