/*
 * Summarizes how a bus message was answered as a set of flags. DetermineState looks at the sent
 * message and the reply (null meaning none arrived in time), writes flags into this struct and
 * returns a copy of it; the Is properties then read single flags. Because this is a struct, the
 * call changes only the variable it is made on.
 */
using System;
using System.Runtime.InteropServices;

namespace Agilent.RapidControl.DriverBusInterfaces
{
    [ComVisible(false)]
    public struct RCBusMessageReplyState
    {
        /// <summary>
        /// Values are powers of two so several outcomes can be held at once, for example Error
        /// together with Exception and ResponseOutstanding.
        /// </summary>
        [Flags]
        internal enum ReplyStates
        {
            Undefined = 0,
            Accepted = 1,
            Rejected = 2,
            Responded = 4,
            ResponseOutstanding = 8,
            Error = 16,
            Exception = 32,
            NoReply = 64
        }

        private ReplyStates replyState;

        public bool IsUndefined { get { return replyState == ReplyStates.Undefined; } }

        public bool IsAccepted { get { return HasFlag(ReplyStates.Accepted); } }

        public bool IsRejected { get { return HasFlag(ReplyStates.Rejected); } }

        public bool IsResponded { get { return HasFlag(ReplyStates.Responded); } }

        public bool IsResponseOutstanding { get { return HasFlag(ReplyStates.ResponseOutstanding); } }

        public bool IsError { get { return HasFlag(ReplyStates.Error); } }

        public bool IsException { get { return HasFlag(ReplyStates.Exception); } }

        public bool IsNoReply { get { return HasFlag(ReplyStates.NoReply); } }

        /// <summary>
        /// Requests and information expect a reply: a missing reply, or an error or exception
        /// reply, sets Error, and a request answered with an exception ends as Error, Exception and
        /// ResponseOutstanding. Any other kind of sent message may go unanswered and then gets
        /// NoReply; an accept or reject reply to it leaves the state as it was, and any other reply
        /// sets Error.
        /// </summary>
        public RCBusMessageReplyState DetermineState<TMessage>(TMessage sent, TMessage reply) where TMessage : RCBusMessage
        {
            if (sent.IsRequest || sent.IsInformation)
            {
                if (reply == null) // timeout
                {
                    replyState = ReplyStates.Error;
                }
                else if (reply.IsError || reply.IsException)
                {
                    replyState = ReplyStates.Error;

                    if (reply.IsException)
                        replyState |= ReplyStates.Exception;

                    if (sent.IsRequest)
                        replyState |= ReplyStates.ResponseOutstanding;
                }
                else
                {
                    if (reply.IsAccept || reply.IsResponse)
                    {
                        replyState = ReplyStates.Accepted;
                    }
                    else if (reply.IsReject)
                    {
                        replyState = ReplyStates.Rejected;
                    }

                    // A request that was not rejected gains Responded when
                    // reply.IsResponseToRequest(sent) returns true, otherwise ResponseOutstanding;
                    // a plain accept can therefore end as Accepted with ResponseOutstanding.
                    if (!HasFlag(ReplyStates.Rejected) && sent.IsRequest)
                        replyState |= reply.IsResponseToRequest(sent) ? ReplyStates.Responded : ReplyStates.ResponseOutstanding;
                }
            }
            else
            {
                if (reply == null) // timeout is OK
                {
                    replyState = ReplyStates.NoReply;
                }
                else if (reply.IsReject || reply.IsAccept)
                {
                    // OK
                }
                else // This has not to be a erroneous state, but It's likely that the receiver sent something else by mistake
                {
                    replyState = ReplyStates.Error;
                }
            }

            return this;
        }

        /// <summary>
        /// A zero flag would match every state, which is why IsUndefined compares for equality
        /// instead of calling this.
        /// </summary>
        internal bool HasFlag(ReplyStates flag)
        {
            return (replyState & flag) == flag;
        }
    }
}
