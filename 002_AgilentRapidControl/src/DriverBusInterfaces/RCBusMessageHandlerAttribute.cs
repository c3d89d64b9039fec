/*
 * Marks a method as the handler for a message type id, with the message versions it accepts; one
 * method may carry several of these attributes.
 */
using System;

namespace Agilent.RapidControl.DriverBusInterfaces
{
    [AttributeUsageAttribute(AttributeTargets.Method, Inherited = false, AllowMultiple = true)]
    internal sealed class RCBusMessageHandlerAttribute : Attribute
    {
        private static readonly int[] DefaultVersion = {1};
        private readonly string messageTypeId;

        public RCBusMessageHandlerAttribute(string messageTypeId, params int[] compatibleVersions)
        {
            this.messageTypeId = messageTypeId;

            // When no versions are passed, the shared default array holding version 1 stays in
            // place; the public setter can still replace it later.
            if (compatibleVersions.Length > 0)
                CompatibleVersions = compatibleVersions;
        }

        public int[] CompatibleVersions { get; set; } = DefaultVersion;

        public string MessageTypeId
        {
            get { return messageTypeId; }
        }
    }
}
