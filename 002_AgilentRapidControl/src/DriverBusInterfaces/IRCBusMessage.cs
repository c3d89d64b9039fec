using System;

namespace Agilent.RapidControl.DriverBusInterfaces
{
    /// <summary>
    /// Do not use. The DriverBus does not serialize RCBusMessage any longer, see DriverBusIntegration
    /// </summary>
    internal interface IRCBusMessage
    {
        /// <summary>
        /// The opaque body of the message, e.g. a XML document.
        /// Could be empty.
        /// </summary>
        string Body { get; }

        /// <summary>
        /// The global identifier of the CorrespondenceId of this message.
        /// </summary>
        string CorrespondenceId { get; }

        /// <summary>
        /// The type of this message.
        /// </summary>
        RCBusMessageType Type { get; }

        /// <summary>
        /// The receiver of the message.
        /// </summary>
        RCBusConsumerDescriptor Receiver { get; }

        /// <summary>
        /// The sender of the message.
        /// </summary>
        RCBusConsumerDescriptor Sender { get; }

        /// <summary>
        /// Assigns the designated receiver of the message to this message.
        /// </summary>
        /// <param name="receiver">The receiver</param>
        [Obsolete("DriverBus-V1 has been obsoleted. This element must not be used for new DriverBus-applications.", false)]
        void AssignReceiver(RCBusConsumerDescriptor receiver);

        /// <summary>
        /// Assigns the sender of the message to this message.
        /// </summary>
        /// <param name="sender">The sender</param>
        [Obsolete("DriverBus-V1 has been obsoleted. This element must not be used for new DriverBus-applications.", false)]
        void AssignSender(RCBusConsumerDescriptor sender);
    }
}
