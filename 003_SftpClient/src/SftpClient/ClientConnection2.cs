using System;
using System.Net.Sockets;

namespace SftpClient
{
    /// <summary>
    /// The sync engine's connection base: owns the TcpSocketClient, which shares this object's lock
    /// and calls back through BL (connected), BP (disconnected), qD (data in), Br (error), sL (ready
    /// to send), sd (send would block), qF (data sent) and jin (length of data in a user buffer).
    /// A connection made from an accepted socket is the server side (IsClient is false).
    /// </summary>
    internal abstract partial class ClientConnection2 : RecordingSession
    {
        protected internal TcpSocketClient Transport = null;
        protected internal int jin = 0;
        protected internal EngineException LastError = null;
        protected internal bool RetainReceiveBuffer = false;
        private FirewallSettings2 firewall = new FirewallSettings2();
        protected internal bool MaskSensitiveData = true;
        protected internal object EventTarget = null;
        protected internal bool closeStreamsAfterUse = true;
        private string kerberosSpn = "";
        private bool isClient = true;
        private bool connected = false;
        private bool acceptData = true;
        private bool noDelay = false;
        private bool readyToSend = false;
        private string remoteHost = "";
        private int remotePort = 0;
        private System.Collections.Queue lines = new System.Collections.Queue();

        internal ClientConnection2(object owner, object state) : this(owner, null, state) {}

        internal ClientConnection2(object owner, Socket socket, object state) : base(state)
        {
            EventTarget = owner;
            Transport = new TcpSocketClient(this, socket, izr);
            if (socket != null) {
                isClient = false;
                // The accepted peer is the remote end, so the transport connects through the socket.
                SetRemoteHost(((System.Net.IPEndPoint)socket.RemoteEndPoint).Address.ToString());
                SetRemotePort(((System.Net.IPEndPoint)socket.RemoteEndPoint).Port);
            }
        }

        public virtual void SetEventTarget(object owner) { EventTarget = owner; }
        public virtual void ClearEventTarget() { EventTarget = null; }

        internal bool IsClient() { return isClient; }
        // The Firewall settings; the socket layer reads them (the proxy handshake itself is not written yet).
        public FirewallSettings2 GetFirewall() { return firewall; }
        public void SetFirewall(FirewallSettings2 value) { firewall = value ?? new FirewallSettings2(); }
        internal bool UsesFirewall() { return firewall.GetProxyType() != 0 && firewall.GetHost().Length > 0; }
        internal bool IsPasswordMaskingEnabled() { return MaskSensitiveData; }

        // Connection state.
        public virtual bool IsConnected()
        {
            lock (izr) {
                return connected && ((BufferedSocketConnection)Transport).GetConnectedSocket() != null;
            }
        }

        public virtual void SetConnected(bool connect)
        {
            if (connect) ReleaseResources();
            CloseConnection(connect, true);
        }

        // Connects (waiting for the connection when wait is set) or drops the connection.
        protected internal void CloseConnection(bool connect, bool wait)
        {
            Transport.ChangeConnection(connect, wait);
        }

        // Processes pending events for up to the given number of milliseconds.
        internal virtual void HandleDisconnect(int timeout)
        {
            lock (izr) {
                StartPoll();
                WaitMilliseconds(timeout);
            }
        }

        // Interrupts a blocked call (error 301) once the subclass has let its current work end.
        internal virtual void WaitForCompletion()
        {
            InterruptWaiters();
        }

        // The components' Interrupt, under the names each engine overrides.
        public virtual void CloseSession() { WaitForCompletion(); }
        public virtual void CloseChannel() { WaitForCompletion(); }
        public virtual void Cancel() { WaitForCompletion(); }

        // Received data waits for the active thread (RunProcessing), so a wait's N() hands it on here.
        protected internal override void ProcessEvents() { lock (izr) ((BufferedSocketConnection)Transport).ProcessReceive(); }

        // The components' DoEvents.
        public virtual void DisposeChannels() { HandleDisconnect(0); }

        public override void Dispose(bool disposing) { SetEnabled(disposing); }

        // Ends what is running when the object is disposed.
        public virtual void CloseOperations(bool disposing)
        {
            if (disposing && IsConnected()) CloseConnection(false, false);
            base.Dispose(disposing);
        }

        // CloseStreamAfterTransfer: whether a caller's stream is closed after a transfer.
        public bool IsOpen() { return closeStreamsAfterUse; }

        // KerberosSPN: the service principal for GSSAPI; empty means host/<host>@<realm>.
        public string GetKerberosSpn() { return kerberosSpn; }

        protected internal override string GetOrSetConfig(ChannelRequest request) { return ProcessOption(request); }

        protected internal virtual string ProcessOption(ChannelRequest opt)
        {
            if (opt.a("KerberosSPN")) {
                if (opt.U()) return kerberosSpn;
                kerberosSpn = opt.P();
                return "";
            }
            if (opt.a("CloseStreamAfterTransfer")) {
                if (opt.U()) return closeStreamsAfterUse.ToString();
                closeStreamsAfterUse = opt.D();
                return "";
            }
            return base.GetOrSetConfig(opt);
        }

        public virtual void ResetOnReset()
        {
            if (IsConnected()) CloseConnection(false, false);
            lock (izr) {
                remoteHost = "";
                remotePort = 0;
                LastError = null;
                lines.Clear();
            }
        }

        // Addresses and socket options.
        public void SetRemoteHost(string value) { Transport.SetRemoteHost(value); remoteHost = value ?? ""; }
        public string GetRemoteHostName() { return remoteHost; }
        public void SetRemotePort(int value) { Transport.SetRemotePort(value); remotePort = value; }
        public int GetRemotePortNumber() { return remotePort; }
        public string GetRemoteIp() { return Transport.GetConnectedSocket(); }
        public virtual void SetLocalHost(string value) { Transport.SetLocalHost(value); }
        public virtual string GetLocalHost() { return Transport.IsInitialized(); }
        public virtual void SetLocalPort(int value) { Transport.SetLocalPort(value); }
        public virtual int GetLocalPort() { return Transport.IsDetached(); }
        public void SetReceiveBufferSize(int value) { Transport.SetReceiveBufferSize(value); }

        public void SetNoDelay(bool value)
        {
            lock (izr) {
                noDelay = value;
                Socket socket = (Socket)((BufferedSocketConnection)Transport).GetConnectedSocket();
                if (socket != null) socket.NoDelay = value;
            }
        }

        // Whether received data is handed to ProcessInput; while off it stays buffered.
        public void SetAcceptData(bool value)
        {
            acceptData = value;
            Transport.SetProcessing(value);
        }

        public void SetSingleLineMode(bool value)
        {
            Transport.SetSuppressed(value);
            if (!value && acceptData) Transport.SetProcessing(true);
        }
        public bool IsSingleLineMode() { return ((BufferedSocketConnection)Transport).IsLineMode(); }
        public void SetEol(byte[] value) { Transport.SetTerminator(value); }
        public void SetEol(byte[] value, int offset, int length) { SetEol(StringHelper.CopyRange(value, offset, length)); }
        public byte[] GetEol() { return ((BufferedSocketConnection)Transport).GetTerminator(); }
        public bool GetAcceptData() { return acceptData; }
        // MaxLineLength: how much is gathered while no line end is found.
        public int GetMaxLineLength() { return ((BufferedSocketConnection)Transport).GetBufferSize(); }
        public void SetMaxLineLength(int value) { ((BufferedSocketConnection)Transport).SetBufferSize(value); }
        // RecordLength: the size of the blocks handed to ProcessInput (0: whatever has arrived).
        public int GetRecordLength() { return ((BufferedSocketConnection)Transport).GetReadLimit(); }
        public bool GetReadyToSend() { return readyToSend; }

        // Sending.
        public virtual void WriteBytes(byte[] data) { Transport.Send(data); }
        protected internal void WriteBytes(byte[] data, int offset, int length, int mode) { Transport.SendChunk(data, offset, length, mode); }
        protected internal void WriteBuffered(byte[] data, int mode) { Transport.SendChunk(data, 0, data.Length, mode); }
        // Throws error 135 when the socket cannot take the data now; GetBytesSent tells how much went.
        protected internal void WriteNonBlocking(byte[] data, int offset, int length) { Transport.SendInternal(data, offset, length, 1, false); }
        protected internal int GetBytesSent() { return ((BufferedSocketConnection)Transport).GetPendingLength(); }

        protected internal void WriteLine(string line)
        {
            byte[] data = StringHelper.GetBytes(line + "\r\n", GetCharset());
            Transport.SendChunk(data, 0, data.Length, 1);
        }

        // Reads one line (without its line end) in single-line mode. Processing is let through for
        // one line at a time (qD pauses it again), so what follows the line stays buffered until
        // the caller leaves single-line mode or accepts data.
        protected internal string ReadLine(int maxLength)
        {
            lock (izr) {
                SetSingleLineMode(true);
                while (lines.Count == 0) {
                    if (!IsConnected()) throw new EngineException(1001, "Connection closed while waiting for a line.");
                    Transport.SetProcessing(true);
                    if (lines.Count == 0) WaitUntilDeadline();
                }
                byte[] line = (byte[])lines.Dequeue();
                string text = StringHelper.AI(line, GetCharset());
                return text.Length > maxLength ? text.Substring(0, maxLength) : text;
            }
        }

        // Events, overridden by the engines.
        public virtual void OnConnected(int code, string description) { TY(code, description); }
        public virtual void OnDisconnected(int code, string description) { TR(code, description); }
        public virtual void OnReadyToSend() { dx(); }
        public virtual void ProcessInput(byte[] data, bool isFinal) { TA(data, isFinal); }
        public virtual void OnError(int code, string description) { TE(code, description); }
        public virtual void OnLog(int level, string message, string logType) { NotifyDebug(level, message, logType); }
        public virtual void OnConnectionStatus(string eventName, int code, string description, string detail) {}

        protected internal void FireError(int code, string description) { OnError(code, description); }
        protected internal void FireLog(int level, string message, string logType) { OnLog(level, message, logType); }

        internal void LogEvent(int level, string message, string logType)
        {
            if (level <= GetLogLevel()) FireLog(level, message, logType);
        }

        // A failure while processing input: the waiting caller gets it, the connection is dropped.
        protected internal void HandleProcessingError(EngineException error)
        {
            lock (izr) {
                if (izo == null) izo = error;
            }
            FireError(error.GetCode(), error.Message);
            CloseConnection(false, false);
        }

        // Callbacks from the TcpSocketClient.
        internal void BL(EngineException error)
        {
            if (error == null) {
                lock (izr) {
                    connected = true;
                    if (noDelay) SetNoDelay(true);
                }
                OnConnected(0, "OK");
            } else {
                OnConnected(error.GetCode(), error.Message);
            }
        }

        internal void BP(EngineException error)
        {
            lock (izr) {
                connected = false;
                readyToSend = false;
                ThreadHelper.PulseAll(izr);
            }
            if (error == null) OnDisconnected(0, "OK");
            else OnDisconnected(error.GetCode(), error.Message);
        }

        internal void qD(byte[] data, bool isFinal)
        {
            Touch();
            if (IsSingleLineMode()) {
                lock (izr) {
                    lines.Enqueue(data);
                    Transport.SetProcessing(false);
                    ThreadHelper.PulseAll(izr);
                }
            }
            ProcessInput(data, isFinal);
        }

        internal void Br(EngineException error) { FireError(error.GetCode(), error.Message); }
        internal void sL() { readyToSend = true; OnReadyToSend(); }
        // A send that would block: the writer learns it from error 135 and waits for sL.
        internal void sd() { readyToSend = false; }
        // Data written to the socket; RecordScriptCommand has already logged it.
        internal void qF(int count, byte[] data) {}
    }
}
