// The SSH server engine under SftpServer: listens through ConnectionListener, hands each accepted
// socket its SSH settings, runs the server handshake on the connection's thread and turns the
// connections' SSH events into the virtual On* calls SftpServer overrides.
using System;
using System.Collections;

namespace SftpClient
{
    internal class SshServer : ConnectionListener
    {
        private NativeCertificate sshCert = null;
        private CertificateList extraHostKeys = new CertificateList();
        private string authMethods = "password,publickey";
        private string keyboardInteractiveMessage = "";
        private CertificateList keyboardPrompts = new CertificateList();
        /// <summary>
        /// Compression alone defaults to "none"; an empty list means every known algorithm (see
        /// List).
        /// </summary>
        private string compressionAlgorithms = "none";
        private string encryptionAlgorithms = "";
        private string kexAlgorithms = "";
        private string macAlgorithms = "";
        private string publicKeyAlgorithms = "";
        private string signatureAlgorithms = "";
        private string localVersion = "SSH-2.0-RaldaRix Server 2024";
        private string userAuthBanner = "";
        private string statusMessage = "";
        private bool useUtf8 = true;
        private bool sendServerSigAlgs = true;
        private bool reportSignatureStatus = false;
        private bool logDebug = false;
        private int sshLogLevel = 1;
        private int maxAuthAttempts = 3;
        private int gssMechanisms = 0;
        /// <summary>
        /// 2^30, i.e. 1024 * 1024 * 1024.
        /// </summary>
        private long rekeyThreshold = 1073741824L;

        public SshServer(object owner, object context) : base(owner, context) {}

        public virtual void SetListener(object value) {}

        // Active: listening for connections.
        public virtual void SetActive(bool active) { SetListening(active); }

        // The server's connections count as connected while it listens or holds a connection.
        public override bool IsConnected() { return isListening || connections.Count > 0; }

        public override void Reset()
        {
            base.Reset();
            sshCert = null;
            keyboardPrompts.Clear();
            // Only these settings return to their initial values; authMethods, compression,
            // encryption and signature algorithms, extraHostKeys, statusMessage, gssMechanisms and
            // the flags other than logDebug keep theirs.
            keyboardInteractiveMessage = kexAlgorithms = macAlgorithms = publicKeyAlgorithms = userAuthBanner = "";
            // Must match the field's initial value.
            localVersion = "SSH-2.0-RaldaRix Server 2024";
            logDebug = false;
            sshLogLevel = 1;
            maxAuthAttempts = 3;
            rekeyThreshold = 1073741824L;
        }

        // The component's properties.
        public Hashtable GetConnections() { return connections; }
        public void SetAuthMethods(string value) { authMethods = value ?? ""; }
        public string GetAuthMethods() { return authMethods; }
        public void SetKeyboardInteractiveMessage(string value) { keyboardInteractiveMessage = value ?? ""; }
        public string GetKeyboardInteractiveMessage() { return keyboardInteractiveMessage; }
        public CertificateList GetKeyboardInteractivePrompts() { return keyboardPrompts; }
        public NativeCertificate GetSshCert() { return sshCert; }
        public void SetSshCert(NativeCertificate value)
        {
            // Null clears the key; a key without its private part is refused with code 223, since
            // the server must sign with its host key.
            if (value != null && !value.HasPrivateKey()) throw new EngineException(223, "SSHCert must have a private key.");
            sshCert = value;
        }
        public void SetSshCompressionAlgorithms(string value) { compressionAlgorithms = value ?? ""; }
        public string GetSshCompressionAlgorithms() { return compressionAlgorithms; }
        public void SetSshEncryptionAlgorithms(string value) { encryptionAlgorithms = value ?? ""; }
        public string GetSshEncryptionAlgorithms() { return encryptionAlgorithms; }
        public void SetUseUtf8(bool value) { useUtf8 = value; }
        public bool UsesUtf8() { return useUtf8; }
        // Socket receive and send buffer sizes, copied into each accepted connection.
        public void SetConnectionInBufferSize(int value) { SetInBufferSize(value); }
        public void SetConnectionOutBufferSize(int value) { SetOutBufferSize(value); }

        // What CreateConnection copies into each connection.
        protected internal CertificateList GetExtraHostKeys() { return extraHostKeys; }
        protected internal string[] GetCompressionAlgorithmList() { return List(compressionAlgorithms, SshAlgorithms.CompressionAlgorithms); }
        protected internal string[] GetEncryptionAlgorithmList() { return List(encryptionAlgorithms, SshAlgorithms.CipherAlgorithms); }
        protected internal string[] GetKexAlgorithmList() { return List(kexAlgorithms, SshAlgorithms.AllKeyExchangeAlgorithms); }
        protected internal string[] GetMacAlgorithmList() { return List(macAlgorithms, SshAlgorithms.MacAlgorithms); }
        /// <summary>
        /// Empty means all known signature algorithms, joined with commas.
        /// </summary>
        protected internal string GetSignatureAlgorithms() { return signatureAlgorithms.Length > 0 ? signatureAlgorithms : string.Join(",", SshAlgorithms.SignatureAlgorithms); }
        protected internal bool GetSendServerSigAlgs() { return sendServerSigAlgs; }
        protected internal string GetLocalVersion() { return localVersion; }
        protected internal bool GetLogDebug() { return logDebug; }
        protected internal int GetSshLogLevel() { return sshLogLevel; }
        protected internal long GetRekeyThreshold() { return rekeyThreshold; }
        protected internal string GetServerKerberosSpn() { return GetKerberosSpn(); }
        protected internal int GetMaxAuthAttempts() { return maxAuthAttempts; }
        protected internal string GetUserAuthBanner() { return userAuthBanner; }
        protected internal int GetGssMechanisms() { return gssMechanisms; }
        protected internal bool GetReportSignatureStatus() { return reportSignatureStatus; }
        protected internal string GetStatusMessage() { return statusMessage; }

        // The host-key algorithms the host keys can sign with, in the configured order.
        protected internal string[] GetHostKeyAlgorithms()
        {
            CertificateList keys = new CertificateList();
            // The key order does not set the result order; HostKeyAlgorithms orders by the
            // configured public-key list.
            if (sshCert != null) keys.Add(sshCert);
            keys.AddRange(extraHostKeys);
            return HostKeyAlgorithms(keys);
        }

        private string[] HostKeyAlgorithms(CertificateList keys)
        {
            CertificateList names = new CertificateList();
            foreach (NativeCertificate key in keys) {
                switch (key.GetKeyAlgorithmId()) {
                    // A key of id 1 offers both SHA-2 RSA names and ssh-rsa; an id outside 1 to 4
                    // offers nothing.
                    case 1: names.AddRange(new string[] { "rsa-sha2-256", "rsa-sha2-512", "ssh-rsa" }); break;
                    case 2: names.Add("ssh-dss"); break;
                    case 3:
                        int size = key.GetKeySize();
                        // Size 0 offers all three curves; 384 offers only nistp384; any other size
                        // offers none.
                        if (size == 0 || size == 256) names.Add("ecdsa-sha2-nistp256");
                        if (size == 0 || size == 384) names.Add("ecdsa-sha2-nistp384");
                        if (size == 0 || size == 521) names.Add("ecdsa-sha2-nistp521");
                        break;
                    case 4: names.Add("ssh-ed25519"); break;
                }
            }
            CertificateList result = new CertificateList();
            // The result follows the configured list (or the defaults) and drops names no key can
            // sign with; two keys of id 1 still yield each RSA name once.
            foreach (string name in List(publicKeyAlgorithms, SshAlgorithms.PublicKeyAlgorithms)) {
                if (names.Contains(name) && !result.Contains(name)) result.Add(name);
            }
            return (string[])result.ToArray(typeof(string));
        }

        private static string[] List(string value, string[] defaults)
        {
            // A blank or whitespace-only value gives the full default list.
            return value.Trim().Length == 0 ? defaults : StringHelper.Split(value, ",", true);
        }

        protected internal override string ProcessOption(ChannelRequest opt) { return HandleSetting(opt); }

        /// <summary>
        /// Each known setting returns its current value on one branch and otherwise stores the new
        /// value and returns "".
        /// </summary>
        protected internal virtual string HandleSetting(ChannelRequest request)
        {
            if (request.a("SSHKeyExchangeAlgorithms")) {
                if (request.U()) return kexAlgorithms;
                kexAlgorithms = request.P();
            } else if (request.a("SSHMacAlgorithms")) {
                if (request.U()) return macAlgorithms;
                macAlgorithms = request.P();
            } else if (request.a("SSHPublicKeyAlgorithms")) {
                if (request.U()) return publicKeyAlgorithms;
                publicKeyAlgorithms = request.P();
            } else if (request.a("SSHVersionString")) {
                if (request.U()) return localVersion;
                localVersion = request.P();
            } else if (request.a("UserAuthBanner")) {
                if (request.U()) return userAuthBanner;
                userAuthBanner = request.P();
            } else if (request.a("MaxAuthAttempts")) {
                if (request.U()) return maxAuthAttempts.ToString();
                maxAuthAttempts = request.V();
            } else if (request.a("KeyRenegotiationThreshold")) {
                if (request.U()) return rekeyThreshold.ToString();
                // long.Parse throws on a non-numeric or out-of-range value, leaving the old
                // threshold in place.
                rekeyThreshold = long.Parse(request.P());
            } else if (request.a("LogLevel")) {
                if (request.U()) return sshLogLevel.ToString();
                sshLogLevel = request.V();
            } else if (request.a("LogDebug")) {
                if (request.U()) return logDebug.ToString();
                logDebug = request.D();
            } else {
                // Names not handled here go to the listener.
                return base.ProcessOption(request);
            }
            return "";
        }

        // The connection of an id, or null.
        protected internal ClientConnection2 FindConnection(string connectionId)
        {
            lock (syncRoot) { return (ClientConnection2)ThreadHelper.Get(connections, connectionId); }
        }

        // A channel by its id, "<connection id>.<channel number>".
        public SshChannel3 FindChannel(string channelId)
        {
            // Split at the last dot, so a connection id containing dots stays whole: "a.b.2" is
            // connection "a.b", channel "2".
            int dot = channelId.LastIndexOf('.');
            // With no dot, no channel is found and null comes back.
            if (dot < 0) return null;
            SshTransportBase connection = FindConnection(channelId.Substring(0, dot)) as SshTransportBase;
            return connection == null ? null : (SshChannel3)ThreadHelper.Get(connection.GetChannels(), channelId.Substring(dot + 1));
        }

        public void DoEvents() { ApplyTimeoutToAll(0); }

        // A new key exchange on one connection.
        public void ExchangeKeys(string connectionId)
        {
            SshTransportBase connection = FindConnection(connectionId) as SshTransportBase;
            // An unknown id throws 126 instead of returning quietly.
            if (connection == null) throw new EngineException(126, "Invalid connectionID.");
            connection.StartKeyExchange();
        }

        internal void LogUserAuthenticated(string user) { LogServerMessage(0, "User " + user + " authenticated."); }

        // Runs the SSH server side of a new connection on its own thread.
        protected internal override void ActivateSession(object connection)
        {
            SshServerConnection conn = connection as SshServerConnection;
            // Connections of any other type get the listener's default activation.
            if (conn == null) { base.ActivateSession(connection); return; }
            conn.StartSession();
        }

        protected internal override void OnConnecting(string address, int port, bool[] accept) { OnConnectionRequest(address, port, accept); }
        // Listener and connection errors go to the Error event.
        protected internal override void OnMessage(string connectionId, int code, string description) { OnError(connectionId, code, description); }

        // The events SftpServer overrides.
        protected internal virtual void OnConnectionRequest(string address, int port, bool[] accept) {}
        protected internal virtual void OnError(string connectionId, int errorCode, string description) {}
        public virtual void OnConnected(string connectionId, int statusCode, string description, int[] certStoreType, string[] certStore, string[] certPassword, string[] certSubject) {}
        protected internal virtual void OnDisconnected(string connectionId, int statusCode, string description) {}
        public virtual void OnAuthRequest(string connectionId, string user, string service, string authMethod, string authParam, bool[] accept, bool[] partialSuccess, string[] availableMethods, string keyAlgorithm) {}
        public virtual void OnUserAuthenticated(string connectionId, string user) {}
        public virtual void OnServiceRequest(string connectionId, string service, bool[] accept) {}
        public virtual void OnOpenChannel(string connectionId, string channelId, string service, byte[] data, bool[] accept) {}
        public virtual void OnChannelRequest(string connectionId, string channelId, string requestType, byte[] packet, bool[] accept) {}
        public virtual void OnChannelData(string connectionId, string channelId, string dataType, byte[] data) {}
        public virtual void OnGlobalRequest(string connectionId, string request, byte[] data) {}
        public virtual void OnChannelClosed(string connectionId, SshChannel3 channel) {}
        public virtual void OnStatus(string connectionId, string message) {}
        public virtual void OnLog(string connectionId, int logLevel, string message, string logType) {}

        // What the connections report.
        public string GetKeyboardInteractiveInstructions() { return keyboardInteractiveMessage; }
        public CertificateList GetKeyboardPrompts() { return keyboardPrompts; }

        // The Connected event may name this connection's own host key (store type, store, password, subject).
        public void FireConnected(string connectionId, int code, string description)
        {
            // Listener bookkeeping runs before the owner's Connected handler.
            HandleConnected(connectionId, code, description);
            // One-element arrays the handler may fill to name a host key for this connection
            // alone.
            int[] certStoreType = { 0 };
            string[] certStore = { "" }, certPassword = { "" }, certSubject = { "" };
            OnConnected(connectionId, code, description, certStoreType, certStore, certPassword, certSubject);
            SshServerConnection connection = FindConnection(connectionId) as SshServerConnection;
            // A per-connection key applies only on success, to a live connection, with a non-empty
            // subject; otherwise the server-wide keys stand.
            if (code != 0 || connection == null || certSubject[0] == null || certSubject[0].Length == 0) return;
            try {
                CertificateList key = new CertificateList();
                key.Add(new NativeCertificate(certStoreType[0], certStore[0], certPassword[0], certSubject[0]));
                // The connection gets this key alone, an empty list, and only the algorithm names
                // this key can sign with.
                connection.pN((NativeCertificate)key[0]);
                connection.pM(new CertificateList());
                connection.pC(HostKeyAlgorithms(key));
            } catch (EngineException ex) {
                OnError(connectionId, ex.GetCode(), ex.Message);
                // When the key fails to load, the Error event fires for this connection before
                // ChangeConnection(false, false) is called on it.
                connection.ChangeConnection(false, false);
            }
        }

        public void FireDisconnected(string connectionId, int code, string description)
        {
            OnDisconnected(connectionId, code, description);
            HandleClosed(connectionId, code, description);
        }

        public void FireUserAuthRequest(string connectionId, string user, string service, string method, string value, bool[] success, bool[] partialSuccess, string[] methods, string algorithm)
        {
            OnAuthRequest(connectionId, user, service, method, value, success, partialSuccess, methods, algorithm);
            // OnUserAuthenticated follows only when the handler set success; partial success alone
            // does not fire it.
            if (success[0]) OnUserAuthenticated(connectionId, user);
        }

        public void FireServiceRequest(string connectionId, string service, bool[] accept) { OnServiceRequest(connectionId, service, accept); }
        public void FireChannelOpenRequest(string connectionId, string channelId, string channelType, byte[] data, bool[] accept) { OnOpenChannel(connectionId, channelId, channelType, data, accept); }
        public void FireChannelRequest(string connectionId, string channelId, string requestType, byte[] packet, bool[] accept) { OnChannelRequest(connectionId, channelId, requestType, packet, accept); }
        public void FireChannelClosed(string connectionId, SshChannel3 channel) { OnChannelClosed(connectionId, channel); }
        public void FireDebug(string connectionId, string message) { OnStatus(connectionId, message); }
        public void FireLog(string connectionId, int level, string message, string logType) { OnLog(connectionId, level, message, logType); }

        public void FireChannelAccepted(string connectionId, SshChannel3 channel) { OnLog(connectionId, 2, "Channel " + channel.GetChannelArgs() + " accepted.", "Info"); }
        public void FireChannelOpened(string connectionId, string channelId, byte[] data) { OnLog(connectionId, 2, "Channel " + channelId + " opened.", "Info"); }
        public void FireChannelRequested(string connectionId, string channelId, string requestType, byte[] packet) { OnLog(connectionId, 2, "Channel request " + requestType + " on " + channelId + " granted.", "Info"); }
        // The client has no more to send on the channel: what it sent is answered, so the channel closes.
        public void FireChannelEof(string connectionId, string channelId)
        {
            OnLog(connectionId, 2, "EOF on channel " + channelId + ".", "Info");
            SshChannel3 channel = FindChannel(channelId);
            SshTransportBase connection = FindConnection(connectionId) as SshTransportBase;
            // Nothing is closed if either the channel or the connection is no longer found.
            if (channel != null && connection != null) connection.CloseChannel(channel);
        }

        // Data arrived on a channel that no subsystem reads: handed on and consumed.
        public void FireDataIn(string connectionId, string channelId)
        {
            SshChannel3 channel = FindChannel(channelId);
            // No event fires for an unknown channel or one with nothing pending.
            if (channel == null || !channel.HasIncomingData()) return;
            byte[] data = channel.ReadIncoming();
            OnChannelData(connectionId, channelId, "", data);
            // Consumed only after the handler returns, by exactly the length read, so each block
            // reaches the handler once.
            channel.ConsumeIncoming(data.Length);
        }

        // Port forwarding is not served: requests stay refused.
        public void FireTcpForwardRequest(string connectionId, int port, string host, int[] ports, bool[] accept) { OnGlobalRequest(connectionId, "tcpip-forward", StringHelper.GetBytes(host + ":" + port)); }
        public void FireCancelTcpForward(string connectionId, string host, int port) { OnGlobalRequest(connectionId, "cancel-tcpip-forward", StringHelper.GetBytes(host + ":" + port)); }
    }
}
