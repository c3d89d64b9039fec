using System;
using System.Net.Sockets;

namespace SftpClient
{
    /// <summary>
    /// The sync engine's connection base: owns the TcpSocketClient, which shares this object's lock
    /// and calls back through the OnTransport* methods (connected, disconnected, data in, error, ready
    /// to send, send would block, data sent) and UserBufferLength (length of data in a user buffer).
    /// A connection made from an accepted socket is the server side (IsClient is false).
    /// </summary>
    internal abstract partial class ClientConnection2 : RecordingSession
    {
        protected internal TcpSocketClient Transport = null;
        protected internal int UserBufferLength = 0;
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
        // The Firewall settings: with a proxy type and host, a client connects to the proxy (ChangeConnection) and
        // runs its handshake there (ConnectThroughFirewall, from OnTransportConnected) before the SSH layer sees the connection.
        public FirewallSettings2 GetFirewall() { return firewall; }
        public void SetFirewall(FirewallSettings2 value) { firewall = value ?? new FirewallSettings2(); }
        internal bool UsesFirewall() { return firewall.GetProxyType() != 0 && firewall.GetHost().Length > 0; }
        internal bool IsPasswordMaskingEnabled() { return MaskSensitiveData; }

        // Connection state.
        public virtual bool IsConnected()
        {
            lock (izr) {
                return connected && Transport.GetConnectedSocket() != null;
            }
        }

        public virtual void SetConnected(bool connect)
        {
            if (connect) BeginBlockingCall();
            ChangeConnection(connect, true);
        }

        // Connects (waiting for the connection when wait is set) or drops the connection. A client connects to
        // FirewallHost:FirewallPort when a proxy is set, to RemoteHost:RemotePort otherwise.
        protected internal void ChangeConnection(bool connect, bool wait)
        {
            if (connect && isClient) {
                Transport.SetRemoteHost(UsesFirewall() ? firewall.GetHost() : remoteHost);
                Transport.SetRemotePort(UsesFirewall() ? firewall.GetPort() : remotePort);
            }
            Transport.ChangeConnection(connect, wait);
        }

        // Processes pending events for up to the given number of milliseconds.
        internal virtual void PollEvents(int timeout)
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

        // Received data waits for the active thread (RunProcessing), so a wait's CheckPendingErrorsAndEvents() hands it on here.
        protected internal override void ProcessEvents() { lock (izr) Transport.ProcessReceive(); }

        // The components' DoEvents.
        public virtual void PollEvents() { PollEvents(0); }

        public override void Dispose(bool disposing) { DisposeCore(disposing); }

        // Ends what is running when the object is disposed.
        public virtual void CloseOperations(bool disposing)
        {
            if (disposing && IsConnected()) ChangeConnection(false, false);
            base.Dispose(disposing);
        }

        // CloseStreamAfterTransfer: whether a caller's stream is closed after a transfer.
        public bool GetCloseStreamAfterTransfer() { return closeStreamsAfterUse; }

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
            if (IsConnected()) ChangeConnection(false, false);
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
        public string GetRemoteIp() { return Transport.GetRemoteHost(); }
        public virtual void SetLocalHost(string value) { Transport.SetLocalHost(value); }
        public virtual string GetLocalHost() { return Transport.GetLocalHost(); }
        public virtual void SetLocalPort(int value) { Transport.SetLocalPort(value); }
        public virtual int GetLocalPort() { return Transport.GetLocalPort(); }
        public void SetReceiveBufferSize(int value) { Transport.SetReceiveBufferSize(value); }

        public void SetNoDelay(bool value)
        {
            lock (izr) {
                noDelay = value;
                Socket socket = (Socket)Transport.GetConnectedSocket();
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
        public bool IsSingleLineMode() { return Transport.IsLineMode(); }
        public void SetEol(byte[] value) { Transport.SetTerminator(value); }
        public void SetEol(byte[] value, int offset, int length) { SetEol(StringHelper.CopyRange(value, offset, length)); }
        public byte[] GetEol() { return Transport.GetTerminator(); }
        public bool GetAcceptData() { return acceptData; }
        // MaxLineLength: how much is gathered while no line end is found.
        public int GetMaxLineLength() { return ((BufferedSocketConnection)Transport).GetBufferSize(); }
        public void SetMaxLineLength(int value) { Transport.SetBufferSize(value); }
        // RecordLength: the size of the blocks handed to ProcessInput (0: whatever has arrived).
        public int GetRecordLength() { return Transport.GetReadLimit(); }
        public bool GetReadyToSend() { return readyToSend; }

        // Sending.
        public virtual void WriteBytes(byte[] data) { Transport.Send(data); }
        protected internal void WriteBytes(byte[] data, int offset, int length, int mode) { Transport.SendChunk(data, offset, length, mode); }
        protected internal void WriteBuffered(byte[] data, int mode) { Transport.SendChunk(data, 0, data.Length, mode); }
        // Throws error 135 when the socket cannot take the data now; GetBytesSent tells how much went.
        protected internal void WriteNonBlocking(byte[] data, int offset, int length) { Transport.SendInternal(data, offset, length, 1, false); }
        protected internal int GetBytesSent() { return Transport.GetPendingLength(); }

        protected internal void WriteLine(string line)
        {
            byte[] data = StringHelper.GetBytes(line + "\r\n", GetCharset());
            Transport.SendChunk(data, 0, data.Length, 1);
        }

        // Reads one line (without its line end) in single-line mode. Processing is let through for
        // one line at a time (OnTransportDataIn pauses it again), so what follows the line stays buffered until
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
        public virtual void OnConnected(int code, string description) { RaiseConnected(code, description); }
        public virtual void OnDisconnected(int code, string description) { RaiseDisconnected(code, description); }
        public virtual void OnReadyToSend() { RaiseReadyToSend(); }
        public virtual void ProcessInput(byte[] data, bool isFinal) { RaiseDataIn(data, isFinal); }
        public virtual void OnError(int code, string description) { RaiseError(code, description); }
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
                if (PendingSessionError == null) PendingSessionError = error;
            }
            FireError(error.GetCode(), error.Message);
            ChangeConnection(false, false);
        }

        /// <summary>
        /// Indexed by the SOCKS5 reply code. Entry 0 stays blank because that code means success, and 1
        /// to 8 follow the standard failure codes in order.
        /// </summary>
        internal static string[] socksErrorMessages = new string[] { "", "General SOCKS server failure.", "Connection not allowed by ruleset.", "Network unreachable.", "Host unreachable.", "Connection refused.", "TTL expired.", "Command not supported.", "Address type not supported." };
        /// <summary>
        /// Entry 0 is blank. The other entries follow the SOCKS4 rejection replies in their standard
        /// order.
        /// </summary>
        internal static string[] authErrorMessages = new string[] { "", "Request rejected or failed.", "Request rejected because SOCKS server cannot connect to identd on the client.", "Request rejected because the client program and identd report different user-ids." };
        // The SOCKS address of a host: type 1 and its four bytes for an IPv4 address, else type 3, a length byte and
        // the name. The two tables above and this method are the async twin's (ConnectionSettings), shared.
        internal static byte[] EncodeSocksAddress(string host)
        {
            StringTokenizer parts = new StringTokenizer(host, ".");

            byte[] address = new byte[5];
            address[0] = (byte)0x01;
            int index = 1;

            while (parts.HasMoreTokens()) {
                try {
                    // A fifth numeric part means the host is not an IPv4 literal. Index 6 marks that case,
                    // and the name form is used instead.
                    if (index > 4) {
                        index = 6;
                        break;
                    }

                    address[index++] = (byte)int.Parse(parts.NextToken().Trim());
                }
                catch (FormatException) {
                    // Any non-numeric part also marks the host for the name form. The loop keeps running,
                    // but index stays past 4.
                    index = 6;
                }
            }

            // Name form: type 0x03, one length byte, then the host bytes. "host.example" (12 chars)
            // becomes 03 0C followed by 12 bytes, 14 bytes in all.
            if (index == 1 || index == 6) {
                byte length = (byte)host.Length;
                address = new byte[length + 2];
                address[0] = 0x03;
                address[1] = length;
                Array.Copy(StringHelper.GetAsciiBytes(host), 0, address, 2, length);
            }

            return address;
        }

        // The proxy's handshake on the socket just connected to it, the steps of the async twin ConnectionSettings:
        // the SOCKS4 (2) or SOCKS4A (10) request; the SOCKS5 (3) greeting, username/password authentication when the
        // proxy picks it, and connect; or HTTP CONNECT with the Basic Proxy-Authorization header (fwTunnel 1, and any
        // other type). Each reply is read off the socket before the SSH layer sees any data; a refusal is error 118.
        private void ConnectThroughFirewall()
        {
            Socket socket = (Socket)Transport.GetConnectedSocket();
            socket.ReceiveTimeout = TimeoutUnits * MillisPerUnit;
            byte[] user = StringHelper.GetBytes(firewall.GetUser()), password = StringHelper.GetBytes(firewall.GetPassword());
            byte[] port = { (byte)(remotePort >> 8), (byte)remotePort }, reply;
            switch (firewall.GetProxyType()) {
            case 2:
            case 10:
                // SOCKS4 takes only an IPv4 address (a name is resolved here); SOCKS4A sends 0.0.0.1 and the name.
                byte[] address = firewall.GetProxyType() == 10 ? new byte[] { 1, 0, 0, 0, 1 } : EncodeSocksAddress(remoteHost);
                if (address[0] != 1) {
                    try {
                        address = EncodeSocksAddress(Utilities.ResolveAddressString(remoteHost, false));
                    } catch (Exception) {
                        throw new EngineException(118, "Firewall error. Only resolved ip addresses are accepted.");
                    }
                }
                Send(socket, new byte[] { 4, 1 }, port, StringHelper.CopyRange(address, 1, 4), user, new byte[1],
                    firewall.GetProxyType() == 10 ? StringHelper.GetBytes(remoteHost + "\0") : new byte[0]);
                reply = Receive(socket, 8);
                if (reply[1] != 90) throw FirewallError(reply[1], authErrorMessages, reply[1] - 90);
                break;
            case 3:
                Send(socket, new byte[] { 5, 2, 0, 2 });
                if (Receive(socket, 2)[1] == 2) {
                    Send(socket, new byte[] { 1, (byte)user.Length }, user, new byte[] { (byte)password.Length }, password);
                    if (Receive(socket, 2)[1] != 0) throw new EngineException(118, "Firewall error. Authentication failed.");
                }
                Send(socket, new byte[] { 5, 1, 0 }, EncodeSocksAddress(remoteHost), port);
                reply = Receive(socket, 5);
                if (reply[1] != 0) throw FirewallError(reply[1], socksErrorMessages, reply[1]);
                // The rest of the address the proxy bound (the first byte came with the reply), and its port.
                Receive(socket, reply[3] == 1 ? 5 : reply[3] == 3 ? reply[4] + 2 : 17);
                break;
            default:
                string authorization = firewall.GetAuthorization();
                Send(socket, StringHelper.GetBytes("CONNECT " + remoteHost + ":" + remotePort + " HTTP/1.0\r\n" +
                    (authorization.Length > 0 ? "Proxy-Authorization: Basic " + authorization + "\r\n" : "") + "\r\n"));
                string status = ReceiveLine(socket);
                // Index 9 is the first digit of the status code in "HTTP/1.x NNN".
                if (status.Length < 10 || status[9] != '2') throw new EngineException(118, "Firewall error. " + status + ".");
                while (ReceiveLine(socket).Length > 0) {}
                break;
            }
        }

        // "Firewall error. CODE: TEXT." as the async twin words a SOCKS4 refusal (ProcessSocks4ReplyAsync), also for SOCKS5.
        private static EngineException FirewallError(int code, string[] messages, int index)
        {
            string text = index >= 0 && index < messages.Length ? messages[index] : "<not known>";
            return new EngineException(118, "Firewall error. " + code + ": " + text + ".");
        }

        private static void Send(Socket socket, params byte[][] parts)
        {
            System.IO.MemoryStream request = new System.IO.MemoryStream();
            foreach (byte[] part in parts) request.Write(part, 0, part.Length);
            socket.Send(request.ToArray());
        }

        // Exactly count bytes of the proxy's reply, so that what the SSH server sends after it stays on the socket.
        private static byte[] Receive(Socket socket, int count)
        {
            byte[] reply = new byte[count];
            for (int read = 0, n; read < count; read += n) {
                n = socket.Receive(reply, read, count - read, SocketFlags.None);
                if (n == 0) throw new EngineException(1120, "Connection dropped by remote host.");
            }
            return reply;
        }

        // One line of the proxy's HTTP reply, without its line end.
        private static string ReceiveLine(Socket socket)
        {
            System.Text.StringBuilder line = new System.Text.StringBuilder();
            for (byte c; (c = Receive(socket, 1)[0]) != '\n'; ) if (c != '\r') line.Append((char)c);
            return line.ToString();
        }

        // Callbacks from the TcpSocketClient.
        internal void OnTransportConnected(EngineException error)
        {
            if (error == null && UsesFirewall()) {
                try {
                    ConnectThroughFirewall();
                } catch (Exception e) {
                    // The proxy's refusal ends the connect as a refused connection does: the waiting caller gets it.
                    error = e as EngineException ?? new EngineException(e);
                    if (PendingSessionError == null) PendingSessionError = error;
                    OnConnected(error.GetCode(), error.Message);
                    ChangeConnection(false, false);
                    return;
                }
            }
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

        internal void OnTransportDisconnected(EngineException error)
        {
            lock (izr) {
                connected = false;
                readyToSend = false;
                ThreadHelper.PulseAll(izr);
            }
            if (error == null) OnDisconnected(0, "OK");
            else OnDisconnected(error.GetCode(), error.Message);
        }

        internal void OnTransportDataIn(byte[] data, bool isFinal)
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

        internal void OnTransportError(EngineException error) { FireError(error.GetCode(), error.Message); }
        internal void OnTransportReadyToSend() { readyToSend = true; OnReadyToSend(); }
        // A send that would block: the writer learns it from error 135 and waits for OnTransportReadyToSend.
        internal void OnTransportWouldBlock() { readyToSend = false; }
        // Data written to the socket; RecordScriptCommand has already logged it.
        internal void OnTransportDataSent(int count, byte[] data) {}
    }
}
