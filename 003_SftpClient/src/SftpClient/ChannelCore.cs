namespace SftpClient
{
    /// <summary>
    /// A session channel of the sync engine (shell, exec, scp, sftp): the SSH channel plus the
    /// session it runs on, its lock, the transfer id and step of a running operation, whether it
    /// runs in the background (Async) and the last error. OnChannelOpened attaches it to a session
    /// and opens it there; SFTP opens its own channel when it starts.
    /// </summary>
    internal class ChannelCore : SshChannel3
    {
        protected internal bool Async = false;
        protected internal bool ChannelOpen = false;
        protected internal int Direction = 0;
        protected internal int Step = 0;
        protected internal string TransferId = "";
        protected internal SecureTransferSession Session = null;
        protected internal object SyncRoot = null;
        protected internal EngineException LastError = null;

        public ChannelCore(string name) : base(null, "session", name) {}

        internal ChannelCore(SshTransportBase transport, string channelType, string channelName) : base(transport, channelType, channelName) {}

        public void SetAsync(bool value) { Async = value; }
        public bool IsActive() { return Async; }
        public bool IsOpen() { return ChannelOpen; }
        // The step of the running operation; 0 when idle.
        public int GetStatus() { return Step; }
        public void Fail(int code, string message) { LastError = new EngineException(code, message); }

        public virtual void OnChannelOpened(SecureTransferSession session)
        {
            ChannelOpen = true;
            Session = session;
            SyncRoot = session.izr;
            SetOwner(session);
            SetCloseSent(false);
            SetEofSent(false);
            ThreadHelper.Put(session.GetChannels(), GetChannelArgs() ?? "", this);
            if (!(this is SftpSession4)) session.SendChannelOpen(this, null);
        }

        // The scp channel opens through here and then sends its command.
        public virtual void ReportCommand(SecureTransferSession session) { OnChannelOpened(session); }

        // Clears what belongs to one connection; the channel's settings stay (Reset clears those).
        public void ResetState()
        {
            ChannelOpen = false;
            Async = false;
            Direction = 0;
            Step = 0;
            Session = null;
            SyncRoot = null;
            LastError = null;
            SetOwner(null);
        }

        public virtual void Reset() {}
        public virtual void CopyFrom(ChannelCore other) {}
        public virtual void DispatchPending() { ProcessQueue(); }
        public virtual void ProcessQueue() {}
        public virtual void OnClosed() { ChannelOpen = false; }

        protected internal override void OnPacketReceived(ByteReader packet) { OnDataReceived(packet); }
        public virtual void ReceiveData(ByteReader packet) { OnDataReceived(packet); }
        protected internal virtual void OnDataReceived(SftpPacket data) {}
        public virtual void ReceiveExtendedData(ByteReader packet) {}
        public virtual void HandleRequest(string requestType, ByteReader packet, bool[] handled) {}

        /// <summary>
        /// One queued upload of a channel transfer: a file or stream with its target, or the start
        /// or end of a directory (DirectoryName set). Nested so it does not meet the async engine's
        /// TransferItem.
        /// </summary>
        internal sealed class TransferItem
        {
            public TransferStream Stream = null;
            public long Size = 0;
            public string LocalPath = "";
            public string RemoteFile = "";
            public string RemoteDirectory = "";
            public string DirectoryName = "";
            public bool IsStart = false;
            public bool CloseWhenDone = false;
        }
    }
}
