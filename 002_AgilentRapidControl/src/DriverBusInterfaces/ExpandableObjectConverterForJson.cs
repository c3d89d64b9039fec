/*
 * Expandable object converter that reports no string conversion, in either direction, when it is
 * called without a descriptor context; when a context is given it defers to the base expandable
 * converter.
 */
using System;
using System.ComponentModel;

namespace Agilent.RapidControl.DriverBusInterfaces
{
    internal class ExpandableObjectConverterForJson : ExpandableObjectConverter
    {
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (context == null && destinationType == typeof(string))
                return false;

            return base.CanConvertTo(context, destinationType);
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (context == null && sourceType == typeof(string))
                return false;

            return base.CanConvertFrom(context, sourceType);
        }
    }
}
