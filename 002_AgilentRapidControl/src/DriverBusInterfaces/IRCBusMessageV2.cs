/*
 * A read-only view of a V2 bus message, holding its body, correspondence id, type, sender and
 * receiver. The category flags sit in their own interface. A sendable form can send itself, build
 * error, exception and response messages, and accept or reject.
 */
namespace Agilent.RapidControl.DriverBusInterfaces
{
    public interface IRCBusMessageV2 : IRCBusMessageV2Categories
    {
        string Body { get; }
        string CorrespondenceId { get; }
        RCBusMessageType Type { get; }
        RCBusConsumerDescriptor Receiver { get; }
        RCBusConsumerDescriptor Sender { get; }
    }

    public interface IRCBusMessageV2Categories
    {
        bool IsLead { get; }
        bool IsResponse { get; }
        bool IsAccept { get; }
        bool IsReject { get; }
        bool IsError { get; }
        bool IsException { get; }
        bool IsBroadcast { get; }
        bool IsReply { get; }
        bool IsInformation { get; }
        bool IsRequest { get; }
    }

    public interface IRCBusMessageV2WithSend : IRCBusMessageV2, IRCBusMessageV2Categories
    {
        /// <summary>
        /// The context defaults to null, so a message can be sent without a send context.
        /// </summary>
        IRCBusMessageV2 Send(IRCDriverBusSendContext context = null);
        /// <summary>
        /// Each Create method returns another sendable message, which can in turn be sent. Accept
        /// and Reject return a plain IRCBusMessageV2 instead.
        /// </summary>
        IRCBusMessageV2WithSend CreateError(string errorMessage = null);
        IRCBusMessageV2WithSend CreateException(RCBusException exception, string exceptionMessage = null, bool sourceIsDriverBus = false);
        IRCBusMessageV2WithSend CreateResponse(string responseMessage = null);
        IRCBusMessageV2 Accept();
        IRCBusMessageV2 Reject(string reasonForReject = null);
    }
}
