/*
 * Runs the async setup of an SFTP channel as a hand-written state machine. It awaits a first call
 * on fileInfo, then requests either the "sftp" subsystem or an "exec" of
 * owner.certificateThumbprint, and falls back to a "shell" request if that request throws
 * SshException. It then sends a type-1 header carrying owner.openFlags, waits until the owner has
 * a queued reply, and reads the negotiated version and any "newline" extension from it.
 * SftpConnection supplies locked packet and request-id queues plus transport teardown, and
 * ByteBuffer pairs a byte array with an offset.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace SftpClient
{
    internal sealed partial class SftpSession2 : SshChannel
    {
        private sealed partial class InitializeAsyncStateMachine : IAsyncStateMachine
        {
            /// <summary>
            /// Each call resumes at the await point recorded in state: -1 means running, 0 to 6
            /// mark suspension points, and -2 means finished. Each stage block is guarded by
            /// resumeState so a resumed call skips the stages already done and falls through the
            /// later ones.
            /// </summary>
            void IAsyncStateMachine.MoveNext()
            {
                // The local copy is compared by every stage guard and is reset to -1 on resume, so
                // after resuming at 3, for example, the guards for 4, 5 and 6 still run in order.
                int resumeState = this.state;
                try
                {
                    InitializeAsyncStateMachine machine;
                    if(resumeState <= 0)
                    {
                        TaskAwaiter connectAwaiter;
                        if(resumeState != 0)
                        {
                            // State -1 (first entry) starts this call; state 0 means it was
                            // suspended here and the stored awaiter is reclaimed below.
                            connectAwaiter = this.fileInfo.Wj(this.owner, null).GetAwaiter();
                            if(!connectAwaiter.IsCompleted)
                            {
                                this.state = resumeState = 0;
                                this.awaiter = connectAwaiter;
                                machine = this;
                                this.builder.AwaitUnsafeOnCompleted(ref connectAwaiter, ref machine);
                                return;
                            }
                        }
                        else
                        {
                            connectAwaiter = this.awaiter;
                            this.awaiter = new TaskAwaiter();
                            this.state = resumeState = -1;
                        }
                        connectAwaiter.GetResult();
                        // Cleared before the channel request, so only an SshException from that
                        // request can select the shell fallback.
                        this.errorFlag = 0;
                    }
                    if(resumeState <= 2)
                    {
                        try
                        {
                            TaskAwaiter requestAwaiter;
                            // Resuming at 1 or 2 reclaims the awaiter inside the try, so an
                            // SshException raised by GetResult on resume is still caught and leads
                            // to the fallback.
                            if(resumeState == 1 || resumeState == 2)
                            {
                                requestAwaiter = this.awaiter;
                                this.awaiter = new TaskAwaiter();
                                this.state = resumeState = -1;
                            }
                            else if(StringUtil.yi(this.owner.certificateThumbprint))
                            {
                                requestAwaiter = this.fileInfo.A(this.owner, "subsystem", "sftp").GetAwaiter();
                                if(!requestAwaiter.IsCompleted)
                                {
                                    this.state = resumeState = 2;
                                    this.awaiter = requestAwaiter;
                                    machine = this;
                                    this.builder.AwaitUnsafeOnCompleted(ref requestAwaiter, ref machine);
                                    return;
                                }
                            }
                            else
                            {
                                requestAwaiter = this.fileInfo.A(this.owner, "exec", this.owner.certificateThumbprint).GetAwaiter();
                                if(!requestAwaiter.IsCompleted)
                                {
                                    this.state = resumeState = 1;
                                    this.awaiter = requestAwaiter;
                                    machine = this;
                                    this.builder.AwaitUnsafeOnCompleted(ref requestAwaiter, ref machine);
                                    return;
                                }
                            }
                            requestAwaiter.GetResult();
                        }
                        catch(SshException ex)
                        {
                            // The exception is kept rather than rethrown; errorFlag persists
                            // across suspensions so the fallback block below still runs after
                            // resuming at 3.
                            this.capturedError = ex;
                            this.errorFlag = 1;
                        }
                    }
                    // Runs the fallback when either channel request failed. A failure of the
                    // "shell" request itself is not caught here and ends the whole method through
                    // the outer catch.
                    if(resumeState <= 3 && this.errorFlag == 1)
                    {
                        TaskAwaiter shellAwaiter;
                        if(resumeState != 3)
                        {
                            this.error = (SshException)this.capturedError;
                            this.fileInfo.kf("Request for sftp subsystem failed; attempting fallback.");
                            shellAwaiter = this.fileInfo.A(this.owner, "shell", (string)null).GetAwaiter();
                            if(!shellAwaiter.IsCompleted)
                            {
                                this.state = resumeState = 3;
                                this.awaiter = shellAwaiter;
                                machine = this;
                                this.builder.AwaitUnsafeOnCompleted(ref shellAwaiter, ref machine);
                                return;
                            }
                        }
                        else
                        {
                            shellAwaiter = this.awaiter;
                            this.awaiter = new TaskAwaiter();
                            this.state = resumeState = -1;
                        }
                        shellAwaiter.GetResult();
                        // A successful fallback clears the stored error, so the earlier
                        // SshException is not reported.
                        this.error = null;
                    }
                    if(resumeState <= 4)
                    {
                        TaskAwaiter<int> countAwaiter;
                        if(resumeState != 4)
                        {
                            this.capturedError = null;
                            // The header of type 1 carries owner.openFlags as the highest protocol
                            // version this side offers; the log text below names the exchange "FXP
                            // initialization".
                            this.packet = FileProtocol.CreateHeader((byte)1);
                            this.packet.WriteInt32(this.owner.openFlags);
                            countAwaiter = this.owner.ReadHandleAsync(this.packet).GetAwaiter();
                            if(!countAwaiter.IsCompleted)
                            {
                                this.state = resumeState = 4;
                                this.intAwaiter = countAwaiter;
                                machine = this;
                                this.builder.AwaitUnsafeOnCompleted(ref countAwaiter, ref machine);
                                return;
                            }
                        }
                        else
                        {
                            countAwaiter = this.intAwaiter;
                            this.intAwaiter = new TaskAwaiter<int>();
                            this.state = resumeState = -1;
                        }
                        this.count = countAwaiter.GetResult();
                        // The integer produced by ReadHandleAsync becomes the request id passed to
                        // WriteChunkAsync for the same exchange.
                        this.requestId = this.count;
                    }
                    if(resumeState <= 5)
                    {
                        if(resumeState == 5)
                        {
                            TaskAwaiter resumedAwaiter = this.awaiter;
                            this.awaiter = new TaskAwaiter();
                            this.state = resumeState = -1;
                            resumedAwaiter.GetResult();
                        }
                        // Polls until the owner reports at least one pending packet, awaiting the
                        // fileInfo call each time; this ensures PeekPacket below has an entry to
                        // read. Resuming at 5 re-checks the condition before waiting again.
                        while(this.owner.GetPendingPacketCount() == 0)
                        {
                            TaskAwaiter waitAwaiter = ((CommandSource)this.fileInfo).a().GetAwaiter();
                            if(!waitAwaiter.IsCompleted)
                            {
                                this.state = resumeState = 5;
                                this.awaiter = waitAwaiter;
                                machine = this;
                                this.builder.AwaitUnsafeOnCompleted(ref waitAwaiter, ref machine);
                                return;
                            }
                            waitAwaiter.GetResult();
                        }
                    }
                    TaskAwaiter writeAwaiter;
                    if(resumeState != 6)
                    {
                        // Takes the head packet and removes it from the owner's queue before the
                        // write, so that packet is not read a second time.
                        this.negotiationPacket = this.owner.PeekPacket();
                        this.owner.DequeuePacket();
                        writeAwaiter = this.owner.WriteChunkAsync(this.negotiationPacket, 2, 0, this.requestId, "FXP initialization").GetAwaiter();
                        if(!writeAwaiter.IsCompleted)
                        {
                            this.state = resumeState = 6;
                            this.awaiter = writeAwaiter;
                            machine = this;
                            this.builder.AwaitUnsafeOnCompleted(ref writeAwaiter, ref machine);
                            return;
                        }
                    }
                    else
                    {
                        writeAwaiter = this.awaiter;
                        this.awaiter = new TaskAwaiter();
                        this.state = resumeState = -1;
                    }
                    writeAwaiter.GetResult();
                    // The peer's version is read first, then capped by the offered one: offered 3
                    // and received 6 gives 3, and offered 6 and received 3 gives 3.
                    this.owner.errorCode = this.negotiationPacket.ReadInt32();
                    this.owner.errorCode = Math.Min(this.owner.openFlags, this.owner.errorCode);
                    // Extension pairs are parsed only for a negotiated version above 3. The loop
                    // reads name/value pairs until the packet is exhausted and stops at the first
                    // "newline" pair, whose value is converted by StringUtil.yG into commandBytes.
                    if(this.owner.errorCode > 3)
                    {
                        while(this.negotiationPacket.GetPosition() < this.negotiationPacket.GetLength())
                        {
                            this.extensionName = this.negotiationPacket.ReadDecoded();
                            this.extensionValue = this.negotiationPacket.ReadDecoded();
                            if(this.extensionName.Equals("newline"))
                            {
                                this.owner.commandBytes = StringUtil.yG(this.extensionValue);
                                break;
                            }
                            // Names and values of non-matching pairs are cleared so that none
                            // stays referenced after the loop.
                            this.extensionName = null;
                            this.extensionValue = null;
                        }
                    }
                    this.fileInfo.kf("Negotiated SFTP protocol draft version: " + Convert.ToString(this.owner.errorCode));
                    // ChannelOpen is set only after negotiation has fully succeeded. Any exception
                    // before this point leaves it unset.
                    this.owner.ChannelOpen = true;
                }
                catch(Exception ex)
                {
                    // On any failure the machine is marked finished, both packet references are
                    // released, and the exception goes to the returned task; ChannelOpen stays
                    // unset.
                    this.state = -2;
                    this.packet = null;
                    this.negotiationPacket = null;
                    this.builder.SetException(ex);
                    return;
                }
                // The success path does the same cleanup as the failure path, then completes the
                // task.
                this.state = -2;
                this.packet = null;
                this.negotiationPacket = null;
                this.builder.SetResult();
            }

            void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine) { }
        }
    }
}
namespace SftpClient
{
    /// <summary>
    /// Holds a byte array together with a read or write offset that starts at zero. The constructor
    /// stores the given array reference and does not copy it.
    /// </summary>
    internal sealed class ByteBuffer
    {
        public byte[] Bytes = null;
        public long Offset = 0;

        internal ByteBuffer(byte[] bytes)
        {
            Bytes = bytes;
        }
    }
    /// <summary>
    /// Holds per-connection values plus two queues: reply packets kept in priority order and
    /// request ids kept in insertion order.
    /// </summary>
    internal sealed class SftpConnection
    {
        public int Status = 0;
        public int ErrorCode = 0;
        public string HostName = "";
        public string UserName = "";
        public byte[] SessionId = null;
        public int MaxPacketSize = 0;
        public long BytesSent = 0;
        public long BytesReceived = 0;
        public long WindowSize = 0;
        public long Offset = 0;
        public int Retries = 0;
        public int Timeout = 0;
        public byte[] Nonce = null;
        ItemList requestIds = new ItemList();
        ItemList packets = new ItemList();
        public bool ShouldCloseStreams = true;
        public bool IsConnected = false;
        public bool IsClosed = false;
        public bool IsEncrypted = true;
        public bool IsAuthenticated = false;
        public bool IsBusy = false;
        public bool IsReadOnly = false;
        public bool IsDisposed = false;
        public bool IsFlushing = false;
        public int MaxRetries = 3;
        public int NextSequence = 0;
        public int SendBufferSize = 8;
        public int ReceivedCount = 0;
        public int Priority = 0;
        public int Mode = 0;
        public long TotalLength = 0;
        public long Position = 0;
        public string ServerVersion = "";
        public string ClientVersion = "";
        public AttributeSet Transport = null;
        public AttributeSet SecondaryTransport = null;
        public string Language = "";
        public string Comment = "";
        public string Locale = "";
        public string Banner = "";
        public byte[] PrivateKey = null;
        public byte[] PublicKey = null;
        public byte[] Signature = null;
        public AsnTime Credential = null;
        public ArchiveEntry AuthState = null;
        public ItemList Messages = new ItemList();
        public SshException LastException = null;

        public bool ContainsRequestId(int requestId)
        {
            return requestIds.Contains(requestId);
        }
        /// <summary>
        /// Insertion runs under lock(this) so concurrent enqueues and dequeues do not corrupt the
        /// list. FileProtocol.InsertByPriority decides where the packet goes in the list.
        /// </summary>
        public void EnqueuePacket(PacketBuffer packet)
        {
            lock(this)
            {
                FileProtocol.InsertByPriority(packet, packets);
            }
        }

        /// <summary>
        /// Reads index 0 without taking the lock. Callers check GetPacketCount or a similar count
        /// first, as the initialization wait loop does.
        /// </summary>
        public PacketBuffer PeekPacket()
        {
            return (PacketBuffer)packets[0];
        }

        public void DequeuePacket()
        {
            lock(this)
            {
                packets.RemoveAt(0);
            }
        }

        public int GetPacketCount()
        {
            return packets.Count;
        }

        /// <summary>
        /// Ids are appended, so PeekRequestId and RemoveRequestId act on the oldest id first.
        /// </summary>
        public void AddRequestId(int requestId)
        {
            lock(this)
            {
                requestIds.Add(requestId);
            }
        }

        public int PeekRequestId()
        {
            return (int)requestIds[0];
        }

        public void RemoveRequestId()
        {
            lock(this)
            {
                requestIds.RemoveAt(0);
            }
        }
        public int GetRequestIdCount()
        {
            return requestIds.Count;
        }
        /// <summary>
        /// Tears down the primary transport, then the secondary one. For the primary, the awaited
        /// h() call runs first and IOException is ignored. pv() is called on either transport only
        /// when ShouldCloseStreams is set. Each field is set to null after its step, so a second
        /// call does nothing for a transport already cleared. An exception other than IOException
        /// propagates and leaves that field set.
        /// </summary>
        public async Task CloseAsync()
        {
            if(Transport != null)
            {
                try
                {
                    await Transport.h();
                }
                catch(System.IO.IOException)
                {
                }
                if(ShouldCloseStreams)
                {
                    try
                    {
                        Transport.pv();
                    }
                    catch(System.IO.IOException)
                    {
                    }
                }
                Transport = null;
            }
            if(SecondaryTransport != null)
            {
                if(ShouldCloseStreams)
                {
                    try
                    {
                        SecondaryTransport.pv();
                    }
                    catch(System.IO.IOException)
                    {
                    }
                }
                SecondaryTransport = null;
            }
        }
    }
}
namespace SftpClient
{
    /// <summary>
    /// Forwards the session and callbacks objects to TransferSession and adds no members of its
    /// own.
    /// </summary>
    internal sealed class SftpChannelHandle : TransferSession, IClientCallbacks
    {
        public SftpChannelHandle(object session, object callbacks) : base(session, callbacks) { }
    }
}
