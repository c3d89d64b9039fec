// The rest of ClientConnection2 that the listener, its accepted connections and the TLS layer call:
// socket, timeout and SSL settings, the server-side event hooks and the queued TLS callbacks.
using System;
using System.Net;

namespace SftpClient
{
    internal abstract partial class ClientConnection2
    {
        // LocalHost as set by a listener (TcpServer).
        protected internal new string ConfiguredLocalHost = "";
        protected internal TcpSocketClient m { get { return Transport; } }
        protected internal bool disposed { get { return IsDisposed; } }
        protected internal string charset { get { return GetCharset(); } }
        public int PreferredDHGroupBits = 2048;

        private bool sslClientMode = true;
        // SSLStartMode: 0 automatic, 1 implicit, 2 explicit, 3 none.
        protected internal int sslStartMode = 3;
        /// <summary>
        /// Stays 3 (none) until ResolveSslStartMode runs; later changes to sslStartMode do not show
        /// here until it runs again.
        /// </summary>
        private int effectiveStartMode = 3;
        private bool sslRenegotiation = false;
        /// <summary>
        /// This default sets none of the bits CheckSslProtocols rejects: 0xC00 &amp; 48 and 0xC00
        /// &amp; 12 are both 0.
        /// </summary>
        private int sslEnabledProtocols = 0x00000c00;
        private string sslProvider = "";
        private int sslCipherStrength = 0;
        private string sslEnabledCipherSuites = "*";
        private int sslSecurityFlags = 0;
        private int sslCertStoreType = 0;
        private string sslCertStore = "MY";
        private NativeCertificate sslCert = null;
        private bool sslCipherOrder = false;
        private string sslAlpnProtocols = "";
        private string sslCurves = "";
        private string sslSignatureAlgorithms = "";
        private bool sslSessionCache = true;
        private CertificateCache2 certificateCache = null;
        private int connectionFlags = 0;
        private bool explicitTls = false;
        /// <summary>
        /// Never null: SetHostKey maps null to ICharsetProvider.EmptyBytes.
        /// </summary>
        private byte[] hostKey = ICharsetProvider.EmptyBytes;

        private int keepAliveRetryCount = 0;
        private int readTimeout = 0;
        private int writeTimeout = 0;
        private string serverName = "";
        private string localAddress = "";
        private int idleTimeout = 0;
        /// <summary>
        /// Set when the object is created, so the idle time counts from construction until
        /// SetIdleTimeout or Touch resets it.
        /// </summary>
        private long lastActivity = StreamUtil.CurrentUnixMilliseconds();

        // The SSL settings.
        public bool GetSslClientMode() { return sslClientMode; }
        public void SetSslClientMode(bool value) { sslClientMode = value; }
        public int GetSslAuthMode() { return sslStartMode; }
        public void SetSslAuthMode(int value)
        {
            // The compare and the assignment both happen under the lock, so OnSslStartModeChanged
            // is called once per real change and never for an unchanged value. The hook runs while
            // the lock is held.
            lock (izr) {
                if (value != sslStartMode) { sslStartMode = value; OnSslStartModeChanged(); }
            }
        }
        public bool GetSslRenegotiation() { return sslRenegotiation; }
        public void SetSslRenegotiation(bool value) { sslRenegotiation = value; }
        public int GetSslEnabledProtocols() { return sslEnabledProtocols; }
        public void SetSslEnabledProtocols(int value) { sslEnabledProtocols = value; }
        public string GetSslProvider() { return sslProvider; }
        public void SetSslProvider(string value) { sslProvider = value ?? ""; }
        public int GetSslCipherStrength() { return sslCipherStrength; }
        public void SetSslCipherStrength(int value) { sslCipherStrength = value; }
        public string GetSslEnabledCipherSuites() { return sslEnabledCipherSuites; }
        /// <summary>
        /// Null restores "*", which ValidateCipherSuites treats as allowing all suites.
        /// </summary>
        public void SetSslEnabledCipherSuites(string value) { sslEnabledCipherSuites = value ?? "*"; }
        public int GetSslSecurityFlags() { return sslSecurityFlags; }
        public void SetSslSecurityFlags(int value) { sslSecurityFlags = value; }
        public int GetSslCertStoreType() { return sslCertStoreType; }
        public void SetSslCertStoreType(int value) { sslCertStoreType = value; }
        public string GetSslCertStore() { return sslCertStore; }
        /// <summary>
        /// A null store name becomes empty, not the "MY" default.
        /// </summary>
        public void SetSslCertStore(string value) { sslCertStore = value ?? ""; }
        public NativeCertificate GetSslCert() { return sslCert; }
        public void SetSslCert(NativeCertificate value) { sslCert = value; }
        public bool GetSslCipherOrder() { return sslCipherOrder; }
        public void SetSslCipherOrder(bool value) { sslCipherOrder = value; }
        public string GetSslAlpnProtocols() { return sslAlpnProtocols; }
        public void SetSslAlpnProtocols(string value) { sslAlpnProtocols = value ?? ""; }
        public string GetSslCurves() { return sslCurves; }
        public void SetSslCurves(string value) { sslCurves = value ?? ""; }
        public string GetSslSignatureAlgorithms() { return sslSignatureAlgorithms; }
        public void SetSslSignatureAlgorithms(string value) { sslSignatureAlgorithms = value ?? ""; }
        public bool GetSslSessionCache() { return sslSessionCache; }
        public void SetSslSessionCache(bool value) { sslSessionCache = value; }
        public CertificateCache2 GetCertificateCache() { return certificateCache; }
        public void SetCertificateCache(CertificateCache2 value) { certificateCache = value; }
        public int GetConnectionFlags() { return connectionFlags; }
        public void SetConnectionFlags(int value) { connectionFlags = value; }
        public bool IsExplicitTls() { return explicitTls; }
        public void SetExplicitTls(bool value) { explicitTls = value; }
        public byte[] GetHostKey() { return hostKey; }
        public void SetHostKey(byte[] value) { hostKey = value ?? ICharsetProvider.EmptyBytes; }

        // SSL is on when a start mode other than none is set (UsesSsl).
        public bool IsSslEnabled() { return sslStartMode != 3; }
        internal bool UsesSsl() { return IsSslEnabled(); }
        // The start mode in effect: automatic (0) acts as implicit (1).
        internal int GetEffectiveSslStartMode() { return effectiveStartMode; }
        /// <summary>
        /// Other values, including 3 (none), pass through unchanged. This must run before
        /// GetEffectiveSslStartMode is relied on.
        /// </summary>
        internal void ResolveSslStartMode() { effectiveStartMode = sslStartMode == 0 ? 1 : sslStartMode; }
        internal NativeCertificate GetSslCertificate() { return GetSslCert(); }
        internal string GetSslCipherSuites() { return GetSslEnabledCipherSuites(); }
        // TLS 1.3 (protocol bits 0x3000) needs the platform provider on Windows 10 and later.
        public bool IsTls13Supported() { return !ICharsetProvider.IsWindows() || Environment.OSVersion.Version.Major >= 10; }

        // SSL 2.0/3.0 are not offered (error 278).
        internal void CheckSslProtocols()
        {
            // The combined test comes first, so a value with both groups set, for example 0x3C,
            // reports both in one message. The masks tested are 48 and 12.
            if ((sslEnabledProtocols & 48) != 0 && (sslEnabledProtocols & 12) != 0) throw new EngineException(278, "Unsupported SSL protocols enabled: SSL 3.0, SSL 2.0");
            if ((sslEnabledProtocols & 48) != 0) throw new EngineException(278, "Unsupported SSL protocol enabled: SSL 3.0");
            if ((sslEnabledProtocols & 12) != 0) throw new EngineException(278, "Unsupported SSL protocol enabled: SSL 2.0");
        }

        // Each ','-separated name must select a cipher suite the TLS engine knows ("*" allows all).
        internal static void CheckCipherSuites(string provider, string cipherSuites) { ValidateCipherSuites(provider, cipherSuites); }
        internal static void ValidateCipherSuites(string provider, string cipherSuites)
        {
            // Null, "*" or " * " allow everything. An empty string also passes, since its single
            // empty entry is skipped below.
            if (cipherSuites == null || cipherSuites.Trim() == "*") return;
            foreach (string name in cipherSuites.Split(',')) {
                // Blank entries, as in "a,,b", are skipped. The error carries the trimmed name of
                // the first entry that selects no suite.
                if (name.Trim().Length > 0 && CipherSuiteNames.TY(name, 772, true, 0xFFFF, ICharsetProvider.FipsMode).Length == 0)
                    throw new EngineException(280, "Invalid cipher suite: " + name.Trim());
            }
        }

        // Socket settings, on the transport.
        public bool GetKeepAlive() { return Transport.GetKeepAlive(); }
        public void SetKeepAlive(bool value) { Transport.SetKeepAlive(value); }
        public bool GetLinger() { return Transport.GetLingerEnabled(); }
        public void SetLinger(bool value) { Transport.SetLingerEnabled(value); }
        public bool GetTcpNoDelay() { return noDelay; }
        public void SetTcpNoDelay(bool value) { SetNoDelay(value); }
        public int GetKeepAliveInterval() { return Transport.GetKeepAliveInterval(); }
        public void SetKeepAliveInterval(int value) { Transport.SetKeepAliveInterval(value); }
        public int GetKeepAliveTime() { return Transport.GetKeepAliveTime(); }
        public void SetKeepAliveTime(int value) { Transport.SetKeepAliveTime(value); }
        public int GetOutBufferSize() { return Transport.GetSendBufferSize(); }
        public void SetOutBufferSize(int value) { Transport.SetSendBufferSize(value); }
        public int GetInBufferSize() { return Transport.GetReceiveBufferSize(); }
        public void SetInBufferSize(int value) { Transport.SetReceiveBufferSize(value); }
        public int GetKeepAliveRetryCount() { return keepAliveRetryCount; }
        public void SetKeepAliveRetryCount(int value) { keepAliveRetryCount = value; }
        public FirewallSettings2 GetFirewallSettings() { return GetFirewall(); }
        public void SetFirewallSettings(FirewallSettings2 value) { SetFirewall(value); }
        public byte[] GetEndOfLine() { return GetEol(); }
        public void SetEndOfLine(byte[] value) { SetEol(value); }
        public void SetEncodingName(string value) { SetCharset(value); }
        public int GetReadTimeout() { return readTimeout; }
        public void SetReadTimeout(int value) { readTimeout = value; }
        public int GetWriteTimeout() { return writeTimeout; }
        public void SetWriteTimeout(int value) { writeTimeout = value; }
        public string GetServerName() { return serverName; }
        public void SetServerName(string value) { serverName = value ?? ""; }
        public string GetLocalAddress() { return localAddress; }
        public void SetLocalAddress(string value) { localAddress = value ?? ""; }
        public void SetEventSynchronization(bool value) { SetSynchronizeEvents(value); }
        public void SetDefaultCulture(string value) { SetThreadCulture(value); }
        public void SetOwner(object owner) { SetEventTarget(owner); }
        public void SetClientSide(bool value) { isClient = value; }
        public void SetConnectionTimeout(int value) { SetTimeoutUnits(value); }
        internal bool UsesIPv6() { return Transport.GetUseIPv6(); }
        internal int GetIPVersion() { return Transport.GetIPVersion(); }
        internal void SleepMilliseconds(int milliseconds) { System.Threading.Thread.Sleep(milliseconds); }

        // IdleTimeout (seconds): ApplyTimeoutToAll drops a connection idle for longer.
        public int GetIdleTimeout() { return idleTimeout; }
        /// <summary>
        /// Changing the timeout restarts the idle clock, so a connection already idle for longer is
        /// not dropped on the next check.
        /// </summary>
        public void SetIdleTimeout(int value) { idleTimeout = value; lastActivity = StreamUtil.CurrentUnixMilliseconds(); }
        internal virtual void ApplyTimeoutToAll(int timeout)
        {
            // idleTimeout is in seconds, and multiplying by 1000L keeps the product a long: 30
            // becomes 30000 ms. Zero or a negative value turns the check off, and a connection
            // that is not connected is left alone.
            if (idleTimeout > 0 && IsConnected() && StreamUtil.CurrentUnixMilliseconds() - lastActivity > idleTimeout * 1000L) {
                LogEvent(2, "Idle timeout reached, closing the connection.", "Info");
                // Closes without waiting; this also runs from TimeoutTimer's thread-pool callback.
                ChangeConnection(false, false);
            }
        }
        /// <summary>
        /// Resets the idle clock; activity that should keep the connection open has to call this.
        /// </summary>
        internal void Touch() { lastActivity = StreamUtil.CurrentUnixMilliseconds(); }

        // While active, applies the idle timeouts once a second without a DoEvents call.
        private TimeoutTimer idleTimer = null;
        /// <summary>
        /// Created on first use and kept for later calls.
        /// </summary>
        protected internal TimeoutTimer timer { get { return idleTimer ?? (idleTimer = new TimeoutTimer(this)); } }
        protected internal sealed class TimeoutTimer
        {
            private readonly ClientConnection2 owner;
            private System.Threading.Timer ticker = null;
            internal TimeoutTimer(ClientConnection2 owner) { this.owner = owner; }
            public void SetActive(bool active)
            {
                // The lock on the TimeoutTimer keeps concurrent calls from leaving two tickers
                // running. The old ticker is always disposed first, so calling SetActive(true)
                // again restarts the 1000 ms delay.
                lock (this) {
                    if (ticker != null) { ticker.Dispose(); ticker = null; }
                    // Only EngineException is caught, so an engine error raised while closing an
                    // idle connection does not escape the timer callback.
                    if (active) ticker = new System.Threading.Timer(delegate { try { owner.ApplyTimeoutToAll(0); } catch (EngineException) {} }, null, 1000, 1000);
                }
            }
        }

        // The listener's commands on one connection.
        public void SendText(string text) { WriteBytes(StringHelper.GetBytes(text, GetCharset())); }
        public void SendBytes(byte[] data) { WriteBytes(data); }
        public void Disconnect(bool wait) { ChangeConnection(false, wait); }
        public void SetActive(bool connect, bool wait) { ChangeConnection(connect, wait); }
        // Sends what is left in the stream.
        internal void SendStreamContents(TransferStream stream)
        {
            // Sends in 16384-byte chunks from the stream's current position until Read returns 0;
            // an empty stream sends nothing.
            byte[] buffer = new byte[16384];
            int count;
            while ((count = stream.Read(buffer, 0, buffer.Length)) > 0) WriteBytes(buffer, 0, count, 1);
        }
        internal string GetLocalHostName() { return GetLocalHost(); }

        // Config(name=value) of the connection.
        public string Config(string setting) { return GetOrSetConfig(setting); }
        protected internal void SetClientMode(bool value) { SetClientSide(value); }
        // The name a server connection authenticates under with GSSAPI (Kerberos).
        public virtual string GetServerSpn() { return ""; }
        public virtual void SetServerSpn(string value) {}
        // Log lines (OnLog) of a connection as the server reports them.
        public virtual void NotifyDebug(int level, string message, string logType) {}

        // Listener hooks.
        public virtual void Reset() {}
        public virtual void DisposeCore(bool disposing)
        {
            // The timer is stopped only when disposing is true; CloseOperations runs in both
            // cases.
            if (disposing && idleTimer != null) idleTimer.SetActive(false);
            CloseOperations(disposing);
        }
        public virtual void SetAccepting(bool value) { SetAcceptingCore(value); }
        public virtual bool IsAccepting() { return IsAcceptingCore(); }
        public virtual void LogServerMessage(int code, string description) {}
        /// <summary>
        /// Errors go to LogServerMessage, which does nothing unless a subclass overrides it.
        /// </summary>
        public override void RaiseError(int code, string description) { LogServerMessage(code, description); }

        // Server-side connection events, raised from the ClientConnection2 events below.
        public virtual void SetAcceptingCore(bool value) {}
        public virtual bool IsAcceptingCore() { return false; }
        public virtual void OnSslStartModeChanged() {}
        public virtual void RaiseConnected(int code, string description) {}
        public virtual void RaiseReadyToSend() {}
        public virtual void RaiseDataIn(byte[] data, bool isFinal) {}
        public virtual void RaiseDisconnected(int code, string description) {}
        // SSL server authentication and SSL status.
        public virtual void RaiseSslServerAuthentication(byte[] certificate, string subject, string issuer, string status, bool[] accept) {}
        public virtual void RaiseSslStatus(string message) {}

        // The TLS callbacks, as queued by OperationQueue.
        internal void OnQueuedSslStatus(string message) { RaiseSslStatus(message); }
        internal void OnQueuedSslServerAuthentication(byte[] certificate, string subject, string issuer, string status, bool[] accept) { RaiseSslServerAuthentication(certificate, subject, issuer, status, accept); }
        internal void OnQueuedConnected(EngineException error) { OnTransportConnected(error); }
        internal void OnQueuedDisconnected(EngineException error) { OnTransportDisconnected(error); }
        /// <summary>
        /// An error wins: the status name is raised only when error is null.
        /// </summary>
        internal void OnQueuedStatus(string name, EngineException error) { if (error != null) OnTransportError(error); else RaiseSslStatus(name); }
        /// <summary>
        /// A null error is ignored.
        /// </summary>
        internal void OnQueuedError(EngineException error, object first, object second) { if (error != null) OnTransportError(error); }
        // TLS negotiation ended: an error drops the connection.
        internal void OnSslHandshakeEnded(EngineException error)
        {
            if (error == null) {
                RaiseSslStatus("SSL handshake complete.");
            } else {
                // LastError is set before the status and error events fire, so their handlers can
                // read it. The connection is dropped last, without waiting.
                LastError = error;
                RaiseSslStatus("SSL connection broken.");
                FireError(error.GetCode(), error.Message);
                ChangeConnection(false, false);
            }
        }
        // The native TLS stream (SecureStream) aborted the session: the connection closes.
        internal void OnTlsAborted() { ChangeConnection(false, false); }
    }

    // The address a listener binds to when no local host is set and the default one fails.
    internal static class AddressFallback
    {
        /// <summary>
        /// Prefers the IPv4 wildcard; IPv6Any is used only when the OS reports no IPv4 support.
        /// </summary>
        internal static IPAddress V() { return System.Net.Sockets.Socket.OSSupportsIPv4 ? IPAddress.Any : IPAddress.IPv6Any; }
    }
}
