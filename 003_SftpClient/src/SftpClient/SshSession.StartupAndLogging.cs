/*
 * Sets up and supports one SSH client session. StartupAsync returns the session's transport,
 * key-exchange, buffer and channel fields to their starting values before the base connection
 * settings are applied. Channels are handed out by id and kept in the shared Attributes table
 * under the id's string, which is where GetChannel later finds them. Inbound bytes are appended to
 * a fixed 65536-byte buffer and then decrypted, either as whole AEAD packets or as whole cipher
 * blocks. The logging helpers filter by VerbosityLevel, name SSH message numbers and blank out
 * passwords before a packet is dumped.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Threading.Tasks;

namespace SftpClient {
internal abstract partial class SshSession : ConnectionSettings {
  /// <summary>
  /// Private forwarders so members of this partial class can reach the base class's async
  /// operations under local names; each passes its arguments through unchanged and returns the base
  /// task.
  /// </summary>
  private Task ConnectBaseAsync() { return base.ConnectAsync2(); }
  private Task WaitForChannelAsync(int timeout) { return base.ProcessAsync(timeout); }
  private Task<string> ReadRequestStringAsync(ConfigurationRequest request) { return base.ProcessRecordAsync(request); }
  private Task CloseBaseAsync() { return base.CloseAsync5(); }
  private Task SendLogMessageAsync(int code, string text) { return base.BindAsync(code, text); }
  private Task SendMessageLogAsync(int code, string text) { return base.SendErrorAsync(code, text); }

  private static byte[] ZlibHeader = {0x78, (byte)0x9c};

  /// <summary>
  /// Must run before the session is used, because the later steps assume the buffers, counters and
  /// lists it sets. Field defaults are assigned first, then the base settings calls run in order,
  /// awaiting Bi before the remaining counters are reset.
  /// </summary>
  protected internal async Task StartupAsync() {
    clientSettings = new ItemList();
    IsReady = true;
    RemoteVersion = null;
    GssKexAlgorithm = "";
    ClientBanner = "";
    Attributes = new Hashtable();
    NextChannelId = 0;
    // 1048576 is 2^20; OpenChannel passes this value through GetMaxRekeyBytes to each new channel.
    maxRekeyBytes = 1048576;
    channelPacketSize = 32768;
    AuthState = 0;
    IsAuthenticated = false;
    IsClosing = false;
    // 1073741824 is 2^30, so this byte limit is 1024 times maxRekeyBytes.
    rekeyByteLimit = 1073741824L;
    bytesTransferred = 0L;
    DebugEnabled = false;
    allowRekey = true;
    allowCompression = true;
    kexAlgorithms = SshAlgorithmLists.AllKeyExchangeAlgorithmNames;
    cipherAlgorithms = SshAlgorithmLists.HostKeyAlgorithmNames;
    macAlgorithms = SshAlgorithmLists.SymmetricCipherNames;
    compressionAlgorithms = SshAlgorithmLists.MacNames;
    hostKeyAlgorithms = SshAlgorithmLists.CompressionNames;
    CertificateAlgorithms = SshAlgorithmLists.SignatureAlgorithmNames;
    CurrentHostKey = null;
    SharedSecretMpInt = null;
    ExchangeMpInt = null;
    GeneratorMpInt = null;
    ModulusMpInt = null;
    PrivateExponentMpInt = null;
    PublicExponentMpInt = null;
    SecretMpInt = null;
    InitialWindowSize = 2048;
    ChannelMaxPacket = 1024;
    MaxRequestSize = 8192;
    IsDisposed = false;
    RecvPacket = null;
    KexCookie = null;
    ExchangeHash = null;
    KeyExchangeName = "";
    CipherName = "";
    ClientKexInit = null;
    ServerKexInit = null;
    SessionIdentifier = null;
    isServerMode = false;
    isStrictKex = false;
    IsEncrypted = false;
    HostKeyType = null;
    PendingData = null;
    ReadBuffer = null;
    KeyName = null;
    WriteBuffer = null;
    InitialVector = null;
    ExchangeHash2 = null;
    HostName = null;
    UserName = null;
    PassphraseBytes = null;
    SharedSecret = null;
    EmptyExtraData = SessionBase.emptyBytes;
    EmptyPayload = SessionBase.emptyBytes;
    Password2 = null;
    PrivateKeyBytes = null;
    Passphrase = null;
    OutboundCipher = null;
    OutboundIv = null;
    sendSequence = 0;
    InboundCipher = null;
    InboundIv = null;
    InboundBlockSize = 0;
    // Fixed capacity for buffered inbound bytes; AppendInboundBytes turns any copy past this size
    // into an SshException.
    InboundBuffer = new byte[65536];
    readOffset = 0;
    InboundPacketLength = 0;
    InboundBufferedLength = 0;
    InboundProcessedLength = 0;
    pendingSendPacket = null;
    rekeyPacket = null;
    isFlushing = false;
    isWriting = false;
    channelCount = 0;
    channelIndex = 0;
    sessionKeyBytes = SessionBase.emptyBytes;
    pendingMessages = 0;
    maxMessages = 0;
    nextChannelId = 0;
    cipherState = null;
    ivBytes = SessionBase.emptyBytes;
    isCompressed = false;
    keyExchangeState = null;
    macKeyBytes = SessionBase.emptyBytes;
    isHostKeyTrusted = false;
    isRawSignature = false;
    isLegacyMode = false;
    fps = false;
    RequestCounter = 0;
    isFirstKex = true;
    isPendingRekey = false;
    ((CommandSource)this).e(false);
    SetTimeout(65536);
    await Bi(false);
    Bu(true);
    SetTimeoutOverride(60);
    BytesSent = 0L;
    maxAuthAttempts = 0;
    connectTimeout = 5;
    PacketsReceived = 0;
    isDrainingQueue = false;
    channelWindowSize = 1024;
    pendingWindow = 0;
    VerbosityLevel = 1;
    IsHandshakeComplete = false;
    isDisposing = false;
  }

  protected internal abstract void SendChannelRequest(SshChannel2 channel, string requestType, PacketBuffer payload, bool[] result);

  protected internal abstract void SendChannelRequest(SshChannel2 channel, string requestType, PacketBuffer payload);

  /// <summary>
  /// Tries CurrentHostKey first (index 0), then each HostKeyAlgorithms entry (index 1..Count), and
  /// stops at the first key whose SG() value matches the requested name: 1 pairs with the ssh-rsa
  /// and rsa-sha2 names (or x509v3-sign-rsa when SK() is false), 3 with the ecdsa names, 4 with
  /// ssh-ed25519/ssh-ed448, and any other value with ssh-dss (or x509v3-sign-dss when SK() is
  /// false).
  /// </summary>
  protected internal byte[] SelectHostKeyAlgorithm(string algorithm) {
    int index = 0;
    CertificateContext key = null;
    while (index < HostKeyAlgorithms.Count + 1) {
      key = (index == 0) ? CurrentHostKey : (CertificateContext) HostKeyAlgorithms[index - 1];
      if (key.SG() == 1) {
        if (algorithm.Equals("ssh-rsa") || algorithm.Equals("rsa-sha2-256") || algorithm.Equals("rsa-sha2-512")) {
          break;
        }
        if ((!key.SK()) && (algorithm.Equals("x509v3-sign-rsa"))) {
          break;
        }
      } else if (key.SG() == 3) {
        if (algorithm.Equals("ecdsa-sha2-nistp256") || algorithm.Equals("ecdsa-sha2-nistp384") || algorithm.Equals("ecdsa-sha2-nistp521")) {
          break;
        }
      } else if (key.SG() == 4) {
        if (algorithm.Equals("ssh-ed25519") || algorithm.Equals("ssh-ed448")) {
          break;
        }
      } else {
        if (algorithm.Equals("ssh-dss")) {
          break;
        }
        if ((!key.SK()) && (algorithm.Equals("x509v3-sign-dss"))) {
          break;
        }
      }
      // Clearing key on every miss means it is null after the loop unless a break happened, so
      // CurrentHostKey is replaced only on a match.
      key = null;
      index++;
    }
    if (key != null) CurrentHostKey = key;
    // The plain RSA, rsa-sha2 certificate and ssh-dss names, or a signature size of 3 or 4, return
    // the public key blob of CurrentHostKey; every other case takes its bytes from
    // GetHostKeyPair().
    if (StringUtil.Ao("ssh-rsa", algorithm) || StringUtil.Ao("rsa-sha2-256", algorithm) || StringUtil.Ao("rsa-sha2-512", algorithm) || StringUtil.Ao("rsa-sha2-256-cert-v01@openssh.com", algorithm) || StringUtil.Ao("rsa-sha2-512-cert-v01@openssh.com", algorithm) || StringUtil.Ao("ssh-dss", algorithm) || this.GetHostKeySignatureSize() == 3 || this.GetHostKeySignatureSize() == 4) {
      return this.GetPublicKeyBlob(CurrentHostKey);
    } else return this.GetHostKeyPair().RJ();
  }

  public SshChannel2 OpenTcpForwardChannel() {
    return OpenChannel("direct-tcpip");
  }

  public SshChannel2 OpenStreamLocalChannel() {
    return OpenChannel("direct-streamlocal@openssh.com");
  }

  /// <summary>
  /// Probes ids upward from NextChannelId, wrapping modulo GetChannelWindowSize(), until Attributes
  /// holds no entry for that id's string. For example, with NextChannelId 3, a size of 4 and ids 3
  /// and 0 taken, the probe visits 3, 0, 1 and settles on 1. Coming back to the starting id means
  /// every slot is taken, so it throws 1020.
  /// </summary>
  public virtual SshChannel2 OpenChannel(string channelType) {
    int id = NextChannelId;
    while (Utilities.SyncGet(Attributes, id.ToString()) != null) {
      id = (id + 1) % GetChannelWindowSize();
      if (id == NextChannelId) {
        throw new SshException(1020, "No channels available.");
      }
    }
    // Stores the chosen id itself, not the one after it; the next call starts there, finds it
    // occupied and moves on.
    NextChannelId = id;
    LogInfo("Attempting to open \"" + channelType + "\" channel [" + id.ToString() + "].");
    SshChannel2 channel = this.CreateChannel(this, channelType, id.ToString());
    channel.SetRemoteWindowInfo(id, this.GetMaxRekeyBytes(), this.GetChannelPacketSize());
    // Registering under the id's string is what later lets GetChannel find this channel.
    Utilities.SyncSet(Attributes, id.ToString(), channel);
    return channel;
  }

  /// <summary>
  /// Overridable factory that OpenChannel calls; a null id becomes an empty string.
  /// </summary>
  protected internal virtual SshChannel2 CreateChannel(SshSession session, string channelType, string channelId) {
    return new SshChannel2(session, channelType, channelId ?? "");
  }

  /// <summary>
  /// Throws 1021 for an unknown id rather than returning null, so callers can cast the result
  /// without a check.
  /// </summary>
  protected internal SshChannel2 GetChannel(string channelId) {
    if (!this.Attributes.ContainsKey(channelId)) {
      throw new SshException(1021, "Invalid channel id.");
    }
    return (SshChannel2) Utilities.SyncGet(this.Attributes, channelId);
  }

  /// <summary>
  /// A null result from NegotiateAlgorithm becomes SshException 1003, whose message carries the
  /// remote list. A successful pick is logged at level 1 and returned.
  /// </summary>
  private string NegotiateOrFail(string[] localAlgorithms, string[] remoteAlgorithms, string kind) {
    string selected = NegotiateAlgorithm(localAlgorithms, remoteAlgorithms);
    if (selected == null) {
      string message = "Could not negotiate " + kind + " algorithm. Remote host supports the following algorithms: \"" + StringUtil.AC(remoteAlgorithms, ",") + "\".";
      throw new SshException(1003, message);
    }
    LogInfo("Selected " + kind + " algorithm: \"" + selected + "\".");
    return selected;
  }

  /// <summary>
  /// Preference comes from the first array: the outer loop walks preferred in order and returns the
  /// first entry for which StringUtil.Ao holds against any supported entry. For example, preferred
  /// {a, b} and supported {b, a} gives a. An empty array on either side gives null.
  /// </summary>
  protected internal static string FindCommonAlgorithm(string[] preferred, string[] supported) {
    for (int i = 0; i < preferred.Length; i++) {
      for (int j = 0; j < supported.Length; j++) {
        if (StringUtil.Ao(preferred[i], supported[j])) {
          return preferred[i];
        }
      }
    }
    return null;
  }

  /// <summary>
  /// Reads byte 0, so the packet must already start at the message number.
  /// </summary>
  public static int ReadMessageId(PacketBuffer packet) {
    return packet.GetByteAt(0);
  }

  /// <summary>
  /// Refused outright in FIPS mode. Otherwise it runs the four bytes at offset through a chacha20
  /// instance keyed with key and the inbound or outbound IV. With an output array, the four result
  /// bytes are copied there and 0 is returned; with null, the result comes from StringUtil.Q over
  /// those bytes instead.
  /// </summary>
  private int ProcessChaChaPacketLength(byte[] data, int offset, byte[] key, byte[] output, int outputOffset, bool inbound) {
    if (SessionBase.useFipsMode) throw new SshException("Chacha is not supported in FIPS compliance mode.");
    byte[] lengthBytes = StringUtil.S(data, offset, 4);
    CryptoFacade cipher = new CryptoFacade();
    cipher.InitSymmetric("chacha20", inbound ? InboundIv : OutboundIv, key, false, CipherMode.CBC, PaddingMode.None);
    lengthBytes = cipher.EncryptSymmetric(lengthBytes, 0, 4, true);
    if (output != null) {
      Array.Copy(lengthBytes, 0, output, outputOffset, 4);
      return 0;
    } else return StringUtil.Q(lengthBytes, 0, 4);
  }

  /// <summary>
  /// InboundBufferedLength advances only after the copy succeeds, so a failed append leaves the
  /// length unchanged and raises 1015.
  /// </summary>
  private void AppendInboundBytes(byte[] data, int offset, int count) {
    try {
      Array.Copy(data, offset, InboundBuffer, InboundBufferedLength, count);
    } catch (Exception ex) {
      string message = "Packet processing failed: " + SshException.P(ex);
      throw new SshException(ex, 1015, message);
    }
    InboundBufferedLength += count;
  }

  /// <summary>
  /// AEAD ciphers act only once the whole packet (InboundPacketLength) is buffered. Other ciphers
  /// decrypt as many whole blocks as are waiting and leave the rest for the next call. With no
  /// usable cipher, the bytes stay as they are.
  /// </summary>
  private void DecryptInboundPacket() {
    if (IsInboundEncrypted()) {
      if (!(InboundBufferedLength < InboundPacketLength)) {
        try {
          // When the cipher state is 15, the length less 4 and less 16 must be a multiple of 16:
          // 52 gives 32 and passes, while 50 gives 30 and is rejected. Because the check sits
          // inside the try, its exception is rethrown below as 1015.
          if (InboundCipher.GetState() == 15 && (InboundPacketLength - 4 - 16) % 16 != 0) {
            throw new SshException(1014, "Invalid packet.");
          }
          byte[] lengthBytes = new byte[4];
          Array.Copy(InboundBuffer, 0, lengthBytes, 0, lengthBytes.Length);
          // The first four buffered bytes go to SetIvFull along with the 16-byte InitialVector;
          // decryption then starts at offset 4 and is written back in place.
          InboundCipher.SetIvFull(InitialVector, 16, lengthBytes, true);
          byte[] decrypted = InboundCipher.TransformBytesAlt(InboundBuffer, 4, InboundBufferedLength - InboundProcessedLength - 4, true);
          Array.Copy(decrypted, 0, InboundBuffer, InboundProcessedLength + 4, decrypted.Length);
          // InitialVector is advanced after each packet, so packets must be decrypted in the order
          // they arrive.
          IncrementCounter(InitialVector);
          InboundProcessedLength += decrypted.Length;
        } catch (Exception ex) {
          string message = "Packet decryption failed: " + SshException.P(ex);
          throw new SshException(1015, message);
        }
      }
    } else if (InboundCipher != null && !InboundCipher.IsUninitialized()) {
      // Rounds down to whole blocks. With a block size of 16, 40 buffered and 0 processed, 32
      // bytes are decrypted in place and 8 are kept.
      int length = (InboundBufferedLength - InboundProcessedLength) / InboundBlockSize * InboundBlockSize;
      if (length > 0) {
        try {
          InboundProcessedLength += TransformData(InitialVector, InboundBuffer, InboundProcessedLength, length, InboundBuffer, InboundProcessedLength, true);
        } catch (Exception ex) {
          string message = "Packet decryption failed: " + SshException.P(ex);
          throw new SshException(1015, message);
        }
      }
    }
  }

  /// <summary>
  /// True only when a cipher is set and it reports AEAD mode; the inbound version below applies the
  /// same test.
  /// </summary>
  private bool IsOutboundEncrypted() {
    return OutboundCipher != null && OutboundCipher.IsAeadMode();
  }

  private bool IsInboundEncrypted() {
    return InboundCipher != null && InboundCipher.IsAeadMode();
  }

  /// <summary>
  /// Exact, case-sensitive match against five names; any other name, including a differently cased
  /// one, is not AEAD.
  /// </summary>
  private bool IsAeadCipher(string cipherName) {
    return cipherName.Equals("aes128-gcm@openssh.com") || cipherName.Equals("aes256-gcm@openssh.com") || cipherName.Equals("AEAD_AES_128_GCM") || cipherName.Equals("AEAD_AES_256_GCM") || cipherName.Equals("chacha20-poly1305@openssh.com");
  }

  /// <summary>
  /// Works on a copy, so the caller's packet is never altered. It skips offset bytes, the message
  /// byte and the two leading strings of a USERAUTH_REQUEST. It returns the original array when
  /// nothing follows them or the method is not "password". Otherwise it overwrites the bytes of the
  /// length-prefixed value after the boolean with 42.
  /// </summary>
  private byte[] MaskPasswordPayload(byte[] payload, int offset) {
    byte[] masked = new byte[payload.Length];
    Array.Copy(payload, 0, masked, 0, masked.Length);
    PacketBuffer reader = new PacketBuffer(masked);
    reader.ReadBytes(offset);
    reader.ReadByte();
    reader.ReadDecoded();
    reader.ReadDecoded();
    if (reader.GetRemaining() == 0) return payload;
    string method = reader.ReadDecoded();
    if (!method.Equals("password")) return payload;
    reader.ReadBool();
    int length = reader.ReadInt32();
    for (int i = 0; i < length; i++) masked[reader.GetPosition() + i] = 42;
    return masked;
  }

  /// <summary>
  /// Nothing is logged at verbosity 1; level 3 also includes the packet bytes.
  /// </summary>
  private void LogAlgorithmInfo(PacketBuffer packet, bool outgoing) {
    if (VerbosityLevel > 1) {
      OnStatus(VerbosityLevel, DescribeMessage(packet, outgoing, VerbosityLevel == 3), "Info");
    }
  }

  /// <summary>
  /// Below level 2 it returns before building any text. The local list alone adds the public key
  /// signature names taken from GetCertificateNames.
  /// </summary>
  private void LogAlgorithms(bool local, string[] kexList, string[] hostKeyList, string[] cipherList, string[] macList, string[] compressionList) {
    if (VerbosityLevel < 2) return;
    string text;
    if (local) {
      text = "Local Algorithms: ";
    } else {
      text = "Remote Algorithms: ";
    }
    text += "\r\n    Key exchange algorithms: \r\n        " + StringUtil.AC(kexList, ",\r\n        ");
    text += "\r\n    Server host key algorithms: \r\n        " + StringUtil.AC(hostKeyList, ",\r\n        ");
    text += "\r\n    Encryption algorithms: \r\n        " + StringUtil.AC(cipherList, ",\r\n        ");
    text += "\r\n    MAC algorithms: \r\n        " + StringUtil.AC(macList, ",\r\n        ");
    text += "\r\n    Compression algorithms: \r\n        " + StringUtil.AC(compressionList, ",\r\n        ");
    if (local) {
      string[] signatures = StringUtil.N(this.GetCertificateNames(), ",");
      text += "\r\n    Public key signature algorithms: \r\n        " + StringUtil.AC(signatures, ",\r\n        ");
    }
    this.LogMessage(2, text);
  }

  /// <summary>
  /// Outgoing packets carry five bytes before the message number (the 4-byte length and the
  /// padding-length byte of the SSH packet layout), so the lookup uses offset 5; incoming data
  /// starts at the message number.
  /// </summary>
  private string DescribeMessage(PacketBuffer packet, bool outgoing, bool includeData) {
    DebugMessageBuilder builder = new DebugMessageBuilder();
    int offset = (outgoing) ? 5 : 0;
    byte[] data = packet.GetData();
    // The password is masked only when GetExpectClose() is true and the message is 50
    // (USERAUTH_REQUEST).
    if (this.GetExpectClose()) {
      if (data[offset] == 50) data = this.MaskPasswordPayload(data, offset);
    }
    string name = "Unknown";
    switch (data[offset]) {
    case 1:
      name = "SSH_MSG_DISCONNECT";
      break;
    case 2:
      name = "SSH_MSG_IGNORE";
      break;
    case 3:
      name = "SSH_MSG_UNIMPLEMENTED";
      break;
    case 4:
      name = "SSH_MSG_DEBUG";
      break;
    case 5:
      name = "SSH_MSG_SERVICE_REQUEST";
      break;
    case 6:
      name = "SSH_MSG_SERVICE_ACCEPT";
      break;
    case 7:
      name = "SSH_MSG_EXT_INFO";
      break;
    case 20:
      name = "SSH_MSG_KEXINIT";
      break;
    case 21:
      name = "SSH_MSG_NEWKEYS";
      break;
    case 30:
      name = "SSH_MSG_KEXDH_INIT";
      break;
    case 31:
      name = "SSH_MSG_KEXDH_REPLY";
      break;
    case 32:
      name = "SSH_MSG_KEX_DH_GEX_INIT";
      break;
    case 33:
      name = "SSH_MSG_KEX_DH_GEX_REPLY";
      break;
    case 34:
      name = "SSH_MSG_KEX_DH_GEX_REQUEST";
      break;
    case 50:
      name = "SSH_MSG_USERAUTH_REQUEST";
      break;
    case 51:
      name = "SSH_MSG_USERAUTH_FAILURE";
      break;
    case 52:
      name = "SSH_MSG_USERAUTH_SUCCESS";
      break;
    case 53:
      name = "SSH_MSG_USERAUTH_BANNER";
      break;
    case 60:
      name = "SSH_MSG_USERAUTH_PK_OK (or SSH_MSG_USERAUTH_INFO_REQUEST)";
      break;
    case 61:
      name = "SSH_MSG_USERAUTH_INFO_RESPONSE";
      break;
    case 63:
      name = "SSH_MSG_USERAUTH_GSSAPI_EXCHANGE_COMPLETE";
      break;
    case 64:
      name = "SSH_MSG_USERAUTH_GSSAPI_ERROR";
      break;
    case 65:
      name = "SSH_MSG_USERAUTH_GSSAPI_ERRTOK";
      break;
    case 66:
      name = "SSH_MSG_USERAUTH_GSSAPI_MIC";
      break;
    case 80:
      name = "SSH_MSG_GLOBAL_REQUEST";
      break;
    case 81:
      name = "SSH_MSG_REQUEST_SUCCESS";
      break;
    case 82:
      name = "SSH_MSG_REQUEST_FAILURE";
      break;
    case 90:
      name = "SSH_MSG_CHANNEL_OPEN";
      break;
    case 91:
      name = "SSH_MSG_CHANNEL_OPEN_CONFIRMATION";
      break;
    case 92:
      name = "SSH_MSG_CHANNEL_OPEN_FAILURE";
      break;
    case 93:
      name = "SSH_MSG_CHANNEL_WINDOW_ADJUST";
      break;
    case 94:
      name = "SSH_MSG_CHANNEL_DATA";
      break;
    case 95:
      name = "SSH_MSG_CHANNEL_EXTENDED_DATA";
      break;
    case 96:
      name = "SSH_MSG_CHANNEL_EOF";
      break;
    case 97:
      name = "SSH_MSG_CHANNEL_CLOSE";
      break;
    case 98:
      name = "SSH_MSG_CHANNEL_REQUEST";
      break;
    case 99:
      name = "SSH_MSG_CHANNEL_SUCCESS";
      break;
    case 100:
      name = "SSH_MSG_CHANNEL_FAILURE";
      break;
    }
    // Under a GSS key exchange, numbers 30 to 34 are renamed and 40 and 41 are added, since those
    // numbers mean other messages there.
    if ((this.GssKexAlgorithm.Length > 0) && SshAlgorithmLists.IsGssKeyExchange(this.GssKexAlgorithm)) {
      switch (data[offset]) {
      case 30:
        name = "SSH_MSG_KEXGSS_INIT";
        break;
      case 31:
        name = "SSH_MSG_KEXGSS_CONTINUE";
        break;
      case 32:
        name = "SSH_MSG_KEXGSS_COMPLETE";
        break;
      case 33:
        name = "SSH_MSG_KEXGSS_HOSTKEY";
        break;
      case 34:
        name = "SSH_MSG_KEXGSS_ERROR";
        break;
      case 40:
        name = "SSH_MSG_KEXGSS_GROUPREQ";
        break;
      case 41:
        name = "SSH_MSG_KEXGSS_GROUP";
        break;
      }
    }
    // Channel data (94) is never dumped unless LogChannelData is set, whatever includeData was.
    if ((data[offset] == 94) && !this.LogChannelData) includeData = false;
    // Pads so names line up after ids of one to three digits: 5 gets two spaces, 50 gets one and
    // 100 gets none.
    string padding = (data[offset] >= 100) ? "" : ((data[offset] >= 10) ? " " : "  ");
    String transfertype = (outgoing ? "Outgoing" : "Incoming");
    builder.h("[SSH] %s packet type (%d)%s%s.", new object[] { transfertype, data[offset], padding, name });
    if (includeData) {
      builder.N("\r\n");
      builder.W(data, offset, data.Length - offset);
    }
    return builder.W();
  }

  /// <summary>
  /// Does nothing unless DebugEnabled. It adds a trailing CRLF if one is missing and prefixes
  /// "[Debug] ".
  /// </summary>
  private void LogDebugLine(string text) {
    if (this.DebugEnabled) {
      if (!text.EndsWith("\r\n", StringComparison.Ordinal)) text += "\r\n";
      this.EmitDebugMessage("[Debug] " + text);
    }
  }

  private string FormatBytes(byte[] data) {
    return this.FormatHexDump(data, 0, data.Length);
  }

  /// <summary>
  /// The end is clamped to the array length and each row holds at most 16 bytes, each followed by a
  /// space and the row by a CRLF. For example, 20 bytes from offset 0 give a row of 16 and a row of
  /// 4. An offset past the end gives an empty string.
  /// </summary>
  private string FormatHexDump(byte[] data, int offset, int count) {
    DescriptionBuilder builder = new DescriptionBuilder();
    int position = offset;
    int end = Math.Min(data.Length, offset + count);
    while (position < end) {
      for (int i = 0; i < 16 && position < end; i++, position++) {
        builder.Bi(StringUtil.a(data[position], 1, true));
        builder.Bi(" ");
      }
      builder.Bi("\r\n");
    }
    return builder.L();
  }

  public void LogInfo(string message) {
    this.LogMessage(1, message);
  }

  /// <summary>
  /// The status event is filtered by level, but EmitDebugMessage is called whatever the level.
  /// </summary>
  public void LogMessage(int level, string message) {
    LogWithLevel(level, message, "Info");
    EmitDebugMessage(message);
  }

  /// <summary>
  /// Messages above VerbosityLevel are dropped: at level 1, a level-2 message is not raised.
  /// </summary>
  public void LogWithLevel(int level, string message, string category) {
    if (level > this.VerbosityLevel) return;
    this.OnStatus(level, message, category);
  }

  /// <summary>
  /// Returns false when StringUtil.yi holds for the name; otherwise it is true only for the two
  /// x509v3 names.
  /// </summary>
  protected internal static bool IsCertificateAlgorithm(string algorithm) {
    if (StringUtil.yi(algorithm)) return false;
    return StringUtil.Ao(algorithm, "x509v3-sign-rsa") || StringUtil.Ao(algorithm, "x509v3-sign-dss");
  }

  /// <summary>
  /// Empty hook; subclasses override it to react when a channel closes.
  /// </summary>
  protected internal virtual void OnChannelClosed(SshChannel2 channel) {}

}
}
