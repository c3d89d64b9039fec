/*
 * Abstract bus message holding a type, a body, a correspondence id, a sender and a receiver, plus
 * flags for its kind (request, response, accept, reject, error, exception and others) and methods
 * that create replies to it. The static Create and CreateRequest methods hand construction to a
 * factory, so callers never name a concrete class. How requests and replies are paired through
 * CorrespondsTo, IsResponseToRequest and IsRequestToResponse is decided by the implementing class.
 * The type is hidden from COM.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Agilent.RapidControl.DriverBusInterfaces
{
    [ComVisible(false)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("A4C88F5D-2351-4CE5-A24B-14689D5F9F9C")]
    public abstract class RCBusMessage : IRCBusMessage, IRCBusMessageCategoryExtension
    {
        /// <summary>
        /// Passes its arguments unchanged to CreateMessage on
        /// RCBusMessageFactoryFallbackSingleton.I; body and correspondence id default to null.
        /// CreateRequest does the same through CreateRequestMessage.
        /// </summary>
        public static RCBusMessage Create(RCBusMessageType messageType, string body = null, string correspondenceId = null)
        {
            return RCBusMessageFactoryFallbackSingleton.I.CreateMessage(messageType, body, correspondenceId);
        }

        public static RCBusMessage CreateRequest(RCBusMessageType messageType, string body = null, string correspondenceId = null)
        {
            return RCBusMessageFactoryFallbackSingleton.I.CreateRequestMessage(messageType, body, correspondenceId);
        }

        public abstract RCBusMessageType Type { get; protected set; }

        public abstract string CorrespondenceId { get; }

        public abstract string Body { get; protected set; }

        /// <summary>
        /// Sender and Receiver have protected setters, so outside code changes them only through
        /// AssignSender and AssignReceiver.
        /// </summary>
        public abstract RCBusConsumerDescriptor Sender { get; protected set; }

        public abstract RCBusConsumerDescriptor Receiver { get; protected set; }


        public abstract bool IsInformation { get; }

        public abstract bool IsRequest { get; }

        public abstract bool IsResponse { get; }

        public abstract bool IsAccept { get; }

        public abstract bool IsReject { get; }

        public abstract bool IsError { get; }

        public abstract bool IsException { get; }
        
        public abstract bool IsBroadcast { get; }

        public abstract bool IsReply { get; }

        public abstract IEnumerable<RCBusConsumerDescriptor> SenderChain { get; }

        public abstract void AssignSender(RCBusConsumerDescriptor sender);
        public abstract void AssignReceiver(RCBusConsumerDescriptor receiver);

        /// <summary>
        /// Both pairing checks take any subtype of RCBusMessage, so reply classes can be compared
        /// with request classes directly.
        /// </summary>
        public abstract bool IsResponseToRequest<TMessage>(TMessage otherMessage) where TMessage : RCBusMessage;

        public abstract bool IsRequestToResponse<TMessage>(TMessage otherMessage) where TMessage : RCBusMessage;

        public abstract RCBusMessage CreateResponse(string responseMessage = null);
        public abstract RCBusMessage CreateError(string errorMessage = null);
        public abstract RCBusMessage CreateException(RCBusException exception, string exceptionMessage = null, bool sourceIsDriverBus = false);

        public abstract RCBusMessage CreateAccept();
        public abstract RCBusMessage CreateReject(string reasonForReject = null);        

        public abstract RCBusMessage AsRequest();

        /// <summary>
        /// Obsolete with error set to true, so any reference to this member fails to compile;
        /// GetPayloadOrDefault, HasStandardSerializedPayload and Forward are marked the same way.
        /// </summary>
        [Obsolete("DriverBus-V1 has been obsoleted. This (unused) element is not available for compiling anymore.", true)]
        public abstract RCBusMessage WithPayload<TPayload>(TPayload payload, IRCDriverBus rcDriverBus, RCBusConsumerDescriptor receiver = null, bool enforceTypeCheck = true);

        [Obsolete("DriverBus-V1 has been obsoleted. This (unused) element is not available for compiling anymore.", true)]
        public abstract TPayload GetPayloadOrDefault<TPayload>(bool enforceTypeCheck = false); 

        [Obsolete("DriverBus-V1 has been obsoleted. This (unused) element is not available for compiling anymore.", true)]
        public abstract bool HasStandardSerializedPayload();


        public abstract bool CorrespondsTo(RCBusMessage otherMessage);

        [Obsolete("DriverBus-V1 has been obsoleted. This (unused) element is not available for compiling anymore.", true)]
        public abstract RCBusMessage Forward();

        /// <summary>
        /// Internal and abstract, so an assembly without access to this one's internals cannot
        /// override it and cannot define a concrete subclass of RCBusMessage.
        /// </summary>
        internal abstract void DisablePublicInheritance();
    }
}
