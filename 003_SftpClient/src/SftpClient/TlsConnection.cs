/*
 * Runs a TLS handshake and record layer as either client or server, for SSL 3.0 through TLS 1.3.
 * Bytes given to ReceiveRecords are split into records, decrypted once a read cipher is active,
 * and dispatched by content type to the handshake, alert, ChangeCipherSpec or application-data
 * handlers. Outgoing data passes through SendRecord, EncryptAndSend and WriteRaw to the attached
 * IByteStream. handshakeState tracks progress, pendingState collects negotiated material until it
 * is promoted to currentState, and handshakeMessages holds the transcript that Finished,
 * CertificateVerify and TLS 1.3 key derivation hash. Setters must run before StartSession, and
 * outcomes reach the receiver and attributeEvents callbacks.
 */
namespace SftpClient {
    /// <summary>
    /// All connection state lives in instance fields, so one instance serves one connection.
    /// writeLock serializes application sends and readLock only guards the merge of buffered input,
    /// so record processing in ProcessRecords runs outside any lock and handshake replies are
    /// written from the receiving thread.
    /// </summary>
    internal sealed class TlsConnection : IChannelOps {
        /// <summary>
        /// Mode handed to CryptoDispatcher by both CreateTicket and DecryptTicket; the two methods
        /// make the same DecryptBlocks call with this mode and no padding, so the ticket encoding
        /// only round-trips while both keep using this same value.
        /// </summary>
        private const System.Security.Cryptography.CipherMode CounterMode = (System.Security.Cryptography.CipherMode)6;

        /// <summary>
        /// Fixed by the constructor. It chooses client or server behavior in StartSession,
        /// ProcessCertificate, SendChangeCipherSpec and ExtractRecord, and CreateSessionState
        /// copies it into each new session state's Y field.
        /// </summary>
        private bool isClient = true;
        /// <summary>
        /// Held by SendApplicationData for the whole send, so application records from concurrent
        /// callers cannot interleave; handshake messages sent from the receive path do not take it.
        /// </summary>
        private object writeLock = new object();
        /// <summary>
        /// Held only while ReceiveRecords joins pendingInput with the newly received bytes, not
        /// during parsing.
        /// </summary>
        private object readLock = new object();
        /// <summary>
        /// Bytes after the last complete record, saved by SavePendingInput and put in front of the
        /// next ReceiveRecords chunk; null when every received byte formed a complete record.
        /// </summary>
        private byte[] pendingInput = null;
        /// <summary>
        /// State whose keys protect records right now; null before the first key switch, then set
        /// to or refreshed from pendingState at ChangeCipherSpec or TLS 1.3 key derivation.
        /// </summary>
        private TlsSessionState currentState = null;
        /// <summary>
        /// State being negotiated by the running handshake; CreateSessionState makes a fresh one
        /// per hello (except around a HelloRetryRequest) and each handshake message adds to it.
        /// </summary>
        private TlsSessionState pendingState = null;
        /// <summary>
        /// Progress code, set as follows: 0 after a client sends a hello, 1 after a pre-1.3
        /// ServerHello, 2 for a server awaiting a ClientHello, 3 when a client Certificate is
        /// expected, 4 after a Certificate, 8 when Finished is next, 10 when done, 20 when closed,
        /// and 30 and 31 on a TLS 1.3 client after ServerHello and EncryptedExtensions.
        /// </summary>
        private int handshakeState = 0;
        /// <summary>
        /// Set when a server sees a renegotiation ClientHello on an established connection; while
        /// it is set the send loops do not wait for the handshake, and CompleteHandshake clears it
        /// without raising the completion callback again.
        /// </summary>
        private bool renegotiating = false;
        /// <summary>
        /// Running transcript of handshake message bytes in wire order; replaced on a new
        /// ClientHello, rewritten into a synthetic message_hash after a HelloRetryRequest, and set
        /// to null by CompleteHandshake.
        /// </summary>
        private ByteReader handshakeMessages = null;
        /// <summary>
        /// On a server, asks the client for a certificate when the suite's At() is false and makes
        /// an empty client Certificate fatal.
        /// </summary>
        private bool requireClientCert = false;
        /// <summary>
        /// Our certificate and key. Copied into each new session state, and ProcessClientHello may
        /// replace it when the SSLConnectionRequest event returns different store details.
        /// </summary>
        private NativeCertificate localCertificate = null;
        /// <summary>
        /// Resumption entry: a client creates it at ChangeCipherSpec or TLS 1.3 completion and
        /// updates it from NewSessionTicket; CreateSessionState and BuildClientHelloExtensions read
        /// it to offer a session ID, ticket or PSK.
        /// </summary>
        private CacheEntry session = null;
        /// <summary>
        /// When false, CreateSessionState and CanResume ignore session, so neither a session ID nor
        /// a ticket is offered.
        /// </summary>
        private bool allowResume = true;
        /// <summary>
        /// Read by ProcessCertificate: while false, parsing stops after the first non-empty
        /// certificate, so only the leaf enters certificate verification.
        /// </summary>
        private bool certificateRequested = false;
        /// <summary>
        /// True when this handshake reuses earlier keys through a cached session ID, a verified PSK
        /// binder, or a server's pre_shared_key reply. It picks which side answers Finished in TLS
        /// 1.2 and makes a TLS 1.3 server skip Certificate and CertificateVerify.
        /// </summary>
        private bool resumed = false;
        /// <summary>
        /// Server-side store of session entries; CacheSession adds to it and FindCachedSession
        /// searches it, and when it is null a server never resumes.
        /// </summary>
        private CertificateCache2 sessionCache = null;
        /// <summary>
        /// Bit mask of enabled versions, two bits per version as tested by IsSsl3Enabled through
        /// IsTls13Enabled. The default 65535 sets every bit, and ProcessClientHello treats a value
        /// of exactly 12288 as TLS 1.3 only.
        /// </summary>
        private int protocolFlags = 65535;
        /// <summary>
        /// Sent in the server_name extension, checked against the server certificate by
        /// CertEncoder.z, and used to match and label cached session entries.
        /// </summary>
        private string serverName = null;
        /// <summary>
        /// Non-null only between BeginBuffering and FlushBuffering; WriteRaw then collects records
        /// here so a whole flight reaches the stream in one write.
        /// </summary>
        private ByteReader outputBuffer = null;
        /// <summary>
        /// Suite selection string handed to CipherSuiteNames when offering or choosing suites;
        /// SetCipherSpec keeps it upper case and never empty.
        /// </summary>
        private string cipherSpec = "*";
        /// <summary>
        /// Decrypted application bytes the stream has not accepted yet, kept in arrival order; null
        /// when nothing is waiting.
        /// </summary>
        private byte[] pendingAppData = null;
        /// <summary>
        /// Start of a handshake message whose body continues in the next record; ProcessRecord
        /// joins it to that record's body and clears it.
        /// </summary>
        private byte[] partialHandshake = null;
        /// <summary>
        /// Handed to CertEncoder.a; VerifyPeerCertificate also tests its top bit (2147483648),
        /// which stops a client from checking the host name.
        /// </summary>
        private int validationFlags = 0;
        /// <summary>
        /// Governs both directions of renegotiation: a client offers renegotiation_info only when
        /// it is set, and a HelloRequest or renewed ClientHello is answered with a no_renegotiation
        /// warning when it is clear.
        /// </summary>
        private bool renegotiationAllowed = true;
        /// <summary>
        /// Comma list of hash-signature pairs, turned into wire bytes by ParseSignatureAlgorithms
        /// for the pre-1.3 signature_algorithms extension and checked against the server
        /// certificate by CertEncoder.U.
        /// </summary>
        private string tls12SignatureAlgorithms = "sha512-ecdsa,sha512-rsa,sha512-dsa,sha384-ecdsa,sha384-rsa,sha384-dsa,sha256-ecdsa,sha256-rsa,sha256-dsa,sha224-ecdsa,sha224-rsa,sha224-dsa,sha1-ecdsa,sha1-rsa,sha1-dsa";
        /// <summary>
        /// Comma list of protocol names offered in the ALPN extension; names longer than 255
        /// characters are skipped when it is built.
        /// </summary>
        private string alpnProtocols = "";
        /// <summary>
        /// Protocol names returned by the server's ALPN extension, comma-joined.
        /// </summary>
        private string selectedProtocol = "";
        /// <summary>
        /// When set, a server's Diffie-Hellman value under 1024 bits is accepted and weak groups
        /// stay available to suite selection.
        /// </summary>
        private bool allowSmallDhKey = false;
        /// <summary>
        /// Size handed to KeyExchangeState2 when a server makes finite-field Diffie-Hellman
        /// parameters.
        /// </summary>
        private int dhKeySize = 2048;
        /// <summary>
        /// Curve names offered and accepted for pre-1.3 ECDHE suites.
        /// </summary>
        private string ecGroups = "ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1";
        /// <summary>
        /// Copied into both record directions of every session state created later, through
        /// SetCipherEnabled.
        /// </summary>
        private bool encryptionEnabled = true;
        /// <summary>
        /// When false, LogDebug and LogHexDump return at once, so the many dump calls on the record
        /// and key paths log nothing.
        /// </summary>
        private bool debugTrace = false;
        /// <summary>
        /// Set by SetTracing; makes SendRecord, EncryptAndSend and ProcessRecord hex-dump every
        /// record through LogRecord.
        /// </summary>
        private bool recordTrace = false;
        /// <summary>
        /// Optional certificate file whose entries SendCertificate adds as candidates when building
        /// our chain.
        /// </summary>
        private string clientCertificateFile = "";
        /// <summary>
        /// Trust store path handed to CertEncoder.a when verifying the peer certificate.
        /// </summary>
        private string trustedCertificatesPath = "";
        /// <summary>
        /// When non-empty, WriteKeyLog appends one line per secret in the common SSLKEYLOGFILE
        /// form: label, hex client random, hex secret.
        /// </summary>
        private string keyLogFile = "";
        /// <summary>
        /// Description of the peer's signature, built by DescribeSignatureScheme and shown in the
        /// pre-1.3 handshake summary.
        /// </summary>
        private string remoteSignatureScheme = "";
        /// <summary>
        /// Description of our own signature for the pre-1.3 summary; StartSession resets both
        /// descriptions.
        /// </summary>
        private string localSignatureScheme = "";
        /// <summary>
        /// Supplies Enabled (offer and accept the extended master secret extension), Strict (report
        /// an error unless resumed), GetFlags and ExpectedHash for certificate checking.
        /// </summary>
        private ClientOptions sessionOptions = new ClientOptions();
        /// <summary>
        /// Set once TLS 1.3 is negotiated; it switches record framing, nonce construction, and many
        /// branches of message handling.
        /// </summary>
        private bool isTls13 = false;
        /// <summary>
        /// Versions written into our supported_versions extension; a TLS 1.3 ServerHello naming any
        /// other version is rejected with alert 70.
        /// </summary>
        private CertificateList offeredVersions = new CertificateList();
        /// <summary>
        /// Suites listed in the last ClientHello; a TLS 1.3 ServerHello must pick one of them or
        /// the handshake fails with alert 47.
        /// </summary>
        private int[] offeredCipherSuites = new int[0];
        /// <summary>
        /// TLS 1.3 signature scheme names, offered in signature_algorithms and, filtered by our key
        /// type in GetSignatureSchemes, used to choose our own scheme.
        /// </summary>
        private string tls13SignatureAlgorithms = "rsa_pss_sha256,rsa_pss_sha384,rsa_pss_sha512,rsa_pkcs1_sha256,rsa_pkcs1_sha384,rsa_pkcs1_sha512,ecdsa_secp256r1_sha256,ecdsa_secp384r1_sha384,ecdsa_secp521r1_sha512,ed25519,ed448";
        /// <summary>
        /// TLS 1.3 groups we list in supported_groups and accept from a client.
        /// </summary>
        private string tls13Groups = "ecdhe_x25519,ecdhe_x448,ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1,ffdhe_2048,ffdhe_3072,ffdhe_4096,ffdhe_6144,ffdhe_8192";
        /// <summary>
        /// Names from tls13Groups that get a key share up front; BuildClientHelloExtensions tests
        /// membership with Contains on this string.
        /// </summary>
        private string keyShareGroups = "ecdhe_x25519,ecdhe_secp256r1,ecdhe_secp384r1,ffdhe_2048,ffdhe_3072";
        /// <summary>
        /// Key exchange objects whose public values went into our key_share; the ServerHello
        /// key_share picks one of them by group.
        /// </summary>
        private CertificateList keyShares = new CertificateList();
        /// <summary>
        /// Group codes written into the ClientHello; SendClientHello clears it together with
        /// keyShares so both are rebuilt for each new hello.
        /// </summary>
        private CertificateList supportedGroupIds = new CertificateList();
        /// <summary>
        /// Binder value for the pre_shared_key extension: a zero-filled placeholder of hash length
        /// while the binder is computed, then the real value.
        /// </summary>
        private byte[] pskBinder = ICharsetProvider.izg;
        /// <summary>
        /// Value written after the ticket identity in pre_shared_key, taken from session.GetAge()
        /// in ComputePskBinder.
        /// </summary>
        private long ticketAge = 0L;
        /// <summary>
        /// Index of the client PSK identity whose binder matched, or -1; a server echoes it in its
        /// pre_shared_key extension.
        /// </summary>
        private int selectedPskIndex = -1;
        /// <summary>
        /// Secret behind the resumption PSK: from the decrypted ticket on a server, from session on
        /// a client; DeriveHandshakeSecrets uses it when resumed.
        /// </summary>
        private byte[] resumptionSecret = ICharsetProvider.izg;
        /// <summary>
        /// Nonce combined with resumptionSecret when the PSK is derived; a server resets it to
        /// empty after picking a ticket.
        /// </summary>
        private byte[] resumptionNonce = ICharsetProvider.izg;
        /// <summary>
        /// Set only when the peer sends extension 23 and sessionOptions.Enabled is true; switches
        /// DeriveTlsMasterSecret to hash the handshake transcript.
        /// </summary>
        private bool extendedMasterSecret = false;
        /// <summary>
        /// Raw bytes appended unchanged to the ClientHello extension block, before any ticket or
        /// PSK extension.
        /// </summary>
        private byte[] extraExtensions = ICharsetProvider.izg;
        /// <summary>
        /// OCSP responder address handed to CertEncoder.a.
        /// </summary>
        private string ocspUrl = "";
        /// <summary>
        /// Negotiated values under names such as SSLNegotiatedCipher, filled by CompleteHandshake
        /// and RaiseServerCertificate and returned by GetSessionInfo.
        /// </summary>
        private System.Collections.Hashtable sessionInfo = new System.Collections.Hashtable(6);
        /// <summary>
        /// Whether renegotiation_info is in play: a client sends it when set, and a server sets it
        /// once the client sends the extension or the 255 signalling suite.
        /// </summary>
        private bool secureRenegotiation = false;
        /// <summary>
        /// Verify data of the client-side Finished, fed into renegotiation_info; empty before any
        /// handshake.
        /// </summary>
        private byte[] clientVerifyData = ICharsetProvider.izg;
        /// <summary>
        /// Verify data of the server-side Finished, appended after the client's in the server's
        /// renegotiation_info.
        /// </summary>
        private byte[] serverVerifyData = ICharsetProvider.izg;
        /// <summary>
        /// Error handed to the last NotifyCompleted call for a ClientConnection2 receiver; null
        /// after a successful handshake.
        /// </summary>
        protected internal EngineException lastException = null;
        /// <summary>
        /// Transport that takes encrypted output and receives decrypted input; set by StartSession
        /// and cleared by a CloseSession made after close.
        /// </summary>
        private IByteStream stream = null;
        /// <summary>
        /// Set by SetCallbacks; gets log lines, certificate decisions and, when it is a
        /// ClientConnection2, the handshake result.
        /// </summary>
        private IChunkReceiver receiver = null;
        /// <summary>
        /// Set by SetCallbacks; a server uses it for the SSLConnectionRequest event and client
        /// certificate decisions.
        /// </summary>
        private IAttributeEvents attributeEvents = null;
        private bool verifyChain = true;
        /// <summary>
        /// When set, handshake bytes skip record framing and ProcessFinished switches read keys
        /// itself, as no ChangeCipherSpec record arrives.
        /// </summary>
        private bool quicTransport = false;
        /// <summary>
        /// TLS 1.3 client handshake traffic secret; its expansions give the client handshake key,
        /// IV and finished key.
        /// </summary>
        private byte[] clientHandshakeSecret = null;
        private byte[] serverHandshakeSecret = null;
        /// <summary>
        /// TLS 1.3 application traffic secrets, set by DeriveApplicationSecrets before
        /// SwitchToTrafficKeys installs their keys.
        /// </summary>
        private byte[] clientTrafficSecret = null;
        private byte[] serverTrafficSecret = null;
        /// <summary>
        /// QUIC transport parameters from the peer's EncryptedExtensions, or ours to send when
        /// quicTransport is set.
        /// </summary>
        private byte[] quicTransportParameters = null;

        /// <summary>
        /// Fixes the role and validation flags; every other option keeps its field default until a
        /// setter changes it.
        /// </summary>
        public TlsConnection(bool client, int flags) {
            this.isClient = client;
            validationFlags = flags;
        }
        public void SetChainVerification(bool value) {
            verifyChain = value;
        }
        /// <summary>
        /// Returns the constructor's client flag; SendFinished and ProcessFinished choose which
        /// verify-data field to fill from this value.
        /// </summary>
        public bool IsServer() {
            return this.isClient;
        }
        public void SetLocalCertificate(NativeCertificate certificate) {
            localCertificate = certificate;
        }
        public void SetRequireClientCert(bool value) {
            this.requireClientCert = value;
        }
        public object GetSession() {
            return this.session;
        }
        /// <summary>
        /// Anything that is not a CacheEntry is ignored, leaving the current session entry
        /// unchanged.
        /// </summary>
        public void SetSession(object value) {
            if (value is CacheEntry) this.session = (CacheEntry)value;
        }
        public void SetSessionCache(CertificateCache2 cache) {
            sessionCache = cache;
        }
        /// <summary>
        /// Versions are tested as masks, so setting either bit of a version's pair enables it.
        /// </summary>
        public void SetProtocolFlags(int flags) {
            protocolFlags = flags;
        }
        /// <summary>
        /// Applies only to session states created after the call; an active state keeps its
        /// setting.
        /// </summary>
        public void SetEncryptionEnabled(bool value) {
            encryptionEnabled = value;
        }
        public void SetKeyLogFile(string path) {
            keyLogFile = path;
        }
        /// <summary>
        /// Stored without checking; ValidateSupportedGroups can check a value with tls13 false
        /// first.
        /// </summary>
        public void SetEcGroups(string groups) {
            ecGroups = groups;
        }
        public void SetSignatureAlgorithms(string algorithms) {
            tls12SignatureAlgorithms = algorithms;
        }
        public void SetTls13SignatureAlgorithms(string algorithms) {
            tls13SignatureAlgorithms = algorithms;
        }
        public void SetTls13Groups(string groups) {
            tls13Groups = groups;
        }
        public void SetKeyShareGroups(string groups) {
            keyShareGroups = groups;
        }
        /// <summary>
        /// Sets record tracing only; debugTrace, which gates hex dumps of keys and messages, is a
        /// separate field.
        /// </summary>
        public void SetTracing(bool value) {
            recordTrace = value;
        }
        public void SetClientCertificateFile(string path) {
            this.clientCertificateFile = path;
        }
        public void SetTrustedCertificatesPath(string path) {
            trustedCertificatesPath = path;
        }
        public void SetSessionOptions(ClientOptions options) {
            sessionOptions = options;
        }
        public void SetAlpnProtocols(string protocols) {
            alpnProtocols = protocols;
        }
        public string GetSelectedProtocol() {
            return selectedProtocol;
        }
        public void SetAllowSmallDhKey(bool value) {
            allowSmallDhKey = value;
        }
        public void SetDhKeySize(int size) {
            dhKeySize = size;
        }
        public void SetOcspUrl(string url) {
            ocspUrl = url;
        }
        /// <summary>
        /// 48 covers bits 4 and 5; each check below tests its own pair, and with the default 65535
        /// all five return true.
        /// </summary>
        public bool IsSsl3Enabled() {
            return (protocolFlags & 48) != 0;
        }
        public bool IsTls10Enabled() {
            return (protocolFlags & 192) != 0;
        }
        public bool IsTls11Enabled() {
            return (protocolFlags & 768) != 0;
        }
        public bool IsTls12Enabled() {
            return (protocolFlags & 3072) != 0;
        }
        public bool IsTls13Enabled() {
            // 12288 covers bits 12 and 13, the TLS 1.3 pair; many code paths change when it is set
            // even before a version is chosen.
            return (protocolFlags & 12288) != 0;
        }
        public void SetServerName(string name) {
            this.serverName = name;
        }
        public string GetCipherSpec() {
            return cipherSpec;
        }
        public void SetCipherSpec(string spec) {
            // An empty or null value falls back to "*".
            if (spec == null || spec.Length == 0) spec = "*";
            // Invariant culture keeps the upper-casing the same under every system locale, so the
            // spec compares the same way on all machines.
            cipherSpec = spec.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
        }
        public void SetAllowResume(bool value) {
            allowResume = value;
        }
        public bool IsCertificateRequested() {
            return certificateRequested;
        }
        public void SetCertificateRequested(bool value) {
            certificateRequested = value;
        }
        public void SetRenegotiationAllowed(bool value) {
            renegotiationAllowed = value;
        }
        public bool IsRenegotiationAllowed() {
            return renegotiationAllowed;
        }
        public void SetExtraExtensions(byte[] data) {
            extraExtensions = data;
        }
        /// <summary>
        /// True in every state other than 10 (done) and 20 (closed), including for an instance
        /// whose session has not started.
        /// </summary>
        public bool IsConnecting() {
            return handshakeState != 10 && handshakeState != 20;
        }
        /// <summary>
        /// Always null; this class keeps no spare session to hand out.
        /// </summary>
        public object GetUnusedSession() {
            return null;
        }
        public System.Collections.Hashtable GetSessionInfo() {
            return sessionInfo;
        }
        /// <summary>
        /// Clears per-handshake results, then a client sends its first hello at once while a server
        /// enters state 2 and waits for a ClientHello. Failures go through HandleFailure before
        /// being rethrown wrapped, so callbacks hear of them even if the caller discards the
        /// exception.
        /// </summary>
        public void StartSession(IByteStream byteStream) {
            stream = byteStream;
            try {
                currentState = pendingState = null;
                selectedProtocol = "";
                extendedMasterSecret = false;
                renegotiating = false;
                remoteSignatureScheme = localSignatureScheme = "";
                if (this.isClient) {
                    // A client offers renegotiation_info only when renegotiation is allowed.
                    secureRenegotiation = renegotiationAllowed;
                    SendInitialHello();
                } else {
                    secureRenegotiation = false;
                    // State 2 is also what lets ProcessRecord treat an unknown record type as an
                    // SSL 2.0 style hello.
                    handshakeState = 2;
                }
            } catch (System.Exception ex) {
                HandleFailure(ex);
                throw new EngineException(ex);
            }
        }
        /// <summary>
        /// The first call sends close_notify, ignoring any send failure, and marks the connection
        /// closed; a call made when already closed detaches the stream instead.
        /// </summary>
        public void CloseSession() {
            if (handshakeState != 20) {
                try {
                    SendCloseNotify();
                } catch (System.Exception) {
                }
                handshakeState = 20;
            } else {
                stream = null;
            }
        }
        public bool HasPendingData() {
            return pendingAppData != null;
        }
        /// <summary>
        /// Precondition: HasPendingData is true. Copies as many bytes as both the buffer room and
        /// the pending data allow and keeps the rest. Example: 10 bytes pending, count 4 and room 8
        /// → 4 copied and 6 left pending; a later call with count 8 copies 6 and clears the field.
        /// </summary>
        public int ReadPendingData(byte[] buffer, int offset, int count) {
            count = System.Math.Min(buffer.Length - offset, count);
            count = System.Math.Min(pendingAppData.Length, count);
            StreamUtil.CopyArray(pendingAppData, 0, buffer, offset, count);
            if (count < pendingAppData.Length) {
                pendingAppData = StringHelper.TR(pendingAppData, count, pendingAppData.Length - count);
            } else {
                pendingAppData = null;
            }
            return count;
        }
        public void ReceiveRecords(byte[] buffer, int offset, int count) {
            // An empty chunk returns before touching pendingInput, so buffered partial bytes wait
            // for real data.
            if (count == 0) return;
            System.Exception failure = null;
            ByteReader data = null;
            lock (readLock) {
                int pendingLength = pendingInput != null ? pendingInput.Length : 0;
                // Buffered remainder goes first so a record split across two calls is read in
                // order.
                data = new ByteReader(pendingLength + count);
                if (pendingLength > 0) {
                    data.e(pendingInput);
                }
                data.e(buffer, offset, count);
            }
            try {
                // Parsing runs outside readLock; only the byte merge above is protected.
                this.ProcessRecords(data);
            } catch (System.Exception ex) {
                failure = ex;
            }
            // Every failure is reported through HandleFailure and surfaces as EngineException,
            // wrapping other exception types.
            if (failure != null) {
                HandleFailure(failure);
                if (failure is EngineException) {
                    throw (EngineException)failure;
                }
                throw new EngineException(failure);
            }
            // After a close_notify has been handled the stream is switched back to blocking mode.
            if (handshakeState == 20 && stream != null) {
                stream.SetBlocking(true);
            }
        }
        /// <summary>
        /// Splits the data into records through SendApplicationRecords under writeLock. Before the
        /// handshake completes the caller waits through WaitForData, except during renegotiation,
        /// when data keeps flowing under the current keys.
        /// </summary>
        public void SendApplicationData(byte[] buffer, int offset, int count, int mode) {
            lock (writeLock) {
                if (handshakeState == 20 && stream != null) {
                    stream.WriteBlock(buffer, offset, count, mode, count);
                    return;
                }
                // Loops until the state reaches 10 or 20 or a renegotiation starts.
                while (IsConnecting() && !renegotiating) {
                    WaitForData();
                }
                try {
                    SendApplicationRecords(buffer, offset, count, mode);
                } catch (System.Exception ex) {
                    HandleFailure(ex);
                    if (ex is EngineException) {
                        throw;
                    }
                    throw new EngineException(ex);
                }
            }
        }
        /// <summary>
        /// One object may fill both roles; an object of neither type changes nothing.
        /// </summary>
        public void SetCallbacks(object callbacks) {
            if (callbacks is IChunkReceiver) receiver = (IChunkReceiver)callbacks;
            if (callbacks is IAttributeEvents) attributeEvents = (IAttributeEvents)callbacks;
        }
        /// <summary>
        /// Chooses between two CryptoFactory hash sources with the same name: D when the current or
        /// pending state satisfies e(), not h() and not P(), otherwise V.
        /// VerifyKeyExchangeSignature and SignKeyExchange hash through this choice.
        /// </summary>
        private System.Security.Cryptography.HashAlgorithm CreateHash(string name) {
            bool useNative = currentState != null && currentState.e() && !currentState.h() && !currentState.P();
            if (!useNative) useNative = pendingState != null && pendingState.e() && !pendingState.h() && !pendingState.P();
            if (useNative) {
                return CryptoFactory.D(name);
            } else return CryptoFactory.V(name);
        }
        /// <summary>
        /// Reports a non-fatal error to the stream and, when the receiver is also an
        /// ICharsetProvider, to it; unlike HandleFailure it does not end the handshake.
        /// </summary>
        private void ReportError(int code, string message) {
            if (stream != null) {
                stream.SetCallback(new EngineException(code, message));
            }
            if (receiver != null) {
                ICharsetProvider provider = receiver as ICharsetProvider;
                if (provider != null) {
                    provider.RaiseError(code, message);
                }
            }
        }
        /// <summary>
        /// Turns any exception into an EngineException, forwards it to the stream and to an
        /// ICharsetProvider receiver, and, unless the handshake had already completed (state 10),
        /// reports the handshake as ended with that error.
        /// </summary>
        private void HandleFailure(System.Exception ex) {
            EngineException error;
            if (ex is EngineException) {
                error = (EngineException)ex;
            } else {
                error = new EngineException(ex);
            }
            if (stream != null) {
                stream.SetCallback(error);
            }
            if (receiver != null) {
                ICharsetProvider provider = receiver as ICharsetProvider;
                if (provider != null) provider.RaiseError(error.S(), ex.Message);
            }
            // After completion the failure is not reported as a handshake result.
            if (handshakeState != 10) {
                this.NotifyCompleted(error);
            }
        }
        private void Log(string message) {
            if (receiver != null) {
                receiver.ReceiveMessage(message);
            }
        }
        /// <summary>
        /// Lets the receiver decide on the server certificate. The accept flag starts true only
        /// when the validation status equals CertPolicyResult.F, and the callback may change it.
        /// The negotiated key exchange name is stored in sessionInfo first, from the TLS 1.3 group
        /// or from the pre-1.3 suite.
        /// </summary>
        private bool RaiseServerCertificate(byte[] encoded, NativeCertificate certificate, uint status, string description) {
            if (receiver != null) {
                string keyExchange = isTls13 ? CertPolicyResult.X(currentState.jtt.S()) : pendingState.jtu.Cipher.k();
                ThreadHelper.e(sessionInfo, "SSLNegotiatedKeyExchange", keyExchange);
                bool[] accept = new bool[]{status == CertPolicyResult.F};
                if (status != CertPolicyResult.F) {
                    // A failing status is put in brackets before the description, formatted by
                    // StringHelper.AC, so the callback sees the code and the text.
                    description = "[" + StringHelper.AC((int)status) + "] " + description;
                }
                receiver.ProcessHandshake(encoded, certificate.GetSubject(), certificate.GetIssuer(), description, accept);
                return accept[0];
            } else return true;
        }
        /// <summary>
        /// Only a ClientConnection2 receiver gets the result and lastException; the stream is
        /// flushed whatever the receiver type.
        /// </summary>
        private void NotifyCompleted(EngineException error) {
            if (receiver != null) {
                if (receiver is ClientConnection2) {
                    ClientConnection2 client = (ClientConnection2)receiver;
                    lastException = error;
                    client.OnSslHandshakeEnded(error);
                }
            }
            if (stream != null) {
                stream.Flush();
            }
        }
        /// <summary>
        /// The arrays carry one element each and the event may overwrite them; ProcessClientHello
        /// compares them afterwards to see whether the certificate was replaced.
        /// </summary>
        private void RaiseConnectionRequest(string cipherSuites, string signatureAlgorithms, int[] storeTypes, string[] stores, string[] passwords, string[] subjects) {
            if (attributeEvents != null) attributeEvents.SendExtendedCommand("", cipherSuites, signatureAlgorithms, storeTypes, stores, passwords, subjects);
        }
        /// <summary>
        /// Server-side counterpart of RaiseServerCertificate through attributeEvents, with the same
        /// starting accept value and status prefix.
        /// </summary>
        private bool RaiseClientCertificate(byte[] encoded, NativeCertificate certificate, uint status, string description) {
            if (attributeEvents != null) {
                bool[] accept = new bool[]{status == CertPolicyResult.F};
                if (status != CertPolicyResult.F) {
                    description = "[" + StringHelper.AC((int)status) + "] " + description;
                }
                attributeEvents.SendFileRecord("", encoded, certificate.GetSubject(), certificate.GetIssuer(), description, accept);
                return accept[0];
            } else return true;
        }
        /// <summary>
        /// Called repeatedly by the send paths while IsConnecting holds; it calls stream.Reset only
        /// when a receiver is set.
        /// </summary>
        private void WaitForData() {
            if (receiver != null) {
                stream.Reset();
            }
        }
        /// <summary>
        /// Must be paired with FlushBuffering; each caller does so in a finally block so a failed
        /// flight still releases the buffer.
        /// </summary>
        private void BeginBuffering() {
            outputBuffer = new ByteReader(16384);
        }
        /// <summary>
        /// outputBuffer is cleared before the write so WriteRaw sends the collected bytes to the
        /// stream instead of appending them to the buffer again.
        /// </summary>
        private void FlushBuffering() {
            ByteReader buffered = outputBuffer;
            outputBuffer = null;
            WriteRaw(buffered);
        }
        /// <summary>
        /// Sends the data as application_data records (type 23) of at most 16384 bytes, the TLS
        /// plaintext limit. Example: 40000 bytes become records of 16384, 16384 and 7232. Mode 2
        /// also passes a copy of each chunk to stream.WriteAll, and mode 3 calls WriteAll(null)
        /// once per chunk.
        /// </summary>
        private void SendApplicationRecords(byte[] buffer, int offset, int count, int mode) {
            int remaining = count;
            while (remaining > 0) {
                int chunk = System.Math.Min(16384, remaining);
                // Checked before every chunk, so a chunk waits if the handshake state left
                // completion since the previous one, unless that is a renegotiation.
                while (IsConnecting() && !renegotiating) {
                    WaitForData();
                }
                // Uses the current write side and version; pendingState is not touched, so a
                // renegotiation running meanwhile does not change these records.
                SendRecord((byte)23, currentState.jtj, buffer, offset, chunk);
                if (mode == 2 && stream != null) {
                    byte[] sent = StringHelper.TR(buffer, offset, chunk);
                    stream.WriteAll(sent);
                } else if (mode == 3 && stream != null) {
                    stream.WriteAll(null);
                }
                offset += chunk;
                remaining -= chunk;
            }
        }
        private void SendRecord(byte contentType, short version, ByteReader message) {
            // Under QUIC the handshake bytes go out without a record header; the transport adds
            // its own framing.
            if (quicTransport) {
                WriteRaw(message);
                if (recordTrace) LogRecord(message, (ByteReader)null, true);
            } else {
                SendRecord(contentType, version, message.f(), 0, message.W());
            }
        }
        /// <summary>
        /// Frames the bytes as content type, version, 2-byte length and body. Once currentState has
        /// its write cipher on (currentState.D()) the framed record goes to EncryptAndSend, which
        /// reads the header back; otherwise it is written in clear.
        /// </summary>
        private void SendRecord(byte contentType, short version, byte[] data, int offset, int length) {
            if (isTls13) {
                // TLS 1.3 records always carry 771 (0x0303) in the header; the real version is
                // only in supported_versions.
                version = 771;
            }
            ByteReader record = CreateRecordHeader(contentType, version);
            record.VB(length);
            record.e(data, offset, length);
            if (currentState != null && currentState.D()) {
                record.S();
                EncryptAndSend(record);
            } else {
                WriteRaw(record);
                if (recordTrace) LogRecord(record, (ByteReader)null, true);
            }
        }
        /// <summary>
        /// Fills in the 3-byte length, adds the whole message to the transcript, then sends it with
        /// the pending version. The transcript append comes first so hashes computed after this
        /// send include the message.
        /// </summary>
        private void SendHandshake(ByteReader message) {
            SetHandshakeLength(message);
            handshakeMessages.e(message.f());
            SendRecord((byte)22, pendingState.jtj, message);
        }
        /// <summary>
        /// The handshake header is 1 type byte plus 3 length bytes, so the body length is the total
        /// minus 4, written from offset 1. Example: a 40-byte message gets length 36.
        /// </summary>
        private void SetHandshakeLength(ByteReader message) {
            int length = message.W() - 4;
            message.M(1, length);
        }
        /// <summary>
        /// Sends a fatal alert (level 2) with the given description, then throws; code written
        /// after a Fail call never runs.
        /// </summary>
        private void Fail(int alert, string message) {
            SendAlert(2, alert);
            throw new EngineException(message);
        }
        /// <summary>
        /// Takes a framed plaintext record and writes its protected form. AEAD suites get a nonce
        /// from the write IV and sequence number and additional data from header fields; other
        /// suites get MAC-then-encrypt with an optional explicit IV and block padding. TLS 1.3
        /// appends the real type to the plaintext and sends outer type 23.
        /// </summary>
        private void EncryptAndSend(ByteReader record) {
            byte contentType = record.t();
            byte innerType = contentType;
            short version = record.C();
            // TLS 1.3 hides the real content type: the outer header says application_data and
            // innerType travels at the end of the plaintext.
            if (isTls13) {
                contentType = 23;
            }
            // The length written by SendRecord; in TLS 1.3 it is the plaintext length before the
            // type byte is added.
            int length = record.C();
            ByteReader plain = new ByteReader();
            // Block size of the write cipher, used for the explicit IV and the padding arithmetic
            // below.
            int blockSize = currentState.jtv.Cipher.t();
            byte[] payload = record.VR(length);
            ByteReader output;
            if (isTls13) {
                LogHexDump("AEAD plainText", payload);
                // Padding length is fixed at zero, so the inner plaintext is the payload plus one
                // type byte.
                int paddingLength = 0;
                byte[] padded = new byte[payload.Length + 1 + paddingLength];
                StreamUtil.CopyArray(payload, 0, padded, 0, payload.Length);
                // The type byte sits right after the payload, where DecryptRecord looks for the
                // last non-zero byte.
                padded[payload.Length] = innerType;
                for (int index = 0; index < paddingLength; index++) {
                    padded[payload.Length + index + 1] = 0;
                }
                payload = padded;
                LogHexDump("AEAD plainTextWithPadding", padded);
            }
            output = CreateRecordHeader(contentType, version);
            // AR() chooses the AEAD path here and in DecryptRecord, so both directions must agree
            // on it for the same suite.
            if (currentState.jtv.Cipher.AR()) {
                ByteReader nonce = new ByteReader();
                ByteReader additionalData = new ByteReader();
                // Every protected record consumes one sequence number; the peer counts the same
                // way, so a skipped or repeated number makes its decryption fail.
                long sequence = currentState.jtv.NextSequenceNumber();
                byte[] encrypted;
                // TLS 1.3 nonce: the write IV with the sequence number XORed into its last 8
                // bytes. Additional data is the outer header with the ciphertext length, plaintext
                // plus Cipher.z(). Example: 100-byte payload plus type byte and a 16-byte value
                // for z() → 117.
                if (isTls13) {
                    byte[] iv = currentState.jtv.Finish();
                    nonce.e(this.ApplySequenceNumber(iv, sequence));
                    additionalData.VV(contentType);
                    additionalData.Vi(version);
                    additionalData.VB(payload.Length + currentState.jtv.Cipher.z());
                } else {
                    // TLS 1.2 AEAD nonce: the bytes from jtv.Finish() followed by the 8-byte
                    // sequence number, which is also sent in clear before the ciphertext.
                    nonce.e(currentState.jtv.Finish());
                    nonce.Vu(sequence);
                    additionalData.Vu(sequence);
                    additionalData.VV(contentType);
                    additionalData.Vi(version);
                    additionalData.VB(length);
                }
                // Nonce and additional data are set up before each encryption because both change
                // with every record.
                currentState.jtv.Cipher.W(nonce.I(), additionalData.I(), (byte[])null);
                if (debugTrace) {
                    LogHexDump("AEAD encrypt Nonce", nonce.I());
                    LogHexDump("AEAD encrypt additional_data", additionalData.I());
                    LogHexDump("AEAD encrypt Key", currentState.jtv.Cipher.h());
                }
                encrypted = currentState.jtv.Cipher.I(payload);
                LogHexDump("AEAD encrypted data+tag", encrypted);
                // A TLS 1.3 record holds only ciphertext and tag.
                if (isTls13) {
                    output.VB(encrypted.Length);
                    output.e(encrypted);
                } else {
                    // TLS 1.2 AEAD records carry the 8-byte explicit nonce first, so their length
                    // is 8 more than the ciphertext.
                    output.VB(8 + encrypted.Length);
                    output.Vu(sequence);
                    output.e(encrypted);
                }
                WriteRaw(output);
            } else {
                // When the write cipher's AA() is false and currentState.k() holds, a random
                // explicit IV of one block goes in front of the payload.
                if (!currentState.jtv.Cipher.AA() && currentState.k()) {
                    byte[] explicitIv = CryptoFactory.b(blockSize);
                    plain.e(explicitIv);
                }
                plain.e(payload);
                long sequence = currentState.jtv.NextSequenceNumber();
                // The MAC covers the payload with the sequence number and type, not the explicit
                // IV.
                AppendMac(payload, plain, sequence, contentType);
                if (!currentState.jtv.Cipher.AA()) {
                    int plainLength = plain.W();
                    // Pad so the plaintext plus one length byte fills whole blocks. Example: block
                    // 16, 37 bytes → (37 + 1) % 16 = 6, padding 10, giving 37 + 10 + 1 = 48. When
                    // the remainder is 0 the formula gives a full block, which is turned into 0.
                    int padding = blockSize - (plainLength + 1) % blockSize;
                    if (padding == blockSize) {
                        padding = 0;
                    }
                    for (int index = 0; index < padding; index++) {
                        // Each padding byte holds the padding length, and one more such byte
                        // follows as the length byte.
                        plain.Va(padding);
                    }
                    plain.Va(padding);
                }
                byte[] plainBytes = plain.I();
                LogHexDump("Plain", plainBytes);
                byte[] encrypted = currentState.jtv.Cipher.I(plainBytes);
                LogHexDump("Encrypted", encrypted);
                output.VB(encrypted.Length);
                output.e(encrypted);
                WriteRaw(output);
            }
            if (recordTrace) LogRecord(record, output, true);
        }
        /// <summary>
        /// Writes the reader's used bytes to the stream, or appends them to outputBuffer while
        /// buffering; with neither a stream nor a buffer the bytes are dropped.
        /// </summary>
        private void WriteRaw(ByteReader data) {
            byte[] bytes = data.f();
            int length = data.W();
            if (outputBuffer == null) {
                if (stream != null) {
                    stream.WriteBlock(bytes, 0, length, 1, length);
                }
            } else {
                outputBuffer.e(bytes, 0, length);
            }
        }
        /// <summary>
        /// Starts a record with type and version; callers add the 2-byte length and the body.
        /// </summary>
        private ByteReader CreateRecordHeader(byte contentType, short version) {
            ByteReader record = new ByteReader();
            record.VV(contentType);
            record.Vi(version);
            return record;
        }
        /// <summary>
        /// Writes the type and a zero 3-byte length, which SetHandshakeLength fills once the body
        /// is complete.
        /// </summary>
        private ByteReader CreateHandshakeMessage(byte messageType) {
            ByteReader message = new ByteReader();
            message.VV(messageType);
            message.Vs(0);
            return message;
        }
        /// <summary>
        /// Reads a length prefix of sizeBytes bytes, then values of intSize bytes until that many
        /// bytes are used, adding each to values. Returns prefix plus body length so callers can
        /// compare it with the enclosing length. Example: sizeBytes 2, intSize 2, prefix 6 → three
        /// values and a result of 8.
        /// </summary>
        private static int ReadIntList(ByteReader reader, int sizeBytes, int intSize, CertificateList values) {
            int consumed = 0;
            int total = 0;
            switch (sizeBytes) {
            case 1:
                total = reader.t();
                break;
            case 2:
                total = reader.C();
                break;
            case 3:
                total = reader.h();
                break;
            case 4:
                total = reader.N();
                break;
            default:
                throw new EngineException("Invalid sizeBytes=" + sizeBytes.ToString());
            }
            while (consumed < total) {
                switch (intSize) {
                case 1:
                    values.Add((int)reader.t());
                    consumed += intSize;
                    break;
                case 2:
                    // The mask keeps two-byte values positive in the 0 to 65535 range.
                    values.Add(reader.C() & 65535);
                    consumed += intSize;
                    break;
                case 3:
                    values.Add(reader.h());
                    consumed += intSize;
                    break;
                case 4:
                    values.Add(reader.N());
                    consumed += intSize;
                    break;
                default:
                    consumed += intSize;
                    throw new EngineException("Invalid intSize=" + intSize.ToString());
                }
            }
            return consumed + sizeBytes;
        }
        /// <summary>
        /// Reads a length-prefixed list of entries, each a type of typeSize bytes (none when 0), a
        /// length of itemLenSize bytes and that many data bytes, as TLS extension lists are laid
        /// out. Returns the bytes used, prefix included. Example: prefix 2 announcing 9, one entry
        /// with 2-byte type, 2-byte length and 5 bytes of data → returns 11.
        /// </summary>
        private static int ReadTypedItems(ByteReader reader, int sizeBytes, int typeSize, int itemLenSize, CertificateList types, CertificateList items) {
            int consumed = 0;
            int total = 0;
            switch (sizeBytes) {
            case 1:
                total = reader.t();
                break;
            case 2:
                total = reader.C();
                break;
            case 3:
                total = reader.h();
                break;
            case 4:
                total = reader.N();
                break;
            default:
                throw new EngineException("Invalid sizeBytes=" + sizeBytes.ToString());
            }
            consumed += sizeBytes;
            // The loop bound adds sizeBytes because consumed already counts the prefix.
            while (consumed < total + sizeBytes) {
                int type = 0;
                switch (typeSize) {
                case 0:
                    break;
                case 1:
                    type = reader.t();
                    types.Add(type);
                    break;
                case 2:
                    type = reader.C();
                    types.Add(type);
                    break;
                case 3:
                    type = reader.h();
                    types.Add(type);
                    break;
                case 4:
                    type = reader.N();
                    types.Add(type);
                    break;
                default:
                    throw new EngineException("Invalid typeSize=" + typeSize.ToString());
                }
                consumed += typeSize;
                int itemLength = 0;
                switch (itemLenSize) {
                case 1:
                    itemLength = reader.t();
                    break;
                case 2:
                    itemLength = reader.C();
                    break;
                case 3:
                    itemLength = reader.h();
                    break;
                case 4:
                    itemLength = reader.N();
                    break;
                default:
                    throw new EngineException("Invalid itemLenSize=" + itemLenSize.ToString());
                }
                consumed += itemLenSize;
                byte[] item = reader.VR(itemLength);
                consumed += itemLength;
                items.Add(item);
            }
            return consumed;
        }
        /// <summary>
        /// Client handling of TLS 1.3 EncryptedExtensions. server_name, supported_groups, ALPN and
        /// QUIC parameters are accepted; any other type, known or not, ends the handshake with
        /// alert 47. Returns bytes used, including the 2-byte list length, so the caller can check
        /// it against the message length.
        /// </summary>
        private int ProcessEncryptedExtensions(ByteReader record) {
            int total = record.C();
            int consumed = 0;
            while (consumed < total) {
                int type = record.C() & 65535;
                int length = record.C();
                // Advanced by header plus declared length before the body is read, so the loop
                // stays in step even for types that only skip their data.
                consumed += 4 + length;
                switch (type) {
                case 0:
                    record.L(length);
                    break;
                case 1:
                    record.L(length);
                    Fail(47, "Unsupported extension: EXT_MAX_FRAGMENT_LENGTH");
                    break;
                case 10:
                    CertificateList groups = new CertificateList();
                    int parsed = ReadIntList(record, 2, 2, groups);
                    // The group list must fill the extension exactly, or decode_error (50)
                    // follows.
                    if (parsed != length) {
                        Fail(50, "Invalid EXT_SUPPORTED_GROUPS size.");
                    }
                    break;
                case 14:
                    record.L(length);
                    Fail(47, "Unsupported extension: EXT_USE_SRTP");
                    break;
                case 15:
                    record.L(length);
                    Fail(47, "Unsupported extension: EXT_HEARTBEAT");
                    break;
                // ALPN: the 2-byte list length is skipped and counted by starting read at 2; each
                // name has a 1-byte length, and names are comma-joined into selectedProtocol.
                case 16:
                    record.C();
                    int read = 2;
                    selectedProtocol = "";
                    while (read < length) {
                        int nameLength = record.t() & 255;
                        if (nameLength > 0 && selectedProtocol.Length > 0) selectedProtocol += ",";
                        if (nameLength > 0) selectedProtocol += StringHelper.AI(record.VR(nameLength));
                        read += nameLength + 1;
                    }
                    break;
                case 19:
                    record.L(length);
                    Fail(47, "Unsupported extension: EXT_CLIENT_CERTIFICATE_TYPE");
                    break;
                case 42:
                    record.L(length);
                    Fail(47, "Unsupported extension: EXT_EARLY_DATA");
                    break;
                case 57:
                    quicTransportParameters = record.VR(length);
                    break;
                default:
                    record.L(length);
                    Fail(47, "Unsupported extension: " + type.ToString());
                    break;
                }
            }
            // A resumed handshake expects Finished next (state 8); a full one expects a
            // certificate or certificate request (state 31).
            handshakeState = resumed ? 8 : 31;
            return consumed + 2;
        }
        /// <summary>
        /// Parses a NewSessionTicket. The TLS 1.3 form stores lifetime, age add, nonce and ticket
        /// in session with the current resumption data and suite, and reads its extensions only to
        /// skip them. The older form stores lifetime and ticket with the session ID, or a fresh
        /// random ID if there is none. Returns bytes read for the caller's length check; session
        /// must already exist.
        /// </summary>
        private int ProcessNewSessionTicket(ByteReader record, bool tls13) {
            int start = record.L();
            if (tls13) {
                long lifetime = record.VJ(4);
                long ageAdd = record.VJ(4);
                byte[] nonce = record.VR(record.t());
                byte[] ticket = record.VR(record.C());
                CertificateList types = new CertificateList();
                CertificateList items = new CertificateList();
                ReadTypedItems(record, 2, 2, 2, types, items);
                this.session.Update(currentState.jtl, currentState.jtw, ticket, lifetime, ageAdd, nonce, this.serverName, currentState.jtu.Cipher.Ay());
            } else {
                long lifetime = record.VJ(4);
                byte[] ticket = record.VR(record.C());
                // Pre-1.3 tickets may come with an empty session ID, so one is made up to give the
                // entry a key.
                byte[] sessionId = !(pendingState.jtl != null && pendingState.jtl.Length != 0) ? GenerateSessionId() : pendingState.jtl;
                this.session.Assign(sessionId, pendingState.jtm, ticket, lifetime, this.serverName);
            }
            return record.L() - start;
        }
        /// <summary>
        /// Server TLS 1.3 only: issues one ticket with lifetime 604800 seconds (7 days), a random
        /// 4-byte age add, an empty nonce, the encrypted ticket from CreateTicket and an empty
        /// extension list. It is sent as a record directly, not through SendHandshake, so it stays
        /// out of the transcript.
        /// </summary>
        private void SendNewSessionTicket(bool send) {
            if (send) {
                ByteReader message = this.CreateHandshakeMessage(4);
                byte[] ticket = this.CreateTicket(currentState.jtu.Cipher.Ay(), currentState.jtw, StringHelper.e());
                message.Vp(604800);
                message.e(CryptoDispatcher.GenerateRandomBytes(4));
                message.Va(0);
                message.VB(ticket.Length);
                message.e(ticket);
                message.VB(0);
                SetHandshakeLength(message);
                SendRecord((byte)22, pendingState.jtj, message);
                Log("NewSessionTicket message sent");
            }
        }
        /// <summary>
        /// In the closed state a record is handed to the stream unchanged. Otherwise a record is
        /// decrypted when a read cipher is active (in TLS 1.3 only outer type 23, so a plaintext
        /// alert or ChangeCipherSpec still parses), its header is read again, and it is dispatched
        /// by content type.
        /// </summary>
        private void ProcessRecord(ByteReader data) {
            ByteReader record = data;
            ByteReader encrypted = new ByteReader();
            if (handshakeState == 20) {
                DeliverData(record.f(), 0, record.W());
            } else {
                byte contentType = record.V(0);
                if (currentState != null && currentState.V()) {
                    if (!isTls13 || contentType == 23) {
                        if (recordTrace) encrypted.e(data.I());
                        record = this.DecryptRecord(record);
                    }
                }
                // Fallback version for the case where the header is not read; the highest enabled
                // version is used before any state exists.
                int version = currentState != null ? currentState.jtj : pendingState != null ? pendingState.jtj : GetHighestVersion();
                int length = 0;
                // A held-back handshake fragment is joined with this record's body, the bytes
                // after its 5-byte header, and the result is handled as headerless handshake data.
                if (partialHandshake != null) {
                    byte[] joined = CertPolicyResult.k(partialHandshake, record.W(5));
                    record = new ByteReader(joined);
                    contentType = 22;
                    length = joined.Length;
                    partialHandshake = null;
                } else {
                    contentType = record.t();
                    version = record.C();
                    length = record.C();
                }
                // Tracing passes the ciphertext copy only when a decryption actually happened.
                if (recordTrace) LogRecord(record, encrypted.W() > 0 ? encrypted : null, false);
                switch (contentType) {
                case 22:
                    ProcessHandshakeRecord(record, length);
                    return;
                case 21:
                    this.ProcessAlert(record);
                    return;
                case 20:
                    // A server rejects ChangeCipherSpec before a master secret exists, since there
                    // would be no keys to switch to.
                    if (!this.isClient && pendingState.jtm == null) {
                        UnexpectedMessage("ChangeCipherSpec");
                    }
                    ProcessChangeCipherSpec();
                    return;
                case 23:
                    ProcessApplicationData(record, length);
                    return;
                }
                // An unknown type while a server waits for the first hello (state 2) is taken as
                // SSL 2.0 framing and parsed from the original bytes.
                if (handshakeState == 2) {
                    this.ProcessSsl2Record(data);
                } else {
                    throw new EngineException(278, "SSL data packet with unknown Content Type");
                }
            }
        }
        /// <summary>
        /// Always ends with an exception: an SSL 2.0 ClientHello (message type 1) also gets a
        /// handshake_failure alert, other messages only the error. The client version is stored
        /// first so the alert carries it.
        /// </summary>
        private void ProcessSsl2Record(ByteReader record) {
            record.S();
            record.C();
            byte messageType = record.t();
            if (messageType == 1) {
                pendingState = CreateSessionState();
                pendingState.jtj = record.C();
                SendAlert(2, 40);
                throw new EngineException(278, "SSL 3.0 and SSL 2.0 are not supported");
            }
            throw new EngineException(278, "SSL 2.0 not supported");
        }
        private void AppendHandshakeMessage(byte messageType, ByteReader record, int offset, int length) {
            // HelloRequest (type 0) is never part of the transcript; other messages are copied
            // whole, header included.
            if (messageType == 0) return;
            handshakeMessages.e(record.f(), offset, length);
        }
        /// <summary>
        /// Returns a copy of the IV with the sequence number XORed big-endian into its last 8
        /// bytes. Example: 12-byte IV, sequence 258 (0x0102) → byte 11 XOR 2 and byte 10 XOR 1, the
        /// rest unchanged. The copy keeps the stored IV intact for the next record.
        /// </summary>
        internal byte[] ApplySequenceNumber(byte[] iv, long sequence) {
            byte[] nonce = StringHelper.o(iv);
            for (int index = 0; index < 8; index++) {
                nonce[nonce.Length - index - 1] ^= (byte)(sequence >> index * 8 & 255L);
            }
            return nonce;
        }
        /// <summary>
        /// Reverses EncryptAndSend for one received record and returns a rebuilt plaintext record
        /// whose header carries the real type, version and plaintext length. AEAD and MAC failures
        /// alike send bad_record_mac (20) or decode_error (50) and throw; the read sequence number
        /// advances for each record in the same way the peer's write side does.
        /// </summary>
        private ByteReader DecryptRecord(ByteReader record) {
            ByteReader result = new ByteReader();
            byte contentType = record.t();
            short version = record.C();
            int length = record.C();
            if (currentState.jtu.Cipher.AR()) {
                ByteReader nonce = new ByteReader();
                ByteReader additionalData = new ByteReader();
                byte[] cipherText = ICharsetProvider.izg;
                byte[] tag = ICharsetProvider.izg;
                if (isTls13) {
                    // The ciphertext must be longer than the Cipher.z() bytes read as the tag,
                    // since the inner type byte makes the plaintext at least 1 byte.
                    if (length <= currentState.jtu.Cipher.z()) {
                        SendAlert(2, 50);
                        throw new EngineException(286, "AEAD encrypted packet is too short.");
                    }
                    byte[] iv = currentState.jtu.Finish();
                    long sequence = currentState.jtu.NextSequenceNumber();
                    nonce.e(this.ApplySequenceNumber(iv, sequence));
                    cipherText = record.VR(record.V() - currentState.jtu.Cipher.z());
                    tag = record.VR(currentState.jtu.Cipher.z());
                    additionalData.VV(contentType);
                    additionalData.Vi(version);
                    // Additional data is the outer header as received, ciphertext length included,
                    // matching what the sender authenticated.
                    additionalData.VB(length);
                } else {
                    // TLS 1.2 AEAD records need the 8-byte explicit nonce and the tag; plaintext
                    // length = length - 8 - Cipher.z(). Example: length 45 with 16 for z() → 21
                    // plaintext bytes.
                    if (length < 8 + currentState.jtu.Cipher.z()) {
                        SendAlert(2, 50);
                        throw new EngineException(286, "AEAD encrypted packet is too short.");
                    }
                    long sequence = currentState.jtu.NextSequenceNumber();
                    byte[] explicitNonce = record.VR(8);
                    int plainLength = length - 8 - currentState.jtu.Cipher.z();
                    nonce.e(currentState.jtu.Cipher.N());
                    nonce.e(explicitNonce);
                    additionalData.Vu(sequence);
                    additionalData.VV(contentType);
                    additionalData.Vi(version);
                    additionalData.VB(plainLength);
                    cipherText = record.VR(plainLength);
                    tag = record.VR(currentState.jtu.Cipher.z());
                }
                try {
                    // The tag is supplied with the nonce so the decryption step below can check
                    // it.
                    currentState.jtu.Cipher.W(nonce.I(), additionalData.I(), tag);
                    if (debugTrace) {
                        LogHexDump("AEAD decrypt Nonce", nonce.I());
                        LogHexDump("AEAD decrypt additional_data", additionalData.I());
                        LogHexDump("AEAD decrypt tag", tag);
                        LogHexDump("AEAD encrypt Key", currentState.jtu.Cipher.h());
                        LogHexDump("AEAD encrypted data", cipherText);
                    }
                    byte[] plain = currentState.jtu.Cipher.L(cipherText);
                    LogHexDump("PlainText from Decrypted", plain);
                    // Strips trailing zero padding, then takes the last non-zero byte as the real
                    // type. Example: plaintext ending 0x16 00 00 → padding 2, type 22, and data
                    // ends just before 0x16.
                    if (isTls13) {
                        int padding = 0;
                        for (int index = plain.Length - 1; index >= 0; index--) {
                            if (plain[index] != 0) {
                                break;
                            }
                            padding++;
                        }
                        byte realContentType = plain[plain.Length - padding - 1];
                        if (debugTrace) LogDebug("Data realContentType:" + realContentType.ToString());
                        plain = StringHelper.TR(plain, 0, plain.Length - padding - 1);
                        result.VV(realContentType);
                    } else {
                        result.VV(contentType);
                    }
                    result.Vi(version);
                    LogHexDump("AEAD decrypted plaintext", plain);
                    result.VB(plain.Length);
                    result.e(plain);
                } catch (System.Exception ex) {
                    if (debugTrace) LogDebug("AEAD decrypt failed. (" + EngineException.e(ex) + ")");
                    SendAlert(2, 20);
                    throw new EngineException(286, "AEAD decrypt failed.");
                }
            } else {
                result.VV(contentType);
                result.Vi(version);
                byte[] cipherText = record.VR(length);
                LogHexDump("Encrypted data", cipherText);
                byte[] plain = currentState.jtu.Cipher.L(cipherText);
                LogHexDump("Decrypted data", plain);
                int plainLength = plain.Length;
                int padding = 0;
                int start = 0;
                bool blockCipher = !currentState.jtu.Cipher.AA();
                // A leading explicit IV of one block is skipped when AA() is false and
                // currentState.k() holds, mirroring EncryptAndSend.
                if (blockCipher && currentState.k()) {
                    start += currentState.jtu.Cipher.t();
                }
                int macLength = currentState.jtu.Cipher.I();
                // Shortest valid plaintext: explicit IV, MAC and, for block ciphers, the padding
                // length byte.
                int minimumLength = start + macLength + (blockCipher ? 1 : 0);
                if (plainLength < minimumLength) {
                    SendAlert(2, 20);
                    throw new EngineException(286, "Invalid MAC found in encrypted packet");
                }
                int recordError = 0;
                if (blockCipher) {
                    // The last byte gives the padding length. If it overruns the plaintext the
                    // error is noted and padding taken as 0, so the MAC is still computed before
                    // the record is rejected.
                    padding = plain[plainLength - 1] & 255;
                    if (padding + minimumLength > plainLength) {
                        recordError = 1;
                        padding = 0;
                    } else if (currentState.e()) {
                        for (int index = plainLength - 1 - padding; index < plainLength - 1; index++) {
                            recordError |= (plain[index] & 255) ^ padding;
                        }
                    }
                }
                // End of the data before the MAC and padding. Example: 64 bytes, 20-byte MAC,
                // padding 11, 16-byte IV → data from 16 to 32, 16 bytes.
                int dataEnd = plainLength - macLength - (blockCipher ? padding + 1 : 0);
                // The sequence number is consumed even for a record that will be rejected.
                long sequence = currentState.jtu.NextSequenceNumber();
                byte[] mac = ComputeMac(currentState.jtu, plain, start, dataEnd - start, sequence, contentType);
                if (mac.Length < macLength) {
                    recordError = 1;
                }
                // Every MAC byte is compared before any decision, and padding and MAC failures
                // share one alert and message.
                for (int index = 0; index < macLength; index++) {
                    recordError |= plain[dataEnd + index] ^ (index < mac.Length ? mac[index] : 0);
                }
                if (recordError != 0) {
                    SendAlert(2, 20);
                    throw new EngineException(286, "Invalid MAC found in encrypted packet");
                }
                result.VB(dataEnd - start);
                result.e(plain, start, dataEnd - start);
            }
            result.S();
            return result;
        }
        /// <summary>
        /// Keeps the bytes from offset on for the next ReceiveRecords call, or clears pendingInput
        /// when none are left.
        /// </summary>
        private void SavePendingInput(ByteReader data, int offset) {
            int remaining = data.W() - offset;
            if (remaining == 0) {
                pendingInput = null;
            } else {
                pendingInput = data.W(offset);
            }
        }
        /// <summary>
        /// Returns the next complete record starting at offset, or null after saving the remainder
        /// when it is incomplete. A known content type (CertPolicyResult.N) uses the standard
        /// 5-byte header with the length at offset + 3. Example: length 300 needs 305 bytes
        /// available.
        /// </summary>
        private ByteReader ExtractRecord(ByteReader data, int offset) {
            int available = data.W() - offset;
            // Fewer than 5 bytes cannot hold a header, so everything from offset waits for more
            // input.
            if (available < 5) {
                SavePendingInput(data, offset);
                return null;
            } else {
                byte contentType = data.V(offset);
                if (CertPolicyResult.N(contentType)) {
                    int length = data.Q(offset + 3);
                    if (available < length + 5) {
                        SavePendingInput(data, offset);
                        return null;
                    } else {
                        return new ByteReader(data.f(), offset, length + 5);
                    }
                } else {
                    // Only a server accepts other framing: it reads an SSL 2.0 style header whose
                    // low 15 bits give the length after the 2 header bytes.
                    if (this.isClient) {
                        throw new EngineException(276, "Unrecognized SSL packet data received.");
                    }
                    int length = data.Q(0) & 32767;
                    if (available < length + 2) {
                        SavePendingInput(data, offset);
                        return null;
                    } else return new ByteReader(data.f(), offset, length + 2);
                }
            }
        }
        /// <summary>
        /// Processes every complete record in the buffer in order; ExtractRecord saves any
        /// incomplete tail, and a null or empty record ends the loop.
        /// </summary>
        private void ProcessRecords(ByteReader data) {
            int offset = 0;
            bool more = true;
            while (more) {
                ByteReader record = this.ExtractRecord(data, offset);
                if (record != null && record.W() != 0) {
                    offset += record.W();
                    this.ProcessRecord(record);
                } else {
                    more = false;
                }
            }
        }
        /// <summary>
        /// Hands the plaintext to the stream and keeps whatever it does not accept in
        /// pendingAppData. Older pending bytes are delivered first; if some of them still remain,
        /// the new data is queued behind them without a delivery attempt, so order is kept.
        /// </summary>
        private void ProcessApplicationData(ByteReader record, int length) {
            if (stream != null) {
                int delivered = 0;
                int start = record.L();
                byte[] bytes = record.f();
                if (pendingAppData != null) {
                    delivered = DeliverData(pendingAppData, 0, pendingAppData.Length);
                    if (delivered < pendingAppData.Length) {
                        ByteReader combined = new ByteReader(pendingAppData.Length - delivered + length);
                        combined.e(pendingAppData, delivered, pendingAppData.Length - delivered);
                        combined.e(bytes, start, length);
                        pendingAppData = combined.f();
                        return;
                    }
                }
                // Fast path with nothing queued: deliver directly and keep only the undelivered
                // tail.
                delivered = DeliverData(bytes, start, length);
                if (delivered < length) {
                    pendingAppData = StringHelper.TR(bytes, start + delivered, length - delivered);
                } else {
                    pendingAppData = null;
                }
            }
        }
        /// <summary>
        /// Returns how many bytes the stream accepted; without a stream all bytes count as
        /// consumed.
        /// </summary>
        private int DeliverData(byte[] buffer, int offset, int count) {
            if (stream != null) {
                return stream.ReadBytes(buffer, offset, count);
            } else return count;
        }
        /// <summary>
        /// One delivery attempt of everything queued, made before a close_notify is processed.
        /// </summary>
        private void FlushPendingAppData() {
            if (stream != null && pendingAppData != null) {
                DeliverData(pendingAppData, 0, pendingAppData.Length);
            }
        }
        private void AppendAlert(ByteReader record) {
            AppendHandshakeMessage((byte)21, record, 0, record.W());
        }
        private void SendCloseNotify() {
            SendAlert(1, 0);
        }
        /// <summary>
        /// close_notify (0) flushes queued data, answers with our own close_notify unless already
        /// closed, and moves to state 20. Other fatal (level 2) alerts go to HandleFailure without
        /// throwing here, and remaining warnings are only logged.
        /// </summary>
        private void ProcessAlert(ByteReader record) {
            byte level = record.t();
            byte description = record.t();
            string text = CertPolicyResult.o(description, isTls13);
            if (isTls13 && description == 1) {
                this.AppendAlert(record);
            }
            if (description == 0) {
                FlushPendingAppData();
                Log("Received ALERT_CLOSE_NOTIFY, closing SSL connection");
                if (handshakeState != 20) {
                    // Failure to send our close_notify is ignored so the close still completes.
                    try {
                        SendCloseNotify();
                    } catch (EngineException) {
                    }
                }
                handshakeState = 20;
            } else if (level == 2) {
                HandleFailure(new EngineException(286, "Received fatal alert: " + text));
            } else {
                Log("Warning Alert: " + text);
            }
        }
        /// <summary>
        /// Switches the read direction to the pending keys and restarts its sequence number at 0,
        /// as records after ChangeCipherSpec are numbered from zero. On the first handshake
        /// currentState simply becomes pendingState.
        /// </summary>
        private void ProcessChangeCipherSpec() {
            if (currentState == null) currentState = pendingState;
            currentState.jtu = pendingState.jtu;
            currentState.jtu.ResetSequence();
            Log("ChangeCipherSpec message received. Switching read context");
            // The remaining pending fields are then copied into currentState through f and M.
            currentState.f(pendingState);
            currentState.M();
        }
        /// <summary>
        /// Splits a handshake record body into messages by their 3-byte lengths. Example: length
        /// 100 holding messages of 40 and 60 bytes gives two calls. A message extending past the
        /// record is saved in partialHandshake for the next record.
        /// </summary>
        private void ProcessHandshakeRecord(ByteReader record, int length) {
            while (length > 0) {
                int start = record.L();
                int bodyLength = record.J(start + 1);
                int messageLength = bodyLength + 4;
                // When the message fills the rest of the record, the record reader itself is
                // passed on without a copy.
                if (messageLength == length) {
                    this.ProcessHandshakeMessage(record);
                    partialHandshake = null;
                    length -= messageLength;
                } else if (messageLength < length) {
                    ByteReader message = new ByteReader(record.VR(messageLength));
                    this.ProcessHandshakeMessage(message);
                    partialHandshake = null;
                    length -= messageLength;
                } else {
                    partialHandshake = record.W(start);
                    length = 0;
                }
            }
        }
        /// <summary>
        /// Dispatches one handshake message by type. Most messages are added to the transcript
        /// before their handler runs; CertificateVerify and Finished are processed first because
        /// their own check hashes the transcript up to, but not including, themselves.
        /// </summary>
        public void ProcessHandshakeMessage(ByteReader record) {
            int start = record.L();
            byte messageType = record.t();
            int bodyLength = record.h();
            int messageLength = bodyLength + 4;
            switch (messageType) {
            case 4:
                if (debugTrace) LogHexDump("NEW_SESSION_TICKET", record.X(start, messageLength));
                // A pre-1.3 ticket comes before Finished and belongs in the transcript; a TLS 1.3
                // ticket arrives after the handshake and does not.
                if (!isTls13) {
                    AppendHandshakeMessage(messageType, record, start, messageLength);
                }
                int ticketLength = ProcessNewSessionTicket(record, isTls13);
                if (ticketLength != bodyLength) {
                    Fail(50, "Invalid NEW_SESSION_TICKET length.");
                }
                break;
            case 8:
                if (debugTrace) LogHexDump("EncryptedExtensions", record.X(start, messageLength));
                AppendHandshakeMessage(messageType, record, start, messageLength);
                int extensionsLength = ProcessEncryptedExtensions(record);
                if (extensionsLength != bodyLength) {
                    Fail(50, "Invalid Encrypted Extensions length.");
                }
                break;
            case 1:
                // A ClientHello starts a new transcript, except a second TLS 1.3 ClientHello after
                // a HelloRetryRequest, which must follow the synthetic message_hash.
                if (!(isTls13 && pendingState != null && pendingState.juc)) {
                    handshakeMessages = new ByteReader();
                }
                AppendHandshakeMessage(messageType, record, start, messageLength);
                if (debugTrace) LogHexDump("ClientHello", record.X(start, messageLength));
                ProcessClientHello(record, bodyLength);
                break;
            case 2:
                if (debugTrace) LogHexDump("ServerHello", record.X(start, messageLength));
                AppendHandshakeMessage(messageType, record, start, messageLength);
                ProcessServerHello(record, bodyLength);
                break;
            case 11:
                if (debugTrace) LogHexDump("CERTIFICATE", record.X(start, messageLength));
                AppendHandshakeMessage(messageType, record, start, messageLength);
                ProcessCertificate(record, bodyLength);
                break;
            case 12:
                AppendHandshakeMessage(messageType, record, start, messageLength);
                ProcessServerKeyExchange(record, bodyLength);
                break;
            case 13:
                AppendHandshakeMessage(messageType, record, start, messageLength);
                if (isTls13) {
                    ProcessTls13CertificateRequest(record, bodyLength);
                } else {
                    ProcessCertificateRequest(record, bodyLength);
                }
                break;
            case 15:
                if (debugTrace) LogHexDump("CERTIFICATE_VERIFY", record.X(start, messageLength));
                ProcessCertificateVerify(record, bodyLength);
                AppendHandshakeMessage(messageType, record, start, messageLength);
                break;
            case 14:
                AppendHandshakeMessage(messageType, record, start, messageLength);
                ProcessServerHelloDone(bodyLength);
                break;
            case 16:
                AppendHandshakeMessage(messageType, record, start, messageLength);
                ProcessClientKeyExchange(record, bodyLength);
                // The server can build its record keys only after the client key exchange has
                // produced the master secret.
                DeriveKeyBlock(pendingState);
                break;
            case 20:
                if (debugTrace) LogHexDump("FINISHED", record.X(start, messageLength));
                ProcessFinished(record, bodyLength);
                AppendHandshakeMessage(messageType, record, start, messageLength);
                // TLS 1.3: a client (pendingState.Y) answers the server's Finished with
                // application secrets, an optional certificate and CertificateVerify, and its own
                // Finished; both sides then switch to application traffic keys.
                if (isTls13) {
                    if (pendingState.Y) {
                        this.DeriveApplicationSecrets(false);
                        if (pendingState.jti) {
                            SendCertificate();
                            SendCertificateVerify();
                        }
                        SendFinished(pendingState);
                    }
                    SwitchToTrafficKeys(pendingState);
                } else {
                    // Pre-1.3: the side that goes second answers, namely a resuming client (the
                    // server sent Finished first) or a server in a full handshake.
                    if ((this.isClient && resumed) || (!this.isClient && !resumed)) {
                        SendChangeCipherSpec();
                        SendFinished(pendingState);
                    }
                }
                // Completion runs before the ticket is sent, so the resumption secret it derives
                // is ready for CreateTicket.
                CompleteHandshake();
                // A TLS 1.3 server issues its ticket once the client's Finished has been verified.
                if (isTls13 && !pendingState.Y) {
                    SendNewSessionTicket(true);
                }
                break;
            case 0:
                ProcessHelloRequest(record, bodyLength);
                break;
            case 6:
                if (debugTrace) LogHexDump("Tls_1_3_HELLO_RETRY_REQUEST", record.X(start, messageLength));
                AppendHandshakeMessage(messageType, record, start, messageLength);
                ProcessHelloRetryRequest(record, bodyLength);
                break;
            default:
                Log("Unexpected Handshake message: " + messageType.ToString());
                break;
            }
        }
        /// <summary>
        /// Derives the client and server application traffic secrets and the exporter secret from
        /// the master secret (jtm) and the transcript hash up to the server Finished, then expands
        /// each traffic secret into a key and IV held on currentState for SwitchToTrafficKeys. The
        /// server calls it right after its own Finished, so both sides hash the same transcript.
        /// </summary>
        private void DeriveApplicationSecrets(bool server) {
            byte[] messages = GetHandshakeMessages();
            LogHexDump("data for h4, hsMessages", messages);
            byte[] transcriptHash = currentState.k(messages);
            LogHexDump("h4", transcriptHash);
            CipherSuiteNames suite = currentState.a(server);
            clientTrafficSecret = CipherSuiteNames.TA(suite.Af(), currentState.jtm, CertPolicyResult.Y, transcriptHash, CertPolicyResult.WL);
            if (keyLogFile.Length > 0) WriteKeyLog("CLIENT_TRAFFIC_SECRET_0", currentState.jtn, clientTrafficSecret);
            LogHexDump("context.Tls13_ClientTrafficSecret", clientTrafficSecret);
            serverTrafficSecret = CipherSuiteNames.TA(suite.Af(), currentState.jtm, CertPolicyResult.p, transcriptHash, CertPolicyResult.WL);
            if (keyLogFile.Length > 0) WriteKeyLog("SERVER_TRAFFIC_SECRET_0", currentState.jtn, serverTrafficSecret);
            LogHexDump("context.Tls13_ServerTrafficSecret", serverTrafficSecret);
            currentState.jtx = CipherSuiteNames.TA(suite.Af(), currentState.jtm, CertPolicyResult.jvu, transcriptHash, CertPolicyResult.WL);
            if (keyLogFile.Length > 0) WriteKeyLog("EXPORTER_SECRET", currentState.jtn, currentState.jtx);
            LogHexDump("context.Tls13_ExportSecret", currentState.jtx);
            currentState.g = CipherSuiteNames.y(suite.Af(), clientTrafficSecret, StringHelper.Ay("key"), ICharsetProvider.izg, suite.P(), CertPolicyResult.WL);
            LogHexDump("context.Tls13_ClientTrafficKey", currentState.g);
            currentState.jty = CipherSuiteNames.y(suite.Af(), clientTrafficSecret, StringHelper.Ay("iv"), ICharsetProvider.izg, suite.t(), CertPolicyResult.WL);
            LogHexDump("context.Tls13_ClientTrafficIV", currentState.jty);
            currentState.jtz = CipherSuiteNames.y(suite.Af(), serverTrafficSecret, StringHelper.Ay("key"), ICharsetProvider.izg, suite.P(), CertPolicyResult.WL);
            LogHexDump("context.Tls13_ServerTrafficKey", currentState.jtz);
            currentState.x = CipherSuiteNames.y(suite.Af(), serverTrafficSecret, StringHelper.Ay("iv"), ICharsetProvider.izg, suite.t(), CertPolicyResult.WL);
            LogHexDump("context.Tls13_ServerTrafficIV", currentState.x);
        }
        /// <summary>
        /// During a handshake a HelloRequest is ignored; after completion it starts a new
        /// ClientHello or, with renegotiation off, draws a no_renegotiation warning (100).
        /// </summary>
        private void ProcessHelloRequest(ByteReader record, int length) {
            Log("HelloRequest message received; server wants to renegotiate connection");
            if (handshakeState != 10) {
            } else if (!IsRenegotiationAllowed()) {
                Log("Renegotiate is disabled. Send NO_RENEGOTIATION alert message.");
                SendAlert(1, 100);
            } else SendClientHello();
        }
        private void ProcessHelloRetryRequest(ByteReader record, int length) {
            // A second HelloRetryRequest in one handshake is fatal (unexpected_message).
            if (pendingState.juc) {
                Fail(10, "HELLO_RETRY_REQUEST can only be sent once.");
            }
            pendingState.juc = true;
            record.C();
            int consumed = 2;
            CertificateList types = new CertificateList();
            CertificateList items = new CertificateList();
            // consumed counts the 2 bytes skipped above plus the whole extension list, and must
            // equal the message length.
            consumed += ReadTypedItems(record, 2, 2, 2, types, items);
            if (consumed != length) {
                Fail(50, "Invalid length of HELLO_RETRY_REQUEST");
            }
            int groupId = 0;
            // The first key_share extension's first two bytes give the requested group. Example:
            // bytes 0x00 0x1D → 29.
            for (int index = 0; index < types.Count; index++) {
                int type = (int)types[index];
                if (type == 51) {
                    byte[] data = (byte[])items[index];
                    groupId = data[0] & 255;
                    groupId <<= 8;
                    groupId |= data[1] & 255;
                    break;
                }
            }
            if (groupId == 0) {
                Fail(50, "Cannot find group id in HELLO_RETRY_REQUEST");
            }
            bool found = false;
            // The requested group must be one of the TLS 1.3 groups this class can build a share
            // for.
            string[] groups = StringHelper.f("ecdhe_x25519,ecdhe_x448,ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1,ffdhe_2048,ffdhe_3072,ffdhe_4096,ffdhe_6144,ffdhe_8192", ",", true, false);
            for (int index = 0; index < groups.Length; index++) {
                if (CertPolicyResult.I(groups[index]) == groupId) {
                    found = true;
                    break;
                }
            }
            if (!found) {
                Fail(50, "Cannot find a matching group id in HELLO_RETRY_REQUEST, the selected groupid is: " + groupId.ToString());
            }
            // BuildClientHelloExtensions reads this to send a single share for just this group.
            pendingState.S = groupId;
            SendClientHello();
        }
        /// <summary>
        /// Server handling of a ClientHello. It picks the version, checks for a cached session,
        /// requires null compression, parses extensions (groups, key shares, PSK, signature
        /// schemes, renegotiation info, extended master secret), lets the SSLConnectionRequest
        /// event swap the certificate, and chooses suite and group. It then either sends a
        /// HelloRetryRequest or prepares pendingState and sends the full server flight.
        /// </summary>
        private void ProcessClientHello(ByteReader record, int length) {
            Log("ClientHello message received");
            // On an established connection with renegotiation off the hello gets a
            // no_renegotiation warning and is otherwise ignored.
            if (handshakeState == 10 && !IsRenegotiationAllowed()) {
                Log("Renegotiate is disabled. Send NO_RENEGOTIATION alert message.");
                SendAlert(1, 100);
                return;
            }
            if (handshakeState != 10 && handshakeState != 2) {
                UnexpectedMessage("ClientHello");
            }
            Log(FormatEnabledVersions());
            // After a HelloRetryRequest the existing state is kept so its retry flag and
            // transcript survive.
            if (!(isTls13 && pendingState != null && pendingState.juc)) {
                pendingState = CreateSessionState();
            }
            ClientHello hello = new ClientHello();
            // ClientHello parses the message separately to supply the legacy version and
            // supported_versions list; the reader here is then advanced past the legacy version
            // itself.
            hello.Parse(record.f(), new int[]{record.L()});
            record.C();
            pendingState.jtk = (short)hello.ProtocolVersion;
            short version = NegotiateVersion(hello);
            isTls13 = TlsSessionState.Q(version);
            pendingState.jtj = version;
            // The 32-byte client random used in all key derivation.
            pendingState.jtn = record.VR(32);
            byte[] sessionId = record.VR(record.t());
            // Non-null only when the offered session ID is in sessionCache, which leads to an
            // abbreviated handshake below.
            CacheEntry cached = FindCachedSession(sessionId);
            if (cached != null) Log("Resuming previous SSL session.");
            int suiteCount = record.C() / 2;
            int[] suites = new int[suiteCount];
            for (int index = 0; index < suiteCount; index++) {
                suites[index] = record.C() & 65535;
            }
            Log(FormatCipherSuites(suites));
            byte[] compressions = record.VR(record.t());
            int compression = -1;
            for (int index = 0; index < compressions.Length; index++) {
                if (compressions[index] == 0) {
                    compression = compressions[index];
                    break;
                }
            }
            // Only the null method (0) is accepted; a client not offering it gets
            // handshake_failure.
            if (compression != 0) {
                SendAlert(2, 40);
                throw new EngineException(278, "Could not agree on a compression method");
            }
            CertificateList extensionTypes = new CertificateList();
            CertificateList extensionData = new CertificateList();
            int extensionsLength = record.V();
            if (extensionsLength > 0) {
                int parsed = ReadTypedItems(record, 2, 2, 2, extensionTypes, extensionData);
                if (parsed != extensionsLength) {
                    Fail(50, "Invalid Extensions.");
                }
            }
            CertificateList shareGroups = new CertificateList();
            CertificateList shareKeys = new CertificateList();
            CertificateList matchedTls13Groups = new CertificateList();
            CertificateList matchedEcGroups = new CertificateList();
            CertificateList peerSignatureSchemes = new CertificateList();
            // Reset so that a hello without a matching PSK never reuses an earlier index.
            selectedPskIndex = -1;
            for (int index = 0; index < extensionTypes.Count; index++) {
                int type = (int)extensionTypes[index] & 65535;
                byte[] data = (byte[])extensionData[index];
                switch (type) {
                case 10:
                    CertificateList groups = new CertificateList();
                    int groupsLength = ReadIntList(new ByteReader(data), 2, 2, groups);
                    if (groupsLength != data.Length) {
                        Fail(50, "Invalid EXT_SUPPORTED_GROUPS");
                    }
                    string[] allowedTls13 = StringHelper.f(tls13Groups, ",", true, false);
                    string[] allowedEc = StringHelper.f(ecGroups, ",", true, false);
                    for (int g = 0; g < groups.Count; g++) {
                        int group = (int)groups[g];
                        for (int a = 0; a < allowedTls13.Length; a++) {
                            // When ICharsetProvider.izj is set only groups named in this inline
                            // list qualify, so x25519 and x448 are skipped.
                            if (ICharsetProvider.izj && !"ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1,ffdhe_2048,ffdhe_3072,ffdhe_4096,ffdhe_6144,ffdhe_8192".Contains(allowedTls13[a])) {
                                continue;
                            }
                            if (CertPolicyResult.I(allowedTls13[a]) == group) {
                                matchedTls13Groups.Add(group);
                                break;
                            }
                        }
                        // Pre-1.3 ECDHE candidates are matched separately against ecGroups.
                        for (int a = 0; a < allowedEc.Length; a++) {
                            if (CertPolicyResult.I(allowedEc[a]) == group) {
                                matchedEcGroups.Add(group);
                                break;
                            }
                        }
                    }
                    break;
                case 51:
                    int sharesLength = ReadTypedItems(new ByteReader(data), 2, 2, 2, shareGroups, shareKeys);
                    if (sharesLength != data.Length) {
                        Fail(50, "Invalid EXT_KEY_SHARE");
                    }
                    break;
                // Only validates that the listed modes fill the extension exactly; the modes
                // themselves are not used.
                case 45:
                    ByteReader modes = new ByteReader(data);
                    int modeCount = modes.t();
                    while (modeCount > 0) {
                        modes.t();
                        modeCount--;
                    }
                    if (modes.V() != 0) {
                        Fail(50, "Invalid EXT_PSK_KEY_EXCHANGE_MODES");
                    }
                    break;
                case 0:
                    break;
                case 16:
                    break;
                case 13:
                    int schemesLength = ReadIntList(new ByteReader(data), 2, 2, peerSignatureSchemes);
                    if (schemesLength != data.Length) {
                        Fail(50, "Invalid EXT_SIG_ALG");
                    }
                    break;
                case 65281:
                    ByteReader renegotiationInfo = new ByteReader(data);
                    int infoLength = renegotiationInfo.t();
                    // An empty value is allowed only on an initial handshake; it also resets both
                    // verify data fields.
                    if (infoLength == 0) {
                        if (handshakeState == 10) {
                            SendAlert(2, 47);
                            throw new EngineException(286, "Invalid EXT_RENEGOTIATION_INFO");
                        }
                        clientVerifyData = serverVerifyData = ICharsetProvider.izg;
                    } else {
                        // A renegotiating client must echo the previous client verify data, 12 or
                        // 36 bytes long, or the handshake fails with illegal_parameter.
                        if (infoLength != 12 && infoLength != 36) {
                            SendAlert(2, 47);
                            throw new EngineException(286, "Invalid EXT_RENEGOTIATION_INFO");
                        }
                        if (!StringHelper.M(renegotiationInfo.VR(infoLength), clientVerifyData)) {
                            SendAlert(2, 47);
                            throw new EngineException(286, "Invalid EXT_RENEGOTIATION_INFO");
                        }
                        // A valid non-empty value on a completed connection marks the start of a
                        // renegotiation.
                        if (handshakeState == 10) {
                            renegotiating = true;
                            Log("Rehandshake start");
                        }
                    }
                    secureRenegotiation = true;
                    break;
                case 41:
                    // The PSK binder covers the ClientHello message itself, from its 4-byte header
                    // (offset 5 in the record) to the end.
                    byte[] helloBytes = record.X(5, length + 4);
                    int[] pskIndex = new int[]{-1};
                    resumptionSecret = FindPreSharedKey(data, helloBytes, pskIndex);
                    resumptionNonce = ICharsetProvider.izg;
                    selectedPskIndex = pskIndex[0];
                    // Resumption follows only from a verified binder; an undecryptable or expired
                    // ticket leaves a full handshake.
                    resumed = selectedPskIndex >= 0;
                    break;
                case 23:
                    if (sessionOptions.Enabled) {
                        extendedMasterSecret = true;
                    }
                    break;
                }
            }
            string cipherNames = "";
            string signatureNames = "";
            for (int index = 0; index < suites.Length; index++) {
                // Suite code 255 is the empty renegotiation info signalling value, which also
                // enables secure renegotiation.
                if (suites[index] == 255) {
                    secureRenegotiation = true;
                    clientVerifyData = serverVerifyData = ICharsetProvider.izg;
                }
                // Names for the connection request event; codes CipherSuiteNames cannot name are
                // left out.
                string name = CipherSuiteNames.e(suites[index]);
                if (!name.StartsWith("Unknown", System.StringComparison.Ordinal)) {
                    if (cipherNames.Length > 0) cipherNames += ",";
                    cipherNames += name;
                }
            }
            for (int index = 0; index < peerSignatureSchemes.Count; index++) {
                string name = CertPolicyResult.b((int)peerSignatureSchemes[index]);
                if (!name.Equals(((int)peerSignatureSchemes[index]).ToString())) {
                    if (signatureNames.Length > 0) signatureNames += ",";
                    signatureNames += name;
                }
            }
            string keyText = StringHelper.AV(localCertificate.GetStore());
            int[] storeTypes = new int[]{localCertificate.GetStoreType()};
            string[] stores = new string[]{keyText};
            string[] passwords = new string[]{localCertificate.GetStorePassword()};
            string[] subjects = new string[]{localCertificate.GetSubject()};
            RaiseConnectionRequest(cipherNames, signatureNames, storeTypes, stores, passwords, subjects);
            // The certificate is replaced only when the event returned non-null values and the
            // store, password or subject changed.
            if (stores[0] != null && passwords[0] != null && subjects[0] != null && (!(storeTypes[0] == localCertificate.GetStoreType() && stores[0].Equals(keyText) && passwords[0].Equals(localCertificate.GetStorePassword())) || !subjects[0].Equals(localCertificate.GetSubject()))) {
                localCertificate = new NativeCertificate(storeTypes[0], stores[0], passwords[0], subjects[0]);
                pendingState.jtq = localCertificate;
                Log("The certificate is changed in the event SSLConnectionRequest.");
            }
            // Picks the first scheme in the client's preference order that our certificate
            // supports, recording it as both peer and local scheme.
            int ourScheme = 0;
            if (peerSignatureSchemes.Count != 0) {
                CertificateList supportedSchemes = GetSignatureSchemes(localCertificate, tls13SignatureAlgorithms);
                for (int index = 0; index < peerSignatureSchemes.Count; index++) {
                    int scheme = (int)peerSignatureSchemes[index];
                    for (int candidate = 0; candidate < supportedSchemes.Count; candidate++) {
                        if (scheme == (int)supportedSchemes[candidate]) {
                            pendingState.jua = scheme;
                            ourScheme = scheme;
                            break;
                        }
                    }
                    if (ourScheme != 0) {
                        pendingState.jub = ourScheme;
                        break;
                    }
                }
                if (debugTrace) {
                    LogDebug("Selected Tls13_PeerSignatureScheme:" + CertPolicyResult.b(pendingState.jua));
                    LogDebug("Selected Tls13_OurSignatureScheme:" + CertPolicyResult.b(pendingState.jub));
                }
            }
            // A server with exactly the TLS 1.3 bits set refuses anything older with
            // handshake_failure.
            if (protocolFlags == 12288 && !isTls13) {
                SendAlert(2, 40);
                throw new EngineException(278, "Could not agree on tls version. Only tls 1.3 is accepted.");
            }
            if (isTls13 && ourScheme == 0) {
                Fail(40, "Cannot find a matching signature scheme.");
            }
            // Suite choice takes the client's list, our certificate, the matching groups for the
            // chosen version family, cipherSpec and the other options; null means no common suite.
            CipherSuiteNames suite = CipherSuiteNames.R(suites, localCertificate, isTls13 ? matchedTls13Groups : matchedEcGroups, cipherSpec, this.requireClientCert, allowSmallDhKey, isTls13, version);
            if (suite == null) {
                SendAlert(2, 40);
                throw new EngineException(278, "Could not agree on a cipher suite");
            }
            // If the chosen suite is not a TLS 1.3 suite (AI() not 772) the connection falls back
            // to that suite's version.
            if (isTls13 && suite.AI() != 772) {
                isTls13 = false;
                version = (short)(suite.AI() & 65535);
                pendingState.jtj = version;
            }
            Log(FormatSelectedVersion(version));
            Log("Selected Cipher Suite: " + suite.ToString());
            // When TLS 1.3 is enabled but an older version is chosen, the standard downgrade
            // sentinel overwrites the end of the server random. Example: a 32-byte random with an
            // 8-byte sentinel gets it at bytes 24 to 31.
            if (IsTls13Enabled() && !TlsSessionState.Q(version) && !isTls13) {
                byte[] sentinel = null;
                if (version == 771) {
                    sentinel = CertPolicyResult.WS;
                } else if (version == 770 || version == 769) {
                    sentinel = CertPolicyResult.Wf;
                }
                if (sentinel != null) {
                    StreamUtil.CopyArray(sentinel, 0, pendingState.i, pendingState.i.Length - sentinel.Length, sentinel.Length);
                }
            }
            if (isTls13) {
                byte[] peerKey = null;
                int selectedGroup = 0;
                if (matchedTls13Groups.Count == 0) {
                    SendAlert(2, 40);
                    throw new EngineException(278, "Could not agree on a group");
                }
                // Takes the first client key share whose group we matched; share order follows the
                // client's list.
                for (int share = 0; share < shareKeys.Count; share++) {
                    int candidate = (int)shareGroups[share];
                    for (int group = 0; group < matchedTls13Groups.Count; group++) {
                        if ((int)matchedTls13Groups[group] == candidate) {
                            peerKey = (byte[])shareKeys[share];
                            selectedGroup = candidate;
                            break;
                        }
                    }
                    if (peerKey != null) {
                        break;
                    }
                }
                Log("Selected Group: " + CertPolicyResult.X(selectedGroup));
                // No usable share: if groups do match and no retry happened yet, a
                // HelloRetryRequest asks for the first matching group.
                if (peerKey == null) {
                    if (matchedTls13Groups.Count > 0 && !pendingState.juc) {
                        pendingState.jtl = sessionId;
                        pendingState.jtu.AttachCipher(suite);
                        pendingState.jtu.SetEpoch(compression);
                        pendingState.M();
                        // The first ClientHello is replaced in the transcript by the synthetic
                        // message_hash: type 254, a 3-byte length, then the hash, as TLS 1.3
                        // requires.
                        byte[] transcriptHash = pendingState.k(handshakeMessages.f());
                        handshakeMessages.o();
                        handshakeMessages.Va(254);
                        handshakeMessages.e(new byte[2]);
                        handshakeMessages.Va(transcriptHash.Length);
                        handshakeMessages.e(transcriptHash);
                        // The method returns here; the second ClientHello restarts the selection.
                        SendHelloRetryRequest(pendingState, suite.Ay(), (int)matchedTls13Groups[0]);
                        return;
                    }
                    Fail(50, "Invalid key share for DHE group.");
                }
                KeyExchangeState2 keyExchange;
                // ECDH groups get an elliptic curve exchange, others a finite-field one; both are
                // then given the client's public value.
                if (IsEcdhGroup(selectedGroup)) {
                    keyExchange = KeyExchangeState2.V();
                    EcdhKeyExchange2 ecdh = (EcdhKeyExchange2)keyExchange;
                    ecdh.W(selectedGroup, true);
                    ecdh.y();
                } else {
                    keyExchange = KeyExchangeState2.U();
                    keyExchange.k(false, selectedGroup, true);
                }
                pendingState.jtt = keyExchange;
                LogHexDump("selectedKeyShare", peerKey);
                pendingState.jtt.iG(peerKey);
            } else if (suite.Aq()) {
                int curve;
                // When the suite's Am() holds, the curve comes from our own certificate key;
                // otherwise the first matching client curve is used.
                if (suite.Am()) {
                    curve = EcdhKeyExchange2.a(((CipherKey)SshTransportBase.GetKeyParameters(localCertificate, true)).iva);
                } else {
                    if (matchedEcGroups.Count == 0) {
                        SendAlert(2, 40);
                        throw new EngineException(278, "Could not agree on a group");
                    }
                    curve = (int)matchedEcGroups[0];
                }
                Log("Selected Group: " + CertPolicyResult.X(curve));
                KeyExchangeState2 keyExchange = KeyExchangeState2.V();
                ((EcdhKeyExchange2)keyExchange).W(curve, false);
                pendingState.jtt = keyExchange;
            }
            // A pre-1.3 server makes a new 32-byte session ID unless resuming; TLS 1.3 echoes the
            // client's.
            if (!isTls13 && cached == null) {
                sessionId = GenerateSessionId();
            }
            pendingState.jtl = sessionId;
            pendingState.jtu.AttachCipher(suite);
            pendingState.jtu.SetEpoch(compression);
            pendingState.jtv.AttachCipher(suite);
            pendingState.jtv.SetEpoch(compression);
            pendingState.M();
            // The cached entry, or null, decides between the abbreviated and the full flight.
            SendServerFlight(cached);
        }
        /// <summary>
        /// Returns the configured schemes usable with the certificate's key. Key algorithm id 1
        /// keeps 2052 to 2054, the RSA-PSS schemes; id 3 keeps the one ECDSA scheme (1027, 1283 or
        /// 1539) matching curve index 0, 1 or 2; id 4 keeps 2055 or 2056 for curve index 3 or 4.
        /// Anything else, or a null certificate, gives an empty list.
        /// </summary>
        private static CertificateList GetSignatureSchemes(NativeCertificate certificate, string algorithms) {
            string[] names = StringHelper.f(algorithms, ",", true, false);
            int[] schemes = new int[names.Length];
            for (int index = 0; index < names.Length; index++) {
                schemes[index] = CertPolicyResult.h(names[index]);
            }
            CertificateList result = new CertificateList();
            int keyType = 0;
            if (certificate != null) {
                keyType = certificate.GetKeyAlgorithmId();
            }
            if (keyType == 1) {
                for (int index = 0; index < schemes.Length; index++) {
                    int scheme = schemes[index];
                    if (scheme == 2052 || scheme == 2053 || scheme == 2054) {
                        result.Add(scheme);
                    }
                }
            } else if (keyType == 3) {
                int curve = ((CipherKey)SshTransportBase.GetKeyParameters(certificate, true)).iva;
                for (int index = 0; index < schemes.Length; index++) {
                    int scheme = schemes[index];
                    if (curve == 0 && scheme == 1027) {
                        result.Add(scheme);
                    } else if (curve == 1 && scheme == 1283) {
                        result.Add(scheme);
                    } else if (curve == 2 && scheme == 1539) {
                        result.Add(scheme);
                    }
                }
            } else if (keyType == 4) {
                int curve = ((CipherKey)SshTransportBase.GetKeyParameters(certificate, true)).iva;
                for (int index = 0; index < schemes.Length; index++) {
                    int scheme = schemes[index];
                    if (curve == 3 && scheme == 2055) {
                        result.Add(scheme);
                    } else if (curve == 4 && scheme == 2056) {
                        result.Add(scheme);
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// A HelloRetryRequest is a ServerHello (type 2) carrying the fixed random
        /// CertPolicyResult.WX, legacy version 771, the echoed session ID and chosen suite, plus
        /// key_share naming only the group and supported_versions. It goes into the transcript
        /// after the message_hash and sets juc so no second retry follows.
        /// </summary>
        private void SendHelloRetryRequest(TlsSessionState state, int cipherSuite, int group) {
            ByteReader message = null;
            message = this.CreateHandshakeMessage(2);
            message.VB(771);
            message.e(CertPolicyResult.WX);
            message.Va(state.jtl.Length);
            message.e(state.jtl);
            message.VB(cipherSuite);
            message.Va(state.jtu.GetEpoch());
            ByteReader extensions = new ByteReader();
            extensions.VB(51);
            extensions.VB(2);
            extensions.VB(group);
            extensions.VB(43);
            extensions.VB(2);
            extensions.Vi(state.jtj);
            message.VB(extensions.W());
            message.e(extensions.I());
            this.SendHandshake(message);
            Log("HelloRetryRequest message sent");
            state.juc = true;
        }
        /// <summary>
        /// Always sends an empty extension list.
        /// </summary>
        private void SendEncryptedExtensions(TlsSessionState state) {
            ByteReader message = this.CreateHandshakeMessage(8);
            ByteReader extensions = new ByteReader();
            message.VB(extensions.W());
            message.e(extensions.I());
            this.SendHandshake(message);
            Log("Encrypted Extensions message sent");
        }
        /// <summary>
        /// Sends the server's flight after a ClientHello. TLS 1.3: ServerHello, handshake key
        /// switch, EncryptedExtensions, certificate messages unless resumed, and Finished. Older
        /// versions: ChangeCipherSpec and Finished when resuming, else a buffered Certificate,
        /// ServerKeyExchange, optional CertificateRequest and ServerHelloDone.
        /// </summary>
        private void SendServerFlight(CacheEntry cached) {
            SendServerHello(pendingState);
            if (isTls13) {
                // Handshake keys must be installed before EncryptedExtensions, the first message
                // that is encrypted.
                DeriveHandshakeSecrets();
                this.SendEncryptedExtensions(pendingState);
                if (!resumed) {
                    if (this.requireClientCert && !pendingState.jtu.Cipher.At()) {
                        SendTls13CertificateRequest();
                    }
                    SendCertificate();
                    SendCertificateVerify();
                }
                SendFinished(pendingState);
                this.DeriveApplicationSecrets(true);
                // State 3 waits for the client's certificate; 8 waits for its Finished.
                handshakeState = this.requireClientCert && !pendingState.jtu.Cipher.At() ? 3 : 8;
            } else {
                handshakeState = 8;
                if (currentState == null) {
                    currentState = CreateSessionState();
                }
                // Resumption reuses the cached master secret, so keys can be derived and Finished
                // sent at once.
                if (cached != null) {
                    pendingState.jtm = cached.GetValue();
                    resumed = true;
                    DeriveKeyBlock(pendingState);
                    SendChangeCipherSpec();
                    SendFinished(pendingState);
                } else {
                    BeginBuffering();
                    try {
                        if (localCertificate != null && !pendingState.jtu.Cipher.At()) {
                            SendCertificate();
                        }
                        SendServerKeyExchange();
                        if (this.requireClientCert && !pendingState.jtu.Cipher.At()) {
                            SendCertificateRequest();
                        }
                        SendServerHelloDone();
                    } finally {
                        FlushBuffering();
                    }
                }
            }
        }
        /// <summary>
        /// TLS 1.3 handshake key schedule. The early secret comes from a zero-filled hash-length
        /// array and the PSK (or zeros); a derived value from it and the empty-input hash combines
        /// with the shared key exchange secret into the handshake secret; client and server traffic
        /// secrets come from that and the transcript hash through ServerHello. Keys, IVs, finished
        /// keys and the next master secret follow, and the result is installed on both read and
        /// write sides.
        /// </summary>
        private void DeriveHandshakeSecrets() {
            // Cleared first so a value left from a previous handshake is never reused.
            pendingState.K = null;
            pendingState.jtt.id();
            byte[] sharedSecret = pendingState.jtt.ip();
            LogHexDump("dhSecret", sharedSecret);
            pendingState.M();
            CipherSuiteNames suite = pendingState.jtu.Cipher;
            byte[] zeros = new byte[suite.I()];
            // A resumed handshake derives its PSK from the ticket's secret and nonce; otherwise
            // the PSK is all zeros of hash length.
            if (resumed) {
                pendingState.K = CipherSuiteNames.y(suite.Af(), resumptionSecret, StringHelper.Ay("resumption"), resumptionNonce, suite.I(), CertPolicyResult.WL);
            } else if (pendingState.K == null) {
                pendingState.K = zeros;
            }
            LogHexDump("PSK", pendingState.K);
            byte[] earlySecret = CipherSuiteNames.L(suite.Af(), zeros, pendingState.K);
            if (keyLogFile.Length > 0) WriteKeyLog("CLIENT_EARLY_TRAFFIC_SECRET", pendingState.jtn, earlySecret);
            LogHexDump("Tls13_EarlySecret", earlySecret);
            byte[] emptyHash = CryptoFactory.V(suite.AV()).ComputeHash(ICharsetProvider.izg);
            LogHexDump("h0", emptyHash);
            byte[] derivedSecret = CipherSuiteNames.TA(suite.Af(), earlySecret, CertPolicyResult.v, emptyHash, CertPolicyResult.WL);
            LogHexDump("preHandshakeSecret", derivedSecret);
            byte[] handshakeSecret = CipherSuiteNames.L(suite.Af(), derivedSecret, sharedSecret);
            LogHexDump("Tls13_HandshakeSecret", handshakeSecret);
            if (debugTrace) LogHexDump("h2 bytes:", handshakeMessages.I());
            // The transcript at this point ends with ServerHello, so both peers hash the same
            // bytes.
            byte[] transcriptHash = pendingState.k(handshakeMessages.I());
            LogHexDump("h2", transcriptHash);
            clientHandshakeSecret = CipherSuiteNames.TA(suite.Af(), handshakeSecret, CertPolicyResult.O, transcriptHash, CertPolicyResult.WL);
            if (keyLogFile.Length > 0) WriteKeyLog("CLIENT_HANDSHAKE_TRAFFIC_SECRET", pendingState.jtn, clientHandshakeSecret);
            LogHexDump("Tls13_ClientHandshakeTrafficSecret", clientHandshakeSecret);
            serverHandshakeSecret = CipherSuiteNames.TA(suite.Af(), handshakeSecret, CertPolicyResult.d, transcriptHash, CertPolicyResult.WL);
            if (keyLogFile.Length > 0) WriteKeyLog("SERVER_HANDSHAKE_TRAFFIC_SECRET", pendingState.jtn, serverHandshakeSecret);
            LogHexDump("Tls13_ServerHandshakeTrafficSecret", serverHandshakeSecret);
            byte[] clientKey = CipherSuiteNames.y(suite.Af(), clientHandshakeSecret, StringHelper.Ay("key"), ICharsetProvider.izg, suite.P(), CertPolicyResult.WL);
            LogHexDump("Tls13_ClientHandshakeKey", clientKey);
            byte[] clientIv = CipherSuiteNames.y(suite.Af(), clientHandshakeSecret, StringHelper.Ay("iv"), ICharsetProvider.izg, suite.t(), CertPolicyResult.WL);
            LogHexDump("Tls13_ClientHandshakeIV", clientIv);
            byte[] serverKey = CipherSuiteNames.y(suite.Af(), serverHandshakeSecret, StringHelper.Ay("key"), ICharsetProvider.izg, suite.P(), CertPolicyResult.WL);
            LogHexDump("Tls13_ServerHandshakeKey", serverKey);
            byte[] serverIv = CipherSuiteNames.y(suite.Af(), serverHandshakeSecret, StringHelper.Ay("iv"), ICharsetProvider.izg, suite.t(), CertPolicyResult.WL);
            LogHexDump("Tls13_ServerHandshakeIV", serverIv);
            // Master secret: from the handshake secret through the same derived step, combined
            // with zeros; DeriveApplicationSecrets uses it.
            byte[] masterDerived = CipherSuiteNames.TA(suite.Af(), handshakeSecret, CertPolicyResult.v, emptyHash, CertPolicyResult.WL);
            pendingState.jtm = CipherSuiteNames.L(suite.Af(), masterDerived, zeros);
            LogHexDump("MasterSecret", pendingState.jtm);
            pendingState.h(clientKey, clientIv);
            pendingState.e(serverKey, serverIv);
            byte[] clientFinishedKey = CipherSuiteNames.y(suite.Af(), clientHandshakeSecret, CertPolicyResult.m, ICharsetProvider.izg, suite.I(), CertPolicyResult.WL);
            LogHexDump("client_finished_key", clientFinishedKey);
            byte[] serverFinishedKey = CipherSuiteNames.y(suite.Af(), serverHandshakeSecret, CertPolicyResult.m, ICharsetProvider.izg, suite.I(), CertPolicyResult.WL);
            LogHexDump("server_finished_key", serverFinishedKey);
            // Finished keys are stored for ComputeVerifyData.
            pendingState.U(clientFinishedKey, serverFinishedKey);
            pendingState.k(clientIv, serverIv);
            // Both directions restart at sequence 0 under the new keys.
            pendingState.jtu.ResetSequence();
            pendingState.jtv.ResetSequence();
            // On a first handshake currentState becomes pendingState, so encryption takes effect
            // for following records.
            if (currentState == null) currentState = pendingState; else currentState.f(pendingState);
        }
        /// <summary>
        /// Client handling of a ServerHello. It checks the version, detects a HelloRetryRequest by
        /// its fixed random, reads supported_versions to find TLS 1.3, then either follows the TLS
        /// 1.3 path (suite, key share or retry group, PSK acceptance, handshake keys) or the older
        /// path (downgrade check, suite, extensions, session resumption).
        /// </summary>
        private void ProcessServerHello(ByteReader record, int length) {
            bool helloRetry = false;
            Log("ServerHello message received");
            // ServerHello is only valid right after our ClientHello (state 0).
            if (handshakeState != 0) {
                UnexpectedMessage("ServerHello");
            }
            short version = record.C();
            if (!IsVersionEnabled(version)) {
                throw new EngineException(276, "Error during handshake: The client and server cannot communicate, because they do not possess a common algorithm.");
            }
            length -= 2;
            pendingState.i = record.VR(32);
            LogHexDump("ServerRandom", pendingState.i);
            // A random equal to CertPolicyResult.WX marks a HelloRetryRequest; only one is
            // allowed.
            if (StringHelper.M(pendingState.i, CertPolicyResult.WX)) {
                if (pendingState.juc) {
                    Fail(10, "HELLO_RETRY_REQUEST can only be sent once.");
                }
                helloRetry = true;
                pendingState.juc = true;
            }
            length -= 32;
            pendingState.jtj = version;
            byte[] sessionId = null;
            // supported_versions is only looked for when the legacy version is 771, as TLS 1.3
            // requires.
            if (version == 771) {
                int[] supportedVersion = new int[]{version};
                if (TryGetSupportedVersion(record, supportedVersion)) {
                    version = (short)(supportedVersion[0] & 65535);
                    pendingState.jtj = version;
                }
            }
            isTls13 = TlsSessionState.Q(version);
            if (isTls13) {
                bool versionOffered = false;
                for (int index = 0; index < offeredVersions.Count; index++) {
                    if (version == (int)offeredVersions[index]) {
                        versionOffered = true;
                        break;
                    }
                }
                if (!versionOffered) {
                    Fail(70, "Invalid version.");
                }
                Log(FormatSelectedVersion(version));
                pendingState.jtl = record.VR(record.t());
                length -= pendingState.jtl.Length + 1;
                short cipherSuite = record.C();
                length -= 2;
                bool suiteOffered = false;
                // A TLS 1.3 server must choose from the suites we offered.
                for (int index = 0; index < offeredCipherSuites.Length; index++) {
                    if (cipherSuite == offeredCipherSuites[index]) {
                        suiteOffered = true;
                        break;
                    }
                }
                if (!suiteOffered) {
                    Fail(47, "Cipher suite invalid.");
                }
                Log("Selected cipher suite: " + CipherSuiteNames.e(cipherSuite));
                pendingState.jtu.CreateCipher(cipherSuite);
                pendingState.jtv.CreateCipher(cipherSuite);
                byte compression = record.t();
                length--;
                pendingState.jtu.SetEpoch(compression);
                pendingState.jtv.SetEpoch(compression);
                // Reset here; a pre_shared_key extension in this hello sets it again.
                resumed = false;
                if (length > 0) {
                    int extensionsLength = record.C();
                    short groupId = 0;
                    short keyLength = 0;
                    byte[] groupKey = null;
                    while (extensionsLength > 0) {
                        int type = record.C();
                        int extensionLength = record.C();
                        switch (type) {
                        case 51:
                            // In a retry the key_share holds only the requested group, saved in S
                            // for the next ClientHello.
                            if (helloRetry) {
                                bool found = false;
                                int requestedGroup = record.C();
                                string[] groups = StringHelper.f("ecdhe_x25519,ecdhe_x448,ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1,ffdhe_2048,ffdhe_3072,ffdhe_4096,ffdhe_6144,ffdhe_8192", ",", true, false);
                                for (int index = 0; index < groups.Length; index++) {
                                    if (requestedGroup == CertPolicyResult.I(groups[index])) {
                                        found = true;
                                        break;
                                    }
                                }
                                if (!found) {
                                    Fail(50, "Cannot find a matching group id in HELLO_RETRY_REQUEST, the selected groupid is: " + requestedGroup.ToString());
                                }
                                pendingState.S = requestedGroup;
                            } else {
                                // Only one server share is allowed; it must match a group we sent
                                // a share for.
                                if (pendingState.jtt != null) {
                                    Fail(47, "The server sent more than one server_share entry.");
                                }
                                groupId = record.C();
                                Log("Selected Group: " + CertPolicyResult.X(groupId));
                                keyLength = record.C();
                                groupKey = record.VR(keyLength);
                                LogHexDump("group_key", groupKey);
                                for (int index = 0; index < keyShares.Count; index++) {
                                    KeyExchangeState2 share = (KeyExchangeState2)keyShares[index];
                                    if (share.S() == groupId) {
                                        pendingState.jtt = share;
                                        break;
                                    }
                                }
                                if (pendingState.jtt == null) {
                                    Fail(47, "No matching group found.");
                                }
                            }
                            break;
                        case 41:
                            int identity = record.C();
                            // Only identity index 0 is valid because at most one PSK identity is
                            // offered.
                            if (identity == 0) {
                                resumed = true;
                            } else {
                                Fail(47, "Invalid EXT_PRE_SHARED_KEY.");
                            }
                            break;
                        case 44:
                            // A cookie is stored so the next ClientHello can return it.
                            pendingState.r = record.VR(record.C());
                            break;
                        default:
                            record.VR(extensionLength);
                            break;
                        }
                        // Each extension is 4 header bytes plus its body.
                        extensionsLength -= 4 + extensionLength;
                    }
                    // Handshake keys are derived as soon as the server's share is applied, so
                    // later messages in this flight can be decrypted.
                    if (!helloRetry) {
                        LogHexDump("group_key", groupKey);
                        pendingState.jtt.iG(groupKey);
                        DeriveHandshakeSecrets();
                    }
                }
                // After a retry everything up to this message is replaced by the synthetic
                // message_hash (type 254, 3-byte length, hash), the retry bytes from helloEnd on
                // are kept after it, and a new ClientHello is sent.
                if (helloRetry) {
                    pendingState.jtl = null;
                    pendingState.M();
                    byte[] messages = handshakeMessages.f();
                    int helloEnd = messages.Length - (record.W() - 4 - 1);
                    byte[] transcriptHash = pendingState.k(handshakeMessages.X(0, helloEnd));
                    handshakeMessages.o();
                    handshakeMessages.Va(254);
                    handshakeMessages.e(new byte[2]);
                    handshakeMessages.Va(transcriptHash.Length);
                    handshakeMessages.e(transcriptHash);
                    handshakeMessages.e(messages, helloEnd, messages.Length - helloEnd);
                    SendClientHello();
                } else {
                    // State 30 makes EncryptedExtensions the next expected message.
                    handshakeState = 30;
                }
            } else {
                // When TLS 1.3 was offered but an older version came back, a server random ending
                // in the downgrade sentinel is fatal.
                if (IsTls13Enabled()) {
                    byte[] sentinel = null;
                    string message = "";
                    if (version == 771) {
                        sentinel = CertPolicyResult.WS;
                        message = "tls 1.2 downgrade attack detected.";
                    } else {
                        sentinel = CertPolicyResult.Wf;
                        message = "tls 1.1 downgrade attack detected.";
                    }
                    if (sentinel != null) {
                        int offset = pendingState.i.Length - sentinel.Length;
                        int index = sentinel.Length - 1;
                        // Compares from the last byte backwards; index ends below 0 only if every
                        // byte matched.
                        for (; index >= 0; index--) {
                            if (sentinel[index] != pendingState.i[offset + index]) {
                                break;
                            }
                        }
                        if (index < 0) {
                            Fail(47, message);
                        }
                    }
                }
                sessionId = record.VR(record.t());
                length -= sessionId.Length + 1;
                int cipherSuite = record.C() & 65535;
                byte compression = record.t();
                length -= 3;
                pendingState.jtl = sessionId;
                pendingState.jtu.CreateCipher(cipherSuite);
                pendingState.jtu.SetEpoch(compression);
                pendingState.jtv.CreateCipher(cipherSuite);
                pendingState.jtv.SetEpoch(compression);
                pendingState.M();
                if (length > 0) {
                    int extensionsLength = record.C();
                    ProcessServerHelloExtensions(record, extensionsLength);
                }
                Log(FormatSelectedVersion(pendingState.jtj));
                Log("Selected " + pendingState.jtu.Cipher?.ToString() + " cipher suite");
                // Next comes Certificate or ServerKeyExchange.
                handshakeState = 1;
                resumed = false;
                // An echoed session ID matching our saved entry means resumption: keys come from
                // the saved master secret and the server's Finished is expected next (state 8).
                if (this.session != null && sessionId.Length != 0) {
                    if (this.session.MatchesKey(sessionId)) {
                        handshakeState = 8;
                        DeriveKeyBlock(pendingState);
                        if (keyLogFile.Length > 0 && pendingState.jtj != 772) {
                            WriteKeyLog("CLIENT_RANDOM", pendingState.jtn, pendingState.jtm);
                        }
                        if (currentState == null) currentState = pendingState; else currentState.f(pendingState);
                        resumed = true;
                        Log("Resuming previous SSL session.");
                    }
                }
            }
        }
        /// <summary>
        /// Reads pre-1.3 ServerHello extensions: ALPN names are comma-joined into selectedProtocol,
        /// and extended_master_secret is recorded only if enabled locally; others are skipped by
        /// their length.
        /// </summary>
        private void ProcessServerHelloExtensions(ByteReader record, int length) {
            while (length > 0) {
                int type = record.C();
                int extensionLength = record.C();
                switch (type) {
                case 16:
                    int listLength = record.C();
                    while (listLength > 0) {
                        int nameLength = record.t();
                        if (selectedProtocol.Length > 0) selectedProtocol += ",";
                        selectedProtocol += StringHelper.AI(record.VR(nameLength));
                        listLength -= nameLength + 1;
                    }
                    break;
                case 23:
                    if (sessionOptions.Enabled) {
                        extendedMasterSecret = true;
                    }
                    break;
                default:
                    record.VR(extensionLength);
                    break;
                }
                length -= 4 + extensionLength;
            }
        }
        /// <summary>
        /// Looks ahead for supported_versions without consuming input: skips session ID, suite and
        /// compression, scans extensions for type 43 and returns its 2-byte value. The reader
        /// position is restored in finally, and any parse error returns false.
        /// </summary>
        private bool TryGetSupportedVersion(ByteReader record, int[] version) {
            int start = record.L();
            try {
                record.VR(record.t());
                record.C();
                record.t();
                // Extensions are only parsed when more than 2 bytes remain after compression.
                if (record.V() > 2) {
                    int extensionsLength = record.C();
                    int end = extensionsLength + record.L();
                    while (record.L() < end) {
                        int type = record.C();
                        int length = record.C();
                        if (type == 43) {
                            version[0] = record.C();
                            return true;
                        }
                        record.VR(length);
                    }
                }
                return false;
            } catch (System.Exception) {
                return false;
            } finally {
                record.f(start);
            }
        }
        /// <summary>
        /// Reads the peer's Certificate message into the leaf and chain, verifies them, and for
        /// suites with key exchange code 13 or 14 builds the ECDH state from the peer certificate
        /// key. TLS 1.3 adds a request context and per-certificate extensions.
        /// </summary>
        private void ProcessCertificate(ByteReader record, int length) {
            Log("Certificate message received");
            if (isTls13) {
                if (handshakeState != 3 && handshakeState != 31) {
                    UnexpectedMessage("Certificate");
                }
            } else {
                // A pre-1.3 client expects it right after ServerHello (state 1), a server after
                // its CertificateRequest (state 3).
                if ((this.isClient && handshakeState != 1) || (!this.isClient && handshakeState != 3)) {
                    UnexpectedMessage("Certificate");
                }
            }
            if (isTls13) {
                int contextLength = record.t();
                record.VR(contextLength);
            }
            CertificateList certificates = new CertificateList();
            int total = record.h();
            int consumed = 0;
            while (consumed < total) {
                int certificateLength = record.h();
                consumed += 3;
                // A zero-length entry adds nothing except its 3 length bytes.
                if (certificateLength > 0) {
                    byte[] certificate = record.VR(certificateLength);
                    certificates.Add(certificate);
                    consumed += certificateLength;
                    if (isTls13) {
                        int extensionsLength = record.C();
                        consumed += 2;
                        if (extensionsLength > 0) {
                            CertificateList types = new CertificateList();
                            CertificateList items = new CertificateList();
                            int parsed = ReadTypedItems(record, 2, 2, 2, types, items);
                            consumed += parsed;
                            if (extensionsLength != parsed) {
                                Fail(50, "Invalid contentLen");
                            }
                        }
                    }
                    // With certificateRequested false only the first certificate is read, so the
                    // chain has one entry.
                    if (!this.IsCertificateRequested()) {
                        break;
                    }
                }
            }
            if (certificates.Count > 0) {
                pendingState.jto = new NativeCertificate((byte[])certificates[0]);
            }
            // A server requiring client certificates rejects an empty Certificate.
            if (pendingState.jto == null) {
                if (!this.isClient && this.requireClientCert) {
                    throw new EngineException(276, "Client did not send any certificates and SSLAuthenticateClients is true");
                }
            }
            VerifyPeerCertificate(pendingState.jto, certificates);
            if (pendingState.jtu.Cipher.C() == 13 || pendingState.jtu.Cipher.C() == 14) {
                KeyExchangeState2 keyExchange = KeyExchangeState2.V();
                EcdhKeyExchange2 ecdh = (EcdhKeyExchange2)keyExchange;
                CipherKey key = (CipherKey)SshTransportBase.GetKeyParameters(pendingState.jto, true);
                ecdh.y(key);
                pendingState.jtt = keyExchange;
            }
            // A pre-1.3 client stays in state 1 so ServerKeyExchange can follow.
            if (!this.isClient || isTls13) handshakeState = 4;
            remoteSignatureScheme = pendingState.jto.GetSignatureAlgorithm();
        }
        /// <summary>
        /// Checks the peer's CertificateVerify signature over the transcript up to, not including,
        /// this message. TLS 1.2 and 1.3 messages start with a 2-byte scheme. TLS 1.3 signs through
        /// pendingState.P(messages, false), SSL 3.0 uses ComputeSsl3Hash, and others hash with the
        /// chosen algorithm. Success moves to state 8.
        /// </summary>
        private void ProcessCertificateVerify(ByteReader record, int length) {
            Log("CertificateVerify message received");
            if (handshakeState != 4) {
                UnexpectedMessage("CertificateVerify");
            }
            string hashName = "";
            if (pendingState.P() || pendingState.I()) {
                int scheme = record.C();
                if (pendingState.I()) {
                    pendingState.jua = scheme;
                } else {
                    hashName = GetHashNameFromSignature(scheme);
                }
                if (debugTrace) LogDebug("CertificateVerify SignatureScheme:" + CertPolicyResult.b(scheme));
            }
            byte[] signature = record.VR(record.C());
            LogHexDump("signature", signature);
            byte[] messages = GetHandshakeMessages();
            LogHexDump("data for h2 : hsMessages", messages);
            bool isRsa = pendingState.jto.GetKeyAlgorithmId() == 1;
            // Without a scheme: MD5SHA1 for key algorithm id 1, else SHA1; for id 1, jtp 1 and 2
            // switch to SHA256 and SHA384.
            if (hashName.Length == 0) {
                hashName = isRsa ? "MD5SHA1" : "SHA1";
                if (isRsa && pendingState.jtp == 1) hashName = "SHA256";
                if (isRsa && pendingState.jtp == 2) hashName = "SHA384";
            }
            byte[] toVerify = null;
            if (pendingState.h()) {
                toVerify = this.ComputeSsl3Hash((byte[])null, pendingState.jtm, messages);
            } else {
                if (pendingState.I()) {
                    hashName = CertPolicyResult.t(pendingState.jua);
                    toVerify = pendingState.P(messages, false);
                } else {
                    toVerify = CryptoFactory.D(hashName).ComputeHash(messages);
                }
                LogHexDump("toVerify", toVerify);
            }
            if (!pendingState.k(toVerify, signature, hashName)) {
                Log("Could not validate client certificate verify message");
                throw new EngineException(276, "Could not verify certificate verify signature");
            }
            remoteSignatureScheme = DescribeSignatureScheme(pendingState.jto, hashName, false);
            handshakeState = 8;
        }
        /// <summary>
        /// Dispatches on the suite's key exchange code: 1 and 2 ephemeral RSA, 11, 12 and 15 ECDHE,
        /// 13 and 14 never expect this message, and everything else is finite-field Diffie-Hellman.
        /// </summary>
        private void ProcessServerKeyExchange(ByteReader record, int length) {
            Log("ServerKeyExchange message received");
            if (handshakeState != 1) {
                UnexpectedMessage("ServerKeyExchange");
            }
            int keyExchange = pendingState.jtu.Cipher.C();
            switch (keyExchange) {
            case 1:
            case 2:
                ProcessServerRsaKeyExchange(record, length);
                break;
            case 11:
            case 12:
            case 15:
                ProcessServerEcdhKeyExchange(record, length);
                break;
            case 13:
            case 14:
                UnexpectedMessage("ServerKeyExchange");
                break;
            default:
                ProcessServerDhKeyExchange(record, length);
                break;
            }
        }
        /// <summary>
        /// TLS 1.3 CertificateRequest: stores the request context for our Certificate, then picks
        /// our signature scheme from signature_algorithms (13) or signature_algorithms_cert (50),
        /// the latter winning whatever their order. No common scheme is fatal; unknown extensions
        /// are skipped.
        /// </summary>
        private void ProcessTls13CertificateRequest(ByteReader record, int length) {
            Log("CertificateRequest message received");
            if (handshakeState != 31) {
                UnexpectedMessage("CertificateRequest");
            }
            byte contextLength = record.t();
            length--;
            pendingState.j = record.VR(contextLength);
            length -= contextLength;
            ByteReader extensions = new ByteReader();
            int extensionsLength = record.C();
            length -= 2;
            extensions.a(record.VR(extensionsLength));
            // length now counts the bytes after the extension list prefix and must cover the whole
            // list.
            if (length < extensionsLength) {
                Fail(40, "Failed to parse the extensions of CertificateRequest.");
            } else {
                bool certAlgorithmSelected = false;
                while (length > 0) {
                    int type = extensions.C();
                    length -= 2;
                    int extensionLength = extensions.C();
                    length = length - 2 - extensionLength;
                    // An extension claiming more than the remaining list is fatal.
                    if (extensionLength > extensions.V()) {
                        Fail(40, "Invalid extension: bad length.");
                        return;
                    }
                    switch (type) {
                    case 13:
                    case 50:
                        CertificateList requested = new CertificateList();
                        ReadIntList(extensions, 2, 2, requested);
                        CertificateList supported = GetSignatureSchemes(localCertificate, tls13SignatureAlgorithms);
                        // Our configured schemes must include at least one that suits our key,
                        // otherwise handshake_failure.
                        if (supported.Count == 0) {
                            Fail(40, "Invalid signature schemes: " + tls13SignatureAlgorithms);
                        }
                        int selected = 0;
                        for (int index = 0; index < requested.Count; index++) {
                            int scheme = (int)requested[index];
                            for (int candidate = 0; candidate < supported.Count; candidate++) {
                                if (scheme == (int)supported[candidate]) {
                                    selected = scheme;
                                    break;
                                }
                            }
                            if (selected > 0) {
                                break;
                            }
                        }
                        if (selected == 0) {
                            Fail(109, "No matching signature scheme.");
                        }
                        if (type == 50) {
                            if (debugTrace) LogDebug("Selected Tls13_OurSignatureScheme(EXT_SIG_ALG_CERT):" + CertPolicyResult.b(selected));
                            certAlgorithmSelected = true;
                            pendingState.jub = selected;
                        } else if (!certAlgorithmSelected) {
                            if (debugTrace) LogDebug("Selected Tls13_OurSignatureScheme(EXT_SIG_ALG):" + CertPolicyResult.b(selected));
                            pendingState.jub = selected;
                        }
                        break;
                    default:
                        extensions.L(extensionLength);
                        Log("Unknown extention \"" + type.ToString() + "\" in the CertificateRequest, ignore it.");
                        break;
                    }
                }
                // State 3 lets the server's Certificate follow, and jti makes us answer with our
                // own Certificate and CertificateVerify.
                handshakeState = 3;
                pendingState.jti = true;
            }
        }
        /// <summary>
        /// Pre-1.3 CertificateRequest: the certificate types and CA names are read only to skip
        /// them; the request is just noted in jti.
        /// </summary>
        private void ProcessCertificateRequest(ByteReader record, int length) {
            Log("CertificateRequest message received");
            if (handshakeState != 1) {
                UnexpectedMessage("CertificateRequest");
            }
            int typeCount = record.t() & 65535;
            int[] types = new int[typeCount];
            for (int index = 0; index < typeCount; index++) {
                types[index] = record.t();
            }
            int authoritiesLength = record.C();
            record.VR(authoritiesLength);
            pendingState.jti = true;
        }
        /// <summary>
        /// Reads ECDHE parameters, which must use named curves (curve type 3), then verifies the
        /// server's signature unless At() holds. For TLS 1.2 the hash comes from the 2-byte
        /// signature scheme: a first byte 1 to 6 selects MD5 through SHA512, otherwise 2052 to 2054
        /// or 2057 to 2059 select SHA256, 384 or 512 with PSS.
        /// </summary>
        private void ProcessServerEcdhKeyExchange(ByteReader record, int length) {
            KeyExchangeState2 keyExchange = KeyExchangeState2.V();
            int start = record.L();
            byte curveType = record.t();
            if (curveType == 3) {
                int group = record.C() & 65535;
                Log("Selected Group: " + CertPolicyResult.X(group));
                byte[] publicKey = record.VR(record.t() & 255);
                EcdhKeyExchange2 ecdh = (EcdhKeyExchange2)keyExchange;
                ecdh.W(group, false);
                ecdh.iG(publicKey);
            } else {
                throw new EngineException("Unsupported curve type: " + curveType.ToString());
            }
            // The signed parameters are the bytes from curve type through the public key, not the
            // signature after them.
            int end = record.L();
            byte[] parameters = record.X(start, end - start);
            if (!pendingState.jtu.Cipher.At()) {
                bool pss = false;
                string hashName = pendingState.jtu.Cipher.AC() ? "MD5SHA1" : "SHA1";
                if (pendingState.P()) {
                    int hash = record.t();
                    int scheme = hash << 8 | record.t();
                    if (hash == 1) hashName = "MD5"; else if (hash == 2) hashName = "SHA1"; else if (hash == 3) hashName = "SHA224"; else if (hash == 4) hashName = "SHA256"; else if (hash == 5) hashName = "SHA384"; else if (hash == 6) hashName = "SHA512"; else if (scheme == 2052 || scheme == 2057) {
                        hashName = "SHA256";
                        pss = true;
                    } else if (scheme == 2053 || scheme == 2058) {
                        hashName = "SHA384";
                        pss = true;
                    } else if (scheme == 2054 || scheme == 2059) {
                        hashName = "SHA512";
                        pss = true;
                    } else {
                        Log("onServerECDHKeyExchange: Unknown hash algorithm value 0x" + StringHelper.AC(scheme));
                    }
                }
                VerifyKeyExchangeSignature(parameters, record, hashName, pss);
                remoteSignatureScheme = DescribeSignatureScheme(pendingState.jto, hashName, pss);
            }
            pendingState.jtt = keyExchange;
        }
        /// <summary>
        /// Reads finite-field parameters as three length-prefixed values and the public value.
        /// keyExchange.M() must be at least 128 bytes (1024 bits) unless allowSmallDhKey is set.
        /// The signature, when the suite has one, covers those bytes with both randoms.
        /// </summary>
        private void ProcessServerDhKeyExchange(ByteReader record, int length) {
            KeyExchangeState2 keyExchange = KeyExchangeState2.Q();
            int start = record.L();
            keyExchange.J(record.VR(record.C()));
            keyExchange.S(record.VR(record.C()));
            keyExchange.iG(record.VR(record.C()));
            if (!allowSmallDhKey && keyExchange.M().Length * 8 < 1024) {
                SendAlert(2, 47);
                throw new EngineException(286, "Received a weak ephemeral Diffie-Hellman key (less than 1024 bits) in Server Key Exchange handshake message.");
            }
            int end = record.L();
            byte[] parameters = record.X(start, end - start);
            if (!pendingState.jtu.Cipher.At()) {
                bool pss = false;
                string hashName = pendingState.jtu.Cipher.AC() ? "MD5SHA1" : "SHA1";
                if (pendingState.P()) {
                    int scheme = record.C();
                    if (pendingState.jtu.Cipher.AC()) {
                        hashName = "SHA256";
                        if (pendingState.jtp == 2) hashName = "SHA384";
                    }
                    // Codes 513, 1025, 1281 and 1537 are the PKCS#1 RSA schemes with SHA1, SHA256,
                    // SHA384 and SHA512; an unknown code keeps the default hash and only logs.
                    if (scheme == 513) hashName = "SHA1"; else if (scheme == 1025) hashName = "SHA256"; else if (scheme == 1281) hashName = "SHA384"; else if (scheme == 1537) hashName = "SHA512"; else if (scheme == 2052 || scheme == 2057) {
                        hashName = "SHA256";
                        pss = true;
                    } else if (scheme == 2053 || scheme == 2058) {
                        hashName = "SHA384";
                        pss = true;
                    } else if (scheme == 2054 || scheme == 2059) {
                        hashName = "SHA512";
                        pss = true;
                    } else {
                        Log("onServerDHKeyExchange: Unknown hash algorithm value 0x" + StringHelper.AC(scheme));
                    }
                }
                VerifyKeyExchangeSignature(parameters, record, hashName, pss);
                remoteSignatureScheme = DescribeSignatureScheme(pendingState.jto, hashName, pss);
            }
            pendingState.jtt = keyExchange;
        }
        /// <summary>
        /// Ephemeral RSA key exchange: reads modulus and exponent, checks the signature over them
        /// in the same way as the DH path, and stores them in pendingState for the client key
        /// exchange.
        /// </summary>
        private void ProcessServerRsaKeyExchange(ByteReader record, int length) {
            System.Security.Cryptography.RSAParameters parameters = default(System.Security.Cryptography.RSAParameters);
            int start = record.L();
            parameters.Modulus = record.VR(record.C());
            parameters.Exponent = record.VR(record.C());
            int end = record.L();
            byte[] signed = record.X(start, end - start);
            bool pss = false;
            string hashName = pendingState.jtu.Cipher.AC() ? "MD5SHA1" : "SHA1";
            if (pendingState.P()) {
                int scheme = record.C();
                if (pendingState.jtu.Cipher.AC()) {
                    hashName = "SHA256";
                    if (pendingState.jtp == 2) hashName = "SHA384";
                }
                if (scheme == 513) hashName = "SHA1"; else if (scheme == 1025) hashName = "SHA256"; else if (scheme == 1281) hashName = "SHA384"; else if (scheme == 1537) hashName = "SHA512"; else if (scheme == 2052 || scheme == 2057) {
                    hashName = "SHA256";
                    pss = true;
                } else if (scheme == 2053 || scheme == 2058) {
                    hashName = "SHA384";
                    pss = true;
                } else if (scheme == 2054 || scheme == 2059) {
                    hashName = "SHA512";
                    pss = true;
                } else {
                    Log("onServerRSAKeyExchange: Unknown hash algorithm value 0x" + StringHelper.AC(scheme));
                }
            }
            VerifyKeyExchangeSignature(signed, record, hashName, pss);
            pendingState.V(parameters);
            remoteSignatureScheme = DescribeSignatureScheme(pendingState.jto, hashName, pss);
        }
        /// <summary>
        /// The server flight is complete, so the client sends its whole answer buffered as one
        /// write: optional Certificate, ClientKeyExchange, optional CertificateVerify,
        /// ChangeCipherSpec and Finished, then waits for the server's Finished (state 8).
        /// </summary>
        private void ProcessServerHelloDone(int length) {
            Log("ServerHelloDone message received");
            handshakeState = 8;
            BeginBuffering();
            try {
                if (pendingState.jti) {
                    SendCertificate();
                }
                SendClientKeyExchange();
                if (pendingState.jti) {
                    SendCertificateVerify();
                }
                SendChangeCipherSpec();
                SendFinished(pendingState);
            } finally {
                FlushBuffering();
            }
        }
        /// <summary>
        /// Checks the peer's Finished against verify data computed from the transcript before this
        /// message, and stores it for renegotiation_info. A mismatch sends handshake_failure and
        /// throws.
        /// </summary>
        private void ProcessFinished(ByteReader record, int length) {
            // Under QUIC no ChangeCipherSpec record arrives, so read keys are switched here.
            if (quicTransport) {
                ProcessChangeCipherSpec();
            }
            if (handshakeState != 8) {
                UnexpectedMessage("Finished");
            }
            byte[] theirVerify = record.VR(length);
            LogHexDump("theirVerify", theirVerify);
            // J(false) gives the label for the peer's direction, so each side checks the other's
            // Finished.
            byte[] label = currentState.J(false);
            LogHexDump("label", label);
            byte[] ourVerify = this.ComputeVerifyData(currentState, label, false);
            LogHexDump("ourVerify", ourVerify);
            if (!StringHelper.M(ourVerify, theirVerify)) {
                SendAlert(2, 40);
                throw new EngineException(286, "Could not verify the Finished message received");
            }
            if (IsServer()) {
                serverVerifyData = theirVerify;
            } else {
                clientVerifyData = theirVerify;
            }
            Log("Finished message received and verified successfully");
        }
        /// <summary>
        /// Server side: accepted after ServerHelloDone (8) or after the client's Certificate (4),
        /// and dispatched on the same key exchange codes as SendClientKeyExchange.
        /// </summary>
        private void ProcessClientKeyExchange(ByteReader record, int length) {
            if (handshakeState != 8 && handshakeState != 4) {
                UnexpectedMessage("ClientKeyExchange");
            }
            int keyExchange = pendingState.jtu.Cipher.C();
            if (keyExchange == 1 || keyExchange == 2) {
                ProcessRsaClientKeyExchange(record, length);
            } else if (keyExchange >= 11 && keyExchange <= 15) {
                ProcessEcdhClientKeyExchange(record);
            } else {
                ProcessDhClientKeyExchange(record, length);
            }
        }
        /// <summary>
        /// RSA key transport. The encrypted pre-master secret has a 2-byte length prefix except
        /// when pendingState.e() is false. If decryption fails or the first two bytes differ from
        /// the version the client offered, a random 48-byte secret is used, so the mismatch shows
        /// up only when Finished fails to verify.
        /// </summary>
        private void ProcessRsaClientKeyExchange(ByteReader record, int length) {
            Log("ClientKeyExchange message with rsa encrypted pre-master-secret received");
            int encryptedLength = length;
            if (pendingState.e()) {
                encryptedLength = record.C();
            }
            byte[] encrypted = record.VR(encryptedLength);
            byte[] preMasterSecret = null;
            try {
                preMasterSecret = pendingState.L(encrypted);
            } catch (System.Exception) {
            }
            short major = (byte)(pendingState.jtk >> 8);
            short minor = (byte)(pendingState.jtk & 255);
            if (!(preMasterSecret != null && preMasterSecret[0] == major) || preMasterSecret[1] != minor) {
                preMasterSecret = CryptoFactory.b(48);
                Log("Failed to decrypt Client RSA pre-master-secret, generating new random one");
            }
            // The pre-master secret is zeroed after use.
            GenerateMasterSecret(preMasterSecret);
            Clear(preMasterSecret);
        }
        /// <summary>
        /// Applies the client's DH public value; an empty one, meaning fixed DH from a certificate,
        /// is refused. The shared secret passes through TlsSessionState.N before master secret
        /// generation and is cleared afterwards.
        /// </summary>
        private void ProcessDhClientKeyExchange(ByteReader record, int length) {
            Log("ClientKeyExchange with client's diffie-hellman public key received");
            byte[] publicKey = record.VR(record.C());
            if (publicKey.Length != 0) {
                pendingState.jtt.iG(publicKey);
            } else {
                if (pendingState.jto == null) throw new EngineException(276, "Client has no certificate and didn't provide DH keys");
                throw new EngineException(278, "Certificates with Fixed Diffie-Hellman keys not supported at this time");
            }
            byte[] secret = pendingState.jtt.iT();
            GenerateMasterSecret(TlsSessionState.N(secret));
            Clear(secret);
        }
        /// <summary>
        /// Applies the client's ECDH point, a 1-byte length and bytes; for key exchange codes 13
        /// and 14 our own certificate key joins the exchange before the secret is computed.
        /// </summary>
        private void ProcessEcdhClientKeyExchange(ByteReader record) {
            Log("ClientKeyExchange with client's Elliptic Curve Diffie-Hellman public key received");
            int keyLength = record.t() & 255;
            byte[] publicKey = record.VR(keyLength);
            if (publicKey.Length != 0) {
                pendingState.jtt.iG(publicKey);
            } else {
                if (pendingState.jto == null) throw new EngineException(276, "Client has no certificate and didn't provide ECDH keys");
                throw new EngineException(278, "Certificates with Fixed Elliptic Curve Diffie-Hellman keys not supported at this time");
            }
            if (pendingState.jtu.Cipher.C() == 14 || pendingState.jtu.Cipher.C() == 13) {
                CipherKey key = (CipherKey)SshTransportBase.GetKeyParameters(localCertificate, false);
                ((EcdhKeyExchange2)pendingState.jtt).U(key);
            }
            byte[] secret = pendingState.jtt.iT();
            GenerateMasterSecret(secret);
            Clear(secret);
        }
        /// <summary>
        /// Finishes a handshake: builds a summary and sessionInfo entries from currentState,
        /// derives the TLS 1.3 resumption secret from the full transcript, drops the transcript,
        /// moves to state 10, and reports completion unless this was a renegotiation.
        /// </summary>
        private void CompleteHandshake() {
            string summary = "Negotiated SSL parameters:";
            summary += " Protocol: ";
            string protocol = "";
            switch (currentState.jtj) {
            case 768:
                protocol = "SSL3";
                break;
            case 769:
                protocol = "TLS1";
                break;
            case 770:
                protocol = "TLS1.1";
                break;
            case 771:
                protocol = "TLS1.2";
                break;
            case 772:
                protocol = "TLS1.3";
                break;
            default:
                protocol = "";
                break;
            }
            summary += protocol;
            CipherSuiteNames suite = currentState.jtu.Cipher;
            // Key strength is P() bytes times 8, e.g. 16 → 128.
            summary = summary + " Cipher: " + suite.V() + " Cipher strength: " + (suite.P() * 8).ToString();
            if (!suite.AR()) {
                summary = summary + " Hash: " + suite.AV();
                summary = summary + " Hash Strength: " + StringHelper.hU(suite.I(), 4);
            }
            string keyExchange = "";
            if (isTls13) keyExchange = CertPolicyResult.X(currentState.jtt.S()); else keyExchange = suite.k();
            summary = summary + " Key exchange: " + keyExchange + " Key exchange strength: " + currentState.N().ToString();
            if (isTls13) {
                summary = summary + " Local Signature scheme: " + (currentState.jub == 0 ? "None" : CertPolicyResult.b(currentState.jub));
                summary = summary + " Remote Signature scheme: " + (currentState.jua == 0 ? "None" : CertPolicyResult.b(currentState.jua));
            } else {
                summary = summary + " Local Signature scheme: " + (localSignatureScheme.Length == 0 ? "None" : localSignatureScheme);
                summary = summary + " Remote Signature scheme: " + (remoteSignatureScheme.Length == 0 ? "None" : remoteSignatureScheme);
            }
            ThreadHelper.e(sessionInfo, "SSLNegotiatedVersion", protocol);
            ThreadHelper.e(sessionInfo, "SSLNegotiatedCipher", suite.V());
            ThreadHelper.e(sessionInfo, "SSLNegotiatedCipherSuite", suite.AP());
            ThreadHelper.e(sessionInfo, "SSLNegotiatedKeySize", (suite.P() * 8).ToString());
            ThreadHelper.e(sessionInfo, "SSLNegotiatedKeyExchange", keyExchange);
            ThreadHelper.e(sessionInfo, "SSLNegotiatedKeyExchangeSize", currentState.N().ToString());
            if (isTls13) {
                try {
                    byte[] transcriptHash = currentState.k(handshakeMessages.I());
                    // The resumption secret comes from the master secret and the hash of the
                    // transcript through both Finished messages; it must run before
                    // handshakeMessages is cleared below.
                    currentState.jtw = CipherSuiteNames.TA(currentState.jtu.Cipher.Af(), currentState.jtm, CertPolicyResult.WW, transcriptHash, CertPolicyResult.WL);
                } catch (System.Exception ex) {
                    throw new EngineException(ex);
                }
                // A client receiving tickets later needs an entry to update.
                if (this.session == null) {
                    this.session = new CacheEntry(ICharsetProvider.izg, ICharsetProvider.izg);
                }
            }
            Log(summary);
            handshakeMessages = null;
            handshakeState = 10;
            currentState.juc = false;
            // In strict mode a handshake that did not resume is reported as failed (error 293),
            // though the state is already complete.
            if (sessionOptions.Strict) {
                if (!resumed) {
                    this.NotifyCompleted(new EngineException(293, "TLS session is not resumed"));
                    return;
                }
            }
            if (renegotiating) {
                renegotiating = false;
                Log("Rehandshake done");
            } else this.NotifyCompleted(null);
        }
        /// <summary>
        /// Sends unexpected_message (10), logs and throws; the message name becomes the exception
        /// text.
        /// </summary>
        private void UnexpectedMessage(string messageName) {
            SendAlert(2, 10);
            Log("Unexpected " + messageName + " message received from peer. Aborting.");
            throw new EngineException(276, messageName);
        }
        /// <summary>
        /// The SSL 2.0 style hello is used only when SSL 3.0 is enabled and TLS 1.3 is not.
        /// </summary>
        private void SendInitialHello() {
            if (IsSsl3Enabled() && !IsTls13Enabled()) {
                SendSsl2ClientHello();
            } else {
                SendClientHello();
            }
        }
        /// <summary>
        /// Sends an SSL 2.0 compatible ClientHello: 2-byte length with the high bit set, type 1,
        /// version, lengths of the suite list (3 bytes per suite), session ID and a 16-byte
        /// challenge, then those fields. Example: 10 suites, no session ID → 57 bytes, header value
        /// 55 | 32768. The challenge is the client random's last 16 bytes, and its first 16 are
        /// zeroed.
        /// </summary>
        private void SendSsl2ClientHello() {
            handshakeState = 0;
            partialHandshake = null;
            handshakeMessages = new ByteReader();
            pendingState = CreateSessionState();
            ByteReader message = new ByteReader();
            message.VB(0);
            message.VV(1);
            pendingState.jtk = GetHighestVersion();
            message.Vi(pendingState.jtk);
            Log(FormatEnabledVersions());
            int[] suites = CipherSuiteNames.TY(cipherSpec, pendingState.jtk, allowSmallDhKey, protocolFlags, ICharsetProvider.izj);
            byte[] sessionId = pendingState.jtl;
            if (sessionId == null) {
                sessionId = ICharsetProvider.izg;
            }
            message.VB(suites.Length * 3);
            message.VB(sessionId.Length);
            message.VB(16);
            for (int index = 0; index < suites.Length; index++) {
                message.Vs(suites[index]);
            }
            Log(FormatCipherSuites(suites));
            message.e(sessionId);
            for (int index = 0; index < 16; index++) {
                pendingState.jtn[index] = 0;
            }
            message.e(pendingState.jtn, 16, 16);
            int recordLength = message.W() - 2;
            recordLength = recordLength & 32767 | 32768;
            message.S(0, recordLength);
            // The transcript gets the message without its 2-byte length header.
            handshakeMessages.e(message.f(), 2, message.W() - 2);
            WriteRaw(message);
            Log("ClientHello (SSL2) message sent");
        }
        /// <summary>
        /// Sends a TLS ClientHello. It keeps the transcript and state only for the retry after a
        /// HelloRetryRequest, sets the legacy version, chooses offered suites up to TLS 1.3 when
        /// enabled, and computes a PSK binder first when a TLS 1.3 ticket can be resumed.
        /// </summary>
        private void SendClientHello() {
            handshakeState = 0;
            partialHandshake = null;
            // A fresh transcript and state are made unless TLS 1.3 is enabled, a transcript
            // exists, and pendingState is absent or marked by a HelloRetryRequest.
            if (!(handshakeMessages != null && IsTls13Enabled()) || (pendingState != null && !pendingState.juc)) {
                handshakeMessages = new ByteReader();
                pendingState = CreateSessionState();
            }
            // The legacy version never exceeds 771 (see GetHighestVersion); TLS 1.3 is offered
            // through supported_versions.
            pendingState.jtk = GetHighestVersion();
            if (!isTls13 && !pendingState.juc) {
                pendingState.jtj = pendingState.jtk;
            }
            int maxVersion;
            if (!IsTls13Enabled()) maxVersion = pendingState.jtk; else maxVersion = 772;
            offeredCipherSuites = CipherSuiteNames.TY(cipherSpec, maxVersion, allowSmallDhKey, protocolFlags, ICharsetProvider.izj);
            Log(FormatEnabledVersions());
            Log(FormatCipherSuites(offeredCipherSuites));
            // Cleared so this hello gets new groups and shares; within this call ComputePskBinder
            // builds the hello once, and the second build reuses them so the binder covers the
            // same bytes that are sent.
            supportedGroupIds.Clear();
            keyShares.Clear();
            if (IsTls13Enabled() && CanResume() && this.session.GetAux().Length != 0 && this.session.HasExtra()) {
                ComputePskBinder();
            }
            ByteReader message = BuildClientHello();
            if (debugTrace) LogHexDump("ClientHello", message.I());
            this.SendHandshake(message);
            Log("ClientHello message sent");
        }
        /// <summary>
        /// Builds the ClientHello body: legacy version, client random, session ID (empty when
        /// none), suite list, a single null compression method, and the extension block. It is also
        /// called from ComputePskBinder.
        /// </summary>
        private ByteReader BuildClientHello() {
            ByteReader message = this.CreateHandshakeMessage(1);
            message.Vi(pendingState.jtk);
            message.e(pendingState.jtn);
            if (pendingState.jtl != null) {
                message.Va(pendingState.jtl.Length);
                message.e(pendingState.jtl);
            } else {
                message.Va(0);
            }
            message.VB(offeredCipherSuites.Length * 2);
            for (int index = 0; index < offeredCipherSuites.Length; index++) {
                message.VB(offeredCipherSuites[index]);
            }
            // One compression method, null (0).
            message.Va(1);
            message.Va(0);
            ByteReader extensions = BuildClientHelloExtensions();
            message.VB(extensions.W());
            if (extensions.W() > 0) {
                message.e(extensions.I());
            }
            return message;
        }
        /// <summary>
        /// Writes an extension whose data has its own length prefix of lengthSize bytes. Example: 6
        /// bytes of versions with lengthSize 1 → extension length 7, then 6, then the data.
        /// </summary>
        private void WriteExtension(ByteReader output, int type, byte[] data, int lengthSize) {
            output.VB(type);
            output.VB(data.Length + lengthSize);
            if (lengthSize == 1) {
                output.Va(data.Length);
            } else {
                output.VB(data.Length);
            }
            output.e(data);
        }
        /// <summary>
        /// Builds the ClientHello extensions. With TLS 1.3 enabled: supported_versions, groups, key
        /// shares, optional cookie, PSK modes and TLS 1.3 signature schemes; otherwise ECC curves
        /// and point formats and TLS 1.2 signature algorithms. Then server_name, ALPN, extended
        /// master secret, renegotiation info, QUIC parameters and extra bytes, and last a ticket,
        /// PSK or empty ticket extension.
        /// </summary>
        private ByteReader BuildClientHelloExtensions() {
            ByteReader extensions = new ByteReader();
            if (IsTls13Enabled()) {
                ByteReader versions = new ByteReader();
                offeredVersions.Clear();
                versions.VB(772);
                offeredVersions.Add(772);
                if (IsTls12Enabled()) {
                    versions.VB(771);
                    offeredVersions.Add(771);
                }
                if (IsTls11Enabled()) {
                    versions.VB(770);
                    offeredVersions.Add(770);
                }
                if (this.IsTls10Enabled()) {
                    versions.VB(769);
                    offeredVersions.Add(769);
                }
                if (IsSsl3Enabled()) {
                    versions.VB(768);
                    offeredVersions.Add(768);
                }
                // Versions run from newest to oldest, which sets the server's preference order.
                WriteExtension(extensions, 43, versions.I(), 1);
                // Regenerated only when empty; see the note in SendClientHello about the second
                // build.
                if (keyShares.Count == 0 || supportedGroupIds.Count == 0) {
                    string[] groups = StringHelper.f(tls13Groups, ",", true, false);
                    for (int index = 0; index < groups.Length; index++) {
                        string groupName = groups[index];
                        if (ICharsetProvider.izj && !"ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1,ffdhe_2048,ffdhe_3072,ffdhe_4096,ffdhe_6144,ffdhe_8192".Contains(groupName)) {
                            continue;
                        }
                        int groupId = CertPolicyResult.I(groupName);
                        supportedGroupIds.Add(groupId);
                        bool sendShare = keyShareGroups.Contains(groupName);
                        // After a retry only the group the server asked for gets a share, and the
                        // loop stops after it.
                        if (pendingState.juc) {
                            sendShare = groupId == pendingState.S;
                        }
                        if (sendShare) {
                            KeyExchangeState2 share;
                            if (IsEcdhGroup(groupId)) {
                                share = KeyExchangeState2.V();
                                EcdhKeyExchange2 ecdh = (EcdhKeyExchange2)share;
                                ecdh.W(groupId, true);
                                ecdh.y();
                            } else {
                                share = KeyExchangeState2.Q();
                                share.k(false, groupId, true);
                            }
                            keyShares.Add(share);
                            if (pendingState.juc) {
                                break;
                            }
                        }
                    }
                }
                ByteReader groupList = new ByteReader();
                ByteReader shareList = new ByteReader();
                for (int index = 0; index < supportedGroupIds.Count; index++) {
                    groupList.VB((int)supportedGroupIds[index]);
                }
                for (int index = 0; index < keyShares.Count; index++) {
                    KeyExchangeState2 share = (KeyExchangeState2)keyShares[index];
                    shareList.VB(share.S());
                    byte[] publicKey = share.iB();
                    shareList.VB(publicKey.Length);
                    shareList.e(publicKey);
                    LogHexDump("send keyshare pbk", publicKey);
                }
                WriteExtension(extensions, 10, groupList.I(), 2);
                WriteExtension(extensions, 51, shareList.I(), 2);
                // A cookie from the retry is returned as the server requires.
                if (IsTls13Enabled() && pendingState.juc && pendingState.r != null) {
                    WriteExtension(extensions, 44, pendingState.r, 2);
                }
                // A single mode value of 1 is offered.
                ByteReader pskModes = new ByteReader();
                pskModes.Va(1);
                WriteExtension(extensions, 45, pskModes.I(), 1);
            }
            // server_name is sent when IsIpAddress returns true, which happens when the name does
            // not parse as an IP address. Example: an 11-byte name gives extension length 16 and
            // list length 14.
            if (IsIpAddress(this.serverName)) {
                byte[] hostName = StringHelper.At(this.serverName);
                extensions.VB(0);
                extensions.VB(hostName.Length + 1 + 2 + 2);
                extensions.VB(hostName.Length + 1 + 2);
                extensions.Va(0);
                extensions.VB(hostName.Length);
                extensions.e(hostName);
            }
            if (IsTls13Enabled()) {
                ByteReader schemes = new ByteReader();
                string[] names = StringHelper.f(tls13SignatureAlgorithms, ",", true, false);
                for (int index = 0; index < names.Length; index++) {
                    schemes.VB(CertPolicyResult.h(names[index]));
                }
                WriteExtension(extensions, 13, schemes.I(), 2);
            } else {
                // Pre-1.3: curves and point formats are sent only when an offered suite uses ECC.
                bool hasEcc = CipherSuiteNames.X(offeredCipherSuites);
                if (hasEcc) {
                    ByteReader curves = new ByteReader();
                    string[] names = StringHelper.f(ecGroups, ",", true, false);
                    for (int index = 0; index < names.Length; index++) {
                        curves.VB(CertPolicyResult.I(names[index]));
                    }
                    WriteExtension(extensions, 10, curves.I(), 2);
                    curves.o();
                    for (int index = 0; index < EcPointFormats.Length; index++) {
                        curves.Va(EcPointFormats[index]);
                    }
                    WriteExtension(extensions, 11, curves.I(), 1);
                }
                // signature_algorithms needs TLS 1.2 enabled and a non-empty list that yields at
                // least one valid pair.
                if (IsTls12Enabled() && !StringHelper.AN(tls12SignatureAlgorithms)) {
                    byte[] algorithms = ParseSignatureAlgorithms(tls12SignatureAlgorithms);
                    if (algorithms.Length != 0) {
                        extensions.VB(13);
                        extensions.VB(algorithms.Length + 2);
                        extensions.VB(algorithms.Length);
                        extensions.e(algorithms);
                    }
                }
            }
            if (!StringHelper.AN(alpnProtocols)) {
                string[] protocols = StringHelper.hh(alpnProtocols, ",");
                if (protocols.Length != 0) {
                    ByteReader protocolList = new ByteReader();
                    for (int index = 0; index < protocols.Length; index++) {
                        // Names over 255 characters cannot fit a 1-byte length and are skipped.
                        if (protocols[index].Length > 255) {
                            continue;
                        }
                        protocolList.VV((byte)(protocols[index].Length & 255));
                        protocolList.e(StringHelper.Ay(protocols[index]));
                    }
                    byte[] protocolBytes = protocolList.I();
                    extensions.VB(16);
                    extensions.VB(protocolBytes.Length + 2);
                    extensions.VB(protocolBytes.Length);
                    extensions.e(protocolBytes);
                }
            }
            // Extended master secret is an empty extension of type 23.
            if (sessionOptions.Enabled) {
                extensions.e(new byte[]{0, 23, 0, 0});
            }
            // TLS 1.3 offers do not carry renegotiation_info.
            if (secureRenegotiation && !IsTls13Enabled()) {
                WriteExtension(extensions, 65281, clientVerifyData, 1);
            }
            if (quicTransport && quicTransportParameters != null) {
                extensions.VB(57);
                extensions.VB(quicTransportParameters.Length);
                extensions.e(quicTransportParameters);
            }
            if (extraExtensions != null && extraExtensions.Length != 0) extensions.e(extraExtensions);
            // With a resumable ticket: TLS 1.3 tickets go in pre_shared_key, which is written last
            // in the extension block; older tickets go in session_ticket (35). Without one an
            // empty session_ticket asks the server for a ticket.
            if (CanResume() && this.session.GetAux().Length != 0) {
                if (this.session.HasExtra()) {
                    byte[] ticket = this.session.GetAux();
                    ByteReader preSharedKey = new ByteReader();
                    // Identity list length: 2-byte identity length, the ticket, and the 4-byte
                    // age.
                    preSharedKey.VB(2 + ticket.Length + 4);
                    preSharedKey.VB(ticket.Length);
                    preSharedKey.e(ticket);
                    preSharedKey.Vm(ticketAge);
                    // Binder list length: 1-byte binder length plus the binder; CalculatePskBinder
                    // strips these same 3 + binder bytes from the end of the hello.
                    preSharedKey.VB(1 + pskBinder.Length);
                    preSharedKey.Va(pskBinder.Length);
                    preSharedKey.e(pskBinder);
                    extensions.VB(41);
                    extensions.VB(preSharedKey.W());
                    extensions.e(preSharedKey.I());
                } else {
                    extensions.VB(35);
                    extensions.VB(this.session.GetAux().Length);
                    extensions.e(this.session.GetAux());
                }
            } else {
                extensions.e(new byte[]{0, 35, 0, 0});
            }
            return extensions;
        }
        /// <summary>
        /// Builds our ServerHello. TLS 1.3 uses legacy version 771 with key_share,
        /// supported_versions and, when a PSK matched, pre_shared_key with its index. Older
        /// versions add point formats for ECC suites, renegotiation info and extended master secret
        /// when in use.
        /// </summary>
        private void SendServerHello(TlsSessionState state) {
            bool tls13Version = TlsSessionState.Q(state.jtj);
            ByteReader message = this.CreateHandshakeMessage(2);
            // A TLS 1.3 ServerHello carries 771 here; the real version is in supported_versions.
            if (tls13Version) message.VB(771); else message.Vi(state.jtj);
            message.e(state.i);
            message.Va(state.jtl.Length);
            message.e(state.jtl);
            int cipherSuite = state.jtu.Cipher.Ay();
            message.VB(cipherSuite);
            ByteReader extensions = new ByteReader();
            if (isTls13) {
                message.Va(state.jtu.GetEpoch());
                extensions.VB(51);
                ByteReader data = new ByteReader();
                data.VB(state.jtt.S());
                byte[] publicKey = state.jtt.iB();
                data.VB(publicKey.Length);
                data.e(publicKey);
                extensions.VB(data.W());
                extensions.e(data.I());
                data.o();
                data.Vi(state.jtj);
                extensions.VB(43);
                extensions.VB(data.W());
                extensions.e(data.I());
                if (selectedPskIndex >= 0) {
                    extensions.VB(41);
                    extensions.VB(2);
                    extensions.VB(selectedPskIndex);
                }
            } else {
                message.Va(state.jtu.GetEpoch());
                if (CipherSuiteNames.b(cipherSuite)) {
                    ByteReader formats = new ByteReader();
                    for (int index = 0; index < EcPointFormats.Length; index++) {
                        formats.Va(EcPointFormats[index]);
                    }
                    WriteExtension(extensions, 11, formats.I(), 1);
                }
                if (secureRenegotiation) {
                    // On a first handshake renegotiation_info is empty; on a renegotiation it
                    // holds both verify data values, client first.
                    if (clientVerifyData.Length == 0) {
                        WriteExtension(extensions, 65281, ICharsetProvider.izg, 1);
                    } else {
                        WriteExtension(extensions, 65281, StringHelper.hl(clientVerifyData, serverVerifyData), 1);
                    }
                }
                if (extendedMasterSecret) {
                    extensions.e(new byte[]{0, 23, 0, 0});
                }
            }
            int extensionsLength = extensions.W();
            // The extension length is written only when there are extensions.
            if (extensionsLength > 0) {
                message.VB(extensionsLength);
                message.e(extensions.I());
            }
            this.SendHandshake(message);
            if (debugTrace) {
                LogHexDump("ServerHello", message.I());
            }
            Log("ServerHello message sent");
        }
        private void SendServerHelloDone() {
            ByteReader message = this.CreateHandshakeMessage(14);
            this.SendHandshake(message);
            Log("ServerHelloDone message sent");
        }
        /// <summary>
        /// Pre-1.3 CertificateRequest asking for certificate types 1 and 2, with a signature
        /// algorithm list when pendingState.P() holds, and CA names from the system certificate
        /// bundles in the call below. Names stop once the message would pass 16384 bytes; the
        /// 2-byte list length is written afterwards at its saved position.
        /// </summary>
        private void SendCertificateRequest() {
            ByteReader message = this.CreateHandshakeMessage(13);
            message.Va(2);
            message.Va(1);
            message.Va(2);
            if (pendingState.P()) {
                byte[] algorithms = ParseSignatureAlgorithms("sha256-rsa,sha1-dsa");
                message.VB(algorithms.Length);
                message.e(algorithms);
            }
            System.Collections.Generic.List<NativeCertificate> authorities = CertEncoder.LR("/etc/ssl/ca-bundle.pem;/etc/pki/tls/certs/ca-bundle.crt;/etc/ssl/certs/ca-certificates.crt;/etc/pki/tls/cacert.pem", true);
            int lengthOffset = message.L();
            message.VB(0);
            int authoritiesLength = 0;
            for (int index = 0; index < authorities.Count; index++) {
                byte[] name = DistinguishedName2.EncodeText(authorities[index].GetSubject());
                if (message.L() + name.Length + 2 > 16384) {
                    Log("CA certificates list exceeds 16K. The list will be truncated.");
                    break;
                }
                message.VB(name.Length);
                message.e(name);
                authoritiesLength += name.Length + 2;
            }
            message.S(lengthOffset, authoritiesLength);
            this.SendHandshake(message);
            // State 3 makes the client's Certificate the next expected message.
            handshakeState = 3;
            Log("CertificateRequest message sent");
        }
        /// <summary>
        /// TLS 1.3 CertificateRequest: the request context, then a signature_algorithms extension
        /// listing all configured TLS 1.3 schemes. Example: 11 names → extension length 24 and list
        /// length 22.
        /// </summary>
        private void SendTls13CertificateRequest() {
            ByteReader message = this.CreateHandshakeMessage(13);
            int contextLength = pendingState.j != null ? pendingState.j.Length : 0;
            message.Va(contextLength);
            if (contextLength > 0) message.e(pendingState.j);
            ByteReader extensions = new ByteReader();
            extensions.VB(13);
            string[] names = StringHelper.f(tls13SignatureAlgorithms, ",", true, false);
            extensions.VB(names.Length * 2 + 2);
            extensions.VB(names.Length * 2);
            for (int index = 0; index < names.Length; index++) {
                extensions.VB(CertPolicyResult.h(names[index]));
            }
            message.VB(extensions.W());
            message.e(extensions.I());
            this.SendHandshake(message);
            Log("CertificateRequest message sent");
        }
        /// <summary>
        /// Sends ChangeCipherSpec and switches the write direction to the pending keys with the
        /// sequence number reset. A client saves the session ID and master secret as its resumption
        /// entry; a server adds them to sessionCache.
        /// </summary>
        private void SendChangeCipherSpec() {
            ByteReader message = new ByteReader();
            message.Va(1);
            SendRecord((byte)20, pendingState.jtj, message);
            if (this.isClient) {
                this.session = new CacheEntry(pendingState.jtl, pendingState.jtm);
                this.session.SetName(this.serverName);
            } else {
                CacheSession(new CacheEntry(pendingState.jtl, pendingState.jtm));
            }
            // A server always adopts pendingState; a client adopts it only if
            // ProcessChangeCipherSpec has not done so already.
            if (!this.isClient || currentState == null) {
                currentState = pendingState;
            }
            currentState.jtv = pendingState.jtv;
            currentState.jtv.ResetSequence();
            Log("ChangeCipherSpec message sent. Switching write context");
        }
        /// <summary>
        /// Sends Finished with verify data over the transcript so far, storing it for
        /// renegotiation_info; the message is added to the transcript only after the data is
        /// computed.
        /// </summary>
        private void SendFinished(TlsSessionState state) {
            byte[] label = state.J(true);
            ByteReader message = this.CreateHandshakeMessage(20);
            if (IsServer()) {
                clientVerifyData = this.ComputeVerifyData(state, label, true);
                message.e(clientVerifyData);
            } else {
                serverVerifyData = this.ComputeVerifyData(state, label, true);
                message.e(serverVerifyData);
            }
            this.SendHandshake(message);
            Log("Finished message sent");
        }
        /// <summary>
        /// Installs the TLS 1.3 application keys saved by DeriveApplicationSecrets: new cipher
        /// objects for the same suite, client and server key and IV, and sequence numbers back at
        /// 0.
        /// </summary>
        private void SwitchToTrafficKeys(TlsSessionState state) {
            state.jtu.CreateCipher(state.jtu.Cipher.Ay());
            state.jtv.CreateCipher(state.jtv.Cipher.Ay());
            state.h(state.g, state.jty);
            state.e(state.jtz, state.x);
            state.k(state.jty, state.x);
            state.jtu.ResetSequence();
            state.jtv.ResetSequence();
        }
        /// <summary>
        /// The alert uses the pending version when a handshake state exists, else the current one,
        /// and goes through SendRecord so it is encrypted once keys are active.
        /// </summary>
        private void SendAlert(int level, int description) {
            ByteReader message = new ByteReader(2);
            message.Va(level);
            message.Va(description);
            short version = pendingState != null ? pendingState.jtj : currentState.jtj;
            SendRecord((byte)21, version, message);
        }
        private byte[] GetHandshakeMessages() {
            return handshakeMessages.I();
        }
        /// <summary>
        /// Sends our Certificate message. TLS 1.3 adds the request context and an empty extension
        /// block per certificate. With no local certificate an empty list is sent. The chain comes
        /// from GetChain with extra certificates from clientCertificateFile and may be completed
        /// from system bundles.
        /// </summary>
        private void SendCertificate() {
            ByteReader message = this.CreateHandshakeMessage(11);
            if (isTls13) {
                message.Va(pendingState.j == null ? 0 : pendingState.j.Length);
                if (pendingState.j != null) {
                    message.e(pendingState.j);
                }
            }
            if (localCertificate == null) {
                message.Vs(0);
                if (pendingState.Y && pendingState.jti) Log("Client certificate is not specified.");
            } else {
                ByteReader certificates = new ByteReader();
                NativeCertificate[] chain = null;
                try {
                    CertificateList extraCertificates = new CertificateList();
                    if (!StringHelper.AN(this.clientCertificateFile)) {
                        CertStore store = new CertStore();
                        store.g(StringHelper.Ay(this.clientCertificateFile), true, "");
                        CertificateList entries = store.At();
                        for (int index = 0; index < entries.Count; index++) {
                            extraCertificates.Add(new NativeCertificate(((CertificateHolder)entries[index]).Q()));
                        }
                    }
                    chain = localCertificate.GetChain(extraCertificates);
                    // Only a chain not ending in a self-signed certificate is checked against
                    // system and extra certificates; failure is reported through ReportError and
                    // the chain is sent as it is.
                    if (!(chain.Length != 0 && chain[chain.Length - 1].IsSelfSigned())) {
                        System.Collections.Generic.List<NativeCertificate> candidates = new System.Collections.Generic.List<NativeCertificate>();
                        System.Collections.Generic.List<NativeCertificate> systemAuthorities = CertEncoder.LR("/etc/ssl/ca-bundle.pem;/etc/pki/tls/certs/ca-bundle.crt;/etc/ssl/certs/ca-certificates.crt;/etc/pki/tls/cacert.pem", true);
                        for (int index = 0; index < systemAuthorities.Count; index++) candidates.Add(systemAuthorities[index]);
                        for (int index = 0; index < extraCertificates.Count; index++) candidates.Add((NativeCertificate)extraCertificates[index]);
                        System.Collections.Generic.List<NativeCertificate> chainList = new System.Collections.Generic.List<NativeCertificate>();
                        for (int index = 0; index < chain.Length; index++) {
                            chainList.Add(chain[index]);
                        }
                        if (!CertEncoder.Lt(chainList, candidates)) {
                            this.ReportError(279, "Could not get certificate chain for our certificate");
                        }
                    }
                } catch (EngineException) {
                    this.ReportError(279, "Could not get certificate chain for our certificate");
                    chain = new NativeCertificate[]{localCertificate};
                }
                for (int index = 0; chain != null && index < chain.Length; index++) {
                    // A self-signed last certificate in a chain of two or more is not sent.
                    if (index == chain.Length - 1 && index > 0 && chain[index].IsSelfSigned()) {
                        break;
                    }
                    byte[] encoded = chain[index].GetRawData();
                    if (encoded != null && encoded.Length != 0) {
                        certificates.Vs(encoded.Length);
                        certificates.e(encoded);
                        if (isTls13) {
                            certificates.VB(0);
                        }
                    }
                }
                message.Vs(certificates.W());
                message.e(certificates.f(), 0, certificates.W());
                localSignatureScheme = localCertificate.GetSignatureAlgorithm();
            }
            this.SendHandshake(message);
            if (localCertificate != null) Log("Certificate sent to peer");
        }
        private void SendServerKeyExchange() {
            switch (pendingState.jtu.Cipher.C()) {
            case 2:
                // For key exchange code 2 the message is sent only when pendingState.b() holds.
                if (pendingState.b()) {
                    SendRsaServerKeyExchange();
                }
                break;
            case 5:
            case 6:
            case 7:
            case 8:
            case 9:
            case 10:
                SendDhServerKeyExchange();
                break;
            case 11:
            case 12:
            case 15:
                SendEcdhServerKeyExchange();
                break;
            }
        }
        /// <summary>
        /// Ephemeral RSA: a temporary key's modulus and exponent are sent, signed together with
        /// both randoms, and kept in pendingState to decrypt the client's pre-master secret.
        /// </summary>
        private void SendRsaServerKeyExchange() {
            System.Security.Cryptography.RSAParameters parameters = TlsSessionState.a();
            byte[] modulus = TlsSessionState.N(parameters.Modulus);
            byte[] exponent = TlsSessionState.N(parameters.Exponent);
            pendingState.V(parameters);
            ByteReader keyData = new ByteReader(modulus.Length + exponent.Length + 4);
            keyData.VB(modulus.Length);
            keyData.e(modulus);
            keyData.VB(exponent.Length);
            keyData.e(exponent);
            byte[] keyBytes = keyData.I();
            ByteReader message = this.CreateHandshakeMessage(12);
            message.e(keyBytes);
            bool isRsa = pendingState.jtu.Cipher.AC();
            string hashName = isRsa ? "MD5SHA1" : "SHA1";
            // The signature algorithm pair is written only when pendingState.P() holds; jtp 1 or 2
            // upgrades RSA signing to SHA256 or SHA384.
            if (pendingState.P()) {
                string algorithm = "sha1";
                if (isRsa && pendingState.jtp == 1) {
                    algorithm = "sha256";
                    hashName = "SHA256";
                }
                if (isRsa && pendingState.jtp == 2) {
                    algorithm = "sha384";
                    hashName = "SHA384";
                }
                message.e(ParseSignatureAlgorithms(algorithm + (isRsa ? "-rsa" : "-dsa")));
            }
            byte[] signature = SignKeyExchange(keyBytes, hashName);
            message.VB(signature.Length);
            message.e(signature);
            this.SendHandshake(message);
            Log("ServerKeyExchange message with ephemeral RSA keys sent");
            localSignatureScheme = DescribeSignatureScheme(pendingState.jtq, hashName, false);
        }
        /// <summary>
        /// Generates DH parameters of dhKeySize bits, with the suite's AB() flag, and sends prime,
        /// generator and public value with a signature unless At() holds. The exchange is kept in
        /// pendingState for the client's value.
        /// </summary>
        private void SendDhServerKeyExchange() {
            KeyExchangeState2 keyExchange = KeyExchangeState2.U();
            keyExchange.k(pendingState.jtu.Cipher.AB(), dhKeySize, false);
            byte[] prime = TlsSessionState.N(keyExchange.M());
            byte[] generator = keyExchange.J();
            byte[] publicKey = TlsSessionState.N(keyExchange.iq());
            ByteReader keyData = new ByteReader(prime.Length + generator.Length + publicKey.Length + 6);
            keyData.VB(prime.Length);
            keyData.e(prime);
            keyData.VB(generator.Length);
            keyData.e(generator);
            keyData.VB(publicKey.Length);
            keyData.e(publicKey);
            byte[] keyBytes = keyData.I();
            ByteReader message = this.CreateHandshakeMessage(12);
            message.e(keyBytes);
            if (!pendingState.jtu.Cipher.At()) {
                bool isRsa = pendingState.jtu.Cipher.AC();
                string hashName = isRsa ? "MD5SHA1" : "SHA1";
                if (pendingState.P()) {
                    string algorithm = "sha1";
                    if (isRsa && pendingState.jtp == 1) {
                        algorithm = "sha256";
                        hashName = "SHA256";
                    }
                    if (isRsa && pendingState.jtp == 2) {
                        algorithm = "sha384";
                        hashName = "SHA384";
                    }
                    message.e(ParseSignatureAlgorithms(algorithm + (isRsa ? "-rsa" : "-dsa")));
                }
                byte[] signature = SignKeyExchange(keyBytes, hashName);
                message.VB(signature.Length);
                message.e(signature);
                localSignatureScheme = DescribeSignatureScheme(pendingState.jtq, hashName, false);
            }
            pendingState.jtt = keyExchange;
            this.SendHandshake(message);
            Log("ServerKeyExchange message with Diffie-Hellman keys sent");
        }
        /// <summary>
        /// Uses the ECDH exchange set up in ProcessClientHello: named curve type 3, 2-byte curve
        /// id, 1-byte point length and point, then the signature.
        /// </summary>
        private void SendEcdhServerKeyExchange() {
            EcdhKeyExchange2 ecdh = (EcdhKeyExchange2)pendingState.jtt;
            ecdh.y();
            byte[] publicKey = ecdh.iq();
            ByteReader parameters = new ByteReader();
            parameters.Va(3);
            parameters.VB(ecdh.b());
            parameters.Va(publicKey.Length);
            parameters.e(publicKey);
            byte[] parameterBytes = parameters.I();
            ByteReader message = this.CreateHandshakeMessage(12);
            message.e(parameterBytes);
            if (!pendingState.jtu.Cipher.At()) {
                string hashName = "MD5SHA1";
                if (pendingState.P()) {
                    // Hash ids 4, 5 and 2 are SHA256, SHA384 and SHA1; signature id 3 (ECDSA) for
                    // key exchange code 11, 1 (RSA) otherwise.
                    int hashId;
                    if (pendingState.jtp == 1) {
                        hashId = 4;
                        hashName = "sha256";
                    } else if (pendingState.jtp == 2) {
                        hashId = 5;
                        hashName = "sha384";
                    } else {
                        hashId = 2;
                        hashName = "sha1";
                    }
                    int signatureId;
                    if (pendingState.jtu.Cipher.C() == 11) signatureId = 3; else signatureId = 1;
                    message.Va(hashId);
                    message.Va(signatureId);
                }
                byte[] signature = SignKeyExchange(parameterBytes, hashName);
                message.VB(signature.Length);
                message.e(signature);
                localSignatureScheme = DescribeSignatureScheme(pendingState.jtq, hashName, false);
            }
            this.SendHandshake(message);
            Log("ServerKeyExchange message with Elliptic Curve Diffie-Hellman keys sent");
        }
        /// <summary>
        /// Dispatches on the same key exchange codes the server uses, then derives the key block
        /// from the new master secret before ChangeCipherSpec.
        /// </summary>
        private void SendClientKeyExchange() {
            int keyExchange = pendingState.jtv.Cipher.C();
            if (keyExchange == 1 || keyExchange == 2) {
                SendRsaClientKeyExchange();
            } else if (keyExchange >= 11 && keyExchange <= 15) {
                SendEcdhClientKeyExchange();
            } else {
                SendDhClientKeyExchange();
            }
            DeriveKeyBlock(pendingState);
        }
        /// <summary>
        /// RSA key transport: 48 random bytes whose first two are the version we offered, encrypted
        /// with the server key into the message, then turned into the master secret and cleared.
        /// </summary>
        private void SendRsaClientKeyExchange() {
            byte[] preMasterSecret = CryptoFactory.b(48);
            preMasterSecret[0] = (byte)(pendingState.jtk >> 8);
            preMasterSecret[1] = (byte)(pendingState.jtk & 255);
            ByteReader message = this.CreateHandshakeMessage(16);
            pendingState.I(preMasterSecret, message);
            this.SendHandshake(message);
            Log("ClientKeyExchange message with encrypted pre-master-secret sent");
            // Called after SendHandshake so an extended master secret hash includes this message.
            GenerateMasterSecret(preMasterSecret);
            Clear(preMasterSecret);
        }
        /// <summary>
        /// Completes the ECDH exchange, sends our point with a 1-byte length, and derives the
        /// master secret from the shared value.
        /// </summary>
        private void SendEcdhClientKeyExchange() {
            pendingState.jtt.X();
            byte[] publicKey = pendingState.jtt.iq();
            int keyLength = publicKey.Length;
            ByteReader message = this.CreateHandshakeMessage(16);
            message.Va(keyLength);
            message.e(publicKey);
            this.SendHandshake(message);
            Log("ClientKeyExchange message with Elliptic Curve Diffie-Hellman public key sent");
            byte[] secret = pendingState.jtt.iT();
            GenerateMasterSecret(secret);
            Clear(secret);
        }
        private void SendDhClientKeyExchange() {
            pendingState.jtt.X();
            byte[] publicKey = pendingState.jtt.iB();
            ByteReader message = this.CreateHandshakeMessage(16);
            // An odd-length public value loses its first byte before sending. Example: 257 bytes
            // go out as 256.
            if ((publicKey.Length & 1) != 0) {
                message.VB(publicKey.Length - 1);
                message.e(publicKey, 1, publicKey.Length - 1);
            } else {
                message.VB(publicKey.Length);
                message.e(publicKey);
            }
            this.SendHandshake(message);
            Log("ClientKeyExchange message with Diffie-Hellman public key sent");
            byte[] secret = pendingState.jtt.iT();
            GenerateMasterSecret(TlsSessionState.N(secret));
            Clear(secret);
        }
        /// <summary>
        /// Signs the transcript so far with our key. SSL 3.0 uses ComputeSsl3Hash, TLS 1.3
        /// pendingState.P(messages, true), and others hash according to key algorithm id 1 or SHA1.
        /// The scheme goes first: hash-signature pair when P() holds, our TLS 1.3 scheme when I()
        /// holds. Nothing is sent without a certificate.
        /// </summary>
        private void SendCertificateVerify() {
            if (localCertificate != null) {
                ByteReader message = this.CreateHandshakeMessage(15);
                byte[] messages = GetHandshakeMessages();
                LogHexDump("Calc certificate verify, hsMessages:", messages);
                byte[] toSign = null;
                if (pendingState.h()) {
                    toSign = this.ComputeSsl3Hash((byte[])null, pendingState.jtm, messages);
                } else {
                    if (pendingState.I()) {
                        toSign = pendingState.P(messages, true);
                    } else {
                        toSign = pendingState.jtq.GetKeyAlgorithmId() == 1 ? pendingState.k(messages) : CryptoFactory.D("SHA1").ComputeHash(messages);
                    }
                }
                LogHexDump("Calc certificate verify, toVerify:", toSign);
                byte[] signature = pendingState.W(toSign);
                LogHexDump("Calc certificate verify, signature:", signature);
                if (pendingState.P()) {
                    bool isRsa = pendingState.jtq.GetKeyAlgorithmId() == 1;
                    string algorithm = "sha1";
                    if (isRsa && pendingState.jtp == 1) algorithm = "sha256";
                    if (isRsa && pendingState.jtp == 2) algorithm = "sha384";
                    message.e(ParseSignatureAlgorithms(algorithm + (isRsa ? "-rsa" : "-dsa")));
                    localSignatureScheme = DescribeSignatureScheme(pendingState.jtq, algorithm, false);
                } else if (pendingState.I()) {
                    message.VB(pendingState.jub);
                }
                message.VB(signature.Length);
                message.e(signature);
                this.SendHandshake(message);
            }
        }
        /// <summary>
        /// Computes Finished verify data: the SSL 3.0 hash over transcript, sender label and master
        /// secret; in TLS 1.3 the transcript hash through the finished key of the direction;
        /// otherwise currentState.h over master secret, label and transcript hash.
        /// </summary>
        private byte[] ComputeVerifyData(TlsSessionState state, byte[] label, bool sending) {
            byte[] masterSecret = state.jtm;
            byte[] messages = GetHandshakeMessages();
            LogHexDump("masterSecret", masterSecret);
            LogHexDump("data for hsMessages", messages);
            if (state.h()) {
                return this.ComputeSsl3Hash(label, masterSecret, messages);
            } else if (state.I()) {
                byte[] transcriptHash = state.k(messages);
                LogHexDump("hash", transcriptHash);
                CipherSuiteNames suite = state.a(sending);
                LogHexDump("cipher hmac base key", suite.AW());
                return suite.C(transcriptHash);
            } else {
                byte[] transcriptHash = state.k(messages);
                CipherSuiteNames suite = state.jtv.Cipher;
                if (suite == null) suite = state.jtu.Cipher;
                return currentState.h(masterSecret, label, transcriptHash, suite.Ah());
            }
        }
        /// <summary>
        /// SSL 3.0 style hash: inner MD5 and SHA1 over transcript, optional sender and master
        /// secret with the suite pads, outer hashes over master secret, second pad and inner
        /// result, and the two results joined, MD5 first.
        /// </summary>
        private byte[] ComputeSsl3Hash(byte[] sender, byte[] masterSecret, byte[] messages) {
            System.Security.Cryptography.HashAlgorithm md5 = CryptoFactory.D("MD5");
            System.Security.Cryptography.HashAlgorithm sha1 = CryptoFactory.D("SHA1");
            ByteReader data = new ByteReader();
            data.e(messages);
            if (sender != null) {
                data.e(sender);
            }
            data.e(masterSecret);
            byte[] md5Hash = HashConcat(md5, masterSecret, CipherSuiteNames.s, HashConcat(md5, data.I(), CipherSuiteNames.B));
            byte[] sha1Hash = HashConcat(sha1, masterSecret, CipherSuiteNames.p, HashConcat(sha1, data.I(), CipherSuiteNames.juq));
            return CertPolicyResult.k(md5Hash, sha1Hash);
        }
        /// <summary>
        /// Stores the master secret, TLS or SSL 3.0 form according to pendingState.e(), and writes
        /// a CLIENT_RANDOM key log line when configured.
        /// </summary>
        private void GenerateMasterSecret(byte[] preMasterSecret) {
            LogHexDump("pre-master-secret", preMasterSecret);
            pendingState.jtm = pendingState.e() ? DeriveTlsMasterSecret(preMasterSecret) : DeriveSsl3MasterSecret(preMasterSecret);
            if (keyLogFile.Length > 0) WriteKeyLog("CLIENT_RANDOM", pendingState.jtn, pendingState.jtm);
            LogHexDump("master-secret", pendingState.jtm);
            Log("Master Secret Key generated");
        }
        /// <summary>
        /// Extended master secret hashes the transcript so far, which at this point ends with
        /// ClientKeyExchange; otherwise the seed is the label, client random and server random.
        /// Both give 48 bytes.
        /// </summary>
        private byte[] DeriveTlsMasterSecret(byte[] preMasterSecret) {
            if (extendedMasterSecret) {
                byte[] sessionHash = ICharsetProvider.izg;
                Log("Use extended master secret");
                byte[] messages = GetHandshakeMessages();
                sessionHash = pendingState.k(messages);
                byte[] seed = CertPolicyResult.h(CertPolicyResult.L, sessionHash, ICharsetProvider.izg);
                LogHexDump("calc Session hash, hsMessages", messages);
                LogHexDump("seed", seed);
                return pendingState.e(preMasterSecret, seed, 48);
            } else {
                byte[] label = CertPolicyResult.W;
                byte[] clientRandom = pendingState.jtn;
                LogHexDump("client-random", clientRandom);
                byte[] serverRandom = pendingState.i;
                LogHexDump("server-random", serverRandom);
                byte[] seed = CertPolicyResult.h(label, clientRandom, serverRandom);
                return pendingState.e(preMasterSecret, seed, 48);
            }
        }
        /// <summary>
        /// SSL 3.0 form: seed is client random then server random, 48 bytes out.
        /// </summary>
        private byte[] DeriveSsl3MasterSecret(byte[] preMasterSecret) {
            byte[] clientRandom = pendingState.jtn;
            LogHexDump("client-random", clientRandom);
            byte[] serverRandom = pendingState.i;
            LogHexDump("server-random", serverRandom);
            byte[] seed = CertPolicyResult.k(clientRandom, serverRandom);
            return pendingState.e(preMasterSecret, seed, 48);
        }
        /// <summary>
        /// Hashes the inputs in order without joining them into one array; Initialize resets the
        /// shared algorithm object between uses.
        /// </summary>
        private byte[] HashConcat(System.Security.Cryptography.HashAlgorithm hash, byte[] first, byte[] second) {
            hash.Initialize();
            hash.TransformBlock(first, 0, first.Length, first, 0);
            hash.TransformFinalBlock(second, 0, second.Length);
            return CryptoFactory.U(hash);
        }
        private byte[] HashConcat(System.Security.Cryptography.HashAlgorithm hash, byte[] first, byte[] second, byte[] third) {
            hash.Initialize();
            hash.TransformBlock(first, 0, first.Length, first, 0);
            hash.TransformBlock(second, 0, second.Length, second, 0);
            hash.TransformFinalBlock(third, 0, third.Length);
            return CryptoFactory.U(hash);
        }
        /// <summary>
        /// Makes a fresh state for a handshake: cipher setting, role, initial version 769 and our
        /// certificate. It inherits session ID, peer certificate and master secret from
        /// currentState, then from a valid saved session for this server name. Our random is 4
        /// bytes of Unix time in seconds plus 28 random bytes.
        /// </summary>
        private TlsSessionState CreateSessionState() {
            TlsSessionState state = new TlsSessionState();
            state.jtu.SetCipherEnabled(encryptionEnabled);
            state.jtv.SetCipherEnabled(encryptionEnabled);
            state.Y = this.isClient;
            state.jtj = 769;
            state.jtq = localCertificate;
            if (currentState != null) {
                state.jtl = currentState.jtl;
                state.jto = currentState.jto;
                state.jtm = currentState.jtm;
            }
            if (this.session != null && this.session.IsValid()) {
                if (allowResume && this.session.MatchesName(this.serverName)) {
                    state.jtl = this.session.GetKey();
                    state.jtm = this.session.GetValue();
                    Log("Resuming previous SSL session.");
                }
            }
            ByteReader random = new ByteReader();
            random.Vm(StreamUtil.CurrentUnixMilliseconds() / 1000L);
            random.VT(28);
            // A client fills the client random, a server the server random; the other arrives in
            // the peer's hello.
            if (this.isClient) {
                state.jtn = random.I();
            } else {
                state.i = random.I();
            }
            return state;
        }
        /// <summary>
        /// Derives record keys from the master secret with seed server random then client random.
        /// AEAD suites take 2 × (P() + 4) bytes: two keys and two 4-byte IVs. Example: 16-byte keys
        /// → 40 bytes. Others take 256 bytes and read MAC keys, keys and IVs in that order; when
        /// AB() holds keys and IVs are derived again from the client-first seed.
        /// </summary>
        private void DeriveKeyBlock(TlsSessionState state) {
            byte[] masterSecret = state.jtm;
            CipherSuiteNames suite = state.jtu.Cipher;
            byte[] label = state.h() ? ICharsetProvider.izg : CertPolicyResult.jvo;
            byte[] seed = CertPolicyResult.k(state.i, state.jtn);
            if (suite.AR()) {
                byte[] keyBlock = state.h(masterSecret, label, seed, 2 * (suite.P() + 4));
                LogHexDump("Key Block", keyBlock);
                ByteReader reader = new ByteReader(keyBlock);
                byte[] clientKey = reader.VR(suite.P());
                byte[] serverKey = reader.VR(suite.P());
                byte[] clientIv = reader.VR(4);
                byte[] serverIv = reader.VR(4);
                state.h(clientKey, ICharsetProvider.izg);
                state.e(serverKey, ICharsetProvider.izg);
                state.k(clientIv, serverIv);
            } else {
                byte[] keyBlock = state.h(masterSecret, label, seed, 256);
                LogHexDump("Key Block", keyBlock);
                ByteReader reader = new ByteReader(keyBlock);
                byte[] clientMacKey = reader.VR(suite.I());
                LogHexDump("Client MAC Key", clientMacKey);
                byte[] serverMacKey = reader.VR(suite.I());
                LogHexDump("Server MAC Key", serverMacKey);
                byte[] clientKey = reader.VR(suite.P());
                byte[] serverKey = reader.VR(suite.P());
                if (suite.AB()) {
                    seed = CertPolicyResult.k(state.jtn, state.i);
                    clientKey = state.h(clientKey, CertPolicyResult.U, seed, suite.y());
                    serverKey = state.h(serverKey, CertPolicyResult.G, seed, suite.y());
                    reader = new ByteReader(state.h(ICharsetProvider.izg, CertPolicyResult.jvp, seed, 2 * suite.t()));
                }
                byte[] clientIv = reader.VR(suite.t());
                byte[] serverIv = reader.VR(suite.t());
                LogHexDump("Client Encryption Key", clientKey);
                LogHexDump("Server Encryption Key", serverKey);
                LogHexDump("Client IV", clientIv);
                LogHexDump("server IV", serverIv);
                state.U(clientMacKey, serverMacKey);
                state.h(clientKey, clientIv);
                state.e(serverKey, serverIv);
            }
        }
        /// <summary>
        /// A version counts as enabled through its own flag; with TLS 1.3 enabled, 771 and the TLS
        /// 1.3 versions also pass.
        /// </summary>
        private bool IsVersionEnabled(short version) {
            if (version == 768 && IsSsl3Enabled()) return true; else if (version == 769 && this.IsTls10Enabled()) return true; else if (version == 770 && IsTls11Enabled()) return true; else if (version == 771 && IsTls12Enabled()) return true; else if (IsTls13Enabled()) {
                return TlsSessionState.Q(version) || version == 771;
            } else return false;
        }
        /// <summary>
        /// Validates the peer certificate and chain through CertEncoder, then for a client adds the
        /// TLS 1.2 signature algorithm check and the host name check unless validationFlags' top
        /// bit is set. A status of 280 is fatal immediately; any other failure is reported, then
        /// the certificate callback decides, and a rejection sends alert 46 and throws.
        /// </summary>
        private bool VerifyPeerCertificate(NativeCertificate certificate, CertificateList chain) {
            string[] warning = new string[1];
            string[] message = new string[1];
            string pem = "";
            // The chain is handed over as concatenated PEM text, one block per certificate.
            for (int index = 0; index < chain.Count; index++) {
                pem = pem + StringHelper.AI(StringHelper.D((byte[])chain[index], "CERTIFICATE")) + "\r\n";
            }
            int checkFlags = sessionOptions.GetFlags();
            uint status = CertEncoder.a(certificate, pem, trustedCertificatesPath, sessionOptions.ExpectedHash, ocspUrl, validationFlags, warning, message, checkFlags, verifyChain, "");
            if (status == CertPolicyResult.F && this.isClient && pendingState.P()) {
                status = CertEncoder.U(tls12SignatureAlgorithms, certificate, message);
            }
            if (status == CertPolicyResult.F && this.isClient && (validationFlags & 2147483648L) == 0L) {
                status = CertEncoder.z(this.serverName, certificate, message);
            }
            if (checkFlags != 0 && status == CertPolicyResult.F) Log("OCSP/CRL check OK.");
            if (!StringHelper.AN(warning[0])) {
                this.ReportError(280, warning[0]);
            }
            if (status == 280u) {
                Log(message[0]);
                throw new EngineException(280, message[0]);
            }
            string peer = this.isClient ? "Server" : "Client";
            if (status != CertPolicyResult.F) {
                string error = "Error verifying " + peer + " certificate: " + StringHelper.Tw(status, 4, true) + " " + message[0];
                Log(error);
                this.ReportError(280, error);
            }
            bool accepted = false;
            if (this.isClient) accepted = RaiseServerCertificate(StringHelper.Ay(pem), certificate, status, message[0]); else accepted = this.RaiseClientCertificate(StringHelper.Ay(pem), certificate, status, message[0]);
            if (!accepted) {
                SendAlert(2, 46);
                Log(peer + " certificate verification failed. Aborting connection...");
                throw new EngineException(280, peer + " certificate verification failed. Connection aborted.");
            }
            return accepted;
        }
        /// <summary>
        /// Adds the MAC for an outgoing record using the write-side state.
        /// </summary>
        private void AppendMac(byte[] data, ByteReader output, long sequence, byte contentType) {
            byte[] mac = ComputeMac(currentState.jtv, data, 0, data.Length, sequence, contentType);
            output.e(mac);
        }
        /// <summary>
        /// Picks TLS or SSL 3.0 MAC form by currentState.e().
        /// </summary>
        private byte[] ComputeMac(RecordProtocol protocol, byte[] data, int offset, int length, long sequence, byte contentType) {
            if (currentState.e()) {
                return this.ComputeTlsMac(protocol, data, offset, length, sequence, contentType);
            } else {
                return ComputeSsl3Mac(protocol, data, offset, length, sequence, contentType);
            }
        }
        /// <summary>
        /// TLS MAC input: 8-byte sequence, type, current version, 2-byte length and data, 13 header
        /// bytes in all.
        /// </summary>
        private byte[] ComputeTlsMac(RecordProtocol protocol, byte[] data, int offset, int length, long sequence, byte contentType) {
            ByteReader input = new ByteReader(13 + length);
            input.Vu(sequence);
            input.VV(contentType);
            input.Vi(currentState.jtj);
            input.VB(length);
            input.e(data, offset, length);
            return protocol.Cipher.C(input.I());
        }
        /// <summary>
        /// SSL 3.0 MAC: inner hash over MAC key, first pad, sequence, type, length and data; outer
        /// hash over MAC key, second pad and inner hash. Unlike TLS, no version is included.
        /// </summary>
        private byte[] ComputeSsl3Mac(RecordProtocol protocol, byte[] data, int offset, int length, long sequence, byte contentType) {
            CipherSuiteNames suite = protocol.Cipher;
            byte[] macKey = suite.AW();
            byte[] innerPad = suite.Ao();
            ByteReader input = new ByteReader(macKey.Length + 8 + 1 + 2 + length + innerPad.Length);
            input.e(macKey);
            input.e(innerPad);
            input.Vu(sequence);
            input.VV(contentType);
            input.VB(length);
            input.e(data, offset, length);
            string hashName = suite.AV();
            byte[] innerHash = Hash(hashName, input.I());
            byte[] outer = CertPolicyResult.h(macKey, suite.AS(), innerHash);
            return Hash(hashName, outer);
        }
        private static byte[] Hash(string hashName, byte[] data) {
            System.Security.Cryptography.HashAlgorithm hash = CryptoFactory.D(hashName);
            return hash.ComputeHash(data);
        }
        /// <summary>
        /// Checks the server's signature over client random, server random and parameters, using
        /// the hash from CreateHash; the signature follows the parameters as a 2-byte length and
        /// bytes. On failure a level-1 alert 40 is sent and the handshake aborts.
        /// </summary>
        private void VerifyKeyExchangeSignature(byte[] parameters, ByteReader record, string hashName, bool pss) {
            byte[] signed = CertPolicyResult.h(pendingState.jtn, pendingState.i, parameters);
            System.Security.Cryptography.HashAlgorithm hash = CreateHash(hashName);
            signed = hash.ComputeHash(signed);
            byte[] signature = record.VR(record.C());
            if (!pendingState.e(signed, signature, hashName, pss)) {
                SendAlert(1, 40);
                throw new EngineException(276, "Failed to verify key exchange signature");
            }
        }
        /// <summary>
        /// Server mirror of VerifyKeyExchangeSignature over the same randoms and parameters.
        /// </summary>
        private byte[] SignKeyExchange(byte[] parameters, string hashName) {
            byte[] signed = CertPolicyResult.h(pendingState.jtn, pendingState.i, parameters);
            signed = CreateHash(hashName).ComputeHash(signed);
            return pendingState.W(signed);
        }
        /// <summary>
        /// Example: a public key algorithm "RSA" with "sha256" and pss gives "RSA_SHA256_PSS";
        /// without a certificate the result is empty.
        /// </summary>
        private string DescribeSignatureScheme(NativeCertificate certificate, string hashName, bool pss) {
            if (certificate == null) return ""; else return certificate.GetPublicKeyAlgorithm() + "_" + hashName.ToUpper(System.Globalization.CultureInfo.InvariantCulture) + (pss ? "_PSS" : "");
        }
        /// <summary>
        /// 32 random bytes, the longest session ID TLS allows.
        /// </summary>
        private byte[] GenerateSessionId() {
            return CryptoFactory.b(32);
        }
        private void Clear(byte[] data) {
            for (int index = 0; index < data.Length; index++) {
                data[index] = 0;
            }
        }
        /// <summary>
        /// Without a cache the session is not stored and resumption by ID cannot happen.
        /// </summary>
        private void CacheSession(CacheEntry entry) {
            if (sessionCache != null) {
                sessionCache.Add(entry);
            }
        }
        private CacheEntry FindCachedSession(byte[] sessionId) {
            if (sessionCache != null) {
                return sessionCache.Find(sessionId);
            } else return null;
        }
        /// <summary>
        /// TLS 1.3 still yields 771 because the hello's legacy version field stays there and TLS
        /// 1.3 is negotiated through supported_versions.
        /// </summary>
        private short GetHighestVersion() {
            if (IsTls12Enabled() || IsTls13Enabled()) {
                return 771;
            } else if (IsTls11Enabled()) {
                return 770;
            } else if (this.IsTls10Enabled()) {
                return 769;
            } else throw new EngineException(278, "No supported protocol versions enabled");
        }
        private string GetVersionName(short version) {
            switch (version) {
            case 768:
                return "SSL3.0";
            case 769:
                return "TLS1.0";
            case 770:
                return "TLS1.1";
            case 771:
                return "TLS1.2";
            case 772:
                return "TLS1.3";
            default:
                return "Unknown SSL/TLS version";
            }
        }
        /// <summary>
        /// Takes the first version in the client's list that we enable. The list's order decides,
        /// not our preference. No match sends handshake_failure and names the requested versions in
        /// the error.
        /// </summary>
        private short NegotiateVersion(ClientHello hello) {
            if (hello.ProtocolVersion < 768) {
                throw new EngineException(278, "SSL 2.0 not supported");
            }
            int[] versions = hello.GetSupportedVersions();
            string requested = "";
            for (int index = 0; index < versions.Length; index++) {
                int version = versions[index];
                bool supported = (version == 772 && IsTls13Enabled()) || (version == 771 && IsTls12Enabled()) || (version == 770 && IsTls11Enabled()) || (version == 769 && this.IsTls10Enabled()) || (version == 768 && IsSsl3Enabled());
                if (supported) {
                    return (short)version;
                }
                if (requested.Length > 0) requested += ",";
                requested += GetVersionName((short)version);
            }
            SendAlert(2, 40);
            throw new EngineException(276, "Negotiate SSL version failed: client wants " + requested);
        }
        /// <summary>
        /// Resumption needs it allowed, a saved session and that entry still valid.
        /// </summary>
        private bool CanResume() {
            return allowResume && this.session != null && this.session.IsValid();
        }
        /// <summary>
        /// Builds a throwaway TLS 1.3 state for the ticket's suite, fills pskBinder with a zero
        /// placeholder of hash length so the hello has its final size, builds it, and replaces the
        /// placeholder with the computed binder. The ticket's secret and nonce are kept for
        /// DeriveHandshakeSecrets.
        /// </summary>
        private void ComputePskBinder() {
            try {
                TlsSessionState state = new TlsSessionState();
                state.jtj = 772;
                state.jtu.CreateCipher(this.session.GetFlags());
                state.M();
                CipherSuiteNames suite = state.jtu.Cipher;
                pskBinder = new byte[suite.I()];
                ticketAge = this.session.GetAge();
                ByteReader hello = BuildClientHello();
                SetHandshakeLength(hello);
                pskBinder = CalculatePskBinder(hello.I(), suite, this.session.GetValue(), this.session.GetExtraData());
                resumptionNonce = this.session.GetExtraData();
                resumptionSecret = this.session.GetValue();
            } catch (System.Exception ex) {
                throw new EngineException(ex);
            }
        }
        /// <summary>
        /// Computes a PSK binder over the ClientHello minus its trailing binders list. The PSK
        /// comes from secret and nonce, the early secret from a zero-filled array and the PSK, and
        /// the binder key from that and the empty-input hash; its finished key keys an HMAC over
        /// the hash of the truncated hello.
        /// </summary>
        private byte[] CalculatePskBinder(byte[] clientHello, CipherSuiteNames suite, byte[] secret, byte[] nonce) {
            LogHexDump("CalcPSKBinder ClientHello", clientHello);
            LogHexDump("CalcPSKBinder Cipher", StringHelper.Ay(suite.V()));
            LogHexDump("CalcPSKBinder ResumptionSecret", secret);
            LogHexDump("CalcPSKBinder Nonce", nonce);
            // Removes 3 + hash length bytes, the binders list length, the binder length and the
            // binder. Example: SHA256 → 35 bytes.
            ByteReader truncated = new ByteReader(clientHello, 0, clientHello.Length - (3 + suite.I()));
            byte[] psk = CipherSuiteNames.y(suite.Af(), secret, CertPolicyResult.Z, nonce, suite.I(), CertPolicyResult.WL);
            byte[] earlySecret = CipherSuiteNames.L(suite.Af(), new byte[suite.I()], psk);
            byte[] binderKey = CipherSuiteNames.TA(suite.Af(), earlySecret, CertPolicyResult.Wq, Hash(suite.AV(), ICharsetProvider.izg), CertPolicyResult.WL);
            byte[] transcriptHash = Hash(suite.AV(), truncated.I());
            byte[] finishedKey = CipherSuiteNames.y(suite.Af(), binderKey, CertPolicyResult.m, ICharsetProvider.izg, suite.I(), CertPolicyResult.WL);
            CryptoDispatcher hmac = new CryptoDispatcher();
            hmac.CreateHmacProvider(CipherSuiteNames.o(suite.Af()), finishedKey);
            hmac.AppendHmacData(transcriptHash, true);
            return hmac.GetHmacValue();
        }
        /// <summary>
        /// Reads identities (ticket, 4-byte age) and binders, which must pair up. The first ticket
        /// that decrypts, is no older than 604800 by StringHelper.e(), and has a matching binder
        /// wins; its index is returned through selectedIndex and its secret as the result.
        /// Otherwise -1 and an empty secret.
        /// </summary>
        private byte[] FindPreSharedKey(byte[] extension, byte[] clientHello, int[] selectedIndex) {
            try {
                CertificateList identities = new CertificateList();
                CertificateList ages = new CertificateList();
                CertificateList binders = new CertificateList();
                ByteReader reader = new ByteReader(extension);
                int remaining = reader.C();
                while (remaining > 0) {
                    int identityLength = reader.C();
                    identities.Add(reader.VR(identityLength));
                    ages.Add(reader.N());
                    remaining -= 2 + identityLength + 4;
                }
                remaining = reader.C();
                while (remaining > 0) {
                    int binderLength = reader.t();
                    binders.Add(reader.VR(binderLength));
                    remaining -= 1 + binderLength;
                }
                if (identities.Count != binders.Count) {
                    throw new EngineException(276, "Invalid Pre-Shared Key extension");
                }
                for (int index = 0; index < identities.Count; index++) {
                    int[] cipherSuite = new int[1];
                    long[] issued = new long[1];
                    byte[] secret = ICharsetProvider.izg;
                    // A ticket that fails its MAC or cannot be read is skipped rather than ending
                    // the handshake.
                    try {
                        secret = DecryptTicket((byte[])identities[index], cipherSuite, issued);
                    } catch (System.Exception) {
                        continue;
                    }
                    if (StringHelper.e() - issued[0] > 604800L) {
                        continue;
                    }
                    TlsSessionState state = new TlsSessionState();
                    state.jtj = 772;
                    state.jtu.CreateCipher(cipherSuite[0]);
                    state.M();
                    CipherSuiteNames suite = state.jtu.Cipher;
                    // The binder is checked with an empty nonce, matching the empty nonce in our
                    // NewSessionTicket.
                    byte[] binder = CalculatePskBinder(clientHello, suite, secret, new byte[0]);
                    if (StringHelper.M(binder, (byte[])binders[index])) {
                        selectedIndex[0] = index;
                        return secret;
                    }
                }
            } catch (System.Exception ex) {
                throw new EngineException(ex);
            }
            selectedIndex[0] = -1;
            return ICharsetProvider.izg;
        }
        /// <summary>
        /// Ticket layout: the 16-byte text "TLS13 Ticket Key", a random 16-byte IV, a 2-byte
        /// length, the encrypted payload (772, suite, secret length, secret, issue time), and an
        /// HMAC-SHA256 over everything before it. ticketKey's first 16 bytes encrypt, the last 16
        /// authenticate.
        /// </summary>
        private byte[] CreateTicket(int cipherSuite, byte[] secret, long issued) {
            byte[] encryptionKey = StringHelper.TR(ticketKey, 0, 16);
            byte[] macKey = StringHelper.TR(ticketKey, 16, 16);
            byte[] iv = CryptoDispatcher.GenerateRandomBytes(16);
            ByteReader plain = new ByteReader();
            plain.VB(772);
            plain.VB(cipherSuite);
            plain.VB(secret.Length);
            plain.e(secret);
            plain.Vm(issued);
            CryptoDispatcher cipher = new CryptoDispatcher();
            cipher.CreateSymmetricProvider("AES", encryptionKey, iv, false, CounterMode, System.Security.Cryptography.PaddingMode.None);
            byte[] encrypted = cipher.DecryptBlocks(plain.I(), 0, plain.W(), true);
            ByteReader ticket = new ByteReader();
            ticket.e(StringHelper.Ay("TLS13 Ticket Key"));
            ticket.e(iv);
            ticket.VB(encrypted.Length);
            ticket.e(encrypted);
            CryptoDispatcher hmac = new CryptoDispatcher();
            hmac.CreateHmacProvider("HMACSHA256", macKey);
            hmac.AppendHmacData(ticket.I(), true);
            ticket.e(hmac.GetHmacValue());
            return ticket.I();
        }
        /// <summary>
        /// Reverses CreateTicket: checks the HMAC over the first 34 + payload bytes (16 text, 16
        /// IV, 2 length) against the next 32, throws on mismatch, then decrypts and returns the
        /// secret with suite and issue time through the arrays.
        /// </summary>
        private byte[] DecryptTicket(byte[] ticket, int[] cipherSuite, long[] issued) {
            byte[] encryptionKey = StringHelper.TR(ticketKey, 0, 16);
            byte[] macKey = StringHelper.TR(ticketKey, 16, 16);
            ByteReader reader = new ByteReader(ticket, 0, ticket.Length);
            reader.VR(16);
            byte[] iv = reader.VR(16);
            byte[] encrypted = reader.VR(reader.C());
            byte[] mac = reader.VR(32);
            byte[] macInput = StringHelper.TR(ticket, 0, 34 + encrypted.Length);
            CryptoDispatcher hmac = new CryptoDispatcher();
            hmac.CreateHmacProvider("HMACSHA256", macKey);
            hmac.AppendHmacData(macInput, true);
            if (!StringHelper.M(hmac.GetHmacValue(), mac)) {
                throw new EngineException("Invalid ticket mac");
            }
            CryptoDispatcher cipher = new CryptoDispatcher();
            cipher.CreateSymmetricProvider("AES", encryptionKey, iv, false, CounterMode, System.Security.Cryptography.PaddingMode.None);
            byte[] plain = cipher.DecryptBlocks(encrypted, 0, encrypted.Length, true);
            reader = new ByteReader(plain);
            reader.C();
            cipherSuite[0] = reader.C();
            byte[] secret = reader.VR(reader.C());
            issued[0] = reader.N();
            return secret;
        }
        /// <summary>
        /// Appends one line: label, space, hex client random, space, hex secret, newline; the file
        /// is created when missing and opened with shared read-write access.
        /// </summary>
        private void WriteKeyLog(string label, byte[] clientRandom, byte[] secret) {
            if (!System.IO.File.Exists(keyLogFile)) System.IO.File.Create(keyLogFile).Close();
            System.IO.FileStream file = System.IO.File.Open(keyLogFile, System.IO.FileMode.Append, System.IO.FileAccess.Write, System.IO.FileShare.ReadWrite);
            file.Write(StringHelper.Ay(label), 0, label.Length);
            file.WriteByte((byte)32);
            file.Write(StringHelper.Au(clientRandom), 0, 2 * clientRandom.Length);
            file.WriteByte((byte)32);
            file.Write(StringHelper.Au(secret), 0, 2 * secret.Length);
            file.WriteByte((byte)10);
            file.Close();
        }
        /// <summary>
        /// Returns false for null, empty, and text that parses as an IP address, and true for
        /// anything else; BuildClientHelloExtensions sends server_name only on true.
        /// </summary>
        internal static bool IsIpAddress(string host) {
            if (host == null || host.Length == 0) {
                return false;
            } else {
                try {
                    System.Net.IPAddress.Parse(host);
                    return false;
                } catch {
                    return true;
                }
            }
        }
        /// <summary>
        /// Turns "hash-signature" pairs into 2-byte codes. Example: "sha256-rsa,sha1-dsa" gives
        /// 4,1,2,2. Unknown names or entries without exactly two parts are skipped silently.
        /// </summary>
        internal static byte[] ParseSignatureAlgorithms(string algorithms) {
            string[] entries = StringHelper.f(algorithms, ",", true, true);
            BufferUtil output = new BufferUtil();
            for (int index = 0; index < entries.Length; index++) {
                string[] parts = StringHelper.f(entries[index], "-", true, true);
                if (parts.Length == 2) {
                    int hashId = -1;
                    int signatureId = -1;
                    string hash = parts[0].Trim().ToLower(System.Globalization.CultureInfo.InvariantCulture);
                    string signature = parts[1].Trim().ToLower(System.Globalization.CultureInfo.InvariantCulture);
                    if (hash.Equals("none")) hashId = 0; else if (hash.Equals("md5")) hashId = 1; else if (hash.Equals("sha1")) hashId = 2; else if (hash.Equals("sha224")) hashId = 3; else if (hash.Equals("sha256")) hashId = 4; else if (hash.Equals("sha384")) hashId = 5; else if (hash.Equals("sha512")) hashId = 6; else if (hash.Equals("all")) hashId = 255;
                    if (signature.Equals("anonymous")) signatureId = 0; else if (signature.Equals("rsa")) signatureId = 1; else if (signature.Equals("dsa")) signatureId = 2; else if (signature.Equals("ecdsa")) signatureId = 3; else if (signature.Equals("all")) signatureId = 255;
                    if (hashId >= 0 && signatureId >= 0) {
                        output.Q(new byte[]{(byte)hashId, (byte)signatureId});
                    }
                }
            }
            return output.f();
        }
        /// <summary>
        /// Takes the high byte of a 2-byte scheme as the hash id. Example: 1025 (0x0401) → 4 →
        /// SHA256. Ids outside 1 to 6, as in PSS schemes, give an empty string.
        /// </summary>
        internal static string GetHashNameFromSignature(int scheme) {
            int hash = (scheme & 65280) >> 8;
            if (hash == 0) return ""; else if (hash == 1) return "MD5"; else if (hash == 2) return "SHA1"; else if (hash == 3) return "SHA224"; else if (hash == 4) return "SHA256"; else if (hash == 5) return "SHA384"; else if (hash == 6) return "SHA512"; else return "";
        }
        internal static string FormatCipherSuites(int[] suites) {
            StringAccumulator text = new StringAccumulator();
            text.ci("Cipher Suites:\r\n    ");
            for (int index = 0; index < suites.Length; index++) {
                if (index > 0) text.ci(";\r\n    ");
                text.ci(CipherSuiteNames.e(suites[index]));
            }
            return text.U();
        }
        /// <summary>
        /// Any value that TlsSessionState.Q accepts, other than the four listed, is reported as
        /// TLS1.3.
        /// </summary>
        internal static string FormatSelectedVersion(int version) {
            StringAccumulator text = new StringAccumulator();
            text.ci("Selected TLS Version: ");
            switch (version) {
            case 771:
                text.ci("TLS1.2");
                break;
            case 770:
                text.ci("TLS1.1");
                break;
            case 769:
                text.ci("TLS1.0");
                break;
            case 768:
                text.ci("SSL3.0");
                break;
            default:
                if (TlsSessionState.Q((short)(version & 65535))) {
                    text.ci("TLS1.3");
                } else {
                    text.ci("Unknown (" + version.ToString() + ")");
                }
                break;
            }
            return text.U();
        }
        internal string FormatEnabledVersions() {
            StringAccumulator text = new StringAccumulator();
            text.ci("Enabling TLS versions: ");
            if (IsTls13Enabled()) text.ci("TLS1.3 ");
            if (IsTls12Enabled()) text.ci("TLS1.2 ");
            if (IsTls11Enabled()) text.ci("TLS1.1 ");
            if (this.IsTls10Enabled()) text.ci("TLS1.0 ");
            if (IsSsl3Enabled()) text.ci("SSL3.0");
            return text.U();
        }
        internal void LogDebug(string message) {
            if (!debugTrace) return;
            Log("==" + message);
        }
        /// <summary>
        /// Formats 16 bytes per line, each as two hex digits and a space, followed by the printable
        /// ASCII of those bytes with others shown as dots; the last partial line is padded so its
        /// text column lines up.
        /// </summary>
        internal void LogHexDump(string title, byte[] data) {
            if (!debugTrace) return;
            string dump = "==" + title + "==(" + data.Length.ToString() + " bytes)\r\n";
            string digits = "0123456789ABCDEF";
            string printable = "";
            for (int index = 0; index < data.Length; index++) {
                dump = string.Concat(dump, digits[(data[index] & 255) >> 4].ToString(), digits[data[index] & 15].ToString(), " ");
                if (data[index] < 32 || data[index] > 126) {
                    printable += ".";
                } else {
                    printable += ((char)data[index]).ToString();
                }
                if ((index + 1) % 16 == 0) {
                    dump = dump + "    " + printable + "\r\n";
                    printable = "";
                }
            }
            if (printable.Length > 0) {
                for (int index = 0; index < 16 - printable.Length; index++) dump += "   ";
                dump = dump + "    " + printable;
            }
            Log(dump);
        }
        /// <summary>
        /// Dumps one record with a description from its content type and, for handshake records,
        /// the message type at offset 5. When an encrypted copy exists its bytes are dumped first
        /// and the size shown is the encrypted one.
        /// </summary>
        internal void LogRecord(ByteReader record, ByteReader encrypted, bool outgoing) {
            if (!recordTrace) return;
            byte[] plain = record.I();
            byte[] raw = encrypted != null ? encrypted.I() : ICharsetProvider.izg;
            HexDumpBuilder output = new HexDumpBuilder();
            HexDumpBuilder description = new HexDumpBuilder();
            int contentType = plain[0];
            if (contentType == 22) {
                int messageType = plain[5];
                switch (messageType) {
                case 1:
                    description.S("Handshake Protocol: Client Hello");
                    break;
                case 2:
                    description.S("Handshake Protocol: Server Hello");
                    break;
                case 11:
                    description.S("Handshake Protocol: Certificate");
                    break;
                case 12:
                    description.S("Handshake Protocol: Server Key Exchange");
                    break;
                case 13:
                    description.S("Handshake Protocol: Certificate Request");
                    break;
                case 15:
                    description.S("Handshake Protocol: Certificate Verify");
                    break;
                case 14:
                    description.S("Handshake Protocol: Server Hello Done");
                    break;
                case 16:
                    description.S("Handshake Protocol: Client Key Exchange");
                    break;
                case 20:
                    description.S("Handshake Protocol: Finished");
                    break;
                case 0:
                    description.S("Handshake Protocol: Hello Request");
                    break;
                case 6:
                    description.S("Handshake Protocol: Hello Retry Request");
                    break;
                case 4:
                    description.S("Handshake Protocol: New Session Ticket");
                    break;
                case 8:
                    description.S("Handshake Protocol: Encrypted Extensions");
                    break;
                default:
                    description.o("Handshake Protocol: Unknown (%d)", new object[]{messageType});
                    break;
                }
            } else if (contentType == 20) description.S("ChangeCipherSpecProtocol: ChangeCipherSpec"); else if (contentType == 21) description.S("Alert"); else if (contentType == 23) description.S("Application Data Protocol: Application Data"); else description.o("Unknown SSL Content Type (%d)", new object[]{contentType});
            output.o("[TLS] %s %s (%d bytes)\r\n", new object[]{outgoing ? "Outgoing" : "Incoming", description.h(), raw.Length != 0 ? raw.Length : plain.Length});
            if (encrypted != null) {
                output.Kx(raw);
                output.W("\r\n-----Decrypted (%d bytes)-----\r\n", new object[]{plain.Length});
            }
            output.Kx(plain);
            Log(output.h());
        }
        /// <summary>
        /// Named group codes 23, 24 and 25 (the secp curves) and 29 and 30 (x25519 and x448) use
        /// elliptic curve exchange; everything else goes to finite-field Diffie-Hellman.
        /// </summary>
        public static bool IsEcdhGroup(int group) {
            switch (group) {
            case 23:
            case 24:
            case 25:
            case 29:
            case 30:
                return true;
            default:
                return false;
            }
        }
        /// <summary>
        /// Returns the trimmed value, or empty for null or blank input, after checking each comma
        /// entry has exactly a known hash and a known signature name; otherwise throws error 202
        /// naming the entry.
        /// </summary>
        public static string ValidateTls12SignatureAlgorithms(string value) {
            if (value == null) return ""; else {
                value = value.Trim();
                if (value.Length == 0) return ""; else {
                    string[] entries = StringHelper.f(value, ",", true, false);
                    for (int index = 0; index < entries.Length; index++) {
                        string[] parts = StringHelper.f(entries[index], "-", true, false);
                        if (parts.Length == 2) {
                            string hash = parts[0].Trim().ToLower(System.Globalization.CultureInfo.InvariantCulture);
                            string signature = parts[1].Trim().ToLower(System.Globalization.CultureInfo.InvariantCulture);
                            bool hashValid = hash.Equals("none") || hash.Equals("md5") || hash.Equals("sha1") || hash.Equals("sha224") || hash.Equals("sha256") || hash.Equals("sha384") || hash.Equals("sha512") || hash.Equals("all");
                            bool signatureValid = signature.Equals("anonymous") || signature.Equals("rsa") || signature.Equals("dsa") || signature.Equals("ecdsa") || signature.Equals("all");
                            if (!(hashValid && signatureValid)) {
                                throw new EngineException(202, "Invalid TLS12SignatureAlgorithms value '" + entries[index] + "'.");
                            }
                        } else {
                            throw new EngineException(202, "Invalid TLS12SignatureAlgorithms value '" + entries[index] + "'.");
                        }
                    }
                    return value;
                }
            }
        }
        public static string ValidateTls13SignatureAlgorithms(string value) {
            if (value == null) return ""; else {
                value = value.Trim();
                if (value.Length == 0) return ""; else {
                    string[] entries = StringHelper.f(value, ",", true, false);
                    for (int index = 0; index < entries.Length; index++) {
                        // The check is a substring test on the list, so any entry that is a part
                        // of an allowed name also passes.
                        if (!"rsa_pss_sha256,rsa_pss_sha384,rsa_pss_sha512,rsa_pkcs1_sha256,rsa_pkcs1_sha384,rsa_pkcs1_sha512,ecdsa_secp256r1_sha256,ecdsa_secp384r1_sha384,ecdsa_secp521r1_sha512,ed25519,ed448".Contains(entries[index])) {
                            throw new EngineException(202, "Invalid TLS13SignatureAlgorithms value '" + entries[index] + "'.");
                        }
                    }
                    return value;
                }
            }
        }
        public static string ValidateSupportedGroups(string value, bool tls13) {
            if (value == null) return ""; else {
                value = value.Trim();
                if (value.Length == 0) return ""; else {
                    string[] entries = StringHelper.f(value, ",", true, false);
                    // TLS 1.3 accepts every group this class implements; the pre-1.3 list holds
                    // only the three secp curves.
                    string allowed = tls13 ? "ecdhe_x25519,ecdhe_x448,ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1,ffdhe_2048,ffdhe_3072,ffdhe_4096,ffdhe_6144,ffdhe_8192" : "ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1";
                    for (int index = 0; index < entries.Length; index++) {
                        if (!allowed.Contains(entries[index])) {
                            throw new EngineException(202, "Invalid TLSSupportedGroups value '" + entries[index] + "'.");
                        }
                    }
                    return value;
                }
            }
        }
        /// <summary>
        /// A single entry with value 0, the uncompressed point format, sent in ec_point_formats by
        /// client and server.
        /// </summary>
        public static int[] EcPointFormats = new int[1];
        /// <summary>
        /// Made once per process and shared by all instances, so tickets issued by one connection
        /// can be read by another in the same process but not after a restart.
        /// </summary>
        private static byte[] ticketKey = CryptoDispatcher.GenerateRandomBytes(32);
    }
}
