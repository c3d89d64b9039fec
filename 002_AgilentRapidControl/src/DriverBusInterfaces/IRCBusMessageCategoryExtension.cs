/*
 * An internal set of yes/no checks on a bus message's category. Two generic checks pair a message
 * with another RCBusMessage as request and response.
 */
using System;

namespace Agilent.RapidControl.DriverBusInterfaces
{
    /// <summary>
    /// The Obsolete error flag is false, so existing uses still build and only produce a warning.
    /// </summary>
    [Obsolete("DriverBus-V1 has been obsoleted. This element must not be used for new DriverBus-applications.", false)]
    internal interface IRCBusMessageCategoryExtension
    {
        bool IsInformation { get; }
        bool IsRequest { get; }
        bool IsResponse { get; }
        bool IsAccept { get; }
        bool IsReject { get; }
        bool IsError { get; }
        bool IsException { get; }
        bool IsBroadcast { get; }
        bool IsReply { get; }

        /// <summary>
        /// TMessage is constrained to RCBusMessage, so the other message keeps its derived type in
        /// the check.
        /// </summary>
        bool IsResponseToRequest<TMessage>(TMessage otherMessage) where TMessage : RCBusMessage;
        bool IsRequestToResponse<TMessage>(TMessage otherMessage) where TMessage : RCBusMessage;
    }
}
