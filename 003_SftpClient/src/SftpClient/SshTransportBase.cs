/*
 * Implements the SSH packet layer shared by client and server: it exchanges version lines, builds
 * and parses KEXINIT messages, computes the exchange hash and session keys, and turns each
 * outgoing message into a padded, MAC-protected, encrypted and optionally zlib-compressed packet,
 * while ProcessInput rebuilds incoming bytes into messages through a small state machine. Each
 * incoming message goes to DispatchMessage, and whatever it declines is queued in _incomingPackets
 * for ReadPacket and WaitForMessage. Sends are serialized by the _sending flag taken under
 * _syncRoot, and ordinary sends wait until _state is 4, the value IsKeyExchangeComplete tests.
 * Channels live in _channels under their decimal id, with blocking and non-blocking write paths
 * that track window credit and would-block flags. Subclasses supply the role-specific exchange
 * steps and channel callbacks through the abstract members.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Net.Sockets;
using System.Security.Cryptography;

namespace SftpClient
{
    /// <summary>
    /// Socket reading, writing, line mode, waiting and event firing come from the ClientConnection2
    /// base. This class owns the crypto state, the framing and the channel table.
    /// </summary>
    internal abstract class SshTransportBase : ClientConnection2
    {
        /// <summary>
        /// Receives each newly computed DH public value. GenerateDhKeyPair passes the generated
        /// public half, and SetDhPublicValue passes g^x mod p after a private exponent is set from
        /// outside.
        /// </summary>
        public abstract void SetDhGroupPublic(ValueItem value);

        public abstract void SetDhGroupParams(ValueItem value);

        public abstract void SetEcdhPublicKey(byte[] value);

        public abstract void SetExchangeHash(byte[] value);

        /// <summary>
        /// ExchangeVersions calls this with the local version string just before writing it to the
        /// socket.
        /// </summary>
        public abstract void SendVersionString(string version);

        /// <summary>
        /// ExchangeVersions calls this with the whole received banner: any lines sent before the
        /// version line, joined by CRLF, followed by the version line itself.
        /// </summary>
        public abstract void ReceiveVersionString(string version);

        public abstract string ReadBanner();

        /// <summary>
        /// Receives the local KEXINIT payload from the message type byte onward, with the five
        /// framing bytes dropped. It is called before the packet is sent, so the payload is
        /// available for the exchange hash.
        /// </summary>
        public abstract void SendKeyExchangeInit(byte[] payload);

        /// <summary>
        /// Receives the peer's KEXINIT message as read, starting at its type byte, before
        /// ProcessKeyExchangeInit parses the lists.
        /// </summary>
        public abstract void ReceiveKeyExchangeInit(byte[] payload);

        /// <summary>
        /// Called first by ComputeExchangeHash and ComputeExchangeHashFromDh. In the FIPS path, an
        /// exception from it during a non-ECDH exchange switches the hash to the form that carries
        /// only the secret's length.
        /// </summary>
        public abstract void SendKeyExchangeReply();

        /// <summary>
        /// DispatchMessage calls this on SSH_MSG_NEWKEYS right after OnNewKeys, and only when
        /// _sendLocalKeysAfterRemoteKeys is set.
        /// </summary>
        protected internal abstract void OnKeysEstablished();

        /// <summary>
        /// Called when SSH_MSG_NEWKEYS arrives while _state is 3. DispatchMessage moves the state
        /// to 4 only after this returns.
        /// </summary>
        protected internal abstract void OnNewKeys();

        /// <summary>
        /// Returns the chosen name, or null when the lists share none; NegotiateOrThrow turns null
        /// into error 1003. FindCommonAlgorithm below is a helper that returns the first preferred
        /// name the other side supports.
        /// </summary>
        protected internal abstract string NegotiateAlgorithm(string[] local, string[] remote);

        /// <summary>
        /// Called after DispatchMessage has answered a channel close through CloseChannel.
        /// </summary>
        protected internal abstract void OnChannelClosed(SshChannel3 channel);

        /// <summary>
        /// Called for channel data that arrives before the channel is marked opened, when no read
        /// threshold, minimum length or delimiter is set on it.
        /// </summary>
        protected internal abstract void OnChannelOpened(SshChannel3 channel, ByteReader packet);

        /// <summary>
        /// The implementation sets accept[0] to true to accept. If it stays false,
        /// HandleChannelOpen sends an open-failure reply instead of creating a channel.
        /// </summary>
        protected internal abstract void OnChannelOpenRequest(string channelId, string channelType, byte[] data, bool[] accept);

        /// <summary>
        /// Called after the peer confirms a channel this side asked for, and after an incoming open
        /// is accepted, before the confirmation for it is sent.
        /// </summary>
        protected internal abstract void OnChannelAccepted(SshChannel3 channel);

        /// <summary>
        /// The implementation sets success[0]; when the peer asked for a reply, DispatchMessage
        /// sends success or failure based on it.
        /// </summary>
        protected internal abstract void OnChannelRequest(SshChannel3 channel, string requestType, ByteReader packet, bool[] success);

        /// <summary>
        /// DispatchMessage calls this after a channel request reported success, except for
        /// keepalive requests.
        /// </summary>
        protected internal abstract void SendChannelRequestFailure(SshChannel3 channel, string requestType, ByteReader packet);

        /// <summary>
        /// Receives every text passed to LogInfoMessage, whatever the log level, plus debug text
        /// while LogDebug is on.
        /// </summary>
        protected internal abstract void OnDebugMessage(string message);

        /// <summary>
        /// Splits the comma-separated list and returns true on the first entry that WildcardMatcher
        /// accepts. An empty list returns false.
        /// </summary>
        public static bool MatchesVersionPattern(string version, string patterns)
        {
            string[] patternList = StringHelper.Split(patterns, ",", true);
            for (int i = 0; i < patternList.Length; i++)
            {
                if (WildcardMatcher.Match(version, patternList[i]))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Messages DispatchMessage declined, oldest first. ReadPacket takes from the front, and
        /// ProcessQueuedPackets drains it after a key exchange completes.
        /// </summary>
        private CertificateList _incomingPackets = new CertificateList();

        /// <summary>
        /// When true, ExchangeVersions throws on a version line that fails _versionPattern. When
        /// false, it reports the error and carries on with that line.
        /// </summary>
        protected internal bool FailOnBadSshVersion = true;

        /// <summary>
        /// Version line that ExchangeVersions sends. SetLocalVersion only stores values that match
        /// _versionPattern.
        /// </summary>
        protected internal string _localVersion = null;

        /// <summary>
        /// Filled by ProcessKeyExchangeInit. The value selects the DH group and hash in
        /// GenerateDhKeyPair, the hash input layout, and the GSS packet names in DescribePacket.
        /// </summary>
        protected internal string KexAlgorithm = "";

        protected internal string ServerHostKeyAlgorithm = "";

        /// <summary>
        /// Channels keyed by their local id written as a decimal string, such as "0" or "17";
        /// GetChannel and GetChannelForMessage look them up by that text.
        /// </summary>
        protected internal Hashtable _channels = new Hashtable();

        /// <summary>
        /// Starting point for the free-id search in OpenChannel and HandleChannelOpen. It is set to
        /// the id most recently handed out, so the next search begins at that now-taken id and
        /// moves on from it.
        /// </summary>
        protected internal int _nextChannelId = 0;

        /// <summary>
        /// Window size that SendWindowAdjust restores. It also raises the incoming packet length
        /// limit in CheckIncomingPacketLength.
        /// </summary>
        private int _maxWindowSize = 1048576;

        /// <summary>
        /// Largest data chunk passed to ComputeWindowSize for each channel data message. It is also
        /// part of the incoming length limit.
        /// </summary>
        private int _maxPacketSize = 32768;

        /// <summary>
        /// Key exchange progress. It is 0 after a KEXINIT is prepared and 1 once the peer's KEXINIT
        /// is parsed; NEWKEYS is accepted only at 3. At 4 the keys are in force and ordinary sends
        /// may proceed.
        /// </summary>
        protected internal int _state = 0;

        protected internal bool _sendLocalKeysAfterRemoteKeys = false;

        /// <summary>
        /// Set by ProcessKeyExchangeInit when the peer announced a guessed first exchange packet
        /// but its first kex or host key choice is not the negotiated one.
        /// </summary>
        protected internal bool _hostKeyChanged = false;

        /// <summary>
        /// Number of bytes in _bytesSinceKex that makes ProcessInput start a renegotiation. The
        /// default is 2^30, one GiB, and 0 turns the check off.
        /// </summary>
        private long _rekeyThreshold = 1073741824L;

        /// <summary>
        /// Sum of sent and received packet lengths counted while _state is 4; each NEWKEYS resets
        /// it to 0.
        /// </summary>
        private long _bytesSinceKex = 0L;

        private bool _logDebug = false;

        private bool _puttyCompatible = true;

        private bool _openSshCompatible = true;

        /// <summary>
        /// Local preference lists stored through the SshAlgorithms filters. The list getters pass
        /// them through the same filters again before they are offered or negotiated.
        /// </summary>
        private string[] _kexAlgorithms = SshAlgorithms.AllKeyExchangeAlgorithms;

        private string[] _publicKeyAlgorithms = SshAlgorithms.PublicKeyAlgorithms;

        private string[] _encryptionAlgorithms = SshAlgorithms.CipherAlgorithms;

        private string[] _macAlgorithms = SshAlgorithms.MacAlgorithms;

        private string[] _compressionAlgorithms = SshAlgorithms.CompressionAlgorithms;

        /// <summary>
        /// Own key used by WriteSignature and ChooseHostKey. SetSshCert only accepts null or a
        /// certificate with a private key, and ChooseHostKey may replace it with a matching key
        /// from _extraHostKeys.
        /// </summary>
        private NativeCertificate _hostKey = null;

        /// <summary>
        /// DH group and key values for the current exchange, all cleared by StartSession.
        /// _dhPrivateValue is the exponent that SetDhPublicValue raises the generator to.
        /// </summary>
        protected internal ValueItem _dhPrime = null;

        protected internal ValueItem _dhGenerator = null;

        protected internal ValueItem _dhPrivateValue = null;

        protected internal ValueItem _sharedSecret = null;

        protected internal ValueItem _dhClientPublic = null;

        protected internal ValueItem _dhServerPublic = null;

        protected internal ValueItem _dhAuxValue = null;

        /// <summary>
        /// Group-exchange sizes, written into the exchange hash. StartSession caps _dhMaxSize at
        /// 4096 in FIPS mode, and GenerateDhKeyPair picks its group from _dhMinSize.
        /// </summary>
        protected internal int _dhMinSize = 2048;

        protected internal int _dhLocalSize = 1024;

        protected internal int _dhMaxSize = 8192;

        /// <summary>
        /// When true, the group-exchange hash input holds only _dhMinSize and leaves out the local
        /// and maximum sizes.
        /// </summary>
        protected internal bool _useFixedDhSizes = false;

        /// <summary>
        /// Created anew in StartSession. GenerateDhKeyPair chooses its hash, and that hash then
        /// serves the exchange hash and every DeriveKey call.
        /// </summary>
        protected internal CryptoDispatcher _exchangeHashDigest = null;

        /// <summary>
        /// _exchangeHash is the latest exchange hash. _sessionId keeps the first one for the life
        /// of the connection, because only a null session id is ever assigned.
        /// </summary>
        protected internal byte[] _exchangeHash = null;

        protected internal byte[] _sessionId = null;

        /// <summary>
        /// Version banners that go into the exchange hash after TrimToVersion has cut any text
        /// before "SSH-".
        /// </summary>
        protected internal string _localVersionBanner = "";

        protected internal string _remoteVersionBanner = "";

        /// <summary>
        /// Length-prefixed strings written into the exchange hash after the banners: client KEXINIT
        /// data, server KEXINIT data, then the host key blob.
        /// </summary>
        protected internal byte[] _clientKexInitCookie = null;

        protected internal byte[] _serverKexInitCookie = null;

        protected internal byte[] _hostKeyBlobCache = null;

        /// <summary>
        /// Works as a send mutex. It is claimed under _syncRoot while one packet is framed and
        /// written, so the cipher state, the counters and _outSequence advance one packet at a
        /// time.
        /// </summary>
        private bool _sending = false;

        /// <summary>
        /// True while WaitForMessage is pumping packets. WaitForCompletion waits for both this flag
        /// and _sending to clear.
        /// </summary>
        private bool _waitingForPacket = false;

        protected internal bool _disposingFlag = false;

        /// <summary>
        /// Negotiated cipher and MAC names per direction. ProcessKeyExchangeInit forces the MAC to
        /// "none" whenever the cipher is an AEAD one.
        /// </summary>
        protected internal string ClientEncryptionAlgorithm = null;

        /// <summary>
        /// Key material produced by DeriveKeys and used by the role code when it installs keys
        /// through SetOutgoingKeys and SetIncomingKeys.
        /// </summary>
        protected internal byte[] _ivClient = null;

        protected internal byte[] _encryptionKeyClient = null;

        protected internal string ClientMacAlgorithm = null;

        protected internal byte[] _macKeyClient = null;

        /// <summary>
        /// Counters or nonces created by CreateCipher. The outgoing value is kept in _inIv and the
        /// incoming one in _outIv, and each is null for ciphers that use no counter.
        /// </summary>
        protected internal byte[] _outIv = null;

        protected internal byte[] _inIv = null;

        public string ClientCompressionAlgorithm = null;

        protected internal string ServerEncryptionAlgorithm = null;

        protected internal byte[] _ivServer = null;

        protected internal byte[] _encryptionKeyServer = null;

        protected internal string ServerMacAlgorithm = null;

        protected internal byte[] _macKeyServer = null;

        /// <summary>
        /// ECDH material. Both _gssEcdh arrays are written into the exchange hash, in the order
        /// private-named first, then public-named.
        /// </summary>
        protected internal CipherKey _ecdhKey = null;

        protected internal byte[] _gssEcdhPublic = ByteConstants.Empty;

        protected internal byte[] _gssEcdhPrivate = ByteConstants.Empty;

        public string ServerCompressionAlgorithm = null;

        /// <summary>
        /// Active ciphers, null until SetOutgoingKeys or SetIncomingKeys runs. Until then packets
        /// are framed with 8-byte alignment and sent and read without encryption.
        /// </summary>
        private CryptoDispatcher _outCipher = null;

        private CryptoDispatcher _inCipher = null;

        /// <summary>
        /// Second 32 bytes of a chacha20-poly1305 key for each direction, used only by
        /// DecryptChachaLength on the 4-byte length field.
        /// </summary>
        private byte[] _outChachaHeaderKey = null;

        private byte[] _inChachaHeaderKey = null;

        /// <summary>
        /// Cipher block sizes in bytes, used for padding and for the first read of each packet.
        /// StartSession sets 8 before any cipher exists.
        /// </summary>
        private int _outBlockSize = 0;

        private int _inBlockSize = 0;

        /// <summary>
        /// Holds one incoming packet while it is rebuilt. It is replaced by a larger array when a
        /// packet does not fit, and by an exact-size one for each ETM packet.
        /// </summary>
        private byte[] _inBuffer = new byte[65536];

        /// <summary>
        /// ProcessInput state. 0 starts a packet, 4 reads a clear ETM length, 1 reads and decrypts
        /// the first block, 2 reads the body, and 3 reads and checks the MAC and then dispatches.
        /// </summary>
        private int _inState = 0;

        /// <summary>
        /// Packet length including its own 4-byte length field and, for AEAD ciphers, the 16-byte
        /// tag.
        /// </summary>
        private int _inPacketLength = 0;

        /// <summary>
        /// Bytes of the current packet held in _inBuffer; _inDecrypted counts how many of them are
        /// already decrypted.
        /// </summary>
        private int _inRead = 0;

        private int _inDecrypted = 0;

        private CryptoDispatcher _outHmac = null;

        private CryptoDispatcher _outUmac = null;

        private CryptoDispatcher _inHmac = null;

        private CryptoDispatcher _inUmac = null;

        private bool _outEtm = false;

        private bool _inEtm = false;

        /// <summary>
        /// MAC tag lengths in bytes. For example, hmac-sha2-256 gives 32, and any name containing
        /// "-96" gives 12.
        /// </summary>
        private int _outMacLength = 0;

        private int _inMacLength = 0;

        /// <summary>
        /// Received tag bytes, collected in state 3, and how many of them have arrived so far.
        /// </summary>
        private byte[] _inMac = ByteConstants.Empty;

        private int _inMacIndex = 0;

        /// <summary>
        /// Packet sequence numbers that feed every MAC and seed the chacha nonces. Under strict kex
        /// they restart at 0 whenever new keys are installed.
        /// </summary>
        private int _outSequence = 0;

        private int _inSequence = 0;

        /// <summary>
        /// Outgoing zlib state. The header flag ensures ZlibHeader is written only once at the
        /// start of each compressed stream.
        /// </summary>
        private ZlibCompressor _compressor = null;

        private byte[] _compressBuffer = ByteConstants.Empty;

        private bool _compressHeaderWritten = false;

        /// <summary>
        /// Incoming zlib state. The header flag makes ProcessInput check the two stream header
        /// bytes only once per stream.
        /// </summary>
        private ZlibDecompressor _decompressor = null;

        private byte[] _decompressBuffer = ByteConstants.Empty;

        private bool _decompressHeaderRead = false;

        /// <summary>
        /// When true, VerifySignature treats the blob as the bare signature, with no algorithm name
        /// in front.
        /// </summary>
        private bool _expectRawSignature = false;

        /// <summary>
        /// Passed to AlgorithmSizes.GetMacSize when DeriveKeys sizes the MAC keys.
        /// </summary>
        private bool _useBugCompatibleHmac = false;

        /// <summary>
        /// Set when ProcessInput starts a renegotiation by byte count. While it is set,
        /// DispatchMessage handles nothing but KEXINIT, and SendPacketCore holds back ordinary
        /// sends.
        /// </summary>
        protected internal bool _keyReexchangeInProgress = false;

        /// <summary>
        /// Count of completed key exchanges. Strict kex markers are only offered and checked while
        /// it is 0.
        /// </summary>
        protected internal int _kexCount = 0;

        /// <summary>
        /// Cleared by StartSession and set by role code. It gates incoming channel opens and
        /// delayed compression at NEWKEYS.
        /// </summary>
        protected internal bool _authenticated = false;

        private bool _sendEofBeforeClose = true;

        /// <summary>
        /// When true, messages for unknown channel ids are dropped instead of raising error 1023.
        /// </summary>
        private bool _ignoreInvalidPackets = false;

        /// <summary>
        /// Seconds between keepalive requests, where 0 disables them. _keepAliveCountMax is how
        /// many may go unanswered before disconnecting, and 0 removes that limit.
        /// </summary>
        private int _keepAliveInterval = 0;

        private int _keepAliveCountMax = 5;

        /// <summary>
        /// Millisecond time before which no keepalive is sent. Every received packet moves it one
        /// interval ahead.
        /// </summary>
        protected internal long _nextKeepAliveTime = 0L;

        protected internal int _keepAliveCount = 0;

        private bool _sendingKeepAlive = false;

        /// <summary>
        /// Size of the channel id space. OpenChannel and HandleChannelOpen wrap ids modulo this
        /// value.
        /// </summary>
        private int _maxChannelCount = 1024;

        /// <summary>
        /// Idle timeout, in base time units, given to channels the peer opens. The value 0 leaves
        /// them without one.
        /// </summary>
        private int _defaultChannelIdleTimeout = 0;

        /// <summary>
        /// Byte length of the DH shared secret when the FIPS path hashes only its length.
        /// </summary>
        private int _sharedSecretLength = 0;

        private bool _logChannelData = true;

        private bool _logSftpFileData = false;

        /// <summary>
        /// At 1 only info messages are logged. Above 1 each packet header is logged, from 2 the
        /// algorithm lists too, and at 3 the packet bytes as well.
        /// </summary>
        private int _logLevel = 1;

        /// <summary>
        /// 0 turns strict kex off, and 1 uses it when the peer offers it. 2 refuses
        /// chacha20-poly1305 and the listed ETM MACs when the peer lacks it, and 3 refuses any peer
        /// without it.
        /// </summary>
        private int _strictKexMode = 1;

        private bool _optionFlag = false;

        /// <summary>
        /// Socket bytes that a non-blocking write could not send. FlushPendingOutput sends them
        /// before any later packet.
        /// </summary>
        private BufferUtil _pendingOutput = new BufferUtil();

        /// <summary>
        /// Raw input held back after user-auth success until EnableCompression replays it.
        /// </summary>
        private BufferUtil _pendingInput = new BufferUtil();

        /// <summary>
        /// Comma-separated wildcard list that the remote version line, and any value given to
        /// SetLocalVersion, must match.
        /// </summary>
        private string _versionPattern = "*SSH-1.99-*,*SSH-2.0-*";

        /// <summary>
        /// Value of the peer's server-sig-algs extension, taken from SSH_MSG_EXT_INFO.
        /// </summary>
        protected internal string _serverSigAlgs = "";

        protected internal string[] _signatureAlgorithms = SshAlgorithms.SignatureAlgorithms;

        /// <summary>
        /// Set when the peer's kex list contains "ext-info-c".
        /// </summary>
        protected internal bool _extInfoSupported = false;

        /// <summary>
        /// Set on the first exchange when the peer's kex list carries the strict marker for the
        /// other role.
        /// </summary>
        protected internal bool _strictKexSupported = false;

        /// <summary>
        /// Only when true does PrepareAlgorithmNegotiation add ext-info-c to a client's kex list.
        /// </summary>
        protected internal bool _canAcceptData = true;

        protected internal bool _useWindowAdjust = true;

        /// <summary>
        /// Further keys that ChooseHostKey tries after _hostKey, in list order.
        /// </summary>
        private CertificateList _extraHostKeys = new CertificateList();

        /// <summary>
        /// Resets every field through InitializeFields, then lets a subclass set its port in
        /// ApplyDefaultPort.
        /// </summary>
        public SshTransportBase(object owner, Socket socket, object state)
            : base(owner, socket, state)
        {

            InitializeFields();
            ApplyDefaultPort();
        }

        /// <summary>
        /// Restores the declared defaults plus the socket settings: no event sync, a 64 KB receive
        /// buffer, data acceptance off, no-delay on and 60 timeout units. The constructor and
        /// ResetOnReset share it. Fields not set here, such as _versionPattern, _strictKexMode,
        /// _extraHostKeys, _serverSigAlgs, _strictKexSupported and the two pending buffers, keep
        /// their values across a reset.
        /// </summary>
        private void InitializeFields()
        {
            this._incomingPackets = new CertificateList();
            this.FailOnBadSshVersion = true;
            this._localVersion = null;
            this.KexAlgorithm = "";
            this.ServerHostKeyAlgorithm = "";
            this._channels = new Hashtable();
            this._nextChannelId = 0;
            this._maxWindowSize = 1048576;
            this._maxPacketSize = 32768;
            this._state = 0;
            this._sendLocalKeysAfterRemoteKeys = false;
            this._hostKeyChanged = false;
            this._rekeyThreshold = 1073741824L;
            this._bytesSinceKex = 0L;
            this._logDebug = false;
            this._puttyCompatible = true;
            this._openSshCompatible = true;
            this._kexAlgorithms = SshAlgorithms.AllKeyExchangeAlgorithms;
            this._publicKeyAlgorithms = SshAlgorithms.PublicKeyAlgorithms;
            this._encryptionAlgorithms = SshAlgorithms.CipherAlgorithms;
            this._macAlgorithms = SshAlgorithms.MacAlgorithms;
            this._compressionAlgorithms = SshAlgorithms.CompressionAlgorithms;
            this._signatureAlgorithms = SshAlgorithms.SignatureAlgorithms;
            this._hostKey = null;
            this._dhPrime = null;
            this._dhGenerator = null;
            this._dhPrivateValue = null;
            this._sharedSecret = null;
            this._dhClientPublic = null;
            this._dhServerPublic = null;
            this._dhAuxValue = null;
            this._dhMinSize = 2048;
            this._dhLocalSize = 1024;
            this._dhMaxSize = 8192;
            this._useFixedDhSizes = false;
            this._exchangeHashDigest = null;
            this._exchangeHash = null;
            this._sessionId = null;
            this._localVersionBanner = "";
            this._remoteVersionBanner = "";
            this._clientKexInitCookie = null;
            this._serverKexInitCookie = null;
            this._hostKeyBlobCache = null;
            this._sending = false;
            this._waitingForPacket = false;
            this._disposingFlag = false;
            this.ClientEncryptionAlgorithm = null;
            this._ivClient = null;
            this._encryptionKeyClient = null;
            this.ClientMacAlgorithm = null;
            this._macKeyClient = null;
            this._outIv = null;
            this._inIv = null;
            this.ClientCompressionAlgorithm = null;
            this.ServerEncryptionAlgorithm = null;
            this._ivServer = null;
            this._encryptionKeyServer = null;
            this._gssEcdhPublic = ByteConstants.Empty;
            this._gssEcdhPrivate = ByteConstants.Empty;
            this.ServerMacAlgorithm = null;
            this._macKeyServer = null;
            this.ServerCompressionAlgorithm = null;
            this._outCipher = null;
            this._outChachaHeaderKey = null;
            this._outBlockSize = 0;
            this._inCipher = null;
            this._inChachaHeaderKey = null;
            this._inBlockSize = 0;
            this._inBuffer = new byte[65536];
            this._inState = 0;
            this._inPacketLength = 0;
            this._inRead = 0;
            this._inDecrypted = 0;
            this._outHmac = null;
            this._inHmac = null;
            this._outEtm = false;
            this._inEtm = false;
            this._outMacLength = 0;
            this._inMacLength = 0;
            this._inMac = ByteConstants.Empty;
            this._inMacIndex = 0;
            this._outSequence = 0;
            this._inSequence = 0;
            this._compressor = null;
            this._compressBuffer = ByteConstants.Empty;
            this._compressHeaderWritten = false;
            this._decompressor = null;
            this._decompressBuffer = ByteConstants.Empty;
            this._decompressHeaderRead = false;
            this._expectRawSignature = false;
            this._useBugCompatibleHmac = false;
            this._keyReexchangeInProgress = false;
            this._kexCount = 0;
            this._sendEofBeforeClose = true;
            this._ignoreInvalidPackets = false;
            SetSynchronizeEvents(false);
            SetReceiveBufferSize(65536);
            // Data acceptance stays off until StartKeyExchange turns it on, so binary input is not
            // processed during setup.
            SetAcceptData(false);
            SetNoDelay(true);
            SetTimeoutUnits(60);
            this._nextKeepAliveTime = 0L;
            this._keepAliveInterval = 0;
            this._keepAliveCountMax = 5;
            this._keepAliveCount = 0;
            this._sendingKeepAlive = false;
            this._maxChannelCount = 1024;
            this._defaultChannelIdleTimeout = 0;
            this._logLevel = 1;
            this._authenticated = false;
        }

        public int GetSshKeepAliveInterval()
        {
            return this._keepAliveInterval;
        }
        public int GetKeepAliveCountMax()
        {
            return this._keepAliveCountMax;
        }
        public string GetSshHost()
        {
            return GetRemoteHostName();
        }
        public int GetSshPort()
        {
            return GetRemotePortNumber();
        }
        public override int GetLogLevel()
        {
            return this._logLevel;
        }

        public bool GetLogSftpFileData()
        {
            return this._logSftpFileData;
        }

        /// <summary>
        /// Comma-joined lists for the config getters. All of them except compression pass through
        /// the SshAlgorithms filters again.
        /// </summary>
        public string GetCompressionAlgorithms()
        {
            return StringHelper.Join(",", GetCompressionAlgorithmList());
        }
        public string GetEncryptionAlgorithms()
        {
            return StringHelper.Join(",", GetEncryptionAlgorithmList());
        }
        public string GetKexAlgorithms()
        {
            return StringHelper.Join(",", GetKexAlgorithmList());
        }
        public string GetMacAlgorithms()
        {
            return StringHelper.Join(",", GetMacAlgorithmList());
        }
        public string GetPublicKeyAlgorithms()
        {
            return StringHelper.Join(",", GetPublicKeyAlgorithmList());
        }
        public string GetSignatureAlgorithms()
        {
            return StringHelper.Join(",", GetSignatureAlgorithmList());
        }

        public string[] GetCompressionAlgorithmList()
        {
            return this._compressionAlgorithms;
        }
        /// <summary>
        /// Filtered on every call, so negotiation and KEXINIT see only the names the filter keeps.
        /// </summary>
        public string[] GetEncryptionAlgorithmList()
        {
            return SshAlgorithms.FilterEncryption(_encryptionAlgorithms);
        }
        public string[] GetKexAlgorithmList()
        {
            return SshAlgorithms.FilterKeyExchange(this._kexAlgorithms);
        }
        public string[] GetMacAlgorithmList()
        {
            return SshAlgorithms.FilterMac(this._macAlgorithms);
        }
        public string[] GetPublicKeyAlgorithmList()
        {
            return SshAlgorithms.FilterPublicKey(this._publicKeyAlgorithms);
        }
        public string[] GetSignatureAlgorithmList()
        {
            return SshAlgorithms.FilterSignature(this._signatureAlgorithms);
        }

        public NativeCertificate GetSshCert()
        {
            return this._hostKey;
        }
        public string GetLocalVersion()
        {
            return this._localVersion;
        }
        public Hashtable GetChannels()
        {
            return this._channels;
        }
        public int GetMaxPacketSize()
        {
            return this._maxPacketSize;
        }
        public int GetMaxWindowSize()
        {
            return this._maxWindowSize;
        }
        public bool IsOpenSshCompatible()
        {
            return this._openSshCompatible;
        }
        public bool IsSending()
        {
            return this._sending;
        }
        public int GetMaxChannelCount()
        {
            return this._maxChannelCount;
        }
        public int GetDefaultChannelIdleTimeout()
        {
            return this._defaultChannelIdleTimeout;
        }
        public bool GetOptionFlag()
        {
            return this._optionFlag;
        }
        public bool IsStrictKexNegotiated()
        {
            return this._strictKexSupported;
        }

        public void SetMaxPacketSize(int value)
        {
            this._maxPacketSize = value;
        }
        public void SetSshKeepAliveInterval(int value)
        {
            this._keepAliveInterval = value;
        }
        public void SetKeepAliveCountMax(int value)
        {
            this._keepAliveCountMax = value;
        }

        public void SetSshHost(string value)
        {
            SetRemoteHost(value);
        }
        public void SetSshPort(int value)
        {
            this.SetRemotePort(value);
        }
        public override void SetLogLevel(int level)
        {
            this._logLevel = level;
        }
        public void SetLogChannelData(bool value)
        {
            this._logChannelData = value;
        }
        public void SetOptionFlag(bool value)
        {
            this._optionFlag = value;
        }
        public void SetStrictKexMode(int value)
        {
            this._strictKexMode = value;
        }

        /// <summary>
        /// These string setters split on commas and store only what the matching SshAlgorithms
        /// filter keeps.
        /// </summary>
        public void SetCompressionAlgorithms(string value)
        {
            SetCompressionAlgorithmList(StringHelper.Split(value, ",", true));
        }
        public void SetEncryptionAlgorithms(string value)
        {
            SetEncryptionAlgorithmList(StringHelper.Split(value, ",", true));
        }
        public void SetKexAlgorithms(string value)
        {
            SetKexAlgorithmList(StringHelper.Split(value, ",", true));
        }
        public void SetMacAlgorithms(string value)
        {
            SetMacAlgorithmList(StringHelper.Split(value, ",", true));
        }
        public void SetPublicKeyAlgorithms(string value)
        {
            SetPublicKeyAlgorithmList(StringHelper.Split(value, ",", true));
        }
        public void SetSignatureAlgorithms(string value)
        {
            SetSignatureAlgorithmList(StringHelper.Split(value, ",", true));
        }
        public void SetCompressionAlgorithmList(string[] value)
        {
            this._compressionAlgorithms = SshAlgorithms.FilterCompression(value);
        }
        public void SetEncryptionAlgorithmList(string[] value)
        {
            this._encryptionAlgorithms = SshAlgorithms.FilterEncryption(value);
        }
        public void SetKexAlgorithmList(string[] value)
        {
            this._kexAlgorithms = SshAlgorithms.FilterKeyExchange(value);
        }
        public void SetMacAlgorithmList(string[] value)
        {
            this._macAlgorithms = SshAlgorithms.FilterMac(value);
        }
        public void SetPublicKeyAlgorithmList(string[] value)
        {
            this._publicKeyAlgorithms = SshAlgorithms.FilterPublicKey(value);
        }
        public void SetSignatureAlgorithmList(string[] value)
        {
            this._signatureAlgorithms = SshAlgorithms.FilterSignature(value);
        }
        public void SetUseWindowAdjust(bool value)
        {
            this._useWindowAdjust = value;
        }
        /// <summary>
        /// A certificate without a private key is refused with 223 because WriteSignature signs
        /// with this key. Null is allowed.
        /// </summary>
        public void SetSshCert(NativeCertificate certificate)
        {
            if (certificate != null && !certificate.HasPrivateKey())
            {
                throw new EngineException(223, "SSHCert must have a private key.");
            }
            this._hostKey = certificate;
        }
        public void SetExtraHostKeys(CertificateList certificates)
        {
            this._extraHostKeys = (CertificateList)certificates.Clone();
        }
        public void ClearExtraHostKeys()
        {
            this._extraHostKeys.Clear();
        }
        /// <summary>
        /// The value is checked against the same pattern list used for the remote line, so changing
        /// _versionPattern also changes what may be sent. A failing value throws 1002 and leaves
        /// the old one in place.
        /// </summary>
        public void SetLocalVersion(string version)
        {
            if (!MatchesVersionPattern(version, this._versionPattern))
            {
                string text = "Unrecognized remote SSH version string format: " + version;
                throw new EngineException(1002, text);
            }
            this._localVersion = version;
        }
        public bool IsKeyReexchangeInProgress()
        {
            return this._keyReexchangeInProgress;
        }

        /// <summary>
        /// Clears the base state first, then this class's fields.
        /// </summary>
        public override void ResetOnReset()
        {
            base.ResetOnReset();
            InitializeFields();
        }

        /// <summary>
        /// Each poll also drives keepalives and channel idle timeouts.
        /// </summary>
        internal override void PollEvents(int code)
        {
            base.PollEvents(code);
            OnKeepAliveTick();
        }
        /// <summary>
        /// Runs only once key exchange is done and while connected. If an interval is set, a
        /// keepalive may go out. Then every channel with a positive idle timeout whose deadline,
        /// the millisecond value held through SetByteCount, has passed is collected and closed.
        /// Collecting first keeps CloseChannel out of the enumeration of _channels, and a failure
        /// on one channel is reported while the rest still close.
        /// </summary>
        protected internal void OnKeepAliveTick()
        {
            if (IsKeyExchangeComplete() && IsConnected())
            {
                if (GetSshKeepAliveInterval() > 0)
                {
                    lock (_syncRoot)
                    {
                        SendKeepAlive();
                    }
                }
                lock (_syncRoot)
                {
                    IEnumerator enumerator = ThreadHelper.GetKeys(_channels);
                    CertificateList expired = new CertificateList();
                    long now = StreamUtil.CurrentUnixMilliseconds();
                    while (enumerator.MoveNext())
                    {
                        SshChannel3 channel = (SshChannel3)ThreadHelper.Get(_channels, enumerator.Current);
                        if (channel != null && channel.GetPendingSkip() > 0 && channel.GetByteCount() > 0 && now > channel.GetByteCount())
                        {
                            expired.Add(channel);
                        }
                    }
                    int index = 0;
                    while (index < expired.Count)
                    {
                        try
                        {
                            CloseChannel((SshChannel3)expired[index]);
                        }
                        catch (EngineException ex)
                        {
                            ReportError(ex);
                        }
                        index++;
                    }
                }
            }
        }
        public void SendKeepAliveRequest(bool wantReply)
        {
            ByteReader request = CreateMessage(80);
            request.WriteString("keepalive@openssh.com");
            request.WriteBool(wantReply);
            SendPacket(request);
        }

        /// <summary>
        /// Rate-limited by _nextKeepAliveTime and guarded against reentry by _sendingKeepAlive. The
        /// count rises with each request, and DispatchMessage resets it on any incoming packet.
        /// With an interval of 30 and a maximum of 5, five unanswered requests go out; on the next
        /// due tick the count reaches 6, which reports 1039 and drops the connection. Errors are
        /// reported through FireError instead of thrown.
        /// </summary>
        protected internal void SendKeepAlive()
        {
            if (!this._sendingKeepAlive && StreamUtil.CurrentUnixMilliseconds() > this._nextKeepAliveTime)
            {
                this._nextKeepAliveTime = StreamUtil.CurrentUnixMilliseconds() + GetSshKeepAliveInterval() * 1000;
                this._sendingKeepAlive = true;
                this._keepAliveCount++;
                try
                {
                    if (GetKeepAliveCountMax() > 0 && this._keepAliveCount > GetKeepAliveCountMax())
                    {
                        this.FireError(1039, "SSH keep alive limit reached.");
                        ChangeConnection(false, false);
                    }
                    else
                    {
                        SendKeepAliveRequest(true);
                    }
                }
                catch (Exception e)
                {
                    this.FireError(EngineException.CodeOf(e), EngineException.MessageOf(e));
                }
                finally
                {
                    this._sendingKeepAlive = false;
                }
            }
        }
        /// <summary>
        /// Handles named options. A get returns the value as text; a set applies it and falls
        /// through to return an empty string. A few names are get-only actions or per-channel
        /// options that need a non-empty index, and unknown names go to the base class.
        /// </summary>
        protected internal override string GetOrSetConfig(ChannelRequest request)
        {
            if (request.IsName("X"))
            {
                if (request.IsGet())
                {
                    // "X" reads the DH private exponent as hex. Setting it also recomputes the
                    // public value, so the group must already be chosen.
                    return GetDhPrivateHex();
                }
                SetDhPrivateHex(request.GetValue());
            }
            else if (request.IsName("SendLocalKeysAfterRemoteKeys"))
            {
                if (request.IsGet())
                {
                    // Boolean options are returned as .NET's "True" or "False".
                    return GetSendLocalKeysAfterRemoteKeys().ToString() ?? "";
                }
                SetSendLocalKeysAfterRemoteKeys(request.GetBoolValue());
            }
            else if (request.IsName("FailOnBadSSHVersion"))
            {
                if (request.IsGet())
                {
                    return this.FailOnBadSshVersion.ToString() ?? "";
                }
                this.FailOnBadSshVersion = request.GetBoolValue();
            }
            else if (request.IsName("SSHVersion"))
            {
                if (request.IsGet())
                {
                    return GetLocalVersion();
                }
                SetLocalVersion(request.GetValue());
            }
            else if (request.IsName("KeyRenegotiationThreshold"))
            {
                if (request.IsGet())
                {
                    return GetRekeyThreshold().ToString() ?? "";
                }
                // The new threshold applies from the next incoming packet, which is where
                // ProcessInput compares _bytesSinceKex against it.
                SetRekeyThreshold(request.GetLongValue());
            }
            else if (request.IsName("MaxWindowSize"))
            {
                if (request.IsGet())
                {
                    return this._maxWindowSize.ToString() ?? "";
                }
                // Changing MaxWindowSize or MaxPacketSize also moves the incoming length limit in
                // CheckIncomingPacketLength.
                this._maxWindowSize = request.GetIntValue();
            }
            else if (request.IsName("MaxPacketSize"))
            {
                if (request.IsGet())
                {
                    return this._maxPacketSize.ToString() ?? "";
                }
                this._maxPacketSize = request.GetIntValue();
            }
            else if (request.IsName("SSHKeyRenegotiate") && request.IsGet())
            {
                StartKeyExchange();
            }
            else if (request.IsName("SSHEncryptionAlgorithms"))
            {
                if (request.IsGet())
                {
                    return GetEncryptionAlgorithms();
                }
                SetEncryptionAlgorithms(request.GetValue());
            }
            else if (request.IsName("SSHMacAlgorithms"))
            {
                if (request.IsGet())
                {
                    return GetMacAlgorithms();
                }
                SetMacAlgorithms(request.GetValue());
            }
            else if (request.IsName("SSHCompressionAlgorithms"))
            {
                if (request.IsGet())
                {
                    return GetCompressionAlgorithms();
                }
                SetCompressionAlgorithms(request.GetValue());
            }
            else if (request.IsName("SSHKeyExchangeAlgorithms"))
            {
                if (request.IsGet())
                {
                    return GetKexAlgorithms();
                }
                SetKexAlgorithms(request.GetValue());
            }
            else if (request.IsName("SSHPublicKeyAlgorithms"))
            {
                if (request.IsGet())
                {
                    return GetPublicKeyAlgorithms();
                }
                SetPublicKeyAlgorithms(request.GetValue());
            }
            else if (request.IsName("PuttyCompatible"))
            {
                if (request.IsGet())
                {
                    return this._puttyCompatible.ToString() ?? "";
                }
                this._puttyCompatible = request.GetBoolValue();
            }
            else if (request.IsName("OpenSSHCompatible"))
            {
                if (request.IsGet())
                {
                    return this._openSshCompatible.ToString() ?? "";
                }
                this._openSshCompatible = request.GetBoolValue();
            }
            else if (request.IsName("LogSSHPackets"))
            {
                if (request.IsGet())
                {
                    // These logging switches map onto _logLevel. True sets it to 3; false caps it
                    // at 1, or at 2 for LogSSHPacketsBytes, without raising a lower level, so a
                    // level of 0 stays 0.
                    return (this._logLevel > 1).ToString() ?? "";
                }
                if (request.GetBoolValue())
                {
                    this._logLevel = 3;
                }
                else
                {
                    this._logLevel = ((this._logLevel < 1) ? this._logLevel : 1);
                }
            }
            else if (request.IsName("LogSSHPacketsBytes"))
            {
                if (request.IsGet())
                {
                    return (this._logLevel > 2).ToString() ?? "";
                }
                if (request.GetBoolValue())
                {
                    this._logLevel = 3;
                }
                else
                {
                    this._logLevel = ((this._logLevel < 2) ? this._logLevel : 2);
                }
            }
            else if (request.IsName("LogSFTPPackets"))
            {
                if (request.IsGet())
                {
                    return (this._logLevel > 1).ToString() ?? "";
                }
                if (request.GetBoolValue())
                {
                    this._logLevel = 3;
                }
                else
                {
                    this._logLevel = ((this._logLevel < 1) ? this._logLevel : 1);
                }
            }
            else if (request.IsName("LogSFTPFileData"))
            {
                if (request.IsGet())
                {
                    return this._logSftpFileData.ToString() ?? "";
                }
                this._logSftpFileData = request.GetBoolValue();
            }
            else if (request.IsName("LogDebug"))
            {
                if (request.IsGet())
                {
                    return this._logDebug.ToString() ?? "";
                }
                this._logDebug = request.GetBoolValue();
            }
            else if (request.IsName("ExpectRawSignature"))
            {
                if (request.IsGet())
                {
                    return this._expectRawSignature.ToString() ?? "";
                }
                this._expectRawSignature = request.GetBoolValue();
            }
            else if (request.IsName("UseBugCompatibleHMAC"))
            {
                if (request.IsGet())
                {
                    return this._useBugCompatibleHmac.ToString() ?? "";
                }
                this._useBugCompatibleHmac = request.GetBoolValue();
            }
            else
            {
                if (request.IsName("SSHHostIP") && request.IsGet())
                {
                    return GetRemoteIp();
                }
                if (request.IsName("SendEOFBeforeCloseChannel"))
                {
                    if (request.IsGet())
                    {
                        return this._sendEofBeforeClose.ToString() ?? "";
                    }
                    this._sendEofBeforeClose = request.GetBoolValue();
                }
                else if (request.IsName("IgnoreInvalidPackets"))
                {
                    if (request.IsGet())
                    {
                        return this._ignoreInvalidPackets.ToString() ?? "";
                    }
                    this._ignoreInvalidPackets = request.GetBoolValue();
                }
                else if (request.IsName("SSHKeepAliveInterval"))
                {
                    if (request.IsGet())
                    {
                        return this._keepAliveInterval.ToString() ?? "";
                    }
                    this._keepAliveInterval = request.GetIntValue();
                }
                else if (request.IsName("SSHKeepAliveCountMax"))
                {
                    if (request.IsGet())
                    {
                        return this._keepAliveCountMax.ToString() ?? "";
                    }
                    this._keepAliveCountMax = request.GetIntValue();
                }
                else if (request.IsName("MaxChannelCount"))
                {
                    if (request.IsGet())
                    {
                        return this._maxChannelCount.ToString() ?? "";
                    }
                    this._maxChannelCount = request.GetIntValue();
                }
                else if (request.IsName("DefaultChannelIdleTimeout"))
                {
                    if (request.IsGet())
                    {
                        return this._defaultChannelIdleTimeout.ToString() ?? "";
                    }
                    this._defaultChannelIdleTimeout = request.GetIntValue();
                }
                else if (request.IsName("LogLevel"))
                {
                    if (request.IsGet())
                    {
                        return this._logLevel.ToString() ?? "";
                    }
                    this._logLevel = request.GetIntValue();
                }
                else if (request.IsName("AcceptData") && !StringHelper.IsEmpty(request.GetIndex()))
                {
                    if (request.IsGet())
                    {
                        return GetChannel(request.GetIndex()).IsReceiveEnabled().ToString() ?? "";
                    }
                    GetChannel(request.GetIndex()).SetReceiveEnabled(request.GetBoolValue());
                }
                else if (request.IsName("SSHVersionPattern"))
                {
                    if (request.IsGet())
                    {
                        return this._versionPattern;
                    }
                    this._versionPattern = request.GetRawValue();
                }
                else if (request.IsName("MaxChannelDataLength") && !StringHelper.IsEmpty(request.GetIndex()))
                {
                    if (request.IsGet())
                    {
                        return GetChannel(request.GetIndex()).GetMinBytes().ToString() ?? "";
                    }
                    GetChannel(request.GetIndex()).SetMinBytes(request.GetIntValue());
                }
                else if (request.IsName("ChannelDataEOL") && !StringHelper.IsEmpty(request.GetIndex()))
                {
                    if (request.IsGet())
                    {
                        return GetChannel(request.GetIndex()).GetDelimiter();
                    }
                    GetChannel(request.GetIndex()).SetDelimiter(request.GetValue());
                }
                else
                {
                    // ChannelDataEOLFound is get-only; a set of it falls through to the base
                    // class.
                    if (request.IsName("ChannelDataEOLFound") && !StringHelper.IsEmpty(request.GetIndex()) && request.IsGet())
                    {
                        return GetChannel(request.GetIndex()).IsDelimiterFound().ToString() ?? "";
                    }
                    if (request.IsName("UseStrictKeyExchange"))
                    {
                        if (request.IsGet())
                        {
                            return this._strictKexMode.ToString() ?? "";
                        }
                        this._strictKexMode = request.GetIntValue();
                    }
                    else
                    {
                        if (request.IsName("NegotiatedStrictKex") && request.IsGet())
                        {
                            return IsStrictKexNegotiated().ToString() ?? "";
                        }
                        // Unknown names are handled by the base class, whose result is returned
                        // unchanged.
                        return base.GetOrSetConfig(request);
                    }
                }
            }
            // Every successful set reaches this line and returns an empty string.
            return "";
        }
        public void SetChannelReadThreshold(string channelId, int threshold)
        {
            GetChannel(channelId).SetReadThreshold(threshold);
        }
        public void SendChannelData(string channelId, byte[] data)
        {
            GetChannel(channelId).DeliverAll(data);
        }
        public void SendChannelText(string channelId, string text)
        {
            SendChannelData(channelId, StringHelper.GetBytes(text, GetCharset()));
        }
        /// <summary>
        /// Blocks when timeout units are positive. With 0, the non-blocking path throws 135 instead
        /// of waiting, and later resumes through OnChannelData.
        /// </summary>
        public void SendChannelBytes(string channelId, byte[] data)
        {
            SshChannel3 channel = GetChannel(channelId);
            if (GetTimeoutUnits() > 0)
            {
                WriteChannelDataBlocking(channel, data);
            }
            else
            {
                WriteChannelDataNonBlocking(channel, data);
            }
        }
        public void CloseChannelById(string channelId)
        {
            CloseChannel(GetChannel(channelId));
        }
        public byte[] ReadRequestField(byte[] data, string field)
        {
            return ChannelRequestCodec.ReadRequestField(data, field);
        }
        public string ReadRequestFieldText(byte[] data, string field)
        {
            return ChannelRequestCodec.ReadFieldAsString(data, field);
        }
        public byte[] WriteRequestField(byte[] data, string field, string value)
        {
            return ChannelRequestCodec.WriteRequestField(data, field, value);
        }
        public string EncodePacket(byte[] data)
        {
            return ChannelRequestCodec.DecodeString(data);
        }
        public byte[] DecodePacket(string value)
        {
            return ChannelRequestCodec.EncodeString(value);
        }
        /// <summary>
        /// An empty channelId sends the payload with no recipient field. Otherwise the channel's
        /// recipient id is written first, and an unknown id throws 1021.
        /// </summary>
        public void SendRawMessage(string channelId, int messageType, byte[] payload)
        {
            ByteReader message = CreateMessage((byte)messageType);
            if (!channelId.Equals(""))
            {
                SshChannel3 channel = GetChannel(channelId);
                message.WriteInt(channel.GetRecipientChannel());
            }
            message.WriteRaw(payload);
            SendPacket(message);
        }
        /// <summary>
        /// Message buffers built here keep five leading bytes for the length and padding fields;
        /// SendPacketCore, PrepareAlgorithmNegotiation and DescribePacket all skip them at offset
        /// 5.
        /// </summary>
        public static ByteReader CreateMessage(byte messageType)
        {
            return ChannelRequestCodec.CreateRequestPacket(messageType);
        }
        /// <summary>
        /// Hook for subclasses, run once from the constructor after the fields are reset.
        /// </summary>
        protected internal virtual void ApplyDefaultPort()
        {
        }
        protected internal void SendPacket(ByteReader packet)
        {
            SendPacket(packet, false);
        }
        /// <summary>
        /// duringKeyExchange lets key exchange messages skip the wait for _state 4. Without it,
        /// those messages would deadlock behind the exchange they belong to.
        /// </summary>
        protected internal void SendPacket(ByteReader packet, bool duringKeyExchange)
        {
            SendPacketCore(packet, duringKeyExchange, false);
        }
        protected internal virtual bool IsKeyExchangeComplete()
        {
            return this._state == 4;
        }
        /// <summary>
        /// Frames, compresses, MACs, encrypts and writes one message. The _sending flag is claimed
        /// under _syncRoot and the lock is then released while the packet is built, so other
        /// senders wait on the flag rather than the lock. With nonBlocking, cases that would wait
        /// throw instead: 1133 for key exchange, 1130 for unflushed output and 135 for a full
        /// socket. The sequence number advances once the bytes are written or queued.
        /// </summary>
        protected internal void SendPacketCore(ByteReader packet, bool duringKeyExchange, bool nonBlocking)
        {
            lock (_syncRoot)
            {
                while (this._sending)
                {
                    WaitUntilDeadline();
                }
                if (!duringKeyExchange)
                {
                    // Ordinary traffic waits through the whole first key exchange and through any
                    // renegotiation in progress.
                    while (!IsKeyExchangeComplete() || this._keyReexchangeInProgress)
                    {
                        if (nonBlocking)
                        {
                            throw new EngineException(1133, "would block, reason: key reExchange");
                        }
                        WaitUntilDeadline();
                    }
                }
                this._sending = true;
            }
            byte[] output;
            int payloadLength, packetLength, paddingLength;
            try
            {
                // Bytes left over from an earlier would-block write go out first so packets stay
                // in order. If this fails, the flag is released before rethrowing.
                FlushPendingOutput(nonBlocking);
            }
            catch (EngineException ex)
            {
                this._sending = false;
                throw ex;
            }
            LogPacket(packet, true);
            output = null;
            payloadLength = packet.GetLength();
            packetLength = 0;
            paddingLength = 0;
            try
            {
                // Compresses the payload after the five header bytes in chunks of at most 65530
                // bytes into _compressBuffer, growing it by 64 KB whenever it fills. Each chunk is
                // sync-flushed so its output is complete within this packet. payloadLength then
                // becomes 5 plus the compressed size, and the copies below take from
                // _compressBuffer.
                if (this._compressor != null)
                {
                    int compressedLength = 0;
                    if (!this._compressHeaderWritten)
                    {
                        StreamUtil.CopyArray(ZlibHeader, 0, this._compressBuffer, 0, ZlibHeader.Length);
                        compressedLength += ZlibHeader.Length;
                        this._compressHeaderWritten = true;
                    }
                    byte[] source = packet.GetBuffer();
                    int offset = 5;
                    int chunk = 0;
                    while (offset < payloadLength)
                    {
                        this._compressor.ResetOutput();
                        chunk = ((payloadLength - offset < 65530) ? (payloadLength - offset) : 65530);
                        this._compressor.SetInput(source, offset, chunk);
                        do
                        {
                            if (this._compressBuffer.Length == compressedLength)
                            {
                                byte[] grown = new byte[compressedLength + 65536];
                                StreamUtil.CopyArray(this._compressBuffer, 0, grown, 0, compressedLength);
                                this._compressBuffer = grown;
                            }
                            this._compressor.SyncFlush();
                            compressedLength += this._compressor.Deflate(this._compressBuffer, compressedLength, this._compressBuffer.Length - compressedLength);
                        } while (!this._compressor.IsInputConsumed());
                        compressedLength += this._compressor.FlushRemaining(this._compressBuffer, compressedLength, this._compressBuffer.Length - compressedLength);
                        offset += chunk;
                    }
                    payloadLength = 5 + compressedLength;
                }
                // For AEAD ciphers the length field excludes itself and the 16-byte tag. For
                // example, with 16-byte blocks and a payloadLength of 15, max(19, 16) rounds up to
                // 32, packetLength is 52 and padding is 21. The length field holds 32, the bytes
                // from offset 4 up to the tag.
                if (IsOutAead())
                {
                    packetLength = 4 + StringHelper.RoundUp(Math.Max(payloadLength + 4, 16), this._outBlockSize) + 16;
                    paddingLength = packetLength - payloadLength - 16;
                    output = new byte[packetLength];
                    StringHelper.WriteNumber((long)(packetLength - 4 - 16), output, 0, 4);
                    output[4] = (byte)paddingLength;
                    if (this._compressor != null)
                    {
                        StreamUtil.CopyArray(this._compressBuffer, 0, output, 5, payloadLength - 5);
                    }
                    else
                    {
                        packet.CopyTo(5, payloadLength - 5, output, 5);
                    }
                    CryptoDispatcher.FillRandomBytes(output, packetLength - paddingLength - 16, paddingLength);
                    try
                    {
                        // For cipher id 16, the outgoing header key first encrypts the 4 length
                        // bytes in place with the current nonce; DecryptChachaLength serves both
                        // directions.
                        if (this._outCipher.GetAlgorithmId() == 16)
                        {
                            DecryptChachaLength(output, 0, this._inIv, output, 0, false);
                        }
                        if (this._outCipher.GetAlgorithmId() == 15 && (packetLength - 4 - 16) % 16 != 0)
                        {
                            throw new EngineException(1014, "Invalid packet.");
                        }
                        // The 4 length bytes go with the nonce into
                        // SetInitializationVectorWithValidation; the body is encrypted with the
                        // tag appended, copied back from offset 4, and the nonce is incremented
                        // for the next packet.
                        byte[] header = new byte[4];
                        StreamUtil.CopyArray(output, 0, header, 0, 4);
                        this._outCipher.SetInitializationVectorWithValidation(this._inIv, 16, header, true);
                        byte[] encrypted = this._outCipher.EncryptFinalBlock(output, 4, packetLength - 4 - 16, true);
                        StreamUtil.CopyArray(encrypted, 0, output, 4, encrypted.Length);
                        IncrementCounter(this._inIv);
                    }
                    catch (Exception ex3)
                    {
                        string text = "Packet encryption failed: " + EngineException.MessageOf(ex3);
                        throw new EngineException(1014, text);
                    }
                }
                else
                {
                    // ETM aligns only the part after the length field, since that field stays
                    // clear. For example, a payloadLength of 15 with 16-byte blocks rounds to 16,
                    // giving a packetLength of 20 and 5 bytes of padding.
                    if (this._outEtm)
                    {
                        int alignedLength = StringHelper.RoundUp(Math.Max(payloadLength - 4 + 4, 12), this._outBlockSize);
                        packetLength = alignedLength + 4;
                    }
                    else
                    {
                        // Without ETM the whole packet is block-aligned with at least 4 bytes of
                        // padding. For example, a payloadLength of 15 with 8-byte blocks gives 19,
                        // rounded to 24, with 9 bytes of padding and a length field of 20.
                        packetLength = StringHelper.RoundUp(Math.Max(payloadLength + 4, 16), this._outBlockSize);
                    }
                    paddingLength = packetLength - payloadLength;
                    output = new byte[packetLength + this._outMacLength];
                    StringHelper.WriteNumber((long)(packetLength - 4), output, 0, 4);
                    output[4] = (byte)paddingLength;
                    if (this._compressor != null)
                    {
                        StreamUtil.CopyArray(this._compressBuffer, 0, output, 5, payloadLength - 5);
                    }
                    else
                    {
                        packet.CopyTo(5, payloadLength - 5, output, 5);
                    }
                    // The padding is filled with random bytes.
                    CryptoDispatcher.FillRandomBytes(output, packetLength - paddingLength, paddingLength);
                    // ETM encrypts everything after the length field before the MAC is taken, so
                    // the MAC covers ciphertext.
                    if (this._outCipher != null && this._outEtm)
                    {
                        ApplyCipher(this._inIv, output, 4, packetLength - 4, output, 4, false);
                    }
                    // HMAC covers the 4-byte sequence number, then the packet as it stands:
                    // plaintext, or ciphertext under ETM. The tag is placed right after the
                    // packet.
                    if (this._outHmac != null)
                    {
                        this._outHmac.FinalizeQuietly();
                        byte[] sequence = StringHelper.IntToBytes(this._outSequence);
                        this._outHmac.AppendHmacData(sequence, false);
                        this._outHmac.AppendHmacRange(output, 0, packetLength, true);
                        StreamUtil.CopyArray(this._outHmac.GetHmacValue(), 0, output, packetLength, this._outMacLength);
                    }
                    else if (this._outUmac != null)
                    {
                        this._outUmac.AppendUmacRange(output, 0, packetLength);
                        this._outUmac.AppendUmacData(StringHelper.ToUInt32Bytes(this._outSequence));
                        StreamUtil.CopyArray(this._outUmac.GetUmacTag(), 0, output, packetLength, this._outMacLength);
                    }
                    // Without ETM the whole packet, length included, is encrypted after the MAC
                    // was taken over the plaintext.
                    if (this._outCipher != null && !this._outEtm)
                    {
                        ApplyCipher(this._inIv, output, 0, packetLength, output, 0, false);
                    }
                }
            }
            catch (Exception ex4)
            {
                // Any framing failure drops the connection, then releases the flag and wakes
                // waiters before rethrowing as 1014.
                string text2 = "Error encrypting packet: " + EngineException.MessageOf(ex4);
                try
                {
                    ChangeConnection(false, false);
                }
                finally
                {
                    lock (_syncRoot)
                    {
                        this._sending = false;
                        ThreadHelper.PulseAll(_syncRoot);
                    }
                }
                throw new EngineException(ex4, 1014, text2);
            }
            // Writes under the lock. A 135 from the non-blocking path means SendNonBlocking queued
            // the rest in _pendingOutput, so the packet still counts as sent; the sequence number
            // advances before that error is rethrown.
            lock (_syncRoot)
            {
                EngineException wouldBlock = null;
                try
                {
                    if (nonBlocking)
                    {
                        this.SendNonBlocking(output, packetLength + this._outMacLength);
                    }
                    else
                    {
                        this.WriteBytes(output, 0, packetLength + this._outMacLength, 1);
                    }
                }
                catch (Exception ex6)
                {
                    if (ex6 is EngineException && ((EngineException)ex6).GetCode() == 135)
                    {
                        wouldBlock = (EngineException)ex6;
                    }
                    else
                    {
                        try
                        {
                            ChangeConnection(false, false);
                        }
                        finally
                        {
                            this._sending = false;
                        }
                        string text3 = "Error sending packet: " + EngineException.MessageOf(ex6);
                        throw new EngineException(ex6, 1000, text3);
                    }
                }
                this._outSequence++;
                this._sending = false;
                if (this._state == 4)
                {
                    // Only traffic sent after keys are in force counts toward the renegotiation
                    // threshold.
                    this._bytesSinceKex += packetLength;
                }
                if (wouldBlock != null)
                {
                    throw wouldBlock;
                }
                ThreadHelper.PulseAll(_syncRoot);
            }
        }
        /// <summary>
        /// Waits for any send or WaitForMessage loop in flight before the base completion runs.
        /// _disposingFlag stops a nested call from waiting a second time.
        /// </summary>
        internal override void WaitForCompletion()
        {
            if (!IsConnected())
            {
                return;
            }
            lock (_syncRoot)
            {
                if (!this._disposingFlag)
                {
                    this._disposingFlag = true;
                    while (this._sending || this._waitingForPacket)
                    {
                        WaitUntilDeadline();
                    }
                }
                base.WaitForCompletion();
                this._disposingFlag = false;
                ThreadHelper.PulseAll(_syncRoot);
            }
        }

        /// <summary>
        /// Blocks until a queued message exists and checks the connection after each wait, throwing
        /// 1001 if it dropped. The head is returned and removed in the finally block.
        /// </summary>
        protected internal ByteReader ReadPacket()
        {
            lock (_syncRoot)
            {
                while (this._incomingPackets.Count == 0)
                {
                    WaitUntilDeadline();
                    if (!IsConnected())
                    {
                        string text = "Encountered error while waiting for packet: remote end disconnected.";
                        throw new EngineException(1001, text);
                    }
                }
                try
                {
                    return (ByteReader)this._incomingPackets[0];
                }
                finally
                {
                    this._incomingPackets.RemoveAt(0);
                }
            }
        }
        /// <summary>
        /// Sends a disconnect message holding the reason code, the description and an empty
        /// language tag.
        /// </summary>
        protected internal void SendDisconnect(int reasonCode, string description)
        {
            this.LogInfo("Disconnecting: [" + reasonCode.ToString() + "] " + description);
            ByteReader message = CreateMessage(1);
            message.WriteInt(reasonCode);
            message.WriteString(description);
            message.WriteString("");
            SendPacket(message);
        }
        protected internal void DisconnectWithReason(int reasonCode, string description)
        {
            SendDisconnect(reasonCode, description);
            ChangeConnection(false, false);
        }
        /// <summary>
        /// Unless _expectRawSignature is set, the blob is an algorithm name followed by the
        /// signature, and a non-empty expected name must match it or 1010 is thrown. The hash is
        /// SHA1 unless the name is rsa-sha2-256 or rsa-sha2-512.
        /// </summary>
        protected internal bool VerifySignature(NativeCertificate key, string algorithm, byte[] signatureBlob, byte[] data)
        {
            ByteReader reader = new ByteReader(signatureBlob);
            byte[] signature;
            if (this._expectRawSignature)
            {
                signature = signatureBlob;
            }
            else
            {
                string found = reader.ReadString();
                if (algorithm.Length > 0 && !algorithm.Equals(found))
                {
                    string text2 = "Cannot verify signature: found public key algorithm \"" + found + "\" while parsing signature blob; expected \"" + algorithm + "\".";
                    throw new EngineException(1010, text2);
                }
                signature = reader.ReadBytes();
            }
            string hashName = "SHA1";
            if (algorithm.Equals("rsa-sha2-256"))
            {
                hashName = "SHA256";
            }
            else if (algorithm.Equals("rsa-sha2-512"))
            {
                hashName = "SHA512";
            }
            // For key id 3, the signature holds two length-prefixed integers. Each is padded to
            // the key's field size and the two are joined before SignatureHelper.Verify.
            if (key.GetKeyAlgorithmId() == 3)
            {
                CipherKey ecKey = (CipherKey)CertEncoder.ToEcKey(key);
                ByteReader signatureReader = new ByteReader(signature);
                BufferUtil joined = new BufferUtil();
                joined.Append(CipherKey.PadToSize(signatureReader.ReadBytes(), ecKey.GetFieldSize()));
                joined.Append(CipherKey.PadToSize(signatureReader.ReadBytes(), ecKey.GetFieldSize()));
                signature = joined.ToArray();
            }
            return SignatureHelper.Verify(key, signature, data, hashName);
        }
        /// <summary>
        /// Drops one leading zero byte: 00 C3 5A becomes C3 5A, while 7F 01 is unchanged. Null
        /// stays null.
        /// </summary>
        private static byte[] ToUnsignedBytes(ValueItem value)
        {
            if (value == null)
            {
                return null;
            }
            byte[] bytes = value.ToByteArray();
            if (bytes[0] == 0)
            {
                bytes = StringHelper.SubArray(bytes, 1, bytes.Length - 1);
            }
            return bytes;
        }
        /// <summary>
        /// Converts a certificate's key into the form this class signs or encodes with:
        /// RSAParameters for key id 1, an EC key for 3, an Edwards key for 4 and DSAParameters for
        /// the rest. With publicOnly false, a missing or unreadable private key returns null, which
        /// is why exceptions from GetPrivateKeyObject are swallowed. Null also comes back when
        /// neither half exists.
        /// </summary>
        public static object GetKeyParameters(NativeCertificate certificate, bool publicOnly)
        {
            if (certificate.GetKeyAlgorithmId() == 1)
            {
                IKeyProvider2 privateKey = null;
                IFieldSource publicKey;
                if (!publicOnly)
                {
                    try
                    {
                        privateKey = (IKeyProvider2)certificate.GetPrivateKeyObject();
                    }
                    catch (Exception)
                    {
                    }
                    if (privateKey == null)
                    {
                        return null;
                    }
                }
                publicKey = (IFieldSource)certificate.GetPublicKeyObject();
                if (privateKey == null && publicKey == null)
                {
                    return null;
                }
                RSAParameters result = default(RSAParameters);
                if (publicKey != null)
                {
                    result.Modulus = ToUnsignedBytes(publicKey.GetModulus());
                    result.Exponent = ToUnsignedBytes(publicKey.GetPublicExponent());
                }
                // Private-key values overwrite the modulus taken from the public half. The CRT
                // fields are filled only when the private key is an IValueTable.
                if (privateKey != null)
                {
                    result.Modulus = ToUnsignedBytes(privateKey.GetModulus());
                    result.D = ToUnsignedBytes(privateKey.GetPrivateExponent());
                    if (privateKey is IValueTable)
                    {
                        IValueTable crtKey = (IValueTable)privateKey;
                        result.Exponent = ToUnsignedBytes(crtKey.GetPublicExponent());
                        result.P = ToUnsignedBytes(crtKey.GetPrimeP());
                        result.Q = ToUnsignedBytes(crtKey.GetPrimeQ());
                        result.DP = ToUnsignedBytes(crtKey.GetExponentP());
                        result.DQ = ToUnsignedBytes(crtKey.GetExponentQ());
                        result.InverseQ = ToUnsignedBytes(crtKey.GetCoefficient());
                    }
                }
                return result;
            }
            if (certificate.GetKeyAlgorithmId() == 3)
            {
                IStorageReader ecPrivate = null;
                IBlockSetSource ecPublic;
                if (!publicOnly)
                {
                    try
                    {
                        ecPrivate = (IStorageReader)certificate.GetPrivateKeyObject();
                    }
                    catch (Exception)
                    {
                    }
                    if (ecPrivate == null)
                    {
                        return null;
                    }
                }
                ecPublic = (IBlockSetSource)certificate.GetPublicKeyObject();
                if (ecPrivate == null && ecPublic == null)
                {
                    return null;
                }
                return CertEncoder.CreateEcKey(ecPrivate, ecPublic);
            }
            if (certificate.GetKeyAlgorithmId() == 4)
            {
                EdDsaPrivateKey edPrivate = null;
                EdDsaPublicKey edPublic;
                if (!publicOnly)
                {
                    try
                    {
                        edPrivate = (EdDsaPrivateKey)certificate.GetPrivateKeyObject();
                    }
                    catch (Exception)
                    {
                    }
                    if (edPrivate == null)
                    {
                        return null;
                    }
                }
                edPublic = (EdDsaPublicKey)certificate.GetPublicKeyObject();
                if (edPrivate == null && edPublic == null)
                {
                    return null;
                }
                return CertEncoder.CreateEdKey(edPrivate, edPublic);
            }
            IValueSource dsaPrivate = null;
            IGroupReader dsaPublic;
            if (!publicOnly)
            {
                try
                {
                    dsaPrivate = (IValueSource)certificate.GetPrivateKeyObject();
                }
                catch (Exception)
                {
                }
                if (dsaPrivate == null)
                {
                    return null;
                }
            }
            dsaPublic = (IGroupReader)certificate.GetPublicKeyObject();
            if (dsaPrivate == null && dsaPublic == null)
            {
                return null;
            }
            DSAParameters result2 = default(DSAParameters);
            IGroupAccessor group = null;
            // The group parameters come from the public half when present, otherwise from the
            // private half.
            if (dsaPublic != null)
            {
                result2.Y = ToUnsignedBytes(dsaPublic.GetPublicValue());
                group = dsaPublic.GetParameters();
            }
            if (dsaPrivate != null)
            {
                result2.X = ToUnsignedBytes(dsaPrivate.GetPublicValue());
                if (dsaPublic == null)
                {
                    group = dsaPrivate.GetParameters();
                }
            }
            if (group != null)
            {
                result2.P = ToUnsignedBytes(group.GetPrime());
                result2.G = ToUnsignedBytes(group.GetGenerator());
                result2.Q = ToUnsignedBytes(group.GetSubprime());
            }
            return result2;
        }

        /// <summary>
        /// Signs data with _hostKey and writes a total length followed by the algorithm name and
        /// the signature. Certificate names and rsa-sha2 names reduce to their base signature name
        /// and pick the hash; any failure becomes 1013.
        /// </summary>
        protected internal void WriteSignature(ByteReader output, byte[] data, string algorithm)
        {
            try
            {
                byte[] signature = null;
                string hashName = "SHA1";
                if (algorithm.Equals("ssh-rsa-cert-v01@openssh.com"))
                {
                    algorithm = "ssh-rsa";
                }
                else if (algorithm.Equals("rsa-sha2-256-cert-v01@openssh.com") || algorithm.Equals("rsa-sha2-256"))
                {
                    hashName = "SHA256";
                    algorithm = "rsa-sha2-256";
                }
                else if (algorithm.Equals("rsa-sha2-512-cert-v01@openssh.com") || algorithm.Equals("rsa-sha2-512"))
                {
                    hashName = "SHA512";
                    algorithm = "rsa-sha2-512";
                }
                signature = SignatureHelper.Sign(this._hostKey, data, hashName);
                string name = "";
                // RSA keeps the mapped name, or uses ssh-rsa when the name is empty.
                if (this._hostKey.GetKeyAlgorithmId() == 1)
                {
                    if (!StringHelper.IsEmpty(algorithm))
                    {
                        name = algorithm;
                    }
                    else
                    {
                        name = "ssh-rsa";
                    }
                }
                else if (this._hostKey.GetKeyAlgorithmId() == 3 || this._hostKey.GetKeyAlgorithmId() == 4)
                {
                    CipherKey key;
                    if (this._hostKey.GetKeyAlgorithmId() == 3)
                    {
                        key = (CipherKey)CertEncoder.ToEcKey(this._hostKey);
                    }
                    else
                    {
                        key = (CipherKey)CertEncoder.ToEdKey(this._hostKey);
                    }
                    // Curve ids 0 to 4 give the names below; any other id leaves the name empty.
                    if (key.CurveId == 0)
                    {
                        name = "ecdsa-sha2-nistp256";
                    }
                    else if (key.CurveId == 1)
                    {
                        name = "ecdsa-sha2-nistp384";
                    }
                    else if (key.CurveId == 2)
                    {
                        name = "ecdsa-sha2-nistp521";
                    }
                    else if (key.CurveId == 3)
                    {
                        name = "ssh-ed25519";
                    }
                    else if (key.CurveId == 4)
                    {
                        name = "ssh-ed448";
                    }
                    // Non-Edwards signatures are split into two equal halves, and each half is
                    // re-encoded as an unsigned mpint. A 64-byte result splits at 32.
                    if (!key.IsEdwardsCurve())
                    {
                        ByteReader writer = new ByteReader();
                        int half = signature.Length / 2;
                        writer.WriteBytes(CryptoFactory.ToUnsignedMpint(StringHelper.SubArray(signature, 0, half)));
                        writer.WriteBytes(CryptoFactory.ToUnsignedMpint(StringHelper.SubArray(signature, half, half)));
                        signature = writer.ToArray();
                    }
                }
                else if (!StringHelper.IsEmpty(algorithm))
                {
                    name = algorithm;
                }
                else
                {
                    name = "ssh-dss";
                }
                // The outer length covers both length-prefixed fields: 4 + name + 4 + signature.
                // For example, ssh-ed25519 (11 bytes) with a 64-byte signature gives 83.
                output.WriteInt(name.Length + signature.Length + 8);
                output.WriteString(name);
                output.WriteBytes(signature);
            }
            catch (Exception ex)
            {
                string text3 = "Cannot sign data: " + EngineException.MessageOf(ex);
                throw new EngineException(1013, text3);
            }
        }
        /// <summary>
        /// Sends one data message and charges count against the channel's credit. A channel with an
        /// idle timeout gets a new deadline: now plus the timeout converted to milliseconds with
        /// MillisPerUnit.
        /// </summary>
        protected internal virtual void SendChannelDataPacket(SshChannel3 channel, byte[] data, int offset, int count)
        {
            ByteReader message = CreateMessage(94);
            message.WriteInt(channel.GetRecipientChannel());
            message.WriteBytes(data, offset, count);
            SendPacket(message);
            channel.ReduceCredit(count);
            if (channel.GetPendingSkip() > 0)
            {
                channel.SetByteCount(StreamUtil.CurrentUnixMilliseconds() + channel.GetPendingSkip() * base.MillisPerUnit);
            }
        }
        /// <summary>
        /// Blocking write. It waits while credit is 0, failing with 1001 if the connection drops or
        /// close was sent, then sends the largest chunk ComputeWindowSize allows under
        /// _maxPacketSize, and repeats until all count bytes are out.
        /// </summary>
        protected internal virtual void WriteChannelData(SshChannel3 channel, byte[] data, int offset, int count)
        {
            int written = 0;
            int chunk = 0;
            while (written < count)
            {
                while (channel.GetCredit() == 0L)
                {
                    WaitUntilDeadline();
                    if (!IsConnected() || channel.IsCloseSent())
                    {
                        string text = "Cannot send channel data: remote end disconnected before adjusting window.";
                        throw new EngineException(1001, text);
                    }
                }
                lock (_syncRoot)
                {
                    chunk = channel.ComputeWindowSize(count - written, _maxPacketSize);
                    SendChannelDataPacket(channel, data, offset + written, chunk);
                    written += chunk;
                }
            }
        }

        protected internal void WriteChannelDataBlocking(SshChannel3 channel, byte[] data)
        {
            WriteChannelData(channel, data, 0, data.Length);
        }
        protected internal void WriteChannelDataNonBlocking(SshChannel3 channel, byte[] data)
        {
            WriteChannelDataNonBlocking(channel, data, 0, data.Length);
        }
        /// <summary>
        /// Non-blocking write. Progress is kept in the channel's priority value, reset to 0 at the
        /// start, so every call begins at offset. Each stop throws 135 and sets a bit in the
        /// request count: 1 for a zero window, 2 for key exchange, 4 for a blocked socket.
        /// ResumeChannels and OnChannelWindowAdjust clear these bits and call OnChannelData.
        /// </summary>
        protected internal void WriteChannelDataNonBlocking(SshChannel3 channel, byte[] data, int offset, int count)
        {
            channel.SetPriority(0);
            // A channel that still has a would-block bit set from an earlier attempt is refused at
            // once.
            if (!channel.IsRequestIdle())
            {
                throw new EngineException(135, "The channel is blocked. Please try to send later.");
            }
            while (channel.GetPriority() < count)
            {
                if (!IsKeyExchangeComplete())
                {
                    channel.SetRequestCount(channel.GetRequestCount() | 2);
                    throw new EngineException(135, "The channel key-reexchange is started. Please try to send later.");
                }
                if (channel.GetCredit() == 0L)
                {
                    channel.SetRequestCount(channel.GetRequestCount() | 1);
                    throw new EngineException(135, "The channel's remote window is 0. Please try to send later.");
                }
                int chunk = channel.ComputeWindowSize(count - channel.GetPriority(), _maxPacketSize);
                ByteReader message = CreateMessage(94);
                message.WriteInt(channel.GetRecipientChannel());
                message.WriteBytes(data, offset + channel.GetPriority(), chunk);
                try
                {
                    // A 135 from SendPacketCore means the packet was queued in _pendingOutput, so
                    // the chunk is counted before the error is rethrown. A 1133 or 1130 means
                    // nothing was sent, and each is turned into 135 with the matching bit.
                    SendPacketCore(message, false, true);
                }
                catch (EngineException ex)
                {
                    if (ex.GetCode() == 135)
                    {
                        channel.ReduceCredit(chunk);
                        channel.SetPriority(channel.GetPriority() + chunk);
                        channel.SetRequestCount(channel.GetRequestCount() | 4);
                    }
                    else
                    {
                        if (ex.GetCode() == 1133)
                        {
                            channel.SetRequestCount(channel.GetRequestCount() | 2);
                            throw new EngineException(135, "Operation would block");
                        }
                        if (ex.GetCode() == 1130)
                        {
                            channel.SetRequestCount(channel.GetRequestCount() | 4);
                            throw new EngineException(135, "Operation would block.");
                        }
                    }
                    throw ex;
                }
                channel.ReduceCredit(chunk);
                channel.SetPriority(channel.GetPriority() + chunk);
            }
        }
        /// <summary>
        /// On 135, every channel is flagged as socket-blocked and the unsent tail from
        /// GetBytesSent() onward is queued for FlushPendingOutput; the error is rethrown either
        /// way.
        /// </summary>
        protected internal void SendNonBlocking(byte[] data, int length)
        {
            try
            {
                WriteNonBlocking(data, 0, length);
            }
            catch (EngineException ex)
            {
                if (ex.GetCode() == 135)
                {
                    IEnumerator enumerator = ThreadHelper.GetKeys(_channels);
                    while (enumerator.MoveNext())
                    {
                        SshChannel3 channel = (SshChannel3)ThreadHelper.Get(_channels, enumerator.Current);
                        channel.SetRequestCount(channel.GetRequestCount() | 4);
                    }
                    _pendingOutput.AppendRange(data, GetBytesSent(), length - GetBytesSent());
                }
                throw ex;
            }
        }
        /// <summary>
        /// Pumps queued messages until one whose type is in messageTypes arrives, or takes the
        /// first one when the array is empty, and returns it. Other messages go to DispatchMessage;
        /// since ReadPacket has already removed them, one that DispatchMessage declines here is not
        /// queued again.
        /// </summary>
        protected internal ByteReader WaitForMessage(byte[] messageTypes)
        {
            this._waitingForPacket = true;
            ByteReader packet = null;
            lock (_syncRoot)
            {
                try
                {
                    while (this._waitingForPacket)
                    {
                        packet = ReadPacket();
                        if (packet != null)
                        {
                            for (int i = 0; i < messageTypes.Length && this._waitingForPacket; i++)
                            {
                                this._waitingForPacket = !(GetMessageType(packet) == messageTypes[i]);
                            }
                            if (messageTypes.Length == 0)
                            {
                                this._waitingForPacket = false;
                            }
                            if (this._waitingForPacket)
                            {
                                DispatchMessage(packet);
                            }
                        }
                    }
                }
                finally
                {
                    this._waitingForPacket = false;
                    ThreadHelper.PulseAll(_syncRoot);
                }
            }
            return packet;
        }

        protected internal ByteReader WaitForMessage(byte messageType)
        {
            return WaitForMessage(new byte[1] { messageType });
        }
        protected internal ByteReader SendAndWait(ByteReader packet, byte messageType)
        {
            return SendAndWait(packet, new byte[1] { messageType });
        }
        protected internal ByteReader SendAndWait(ByteReader packet, byte[] messageTypes)
        {
            lock (_syncRoot)
            {
                SendPacket(packet);
                return WaitForMessage(messageTypes);
            }
        }
        /// <summary>
        /// Begins a fresh connection. It resets sequence numbers, ciphers, MACs, compression and
        /// the read state machine, and clears DH and hash material, channels and queued messages.
        /// It then exchanges version lines and runs the first key exchange. Block sizes start at 8,
        /// so the first clear header read in ProcessInput takes 8 bytes.
        /// </summary>
        protected internal virtual void StartSession()
        {
            this._authenticated = false;
            // FIPS mode limits group-exchange requests to 4096 bits.
            if (ByteConstants.FipsMode && _dhMaxSize > 4096)
            {
                _dhMaxSize = 4096;
            }
            this._outSequence = 0;
            this._inSequence = 0;
            this._outCipher = null;
            this._inCipher = null;
            this._outChachaHeaderKey = null;
            this._inChachaHeaderKey = null;
            this._outHmac = null;
            this._inHmac = null;
            this._inEtm = false;
            this._outEtm = false;
            this._outMacLength = 0;
            this._inMacLength = 0;
            this._inMacIndex = 0;
            this._compressBuffer = ByteConstants.Empty;
            this._decompressBuffer = ByteConstants.Empty;
            this._inMac = ByteConstants.Empty;
            this._compressor = null;
            this._decompressor = null;
            this._compressHeaderWritten = false;
            this._decompressHeaderRead = false;
            this._inState = 0;
            this._inPacketLength = 0;
            this._inRead = 0;
            this._inDecrypted = 0;
            this._outBlockSize = 8;
            this._inBlockSize = 8;
            this._dhPrime = null;
            this._dhGenerator = null;
            this._dhPrivateValue = null;
            this._dhClientPublic = null;
            this._dhServerPublic = null;
            this._sharedSecret = null;
            this._exchangeHashDigest = new CryptoDispatcher();
            this._exchangeHash = null;
            this._sessionId = null;
            this._localVersionBanner = "";
            this._remoteVersionBanner = "";
            this._clientKexInitCookie = null;
            this._serverKexInitCookie = null;
            this._hostKeyBlobCache = null;
            this._nextChannelId = 0;
            this._channels.Clear();
            this._incomingPackets.Clear();
            this._kexCount = 0;
            this._serverSigAlgs = "";
            this._extInfoSupported = false;
            BeginBlockingCall();
            ExchangeVersions();
            StartKeyExchange();
        }
        /// <summary>
        /// Reads lines of up to 1024 characters. Lines before the first one starting with "SSH-"
        /// are kept as banner text joined by CRLF until the banner reaches 65536 characters, after
        /// which the current line is tested anyway. A version line that fails _versionPattern
        /// throws 1002 unless FailOnBadSshVersion is false. Afterwards line mode is turned off so
        /// ProcessInput handles binary packets.
        /// </summary>
        protected internal void ExchangeVersions()
        {
            SendVersionString(this._localVersion);
            this.LogInfo("Sending local version: \"" + this._localVersion + "\".");
            WriteLine(this._localVersion);
            string line = null;
            string banner = "";
            while (true)
            {
                line = ReadLine(1024);
                banner += line;
                if (!line.StartsWith("SSH-", StringComparison.Ordinal) && banner.Length < 65536)
                {
                    banner += "\r\n";
                    continue;
                }
                if (MatchesVersionPattern(line, this._versionPattern))
                {
                    break;
                }
                string text3 = "Unrecognized remote SSH version string format: " + line;
                EngineException ex = new EngineException(1002, text3);
                if (this.FailOnBadSshVersion)
                {
                    throw ex;
                }
                ReportError(ex);
                break;
            }
            this.LogInfo("Read remote version string: \"" + line + "\".");
            ReceiveVersionString(banner);
            SetSingleLineMode(false);
            SetEol(ByteConstants.Empty);
        }
        /// <summary>
        /// Builds and sends the local KEXINIT: 16 random cookie bytes, the kex list, the host key
        /// list, then the cipher, MAC and compression lists twice each (once per direction), two
        /// empty language lists and no guessed packet. The payload from offset 5 goes to
        /// SendKeyExchangeInit, and _state is set to 0 before sending.
        /// </summary>
        protected internal void PrepareAlgorithmNegotiation()
        {
            this.LogInfo("Preparing algorithm negotiation.");
            string kexList = GetKexAlgorithms() + ((base.IsClient() && this._canAcceptData) ? ",ext-info-c" : "");
            // The strict marker for this side's own role is offered only on the first exchange and
            // only when the mode is not 0.
            if (this._kexCount == 0 && this._strictKexMode != 0)
            {
                kexList = kexList + (base.IsClient() ? ",kex-strict-c-v00@openssh.com" : ",kex-strict-s-v00@openssh.com");
            }
            string hostKeyList = GetPublicKeyAlgorithms();
            string cipherList = GetEncryptionAlgorithms();
            string macList = GetMacAlgorithms();
            ByteReader message = CreateMessage(20);
            message.WriteRandomBytes(16);
            message.WriteString(kexList);
            message.WriteString(hostKeyList);
            message.WriteString(cipherList);
            message.WriteString(cipherList);
            message.WriteString(macList);
            message.WriteString(macList);
            message.WriteString(StringHelper.JoinWith(this._compressionAlgorithms, ","));
            message.WriteString(StringHelper.JoinWith(this._compressionAlgorithms, ","));
            message.WriteString("");
            message.WriteString("");
            message.WriteBool(false);
            message.WriteBytes(ByteConstants.Empty);
            SendKeyExchangeInit(message.ToArrayFrom(5));
            this._state = 0;
            this.LogInfo("Sending local enabled algorithm list.");
            LogAlgorithms(true, StringHelper.Split(kexList, ",", true), StringHelper.Split(hostKeyList, ",", true), StringHelper.Split(cipherList, ",", true), StringHelper.Split(macList, ",", true), this._compressionAlgorithms);
            SendPacket(message, true);
        }
        public void SetHostKeyBlobCache(byte[] blob)
        {
            this._hostKeyBlobCache = blob;
        }
        public ValueItem GetDhClientPublic()
        {
            return this._dhClientPublic;
        }
        public ValueItem GetDhServerPublic()
        {
            return this._dhServerPublic;
        }
        /// <summary>
        /// Sets the private exponent from hex and recomputes the public value. _dhGenerator and
        /// _dhPrime must already be set.
        /// </summary>
        public void SetDhPrivateHex(string hex)
        {
            SetDhPublicValue(new ValueItem(hex, 16));
        }
        /// <summary>
        /// Returns an empty string before any private exponent exists.
        /// </summary>
        public string GetDhPrivateHex()
        {
            if (this._dhPrivateValue == null)
            {
                return "";
            }
            return this._dhPrivateValue.ToRadixString(16);
        }
        /// <summary>
        /// Picks the prime, generator 2, the size and the hash from KexAlgorithm, then generates a
        /// key pair and hands the public half to SetDhGroupPublic. Crypto failures become 1006, or
        /// 1034 when the group-exchange hash cannot be set.
        /// </summary>
        public void GenerateDhKeyPair()
        {
            int bits = 0;
            try
            {
                // For fixed groups, each name maps to its own hex prime, a bit size for key
                // generation and an exchange hash, as the branches show.
                if (this.KexAlgorithm.Equals(SshAlgorithms.DhGroup1Sha1))
                {
                    this._dhPrime = new ValueItem("FFFFFFFFFFFFFFFFC90FDAA22168C234C4C6628B80DC1CD129024E088A67CC74020BBEA63B139B22514A08798E3404DDEF9519B3CD3A431B302B0A6DF25F14374FE1356D6D51C245E485B576625E7EC6F44C42E9A637ED6B0BFF5CB6F406B7EDEE386BFB5A899FA5AE9F24117C4B1FE649286651ECE65381FFFFFFFFFFFFFFFF", 16);
                    this._dhGenerator = new ValueItem("2", 10);
                    bits = 1024;
                    this._exchangeHashDigest.BeginHash("SHA1");
                }
                else if (this.KexAlgorithm.Equals(SshAlgorithms.DhGroup14Sha1) || this.KexAlgorithm.Equals(SshAlgorithms.GssGroup14Sha1))
                {
                    this._dhPrime = new ValueItem("FFFFFFFFFFFFFFFFC90FDAA22168C234C4C6628B80DC1CD129024E088A67CC74020BBEA63B139B22514A08798E3404DDEF9519B3CD3A431B302B0A6DF25F14374FE1356D6D51C245E485B576625E7EC6F44C42E9A637ED6B0BFF5CB6F406B7EDEE386BFB5A899FA5AE9F24117C4B1FE649286651ECE45B3DC2007CB8A163BF0598DA48361C55D39A69163FA8FD24CF5F83655D23DCA3AD961C62F356208552BB9ED529077096966D670C354E4ABC9804F1746C08CA18217C32905E462E36CE3BE39E772C180E86039B2783A2EC07A28FB5C55DF06F4C52C9DE2BCBF6955817183995497CEA956AE515D2261898FA051015728E5A8AACAA68FFFFFFFFFFFFFFFF", 16);
                    this._dhGenerator = new ValueItem("2", 10);
                    bits = 2048;
                    this._exchangeHashDigest.BeginHash("SHA1");
                }
                else if (this.KexAlgorithm.Equals(SshAlgorithms.DhGroup14Sha256) || this.KexAlgorithm.Equals(SshAlgorithms.GssGroup14Sha256))
                {
                    this._dhPrime = new ValueItem("FFFFFFFFFFFFFFFFC90FDAA22168C234C4C6628B80DC1CD129024E088A67CC74020BBEA63B139B22514A08798E3404DDEF9519B3CD3A431B302B0A6DF25F14374FE1356D6D51C245E485B576625E7EC6F44C42E9A637ED6B0BFF5CB6F406B7EDEE386BFB5A899FA5AE9F24117C4B1FE649286651ECE45B3DC2007CB8A163BF0598DA48361C55D39A69163FA8FD24CF5F83655D23DCA3AD961C62F356208552BB9ED529077096966D670C354E4ABC9804F1746C08CA18217C32905E462E36CE3BE39E772C180E86039B2783A2EC07A28FB5C55DF06F4C52C9DE2BCBF6955817183995497CEA956AE515D2261898FA051015728E5A8AACAA68FFFFFFFFFFFFFFFF", 16);
                    this._dhGenerator = new ValueItem("2", 10);
                    bits = 2048;
                    this._exchangeHashDigest.BeginHash("SHA256");
                }
                else if (this.KexAlgorithm.Equals(SshAlgorithms.DhGroup16Sha512) || this.KexAlgorithm.Equals(SshAlgorithms.GssGroup16Sha512))
                {
                    this._dhPrime = new ValueItem("FFFFFFFFFFFFFFFFC90FDAA22168C234C4C6628B80DC1CD129024E088A67CC74020BBEA63B139B22514A08798E3404DDEF9519B3CD3A431B302B0A6DF25F14374FE1356D6D51C245E485B576625E7EC6F44C42E9A637ED6B0BFF5CB6F406B7EDEE386BFB5A899FA5AE9F24117C4B1FE649286651ECE45B3DC2007CB8A163BF0598DA48361C55D39A69163FA8FD24CF5F83655D23DCA3AD961C62F356208552BB9ED529077096966D670C354E4ABC9804F1746C08CA18217C32905E462E36CE3BE39E772C180E86039B2783A2EC07A28FB5C55DF06F4C52C9DE2BCBF6955817183995497CEA956AE515D2261898FA051015728E5A8AAAC42DAD33170D04507A33A85521ABDF1CBA64ECFB850458DBEF0A8AEA71575D060C7DB3970F85A6E1E4C7ABF5AE8CDB0933D71E8C94E04A25619DCEE3D2261AD2EE6BF12FFA06D98A0864D87602733EC86A64521F2B18177B200CBBE117577A615D6C770988C0BAD946E208E24FA074E5AB3143DB5BFCE0FD108E4B82D120A92108011A723C12A787E6D788719A10BDBA5B2699C327186AF4E23C1A946834B6150BDA2583E9CA2AD44CE8DBBBC2DB04DE8EF92E8EFC141FBECAA6287C59474E6BC05D99B2964FA090C3A2233BA186515BE7ED1F612970CEE2D7AFB81BDD762170481CD0069127D5B05AA993B4EA988D8FDDC186FFB7DC90A6C08F4DF435C934063199FFFFFFFFFFFFFFFF", 16);
                    this._dhGenerator = new ValueItem("2", 10);
                    bits = 4096;
                    this._exchangeHashDigest.BeginHash("SHA512");
                }
                else if (this.KexAlgorithm.Equals(SshAlgorithms.DhGroup18Sha512))
                {
                    this._dhPrime = new ValueItem("FFFFFFFFFFFFFFFFC90FDAA22168C234C4C6628B80DC1CD129024E088A67CC74020BBEA63B139B22514A08798E3404DDEF9519B3CD3A431B302B0A6DF25F14374FE1356D6D51C245E485B576625E7EC6F44C42E9A637ED6B0BFF5CB6F406B7EDEE386BFB5A899FA5AE9F24117C4B1FE649286651ECE45B3DC2007CB8A163BF0598DA48361C55D39A69163FA8FD24CF5F83655D23DCA3AD961C62F356208552BB9ED529077096966D670C354E4ABC9804F1746C08CA18217C32905E462E36CE3BE39E772C180E86039B2783A2EC07A28FB5C55DF06F4C52C9DE2BCBF6955817183995497CEA956AE515D2261898FA051015728E5A8AAAC42DAD33170D04507A33A85521ABDF1CBA64ECFB850458DBEF0A8AEA71575D060C7DB3970F85A6E1E4C7ABF5AE8CDB0933D71E8C94E04A25619DCEE3D2261AD2EE6BF12FFA06D98A0864D87602733EC86A64521F2B18177B200CBBE117577A615D6C770988C0BAD946E208E24FA074E5AB3143DB5BFCE0FD108E4B82D120A92108011A723C12A787E6D788719A10BDBA5B2699C327186AF4E23C1A946834B6150BDA2583E9CA2AD44CE8DBBBC2DB04DE8EF92E8EFC141FBECAA6287C59474E6BC05D99B2964FA090C3A2233BA186515BE7ED1F612970CEE2D7AFB81BDD762170481CD0069127D5B05AA993B4EA988D8FDDC186FFB7DC90A6C08F4DF435C93402849236C3FAB4D27C7026C1D4DCB2602646DEC9751E763DBA37BDF8FF9406AD9E530EE5DB382F413001AEB06A53ED9027D831179727B0865A8918DA3EDBEBCF9B14ED44CE6CBACED4BB1BDB7F1447E6CC254B332051512BD7AF426FB8F401378CD2BF5983CA01C64B92ECF032EA15D1721D03F482D7CE6E74FEF6D55E702F46980C82B5A84031900B1C9E59E7C97FBEC7E8F323A97A7E36CC88BE0F1D45B7FF585AC54BD407B22B4154AACC8F6D7EBF48E1D814CC5ED20F8037E0A79715EEF29BE32806A1D58BB7C5DA76F550AA3D8A1FBFF0EB19CCB1A313D55CDA56C9EC2EF29632387FE8D76E3C0468043E8F663F4860EE12BF2D5B0B7474D6E694F91E6DBE115974A3926F12FEE5E438777CB6A932DF8CD8BEC4D073B931BA3BC832B68D9DD300741FA7BF8AFC47ED2576F6936BA424663AAB639C5AE4F5683423B4742BF1C978238F16CBE39D652DE3FDB8BEFC848AD922222E04A4037C0713EB57A81A23F0C73473FC646CEA306B4BCBC8862F8385DDFA9D4B7FA2C087E879683303ED5BDD3A062B3CF5B3A278A66D2A13F83F44F82DDF310EE074AB6A364597E899A0255DC164F31CC50846851DF9AB48195DED7EA1B1D510BD7EE74D73FAF36BC31ECFA268359046F4EB879F924009438B481C6CD7889A002ED5EE382BC9190DA6FC026E479558E4475677E9AA9E3050E2765694DFC81F56E880B96E7160C980DD98EDD3DFFFFFFFFFFFFFFFFF", 16);
                    this._dhGenerator = new ValueItem("2", 10);
                    bits = 8192;
                    this._exchangeHashDigest.BeginHash("SHA512");
                }
                else if (this.KexAlgorithm.Equals(SshAlgorithms.DhGexSha1) || this.KexAlgorithm.Equals(SshAlgorithms.DhGexSha256) || this.KexAlgorithm.Equals(SshAlgorithms.GssGexSha1))
                {
                    // For group exchange, the first table entry at least _dhMinSize is used. If
                    // none qualifies, a minimum of 1024 or more takes the last entry and a smaller
                    // one takes the first. In FIPS mode the index then steps down until the size
                    // is at most 4096.
                    int groupIndex = -1;
                    for (int i = 0; i < SshAlgorithms.DhKeySizes.Length; i++)
                    {
                        if (SshAlgorithms.DhKeySizes[i] >= this._dhMinSize)
                        {
                            groupIndex = i;
                            break;
                        }
                    }
                    if (groupIndex < 0)
                    {
                        groupIndex = ((this._dhMinSize >= 1024) ? (SshAlgorithms.DhKeySizes.Length - 1) : 0);
                    }
                    while (ByteConstants.FipsMode && SshAlgorithms.DhKeySizes[groupIndex] > 4096)
                    {
                        groupIndex--;
                    }
                    this._dhPrime = new ValueItem(SshAlgorithms.DhGroupPrimes[groupIndex], 16);
                    this._dhGenerator = new ValueItem("2", 10);
                    bits = this._dhPrime.BitLength();
                    try
                    {
                        if (this.KexAlgorithm.Equals(SshAlgorithms.DhGexSha256))
                        {
                            this._exchangeHashDigest.BeginHash("SHA256");
                        }
                        else
                        {
                            this._exchangeHashDigest.BeginHash("SHA1");
                        }
                    }
                    catch (CryptographicException ex)
                    {
                        string text = "Cannot set diffie-hellman group: " + EngineException.MessageOf(ex);
                        throw new EngineException(1034, text);
                    }
                }
                // Index 0 of the pair is the private value and index 1 the public one.
                ValueItem[] keyPair = CryptoDispatcher.GenerateBlindingPair(this._dhGenerator, this._dhPrime, bits);
                this._dhPrivateValue = keyPair[0];
                SetDhGroupPublic(keyPair[1]);
            }
            catch (CryptographicException ex2)
            {
                string text2 = "Cannot generate X: " + EngineException.MessageOf(ex2);
                throw new EngineException(1006, text2);
            }
        }
        public void SetDhPublicValue(ValueItem privateValue)
        {
            this._dhPrivateValue = privateValue;
            SetDhGroupPublic(this._dhGenerator.ModPow(this._dhPrivateValue, this._dhPrime));
        }
        /// <summary>
        /// Parses the peer's KEXINIT and fixes each algorithm with NegotiateOrThrow, passing the
        /// local list first. MAC negotiation is skipped for AEAD ciphers. Strict kex is checked
        /// only on the first exchange; then the language lists are skipped and the guessed-packet
        /// flag is compared with the peer's first choices.
        /// </summary>
        protected internal virtual void ProcessKeyExchangeInit(ByteReader packet)
        {
            this.LogInfo("Reading remote enabled algorithm list.");
            ReceiveKeyExchangeInit(packet.ToArray());
            // Skips the 16-byte cookie; the reader is already past the message type.
            packet.Skip(16);
            string[] kexAlgorithms = StringHelper.SplitSimple(packet.ReadString(), ",");
            string[] hostKeyAlgorithms = StringHelper.SplitSimple(packet.ReadString(), ",");
            string[] clientCiphers = StringHelper.SplitSimple(packet.ReadString(), ",");
            string[] serverCiphers = StringHelper.SplitSimple(packet.ReadString(), ",");
            string[] clientMacs = StringHelper.SplitSimple(packet.ReadString(), ",");
            string[] serverMacs = StringHelper.SplitSimple(packet.ReadString(), ",");
            string[] clientCompression = StringHelper.SplitSimple(packet.ReadString(), ",");
            string[] serverCompression = StringHelper.SplitSimple(packet.ReadString(), ",");
            LogAlgorithms(false, kexAlgorithms, hostKeyAlgorithms, clientCiphers, clientMacs, clientCompression);
            // Only the client marker is looked for, so this flag stays false when a server sends
            // the same list.
            this._extInfoSupported = StringHelper.Contains(kexAlgorithms, "ext-info-c");
            this.KexAlgorithm = NegotiateOrThrow(GetKexAlgorithmList(), kexAlgorithms, "key exchange");
            this.ServerHostKeyAlgorithm = NegotiateOrThrow(GetPublicKeyAlgorithmList(), hostKeyAlgorithms, "server host key");
            this.ClientEncryptionAlgorithm = NegotiateOrThrow(GetEncryptionAlgorithmList(), clientCiphers, "client encryption");
            this.ServerEncryptionAlgorithm = NegotiateOrThrow(GetEncryptionAlgorithmList(), serverCiphers, "server encryption");
            if (IsAeadAlgorithm(this.ClientEncryptionAlgorithm))
            {
                this.ClientMacAlgorithm = "none";
            }
            else
            {
                this.ClientMacAlgorithm = NegotiateOrThrow(GetMacAlgorithmList(), clientMacs, "client MAC");
            }
            if (IsAeadAlgorithm(this.ServerEncryptionAlgorithm))
            {
                this.ServerMacAlgorithm = "none";
            }
            else
            {
                this.ServerMacAlgorithm = NegotiateOrThrow(GetMacAlgorithmList(), serverMacs, "server MAC");
            }
            this.ClientCompressionAlgorithm = NegotiateOrThrow(this._compressionAlgorithms, clientCompression, "client compression");
            this.ServerCompressionAlgorithm = NegotiateOrThrow(this._compressionAlgorithms, serverCompression, "server compression");
            if (this._kexCount == 0 && this._strictKexMode != 0)
            {
                // A client looks for the server marker and checks the server-to-client cipher and
                // MAC under mode 2; a server looks for the client marker and checks the
                // client-to-server pair.
                this._strictKexSupported = StringHelper.Contains(kexAlgorithms, (base.IsClient() ? "kex-strict-s-v00@openssh.com" : "kex-strict-c-v00@openssh.com"));
                if (this._strictKexSupported)
                {
                    this.LogInfo("Remote host supports strict kex.");
                }
                else
                {
                    this.LogInfo("Remote host does not support strict kex.");
                    if (this._strictKexMode == 2)
                    {
                        string cipher = (base.IsClient() ? this.ServerEncryptionAlgorithm : this.ClientEncryptionAlgorithm);
                        string mac = (base.IsClient() ? this.ServerMacAlgorithm : this.ClientMacAlgorithm);
                        if (cipher.Equals("chacha20-poly1305@openssh.com"))
                        {
                            throw new EngineException(1001, "Remote host does not support strict kex and the selected encryption algorithm '" + cipher + "' is not allowed by the current UseStrictKeyExchange setting.");
                        }
                        if (mac.Equals("umac-64-etm@openssh.com") || mac.Equals("umac-128-etm@openssh.com") || mac.Equals("hmac-sha2-256-etm@openssh.com") || mac.Equals("hmac-sha2-512-etm@openssh.com") || mac.Equals("hmac-sha2-256-96-etm@openssh.com") || mac.Equals("hmac-sha2-512-96-etm@openssh.com"))
                        {
                            throw new EngineException(1001, "Remote host does not support strict kex and the selected MAC algorithm '" + mac + "' is not allowed by the current UseStrictKeyExchange setting.");
                        }
                    }
                    else if (this._strictKexMode == 3)
                    {
                        throw new EngineException(1001, "Remote host does not support strict kex.");
                    }
                }
            }
            // Reads past the two language lists, which are not used.
            packet.ReadString();
            packet.ReadString();
            this._hostKeyChanged = false;
            bool firstKexFollows = packet.ReadBool();
            if (firstKexFollows && (!StringHelper.EqualsIgnoreCase(this.KexAlgorithm, kexAlgorithms[0]) || !StringHelper.EqualsIgnoreCase(this.ServerHostKeyAlgorithm, hostKeyAlgorithms[0])))
            {
                this._hostKeyChanged = true;
            }
            this.LogInfo("Algorithm negotiation complete.");
        }

        public void SetSendLocalKeysAfterRemoteKeys(bool value)
        {
            this._sendLocalKeysAfterRemoteKeys = value;
        }
        public bool GetSendLocalKeysAfterRemoteKeys()
        {
            return this._sendLocalKeysAfterRemoteKeys;
        }
        public void SetRekeyThreshold(long value)
        {
            this._rekeyThreshold = value;
        }
        public long GetRekeyThreshold()
        {
            return this._rekeyThreshold;
        }
        /// <summary>
        /// Requires a connection, else 1001. It sends KEXINIT, turns on data acceptance so
        /// ProcessInput runs, then waits until _state reaches 4, failing with 1001 if the peer
        /// disconnects.
        /// </summary>
        protected internal void StartKeyExchange()
        {
            if (!IsConnected())
            {
                throw new EngineException(1001, "Action impossible while not connected.");
            }
            lock (_syncRoot)
            {
                this.LogInfo("Beginning key exchange.");
                PrepareAlgorithmNegotiation();
                SetAcceptData(true);
                while (this._state != 4)
                {
                    if (!IsConnected())
                    {
                        string text = "Other end disconnected during key negotiation.";
                        throw new EngineException(1001, text);
                    }
                    WaitUntilDeadline();
                }
            }
        }
        /// <summary>
        /// Drops anything before the first "SSH-", found regardless of case. "hello\r\nSSH-2.0-x"
        /// becomes "SSH-2.0-x", while a banner that starts with "SSH-", or lacks it, is returned
        /// unchanged.
        /// </summary>
        private string TrimToVersion(string banner)
        {
            int index = banner.ToUpper(CultureInfo.InvariantCulture).IndexOf("SSH-", StringComparison.Ordinal);
            if (index > 0)
            {
                return StringHelper.SubstringFrom(banner, index);
            }
            return banner;
        }

        /// <summary>
        /// Exchange hash for FIPS mode. For non-ECDH methods, a failing SendKeyExchangeReply means
        /// the shared secret is not available here. The secret is computed only to learn its byte
        /// length, and the hash input carries that length, plus a zero byte when it is 1 mod 8.
        /// BigNumberOps.ComputeDhHash then produces the hash from the DH values.
        /// </summary>
        protected internal void ComputeExchangeHashFromDh()
        {
            bool isEcdh = SshAlgorithms.IsEcdhAlgorithm(this.KexAlgorithm);
            bool haveSecret = true;
            if (isEcdh)
            {
                SendKeyExchangeReply();
            }
            else
            {
                try
                {
                    SendKeyExchangeReply();
                }
                catch
                {
                    haveSecret = false;
                }
                if (!haveSecret)
                {
                    ValueItem secret;
                    // A client refuses a secret whose length is 7 mod 8 with 1200. A server
                    // instead regenerates its key pair until the length is something else.
                    if (base.IsClient())
                    {
                        secret = this._dhServerPublic.ModPow(this._dhPrivateValue, this._dhPrime);
                        this._sharedSecretLength = secret.ToByteArray().Length;
                        if (this._sharedSecretLength % 8 == 7)
                        {
                            throw new EngineException(1200, "key length mod 8 equals 7");
                        }
                    }
                    else
                    {
                        secret = this._dhClientPublic.ModPow(this._dhPrivateValue, this._dhPrime);
                        this._sharedSecretLength = secret.ToByteArray().Length;
                        while (this._sharedSecretLength % 8 == 7)
                        {
                            GenerateDhKeyPair();
                            secret = this._dhClientPublic.ModPow(this._dhPrivateValue, this._dhPrime);
                            this._sharedSecretLength = secret.ToByteArray().Length;
                        }
                    }
                }
            }
            // Hash input order: local and remote banners, client and server KEXINIT data, the host
            // key blob, then the method-specific values.
            ByteReader hashInput = new ByteReader();
            hashInput.WriteString(TrimToVersion(this._localVersionBanner));
            hashInput.WriteString(TrimToVersion(this._remoteVersionBanner));
            hashInput.WriteBytes(this._clientKexInitCookie);
            hashInput.WriteBytes(this._serverKexInitCookie);
            hashInput.WriteBytes(this._hostKeyBlobCache);
            if (SshAlgorithms.IsGexAlgorithm(this.KexAlgorithm))
            {
                // Group exchange writes _dhLocalSize, _dhMinSize and _dhMaxSize in that order,
                // then the prime, the generator and both public values.
                if (!this._useFixedDhSizes)
                {
                    hashInput.WriteInt(this._dhLocalSize);
                }
                hashInput.WriteInt(this._dhMinSize);
                if (!this._useFixedDhSizes)
                {
                    hashInput.WriteInt(this._dhMaxSize);
                }
                hashInput.WriteBytes(this._dhPrime.ToByteArray());
                hashInput.WriteBytes(this._dhGenerator.ToByteArray());
                hashInput.WriteBytes(this._dhClientPublic.ToByteArray());
                hashInput.WriteBytes(this._dhServerPublic.ToByteArray());
                if (haveSecret)
                {
                    hashInput.WriteBytes(this._sharedSecret.ToByteArray());
                }
                else
                {
                    hashInput.WriteInt(this._sharedSecretLength);
                    if (this._sharedSecretLength % 8 == 1)
                    {
                        hashInput.WriteByteValue(0);
                    }
                }
            }
            else if (isEcdh)
            {
                hashInput.WriteBytes(this._gssEcdhPrivate);
                hashInput.WriteBytes(this._gssEcdhPublic);
                hashInput.WriteBytes(this._sharedSecret.ToByteArray());
            }
            else
            {
                hashInput.WriteBytes(this._dhClientPublic.ToByteArray());
                hashInput.WriteBytes(this._dhServerPublic.ToByteArray());
                if (haveSecret)
                {
                    hashInput.WriteBytes(this._sharedSecret.ToByteArray());
                }
                else
                {
                    hashInput.WriteInt(this._sharedSecretLength);
                    if (this._sharedSecretLength % 8 == 1)
                    {
                        hashInput.WriteByteValue(0);
                    }
                }
            }
            try
            {
                // A full input is hashed directly. Otherwise the partial input goes to
                // ComputeDhHash with the peer's public value first and this side's second.
                if (isEcdh | haveSecret)
                {
                    this._exchangeHash = this._exchangeHashDigest.ComputeHashBytes(hashInput.ToArray());
                }
                else if (base.IsClient())
                {
                    this._exchangeHash = BigNumberOps.ComputeDhHash(this._dhServerPublic, this._dhClientPublic, this._dhPrivateValue, this._dhPrime, this._dhGenerator, DhHashMode.Standard, GetHashName(this._exchangeHashDigest), hashInput.ToArray(), null);
                }
                else
                {
                    this._exchangeHash = BigNumberOps.ComputeDhHash(this._dhClientPublic, this._dhServerPublic, this._dhPrivateValue, this._dhPrime, this._dhGenerator, DhHashMode.Standard, GetHashName(this._exchangeHashDigest), hashInput.ToArray(), null);
                }
            }
            catch (CryptographicException ex)
            {
                string text = "Failed to generate exchange hash: " + EngineException.MessageOf(ex);
                throw new EngineException(1011, text);
            }
            // Only the first exchange sets the session id; later renegotiations keep it.
            if (this._sessionId == null)
            {
                this._sessionId = this._exchangeHash;
            }
        }
        /// <summary>
        /// Maps digest ids to the names ComputeDhHash takes; any other id gives "UNKNOWN".
        /// </summary>
        private string GetHashName(CryptoDispatcher digest)
        {
            if (digest.GetAlgorithmId() == 23)
            {
                return "SHA1";
            }
            if (digest.GetAlgorithmId() == 25)
            {
                return "SHA256";
            }
            if (digest.GetAlgorithmId() == 30)
            {
                return "SHA384";
            }
            if (digest.GetAlgorithmId() == 27)
            {
                return "SHA512";
            }
            return "UNKNOWN";
        }
        /// <summary>
        /// Exchange hash outside FIPS mode. It runs SendKeyExchangeReply, then hashes the banners,
        /// the KEXINIT data, the host key blob and the group-exchange, ECDH or fixed-group values
        /// together with _sharedSecret, using the hash GenerateDhKeyPair chose. FIPS mode is sent
        /// to ComputeExchangeHashFromDh instead.
        /// </summary>
        protected internal void ComputeExchangeHash()
        {
            if (ByteConstants.FipsMode)
            {
                ComputeExchangeHashFromDh();
                return;
            }
            SendKeyExchangeReply();
            ByteReader hashInput = new ByteReader();
            hashInput.WriteString(TrimToVersion(this._localVersionBanner));
            hashInput.WriteString(TrimToVersion(this._remoteVersionBanner));
            hashInput.WriteBytes(this._clientKexInitCookie);
            hashInput.WriteBytes(this._serverKexInitCookie);
            // A GSS method without a host key blob writes an empty string in its place.
            if (SshAlgorithms.IsGssAlgorithm(this.KexAlgorithm) && this._hostKeyBlobCache == null)
            {
                hashInput.WriteBytes(ByteConstants.Empty);
            }
            else
            {
                hashInput.WriteBytes(this._hostKeyBlobCache);
            }
            if (SshAlgorithms.IsGexAlgorithm(this.KexAlgorithm))
            {
                if (!this._useFixedDhSizes)
                {
                    hashInput.WriteInt(this._dhLocalSize);
                }
                hashInput.WriteInt(this._dhMinSize);
                if (!this._useFixedDhSizes)
                {
                    hashInput.WriteInt(this._dhMaxSize);
                }
                hashInput.WriteBytes(this._dhPrime.ToByteArray());
                hashInput.WriteBytes(this._dhGenerator.ToByteArray());
                hashInput.WriteBytes(this._dhClientPublic.ToByteArray());
                hashInput.WriteBytes(this._dhServerPublic.ToByteArray());
                hashInput.WriteBytes(this._sharedSecret.ToByteArray());
            }
            else if (SshAlgorithms.IsEcdhAlgorithm(this.KexAlgorithm) || SshAlgorithms.IsGssEcdhAlgorithm(this.KexAlgorithm))
            {
                hashInput.WriteBytes(this._gssEcdhPrivate);
                hashInput.WriteBytes(this._gssEcdhPublic);
                hashInput.WriteBytes(this._sharedSecret.ToByteArray());
            }
            else
            {
                hashInput.WriteBytes(this._dhClientPublic.ToByteArray());
                hashInput.WriteBytes(this._dhServerPublic.ToByteArray());
                hashInput.WriteBytes(this._sharedSecret.ToByteArray());
            }
            try
            {
                this._exchangeHash = this._exchangeHashDigest.ComputeHashBytes(hashInput.ToArray());
            }
            catch (CryptographicException ex)
            {
                string text = "Failed to generate exchange hash: " + EngineException.MessageOf(ex);
                throw new EngineException(1011, text);
            }
            if (this._sessionId == null)
            {
                this._sessionId = this._exchangeHash;
            }
        }
        /// <summary>
        /// Computes the hash on first use, which also runs SendKeyExchangeReply.
        /// </summary>
        public byte[] GetSessionIdOrExchangeHash()
        {
            if (this._exchangeHash == null)
            {
                ComputeExchangeHash();
            }
            return this._exchangeHash;
        }
        public byte[] GetSessionId()
        {
            if (this._sessionId == null)
            {
                ComputeExchangeHash();
            }
            return this._sessionId;
        }
        /// <summary>
        /// Derives each direction's material with its own letter: A, C and E fill the client fields
        /// and B, D and F the server fields, with lengths from AlgorithmSizes. MAC keys are skipped
        /// for AEAD ciphers.
        /// </summary>
        protected internal void DeriveKeys()
        {
            this._encryptionKeyClient = DeriveKey('A', AlgorithmSizes.GetCipherBlockSize(this.ClientEncryptionAlgorithm));
            this._ivClient = DeriveKey('C', AlgorithmSizes.GetCipherKeySize(this.ClientEncryptionAlgorithm));
            if (!IsAeadAlgorithm(this.ClientEncryptionAlgorithm))
            {
                this._macKeyClient = DeriveKey('E', AlgorithmSizes.GetMacSize(this.ClientMacAlgorithm, this._useBugCompatibleHmac));
            }
            this._encryptionKeyServer = DeriveKey('B', AlgorithmSizes.GetCipherBlockSize(this.ServerEncryptionAlgorithm));
            this._ivServer = DeriveKey('D', AlgorithmSizes.GetCipherKeySize(this.ServerEncryptionAlgorithm));
            if (!IsAeadAlgorithm(this.ServerEncryptionAlgorithm))
            {
                this._macKeyServer = DeriveKey('F', AlgorithmSizes.GetMacSize(this.ServerMacAlgorithm, this._useBugCompatibleHmac));
            }
        }
        /// <summary>
        /// Same expansion as DeriveKey. When _sharedSecret is null, the secret enters only as its
        /// length prefix and BigNumberOps.ComputeDhHash supplies each digest.
        /// </summary>
        private byte[] DeriveKeyFips(char letter, int length)
        {
            bool haveSecret = this._sharedSecret != null;
            byte[] secretBytes = null;
            ByteReader secretLength = new ByteReader();
            try
            {
                byte[] key = new byte[length];
                byte[] exchangeHash = GetSessionIdOrExchangeHash();
                ByteReader hashInput = new ByteReader();
                if (haveSecret)
                {
                    secretBytes = this._sharedSecret.ToByteArray();
                    hashInput.WriteBytes(secretBytes);
                }
                else
                {
                    secretLength.WriteInt(this._sharedSecretLength);
                    if (this._sharedSecretLength % 8 == 1)
                    {
                        secretLength.WriteByteValue(0);
                    }
                }
                hashInput.WriteRaw(exchangeHash);
                hashInput.WriteByte((byte)letter);
                hashInput.WriteRaw(this._sessionId);
                byte[] digest = null;
                digest = ((!haveSecret) ? (base.IsClient() ? BigNumberOps.ComputeDhHash(this._dhServerPublic, this._dhClientPublic, this._dhPrivateValue, this._dhPrime, this._dhGenerator, DhHashMode.Standard, GetHashName(this._exchangeHashDigest), secretLength.ToArray(), hashInput.ToArray()) : BigNumberOps.ComputeDhHash(this._dhClientPublic, this._dhServerPublic, this._dhPrivateValue, this._dhPrime, this._dhGenerator, DhHashMode.Standard, GetHashName(this._exchangeHashDigest), secretLength.ToArray(), hashInput.ToArray())) : this._exchangeHashDigest.ComputeHashBytes(hashInput.ToArray()));
                int filled = Math.Min(digest.Length, length);
                StreamUtil.CopyArray(digest, 0, key, 0, filled);
                while (filled < key.Length)
                {
                    hashInput = new ByteReader();
                    if (haveSecret)
                    {
                        hashInput.WriteBytes(secretBytes);
                    }
                    hashInput.WriteRaw(exchangeHash);
                    hashInput.WriteRaw(key, 0, filled);
                    digest = ((!haveSecret) ? (base.IsClient() ? BigNumberOps.ComputeDhHash(this._dhServerPublic, this._dhClientPublic, this._dhPrivateValue, this._dhPrime, this._dhGenerator, DhHashMode.Standard, GetHashName(this._exchangeHashDigest), secretLength.ToArray(), hashInput.ToArray()) : BigNumberOps.ComputeDhHash(this._dhClientPublic, this._dhServerPublic, this._dhPrivateValue, this._dhPrime, this._dhGenerator, DhHashMode.Standard, GetHashName(this._exchangeHashDigest), secretLength.ToArray(), hashInput.ToArray())) : this._exchangeHashDigest.ComputeHashBytes(hashInput.ToArray()));
                    StreamUtil.CopyArray(digest, 0, key, filled, Math.Min(length - filled, digest.Length));
                    filled += digest.Length;
                }
                return key;
            }
            catch (CryptographicException ex)
            {
                string text = string.Concat("Failed to calculate key '", letter.ToString(), "': ", EngineException.MessageOf(ex));
                throw new EngineException(1012, text);
            }
        }
        /// <summary>
        /// The key is HASH(K, H, letter, session id), extended by HASH(K, H, key so far) until
        /// length bytes exist, where K is the shared secret written length-prefixed. For 40 bytes
        /// with a 32-byte hash, the first digest fills 32 and the second adds 8. FIPS mode without
        /// ECDH goes to DeriveKeyFips.
        /// </summary>
        public byte[] DeriveKey(char letter, int length)
        {
            if (ByteConstants.FipsMode && !SshAlgorithms.IsEcdhAlgorithm(this.KexAlgorithm))
            {
                return DeriveKeyFips(letter, length);
            }
            try
            {
                byte[] key = new byte[length];
                byte[] exchangeHash = GetSessionIdOrExchangeHash();
                byte[] secretBytes = this._sharedSecret.ToByteArray();
                ByteReader hashInput = new ByteReader();
                hashInput.WriteBytes(secretBytes);
                hashInput.WriteRaw(exchangeHash);
                hashInput.WriteByte((byte)letter);
                hashInput.WriteRaw(this._sessionId);
                byte[] digest = this._exchangeHashDigest.ComputeHashBytes(hashInput.ToArray());
                int filled = Math.Min(digest.Length, length);
                StreamUtil.CopyArray(digest, 0, key, 0, filled);
                while (filled < key.Length)
                {
                    hashInput = new ByteReader();
                    hashInput.WriteBytes(secretBytes);
                    hashInput.WriteRaw(exchangeHash);
                    hashInput.WriteRaw(key, 0, filled);
                    digest = this._exchangeHashDigest.ComputeHashBytes(hashInput.ToArray());
                    StreamUtil.CopyArray(digest, 0, key, filled, Math.Min(length - filled, digest.Length));
                    // filled can pass length on the last step, which ends the loop; the copy is
                    // limited by Math.Min, so the key never overflows.
                    filled += digest.Length;
                }
                return key;
            }
            catch (CryptographicException ex)
            {
                string text = string.Concat("Failed to calculate key '", letter.ToString(), "': ", EngineException.MessageOf(ex));
                throw new EngineException(1012, text);
            }
        }
        /// <summary>
        /// Installs the outgoing cipher, MAC and compression from derived keys. Under strict kex
        /// the sequence reset comes before CreateCipher, because a chacha nonce is seeded from
        /// _outSequence. Crypto failures become 1006.
        /// </summary>
        protected internal void SetOutgoingKeys(string cipher, byte[] iv, byte[] key, string mac, byte[] macKey, string compression)
        {
            try
            {
                if (this._strictKexSupported)
                {
                    this._outSequence = 0;
                }
                this._inIv = null;
                CreateCipher(cipher, false, key, iv);
                this._outBlockSize = CryptoDispatcher.GetSymmetricBlockSizeById(this._outCipher.GetAlgorithmId()) / 8;
                // For arcfour128 and arcfour256, the first 1536 keystream bytes are used up by
                // encrypting a throwaway buffer; errors here are ignored.
                if (cipher.Equals("arcfour128") || cipher.Equals("arcfour256"))
                {
                    try
                    {
                        this._outCipher.EncryptBlocks(new byte[1536], 0, 1536, false);
                    }
                    catch (Exception)
                    {
                    }
                }
                if (mac.Equals("none"))
                {
                    this._outHmac = null;
                    this._outMacLength = 0;
                }
                else
                {
                    // MAC names are split on '-', and the first two parts form the provider name:
                    // hmac-sha1 gives hmacsha1, hmac-sha2-512 gives hmacsha512, and hmac-sha2
                    // alone or with 256 gives hmacsha256.
                    string[] parts = StringHelper.SplitSimple(mac, "-");
                    string macName = StringHelper.JoinRange("", parts, 0, 2);
                    if (macName.Equals("hmacsha2"))
                    {
                        if (parts.Length < 3 || parts[2].Equals("256"))
                        {
                            macName = "hmacsha256";
                        }
                        else
                        {
                            macName = "hmacsha" + parts[2];
                        }
                    }
                    this._outEtm = parts[parts.Length - 1].Equals("etm@openssh.com");
                    this._outHmac = null;
                    this._outUmac = null;
                    if (macName.StartsWith("umac", StringComparison.Ordinal))
                    {
                        if (ByteConstants.FipsMode)
                        {
                            throw new CryptographicException("UMAC algorithm is not supported in FIPS compliant mode.");
                        }
                        // UMAC takes 64 or 128 bits from its name, and HMAC uses its output size
                        // in bits. A "-96" name overrides both with 96, and the value is then
                        // converted to bytes.
                        this._outMacLength = (macName.StartsWith("umac64", StringComparison.Ordinal) ? 64 : 128);
                        this._outUmac = new CryptoDispatcher();
                        this._outUmac.SetUmacNonce(macKey, this._outMacLength);
                    }
                    else
                    {
                        this._outHmac = new CryptoDispatcher();
                        this._outHmac.CreateHmacProvider(macName, macKey);
                        this._outMacLength = 8 * this._outHmac.GetHmacOutputSize();
                    }
                    int truncated = mac.IndexOf("-96", StringComparison.Ordinal);
                    if (truncated > -1)
                    {
                        this._outMacLength = 96;
                    }
                    this._outMacLength /= 8;
                }
                if (compression.Equals("zlib"))
                {
                    this._compressor = new ZlibCompressor();
                    this._compressBuffer = new byte[65536];
                }
                else
                {
                    this._compressor = null;
                    this._compressBuffer = null;
                }
                this._compressHeaderWritten = false;
            }
            catch (CryptographicException ex)
            {
                string text2 = "Error calculating encryption keyset: " + EngineException.MessageOf(ex);
                throw new EngineException(1006, text2);
            }
        }

        /// <summary>
        /// Creates the provider for one direction together with its counter or nonce. Note that the
        /// outgoing counter goes into _inIv and the incoming one into _outIv.
        /// </summary>
        protected internal void CreateCipher(string cipher, bool incoming, byte[] key, byte[] iv)
        {
            if (incoming)
            {
                this._inCipher = new CryptoDispatcher();
            }
            else
            {
                this._outCipher = new CryptoDispatcher();
            }
            // For AES-GCM names, the IV is cloned as the per-packet nonce, which the packet paths
            // increment after each packet.
            if ((cipher.EndsWith("-gcm@openssh.com", StringComparison.Ordinal) && cipher.StartsWith("aes", StringComparison.Ordinal)) || (cipher.EndsWith("_GCM", StringComparison.Ordinal) && cipher.StartsWith("AEAD_AES_", StringComparison.Ordinal)))
            {
                if (incoming)
                {
                    this._outIv = (byte[])iv.Clone();
                    this._inCipher.CreateSymmetricProvider("aes-gcm", key, iv, true, CipherMode.CBC, PaddingMode.None);
                }
                else
                {
                    this._inIv = (byte[])iv.Clone();
                    this._outCipher.CreateSymmetricProvider("aes-gcm", key, iv, false, CipherMode.CBC, PaddingMode.None);
                }
            }
            else if (cipher.ToLower(CultureInfo.InvariantCulture).Equals("chacha20-poly1305@openssh.com"))
            {
                if (ByteConstants.FipsMode)
                {
                    throw new EngineException(702, "Could not create symmetric algorithm: " + cipher + ". Not supported in FIPS mode.");
                }
                // For chacha20-poly1305, the first 32 key bytes form the main key and the next 32
                // the length-header key. The nonce starts as the direction's sequence number in 4
                // bytes and is incremented once per packet, so it follows the sequence. FIPS mode
                // refuses this cipher with 702.
                byte[] mainKey = new byte[32];
                StreamUtil.CopyArray(key, 0, mainKey, 0, 32);
                if (incoming)
                {
                    this._outIv = StringHelper.ToUInt32Bytes(this._inSequence & 4294967295L);
                    this._inCipher.CreateSymmetricProvider("chacha20-poly1305", mainKey, iv, true, CipherMode.CBC, PaddingMode.None);
                    this._inChachaHeaderKey = StringHelper.SubArray(key, 32, 32);
                }
                else
                {
                    this._inIv = StringHelper.ToUInt32Bytes(this._outSequence & 4294967295L);
                    this._outCipher.CreateSymmetricProvider("chacha20-poly1305", mainKey, iv, false, CipherMode.CBC, PaddingMode.None);
                    this._outChachaHeaderKey = StringHelper.SubArray(key, 32, 32);
                }
            }
            else if (cipher.EndsWith("-ctr", StringComparison.Ordinal))
            {
                // Counter mode: "-ctr" is stripped, and the block cipher runs in ECB over counter
                // blocks in ApplyCipher. The IV is cloned as the starting counter.
                cipher = StringHelper.SubstringRange(cipher, 0, cipher.Length - 4);
                if (cipher.StartsWith("aes", StringComparison.Ordinal))
                {
                    cipher = "aes";
                }
                if (incoming)
                {
                    this._outIv = (byte[])iv.Clone();
                    this._inCipher.CreateSymmetricProvider(cipher, key, ByteConstants.Empty, false, CipherMode.ECB, PaddingMode.None);
                }
                else
                {
                    this._inIv = (byte[])iv.Clone();
                    this._outCipher.CreateSymmetricProvider(cipher, key, ByteConstants.Empty, false, CipherMode.ECB, PaddingMode.None);
                }
            }
            else
            {
                // For CBC and stream ciphers, "-cbc" is stripped and the cipher is applied
                // directly, so the counter stays null.
                if (cipher.EndsWith("-cbc", StringComparison.Ordinal))
                {
                    cipher = StringHelper.SubstringRange(cipher, 0, cipher.Length - 4);
                }
                if (cipher.StartsWith("aes", StringComparison.Ordinal))
                {
                    cipher = "aes";
                }
                if (cipher.StartsWith("arcfour", StringComparison.Ordinal))
                {
                    cipher = "arcfour";
                }
                if (incoming)
                {
                    this._outIv = null;
                    this._inCipher.CreateSymmetricProvider(cipher, key, iv, true, CipherMode.CBC, PaddingMode.None);
                }
                else
                {
                    this._inIv = null;
                    this._outCipher.CreateSymmetricProvider(cipher, key, iv, false, CipherMode.CBC, PaddingMode.None);
                }
            }
        }

        /// <summary>
        /// Mirrors SetOutgoingKeys for received packets, and also sizes _inMac to hold the tag.
        /// </summary>
        protected internal void SetIncomingKeys(string cipher, byte[] iv, byte[] key, string mac, byte[] macKey, string compression)
        {
            try
            {
                if (this._strictKexSupported)
                {
                    this._inSequence = 0;
                }
                this._outIv = null;
                CreateCipher(cipher, true, key, iv);
                this._inBlockSize = CryptoDispatcher.GetSymmetricBlockSizeById(this._inCipher.GetAlgorithmId()) / 8;
                if (cipher.Equals("arcfour128") || cipher.Equals("arcfour256"))
                {
                    try
                    {
                        this._inCipher.DecryptBlocks(new byte[1536], 0, 1536, false);
                    }
                    catch (Exception)
                    {
                    }
                }
                if (mac.Equals("none"))
                {
                    this._inHmac = null;
                    this._inMacLength = 0;
                }
                else
                {
                    string[] parts = StringHelper.SplitSimple(mac, "-");
                    string macName = StringHelper.JoinRange("", parts, 0, 2);
                    if (macName.Equals("hmacsha2"))
                    {
                        if (parts.Length < 3 || parts[2].Equals("256"))
                        {
                            macName = "hmacsha256";
                        }
                        else
                        {
                            macName = "hmacsha" + parts[2];
                        }
                    }
                    this._inEtm = parts[parts.Length - 1].Equals("etm@openssh.com");
                    this._inHmac = null;
                    this._inUmac = null;
                    if (macName.StartsWith("umac", StringComparison.Ordinal))
                    {
                        if (ByteConstants.FipsMode)
                        {
                            throw new CryptographicException("UMAC algorithm is not supported in FIPS compliant mode.");
                        }
                        this._inMacLength = (macName.StartsWith("umac64", StringComparison.Ordinal) ? 64 : 128);
                        this._inUmac = new CryptoDispatcher();
                        this._inUmac.SetUmacNonce(macKey, this._inMacLength);
                    }
                    else
                    {
                        this._inHmac = new CryptoDispatcher();
                        this._inHmac.CreateHmacProvider(macName, macKey);
                        this._inMacLength = 8 * this._inHmac.GetHmacOutputSize();
                    }
                    int truncated = mac.IndexOf("-96", StringComparison.Ordinal);
                    if (truncated > -1)
                    {
                        this._inMacLength = 96;
                    }
                    this._inMacLength /= 8;
                }
                this._inMac = new byte[this._inMacLength];
                if (compression.Equals("zlib"))
                {
                    this._decompressor = new ZlibDecompressor();
                    this._decompressBuffer = new byte[65536];
                }
                else
                {
                    this._decompressor = null;
                    this._decompressBuffer = null;
                }
                this._decompressHeaderRead = false;
            }
            catch (CryptographicException ex)
            {
                string text2 = "Error calculating decryption keyset: " + EngineException.MessageOf(ex);
                throw new EngineException(1006, text2);
            }
        }

        /// <summary>
        /// With a counter, it builds enough counter blocks to cover count, advancing the counter
        /// once per block, transforms them and XORs the result over the input. For example, 20
        /// bytes with a 16-byte counter use 2 blocks and advance the counter twice. Callers keep
        /// counts block-aligned so no keystream is wasted. Without a counter, the cipher transforms
        /// the bytes directly.
        /// </summary>
        protected internal int ApplyCipher(byte[] counter, byte[] input, int inputOffset, int count, byte[] output, int outputOffset, bool incoming)
        {
            if (counter != null)
            {
                int blocks = (count + counter.Length - 1) / counter.Length;
                byte[] keystream = new byte[blocks * counter.Length];
                for (int i = 0; i < blocks; i++)
                {
                    StreamUtil.CopyArray(counter, 0, keystream, counter.Length * i, counter.Length);
                    IncrementCounter(counter);
                }
                if (incoming)
                {
                    keystream = this._inCipher.DecryptBlocks(keystream, 0, keystream.Length, false);
                }
                else
                {
                    keystream = this._outCipher.EncryptBlocks(keystream, 0, keystream.Length, false);
                }
                for (int j = 0; j < count; j++)
                {
                    output[outputOffset + j] = (byte)(keystream[j] ^ input[inputOffset + j]);
                }
                return count;
            }
            byte[] result;
            if (incoming)
            {
                result = this._inCipher.DecryptBlocks(input, inputOffset, count, false);
            }
            else
            {
                result = this._outCipher.EncryptBlocks(input, inputOffset, count, false);
            }
            StreamUtil.CopyArray(result, 0, output, outputOffset, result.Length);
            return result.Length;
        }
        /// <summary>
        /// Big-endian increment with carry: 00 FF becomes 01 00, and all FF bytes wrap to all
        /// zeros.
        /// </summary>
        public static void IncrementCounter(byte[] counter)
        {
            for (int index = counter.Length - 1; index >= 0; index--)
            {
                if ((counter[index] & 0xFF) == 255)
                {
                    counter[index] = 0;
                    continue;
                }
                counter[index] = (byte)(counter[index] + 1);
                break;
            }
        }
        /// <summary>
        /// Returns the key id of _hostKey when it has a private key, and 0 otherwise.
        /// </summary>
        protected internal int GetHostKeyType()
        {
            if (this._hostKey != null && this._hostKey.HasPrivateKey())
            {
                return this._hostKey.GetKeyAlgorithmId();
            }
            return 0;
        }
        /// <summary>
        /// Encodes a public key blob from the key's parameters. RSA writes "ssh-rsa", e and n.
        /// Edwards keys write their name and public bytes, with curve id 3 as ed25519 and any other
        /// as ed448. EC writes the ecdsa name, the curve name and the uncompressed point. DSA
        /// writes p, q, g and y.
        /// </summary>
        protected internal byte[] EncodeHostKeyBlob(NativeCertificate certificate)
        {
            ByteReader writer = new ByteReader();
            object parameters = GetKeyParameters(certificate, true);
            if (parameters is RSAParameters)
            {
                RSAParameters rsaParameters = (RSAParameters)parameters;
                writer.WriteString("ssh-rsa");
                byte[] exponent = new ValueItem(1, rsaParameters.Exponent).ToByteArray();
                byte[] modulus = new ValueItem(1, rsaParameters.Modulus).ToByteArray();
                writer.WriteBytes(exponent);
                writer.WriteBytes(modulus);
            }
            else if (parameters is CipherKey)
            {
                if (((CipherKey)parameters).IsEdwardsCurve())
                {
                    CipherKey edKey = (CipherKey)parameters;
                    writer.WriteString((edKey.CurveId == 3) ? "ssh-ed25519" : "ssh-ed448");
                    writer.WriteBytes(edKey.PublicKeyBytes);
                }
                else
                {
                    CipherKey ecKey = (CipherKey)parameters;
                    string curveName = EcKeyObject.GetCurveName(ecKey.CurveId);
                    writer.WriteString("ecdsa-sha2-" + curveName);
                    writer.WriteString(curveName);
                    writer.WriteBytes(ecKey.EncodePoint(false));
                }
            }
            else
            {
                DSAParameters dSAParameters = (DSAParameters)parameters;
                writer.WriteString("ssh-dss");
                byte[] prime = new ValueItem(1, dSAParameters.P).ToByteArray();
                byte[] subprime = new ValueItem(1, dSAParameters.Q).ToByteArray();
                byte[] generator = new ValueItem(1, dSAParameters.G).ToByteArray();
                byte[] publicValue = new ValueItem(1, dSAParameters.Y).ToByteArray();
                writer.WriteBytes(prime);
                writer.WriteBytes(subprime);
                writer.WriteBytes(generator);
                writer.WriteBytes(publicValue);
            }
            return writer.ToArray();
        }
        /// <summary>
        /// Tries _hostKey and then each extra key, and takes the first whose key id fits the
        /// requested algorithm; x509v3 names fit only non-native keys. A match replaces _hostKey.
        /// If nothing matches, the current _hostKey stays.
        /// </summary>
        protected internal byte[] ChooseHostKey(string algorithm)
        {
            int index = 0;
            NativeCertificate candidate = null;
            while (index < this._extraHostKeys.Count + 1)
            {
                candidate = ((index == 0) ? this._hostKey : ((NativeCertificate)this._extraHostKeys[index - 1]));
                if (candidate.GetKeyAlgorithmId() == 1)
                {
                    if (algorithm.Equals("ssh-rsa") || algorithm.Equals("rsa-sha2-256") || algorithm.Equals("rsa-sha2-512") || (!candidate.IsNativeKey() && algorithm.Equals("x509v3-sign-rsa")))
                    {
                        break;
                    }
                }
                else if (candidate.GetKeyAlgorithmId() == 3)
                {
                    if (algorithm.Equals("ecdsa-sha2-nistp256") || algorithm.Equals("ecdsa-sha2-nistp384") || algorithm.Equals("ecdsa-sha2-nistp521"))
                    {
                        break;
                    }
                }
                else if (candidate.GetKeyAlgorithmId() == 4)
                {
                    if (algorithm.Equals("ssh-ed25519") || algorithm.Equals("ssh-ed448"))
                    {
                        break;
                    }
                }
                else if (algorithm.Equals("ssh-dss") || (!candidate.IsNativeKey() && algorithm.Equals("x509v3-sign-dss")))
                {
                    break;
                }
                candidate = null;
                index++;
            }
            if (candidate != null)
            {
                this._hostKey = candidate;
            }
            // Plain RSA, rsa-sha2 and DSA names, and any EC or Edwards key, get a blob built from
            // the key's parameters. Other names, such as x509v3 ones or ssh-rsa-cert, use the
            // certificate's own public key blob.
            if (StringHelper.EqualsIgnoreCase("ssh-rsa", algorithm) || StringHelper.EqualsIgnoreCase("rsa-sha2-256", algorithm) || StringHelper.EqualsIgnoreCase("rsa-sha2-512", algorithm) || StringHelper.EqualsIgnoreCase("rsa-sha2-256-cert-v01@openssh.com", algorithm) || StringHelper.EqualsIgnoreCase("rsa-sha2-512-cert-v01@openssh.com", algorithm) || StringHelper.EqualsIgnoreCase("ssh-dss", algorithm) || GetHostKeyType() == 3 || GetHostKeyType() == 4)
            {
                return EncodeHostKeyBlob(this._hostKey);
            }
            return GetSshCert().GetPublicKeyBlob();
        }
        public SshChannel3 OpenDirectTcpIp(string host, int port, string originHost, int originPort)
        {
            SshChannel3 channel = OpenDirectTcpIpChannel();
            SendDirectTcpIpOpen(channel, host, port, originHost, originPort);
            return channel;
        }
        public void SendDirectTcpIpOpen(SshChannel3 channel, string host, int port, string originHost, int originPort)
        {
            object[] parameters = new object[4] { host, port, originHost, originPort };
            SendChannelOpen(channel, parameters);
        }
        /// <summary>
        /// The three values go into the open message as a path string, a reserved string and a
        /// reserved integer, in that order.
        /// </summary>
        public void SendStreamLocalOpen(SshChannel3 channel, string socketPath, string reserved, int reservedPort)
        {
            object[] parameters = new object[3] { socketPath, reserved, reservedPort };
            SendChannelOpen(channel, parameters);
        }
        protected internal SshChannel3 OpenChannel2(string channelType)
        {
            return OpenChannelWithParams(channelType, null);
        }
        protected internal SshChannel3 OpenChannelWithParams(string channelType, object[] parameters)
        {
            SshChannel3 channel = OpenChannel(channelType);
            SendChannelOpen(channel, parameters);
            return channel;
        }
        /// <summary>
        /// Sends a channel open and waits for confirmation or failure, while other messages are
        /// dispatched in the meantime. For direct-tcpip and forwarded-tcpip, parameters must hold
        /// host, port, origin host and origin port; for direct-streamlocal they hold path, string
        /// and integer. On failure the channel is removed and 1020 is thrown.
        /// </summary>
        public void SendChannelOpen(SshChannel3 channel, object[] parameters)
        {
            if (!IsConnected())
            {
                throw new EngineException(1001, "Action impossible while not connected.");
            }
            string channelType = channel.GetChannelType();
            ByteReader message = CreateMessage(90);
            message.WriteString(channelType);
            message.WriteInt(channel.GetLocalWindowSize());
            message.WriteInt(channel.GetRemoteWindowSize());
            message.WriteInt(channel.GetLocalMaxPacket());
            if (StringHelper.EqualsIgnoreCase(channelType, "direct-tcpip") || StringHelper.EqualsIgnoreCase(channelType, "forwarded-tcpip"))
            {
                message.WriteString((string)parameters[0]);
                message.WriteInt((int)parameters[1]);
                message.WriteString((string)parameters[2]);
                message.WriteInt((int)parameters[3]);
            }
            if (StringHelper.EqualsIgnoreCase(channelType, "direct-streamlocal@openssh.com"))
            {
                message.WriteString((string)parameters[0]);
                message.WriteString((string)parameters[1]);
                message.WriteInt((int)parameters[2]);
            }
            ByteReader reply = SendAndWait(message, new byte[2] { 91, 92 });
            switch (GetMessageType(reply))
            {
                case 91:
                    {
                        channel = GetChannelForMessage(reply, false);
                        if (channel == null)
                        {
                            break;
                        }
                        // The confirmation's three fields set the peer's channel id, its window
                        // and its maximum packet size. The channel is then announced and given a
                        // first chance to send data.
                        channel.SetRemoteWindow(reply.ReadInt(), reply.ReadUnsigned(4), reply.ReadInt());
                        LogInfo("Successfully opened \"" + channel.GetChannelType() + "\" channel [" + channel.GetChannelArgs() + "].");
                        OnChannelAccepted(channel);
                        OnChannelData(channel);
                        break;
                    }
                case 92:
                    {
                        channel = GetChannelForMessage(reply, false);
                        if (channel == null)
                        {
                            break;
                        }
                        _channels.Remove(channel.GetChannelArgs());
                        throw new EngineException(1020, "Could not open channel.");
                    }
            }
        }
        public SshChannel3 OpenDirectTcpIpChannel()
        {
            return OpenChannel("direct-tcpip");
        }
        public SshChannel3 OpenDirectStreamLocalChannel()
        {
            return OpenChannel("direct-streamlocal@openssh.com");
        }

        /// <summary>
        /// Finds a free id starting at _nextChannelId and wrapping modulo the maximum. With a
        /// maximum of 1024 and ids 1023 and 0 taken, a search from 1023 returns 1. Once the loop
        /// comes back to its start, 1020 is thrown. The new channel is registered before any open
        /// message is sent.
        /// </summary>
        public virtual SshChannel3 OpenChannel(string channelType)
        {
            int channelId = _nextChannelId;
            while (ThreadHelper.Get(_channels, channelId.ToString() ?? "") != null)
            {
                channelId = (channelId + 1) % GetMaxChannelCount();
                if (channelId == _nextChannelId)
                {
                    throw new EngineException(1020, "No channels available.");
                }
            }
            _nextChannelId = channelId;
            LogInfo("Attempting to open \"" + channelType + "\" channel [" + channelId.ToString() + "].");
            SshChannel3 channel = CreateChannelObject(this, channelType, channelId.ToString() ?? "");
            channel.SetWindow(channelId, GetMaxWindowSize(), GetMaxPacketSize());
            ThreadHelper.Put(_channels, channelId.ToString() ?? "", channel);
            return channel;
        }
        /// <summary>
        /// Handles an incoming channel open by taking a free id the same way as OpenChannel.
        /// Everything after the fixed fields goes to OnChannelOpenRequest. A rejection replies with
        /// reason 2 and a message; an acceptance registers the channel and replies with a
        /// confirmation.
        /// </summary>
        protected internal virtual void HandleChannelOpen(ByteReader packet)
        {
            int channelId = _nextChannelId;
            while (ThreadHelper.Get(_channels, channelId.ToString() ?? "") != null)
            {
                channelId = (channelId + 1) % GetMaxChannelCount();
                if (channelId == _nextChannelId)
                {
                    throw new EngineException(1020, "No channels available.");
                }
            }
            _nextChannelId = channelId;
            string channelType = packet.ReadString();
            int senderChannel = packet.ReadInt();
            long initialWindow = packet.ReadInt();
            int maxPacket = packet.ReadInt();
            byte[] extraData = packet.Slice(packet.GetPosition(), packet.GetLength() - packet.GetPosition());
            bool[] accept = new bool[1];
            OnChannelOpenRequest(channelId.ToString() ?? "", channelType, extraData, accept);
            if (!accept[0])
            {
                packet = CreateMessage(92);
                packet.WriteInt(senderChannel);
                packet.WriteInt(2);
                packet.WriteString("Connection denied by software.");
                packet.WriteString("");
            }
            else
            {
                SshChannel3 channel = CreateChannelObject(this, channelType, channelId.ToString() ?? "");
                channel.SetWindow(_nextChannelId, GetMaxWindowSize(), GetMaxPacketSize());
                channel.SetRemoteWindow(senderChannel, initialWindow, maxPacket);
                ThreadHelper.Put(_channels, channelId.ToString() ?? "", channel);
                packet = CreateMessage(91);
                packet.WriteInt(channel.GetRecipientChannel());
                packet.WriteInt(channel.GetLocalWindowSize());
                packet.WriteInt(channel.GetRemoteWindowSize());
                packet.WriteInt(channel.GetLocalMaxPacket());
                OnChannelAccepted(channel);
            }
            SendPacket(packet);
        }

        /// <summary>
        /// Factory hook so subclasses can supply their own channel type.
        /// </summary>
        protected internal virtual SshChannel3 CreateChannelObject(SshTransportBase owner, string channelType, string channelId)
        {
            return new SshChannel3(owner, channelType, channelId ?? "");
        }

        protected internal SshChannel3 GetChannel(string channelId)
        {
            if (!_channels.ContainsKey(channelId))
            {
                throw new EngineException(1021, "Invalid channel id.");
            }
            return (SshChannel3)ThreadHelper.Get(_channels, channelId);
        }
        /// <summary>
        /// Reads the recipient id and looks it up by its decimal text. An unknown id returns null
        /// when _ignoreInvalidPackets is set, and throws 1023 otherwise.
        /// </summary>
        protected internal SshChannel3 GetChannelForMessage(ByteReader packet, bool consumesWindow)
        {
            string channelId = packet.ReadInt().ToString() ?? "";
            if (!_channels.ContainsKey(channelId))
            {
                if (this._ignoreInvalidPackets)
                {
                    return null;
                }
                string text2 = "Received channel message with an invalid channel id.";
                throw new EngineException(1023, text2);
            }
            SshChannel3 channel = (SshChannel3)ThreadHelper.Get(_channels, channelId);
            if (consumesWindow)
            {
                // Window accounting charges the whole message length. Once the window is 0 or
                // less, a window adjust goes out, but only outside key exchange and only while the
                // channel accepts data.
                int length = packet.GetLength();
                channel.ReduceRemoteWindow(length);
                if (!(channel.GetRemoteWindowSize() > 0) && !this._keyReexchangeInProgress && IsKeyExchangeComplete() && channel.IsReceiveEnabled())
                {
                    SendWindowAdjust(channel);
                }
            }
            return channel;
        }
        /// <summary>
        /// Restores the window to _maxWindowSize. With the default of 1048576 and a current window
        /// of -200, the adjustment is 1048776.
        /// </summary>
        protected internal void SendWindowAdjust(SshChannel3 channel)
        {
            int amount = _maxWindowSize - channel.GetRemoteWindowSize();
            ByteReader message = CreateMessage(93);
            message.WriteInt(channel.GetRecipientChannel());
            message.WriteInt(amount);
            SendPacket(message);
            channel.IncreaseRemoteWindow(amount);
        }
        /// <summary>
        /// With _sendEofBeforeClose, EOF goes out before the close message.
        /// </summary>
        public void CloseChannel(SshChannel3 channel)
        {
            if (this._sendEofBeforeClose)
            {
                channel.SendEof();
            }
            channel.SendClose();
        }
        /// <summary>
        /// Sends a service request (message 5) and blocks until the accept (message 6) arrives.
        /// </summary>
        protected internal void RequestService(string serviceName)
        {
            this.LogInfo("Requesting service: \"" + serviceName + "\".");
            ByteReader message = CreateMessage(5);
            message.WriteString(serviceName);
            SendAndWait(message, 6);
            this.LogInfo("Service request \"" + serviceName + "\" accepted.");
        }
        private string NegotiateOrThrow(string[] local, string[] remote, string kind)
        {
            string selected = NegotiateAlgorithm(local, remote);
            if (selected == null)
            {
                string text2 = "Could not negotiate " + kind + " algorithm. Remote host supports the following algorithms: \"" + StringHelper.JoinWith(remote, ",") + "\".";
                throw new EngineException(1003, text2);
            }
            this.LogInfo("Selected " + kind + " algorithm: \"" + selected + "\".");
            return selected;
        }
        /// <summary>
        /// Preferred order wins, and names compare regardless of case. With preferred {"a", "b"}
        /// and supported {"B", "A"}, the result is "a". Null means the lists share nothing.
        /// </summary>
        protected internal static string FindCommonAlgorithm(string[] preferred, string[] supported)
        {
            for (int i = 0; i < preferred.Length; i++)
            {
                for (int j = 0; j < supported.Length; j++)
                {
                    if (StringHelper.EqualsIgnoreCase(preferred[i], supported[j]))
                    {
                        return preferred[i];
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Byte 0 of a received message is its type.
        /// </summary>
        public static int GetMessageType(ByteReader packet)
        {
            return packet.GetByteAt(0);
        }
        /// <summary>
        /// Adds credit and sends any buffered data the new window allows. In non-blocking mode,
        /// meaning timeout units are 0, it clears the zero-window bit and calls OnChannelData once
        /// the channel is idle.
        /// </summary>
        protected internal virtual void OnChannelWindowAdjust(SshChannel3 channel, int amount)
        {
            channel.IncreaseCredit(amount);
            FlushChannelData(channel);
            if (channel.GetCredit() > 0 && GetTimeoutUnits() == 0)
            {
                channel.SetRequestCount(channel.GetRequestCount() & -2);
                if (channel.IsRequestIdle())
                {
                    OnChannelData(channel);
                }
            }
        }
        /// <summary>
        /// Sends the channel's buffered bytes in chunks sized by ComputeWindowSize, stopping at the
        /// first zero-size chunk. It then drops exactly the bytes it sent from that buffer.
        /// </summary>
        private void FlushChannelData(SshChannel3 channel)
        {
            int sent = 0;
            while (sent <= channel.GetIncomingCount())
            {
                int chunk = channel.ComputeWindowSize(channel.GetIncomingCount() - sent, _maxPacketSize);
                if (chunk > 0)
                {
                    SendChannelDataPacket(channel, channel.ReadIncoming(), sent, chunk);
                    sent += chunk;
                    continue;
                }
                break;
            }
            if (sent > 0)
            {
                channel.ConsumeIncoming(sent);
            }
        }
        /// <summary>
        /// Non-blocking mode clears the buffer and resends it, and SendNonBlocking queues any
        /// unsent tail again; that would-block is reported as 1130 so callers know no new packet
        /// went out. Blocking mode writes everything before clearing.
        /// </summary>
        private void FlushPendingOutput(bool nonBlocking)
        {
            if (this._pendingOutput.GetLength() > 0)
            {
                if (nonBlocking)
                {
                    try
                    {
                        byte[] pending = this._pendingOutput.ToArray();
                        this._pendingOutput.Clear();
                        SendNonBlocking(pending, pending.Length);
                    }
                    catch (EngineException ex)
                    {
                        if (ex.GetCode() != 135)
                        {
                            throw ex;
                        }
                        throw new EngineException(1130, "operation would block");
                    }
                }
                else
                {
                    WriteBuffered(this._pendingOutput.ToArray(), 1);
                    this._pendingOutput.Clear();
                }
            }
        }
        /// <summary>
        /// Flushes queued output without blocking; if the socket is still full, it returns and
        /// waits for the next ready signal. Reason 1, the socket ready again, clears bit 4; reason
        /// 2, the end of key exchange, clears bit 2. Idle channels are then offered the chance to
        /// send.
        /// </summary>
        internal void ResumeChannels(int reason)
        {
            try
            {
                FlushPendingOutput(true);
            }
            catch (EngineException ex)
            {
                if (ex.GetCode() == 135)
                {
                    return;
                }
                throw ex;
            }
            IEnumerator enumerator = ThreadHelper.GetKeys(_channels);
            while (enumerator.MoveNext())
            {
                SshChannel3 channel = (SshChannel3)ThreadHelper.Get(_channels, enumerator.Current);
                if (reason == 1)
                {
                    channel.SetRequestCount(channel.GetRequestCount() & -5);
                }
                else if (reason == 2)
                {
                    channel.SetRequestCount(channel.GetRequestCount() & -3);
                }
                if (channel.IsRequestIdle())
                {
                    OnChannelData(channel);
                }
            }
        }

        /// <summary>
        /// Handles one received message and returns false for anything it leaves to a reader, which
        /// the caller then queues. Every message delays the next keepalive and resets the
        /// unanswered count.
        /// </summary>
        protected internal virtual bool DispatchMessage(ByteReader packet)
        {
            SshChannel3 channel = null;
            this._nextKeepAliveTime = StreamUtil.CurrentUnixMilliseconds() + GetSshKeepAliveInterval() * 1000;
            this._keepAliveCount = 0;
            // During a renegotiation by byte count, only KEXINIT is handled; it resets the state
            // to 0 and ends the flag. Everything else returns false and waits in the queue until
            // NEWKEYS.
            if (this._keyReexchangeInProgress && GetMessageType(packet) == 20)
            {
                this._state = 0;
                this._keyReexchangeInProgress = false;
            }
            else if (this._keyReexchangeInProgress)
            {
                return false;
            }
            switch (GetMessageType(packet))
            {
                // Channel data that arrives before keys are in force is left to a reader. After
                // refreshing the idle deadline, delivery goes to threshold buffering, then to
                // delimiter or minimum-length splitting, then to normal delivery once the channel
                // is opened, and otherwise to OnChannelOpened.
                case 94:
                    if (this._state != 4)
                    {
                        return false;
                    }
                    channel = GetChannelForMessage(packet, true);
                    if (channel != null)
                    {
                        if (channel.GetPendingSkip() > 0)
                        {
                            channel.SetByteCount(StreamUtil.CurrentUnixMilliseconds() + channel.GetPendingSkip() * base.MillisPerUnit);
                        }
                        if (channel.GetReadThreshold() > 0)
                        {
                            channel.DispatchBuffered(packet.ReadBytes());
                        }
                        else if (channel.GetMinBytes() > 0 || channel.GetDelimiter().Length > 0)
                        {
                            channel.ProcessDelimited(packet.ReadBytes());
                        }
                        else if (channel.opened)
                        {
                            channel.OnPacketReceived(packet);
                        }
                        else
                        {
                            OnChannelOpened(channel, packet);
                        }
                    }
                    break;
                case 93:
                    channel = GetChannelForMessage(packet, false);
                    if (channel != null)
                    {
                        OnChannelWindowAdjust(channel, packet.ReadInt());
                    }
                    break;
                // For a channel request, winadj under PuttyCompatible zeroes the rekey threshold,
                // and keepalive requests always succeed. Other requests go to OnChannelRequest. A
                // wanted reply is SSH_MSG_CHANNEL_SUCCESS or SSH_MSG_CHANNEL_FAILURE.
                case 98:
                    channel = GetChannelForMessage(packet, true);
                    if (channel == null)
                    {
                        break;
                    }
                    string requestType = packet.ReadString();
                    bool wantReply = packet.ReadBool();
                    bool[] success = new bool[1];
                    bool isKeepAlive = StringHelper.EqualsIgnoreCase(requestType, "keepalive@openssh.com");
                    if (this._puttyCompatible && StringHelper.EqualsIgnoreCase(requestType, "winadj@putty.projects.tartarus.org"))
                    {
                        this._rekeyThreshold = 0L;
                    }
                    else if (isKeepAlive)
                    {
                        success[0] = true;
                    }
                    else
                    {
                        OnChannelRequest(channel, requestType, packet, success);
                    }
                    if (wantReply)
                    {
                        ByteReader reply = null;
                        reply = ((!success[0]) ? CreateMessage(100) : CreateMessage(99));
                        reply.WriteInt(channel.GetRecipientChannel());
                        channel.SendPacket(reply);
                    }
                    if (success[0] && !isKeepAlive)
                    {
                        SendChannelRequestFailure(channel, requestType, packet);
                    }
                    break;
                case 95:
                    channel = GetChannelForMessage(packet, true);
                    if (channel != null)
                    {
                        OnChannelExtendedData(channel, packet);
                    }
                    break;
                case 96:
                    channel = GetChannelForMessage(packet, false);
                    if (channel == null)
                    {
                        break;
                    }
                    LogInfo("Reached end of data channel [" + channel.GetChannelArgs() + "].");
                    OnChannelEof(channel);
                    break;
                // KEXINIT in state 4 means the peer started a renegotiation, so the local KEXINIT
                // goes out first. Any state other than 0 or 4 is protocol error 13003.
                case 20:
                    if (this._state == 4)
                    {
                        LogInfo("Server requested renegotiation of SSH session keys. Beginning key exchange.");
                        PrepareAlgorithmNegotiation();
                    }
                    else if (this._state != 0)
                    {
                        string text2 = "Received unexpected message SSH_MSG_KEXINIT during kex exchange.";
                        throw new EngineException(13003, text2);
                    }
                    ProcessKeyExchangeInit(packet);
                    this._state = 1;
                    break;
                // NEWKEYS completes an exchange. Keys take effect and delayed compression may
                // start; the count rises and the byte counter resets. Channels blocked by key
                // exchange resume, exhausted windows are adjusted, and messages queued during the
                // exchange are dispatched.
                case 21:
                    if (this._state != 3)
                    {
                        string text3 = "Received unexpected message SSH_MSG_NEWKEYS.";
                        throw new EngineException(13003, text3);
                    }
                    OnNewKeys();
                    if (this._sendLocalKeysAfterRemoteKeys)
                    {
                        OnKeysEstablished();
                    }
                    LogInfo("Key exchange complete.");
                    if (this._authenticated && this.ServerCompressionAlgorithm.Equals("zlib@openssh.com"))
                    {
                        EnableCompression();
                    }
                    this._kexCount++;
                    this._state = 4;
                    this._bytesSinceKex = 0L;
                    ResumeChannels(2);
                    IEnumerator enumerator = ThreadHelper.GetEnumerator(_channels.Values);
                    while (enumerator.MoveNext())
                    {
                        SshChannel3 openChannel = (SshChannel3)enumerator.Current;
                        if (!(openChannel.GetRemoteWindowSize() > 0))
                        {
                            SendWindowAdjust(openChannel);
                        }
                    }
                    ProcessQueuedPackets();
                    break;
                // Answers the close through CloseChannel, which also sends EOF if configured, then
                // notifies OnChannelClosed.
                case 97:
                    channel = GetChannelForMessage(packet, false);
                    if (channel == null)
                    {
                        break;
                    }
                    CloseChannel(channel);
                    _channels.Remove(channel.GetLocalWindowSize().ToString() ?? "");
                    LogInfo("SSH channel [" + channel.GetChannelArgs() + "] closed.");
                    OnChannelClosed(channel);
                    break;
                // Reads the reason, description and language tag, logs them and drops the
                // connection.
                case 1:
                    {
                        int reasonCode = packet.ReadInt();
                        string description = packet.ReadString();
                        packet.ReadString();
                        LogInfo("Disconnected: [" + reasonCode + "] " + description);
                        ChangeConnection(false, false);
                        break;
                    }
                // Incoming channel opens are left unhandled until authentication. After
                // HandleChannelOpen, _nextChannelId names the new channel; for a rejected open
                // GetChannel throws 1021, which is reported and leaves channel null.
                case 90:
                    if (!this._authenticated)
                    {
                        return false;
                    }
                    HandleChannelOpen(packet);
                    try
                    {
                        channel = GetChannel(_nextChannelId.ToString() ?? "");
                        if (GetDefaultChannelIdleTimeout() > 0)
                        {
                            channel.SetPendingSkip(GetDefaultChannelIdleTimeout());
                            channel.SetByteCount(StreamUtil.CurrentUnixMilliseconds() + channel.GetPendingSkip() * base.MillisPerUnit);
                        }
                    }
                    catch (EngineException ex)
                    {
                        ReportError(ex);
                    }
                    if (channel != null)
                    {
                        OnChannelData(channel);
                    }
                    break;
                // Under strict kex, these messages before keys are in force raise 1024; otherwise
                // they are dropped.
                case 2:
                case 4:
                    if (this._strictKexSupported && this._state != 4)
                    {
                        string text4 = "Received unexpected message SSH_MSG_IGNORE.";
                        throw new EngineException(1024, text4);
                    }
                    break;
                // A keepalive global request is answered with SSH_MSG_REQUEST_FAILURE when a reply
                // is wanted. Any other global request is rewound to where its name starts and left
                // for a reader.
                case 80:
                    {
                        int position = packet.GetPosition();
                        string requestName = packet.ReadString();
                        bool wantGlobalReply = packet.ReadBool();
                        if (StringHelper.EqualsIgnoreCase(requestName, "keepalive@openssh.com"))
                        {
                            if (wantGlobalReply)
                            {
                                ByteReader failure = CreateMessage(82);
                                SendPacket(failure);
                            }
                            break;
                        }
                        packet.SetPosition(position);
                        return false;
                    }
                // Accepted only after key exchange. Each extension is a name and value pair; only
                // server-sig-algs is kept.
                case 7:
                    {
                        if (this._state != 4)
                        {
                            string text6 = "Received unexpected message SSH_MSG_EXT_INFO.";
                            throw new EngineException(13003, text6);
                        }
                        int extensionCount = packet.ReadInt();
                        for (int i = 0; i < extensionCount; i++)
                        {
                            string extensionName = packet.ReadString();
                            string extensionValue = packet.ReadString();
                            if (extensionName.Equals("server-sig-algs"))
                            {
                                this._serverSigAlgs = extensionValue;
                                if (this._logLevel >= 2)
                                {
                                    string[] algorithms = StringHelper.Split(this._serverSigAlgs, ",", true);
                                    LogInfoMessage(2, "Reading remote enabled public key signature algorithms: \r\n        " + StringHelper.JoinWith(algorithms, ",\r\n        "));
                                }
                            }
                        }
                        break;
                    }
                default:
                    return false;
            }
            return true;
        }
        /// <summary>
        /// Dispatches queued messages from the front until one is declined. A declined reply of
        /// type 82 is dropped; any other declined message stays at the head for ReadPacket.
        /// </summary>
        private void ProcessQueuedPackets()
        {
            lock (_syncRoot)
            {
                while (this._incomingPackets.Count > 0)
                {
                    bool leftForReader = false;
                    try
                    {
                        ByteReader queued = (ByteReader)this._incomingPackets[0];
                        leftForReader = !DispatchMessage(queued) && GetMessageType(queued) != 82;
                        if (leftForReader)
                        {
                            break;
                        }
                    }
                    finally
                    {
                        if (!leftForReader)
                        {
                            this._incomingPackets.RemoveAt(0);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Starts delayed compression in both directions with fresh zlib streams. Input held back
        /// after user-auth success is replayed through ProcessInput, and socket input resumes.
        /// </summary>
        protected internal void EnableCompression()
        {
            this._decompressor = new ZlibDecompressor();
            this._decompressBuffer = new byte[65536];
            this._decompressHeaderRead = false;
            this._compressor = new ZlibCompressor();
            this._compressBuffer = new byte[65536];
            this._compressHeaderWritten = false;
            if (this._pendingInput.GetLength() > 0)
            {
                ProcessInput(this._pendingInput.ToArray(), false);
                this._pendingInput.Clear();
            }
            SetAcceptData(true);
        }
        /// <summary>
        /// Transforms the 4 length bytes with the header key and nonce; a stream cipher runs the
        /// same way in both directions. With an output array, the result is written there and 0 is
        /// returned; without one, it is read back as a number.
        /// </summary>
        private int DecryptChachaLength(byte[] data, int offset, byte[] nonce, byte[] output, int outputOffset, bool incoming)
        {
            if (ByteConstants.FipsMode)
            {
                throw new EngineException("Chacha is not supported in FIPS compliance mode.");
            }
            byte[] header = StringHelper.SubArray(data, offset, 4);
            CryptoDispatcher headerCipher = new CryptoDispatcher();
            headerCipher.CreateSymmetricProvider("chacha20", incoming ? this._inChachaHeaderKey : this._outChachaHeaderKey, nonce, false, CipherMode.CBC, PaddingMode.None);
            header = headerCipher.EncryptBlocks(header, 0, 4, true);
            if (output != null)
            {
                StreamUtil.CopyArray(header, 0, output, outputOffset, 4);
                return 0;
            }
            return StringHelper.ReadNumber(header, 0, 4);
        }
        /// <summary>
        /// Appends into _inBuffer; an overflow becomes packet error 1015.
        /// </summary>
        private void AppendInput(byte[] data, int offset, int count)
        {
            try
            {
                StreamUtil.CopyArray(data, offset, this._inBuffer, this._inRead, count);
            }
            catch (Exception ex)
            {
                string text = "Packet processing failed: " + EngineException.MessageOf(ex);
                throw new EngineException(ex, 1015, text);
            }
            this._inRead += count;
        }
        /// <summary>
        /// AEAD ciphers wait until the whole packet and tag are read. The whole body is then
        /// decrypted and checked with the length bytes and the nonce, which is incremented
        /// afterwards. Other ciphers decrypt only the complete blocks not yet done: with 37 bytes
        /// read, 16 decrypted and 16-byte blocks, 16 more are decrypted.
        /// </summary>
        private void DecryptInput()
        {
            if (IsInAead())
            {
                if (this._inRead >= this._inPacketLength)
                {
                    try
                    {
                        if (this._inCipher.GetAlgorithmId() == 15 && (this._inPacketLength - 4 - 16) % 16 != 0)
                        {
                            throw new EngineException(1014, "Invalid packet.");
                        }
                        byte[] header = new byte[4];
                        StreamUtil.CopyArray(this._inBuffer, 0, header, 0, header.Length);
                        this._inCipher.SetInitializationVectorWithValidation(this._outIv, 16, header, true);
                        byte[] plain = this._inCipher.DecryptFinalBlock(this._inBuffer, 4, this._inRead - this._inDecrypted - 4, true);
                        StreamUtil.CopyArray(plain, 0, this._inBuffer, this._inDecrypted + 4, plain.Length);
                        IncrementCounter(this._outIv);
                        this._inDecrypted += plain.Length;
                    }
                    catch (Exception ex)
                    {
                        string text = "Packet decryption failed: " + EngineException.MessageOf(ex);
                        throw new EngineException(1015, text);
                    }
                }
            }
            else
            {
                if (this._inCipher == null || this._inCipher.IsUninitialized())
                {
                    return;
                }
                int available = (this._inRead - this._inDecrypted) / this._inBlockSize * this._inBlockSize;
                if (available <= 0)
                {
                    return;
                }
                try
                {
                    this._inDecrypted += ApplyCipher(this._outIv, this._inBuffer, this._inDecrypted, available, this._inBuffer, this._inDecrypted, true);
                }
                catch (Exception ex2)
                {
                    string text2 = "Packet decryption failed: " + EngineException.MessageOf(ex2);
                    throw new EngineException(1015, text2);
                }
            }
        }
        /// <summary>
        /// Feeds socket bytes through the packet state machine. A single call may finish several
        /// packets or stop partway through one; progress is kept in the _in fields. Each finished
        /// packet is MAC-checked, decompressed if needed and dispatched, or queued when
        /// DispatchMessage declines it.
        /// </summary>
        public override void ProcessInput(byte[] data, bool isFinal)
        {
            try
            {
                if (this._logDebug)
                {
                    string text = "Received ";
                    int received = data.Length;
                    LogDebug(text + received + " bytes:\r\n" + HexDump(data));
                    LogDebug("Parameters:\r\n  SingleLineMode:  " + IsSingleLineMode() + "\r\n  ProcessState:    " + this._inState + "\r\n  InRead:          " + this._inRead + "\r\n  InDecrypted:     " + this._inDecrypted + "\r\n  InPacketLength:  " + this._inPacketLength + "\r\n  BlockSize:       " + this._inBlockSize + "\r\n  InMacLength:     " + this._inMacLength + "\r\n  InMacIndex:      " + this._inMacIndex + "\r\n");
                }
                // Line mode belongs to the version exchange, so binary processing is skipped until
                // ExchangeVersions turns it off.
                if (IsSingleLineMode())
                {
                    return;
                }
                int remaining = data.Length;
                int offset = 0;
                while (remaining > 0)
                {
                    int count = 0;
                    // Starts a packet. ETM with HMAC begins the MAC with the sequence number,
                    // because the clear length bytes are MACed as they arrive.
                    if (this._inState == 0)
                    {
                        this._inMacIndex = this._inDecrypted = this._inRead = this._inPacketLength = 0;
                        if (this._inEtm)
                        {
                            if (this._inHmac != null)
                            {
                                this._inHmac.FinalizeQuietly();
                                byte[] sequence = StringHelper.IntToBytes(this._inSequence);
                                this._inHmac.AppendHmacData(sequence, false);
                            }
                            this._inState = 4;
                        }
                        else
                        {
                            this._inState = 1;
                        }
                    }
                    // ETM reads 4 clear length bytes and feeds them to the MAC. _inBuffer is then
                    // replaced by an array of exactly the packet length.
                    if (this._inState == 4)
                    {
                        int headerCount = Math.Min(4 - this._inRead, remaining);
                        if (this._inUmac != null)
                        {
                            this._inUmac.AppendUmacRange(data, offset, headerCount);
                            StreamUtil.CopyArray(data, offset, this._inBuffer, this._inRead, headerCount);
                        }
                        else if (this._inHmac != null)
                        {
                            this._inHmac.AppendHmacRange(data, offset, headerCount, false);
                            StreamUtil.CopyArray(data, offset, this._inBuffer, this._inRead, headerCount);
                        }
                        this._inRead += headerCount;
                        this._inDecrypted += headerCount;
                        remaining -= headerCount;
                        offset += headerCount;
                        if (this._inRead < 4)
                        {
                            continue;
                        }
                        this._inPacketLength = StringHelper.ReadInt32(this._inBuffer, 0) + 4;
                        CheckIncomingPacketLength();
                        if (this._logDebug)
                        {
                            LogDebug("ETM Header Read(" + this._inRead + ") bytes, Packet Length: " + this._inPacketLength);
                        }
                        byte[] grown = new byte[this._inPacketLength];
                        StreamUtil.CopyArray(this._inBuffer, 0, grown, 0, 4);
                        this._inBuffer = grown;
                        this._inState = 2;
                    }
                    if (this._inState == 1)
                    {
                        // AEAD reads 4 length bytes, decrypted with the header key for cipher id
                        // 16 and read in clear otherwise, and adds the 16-byte tag to the length.
                        if (IsInAead())
                        {
                            int headerCount = Math.Min(remaining, 4 - this._inRead);
                            AppendInput(data, offset, headerCount);
                            offset += headerCount;
                            remaining -= headerCount;
                            if (this._inRead < 4)
                            {
                                continue;
                            }
                            if (this._inCipher.GetAlgorithmId() == 16)
                            {
                                this._inPacketLength = 4 + DecryptChachaLength(this._inBuffer, 0, this._outIv, null, 0, true) + 16;
                            }
                            else
                            {
                                this._inPacketLength = 4 + StringHelper.ReadNumber(this._inBuffer, 0, 4) + 16;
                            }
                        }
                        else
                        {
                            // Other ciphers read a whole first block and decrypt it so the length
                            // can be read. With 8-byte blocks and a length field of 20,
                            // _inPacketLength is 24.
                            int headerCount = Math.Min(remaining, this._inBlockSize - this._inRead);
                            AppendInput(data, offset, headerCount);
                            offset += headerCount;
                            remaining -= headerCount;
                            if (this._inRead < this._inBlockSize)
                            {
                                continue;
                            }
                            if (this._inCipher != null)
                            {
                                DecryptInput();
                            }
                            this._inPacketLength = StringHelper.ReadInt32(this._inBuffer, 0) + 4;
                        }
                        CheckIncomingPacketLength();
                        if (this._logDebug)
                        {
                            LogDebug("Header Read(" + this._inRead + ") bytes, Decrypted(" + this._inDecrypted + ") bytes:\r\n" + HexDump(this._inBuffer, 0, this._inRead) + "\r\nPacket Length: " + this._inPacketLength);
                        }
                        // The buffer grows only when a packet is longer than the current one.
                        if (this._inPacketLength > this._inBuffer.Length)
                        {
                            byte[] grown = new byte[this._inPacketLength];
                            StreamUtil.CopyArray(this._inBuffer, 0, grown, 0, this._inRead);
                            this._inBuffer = grown;
                        }
                        this._inState = 2;
                    }
                    if (this._inState == 2)
                    {
                        // Reads up to the end of the packet. For ETM the ciphertext also goes into
                        // the MAC, and decryption runs as bytes arrive.
                        count = Math.Min(remaining, this._inPacketLength - this._inRead);
                        if (this._inEtm)
                        {
                            if (this._inUmac != null)
                            {
                                this._inUmac.AppendUmacRange(data, offset, count);
                            }
                            else if (this._inHmac != null)
                            {
                                this._inHmac.AppendHmacRange(data, offset, count, false);
                            }
                        }
                        AppendInput(data, offset, count);
                        if (this._inCipher != null)
                        {
                            DecryptInput();
                        }
                        offset += count;
                        remaining -= count;
                        if (this._logDebug)
                        {
                            LogDebug("Body Read(" + this._inRead + ") bytes, Decrypted(" + this._inDecrypted + ") bytes:\r\n" + HexDump(this._inBuffer, 0, this._inRead));
                        }
                        if (this._inRead < this._inPacketLength)
                        {
                            continue;
                        }
                        this._inState = 3;
                    }
                    // Collects the tag. Non-ETM MACs are taken here over the decrypted packet; any
                    // mismatch raises 1015 with the sequence number.
                    if (this._inState == 3)
                    {
                        if (this._inMacLength > 0)
                        {
                            count = Math.Min(remaining, this._inMacLength - this._inMacIndex);
                            StreamUtil.CopyArray(data, offset, this._inMac, this._inMacIndex, count);
                            this._inMacIndex += count;
                            offset += count;
                            remaining -= count;
                        }
                        if (this._inMacIndex < this._inMacLength)
                        {
                            continue;
                        }
                        if (this._inUmac != null)
                        {
                            if (!this._inEtm)
                            {
                                this._inUmac.AppendUmacRange(this._inBuffer, 0, this._inPacketLength);
                            }
                            this._inUmac.AppendUmacData(StringHelper.ToUInt32Bytes(this._inSequence));
                            byte[] tag = this._inUmac.GetUmacTag();
                            if (!BufferUtil.ArraysEqual(tag, this._inMac))
                            {
                                string text2 = "SSH packet verification failed: UMAC mismatch (sequence number " + this._inSequence + ").";
                                throw new EngineException(1015, text2);
                            }
                        }
                        else if (this._inHmac != null)
                        {
                            if (!this._inEtm)
                            {
                                this._inHmac.FinalizeQuietly();
                                byte[] sequence = StringHelper.IntToBytes(this._inSequence);
                                this._inHmac.AppendHmacData(sequence, false);
                                this._inHmac.AppendHmacRange(this._inBuffer, 0, this._inPacketLength, false);
                            }
                            this._inHmac.AppendHmacData(ByteConstants.Empty, true);
                            byte[] expected = this._inHmac.GetHmacValue();
                            for (int i = 0; i < this._inMacLength; i++)
                            {
                                if (expected[i] != this._inMac[i])
                                {
                                    string text3 = "SSH packet verification failed: HMAC mismatch (sequence number " + this._inSequence + ").";
                                    throw new EngineException(1015, text3);
                                }
                            }
                        }
                        this._inSequence++;
                        // The payload runs from offset 5 for packet length minus 5 minus padding,
                        // minus 16 more for AEAD. A 24-byte packet with 9 bytes of padding yields
                        // a 10-byte payload.
                        byte[] payload = StringHelper.SubArray(this._inBuffer, 5, this._inPacketLength - 5 - (this._inBuffer[4] & 0xFF) - (IsInAead() ? 16 : 0));
                        int position = 0;
                        // The first compressed packet must start with a valid zlib header: deflate
                        // method, window within range, no preset dictionary and a check value
                        // divisible by 31. Otherwise it fails with 1016.
                        if (this._decompressor != null)
                        {
                            if (!this._decompressHeaderRead)
                            {
                                string error = null;
                                int cmf = payload[position++] & 0xFF;
                                int flags = payload[position++] & 0xFF;
                                if ((cmf & 0xF) != 8)
                                {
                                    error = "Unsupported compression algorithm, or stream is not in zlib format.";
                                }
                                else if (cmf > 127)
                                {
                                    error = "Unsupported LZ77 window size.";
                                }
                                else if ((flags & 0x20) == 32)
                                {
                                    error = "Dictionaries are not supported.";
                                }
                                else if (((cmf << 8) + flags) % 31 != 0)
                                {
                                    error = "FCHECK value is incorrect.";
                                }
                                if (error != null)
                                {
                                    throw new EngineException(1016, error);
                                }
                                this._decompressHeaderRead = true;
                            }
                            // Inflates into _decompressBuffer, growing it by 64 KB whenever it
                            // fills, until no input remains.
                            this._decompressor.SetInput(payload, position, payload.Length - position);
                            int inflated = 0;
                            do
                            {
                                if (this._decompressBuffer.Length == inflated)
                                {
                                    byte[] grown = new byte[inflated + 65536];
                                    StreamUtil.CopyArray(this._decompressBuffer, 0, grown, 0, inflated);
                                    this._decompressBuffer = grown;
                                }
                                inflated += this._decompressor.Inflate(this._decompressBuffer, inflated, this._decompressBuffer.Length - inflated);
                            }
                            while (this._decompressor.GetAvailableInput() > 0);
                            payload = StringHelper.SubArray(this._decompressBuffer, 0, inflated);
                        }
                        this._inState = 0;
                        ByteReader message = new ByteReader(payload);
                        message.ReadByte();
                        LogPacket(message, false);
                        if (!DispatchMessage(message))
                        {
                            this._incomingPackets.Add(message);
                        }
                        ThreadHelper.PulseAll(this._syncRoot);
                        if (this._incomingPackets.Count > 0 && this.ServerCompressionAlgorithm.Equals("zlib@openssh.com") && GetMessageType(message) == 52)
                        {
                            if (remaining > 0)
                            {
                                this._pendingInput.Append(data, offset, data.Length);
                            }
                            SetAcceptData(false);
                            return;
                        }
                        // Counts received bytes toward the threshold. A renegotiation starts only
                        // with a positive threshold, none already running and no send in progress.
                        if (this._state == 4)
                        {
                            this._bytesSinceKex += this._inPacketLength;
                            if (this._bytesSinceKex >= this._rekeyThreshold && this._rekeyThreshold > 0L && !this._keyReexchangeInProgress && !this._sending)
                            {
                                this._keyReexchangeInProgress = true;
                                this._state = 4;
                                LogInfo("Key renegotiation threshold exceeded. Beginning key renegotiation.");
                                PrepareAlgorithmNegotiation();
                            }
                        }
                    }
                }
            }
            catch (Exception ex2)
            {
                // Every failure goes to HandleProcessingError instead of leaving this method.
                HandleProcessingError((ex2 is EngineException) ? ((EngineException)ex2) : new EngineException(ex2));
            }
        }
        /// <summary>
        /// Limit is the larger of window and packet size plus 65536; with the defaults that is
        /// 1114112. Anything shorter than 5 bytes or longer fails with 1015.
        /// </summary>
        private void CheckIncomingPacketLength()
        {
            long limit = (long)Math.Max(this._maxWindowSize, this._maxPacketSize) + 65536L;
            if (this._inPacketLength < 5 || this._inPacketLength > limit)
            {
                string text = "Invalid packet length: " + this._inPacketLength + ".";
                throw new EngineException(1015, text);
            }
        }
        private bool IsOutAead()
        {
            if (this._outCipher != null)
            {
                return this._outCipher.IsAeadState();
            }
            return false;
        }
        private bool IsInAead()
        {
            if (this._inCipher != null)
            {
                return this._inCipher.IsAeadState();
            }
            return false;
        }
        /// <summary>
        /// The GCM and chacha20-poly1305 names count as AEAD, which drops MAC negotiation and MAC
        /// keys for that direction.
        /// </summary>
        private bool IsAeadAlgorithm(string cipher)
        {
            if (!cipher.Equals("aes128-gcm@openssh.com") && !cipher.Equals("aes256-gcm@openssh.com") && !cipher.Equals("AEAD_AES_128_GCM") && !cipher.Equals("AEAD_AES_256_GCM"))
            {
                return cipher.Equals("chacha20-poly1305@openssh.com");
            }
            return true;
        }
        /// <summary>
        /// Copies a user-auth request for logging. For the password method, the password bytes
        /// after the boolean are overwritten with '*' in the copy. Any other method, or a request
        /// without one, returns the original array.
        /// </summary>
        private byte[] MaskPassword(byte[] data, int offset)
        {
            byte[] masked = new byte[data.Length];
            StreamUtil.CopyArray(data, 0, masked, 0, masked.Length);
            ByteReader reader = new ByteReader(masked);
            reader.Skip(offset);
            reader.ReadByte();
            reader.ReadString();
            reader.ReadString();
            if (reader.Remaining() == 0)
            {
                return data;
            }
            string method = reader.ReadString();
            if (!method.Equals("password"))
            {
                return data;
            }
            reader.ReadBool();
            int length = reader.ReadInt();
            for (int i = 0; i < length; i++)
            {
                masked[reader.GetPosition() + i] = 42;
            }
            return masked;
        }

        /// <summary>
        /// Logs each packet above level 1, and includes its bytes at level 3.
        /// </summary>
        private void LogPacket(ByteReader packet, bool outgoing)
        {
            if (this._logLevel > 1)
            {
                FireLog(this._logLevel, DescribePacket(packet, outgoing, this._logLevel == 3), "Info");
            }
        }
        /// <summary>
        /// At level 2 or more, logs one direction's lists, adding the signature algorithms for the
        /// local side.
        /// </summary>
        private void LogAlgorithms(bool local, string[] kexAlgorithms, string[] hostKeyAlgorithms, string[] ciphers, string[] macs, string[] compression)
        {
            if (this._logLevel >= 2)
            {
                string text = (local ? "Local Algorithms: " : "Remote Algorithms: ");
                text = text + "\r\n    Key exchange algorithms: \r\n        " + StringHelper.JoinWith(kexAlgorithms, ",\r\n        ");
                text = text + "\r\n    Server host key algorithms: \r\n        " + StringHelper.JoinWith(hostKeyAlgorithms, ",\r\n        ");
                text = text + "\r\n    Encryption algorithms: \r\n        " + StringHelper.JoinWith(ciphers, ",\r\n        ");
                text = text + "\r\n    MAC algorithms: \r\n        " + StringHelper.JoinWith(macs, ",\r\n        ");
                text = text + "\r\n    Compression algorithms: \r\n        " + StringHelper.JoinWith(compression, ",\r\n        ");
                if (local)
                {
                    string[] signatureAlgorithms = StringHelper.SplitSimple(GetSignatureAlgorithms(), ",");
                    text = text + "\r\n    Public key signature algorithms: \r\n        " + StringHelper.JoinWith(signatureAlgorithms, ",\r\n        ");
                }
                LogInfoMessage(2, text);
            }
        }

        /// <summary>
        /// Names a packet for the log. Outgoing buffers start at offset 5 past the framing bytes
        /// and incoming ones at 0. GSS kex methods rename message types 30 to 41, and channel data
        /// bytes are left out when _logChannelData is off.
        /// </summary>
        private string DescribePacket(ByteReader packet, bool outgoing, bool includeBytes)
        {
            HexDumpBuilder dump = new HexDumpBuilder();
            int start = (outgoing ? 5 : 0);
            byte[] bytes = packet.GetBuffer();
            if (IsPasswordMaskingEnabled() && bytes[start] == 50)
            {
                bytes = MaskPassword(bytes, start);
            }
            string text = "Unknown";
            switch (bytes[start])
            {
                case 1:
                    text = "SSH_MSG_DISCONNECT";
                    break;
                case 2:
                    text = "SSH_MSG_IGNORE";
                    break;
                case 3:
                    text = "SSH_MSG_UNIMPLEMENTED";
                    break;
                case 4:
                    text = "SSH_MSG_DEBUG";
                    break;
                case 5:
                    text = "SSH_MSG_SERVICE_REQUEST";
                    break;
                case 6:
                    text = "SSH_MSG_SERVICE_ACCEPT";
                    break;
                case 7:
                    text = "SSH_MSG_EXT_INFO";
                    break;
                case 20:
                    text = "SSH_MSG_KEXINIT";
                    break;
                case 21:
                    text = "SSH_MSG_NEWKEYS";
                    break;
                case 30:
                    text = "SSH_MSG_KEXDH_INIT";
                    break;
                case 31:
                    text = "SSH_MSG_KEXDH_REPLY";
                    break;
                case 32:
                    text = "SSH_MSG_KEX_DH_GEX_INIT";
                    break;
                case 33:
                    text = "SSH_MSG_KEX_DH_GEX_REPLY";
                    break;
                case 34:
                    text = "SSH_MSG_KEX_DH_GEX_REQUEST";
                    break;
                case 50:
                    text = "SSH_MSG_USERAUTH_REQUEST";
                    break;
                case 51:
                    text = "SSH_MSG_USERAUTH_FAILURE";
                    break;
                case 52:
                    text = "SSH_MSG_USERAUTH_SUCCESS";
                    break;
                case 53:
                    text = "SSH_MSG_USERAUTH_BANNER";
                    break;
                case 60:
                    text = "SSH_MSG_USERAUTH_PK_OK (or SSH_MSG_USERAUTH_INFO_REQUEST)";
                    break;
                case 61:
                    text = "SSH_MSG_USERAUTH_INFO_RESPONSE";
                    break;
                case 63:
                    text = "SSH_MSG_USERAUTH_GSSAPI_EXCHANGE_COMPLETE";
                    break;
                case 64:
                    text = "SSH_MSG_USERAUTH_GSSAPI_ERROR";
                    break;
                case 65:
                    text = "SSH_MSG_USERAUTH_GSSAPI_ERRTOK";
                    break;
                case 66:
                    text = "SSH_MSG_USERAUTH_GSSAPI_MIC";
                    break;
                case 80:
                    text = "SSH_MSG_GLOBAL_REQUEST";
                    break;
                case 81:
                    text = "SSH_MSG_REQUEST_SUCCESS";
                    break;
                case 82:
                    text = "SSH_MSG_REQUEST_FAILURE";
                    break;
                case 90:
                    text = "SSH_MSG_CHANNEL_OPEN";
                    break;
                case 91:
                    text = "SSH_MSG_CHANNEL_OPEN_CONFIRMATION";
                    break;
                case 92:
                    text = "SSH_MSG_CHANNEL_OPEN_FAILURE";
                    break;
                case 93:
                    text = "SSH_MSG_CHANNEL_WINDOW_ADJUST";
                    break;
                case 94:
                    text = "SSH_MSG_CHANNEL_DATA";
                    break;
                case 95:
                    text = "SSH_MSG_CHANNEL_EXTENDED_DATA";
                    break;
                case 96:
                    text = "SSH_MSG_CHANNEL_EOF";
                    break;
                case 97:
                    text = "SSH_MSG_CHANNEL_CLOSE";
                    break;
                case 98:
                    text = "SSH_MSG_CHANNEL_REQUEST";
                    break;
                case 99:
                    text = "SSH_MSG_CHANNEL_SUCCESS";
                    break;
                case 100:
                    text = "SSH_MSG_CHANNEL_FAILURE";
                    break;
            }
            if (this.KexAlgorithm.Length > 0 && SshAlgorithms.IsGssAlgorithm(this.KexAlgorithm))
            {
                switch (bytes[start])
                {
                    case 30:
                        text = "SSH_MSG_KEXGSS_INIT";
                        break;
                    case 31:
                        text = "SSH_MSG_KEXGSS_CONTINUE";
                        break;
                    case 32:
                        text = "SSH_MSG_KEXGSS_COMPLETE";
                        break;
                    case 33:
                        text = "SSH_MSG_KEXGSS_HOSTKEY";
                        break;
                    case 34:
                        text = "SSH_MSG_KEXGSS_ERROR";
                        break;
                    case 40:
                        text = "SSH_MSG_KEXGSS_GROUPREQ";
                        break;
                    case 41:
                        text = "SSH_MSG_KEXGSS_GROUP";
                        break;
                }
            }
            if (bytes[start] == 94 && !this._logChannelData)
            {
                includeBytes = false;
            }
            // Pads the type number to three characters; 5 gets two spaces and 94 gets one.
            string spacing = ((bytes[start] >= 100) ? "" : ((bytes[start] >= 10) ? " " : "  "));
            dump.AppendFormat("[SSH] %s packet type (%d)%s%s.", new object[] { outgoing ? "Outgoing" : "Incoming", bytes[start], spacing, text });
            if (includeBytes)
            {
                dump.Append("\r\n");
                dump.AppendHex(bytes, start, bytes.Length - start);
            }
            return dump.ToText();
        }

        private void LogDebug(string message)
        {
            if (this._logDebug)
            {
                if (!message.EndsWith("\r\n", StringComparison.Ordinal))
                {
                    message += "\r\n";
                }
                OnDebugMessage("[Debug] " + message);
            }
        }
        private string HexDump(byte[] data)
        {
            return HexDump(data, 0, data.Length);
        }
        /// <summary>
        /// Writes 16 bytes per line, each as two hex digits followed by a space.
        /// </summary>
        private string HexDump(byte[] data, int offset, int count)
        {
            StringAccumulator text = new StringAccumulator();
            int i = offset;
            int end = Math.Min(data.Length, offset + count);
            while (i < end)
            {
                for (int j = 0; j < 16 && i < data.Length; j++, i++)
                {
                    text.Append(StringHelper.ToHex(data[i], 1, true));
                    text.Append(" ");
                }
                text.Append("\r\n");
            }
            return text.ToText();
        }

        public void LogInfo(string message)
        {
            LogInfoMessage(1, message);
        }

        /// <summary>
        /// Goes to the log when the level allows, and always to OnDebugMessage.
        /// </summary>
        public void LogInfoMessage(int level, string message)
        {
            Log(level, message, "Info");
            OnDebugMessage(message);
        }

        public void Log(int level, string message, string logType)
        {
            if (level <= this._logLevel)
            {
                FireLog(level, message, logType);
            }
        }
        /// <summary>
        /// True only for x509v3-sign-rsa and x509v3-sign-dss, in any case.
        /// </summary>
        protected internal static bool IsCertificateAlgorithm(string algorithm)
        {
            if (StringHelper.IsEmpty(algorithm))
            {
                return false;
            }
            if (!StringHelper.EqualsIgnoreCase(algorithm, "x509v3-sign-rsa"))
            {
                return StringHelper.EqualsIgnoreCase(algorithm, "x509v3-sign-dss");
            }
            return true;
        }
        /// <summary>
        /// A dropped connection resets the key exchange state, so IsKeyExchangeComplete turns false
        /// and ordinary sends wait.
        /// </summary>
        public override void OnDisconnected(int code, string description)
        {
            base.OnDisconnected(code, description);
            this._keepAliveCount = 0;
            this._state = 0;
        }
        public override void OnConnected(int code, string description)
        {
            base.OnConnected(code, description);
            this._keepAliveCount = 0;
        }
        /// <summary>
        /// The socket can take data again, so channels blocked by a full socket are resumed.
        /// </summary>
        public override void OnReadyToSend()
        {
            ResumeChannels(1);
        }
        protected internal virtual void OnChannelEof(SshChannel3 channel)
        {
        }
        protected internal virtual void OnChannelExtendedData(SshChannel3 channel, ByteReader packet)
        {
        }
        protected internal virtual void OnChannelData(SshChannel3 channel)
        {
        }

        /// <summary>
        /// Stream header written once before the first compressed payload of each outgoing zlib
        /// stream.
        /// </summary>
        private static readonly byte[] ZlibHeader = new byte[2] { 120, 156 };
    }
}
