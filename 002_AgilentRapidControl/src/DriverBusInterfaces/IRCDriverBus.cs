using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;

namespace Agilent.RapidControl.DriverBusInterfaces
{
    /// <summary>
    /// V1 bus; members marked with ElementNotAvailable fail to compile when called, the others only
    /// warn.
    /// </summary>
    [ComVisible(false)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [Guid("F085BC82-6E67-43EA-963E-49EA95A492C0")]
    public interface IRCDriverBus
	{
		/// <summary>
		/// Informs clients when bus-consumers are added or removed from
		/// the driver bus
		/// </summary>
		event RCBusChangedEventHandler BusConsumersChanged;

        /// <summary>
        /// Sends a message at first priority to a specified receiver.
        /// The intended receiver will perform its purpose and finally (for some message categories) send a related message back.
        /// </summary>
        /// <param name="message">The message to be sent</param>
        /// <param name="receiver">The receiver of the message.</param>
        /// <param name="senderToken">Will be accepted only if not null or empty string and match to Bus consumer registered on Driver Bus. </param>
        /// <returns>true if the message has been sent to the receiver </returns>
        [Obsolete(V1ObsoletionConstants.DoNotUseForNewComponents, false)]
        bool Send(RCBusMessage message, RCBusConsumerDescriptor receiver, string senderToken);

        /// <summary>
        /// Sends a message at first priority to a specified receiver.
        /// The intended receiver will perform its purpose and (for some message categories) send a related message back. This result is asynchroneously reported via a callback.
        /// </summary>
        /// <param name="message">The message to be sent.</param>
        /// <param name="receiver">The receiver of the message.</param>
        /// <param name="onReceiveAction">Action to be performed when a related message was received from the message sent via SendWithCallback. </param>
        /// <param name="token">Bus consumer of SendWithCallback has to pass proper leading bus token as parameter. This information is used for security. Not null or empty string is accepted only.</param>
        /// <param name="timeOutSpan">Waiting time for a response. Default is 30 seconds. The specified value will be rounded down to the nearest whole number of milliseconds.  Specify zero (0) to indicate that the send operation should block indefinitely. </param>
        /// <returns>a wait handle that is signaled when a related message was received or a timeout occurred. An exception will be thrown when the receiver threw a nonrecoverable exception. </returns>
          [Obsolete(V1ObsoletionConstants.ElementNotAvailable, true)]
        WaitHandle SendWithCallback(RCBusMessage message, RCBusConsumerDescriptor receiver, string token, RCBusMessageReceiveAction<RCBusMessage> onReceiveAction, TimeSpan? timeOutSpan = null);

        /// <summary>
        /// Sends a message to a specified receiver at first priority.
        /// The intended receiver will perform its purpose and (for some message categories) send a related message back. This result is asynchroneously reported via a callback.
        /// </summary>
        /// <typeparam name="TPayload">Type of payload to be serialized</typeparam>
        /// <param name="messageType">Type of message to be sent</param>
        /// <param name="payLoad">payload to be serialized and sent via SendWithCallback</param>
        /// <param name="receiver">The receiver of the message.</param>
        /// <param name="onReceiveAction">Action to be performed when a related message was received from the message sent via SendWithCallback. </param>
        /// <param name="token">Bus consumer of SendWithCallback has to pass proper leading bus token as parameter. This information is used for security. Not null or empty string is accepted only.</param>
        /// <param name="timeOutSpan">Waiting time for a response. Default is 30 seconds. The specified value will be rounded down to the nearest whole number of milliseconds.  Specify zero (0) to indicate that the send operation should block indefinitely. </param>
        /// <returns>a wait handle that is signaled when a related message was received or a timeout occurred. An exception will be thrown when the receiver threw a nonrecoverable exception. </returns>
        [Obsolete(V1ObsoletionConstants.ElementNotAvailable, true)]
        WaitHandle SendWithCallback<TPayload>(RCBusMessageType messageType, TPayload payLoad, RCBusConsumerDescriptor receiver, string token, RCBusMessageReceiveAction<RCBusMessage> onReceiveAction, TimeSpan? timeOutSpan = null);

        /// <summary>
        /// Sends a notification to all bus consumers who subscribed to receives this message.  
        /// The intended receiver or all intended receivers will perform their purpose and (for some message categories) send a related message back to the parent receiver/initiator of the notification. 
        /// This result is asynchroneously reported via a callback.
        /// </summary>
        /// <param name="message">The message to be sent</param>
        /// <param name="senderToken">Bus consumer has to pass proper leading bus token as parameter. This information is used for security.</param>
        /// <returns>true if the message has been sent successfully to the other bus consumers</returns>
        [Obsolete(V1ObsoletionConstants.DoNotUseForNewComponents, false)]
        bool Broadcast(RCBusMessage message, string senderToken);

        /// <summary>
        /// Returns all bus consumers currently active on the driver bus.
        /// </summary>
        /// <returns>All bus consumers currently active on the driver bus.</returns>
        RCBusConsumerDescriptor[] GetActiveConsumerDescriptors();

        /// <summary>
        /// Returns all message descriptors attached with a bus consumer. Bus consumers can be obtained via GetActiveBusConsumerDescriptors.
        /// </summary>
        /// <param name="consumerDescriptor">bus consumer to seek for</param>
        /// <returns>all message descriptors of bus consumer, may be null</returns>
        IEnumerable<RCBusMessageDescriptor> GetMessageDescriptorsOrNull(RCBusConsumerDescriptor consumerDescriptor);

        /// <summary>
        /// Gets the payload of the RCBusMessage 
        /// </summary>
        /// <typeparam name="TPayload"></typeparam>
        /// <param name="message">The message to retrieve the payload from</param>
        /// <param name="enforceTypeCheck">if True then Type of payload is checked. Otherwise null of any type is returned.</param>
        /// <returns>TPayload object of type TPayload or null</returns>
        [Obsolete(V1ObsoletionConstants.ElementNotAvailable, true)]
        TPayload GetPayloadOrDefault<TPayload>(RCBusMessage message, bool enforceTypeCheck = true);

        /// <summary>
        /// Serializes the payload encapsulated in the RCBusMessage given.
        /// </summary>
        /// <typeparam name="TPayload">type of payload</typeparam>
        /// <param name="message">Message to be serialized</param>
        /// <param name="payload">Payload of type TPayload to be serialized. Cannot be null.</param>
        /// <param name="enforceTypeCheck">if True then Type of payload is checked. Otherwise null of any type is serialized</param>
        /// <param name="treatErrorsAsExceptions">if false then errors of serialization raise an error-event.</param>
        /// <returns>serialized payload or an empty string (when serialization failed without raising an exception)</returns>
        [Obsolete(V1ObsoletionConstants.ElementNotAvailable, true)]
        string GetSerializedPayloadOrEmpty<TPayload>(RCBusMessage message, TPayload payload, bool enforceTypeCheck = true, bool treatErrorsAsExceptions = false);

        /// <summary>
        /// Returns true if the RCBusMessage encapsulates a known, default serialization format that the DriverBus can undo.
        /// </summary>
        /// <param name="message">Message whose payload might be encapsulated in a known, default serialization format that DriverBus can undo.</param>
        /// <returns>True if payload is encapsulated in a known, default serialization format that the DriverBus can undo.</returns>
        [Obsolete(V1ObsoletionConstants.ElementNotAvailable, true)]
        bool HasStandardSerializedPayload(RCBusMessage message);
    }

    /// <summary>
    /// V2 bus; sends take a message type plus an already serialized payload, so the bus never
    /// serializes objects.
    /// </summary>
    public interface IRCDriverBusV2
    {
        /// <summary>
        /// Informs clients when bus-consumers are added or removed from the driver bus
        /// </summary>
        event RCBusChangedEventHandler BusConsumersChanged;

        /// <summary>
        /// Returns all bus consumers currently active on the driver bus.
        /// </summary>
        /// <returns>All bus consumers currently active on the driver bus.</returns>
        RCBusConsumerDescriptor[] GetActiveConsumerDescriptors();

        /// <summary>
        /// Updates the driver bus with the modified descriptor of a consumer bus.
        /// Token needs to match the token of the descriptor to be updated (i.e. token of modifiedDescriptor)
        /// For more details refer to GenericLCClassLib.GenericIFSupport.MessageConsumers.UpdateRCBusConsumerDescriptor(...)
        /// </summary>
        /// <param name="modifiedDescriptor">modified descriptor, e.g.: changed IRCBusConsumer identification or updated internal state or updated message descriptors</param>
        /// <param name="token">same token inside modifiedDescriptor</param>
        void UpdateBusConsumerDescriptor(RCBusConsumerDescriptor modifiedDescriptor, string token);

        /// <summary>
        /// Returns all message descriptors attached with a bus consumer. Bus consumers can be obtained via GetActiveBusConsumerDescriptors.
        /// </summary>
        /// <param name="consumerDescriptor">bus consumer to seek for</param>
        /// <returns>all message descriptors of bus consumer, may be null</returns>
        [ComVisible(false)]
        IEnumerable<RCBusMessageDescriptor> GetMessageDescriptorsOrNull(RCBusConsumerDescriptor consumerDescriptor);

        /// <summary>
        /// Sends the given message to the given receiver on behalf of a registered sender.
        /// Messages with the type of IsResponseOK(), IsResponseDenied(), IsResponseError() and IsResponseException()
        /// encapsulate a correspondenceId of their corresponding request message.
        /// </summary>
        /// <param name="messageType">messageType to be sent with correspondenceId</param>
        /// <param name="serializedPayload">payload with format of messageType</param>
        /// <param name="receiver">Receiver of the message to be sent.</param>
        /// <param name="senderToken">Must be a token as returned in SetBus during registration of the sender. If the token doesn't match the registered sender the message cannot be dispatched. Use the specified token in consumer's header.</param>
        /// <param name="correspondenceId">may be used with messageType IsResponseOK(), IsResponseDenied(), IsResponseError() or IsResponseException() only.</param>
        /// <returns>Message including Sender which is last attached to message by driver bus.</returns>
        IRCBusMessageV2 Send(RCBusMessageType messageType, string serializedPayload, RCBusConsumerDescriptor receiver, string senderToken, string correspondenceId = null, IRCDriverBusSendContext context = null);

        /// <summary>
        /// Sends the given notification to all registered consumers on behalf of a registered sender who is not registered with the driver buss
        /// Messages with the type of IsInformation() with or without response required 
        /// </summary>
        /// <param name="messageType">Informations to be broadcasted.</param>
        /// <param name="serializedPayload">Payload of type of information with or without response required only.</param>
        /// <param name="senderToken">Must be a non-empty token.</param>
        /// <param name="correspondenceId"></param>
        /// <returns></returns>
        bool Broadcast(RCBusMessageType messageType, string serializedPayload, string senderToken, string correspondenceId = null);
    }
}
