/*
 * Callback for the V1 send-with-callback. It receives the receive state, the sent message, the
 * reply state and the reply message.
 */
using System;
using System.Runtime.InteropServices;

namespace Agilent.RapidControl.DriverBusInterfaces
{
    [ComVisible(false)]
    [Obsolete(V1ObsoletionConstants.DoNotUseForNewComponents, false)]
    public delegate void RCBusMessageReceiveAction<in TMessage>(RCBusMessageReceiveState receiveState, TMessage sentMessage, RCBusMessageReplyState replyState, TMessage replyMessage) where TMessage : RCBusMessage;
}
