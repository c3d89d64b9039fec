/*
 * Holds the state of one SSH channel and routes its data and control messages through the owning
 * SshSession. SetRemoteWindowInfo and SetLocalWindowInfo set the window counters, the Consume and
 * Add methods move them, and ComputeWindowChunk reads the local values to size a send. Outgoing
 * bytes collect in inputBuffer and are cut into packets by window size, or by a byte limit or
 * delimiter, before SendChannelMessageAsync sends them. A separate pendingBuffer accumulates bytes
 * behind a lock on the buffer object. SendCloseAsync detaches the session, after which the
 * null-checked write paths do nothing.
 */
namespace SftpClient
{
    using System;
    using System.Threading.Tasks;

    /// <summary>
    /// Derives from SftpVersionInfo, but Clone is overridden to always throw, so a channel cannot
    /// be copied through it.
    /// </summary>
    internal class SshChannel2 : SftpVersionInfo
    {
        private SshSession session = null;
        private string channelType = null;

        private string channelName = "";
        /// <summary>
        /// Remote-side limits, all set together by SetRemoteWindowInfo; remoteWindow then falls
        /// through ConsumeRemoteWindow and rises through AddRemoteWindow.
        /// </summary>
        private int remoteChannelId = 0;
        private int remoteWindow = 0;
        private int maxPacketSize = 0;
        /// <summary>
        /// localWindow is the int written into the 96 and 97 messages, while the long
        /// localWindowBytes is the cap that ComputeWindowChunk applies.
        /// </summary>
        private int localWindow = 0;
        private long localWindowBytes = 0;
        private int localMaxPacket = 0;

        public bool IsClosed = false;

        private bool eofSent = false;

        private bool closeSent = false;

        /// <summary>
        /// Every pendingBuffer accessor below locks on this buffer object, and DiscardPending may
        /// replace the object with the result of Remove.
        /// </summary>
        private BufferComparer pendingBuffer = new BufferComparer();
        private bool enabled = true;
        private int windowSize = 0;
        /// <summary>
        /// Shared by WriteInputAsync and ReadOutputAsync as the staging area for bytes before they
        /// are cut into packets.
        /// </summary>
        private BufferComparer inputBuffer = new BufferComparer();
        /// <summary>
        /// Set while a WriteInputAsync pass runs, so SetWindowSizeAsync does not start a second
        /// pass; it is cleared in a finally block even if a send throws.
        /// </summary>
        private bool processingInput = false;

        private int status = 0;

        internal SshChannel2(SshSession session, string channelType, string channelName)
        {
            this.session = session;
            this.channelType = channelType;
            this.channelName = channelName;
        }

        public long GetOffset()
        {
            return this.offset;
        }

        public void SetOffset(long value)
        {
            this.offset = value;
        }

        public int GetStatus()
        {
            return this.status;
        }

        public void SetStatus(int value)
        {
            this.status = value;
        }

        public int GetBufferLimit()
        {
            return this.bufferLimit;
        }

        public void SetBufferLimit(int value)
        {
            this.bufferLimit = value;
        }

        public string GetDelimiter()
        {
            return this.delimiter;
        }

        public bool HasDelimiter()
        {
            return this.delimiterFound;
        }

        public void SetDelimiter(string value)
        {
            this.delimiter = value;
        }

        public void SetRemoteWindowInfo(int channelId, int window, int packetSize)
        {
            this.remoteChannelId = channelId;
            this.maxPacketSize = packetSize;
            this.remoteWindow = window;
        }

        public void SetLocalWindowInfo(int window, long windowBytes, int maxPacket)
        {
            this.localWindow = window;
            this.localMaxPacket = maxPacket;
            this.localWindowBytes = windowBytes;
        }

        private long offset = 0;
        private int exitStatus = 0;

        public bool HasPendingData()
        {
            lock (this.pendingBuffer) return this.pendingBuffer.GetCount() > 0;
        }

        public int GetPendingCount()
        {
            lock (this.pendingBuffer) return this.pendingBuffer.GetCount();
        }

        public byte[] ReadPendingData()
        {
            lock (this.pendingBuffer) return this.pendingBuffer.ToArray();
        }

        public void AppendPendingData(byte[] data, int offset, int count)
        {
            lock (this.pendingBuffer) this.pendingBuffer.Append(data, offset, offset + count);
        }

        public void DiscardPending(int count)
        {
            lock (this.pendingBuffer)
            {
                // Discarding every byte clears the buffer in place, and a partial discard keeps
                // the rest: count 3 of 10 pending bytes leaves 7.
                if (count == this.pendingBuffer.GetCount())
                {
                    this.pendingBuffer.Clear();
                }
                else
                {
                    this.pendingBuffer = this.pendingBuffer.Remove(0, count);
                }
            }
        }

        public string GetChannelType()
        {
            return this.channelType;
        }

        public string GetChannelName()
        {
            return this.channelName;
        }

        public int GetRemoteChannelId()
        {
            return this.remoteChannelId;
        }

        public int GetRemoteWindow()
        {
            return this.remoteWindow;
        }

        public int GetMaxPacketSize()
        {
            return this.maxPacketSize;
        }

        public int GetPendingRequests()
        {
            return this.pendingRequests;
        }

        public int GetLocalWindow()
        {
            return this.localWindow;
        }

        public long GetLocalWindowBytes()
        {
            return this.localWindowBytes;
        }

        public int GetLocalMaxPacket()
        {
            return this.localMaxPacket;
        }

        public void ConsumeRemoteWindow(int count)
        {
            // No lower bound is applied, so consuming more than is left makes remoteWindow
            // negative, which SetEnabledAsync treats the same as no window.
            this.remoteWindow -= count;
        }

        public void ConsumeLocalWindowBytes(int count)
        {
            this.localWindowBytes -= (long)count;
        }

        public void AddRemoteWindow(int count)
        {
            this.remoteWindow += count;
        }

        public void AddLocalWindowBytes(int count)
        {
            this.localWindowBytes += (long)count;
        }

        public async Task DrainRequestsAsync()
        {
            // Hands this channel to the session's CloseChannelAsync2; SetEnabledAsync calls it
            // when a channel is re-enabled with remote window left.
            await this.session.CloseChannelAsync2(this);
        }

        public async Task SetEnabledAsync(bool value)
        {
            // The change is applied only when the value differs and the session has finished
            // authentication; otherwise the call is ignored and enabled keeps its old value.
            if (this.enabled != value && this.session != null && this.session.IsAuthComplete())
            {
                this.enabled = value;
                // Only a switch to enabled, with remote window above zero, triggers
                // DrainRequestsAsync.
                if (this.enabled && (this.GetRemoteWindow() > 0)) await this.DrainRequestsAsync();
            }
        }

        public bool IsEnabled()
        {
            return this.enabled;
        }

        public int GetWindowSize()
        {
            return this.windowSize;
        }

        public async Task SetWindowSizeAsync(int value)
        {
            this.windowSize = value;
            // If a pass is already running, its loop condition picks up the new size; otherwise a
            // pass with no new data sends whatever the new size now allows.
            if (!this.processingInput) await this.WriteInputAsync(null);
        }

        public async Task WriteInputAsync(byte[] data)
        {
            this.processingInput = true;
            try
            {
                if ((data != null) && (data.Length > 0)) this.inputBuffer.Append(data);
                // One PacketBuffer is reused for every chunk, and Reset clears it before each
                // WriteBlock.
                PacketBuffer packet = new PacketBuffer();
                // Runs while at least windowSize bytes are buffered and the buffer is not empty.
                // With windowSize 4 and 10 bytes, two 4-byte packets go out and 2 bytes stay. With
                // windowSize 0, any non-empty buffer goes out whole in one packet.
                while (this.inputBuffer.GetCount() >= this.windowSize && this.inputBuffer.GetCount() > 0)
                {
                    if (this.windowSize > 0)
                    {
                        data = this.inputBuffer.GetRange(0, this.windowSize);
                        this.inputBuffer = this.inputBuffer.Remove(0, this.windowSize);
                    }
                    else
                    {
                        data = this.inputBuffer.GetBytes();
                        this.inputBuffer.Clear();
                    }
                    packet.Reset();
                    packet.WriteBlock(data);
                    packet.ResetPosition();
                    if (this.session != null) await this.session.SendChannelMessageAsync(this, packet);
                }
                packet = null;
            }
            finally
            {
                this.processingInput = false;
            }
        }
        
        public async Task ReadOutputAsync(byte[] data)
        {
            if ((data != null) && (data.Length > 0)) this.inputBuffer.Append(data);
            int index = -1;
            PacketBuffer packet = new PacketBuffer();
            // Runs while a positive bufferLimit is reached or the delimiter occurs in the buffer.
            // A delimiter match sends the bytes before it and drops the delimiter: with "\n" and
            // "ab\ncd", index is 2, "ab" is sent, 3 bytes are removed and "cd" stays.
            while ((this.bufferLimit > 0 && this.inputBuffer.GetCount() >= this.bufferLimit && this.inputBuffer.GetCount() > 0)
                || (this.delimiter.Length > 0 && ((index = this.inputBuffer.IndexOf(StringUtil.ToBytes(this.delimiter))) >= 0)))
            {
                if (index >= 0)
                {
                    data = this.inputBuffer.GetRange(0, index);
                    this.inputBuffer = this.inputBuffer.Remove(0, index + this.delimiter.Length);
                }
                else
                {
                    data = this.inputBuffer.GetBytes();
                    this.inputBuffer.Clear();
                }
                // Records whether the last chunk ended at a delimiter, which HasDelimiter reports.
                this.delimiterFound = (index >= 0);
                packet.Reset();
                packet.WriteBlock(data);
                packet.ResetPosition();
                if (this.session != null) await this.session.SendChannelMessageAsync(this, packet);
            }
            packet = null;
        }

        private int pendingRequests = 0;

        private bool delimiterFound = false;

        /// <summary>
        /// With bufferLimit 0 and an empty delimiter, neither split rule in ReadOutputAsync
        /// applies, so it only buffers.
        /// </summary>
        private int bufferLimit = 0;

        private string delimiter = "";

        public async Task WriteBufferAsync(byte[] data)
        {
            // data must not be null, since its Length is read before any session check.
            await this.WriteRangeAsync(data, 0, data.Length);
        }

        public async Task WriteRangeAsync(byte[] data, int offset, int count)
        {
            if (this.session != null)
            {
                // With a positive session send buffer size the bytes go through SendChannelAsync,
                // otherwise through FlushChannelAsync.
                if (this.session.GetSendBufferSize() > 0)
                {
                    await this.session.SendChannelAsync(this, data, offset, count);
                }
                else
                {
                    await this.session.FlushChannelAsync(this, data, offset, count);
                }
            }
        }

        public async Task WriteAsync(byte[] data, int offset, int count)
        {
            if (this.session != null) await this.session.SendChannelAsync(this, data, offset, count);
        }
        
        public async Task ReadRangeAsync(byte[] data, int offset, int count)
        {
            if (this.session != null) await this.session.FlushChannelAsync(this, data, offset, count);
        }

        public bool IsSuccessful()
        {
            // exitStatus starts at 0, so a channel whose status was never set reports success.
            return (this.exitStatus == 0);
        }

        public void SetPendingRequests(int value)
        {
            this.pendingRequests = value;
        }

        public int GetExitStatus()
        {
            return this.exitStatus;
        }

        public void SetExitStatus(int value)
        {
            this.exitStatus = value;
        }

        public bool IsCloseSent()
        {
            return this.closeSent;
        }

        public void SetCloseSent(bool value)
        {
            this.closeSent = value;
        }

        /// <summary>
        /// Sends message 97 at most once. The session is detached and closeSent is set before the await,
        /// so a second or overlapping call finds closeSent true and does nothing. Afterwards the session
        /// is null, so later writes through this channel are skipped.
        /// </summary>
        public async Task SendCloseAsync()
        {
            if (!this.closeSent)
            {
                if (this.session != null)
                {
                    SshSession owner = this.session;
                    this.session = null;
                    this.closeSent = true;
                    PacketBuffer message = ChannelMessages.CreateMessage(97);
                    message.WriteInt32(this.localWindow);
                    // The message is only handed on while the owner is still connected. closeSent and
                    // the detached session stay set either way.
                    if (owner.IsConnected()) await owner.ProcessPacketAsync(message);
                    owner = null;
                    message = null;
                }
            }
        }

        public void SetEofSent(bool value)
        {
            this.eofSent = value;
        }

        public bool IsEofSent()
        {
            return this.eofSent;
        }

        public async Task SendEofAsync()
        {
            // eofSent becomes true even when nothing was sent because the session was null or
            // disconnected, so later calls never send.
            if ((!this.eofSent) && (this.session != null))
            {
                PacketBuffer message = ChannelMessages.CreateMessage(96);
                message.WriteInt32(this.localWindow);
                if (this.session.IsConnected()) await this.session.ProcessPacketAsync(message);
                message = null;
            }
            this.eofSent = true;
        }

        /// <summary>
        /// Unlike the write methods, this does not check for a null session. It fails once
        /// SendCloseAsync has detached the session.
        /// </summary>
        public async Task SendPacketAsync(PacketBuffer packet)
        {
            await this.session.ProcessPacketAsync(packet);
        }

        public async Task SendRequestAsync(PacketBuffer packet, bool wantReply, bool wait)
        {
            // Like SendPacketAsync, this dereferences the session without a null check and fails
            // after SendCloseAsync has run.
            await this.session.ReceivePacketAsync(packet, wantReply, wait);
        }

        public override object Clone()
        {
            // Always throws SshException with code 702.
            throw new SshException(702, "Clone is not supported by SSHChannel.");
        }
        
        public string GetChannelKind()
        {
            return this.channelType;
        }
        
        public int ComputeWindowChunk(int available, int defaultPacket)
        {
            // The chunk is the smallest of available, the local max packet minus 48, and
            // localWindowBytes. If the local max packet is under 48, defaultPacket minus 48 is
            // used instead. Example: available 5000, localMaxPacket 1024 and 800 window bytes give
            // a limit of 976, then 976, then 800.
            long chunk = 0;
            int limit = this.GetLocalMaxPacket() - 48;
            if (limit < 0) limit = (defaultPacket - 48);
            chunk = ((available < limit) ? available : limit);
            chunk = ((chunk < this.GetLocalWindowBytes()) ? chunk : this.GetLocalWindowBytes());
            return (int)chunk;
        }

        public void SetSession(SshSession value)
        {
            this.session = value;
        }

        public SshSession GetSession()
        {
            return this.session;
        }

        public void FlushPendingBuffer(bool value)
        {
            this.pendingBuffer.Flush(value);
        }

        /// <summary>
        /// Does nothing here; a derived channel class can override it to act on incoming packets.
        /// </summary>
        protected internal virtual async Task HandleIncomingAsync(PacketBuffer packet)
        {
        }
    }
}
