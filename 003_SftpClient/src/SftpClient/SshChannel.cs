/*
 * Models SSH channels: a base channel with open, failure and reset state, and a session channel
 * that keeps terminal, file-name and output settings and handles incoming packets. OpenAsync binds
 * a channel to an SshEngine, and every packet handler then routes data through that engine's Fire
 * methods. Reset clears the connection binding, while OnReset clears only the session-specific
 * fields. ReleaseResources marks the channel disposed before calling Reset, so that flag survives
 * the reset.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace SftpClient
{
    /// <summary>
    /// Base channel whose state lives in protected internal fields that derived types and the
    /// engine read directly.
    /// </summary>
    internal class SshChannel : SshChannel2
    {
        protected internal bool Active = false;
        protected internal bool ChannelOpen = false;
        protected internal int Counter = 0;
        protected internal string ChannelId = "";
        protected internal int WindowSize = 0;
        protected internal SshEngine Connection = null;
        protected internal object Handle = null;
        /// <summary>
        /// Set only by SetFailure and cleared by Reset.
        /// </summary>
        protected internal SshException Failure = null;

        /// <summary>
        /// Uses a null session and the channel type "session".
        /// </summary>
        public SshChannel(string channelName) : base(null, "session", channelName)
        {
        }

        public SshChannel(SshSession session, string channelType, string channelName) : base(session, channelType, channelName)
        {
        }

        public void SetActive(bool value)
        {
            Active = value;
        }

        public bool IsActive()
        {
            return Active;
        }

        public bool IsOpen()
        {
            return this.ChannelOpen;
        }

        public int GetWindowSize2()
        {
            return WindowSize;
        }

        public void SetFailure(int code, string message)
        {
            Failure = new SshException(code, message);
        }

        /// <summary>
        /// Requires a non-null connection, because its Handle is read right after it is stored.
        /// </summary>
        public virtual async Task OpenAsync(SshEngine connection)
        {
            this.ChannelOpen = true;
            this.Connection = connection;
            this.Handle = this.Connection.Handle;
            this.SetSession(connection);
            // Clears the close and EOF flags so a reopened channel does not look half-closed.
            this.SetCloseSent(false);
            this.SetEofSent(false);
            // Passes the connection's attributes, the channel name (or an empty string when it is
            // null) and this channel to Utilities.SyncSet.
            Utilities.SyncSet(connection.GetAttributes(), this.GetChannelName() ?? "", this);
            // SftpSession2 instances skip the channel command sent here with a null argument.
            if (!(this is SftpSession2))
            {
                await connection.SendChannelCommandAsync(this, null);
            }
        }

        /// <summary>
        /// Does not call OnReset, so subclass fields are kept unless OnReset is called separately.
        /// </summary>
        public void Reset()
        {
            this.ChannelOpen = false;
            Active = false;
            Counter = 0;
            WindowSize = 0;
            Connection = null;
            this.Handle = null;
            Failure = null;
            SetSession(null);
        }

        /// <summary>
        /// The virtual members below do nothing in the base class, so derived types override only
        /// what they need.
        /// </summary>
        public virtual void OnReset()
        {
        }

        public virtual void CopyStateFrom(SshChannel other)
        {
        }

        public virtual async Task CloseAsync()
        {
        }

        public virtual void ReleaseResources()
        {
        }

        public virtual async Task HandleRequestAsync(PacketBuffer request)
        {
        }

        public virtual void HandleChannelRequest(string requestName, PacketBuffer request, bool[] wantReply)
        {
        }

        public virtual async Task HandleExtendedDataAsync(PacketBuffer request)
        {
        }
    }

    /// <summary>
    /// Session channel holding PTY and terminal settings, a file name with a forced extension,
    /// output bytes, and the exit status or signal reported by the peer.
    /// </summary>
    internal class SessionChannel : SshChannel
    {
        private bool usePty = true;
        private string terminalType = "vt100";
        private int columns = 80;
        private int rows = 24;
        private bool interactive = false;
        private byte[] payload = PlatformInfo.DefaultPayload;
        private bool disposed = false;
        private int exitStatus = 0;
        protected internal long RemoteWindow = 0;
        private string fileName = "";
        private string extension = PlatformInfo.DefaultExtension;
        private string exitMessage = "";
        protected internal string Subsystem = "";
        protected internal ByteStream OutputStream = null;

        public SessionChannel(string channelName) : base(channelName)
        {
        }

        /// <summary>
        /// Clears file, subsystem, output and window state but keeps the terminal settings, the
        /// payload and exitMessage.
        /// </summary>
        public override void OnReset()
        {
            disposed = false;
            this.exitStatus = 0;
            RemoteWindow = 0;
            WindowSize = 0;
            fileName = "";
            extension = PlatformInfo.DefaultExtension;
            Subsystem = "";
            OutputStream = null;
        }

        public override void CopyStateFrom(SshChannel other)
        {
            // Throws InvalidCastException unless other is a SessionChannel. OutputStream and the
            // payload array are shared by reference, and exitStatus, RemoteWindow and disposed are
            // not copied.
            SessionChannel source = (SessionChannel)other;
            fileName = source.fileName;
            extension = source.extension;
            Subsystem = source.Subsystem;
            OutputStream = source.OutputStream;
            usePty = source.usePty;
            terminalType = source.terminalType;
            columns = source.columns;
            this.rows = source.rows;
            interactive = source.interactive;
            this.payload = source.payload;
        }

        public void SetDisposed(bool value)
        {
            disposed = value;
        }

        public void SetExtension(string value)
        {
            extension = value;
        }

        public void SetSubsystem(string value)
        {
            Subsystem = value;
        }

        public void SetUsePty(bool value)
        {
            usePty = value;
        }

        public void SetTerminalType(string value)
        {
            terminalType = value;
        }

        public void SetColumns(int value)
        {
            columns = value;
        }

        public void SetRows(int value)
        {
            this.rows = value;
        }

        public void SetInteractive(bool value)
        {
            interactive = value;
        }

        public void SetPayload(byte[] value)
        {
            this.payload = value;
        }

        public bool IsDisposed()
        {
            return disposed;
        }

        /// <summary>
        /// Hides the base method of the same name and returns the status stored from an
        /// "exit-status" request.
        /// </summary>
        public int GetWindowSize2()
        {
            return this.exitStatus;
        }

        public string GetFileName()
        {
            return fileName;
        }

        /// <summary>
        /// Returns the extension that SetFileName appends.
        /// </summary>
        public string HasPendingData()
        {
            return extension;
        }

        public string GetSubsystem()
        {
            return Subsystem;
        }

        /// <summary>
        /// Returns the usePty flag.
        /// </summary>
        public bool GetRemoteChannelId()
        {
            return usePty;
        }

        public string GetTerminalType()
        {
            return terminalType;
        }

        /// <summary>
        /// Returns the column count.
        /// </summary>
        public int GetWindowSize()
        {
            return columns;
        }

        public int GetRows()
        {
            return this.rows;
        }

        /// <summary>
        /// Returns the interactive flag.
        /// </summary>
        public bool GetPendingCount()
        {
            return interactive;
        }

        public byte[] GetPayload()
        {
            return this.payload;
        }

        public void SetFileName(string value)
        {
            // Uses the extension current at call time, so call SetExtension first. Example: with
            // ".log", "report" becomes "report.log", while "report.log" is left as is.
            if (!StringUtil.IsNullOrEmpty(value) && !value.EndsWith(extension, StringComparison.Ordinal))
            {
                value += extension;
            }
            fileName = value;
        }

        /// <summary>
        /// A null value clears the output. Otherwise the array is wrapped in a ByteArrayStream.
        /// </summary>
        public void SetOutput(byte[] value)
        {
            if (value == null) OutputStream = null;
            else OutputStream = new ByteArrayStream(value);
        }

        /// <summary>
        /// Raises the bytes as extended data on the engine, and does nothing while the channel is
        /// unbound.
        /// </summary>
        public virtual void ReceiveData(byte[] data)
        {
            if (Connection != null)
            {
                Connection.FireExtendedData(ChannelId, this, data);
            }
        }

        /// <summary>
        /// Raises the bytes as channel data on the engine. It completes without awaiting anything.
        /// </summary>
        public virtual async Task SendDataAsync(byte[] data)
        {
            if (Connection != null)
            {
                Connection.FireChannelData(ChannelId, this, data);
            }
        }

        /// <summary>
        /// The disposed flag is set before Reset, and Reset leaves it untouched.
        /// </summary>
        public override void ReleaseResources()
        {
            disposed = true;
            Utilities.Ignore(this.Handle);
            Reset();
        }

        /// <summary>
        /// Reads one length-prefixed block and raises it as channel data through SendDataAsync.
        /// </summary>
        public override async Task HandleRequestAsync(PacketBuffer request)
        {
            byte[] data = request.ReadBlock();
            await this.SendDataAsync(data);
        }

        public override async Task HandleExtendedDataAsync(PacketBuffer request)
        {
            int dataType = request.ReadInt32();
            // Only data type 1 is forwarded, through ReceiveData.
            if (dataType == 1)
            {
                byte[] data = request.ReadBlock();
                ReceiveData(data);
            }
            else
            {
                // Any other type is reported as a channel error with code 304.
                Connection.FireChannelError(ChannelId, 304, "Unexpected channel extended data type: " + dataType.ToString() + ".");
            }
        }

        /// <summary>
        /// wantReply is a one-element array used as an output slot, so it must have at least one
        /// element.
        /// </summary>
        public override void HandleChannelRequest(string requestName, PacketBuffer request, bool[] wantReply)
        {
            if (requestName.Equals("exit-status"))
            {
                this.exitStatus = request.ReadInt32();
            }
            else if (requestName.Equals("exit-signal"))
            {
                // The four reads must stay in this order to consume the fields, and only the UTF-8
                // message is kept.
                request.ReadDecoded();
                request.ReadBool();
                exitMessage = request.ReadEncoded("UTF-8");
                request.ReadDecoded();
            }
            else if (Connection.IsCompressionAllowed() && requestName.Equals("keepalive@openssh.com"))
            {
                wantReply[0] = false;
                return;
            }
            // Every other request, including exit-status and exit-signal, ends here with wantReply
            // set to true.
            wantReply[0] = true;
        }
    }
}
