/*
 * Identifies a participant on the driver bus by driver id, module type, serial number and bus
 * instance id, and exposes it to COM. Identity for ==, Equals and GetHashCode rests on the
 * instance id alone. DescribesSameDeviceAs and its matching hash compare the device triple
 * instead. Instances come from Create, CreateClone or the two fixed singletons Null and DriverBus.
 * These singletons are private subclasses with set placeholder values, and IsNull and IsDriverBus
 * test against them through the same id comparison.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace Agilent.RapidControl.DriverBusInterfaces
{
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    [TypeConverter(typeof(ExpandableObjectConverterForJson))]
    [Guid("4A9041FA-E6A4-46A2-9647-19AF8809F392")]
    public class RCBusConsumerDescriptor : IEquatable<RCBusConsumerDescriptor>
    {
        private string m_driverIdentifier;
        private string m_moduleType;
        private string m_serialNumber;
        private string m_busConsumerInstanceId;
        private bool m_isActive;

        /// <summary>
        /// Leaves every field null or false and skips the checks in Initialize.
        /// </summary>
        private RCBusConsumerDescriptor()
        {
        }

        /// <summary>
        /// The instance id is read from the registration info, so that argument must not be null.
        /// Initialize throws if the driver id or that instance id is null or empty. Module type and
        /// serial number are stored unchecked.
        /// </summary>
        private RCBusConsumerDescriptor(string driverIdentifier, RCBusRegistrationInfo busRegistrationInfo, bool isActive, string moduleType, string serialNumber)
        {
            Initialize(driverIdentifier, busRegistrationInfo.BusConsumerInstanceId, isActive);
            m_moduleType = moduleType;
            m_serialNumber = serialNumber;
        }

        /// <summary>
        /// Used by the Null and DriverBus subclasses, which supply fixed non-empty strings, so
        /// Initialize never throws for them.
        /// </summary>
        private RCBusConsumerDescriptor(string driverIdentifier, string busConsumerInstanceId, bool isActive, string moduleType, string serialNumber)
        {
            Initialize(driverIdentifier, busConsumerInstanceId, isActive);
            m_moduleType = moduleType;
            m_serialNumber = serialNumber;
        }

        /// <summary>
        /// Copies field values without going through Initialize, so nothing is validated. Cloning
        /// Null yields a plain descriptor that still compares equal to Null by its id.
        /// </summary>
        private RCBusConsumerDescriptor(RCBusConsumerDescriptor other)
        {
            m_busConsumerInstanceId = other.BusConsumerInstanceId;
            m_driverIdentifier = other.DriverIdentifier;
            m_moduleType = other.ModuleType;
            m_serialNumber = other.SerialNumber;
            m_isActive = other.IsActive;
        }

        public string DriverIdentifier { get { return m_driverIdentifier; } private set { m_driverIdentifier = value; } }

        public string ModuleType { get { return m_moduleType; } set { m_moduleType = value; } }

        public string SerialNumber { get { return m_serialNumber; } set { m_serialNumber = value; } }

        public string BusConsumerInstanceId { get { return m_busConsumerInstanceId; } internal set { m_busConsumerInstanceId = value; } }

        public bool IsActive { get { return m_isActive; } set { m_isActive = value; } }

        public static RCBusConsumerDescriptor Create(string driverIdentifier, RCBusRegistrationInfo busRegistrationInfo, bool isActive, string moduleType, string serialNumber)
        {
            return new RCBusConsumerDescriptor(driverIdentifier, busRegistrationInfo, isActive, moduleType, serialNumber);
        }

        /// <summary>
        /// Create clone from exsisting descriptor.
        /// </summary>
        /// <returns>A new instance containing the same values of the original.</returns>
        public RCBusConsumerDescriptor CreateClone()
        {
            return new RCBusConsumerDescriptor(this);
        }

        public static bool operator ==(RCBusConsumerDescriptor self, RCBusConsumerDescriptor other)
        {
            // check for reference equality and == default comparison otherwise
            if (ReferenceEquals(self, other))
            {
                return true;
            }

            // check other for null because of else
            if (ReferenceEquals(self, null) || ReferenceEquals(other, null))
                return false;

            // Only the instance id decides equality. Two descriptors with different serial numbers
            // but the same id are equal, and two with the same device fields but different ids are
            // not.
            return (self.BusConsumerInstanceId == other.BusConsumerInstanceId);
        }
        public static bool operator !=(RCBusConsumerDescriptor self, RCBusConsumerDescriptor other)
        {
            return !(self == other);
        }
        public bool Equals(RCBusConsumerDescriptor other) => this == other;
        /// <summary>
        /// An obj that is not a descriptor becomes null through as, so the comparison returns
        /// false.
        /// </summary>
        public override bool Equals(object obj) => this == obj as RCBusConsumerDescriptor;

        /// <summary>
        /// Agrees with ==, since equal ids give equal string hashes. An empty id falls back to the
        /// reference hash, which only paths that bypass Initialize, such as the parameterless
        /// constructor or the internal setter, could produce.
        /// </summary>
        public override int GetHashCode()
        {
            if (string.IsNullOrEmpty(BusConsumerInstanceId))
                return base.GetHashCode();

            return BusConsumerInstanceId.GetHashCode();
        }

        /// <summary>
        /// Compares the device triple and ignores the instance id and IsActive, so a descriptor
        /// with another instance id can still match. other must not be null.
        /// </summary>
        public bool DescribesSameDeviceAs(RCBusConsumerDescriptor other)
        {
            return (SerialNumber == other.SerialNumber
                && ModuleType == other.ModuleType
                && DriverIdentifier == other.DriverIdentifier);
        }

        public int GetDescribesSameDeviceHashCode()
        {
            // Concatenates the three fields before hashing, so equal triples hash alike, as
            // DescribesSameDeviceAs requires. Null fields concatenate as empty, and ("AB","C")
            // gives the same hash as ("A","BC").
            return (DriverIdentifier + ModuleType + SerialNumber).GetHashCode();
        }

        public override string ToString()
        {
            return $"[{nameof(RCBusConsumerDescriptor) }] DriverIdentifier: {DriverIdentifier}, ModuleType:{ModuleType}, SerialNumer:{SerialNumber}, BusConsumerInstanceId:{BusConsumerInstanceId}";
        }

        private void Initialize(string driverIdentifier, string busConsumerInstanceId, bool isActive)
        {
            // Both checks reject empty strings as well as null.
            if (string.IsNullOrEmpty(driverIdentifier)) { throw new ArgumentNullException("Driver Identifier is null"); }
            if (string.IsNullOrEmpty(busConsumerInstanceId)) { throw new ArgumentNullException("Bus Consumer Instance Id is null"); }

            m_driverIdentifier = driverIdentifier;
            m_busConsumerInstanceId = busConsumerInstanceId;
            m_isActive = isActive;
        }

        #region Special casts: Null, DriverBus

        /// <summary>
        /// Indicates whether this instance is a default(RCBusConsumerDescriptor)
        /// </summary>
        public bool IsNull => this == RCBusConsumerDescriptor.Null;

        /// <summary>
        /// Indicates whether this instance is the DriverBus in a real or virtual system
        /// </summary>
        public bool IsDriverBus => this == RCBusConsumerDescriptor.DriverBus;

        #region virtual derived classes for 'Null' and 'DriverBus'
        /// <summary>
        /// The instance behind Null: every field holds an UNDEFINED_ placeholder and IsActive is
        /// false. Its instance id is what IsNull matches against.
        /// </summary>
        private class RCBusConsumerDescriptorNull : RCBusConsumerDescriptor
        {
            internal RCBusConsumerDescriptorNull()
                : base("UNDEFINED_DRIVER_ID", "UNDEFINED_CONSUMER_ID", false, "UNDEFINED_MODULE_TYPE", "UNDEFINED_SERIAL_NUMBER")
            { }
        }

        /// <summary>
        /// The instance behind DriverBus. IsDriverBus matches any descriptor whose instance id
        /// equals DRIVER_BUS_SOURCE, clones included.
        /// </summary>
        private class RCBusConsumerDescriptorDriverBus : RCBusConsumerDescriptor
        {
            internal RCBusConsumerDescriptorDriverBus()
                : base("DRIVER_BUS", "DRIVER_BUS_SOURCE", false, "DRIVER_BUS", "DRIVER_BUS_SERIAL")
            { }
        }
        #endregion
        /// <summary>
        /// This constant instance describes an undefined and non connected 
        /// RCBusConsumerDescriptor instance whose 'IsActive'-flag is always false and
        /// every attribute is assinged to 'UNDEFINED_*'
        /// </summary>
        public static RCBusConsumerDescriptor Null { get; } = new RCBusConsumerDescriptorNull();

        /// <summary>
        /// This constant instance describes the singleton instance 
        /// of the RC DriverBus instance in the process that is of
        /// either REAL or VIRTUAL Bus type.
        /// </summary>
        public static RCBusConsumerDescriptor DriverBus { get; } = new RCBusConsumerDescriptorDriverBus();
        
        #endregion
    }
}
