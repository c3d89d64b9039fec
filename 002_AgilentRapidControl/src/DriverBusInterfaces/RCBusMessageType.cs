/*
 * Immutable identifier for a kind of bus message: a non-blank id plus a version number. Equality,
 * the == and != operators and the hash code all use both values, so two instances with the same id
 * and version are interchangeable, for example as dictionary keys. The class is exposed to COM and
 * carries a custom type converter.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace Agilent.RapidControl.DriverBusInterfaces
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("20AF8039-40E7-4CE8-BF18-C3DB4F8C6299")]
    [TypeConverter(typeof(ExpandableObjectConverterForJson))]
    public sealed class RCBusMessageType : IEquatable<RCBusMessageType>
    {
        private readonly string identifier;
        private readonly int version;

        public RCBusMessageType(string id, int version)
        {
            // Null, empty and whitespace-only ids are rejected, but the id is stored untrimmed, so
            // " A" and "A" are different ids. A version of 0 or more is accepted.
            if (string.IsNullOrEmpty(id?.Trim()))
                throw new ArgumentNullException("Id must not be null or whitespace");

            if (version < 0)
                throw new ArgumentOutOfRangeException("Version has to be positive.");

            this.identifier = id;
            this.version = version;
        }

        public RCBusMessageType(RCBusMessageType other)
        {
            if (other == null)
            {
                throw new ArgumentNullException("RCBusMessageType is null");
            }

            // Copies id and version without checking them again, since the source was already
            // checked by its own constructor.
            identifier = other.Id;
            version = other.Version;
        }

        public string Id { get { return identifier; } }

        public int Version { get { return version; } }

        public static bool operator ==(RCBusMessageType self, RCBusMessageType other)
        {
            // A null left side equals only a null right side; otherwise Equals decides, and it
            // treats a null argument as unequal.
            return self?.Equals(other) ?? ReferenceEquals(other, null);
        }

        public static bool operator !=(RCBusMessageType self, RCBusMessageType other)
        {
            return !(self == other);
        }

        public bool Equals(RCBusMessageType other)
        {
            if (ReferenceEquals(other, null))
                return false;

            if (ReferenceEquals(this, other))
                return true;

            // Ids compare ordinally and case-sensitively, so "A" version 1 and "a" version 1 are
            // different types.
            return string.Equals(identifier, other.identifier) && version == other.version;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            if (ReferenceEquals(this, obj))
                return true;

            if (obj.GetType() != GetType())
                return false;

            return Equals((RCBusMessageType)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = (identifier != null ? identifier.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ version;
                return hashCode;
            }
        }

        public override string ToString()
        {
            // Produces text such as "[Id: Foo, Version: 2]".
            return $"[{nameof(Id)}: {Id}, {nameof(Version)}: {Version}]";
        }
    }
}
