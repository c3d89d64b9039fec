/*
 * Attributes that mark targets for verification. They record whether a target is required in a
 * context, which types provide its identification, its default unit, its static value ranges and
 * its default label. Each one only stores its constructor arguments, except DefaultUnitAttribute,
 * which builds a non-localized unit identification when it is constructed.
 */
using System;

namespace Agilent.RapidControl.Verification
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = false)]
    public class IsRequiredAttribute : Attribute
    {
        public VerificationContext VerificationContext { get; }

        public IsRequiredAttribute(VerificationContext verificationContext)
        {
            VerificationContext = verificationContext;
        }

        /// <summary>
        /// True when every bit of this attribute's context is present in context. With attribute
        /// bits 1|2, a query of 1 gives 1 &amp; 3 = 1, not 3, so the result is false, while a query
        /// of 1|2|4 gives 3 and true. A zero attribute context matches any query.
        /// </summary>
        public bool IsRequiredInContext(VerificationContext context)
        {
            return (context & VerificationContext) == VerificationContext;
        }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = false)]
    public class ProvidesIdentificationAttribute : Attribute
    {
        public Type[] Identifications { get; }

        public ProvidesIdentificationAttribute(params Type[] identifications)
        {
            Identifications = identifications;
        }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = false)]
    public class DefaultUnitAttribute : Attribute
    {
        public DefaultUnitAttribute(string unitSymbol, string unitSystemId, string unitPrefixId = null)
        {
            // Runs each time reflection instantiates the attribute, not once per declaration.
            UnitIdentification = Agilent.RapidControl.KeyValueIdentificationInterfaces.UnitIdentifications.CreateNotLocalized(unitSymbol, unitSystemId, unitPrefixId);
        }

        public Agilent.RapidControl.KeyValueIdentificationInterfaces.IRCKeyIdentificationUnitEx UnitIdentification { get; }
    }

    /// <summary>
    /// Has no AttributeUsage, so the defaults apply: any target, single use, inherited.
    /// </summary>
    internal class StaticValueRangeAttribute : Attribute
    {
        public StaticValueRangeAttribute(params Type[] staticValueRangeProvidingTypes)
        {
            StaticValueRangeProvidingTypes = staticValueRangeProvidingTypes;
        }

        public Type[] StaticValueRangeProvidingTypes { get; }
    }
    
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = false)]
    internal class DefaultLabelAttribute : Attribute
    {
        public DefaultLabelAttribute(string defaultLabel)
        {
            DefaultLabel = defaultLabel;
        }

        public string DefaultLabel { get; }
    }

}
