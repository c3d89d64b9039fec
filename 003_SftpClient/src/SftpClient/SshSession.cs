/*
 * Holds the configuration and negotiated state of one SSH connection, including algorithm
 * preference lists, key-exchange numbers and arrays, buffers, counters and locks, and declares the
 * transport, key-exchange and channel operations a concrete session implements. Algorithm lists
 * arrive either as comma-separated strings, which are split and passed to the array setters, or as
 * arrays; each setter stores a SshAlgorithmLists filter's output. The constructor starts
 * StartupAsync and then calls the OnInitialize hook. Helpers validate the remote version string,
 * verify signatures against a certificate, sign with the stored host key and export certificate
 * key material as .NET RSA or DSA parameters or other key objects.
 */
using System;
using System.Collections;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;

namespace SftpClient {
  internal abstract partial class SshSession : ConnectionSettings {
    /// <summary>
    /// Each concrete session class implements these transport, key-exchange and channel operations,
    /// and the base class holds the state they share.
    /// </summary>
    public abstract void ApplyCredential(BigNum value);
    public abstract void ApplyExchangeValue(BigNum value);
    public abstract void ApplyKeyBytes(byte[] value);
    public abstract void ApplyExchangeBytes(byte[] value);
    public abstract void SetLocalBanner(string value);
    public abstract void SetPassword(string value);
    public abstract string GetHostKeyName();
    public abstract void HandleRawPacket(byte[] packet);
    public abstract void SendRawPacket(byte[] packet);
    public abstract void ClearBuffers();
    protected internal abstract Task ConnectAsync3();
    protected internal abstract void OnKeyExchangeComplete();
    protected internal abstract string NegotiateAlgorithm(string[] clientList, string[] serverList);
    protected internal abstract Task ProcessChannelOpenAsync(SshChannel2 channel);
    protected internal abstract Task SendChannelMessageAsync(SshChannel2 channel, PacketBuffer packet);
    protected internal abstract void SendKeyMaterial(string algorithm, string name, byte[] data, bool[] flags);
    protected internal abstract Task CloseChannelAsync(SshChannel2 channel);
    protected internal abstract void SendChannelRequest(SshChannel2 channel, string requestName, PacketBuffer packet, bool[] flags);
    protected internal abstract void SendChannelRequest(SshChannel2 channel, string requestName, PacketBuffer packet);
    protected internal abstract void EmitDebugMessage(string message);

    /// <summary>
    /// Splits patternList at commas with StringUtil.V and returns true as soon as PathMatcher.y
    /// accepts the value against one entry. It returns false when no entry does, including when the
    /// split yields no entries. SetRemoteVersion calls it with validVersionPatterns.
    /// </summary>
    public static bool MatchesAnyPattern(string value, string patternList) {
      string[] patterns = StringUtil.V(patternList, ",", true);
      for (int i = 0; i < patterns.Length; i++) {
        if (PathMatcher.y(value, patterns[i])) {
          return true;
        }
      }
      return false;
    }

    private ItemList clientSettings = new ItemList();
    protected internal bool IsReady = true;
    protected internal string RemoteVersion = null;
    protected internal string GssKexAlgorithm = "";
    protected internal string ClientBanner = "";
    protected internal Hashtable Attributes = new Hashtable();
    protected internal int NextChannelId = 0;
    /// <summary>
    /// Exposed through GetMaxRekeyBytes with no setter in this class; 1048576 is 2^20.
    /// </summary>
    private int maxRekeyBytes = 1048576;
    private int channelPacketSize = 32768;
    /// <summary>
    /// IsAuthComplete treats the value 4 as finished authentication, and the field starts at 0.
    /// </summary>
    protected internal int AuthState = 0;
    protected internal bool IsAuthenticated = false;
    protected internal bool IsClosing = false;
    /// <summary>
    /// 1073741824 is 2^30; it is declared beside bytesTransferred, which starts at zero.
    /// </summary>
    private long rekeyByteLimit = 1073741824L;
    private long bytesTransferred = 0L;
    private bool DebugEnabled = false;
    private bool allowRekey = true;
    private bool allowCompression = true;
    /// <summary>
    /// These are the defaults for the five negotiable lists. Each array setter replaces one of them
    /// outright with a SshAlgorithmLists filter's output, and the kex, MAC, compression and cipher
    /// getters apply their filter again on every read.
    /// </summary>
    private string[] kexAlgorithms = SshAlgorithmLists.AllKeyExchangeAlgorithmNames;
    private string[] cipherAlgorithms = SshAlgorithmLists.HostKeyAlgorithmNames;
    private string[] macAlgorithms = SshAlgorithmLists.SymmetricCipherNames;
    private string[] compressionAlgorithms = SshAlgorithmLists.MacNames;
    private string[] hostKeyAlgorithms = SshAlgorithmLists.CompressionNames;
    private CertificateContext CurrentHostKey = null;
    protected internal BigNum SharedSecretMpInt = null;
    protected internal BigNum ExchangeMpInt = null;
    protected internal BigNum GeneratorMpInt = null;
    protected internal BigNum ModulusMpInt = null;
    protected internal BigNum PrivateExponentMpInt = null;
    protected internal BigNum PublicExponentMpInt = null;
    protected internal BigNum SecretMpInt = null;
    protected internal int InitialWindowSize = 2048;
    protected internal int ChannelMaxPacket = 1024;
    protected internal int MaxRequestSize = 8192;
    protected internal bool IsDisposed = false;
    protected internal CryptoFacade RecvPacket = null;
    protected internal byte[] KexCookie = null;
    protected internal byte[] ExchangeHash = null;
    protected internal string KeyExchangeName = "";
    protected internal string CipherName = "";
    protected internal byte[] ClientKexInit = null;
    protected internal byte[] ServerKexInit = null;
    protected internal byte[] SessionIdentifier = null;
    private bool isServerMode = false;
    private bool isStrictKex = false;
    protected internal bool IsEncrypted = false;
    protected internal string HostKeyType = null;
    protected internal byte[] PendingData = null;
    protected internal byte[] ReadBuffer = null;
    protected internal string KeyName = null;
    protected internal byte[] WriteBuffer = null;
    protected internal byte[] InitialVector = null;
    protected internal byte[] ExchangeHash2 = null;
    public string HostName = null;
    protected internal string UserName = null;
    protected internal byte[] PassphraseBytes = null;
    protected internal byte[] SharedSecret = null;
    protected internal string Password2 = null;
    protected internal byte[] PrivateKeyBytes = null;
    protected internal EdDsaKey EcKeyParameters = null;
    protected internal byte[] EmptyExtraData = SessionBase.emptyBytes;
    protected internal byte[] EmptyPayload = SessionBase.emptyBytes;
    public string Passphrase = null;
    private CryptoFacade OutboundCipher = null;
    private CryptoFacade InboundCipher = null;
    private byte[] OutboundIv = null;
    private byte[] InboundIv = null;
    private int sendSequence = 0;
    private int InboundBlockSize = 0;
    private byte[] InboundBuffer = new byte[65536];
    private int readOffset = 0;
    private int InboundPacketLength = 0;
    private int InboundBufferedLength = 0;
    private int InboundProcessedLength = 0;
    private CryptoFacade pendingSendPacket = null;
    private CryptoFacade pendingRecvPacket = null;
    private CryptoFacade rekeyPacket = null;
    private CryptoFacade keyExchangePacket = null;
    private bool isFlushing = false;
    private bool isWriting = false;
    private int channelCount = 0;
    private int channelIndex = 0;
    private byte[] sessionKeyBytes = SessionBase.emptyBytes;
    private int pendingMessages = 0;
    private int maxMessages = 0;
    private int nextChannelId = 0;
    private CipherState cipherState = null;
    private byte[] ivBytes = SessionBase.emptyBytes;
    private bool isCompressed = false;
    private global::KeyExchangeState keyExchangeState = null;
    private byte[] macKeyBytes = SessionBase.emptyBytes;
    private bool isHostKeyTrusted = false;
    private bool isRawSignature = false;
    private bool isLegacyMode = false;
    protected internal bool KeyExchangeCompleted = false;
    protected internal int RequestCounter = 0;
    protected internal bool IsHandshakeComplete = false;
    private bool isFirstKex = true;
    private bool isPendingRekey = false;
    private int maxAuthAttempts = 0;
    private int connectTimeout = 5;
    protected internal long BytesSent = 0L;
    protected internal int PacketsReceived = 0;
    private bool isDrainingQueue = false;
    private int channelWindowSize = 1024;
    private int pendingWindow = 0;
    private int timerId = 0;
    private bool LogChannelData = true;
    private bool forwardingEnabled = false;
    private int VerbosityLevel = 1;
    private int threadCount = 1;
    private bool agentForwardingEnabled = false;
    private BufferComparer incomingBuffer = new BufferComparer();
    private BufferComparer outgoingBuffer = new BufferComparer();
    /// <summary>
    /// SetRemoteVersion checks against this list through MatchesAnyPattern, and a remote version
    /// string must be accepted by one of its two entries.
    /// </summary>
    private string validVersionPatterns = "*SSH-1.99-*,*SSH-2.0-*";
    protected internal string ExtraHeader = "";
    protected internal string[] CertificateAlgorithms = SshAlgorithmLists.SignatureAlgorithmNames;
    protected internal bool IsUsingProxy = false;
    protected internal bool TunnelEnabled = false;
    protected internal bool IsKeepAliveEnabled = true;
    protected internal bool IsNoDelay = true;
    private ItemList HostKeyAlgorithms = new ItemList();
    private bool isDisposing = false;
    /// <summary>
    /// Each semaphore starts at count 1 with a maximum of 1, so it admits one holder at a time, and
    /// a Release without a matching Wait throws SemaphoreFullException.
    /// </summary>
    private SemaphoreSlim sendLock = new SemaphoreSlim(1, 1);
    private SemaphoreSlim receiveLock = new SemaphoreSlim(1, 1);
    private SemaphoreSlim channelLock = new SemaphoreSlim(1, 1);

    /// <summary>
    /// The base constructor runs first with owner, socket and state. StartupAsync's task is then
    /// passed to TaskHelper.W, and OnInitialize is called. Because OnInitialize is virtual and
    /// called here, a subclass override runs before the subclass constructor body and sees only the
    /// subclass's field initialisers.
    /// </summary>
    public SshSession(object owner, Socket socket, object state) : base(owner, socket, state) {
      TaskHelper.W(StartupAsync());
      OnInitialize();
    }

    public int GetMaxAuthAttempts() {
      return maxAuthAttempts;
    }
    public int GetConnectTimeout() {
      return connectTimeout;
    }
    public string GetHostName() {
      return GetRemoteHost();
    }
    public int GetLocalPort2() {
      return GetRemotePort();
    }
    /// <summary>
    /// Backed by VerbosityLevel, which starts at 1; SetChannelCounter writes the same field.
    /// </summary>
    public override int GetChannelCounter() {
      return VerbosityLevel;
    }
    public bool HasForwarding() {
      return forwardingEnabled;
    }
    /// <summary>
    /// Each name getter joins the result of its array getter with commas, so the text reflects the
    /// filtered list rather than the raw field.
    /// </summary>
    public string GetHostKeyAlgorithmNames() {
      return StringUtil.h(",", GetHostKeyAlgorithms());
    }
    public string GetMacAlgorithmNames() {
      return StringUtil.h(",", GetMacAlgorithms());
    }
    public string GetKexAlgorithmNames() {
      return StringUtil.h(",", GetKexAlgorithms());
    }
    public string GetCompressionNames() {
      return StringUtil.h(",", GetCompressionAlgorithms());
    }
    public string GetCipherNames() {
      return StringUtil.h(",", GetCipherAlgorithms());
    }
    public string GetCertificateNames() {
      return StringUtil.h(",", GetCertificateAlgorithms());
    }
    /// <summary>
    /// Returned as stored, because SetHostKeyAlgorithms filtered it on the way in. The other array
    /// getters apply their filter on every read, including to defaults that never passed through a
    /// setter.
    /// </summary>
    public string[] GetHostKeyAlgorithms() {
      return hostKeyAlgorithms;
    }
    public string[] GetMacAlgorithms() {
      return SshAlgorithmLists.FilterCiphers(macAlgorithms);
    }
    public string[] GetKexAlgorithms() {
      return SshAlgorithmLists.FilterKeyExchange(kexAlgorithms);
    }
    public string[] GetCompressionAlgorithms() {
      return SshAlgorithmLists.FilterMacs(compressionAlgorithms);
    }
    public string[] GetCipherAlgorithms() {
      return SshAlgorithmLists.FilterPublicKeys(cipherAlgorithms);
    }
    public string[] GetCertificateAlgorithms() {
      return SshAlgorithmLists.FilterSignatureAlgorithms(CertificateAlgorithms);
    }
    public CertificateContext GetHostKeyPair() {
      return CurrentHostKey;
    }
    public string GetRemoteVersion() {
      return RemoteVersion;
    }
    public Hashtable GetAttributes() {
      return Attributes;
    }
    public int GetChannelPacketSize() {
      return channelPacketSize;
    }
    public int GetMaxRekeyBytes() {
      return maxRekeyBytes;
    }
    public bool IsCompressionAllowed() {
      return allowCompression;
    }
    public bool IsServerSide() {
      return isServerMode;
    }
    public int GetChannelWindowSize() {
      return channelWindowSize;
    }
    public int GetPendingWindow() {
      return pendingWindow;
    }
    public bool IsAgentForwarding() {
      return agentForwardingEnabled;
    }
    public bool IsTunnelActive() {
      return this.TunnelEnabled;
    }
    public void SetChannelPacketSize(int value) {
      channelPacketSize = value;
    }
    public void SetMaxAuthAttempts(int value) {
      maxAuthAttempts = value;
    }
    public void SetConnectTimeout(int value) {
      connectTimeout = value;
    }
    public void SetHostName(string value) {
      SetRemoteHost(value);
    }
    public void SetChannelCount(int value) {
      SetRemotePort(value);
    }
    public override void SetChannelCounter(int value) {
      VerbosityLevel = value;
    }
    public void SetInteractive(bool value) {
      LogChannelData = value;
    }
    public void SetAgentForwarding(bool value) {
      agentForwardingEnabled = value;
    }
    public void SetThreadCount(int value) {
      threadCount = value;
    }
    /// <summary>
    /// Each string setter splits its argument at commas with StringUtil.V and hands the array to
    /// the matching array setter, so both input forms end in the same filter.
    /// </summary>
    public void SetHostKeyAlgorithmList(string value) {
      SetHostKeyAlgorithms(StringUtil.V(value, ",", true));
    }
    public void SetMacAlgorithmList(string value) {
      SetMacAlgorithms(StringUtil.V(value, ",", true));
    }
    public void SetKexAlgorithmList(string value) {
      SetKexAlgorithms(StringUtil.V(value, ",", true));
    }
    public void SetCompressionAlgorithmList(string value) {
      SetCompressionAlgorithms(StringUtil.V(value, ",", true));
    }
    public void SetCipherAlgorithmList(string value) {
      SetCipherAlgorithms(StringUtil.V(value, ",", true));
    }
    public void SetCertificateAlgorithmList(string value) {
      SetCertificateAlgorithms(StringUtil.V(value, ",", true));
    }
    /// <summary>
    /// The previous list, including its default, is replaced by the filtered result rather than
    /// merged with it.
    /// </summary>
    public void SetHostKeyAlgorithms(string[] value) {
      hostKeyAlgorithms = SshAlgorithmLists.FilterCompression(value);
    }
    public void SetMacAlgorithms(string[] value) {
      macAlgorithms = SshAlgorithmLists.FilterCiphers(value);
    }
    public void SetKexAlgorithms(string[] value) {
      kexAlgorithms = SshAlgorithmLists.FilterKeyExchange(value);
    }
    public void SetCompressionAlgorithms(string[] value) {
      compressionAlgorithms = SshAlgorithmLists.FilterMacs(value);
    }
    public void SetCipherAlgorithms(string[] value) {
      cipherAlgorithms = SshAlgorithmLists.FilterPublicKeys(value);
    }
    public void SetCertificateAlgorithms(string[] value) {
      CertificateAlgorithms = SshAlgorithmLists.FilterSignatureAlgorithms(value);
    }
    public void SetNoDelay(bool value) {
      IsNoDelay = value;
    }
    /// <summary>
    /// Null is accepted and clears the key. A non-null key for which RP() returns false is rejected
    /// with code 223, and the current key stays in place. SignData signs with whatever is stored
    /// here.
    /// </summary>
    public void SetHostKeyPair(CertificateContext value) {
      if (value != null && !value.RP()) {
        throw new SshException(223, "SSHCert must have a private key.");
      }
      CurrentHostKey = value;
    }
    /// <summary>
    /// Stores value.Clone() rather than the reference itself. A null value throws
    /// NullReferenceException before anything changes. ClearExtraParameters empties the stored
    /// list.
    /// </summary>
    public void SetKexSettings(ItemList value) {
      HostKeyAlgorithms = (ItemList)value.Clone();
    }
    public void ClearExtraParameters() {
      HostKeyAlgorithms.Clear();
    }
    /// <summary>
    /// The string must be accepted by MatchesAnyPattern against validVersionPatterns; otherwise
    /// SshException 1002 is thrown and RemoteVersion keeps its previous value.
    /// </summary>
    public void SetRemoteVersion(string value) {
      if (!MatchesAnyPattern(value, validVersionPatterns)) {
        string message = "Unrecognized remote SSH version string format: " + value;
        throw new SshException(1002, message);
      }
      RemoteVersion = value;
    }
    public bool IsKeyExchangeDone() {
      return KeyExchangeCompleted;
    }

    public static PacketBuffer CreateMessage(byte messageType) {
      return ChannelMessages.CreateMessage(messageType);
    }

    /// <summary>
    /// The constructor calls this hook once, and it does nothing here.
    /// </summary>
    protected internal virtual void OnInitialize() {
    }

    /// <summary>
    /// Virtual so subclasses can redefine completion; here only AuthState 4 counts, and the initial
    /// 0 does not.
    /// </summary>
    protected internal virtual bool IsAuthComplete() {
      return AuthState == 4;
    }

    /// <summary>
    /// Checks signatureBlob over data with the certificate and returns SignatureProvider.j's
    /// result. When isRawSignature is set, the blob is the signature itself; otherwise it is read
    /// as an algorithm name followed by the signature block.
    /// </summary>
    protected internal bool VerifySignature(CertificateContext certificate, string algorithm, byte[] signatureBlob, byte[] data) {
      PacketBuffer reader = new PacketBuffer(signatureBlob);
      byte[] signature = null;
      string hashName;
      if (isRawSignature) {
        signature = signatureBlob;
      }
      else {
        string blobAlgorithm = reader.ReadDecoded();
        // An empty expected algorithm skips the name comparison. A non-empty one must equal the
        // name in the blob exactly, or SshException 1010 is thrown.
        if (algorithm.Length > 0 && !algorithm.Equals(blobAlgorithm)) {
          string message = "Cannot verify signature: found public key algorithm \"" + blobAlgorithm + "\" while parsing signature blob; expected \"" + algorithm + "\".";
          throw new SshException(1010, message);
        }
        signature = reader.ReadBlock();
      }
      // The hash follows the caller's algorithm, not the name read from the blob. rsa-sha2-256
      // gives SHA256, rsa-sha2-512 gives SHA512, and every other name, including an empty one or
      // ssh-rsa, gives SHA1.
      hashName = "SHA1";
      if (algorithm.Equals("rsa-sha2-256")) {
        hashName = "SHA256";
      }
      else if (algorithm.Equals("rsa-sha2-512")) {
        hashName = "SHA512";
      }
      // For certificates whose SG() is 3, the signature is read as two blocks. Each block is
      // passed with the key's U() value through EdDsaKey.U, and the two results are appended in
      // order into one array, which replaces the signature given to SignatureProvider.j.
      if (certificate.SG() == 3) {
        EdDsaKey key = (EdDsaKey)ChainVerifier.C(certificate);
        PacketBuffer parts = new PacketBuffer(signature);
        BufferComparer joined = new BufferComparer();
        joined.L(EdDsaKey.U(parts.ReadBlock(), key.U()));
        joined.L(EdDsaKey.U(parts.ReadBlock(), key.U()));
        signature = joined.V();
      }
      return SignatureProvider.j(certificate, signature, data, hashName);
    }

    /// <summary>
    /// Returns null for null. Otherwise it takes D() and, when the first byte is zero, drops that
    /// single byte: {0x00, 0x80, 0x01} becomes {0x80, 0x01}, while {0x00, 0x00, 0x05} keeps one
    /// zero. D() must yield at least one byte, since bytes[0] is read unconditionally.
    /// </summary>
    private static byte[] ToUnsignedBytes(BigNum value) {
      if (value == null) {
        return null;
      }
      else {
        byte[] bytes = value.D();
        if (bytes[0] == 0) {
          bytes = StringUtil.S(bytes, 1, bytes.Length - 1);
        }
        return bytes;
      }
    }

    /// <summary>
    /// Converts the certificate's key into an object chosen by SG(): RSAParameters for 1,
    /// ChainVerifier.I's result for 3, ChainVerifier.e's result for 4, and DSAParameters for any
    /// other value, boxed as object. With publicOnly false, a private key must be readable through
    /// So() or null is returned; with publicOnly true, the private side is never read.
    /// </summary>
    public static object ExportKeyParameters(CertificateContext certificate, bool publicOnly) {
      if (certificate.SG() == 1) {
        IOperationSource privateKey = null;
        IListSource publicKey;
        RSAParameters parameters;
        if (!publicOnly) {
          // Any exception from So() or from the cast is swallowed and leaves privateKey null, so a
          // missing or unreadable private key ends in a null return rather than an exception.
          try {
            privateKey = (IOperationSource)certificate.So();
          }
          catch (Exception) {
          }
          if (privateKey == null) {
            return null;
          }
        }
        publicKey = (IListSource)certificate.Sa();
        // A requested private key is non-null by this point, so this returns null only when
        // publicOnly is true and Sa() gave no public key.
        if (privateKey == null && publicKey == null) {
          return null;
        }
        else {
          // Fields start as null arrays. The public key supplies Modulus and Exponent, and then a
          // private key overwrites Modulus and sets D. Exponent and the P, Q, DP, DQ and InverseQ
          // values are filled only when the private key also implements IAttributeSource;
          // otherwise they keep what the public key set or stay null.
          parameters = default(RSAParameters);
          if (publicKey != null) {
            parameters.Modulus = ToUnsignedBytes(publicKey.GetItem());
            parameters.Exponent = ToUnsignedBytes(publicKey.GetList());
          }
          if (privateKey != null) {
            parameters.Modulus = ToUnsignedBytes(privateKey.GetItem());
            parameters.D = ToUnsignedBytes(privateKey.GetOperationInfo());
            if (privateKey is IAttributeSource) {
              IAttributeSource fullKey = (IAttributeSource)privateKey;
              parameters.Exponent = ToUnsignedBytes(fullKey.GetOwnerAttributes());
              parameters.P = ToUnsignedBytes(fullKey.GetGroupAttributes());
              parameters.Q = ToUnsignedBytes(fullKey.GetSizeAttributes());
              parameters.DP = ToUnsignedBytes(fullKey.GetTimeAttributes());
              parameters.DQ = ToUnsignedBytes(fullKey.GetPermissionAttributes());
              parameters.InverseQ = ToUnsignedBytes(fullKey.GetTypeAttributes());
            }
          }
          return parameters;
        }
      }
      else if (certificate.SG() == 3) {
        IRequestSource privateKey = null;
        IConnectionSource publicKey;
        if (!publicOnly) {
          try {
            privateKey = (IRequestSource)certificate.So();
          }
          catch (Exception) {
          }
          if (privateKey == null) {
            return null;
          }
        }
        publicKey = (IConnectionSource)certificate.Sa();
        if (privateKey == null && publicKey == null) {
          return null;
        }
        else {
          return ChainVerifier.I(privateKey, publicKey);
        }
      }
      else if (certificate.SG() == 4) {
        EdPrivateKey privateKey = null;
        EdPublicKey publicKey;
        if (!publicOnly) {
          try {
            privateKey = (EdPrivateKey)certificate.So();
          }
          catch (Exception) {
          }
          if (privateKey == null) {
            return null;
          }
        }
        publicKey = (EdPublicKey)certificate.Sa();
        if (privateKey == null && publicKey == null) {
          return null;
        }
        else {
          return ChainVerifier.e(privateKey, publicKey);
        }
      }
      else {
        ITransferSource privateKey = null;
        ISessionSource publicKey;
        DSAParameters parameters;
        IResultSet domain;
        if (!publicOnly) {
          try {
            privateKey = (ITransferSource)certificate.So();
          }
          catch (Exception) {
          }
          if (privateKey == null) {
            return null;
          }
        }
        publicKey = (ISessionSource)certificate.Sa();
        if (privateKey == null && publicKey == null) {
          return null;
        }
        else {
          // Y comes from the public key and X from the private key. The P, G and Q domain values
          // come from the public key's GetResult when a public key exists, and otherwise from the
          // private key's. If there is no result at all, they remain null.
          parameters = default(DSAParameters);
          domain = null;
          if (publicKey != null) {
            parameters.Y = ToUnsignedBytes(publicKey.GetSessionInfo());
            domain = publicKey.GetResult();
          }
          if (privateKey != null) {
            parameters.X = ToUnsignedBytes(privateKey.GetTransferInfo());
            if (publicKey == null) {
              domain = privateKey.GetResult();
            }
          }
          if (domain != null) {
            parameters.P = ToUnsignedBytes(domain.GetFirstItem());
            parameters.G = ToUnsignedBytes(domain.GetNextItem());
            parameters.Q = ToUnsignedBytes(domain.GetLastItem());
          }
          return parameters;
        }
      }
    }

    /// <summary>
    /// Signs data with CurrentHostKey and appends the signature record to packet: an Int32 total
    /// length, the signature algorithm name, then the signature block. Every exception, including
    /// the NullReferenceException raised when no host key is set, is rethrown as SshException 1013
    /// carrying SshException.P's text of the cause.
    /// </summary>
    protected internal void SignData(PacketBuffer packet, byte[] data, string algorithm) {
      try {
        byte[] signature = null;
        string hashName = "SHA1";
        // Certificate algorithm names are reduced to their plain form, and the name picks the
        // hash: the RSA certificate name maps to ssh-rsa with SHA1, the rsa-sha2-256 forms to
        // SHA256, and the rsa-sha2-512 forms to SHA512. Any other name keeps SHA1 and passes on
        // unchanged.
        if (algorithm.Equals("ssh-rsa-cert-v01@openssh.com")) {
          algorithm = "ssh-rsa";
        }
        else if (algorithm.Equals("rsa-sha2-256-cert-v01@openssh.com") || algorithm.Equals("rsa-sha2-256")) {
          hashName = "SHA256";
          algorithm = "rsa-sha2-256";
        }
        else if (algorithm.Equals("rsa-sha2-512-cert-v01@openssh.com") || algorithm.Equals("rsa-sha2-512")) {
          hashName = "SHA512";
          algorithm = "rsa-sha2-512";
        }
        signature = SignatureProvider.m(CurrentHostKey, data, hashName);
        string signatureName = "";
        // For SG() 1, the possibly reduced algorithm name is used, falling back to ssh-rsa when
        // StringUtil.yi(algorithm) is true. The final branch does the same with ssh-dss as the
        // fallback.
        if (CurrentHostKey.SG() == 1) {
          if (!StringUtil.yi(algorithm)) {
            signatureName = algorithm;
          }
          else {
            signatureName = "ssh-rsa";
          }
        }
        else if (CurrentHostKey.SG() == 3 || CurrentHostKey.SG() == 4) {
          EdDsaKey key;
          if (CurrentHostKey.SG() == 3) {
            key = (EdDsaKey)ChainVerifier.C(CurrentHostKey);
          }
          else {
            key = (EdDsaKey)ChainVerifier.h(CurrentHostKey);
          }
          if (key.F == 0) {
            signatureName = "ecdsa-sha2-nistp256";
          }
          else if (key.F == 1) {
            signatureName = "ecdsa-sha2-nistp384";
          }
          else if (key.F == 2) {
            signatureName = "ecdsa-sha2-nistp521";
          }
          else if (key.F == 3) {
            signatureName = "ssh-ed25519";
          }
          else if (key.F == 4) {
            signatureName = "ssh-ed448";
          }
          // When key.RR() is false, the signature is split into two halves of Length / 2 bytes,
          // each run through CryptoHelper.cu and written as its own block. For example, a 64-byte
          // signature becomes blocks built from bytes 0 to 31 and 32 to 63.
          if (!key.RR()) {
            PacketBuffer encoded = new PacketBuffer();
            int half = signature.Length / 2;
            encoded.WriteBlock(CryptoHelper.cu(StringUtil.S(signature, 0, half)));
            encoded.WriteBlock(CryptoHelper.cu(StringUtil.S(signature, half, half)));
            signature = encoded.ToArray();
          }
        }
        else {
          if (!StringUtil.yi(algorithm)) {
            signatureName = algorithm;
          }
          else {
            signatureName = "ssh-dss";
          }
        }
        // The length counts the name's characters, the signature bytes, and 8 more for two 4-byte
        // length fields, assuming WriteString and WriteBlock each write one. For ssh-ed25519 (11
        // characters) with a 64-byte signature, that is 11 + 64 + 8 = 83.
        packet.WriteInt32(signatureName.Length + signature.Length + 8);
        packet.WriteString(signatureName);
        packet.WriteBlock(signature);
      }
      catch (Exception ex) {
        string message = "Cannot sign data: " + SshException.P(ex);
        throw new SshException(1013, message);
      }
    }
  }
}
