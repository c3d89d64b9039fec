/*
 * Groups three SSH-client helpers. KerberosClient forwards each call to one owned Kerberos object
 * or to that type's static members. SshChannel3 holds one channel's state: window sizes, credit,
 * packet limits, close and EOF flags, a locked incoming buffer, and a pending buffer.
 * DispatchBuffered and ProcessDelimited cut the pending buffer into chunks for the owning
 * transport's OnChannelOpened callback. Sends go through the owner transport, which SendClose
 * detaches. SshAlgorithms builds the algorithm name lists offered for negotiation, gated by
 * CryptoDispatcher and provider checks, and FilterAlgorithms narrows a requested list against
 * them.
 */
namespace SftpClient {
  /// <summary>
  /// A pass-through wrapper. Each instance method calls the same-named method on the object held in
  /// kerberos. Each static method calls the same-named static member of that type, so the statics
  /// act on shared state rather than per client.
  /// </summary>
  internal sealed class KerberosClient {
    /// <summary>
    /// Created once in the constructor and released only by Close; every instance method below
    /// dereferences it.
    /// </summary>
    private nsoftware.Sys.Internal.Public.Kerberos kerberos = null;
    public KerberosClient() {
      kerberos = new nsoftware.Sys.Internal.Public.Kerberos();
    }

    /// <summary>
    /// Disposes the wrapped object. Nothing in this class creates a replacement, so instance
    /// methods called after Close act on the disposed object.
    /// </summary>
    public void Close() {
      kerberos.Dispose();
    }

    /// <summary>
    /// Static, so the setting is shared by every KerberosClient rather than held by this instance.
    /// </summary>
    public static void SetCacheCredentials(bool enabled) {
      nsoftware.Sys.Internal.Public.Kerberos.SetCacheCredentials(enabled);
    }

    public static bool GetCacheCredentials() {
      return nsoftware.Sys.Internal.Public.Kerberos.GetCacheCredentials();
    }

    public static void ReleaseCachedCredentials() {
      nsoftware.Sys.Internal.Public.Kerberos.ReleaseCachedCredentials();
    }

    public static int GetCredentialExpiration() {
      return nsoftware.Sys.Internal.Public.Kerberos.GetCredentialExpiration();
    }

    /// <summary>
    /// Pairs with GetCredentialExpiration; like the other statics it changes shared state on the
    /// wrapped type, not this client's object.
    /// </summary>
    public static void SetCredentialExpiration(int value) {
      nsoftware.Sys.Internal.Public.Kerberos.SetCredentialExpiration(value);
    }

    public bool IsKerberos() {
      return kerberos.IsKerberos();
    }

    public void SetProtocol(string protocol) {
      kerberos.SetProtocol(protocol);
    }

    public void SetCredentials(string user, string password, string domain) {
      kerberos.SetCredentials(user, password, domain);
    }

    public void AcquireCredentials(string name, bool option) {
      kerberos.AcquireCredentials(name, option);
    }

    public string GetUserName() {
      return kerberos.GetUserName();
    }

    public nint GetTokenHandle() {
      return kerberos.GetTokenHandle();
    }

    /// <summary>
    /// Takes a handle such as the one GetTokenHandle returns and forwards it to the same wrapped
    /// object that issued it.
    /// </summary>
    public void CloseTokenHandle(nint handle) {
      kerberos.CloseTokenHandle(handle);
    }

    /// <summary>
    /// Returns the wrapped call's bool and its output token unchanged; inputToken and both flags
    /// are passed through as given.
    /// </summary>
    public bool Authenticate(string target, bool firstOption, bool secondOption, byte[] inputToken, out byte[] outputToken) {
      return kerberos.Authenticate(target, firstOption, secondOption, inputToken, out outputToken);
    }

    public byte[] Sign(byte[] data) {
      return kerberos.Sign(data);
    }

    /// <summary>
    /// Has no return value and adds no handling of its own; the outcome of the check is whatever
    /// the wrapped VerifySignature does.
    /// </summary>
    public void VerifySignature(byte[] data, byte[] signature) {
      kerberos.VerifySignature(data, signature);
    }

    public string GetDefaultRealm(string host) {
      return kerberos.GetDefaultRealm(host);
    }
  }

  /// <summary>
  /// Per-channel state for one SSH channel. The window and credit counters are plain fields,
  /// changed by the Reduce and Increase methods without locking; only the incoming buffer is
  /// guarded by a lock. Sending goes through owner, and the chunks cut by DispatchBuffered and
  /// ProcessDelimited are handed to owner.OnChannelOpened.
  /// </summary>
  internal class SshChannel3 : CloneableBase {
    /// <summary>
    /// byteCount is only stored and returned here; nothing else in this class updates it.
    /// </summary>
    public long GetByteCount() {
      return this.byteCount;
    }

    public void SetByteCount(long value) {
      this.byteCount = value;
    }

    /// <summary>
    /// pendingSkip is only stored and returned; no other method in this class reads it.
    /// </summary>
    public int GetPendingSkip() {
      return pendingSkip;
    }

    public void SetPendingSkip(int value) {
      pendingSkip = value;
    }

    public int GetMinBytes() {
      return minBytes;
    }

    public void SetMinBytes(int value) {
      minBytes = value;
    }

    public string GetDelimiter() {
      return delimiter;
    }

    /// <summary>
    /// Reports on the last chunk ProcessDelimited delivered: true when it ended at the delimiter,
    /// false when it came from the minBytes branch.
    /// </summary>
    public bool IsDelimiterFound() {
      return delimiterFound;
    }

    public void SetDelimiter(string value) {
      delimiter = value;
    }

    /// <summary>
    /// Hands buffered data to the owner in chunks governed by readThreshold. New data goes into
    /// pending first. The loop then repeats while pending.g() is at least readThreshold and above
    /// zero. With readThreshold above zero, each pass calls pending.L and pending.y with the span
    /// 0..readThreshold. With readThreshold 0, the else branch runs instead. Whatever fails the
    /// loop test stays in pending for a later call.
    /// </summary>
    public void DispatchBuffered(byte[] data) {
      // Set before any callback runs and cleared in finally, even if OnChannelOpened throws. A
      // SetReadThreshold call from inside the callback therefore does not start a nested dispatch;
      // the running loop rereads readThreshold at its next check instead.
      this.dispatching = true;
      try {
        // Null or empty input adds nothing, so DispatchBuffered(null) only re-runs the loop over
        // what is already pending, as SetReadThreshold does.
        if (data != null && data.Length != 0) pending.Q(data);
        // One ByteReader is created per call. On every pass o, VQ and S are called on it with that
        // pass's data before it goes to the callback.
        ByteReader packet = new ByteReader();
        while (pending.g() >= readThreshold && pending.g() > 0) {
          if (readThreshold > 0) {
            data = pending.L(0, readThreshold);
            // pending is replaced by the BufferUtil that y returns rather than kept as the same
            // object.
            pending = pending.y(0, readThreshold);
          } else {
            data = pending.f();
            pending.Q();
          }

          packet.o();
          packet.VQ(data);
          packet.S();
          // The split happens before this owner check, so once owner is null a chunk is still
          // taken out of pending and then not delivered.
          if (owner != null) owner.OnChannelOpened(this, packet);
        }
      } finally {
        this.dispatching = false;
      }
    }

    /// <summary>
    /// Splits pending into chunks by size or by delimiter. A pass runs when minBytes is above zero
    /// and pending.g() is at least minBytes, or when the delimiter is non-empty and pending.XX
    /// returns an index of zero or more. With minBytes 0 and delimiter "" the loop never runs and
    /// data only accumulates.
    /// </summary>
    public void ProcessDelimited(byte[] data) {
      if (data != null && data.Length != 0) pending.Q(data);
      int index = -1;
      ByteReader packet = new ByteReader();
      // Because || and && short-circuit, the delimiter search runs only when the minBytes clause
      // is false. When the minBytes clause holds on the first pass, index is still -1 and the
      // whole-buffer branch is used.
      while ((minBytes > 0 && pending.g() >= minBytes) && pending.g() > 0 || delimiter.Length > 0 && (index = pending.XX(StringHelper.Ay(delimiter))) >= 0) {
        if (index >= 0) {
          data = pending.L(0, index);
          // Adding delimiter.Length makes the span given to y cover the delimiter as well, while L
          // gets only 0..index. With a two-character delimiter found at 5, L uses 5 and y uses 7.
          pending = pending.y(0, index + delimiter.Length);
        } else {
          data = pending.f();
          pending.Q();
        }

        // Recorded before the callback so the owner can call IsDelimiterFound while handling this
        // chunk.
        delimiterFound = index >= 0;
        packet.o();
        packet.VQ(data);
        packet.S();
        if (owner != null) owner.OnChannelOpened(this, packet);
      }
    }

    public int GetReadThreshold() {
      return readThreshold;
    }

    /// <summary>
    /// Outside a dispatch, a new threshold takes effect at once, so data that now meets it does not
    /// wait for the next arrival. Lowering it from 100 to 0, for example, sends the else branch
    /// over whatever is pending.
    /// </summary>
    public void SetReadThreshold(int value) {
      readThreshold = value;
      if (!this.dispatching) DispatchBuffered((byte[])null);
    }

    /// <summary>
    /// The owner is null after SendClose, and the methods that send check for null first.
    /// </summary>
    private SshTransportBase owner = null;
    private string channelType = null;
    private string channelArgs = "";
    /// <summary>
    /// Set together by SetWindow. remoteWindowSize is later moved by ReduceRemoteWindow and
    /// IncreaseRemoteWindow and checked by SetReceiveEnabled.
    /// </summary>
    private int localWindowSize = 0;
    private int remoteWindowSize = 0;
    private int localMaxPacket = 0;
    /// <summary>
    /// recipientChannel, credit and remoteMaxPacket are set together by SetRemoteWindow;
    /// recipientChannel is written into the packets built by SendEof and SendClose.
    /// </summary>
    private int recipientChannel = 0;
    /// <summary>
    /// credit is long while ReduceCredit and IncreaseCredit take int; ComputeWindowSize caps its
    /// result by it.
    /// </summary>
    private long credit = 0l;
    private int remoteMaxPacket = 0;
    private bool eofSent = false;
    private bool closeSent = false;
    /// <summary>
    /// Every accessor of incoming below holds lock(incoming).
    /// </summary>
    private BufferUtil incoming = new BufferUtil();
    private bool receiveEnabled = true;
    private int readThreshold = 0;
    /// <summary>
    /// Shared by DispatchBuffered and ProcessDelimited and used without a lock, so both methods cut
    /// from the same bytes.
    /// </summary>
    private BufferUtil pending = new BufferUtil();
    private bool dispatching = false;
    private int pendingSkip = 0;
    private long byteCount = 0l;
    private int requestCount = 0;
    private int priority = 0;
    private bool delimiterFound = false;
    private int minBytes = 0;
    private string delimiter = "";
    /// <summary>
    /// opened is public and is not read or written by any method in this class.
    /// </summary>
    public bool opened = false;
    /// <summary>
    /// Only stores its arguments. Windows, credit and the recipient number stay 0 until SetWindow
    /// and SetRemoteWindow are called.
    /// </summary>
    internal SshChannel3(SshTransportBase transport, string type, string args) {
      owner = transport;
      channelType = type;
      channelArgs = args;
    }

    public void SetWindow(int localWindow, int remoteWindow, int localMaxPacketSize) {
      localWindowSize = localWindow;
      localMaxPacket = localMaxPacketSize;
      remoteWindowSize = remoteWindow;
    }

    /// <summary>
    /// Sets recipientChannel, remoteMaxPacket and credit. ComputeWindowSize and the EOF and close
    /// packets read these, so call it before any of them.
    /// </summary>
    public void SetRemoteWindow(int recipient, long initialCredit, int maxPacket) {
      recipientChannel = recipient;
      remoteMaxPacket = maxPacket;
      credit = initialCredit;
    }

    /// <summary>
    /// The lock makes each read consistent, but the count can change as soon as it is released, so
    /// a value checked here may be stale by the time ConsumeIncoming runs.
    /// </summary>
    public bool HasIncomingData() {
      lock (incoming) {
        return incoming.g() > 0;
      }
    }

    public int GetIncomingCount() {
      lock (incoming) {
        return incoming.g();
      }
    }

    /// <summary>
    /// Takes the same lock that AppendIncoming and ConsumeIncoming hold, so it cannot run in the
    /// middle of one of them.
    /// </summary>
    public byte[] ReadIncoming() {
      lock (incoming) {
        return incoming.V();
      }
    }

    /// <summary>
    /// The buffer call receives a start and an end index, not a count: offset 4 with count 10
    /// passes 4 and 14.
    /// </summary>
    public void AppendIncoming(byte[] data, int offset, int count) {
      lock (incoming) {
        incoming.Q(data, offset, offset + count);
      }
    }

    /// <summary>
    /// When count equals pending's whole incoming total, the first branch runs; any other count
    /// goes to y with 0..count.
    /// </summary>
    public void ConsumeIncoming(int count) {
      lock (incoming) {
        if (count == incoming.g()) {
          incoming.Q();
        } else {
          incoming.y(0, count);
        }
      }
    }

    public string GetChannelType() {
      return channelType;
    }

    public string GetChannelArgs() {
      return channelArgs;
    }

    public int GetLocalWindowSize() {
      return localWindowSize;
    }

    public int GetRemoteWindowSize() {
      return remoteWindowSize;
    }

    public int GetLocalMaxPacket() {
      return localMaxPacket;
    }

    public int GetPriority() {
      return priority;
    }

    public int GetRecipientChannel() {
      return recipientChannel;
    }

    public long GetCredit() {
      return credit;
    }

    public int GetRemoteMaxPacket() {
      return remoteMaxPacket;
    }

    /// <summary>
    /// The result may go below zero. SetReceiveEnabled treats any value not above zero the same
    /// way.
    /// </summary>
    public void ReduceRemoteWindow(int amount) {
      remoteWindowSize -= amount;
    }

    public void ReduceCredit(int amount) {
      credit -= amount;
    }

    public void IncreaseRemoteWindow(int amount) {
      remoteWindowSize += amount;
    }

    public void IncreaseCredit(int amount) {
      credit += amount;
    }

    /// <summary>
    /// Uses owner directly, so it needs an owner; SetReceiveEnabled reaches it only after its own
    /// null check.
    /// </summary>
    public void NotifyWindowAdjust() {
      owner.SendWindowAdjust(this);
    }

    /// <summary>
    /// Returns early when the state is unchanged or there is no owner. Until
    /// owner.IsKeyExchangeComplete() is true, the request is ignored and receiveEnabled keeps its
    /// old value. Re-enabling with remoteWindowSize at or below zero sends a window adjust right
    /// away.
    /// </summary>
    public void SetReceiveEnabled(bool enabled) {
      if (receiveEnabled == enabled) return;
      if (owner == null) return;
      if (owner.IsKeyExchangeComplete()) {
        receiveEnabled = enabled;
        if (receiveEnabled) {
          if (!(GetRemoteWindowSize() > 0)) {
            NotifyWindowAdjust();
          }
        }
      }
    }

    public bool IsReceiveEnabled() {
      return receiveEnabled;
    }

    public void DeliverAll(byte[] data) {
      Deliver(data, 0, data.Length);
    }

    /// <summary>
    /// The owner's timeout picks the write path. GetTimeoutUnits() above zero uses
    /// WriteChannelData; 0 or less uses WriteChannelDataNonBlocking. The cast needs owner to be a
    /// RecordingSession at run time, or it throws InvalidCastException.
    /// </summary>
    public void Deliver(byte[] data, int offset, int count) {
      if (owner != null) {
        if (((RecordingSession)owner).GetTimeoutUnits() > 0) owner.WriteChannelData(this, data, offset, count); else owner.WriteChannelDataNonBlocking(this, data, offset, count);
      }
    }

    /// <summary>
    /// Unlike Deliver, it uses WriteChannelData whatever the timeout; nothing is written once owner
    /// is null.
    /// </summary>
    public void ForwardData(byte[] data, int offset, int count) {
      if (owner != null) owner.WriteChannelData(this, data, offset, count);
    }

    /// <summary>
    /// True only when requestCount is exactly 0; the count changes only through SetRequestCount.
    /// </summary>
    public bool IsRequestIdle() {
      return requestCount == 0;
    }

    public void SetPriority(int value) {
      priority = value;
    }

    public int GetRequestCount() {
      return requestCount;
    }

    public void SetRequestCount(int value) {
      requestCount = value;
    }

    public bool IsCloseSent() {
      return closeSent;
    }

    /// <summary>
    /// Setting it true without calling SendClose makes a later SendClose send nothing and leaves
    /// owner set.
    /// </summary>
    public void SetCloseSent(bool value) {
      closeSent = value;
    }

    /// <summary>
    /// Clears owner before building the packet, so any later SendClose, SendEof, Deliver or
    /// ForwardData on this channel sends nothing. After this, SendEof only marks eofSent.
    /// closeSent is set even when the transport check fails and no packet is written.
    /// </summary>
    public void SendClose() {
      if (!closeSent && owner != null) {
        SshTransportBase transport = owner;
        owner = null;
        closeSent = true;
        ByteReader packet = ChannelRequestCodec.CreateRequestPacket(97);
        // The packet carries recipientChannel, the number set by SetRemoteWindow.
        packet.Vp(recipientChannel);
        if (transport.IsConnected()) {
          transport.SendPacket(packet);
        }
      }
    }

    /// <summary>
    /// Setting it false lets a later SendEof build and send another EOF packet.
    /// </summary>
    public void SetEofSent(bool value) {
      eofSent = value;
    }

    public bool IsEofSent() {
      return eofSent;
    }

    /// <summary>
    /// eofSent is set unconditionally, so a second call never sends a second EOF, and a call
    /// without an owner still counts as sent.
    /// </summary>
    public void SendEof() {
      if (!eofSent && owner != null) {
        ByteReader packet = ChannelRequestCodec.CreateRequestPacket(96);
        packet.Vp(recipientChannel);
        // Built only while owner is set and eofSent is false; as in SendClose, nothing is written
        // unless IsConnected() is true.
        if (owner.IsConnected()) {
          owner.SendPacket(packet);
        }
      }

      eofSent = true;
    }

    /// <summary>
    /// SendPacket and SendMessage use owner without a null check, so they need an owner and must
    /// not follow SendClose, which clears it.
    /// </summary>
    public void SendPacket(ByteReader packet) {
      owner.SendPacket(packet);
    }

    /// <summary>
    /// firstOption and secondOption go unchanged to the owner's SendPacketCore.
    /// </summary>
    public void SendMessage(ByteReader packet, bool firstOption, bool secondOption) {
      owner.SendPacketCore(packet, firstOption, secondOption);
    }

    /// <summary>
    /// Always throws EngineException 702, so a channel cannot be copied through CloneableBase.
    /// </summary>
    public override object Clone() {
      throw new EngineException(702, "Clone is not supported by SSHChannel.");
    }

    /// <summary>
    /// Returns the same channelType as GetChannelType.
    /// </summary>
    public string GetChannelKind() {
      return channelType;
    }

    /// <summary>
    /// Largest amount of data that may go out now: the smallest of requested, the remote maximum
    /// packet less 48, and credit. If GetRemoteMaxPacket() - 48 is negative, defaultMaxPacket - 48
    /// is used instead. For example, remote max 32768, requested 40000 and credit 10000 give
    /// min(40000, 32720, 10000) = 10000.
    /// </summary>
    public int ComputeWindowSize(int requested, int defaultMaxPacket) {
      long size = 0l;
      int maxData = GetRemoteMaxPacket() - 48;
      if (maxData < 0) maxData = defaultMaxPacket - 48;
      size = requested < maxData ? requested : maxData;
      // credit is long, so this comparison is done in long and only the final value is cast to
      // int.
      size = size < GetCredit() ? size : GetCredit();
      return (int)size;
    }

    /// <summary>
    /// Replaces owner, including after SendClose; closeSent stays true, so SendClose still sends
    /// nothing.
    /// </summary>
    public void SetOwner(SshTransportBase transport) {
      owner = transport;
    }

    public SshTransportBase GetOwner() {
      return owner;
    }

    public void SetIncomingBlocking(bool blocking) {
      incoming.o(blocking);
    }

    /// <summary>
    /// Empty hook for subclasses; nothing in this class calls it.
    /// </summary>
    protected internal virtual void OnPacketReceived(ByteReader packet) {
    }
  }

  /// <summary>
  /// Static tables of SSH algorithm names. The Get methods build the lists supported under the
  /// current CryptoDispatcher or provider settings. The Filter methods intersect a caller's list
  /// with those lists.
  /// </summary>
  internal sealed class SshAlgorithms {
    /// <summary>
    /// Three exclusive branches. Under IsFipsEnforced(), only the listed Diffie-Hellman and NIST
    /// ECDH names are offered. IsPlatformMode() adds group14-sha256, group16 and group18. Otherwise
    /// curve25519 and the GSS names are added as well.
    /// </summary>
    public static string[] GetKeyExchangeAlgorithms() {
      CertificateList list = new CertificateList();
      if (CryptoDispatcher.IsFipsEnforced()) {
        list.Add((object)DhGroup14Sha1);
        list.Add((object)DhGroup1Sha1);
        list.Add((object)DhGexSha1);
        list.Add((object)DhGexSha256);
        list.Add((object)"ecdh-sha2-nistp256");
        list.Add((object)"ecdh-sha2-nistp384");
        list.Add((object)"ecdh-sha2-nistp521");
      } else if (CryptoDispatcher.IsPlatformMode()) {
        list.Add((object)DhGroup14Sha1);
        list.Add((object)DhGroup14Sha256);
        list.Add((object)DhGroup1Sha1);
        list.Add((object)DhGexSha1);
        list.Add((object)DhGexSha256);
        list.Add((object)DhGroup16Sha512);
        list.Add((object)DhGroup18Sha512);
        list.Add((object)"ecdh-sha2-nistp256");
        list.Add((object)"ecdh-sha2-nistp384");
        list.Add((object)"ecdh-sha2-nistp521");
      } else {
        list.Add("curve25519-sha256");
        list.Add("curve25519-sha256@libssh.org");
        list.Add((object)DhGroup14Sha1);
        list.Add((object)DhGroup14Sha256);
        list.Add((object)DhGroup1Sha1);
        list.Add((object)DhGexSha1);
        list.Add((object)DhGexSha256);
        list.Add((object)DhGroup16Sha512);
        list.Add((object)DhGroup18Sha512);
        list.Add((object)"ecdh-sha2-nistp256");
        list.Add((object)"ecdh-sha2-nistp384");
        list.Add((object)"ecdh-sha2-nistp521");
        list.Add((object)GssGroup14Sha256);
        list.Add((object)GssGroup16Sha512);
        list.Add((object)GssNistp256Sha256);
        list.Add((object)GssCurve25519Sha256);
        list.Add((object)GssGroup14Sha1);
        list.Add((object)GssGexSha1);
      }

      return (string[])list.ToArray(typeof(string));
    }

    /// <summary>
    /// Matches only the two group-exchange names; the comparison itself is StringHelper.hF.
    /// </summary>
    public static bool IsGexAlgorithm(string algorithm) {
      return (StringHelper.hF(algorithm, DhGexSha1) || StringHelper.hF(algorithm, DhGexSha256)) ? true : false;
    }

    /// <summary>
    /// Counts both curve25519 spellings as ECDH, along with the three NIST curves.
    /// </summary>
    public static bool IsEcdhAlgorithm(string algorithm) {
      return (StringHelper.hF(algorithm, "ecdh-sha2-nistp256") || StringHelper.hF(algorithm, "ecdh-sha2-nistp384") || StringHelper.hF(algorithm, "ecdh-sha2-nistp521") || StringHelper.hF(algorithm, "curve25519-sha256") || StringHelper.hF(algorithm, "curve25519-sha256@libssh.org")) ? true : false;
    }

    /// <summary>
    /// A subset of IsGssAlgorithm: only the two elliptic-curve GSS names.
    /// </summary>
    public static bool IsGssEcdhAlgorithm(string algorithm) {
      return (StringHelper.hF(algorithm, GssNistp256Sha256) || StringHelper.hF(algorithm, GssCurve25519Sha256)) ? true : false;
    }

    public static bool IsGssAlgorithm(string algorithm) {
      return (StringHelper.hF(algorithm, GssGroup14Sha256) || StringHelper.hF(algorithm, GssGroup16Sha512) || StringHelper.hF(algorithm, GssNistp256Sha256) || StringHelper.hF(algorithm, GssCurve25519Sha256) || StringHelper.hF(algorithm, GssGroup14Sha1) || StringHelper.hF(algorithm, GssGexSha1)) ? true : false;
    }

    /// <summary>
    /// Always starts with "none" and the AES variants. Each later block is added only when its
    /// CryptoDispatcher check returns true, so the same call can give different lists in different
    /// modes.
    /// </summary>
    public static string[] GetEncryptionAlgorithms() {
      CertificateList list = new CertificateList();
      list.Add((object)"none");
      list.Add((object)"aes256-ctr");
      list.Add((object)"aes256-cbc");
      list.Add((object)"aes192-ctr");
      list.Add((object)"aes192-cbc");
      list.Add((object)"aes128-ctr");
      list.Add((object)"aes128-cbc");
      list.Add((object)"aes128-gcm@openssh.com");
      list.Add((object)"aes256-gcm@openssh.com");
      list.Add((object)"AEAD_AES_128_GCM");
      list.Add((object)"AEAD_AES_256_GCM");
      if (CryptoDispatcher.AllowsLegacyCipherOverride()) {
        list.Add((object)"3des-ctr");
        list.Add((object)"3des-cbc");
      }

      if (CryptoDispatcher.IsNotFipsEnabled()) {
        list.Add((object)"cast128-cbc");
      }

      if (CryptoDispatcher.IsNotFipsMode()) {
        list.Add((object)"blowfish-cbc");
      }

      if (CryptoDispatcher.IsNonFipsCompliant()) {
        list.Add((object)"arcfour");
        list.Add((object)"arcfour128");
        list.Add((object)"arcfour256");
      }

      if (CryptoDispatcher.IsManagedAlgorithmAllowed()) {
        list.Add((object)"chacha20-poly1305@openssh.com");
      }

      return (string[])list.ToArray(typeof(string));
    }

    /// <summary>
    /// ssh-ed25519 and ssh-ed448 are added only when CryptoDispatcher.IsManagedFallback() is true;
    /// the other ten names are always present.
    /// </summary>
    public static string[] GetPublicKeyAlgorithms() {
      CertificateList list = new CertificateList();
      list.Add((object)"rsa-sha2-256");
      list.Add((object)"rsa-sha2-512");
      list.Add((object)"ssh-rsa");
      list.Add((object)"ssh-rsa-cert-v01@openssh.com");
      list.Add((object)"x509v3-sign-rsa");
      list.Add((object)"ssh-dss");
      list.Add((object)"x509v3-sign-dss");
      list.Add((object)"ecdsa-sha2-nistp256");
      list.Add((object)"ecdsa-sha2-nistp384");
      list.Add((object)"ecdsa-sha2-nistp521");
      if (CryptoDispatcher.IsManagedFallback()) {
        list.Add((object)"ssh-ed25519");
        list.Add((object)"ssh-ed448");
      }

      return (string[])list.ToArray(typeof(string));
    }

    public static string[] GetCompressionAlgorithms() {
      CertificateList list = new CertificateList();
      list.Add((object)"none");
      list.Add((object)"zlib");
      list.Add((object)"zlib@openssh.com");
      return (string[])list.ToArray(typeof(string));
    }

    /// <summary>
    /// After "none", hmac-sha1-96, hmac-sha1 and the eight SHA-2 names are always offered. The MD5,
    /// RIPEMD-160 and UMAC names depend on their CryptoDispatcher checks.
    /// </summary>
    public static string[] GetMacAlgorithms() {
      CertificateList list = new CertificateList();
      list.Add((object)"none");
      list.Add((object)"hmac-sha1-96");
      list.Add((object)"hmac-sha1");
      if (CryptoDispatcher.IsNotFipsEnforced()) {
        list.Add((object)"hmac-md5");
        list.Add((object)"hmac-md5-96");
      }

      list.Add((object)"hmac-sha2-256");
      list.Add((object)"hmac-sha2-256-96");
      list.Add((object)"hmac-sha2-256-etm@openssh.com");
      list.Add((object)"hmac-sha2-256-96-etm@openssh.com");
      list.Add((object)"hmac-sha2-512");
      list.Add((object)"hmac-sha2-512-96");
      list.Add((object)"hmac-sha2-512-etm@openssh.com");
      list.Add((object)"hmac-sha2-512-96-etm@openssh.com");
      if (CryptoDispatcher.IsManagedOnlyMode()) {
        list.Add((object)"hmac-ripemd160");
        list.Add((object)"hmac-ripemd160-96");
      }

      if (CryptoDispatcher.IsUmacSupported()) {
        list.Add((object)"umac-64@openssh.com");
        list.Add((object)"umac-64-etm@openssh.com");
        list.Add((object)"umac-128@openssh.com");
        list.Add((object)"umac-128-etm@openssh.com");
      }

      return (string[])list.ToArray(typeof(string));
    }

    /// <summary>
    /// Bit 1 selects the OID that GetGssMechanismName maps to Kerberos, and bit 2 the one it maps
    /// to NTLM; other bits add nothing. 0 is widened to 255, so 0 gives both, 2 gives only the NTLM
    /// OID and 4 gives an empty array.
    /// </summary>
    public static string[] GetGssMechanisms(int mechanisms) {
      CertificateList list = new CertificateList();
      if (mechanisms == 0) {
        mechanisms = 255;
      }

      if ((mechanisms & 1) != 0) {
        list.Add((object)"1.2.840.113554.1.2.2");
      }

      if ((mechanisms & 2) != 0) {
        list.Add((object)"1.3.6.1.4.1.311.2.2.10");
      }

      return (string[])list.ToArray(typeof(string));
    }

    /// <summary>
    /// Reads one object identifier from the ASN.1 data and maps it to a name. Any other OID throws
    /// EngineException 1005 that quotes it.
    /// </summary>
    public static string GetGssMechanismName(byte[] data) {
      Asn1Codec codec = new Asn1Codec(data);
      string oid = codec.ReadObjectIdText();
      if ("1.2.840.113554.1.2.2".Equals(oid)) {
        return "Kerberos";
      } else if ("1.3.6.1.4.1.311.2.2.10".Equals(oid)) {
        return "NTLM";
      } else throw new EngineException(1005, "Unknown GSSAPI Mechanism: " + oid);
    }

    /// <summary>
    /// Walks the offered tokens in the reader's order and returns the first whose OID is known and
    /// enabled by mechanisms, so the offer order decides when both are allowed. With mechanisms 1,
    /// an offer of NTLM then Kerberos returns Kerberos. If none of the count tokens qualifies,
    /// EngineException 1005 is thrown.
    /// </summary>
    public static string NegotiateGssMechanism(ByteReader reader, int mechanisms) {
      int count = reader.N();
      if (mechanisms == 0) {
        mechanisms = 255;
      }

      for (int index = 0; index < count; ++index) {
        byte[] token = reader.AA();
        Asn1Codec codec = new Asn1Codec(token);
        string oid = codec.ReadObjectIdText();
        if ((mechanisms & 1) != 0) {
          if (oid.Equals("1.2.840.113554.1.2.2")) {
            return "Kerberos";
          }
        }

        if ((mechanisms & 2) != 0) {
          if (oid.Equals("1.3.6.1.4.1.311.2.2.10")) {
            return "NTLM";
          }
        }
      }

      throw new EngineException(1005, "Could not agree on GSSAPI Mechanism.");
    }

    /// <summary>
    /// "group14" and "sha1" give "diffie-hellman-group14-sha1".
    /// </summary>
    private static string BuildDhName(string group, string hash) {
      return "diffie-hellman-" + group + "-" + hash;
    }

    /// <summary>
    /// Joins "gss-", group, hash and the fixed string with "-"; group14 and sha256 give
    /// "gss-group14-sha256-" followed by that string.
    /// </summary>
    private static string BuildGssName(string group, string hash, string mechanism) {
      string encodedMechanism = "toWM5Slw5Ew8Mqkay+al2g==";
      return "gss-" + group + "-" + hash + "-" + encodedMechanism;
    }

    /// <summary>
    /// slash is the one-character string form of slashChar, computed once when the class
    /// initializes.
    /// </summary>
    public static char slashChar = '/';
    public static string slash = slashChar.ToString();
    /// <summary>
    /// Static fields initialize in textual order, so these names must stay above the arrays that
    /// use them; moved below those arrays, the arrays would hold null entries.
    /// </summary>
    public static string DhGroup1Sha1 = BuildDhName("group1", "sha1");
    public static string DhGroup14Sha1 = BuildDhName("group14", "sha1");
    public static string DhGroup14Sha256 = BuildDhName("group14", "sha256");
    public static string DhGroup16Sha512 = BuildDhName("group16", "sha512");
    public static string DhGroup18Sha512 = BuildDhName("group18", "sha512");
    public static string DhGexSha1 = BuildDhName("group-exchange", "sha1");
    public static string DhGexSha256 = BuildDhName("group-exchange", "sha256");
    public static string GssGroup14Sha256 = BuildGssName("group14", "sha256", "1.2.840.113554.1.2.2");
    public static string GssGroup16Sha512 = BuildGssName("group16", "sha512", "1.2.840.113554.1.2.2");
    public static string GssNistp256Sha256 = BuildGssName("nistp256", "sha256", "1.2.840.113554.1.2.2");
    public static string GssCurve25519Sha256 = BuildGssName("curve25519", "sha256", "1.2.840.113554.1.2.2");
    public static string GssGroup14Sha1 = BuildGssName("group14", "sha1", "1.2.840.113554.1.2.2");
    public static string GssGexSha1 = BuildGssName("gex", "sha1", "1.2.840.113554.1.2.2");
    /// <summary>
    /// AllKeyExchangeAlgorithms is DhAndEcdhKeyExchangeAlgorithms followed by the six GSS names.
    /// </summary>
    public static string[] AllKeyExchangeAlgorithms = new string[] {"curve25519-sha256", "curve25519-sha256@libssh.org", DhGexSha256, DhGroup14Sha256, DhGroup16Sha512, DhGroup18Sha512, "ecdh-sha2-nistp256", "ecdh-sha2-nistp384", "ecdh-sha2-nistp521", DhGexSha1, DhGroup14Sha1, DhGroup1Sha1, GssGroup14Sha256, GssGroup16Sha512, GssNistp256Sha256, GssCurve25519Sha256, GssGroup14Sha1, GssGexSha1};
    public static string[] DhAndEcdhKeyExchangeAlgorithms = new string[] {"curve25519-sha256", "curve25519-sha256@libssh.org", DhGexSha256, DhGroup14Sha256, DhGroup16Sha512, DhGroup18Sha512, "ecdh-sha2-nistp256", "ecdh-sha2-nistp384", "ecdh-sha2-nistp521", DhGexSha1, DhGroup14Sha1, DhGroup1Sha1};
    /// <summary>
    /// These fixed arrays do not consult the CryptoDispatcher checks. CipherAlgorithms, for
    /// example, lists names such as 3des-cbc that GetEncryptionAlgorithms adds only in some modes.
    /// </summary>
    public static string[] CipherAlgorithms = new string[] {"aes256-ctr", "aes192-ctr", "aes128-ctr", "aes256-cbc", "aes192-cbc", "aes128-cbc", "3des-ctr", "3des-cbc", "blowfish-cbc", "arcfour256", "arcfour128", "arcfour", "cast128-cbc", "aes256-gcm@openssh.com", "aes128-gcm@openssh.com", "chacha20-poly1305@openssh.com"};
    public static string[] CompressionAlgorithms = new string[] {"none", "zlib"};
    public static string[] MacAlgorithms = new string[] {"hmac-sha2-256", "hmac-sha2-512", "hmac-sha1", "hmac-md5", "hmac-ripemd160", "hmac-sha1-96", "hmac-md5-96", "hmac-sha2-256-96", "hmac-sha2-512-96", "hmac-ripemd160-96", "hmac-sha2-256-etm@openssh.com", "hmac-sha2-512-etm@openssh.com", "hmac-sha2-256-96-etm@openssh.com", "hmac-sha2-512-96-etm@openssh.com", "umac-64@openssh.com", "umac-64-etm@openssh.com", "umac-128@openssh.com", "umac-128-etm@openssh.com"};
    public static string[] PublicKeyAlgorithms = new string[] {"ssh-ed25519", "ecdsa-sha2-nistp256", "ecdsa-sha2-nistp384", "ecdsa-sha2-nistp521", "rsa-sha2-256", "rsa-sha2-512", "ssh-rsa", "ssh-ed448", "ssh-dss", "x509v3-sign-rsa", "x509v3-sign-dss"};
    public static string[] SignatureAlgorithms = new string[] {"ssh-rsa", "rsa-sha2-256", "rsa-sha2-512", "ssh-dss", "ecdsa-sha2-nistp256", "ecdsa-sha2-nistp384", "ecdsa-sha2-nistp521", "ssh-ed25519"};
    /// <summary>
    /// Built from what the current CryptoProviderRegistry provider reports: RSA adds four names,
    /// DSA two, ECDSA three and EdDSA one. A provider supporting none of these gives an empty
    /// array, and FilterSignature then cannot return a non-empty result.
    /// </summary>
    public static string[] GetSignatureAlgorithms() {
      CryptoProviderRegistry.Provider provider = CryptoProviderRegistry.GetCurrent();
      CertificateList list = new CertificateList();
      if (provider.SupportsAlgorithm("RSA")) {
        list.Add((object)"ssh-rsa");
        list.Add((object)"rsa-sha2-256");
        list.Add((object)"rsa-sha2-512");
        list.Add((object)"x509v3-sign-rsa");
      }

      if (provider.SupportsAlgorithm("DSA")) {
        list.Add((object)"ssh-dss");
        list.Add((object)"x509v3-sign-dss");
      }

      if (provider.SupportsAlgorithm("ECDSA")) {
        list.Add((object)"ecdsa-sha2-nistp256");
        list.Add((object)"ecdsa-sha2-nistp384");
        list.Add((object)"ecdsa-sha2-nistp521");
      }

      if (provider.SupportsAlgorithm("EdDSA")) {
        list.Add((object)"ssh-ed25519");
      }

      return (string[])list.ToArray(typeof(string));
    }

    /// <summary>
    /// Keeps the requested order. For each requested name, the first supported entry that
    /// StringHelper.hF matches is added in its supported spelling, and names with no match are
    /// dropped. A name requested twice appears twice. A null or empty request yields "none" only
    /// when hF matches it against supported[0]; the compression, encryption and MAC lists start
    /// with "none". An empty result throws EngineException 1005 that shows both lists.
    /// </summary>
    public static string[] FilterAlgorithms(string[] requested, string kind, string[] supported) {
      CertificateList result = new CertificateList();
      if (requested != null && requested.Length != 0) {
        for (int index = 0; index < requested.Length; ++index) {
          string name = requested[index];
          for (int position = 0; position < supported.Length; ++position) {
            if (StringHelper.hF(name, supported[position])) {
              result.Add((object)supported[position]);
              break;
            }
          }
        }
      } else if (StringHelper.hF("none", supported[0])) {
        result.Add((object)"none");
      }

      if (result.Count == 0) {
        string message = "There were no known " + kind + " algorithms in algorithm list \"" + StringHelper.hs(requested, ",") + "\". Please use one of the following algorithms: \"" + StringHelper.hs(supported, ",") + "\".";
        throw new EngineException(1005, message);
      }

      return (string[])result.ToArray(typeof(string));
    }

    /// <summary>
    /// Seven sizes from 1024 to 8192, the same bounds that NormalizeKeySize and NormalizeMaxKeySize
    /// accept.
    /// </summary>
    public static int[] DhKeySizes = new int[] {1024, 1536, 2048, 3072, 4096, 6144, 8192};
    /// <summary>
    /// Each wrapper passes its Get list and a kind word; the kind word appears only in the error
    /// message.
    /// </summary>
    public static string[] FilterCompression(string[] requested) {
      return FilterAlgorithms(requested, "compression", GetCompressionAlgorithms());
    }

    public static string[] FilterEncryption(string[] requested) {
      return FilterAlgorithms(requested, "cipher", GetEncryptionAlgorithms());
    }

    public static string[] FilterKeyExchange(string[] requested) {
      return FilterAlgorithms(requested, "key exchange", GetKeyExchangeAlgorithms());
    }

    public static string[] FilterMac(string[] requested) {
      return FilterAlgorithms(requested, "message authentication code", GetMacAlgorithms());
    }

    public static string[] FilterPublicKey(string[] requested) {
      return FilterAlgorithms(requested, "public key", GetPublicKeyAlgorithms());
    }

    public static string[] FilterSignature(string[] requested) {
      return FilterAlgorithms(requested, "public key authentication signature", GetSignatureAlgorithms());
    }

    /// <summary>
    /// Out-of-range sizes fall back to 2048, and so do sizes above 4096 while ICharsetProvider.izj
    /// is true. For example, 512 becomes 2048, and 6144 stays 6144 when izj is false but becomes
    /// 2048 when it is true. In-range values are not rounded to a DhKeySizes entry, so 3000 stays
    /// 3000.
    /// </summary>
    public static int NormalizeKeySize(int size) {
      if (!(size >= 1024 && size <= 8192) || ICharsetProvider.izj && size > 4096) size = 2048;
      return size;
    }

    /// <summary>
    /// Same test, but the fallback is the upper limit instead: 9000 becomes 8192, or 4096 while izj
    /// is true, and 6144 with izj true also becomes 4096.
    /// </summary>
    public static int NormalizeMaxKeySize(int size) {
      if (!(size >= 1024 && size <= 8192) || ICharsetProvider.izj && size > 4096) size = ICharsetProvider.izj ? 4096 : 8192;
      return size;
    }

    /// <summary>
    /// Seven hexadecimal strings kept as text; nothing in this class parses them.
    /// </summary>
    public static string[] DhGroupPrimes = new string[] {"FFFFFFFFFFFFFFFFC90FDAA22168C234C4C6628B80DC1CD129024E088A67CC74020BBEA63B139B22514A08798E3404DDEF9519B3CD3A431B302B0A6DF25F14374FE1356D6D51C245E485B576625E7EC6F44C42E9A637ED6B0BFF5CB6F406B7EDEE386BFB5A899FA5AE9F24117C4B1FE649286651ECE65381FFFFFFFFFFFFFFFF", "DF09936D6567325CD4EDE975CB3B9BFFB26C5EC31A71ABA0931BE89AEEB81A531708540B7EA03875E5DF4935ED021F3955D5C941BB682DBDA5425F4EF84DD1F42C6DCC5E313D64DE5B658682A51785102358771DDB6C2B86079C3D0A4EB0DA149E7B2CAC0AC254FFBCD82DF11D74A4E0BBE3FA0AD0675B8A3C6E794E943B7F3799BA8C0F80D602F85D3032D206A96EB16DAFD2C036F8D4F3DA1CCDB2178F08BD851D7BB1C2E964F48F91B2546916E76A80D8E16F700E1FC194308DD6AF5B1533", "FFFFFFFFFFFFFFFFC90FDAA22168C234C4C6628B80DC1CD129024E088A67CC74020BBEA63B139B22514A08798E3404DDEF9519B3CD3A431B302B0A6DF25F14374FE1356D6D51C245E485B576625E7EC6F44C42E9A637ED6B0BFF5CB6F406B7EDEE386BFB5A899FA5AE9F24117C4B1FE649286651ECE45B3DC2007CB8A163BF0598DA48361C55D39A69163FA8FD24CF5F83655D23DCA3AD961C62F356208552BB9ED529077096966D670C354E4ABC9804F1746C08CA18217C32905E462E36CE3BE39E772C180E86039B2783A2EC07A28FB5C55DF06F4C52C9DE2BCBF6955817183995497CEA956AE515D2261898FA051015728E5A8AACAA68FFFFFFFFFFFFFFFF", "D3230D237572ECE9F92358715EBAC3A4D89F2D6B4DC39F056450263BEF1665FBD7B93916ABC867B7064802159D273C7EB01C5F9281A3D6DCCB7CF997D385998EC0E1FA3319AFE771A90ADBACEB414A020630D7C7F161FAFEC6C9FC06D3205C712AAE8848A1B2C21DFF301C7FFC0B75D13F060A313C32AFEEAF1493F641760EBEF38829B3371699D2A3264D0ECEB4E5C19581ED8C57699F559B9828BBFE147952E289F0E171C9C60335DD2F492CB409A4DB97BDF86E2DBA605064DB040A3DF5678E24F66718CA115C95C892FF7AEDFAABC2E6414716298CEC1A604270FEADF191B7C8A59C238C395A65442C0B963BF83025BED3951A271B7440EC7687C31DE63355DA7FEAC15DC962C7BF7614EB59B077B9889AD8703DFE98AC99615B722A0ABE89956D1058E025C7733420CB51D7E1608EFF2C0A30C9A5EB77CCA02C6B00CE781B172001C6C458630890062E27CE307D513A7686A69D1D548DE8334B13136D9E842A5E17FD67522C93823E03F08AEE8024AF5D88B2EE01D4D9980084F01CBFBB", "DA110847314B537539F2A20681212A0B2ED264BF1F2595B817CC516D5AA4211585948B248F77277B11AB206738C71B5FB2FCC4041927B40B985282795A89EF66BDB111E1D07D790AC487DA5841B66FC407ED5DD8612703136422C442139C12040CE776FEB6C8B59B95408F31FB50073AD54B03F97113E61BE577E76D13AA971BA82CEE621C31C4770A7E076245A16689A9FE3E9190FB617FB330AA70AAC623B447D1858C24993D486C2B9A3C63FFCB3F230E7185F163C1EED434C24EE11EAC5B2369FEAF790523BD8BF7E8F9C87467ED6C89E5596974DCA6960E537259EA3AA587BF5198B26CE37638BC57012851903BB4CC0E2A28EC741EECB6220556EC5C118AE0142E5374AE2A3D1CEF165C09C0988A37877BCA6BBCAE28D52DA6701BF077307195C3618D4CAC58DDF64B6A8C2BF8E2FDCC0840973A8ED1F8413689BE05EA54AB6CD30464F94DD926D8CEC6B56704F534C6D8329A27ECAD9836721BC0C283E63CDA54FCEA851C0203E747BB02B75C92036928EFC201FFCBB747A2E093CCED157C3C3F74258D5607B6B8AA330DECCF42A73A6F81D300BAFCA921BAFF635DFC90824938F7454B258C1967FF90C1D828E028F9FA86AA7B287A87EC750EDCECEEEC223EAEA78511CB3C0130043950478737FDF6D56EA2B705D5E4C57701E955A9C862DBCAF36D0624D2F2C20616AA3E0478A4A722BBA577BC02578EE58DD7278B", "E95A4131F86234D27EE1E51791599559EEDB618912E4FE36B81B80CDA4D497959DBFAEE929317A66BE64A328BAB6183EA5A5CBB3581490B4B613B225ADD00EFD38540356E0F4716229CDDB260283AF044FDAF1EF9248BB0CE9031C117CF15D3259B3E7B0301CA1AAC91AFA7A57CCDEED2DA4EFC2DBC7A9FC53BB4D3CB2D57D209D5DDEF25DE14F8226404296BD504EC14F6340F0AA2A1A943B9552C4B91D3EB48C08A13671C36EE5042857625DD2CB58965C0975EB775057FF82BC2B8B69D0BF26E2F80115B3E1A984D1D73D9D02AD69C3A1AF90EC915DE6FC9F574BD755B2EF6BBE62F3717E128DC797A06FE35C1C28CED57A0F64F61A4439ACFE7A7B95A1A948417A5B8B69916A32989B00E2C3FB7C74139A4DA9E533C439E59FC7C4F90780D2BBCDF012C499C15A1E0B5C318F84FB17DF97AB3EC356FD0072CFA3884EFBED319009DE6DBF2A5C7C87A93DEB04CCD9147EF8C9BEC2FD713793E4F0BF8C4EFCEBFBF95D555E523AB5D742808C4E425979A1C216C8CB2B42C7715B8CA5907E84E6FBC35DA7BFBFC892870B659C882C6E3697E0DCC6C24771F26D51A890786DA516DBC2D161680B134F1715B32F734E667650398EC2241AF78877BB3D61D83D0158DDE894862EE6E1BEE278724EA7B34C74F0A5D6B7F79F1322E20AD5757E11D9AC31BFE27C56ABB23A275130533433DC41DDBA1081E3A018E0D0B55DF33ECAE104909DC74F1CA2256CFD423A859B0AC2112A0AE684396C0029AD07D0D30AC84FFD2C2E80B74DE29310FCAFE7D0CB8864729B6FD1F86052D7DD9A9CB085A186259A67C175B3F81C5DA19AFED1BF9C5C07F40A29ED47ED4F1C7DE878B8411E3239ED15AC0E4CCC1D7F8842E9FD9C989F301E2689F800C3D14A38810906A36EEA34207014E99C843C599D56FCFBC14278A2A009C13B6E4AC7460B54D2C7EF38D72AC450540097D2AF609D3FFF874D14582FA8FF21027DEC92844BD22A9A7EC14C66BCC8DB1E058B95AF87ACB60A5725767A76C9185744E483BCCD9278ED9FF15A04061D0F6E32D98B6853A39AA498673C7DD012982B1913B3C3CE2C7080E809C413", "D2D64D8CC6FDFA9897C8AE805EA7CB972D7A10F5A268EB5B33B0CCE2C75E480365A49070185D8B316872BAF0F3AAF94498A8E0007A13D574C905441F19D4B0D55A83E2A70C09F7B3E353DEA76F5FEB4191E31F4A52D0BC643B9FD1959BDF8B99C13F245B5D9E8589D6C18A844814486F25A8E189B964A9E72675DDE4D759C901C09F7C24CB3E939B54D2009AE9331446C1EDE5FA9D0A33B36F6A6C9B55E956A94169FBE9C1A24EC9A3E497371F4131F2B1E4FB25A1BB27B23A6661155F37C6EC913E5CB207AD894C2319852C556CA040C6B72DE6E913BCF419E5914507119F771206FAB25B1D6BAD57AFEAF74D807CC576549CD979B0AAC13F5D2B637CCF4A54D2D903A4B29C16B9E8BEE8AD6200D24E4E3E97EB25B2DD13C31AE2A4F27D6EFBFA113F9334F92204FCFFCAA5EBDCCBA986C5B6E665FE71D6654ACA3C8051424133597FD65A18BB2AA24FFDD8B09A8758D984E09BE1F55B16A37B36B058295B1E9942A89D386D4B4DB58C516429248052D97DE42BFC32AB14F13D7F963E86867B8B7245062061C9F315EA94C38FCC0E118373BEFC41D1004CF0FA6D951E20BAC5D2C15F5796163469B88A75FE5F5D2C69C949DA47DAC75D22869F37FAB2490791FA5A5854360EAA13701CEE40EC371797272A12746ABA9CB303224B82F8CCE3F62C0D3EA0D62BF3B2C387E015B1A96A4C4A2A73ADA521B0536B81A536A5119EC559D524BA7F2B25A094A164A4EEBB8ADA886DCBA9647FC4D2D4A91BA0DB32805EDA75B61E09F44BC49862D70B8F28C8E630CD6F0DF245535D79DCD75ECBDE51B29AA6DD3F59736E5028E3AB1E75CFCDA1FF9E6F8D52027A4BC218FC9A9E660BF7EB14D300F4199C04B24725405AFA6535DF0837FEF33C0F8B57B9BDFFB1D956E7B40E822FF40603FB5417523B115FE5864094001CEF2526395C19532F153C4630B95E9835FAC985E1C9DF62188DBA12D5B8BEEB414FFD90AFEDF8F986DF33EF5BC7F7C16ACDC4D40A00822CE17A9724066EED89127195BB9D037CB7FB74AA7178A1A4CBECC5D9F67747AA74156C70E54BABA8641A55B93637385A0D1D56E5220867B5A11ED44CFC405AC238DC39690A966A2DE238FFA1E3B3C859D988DE14916C32AB2A2CB35C57F3609C34F1E8E4B5FAC2F446E0EB78CFD64DD7A3570677D373E8FEC6FF47D5471577D92F22B115D03F302C8CD1A43FCDCEBBA823EE942D7733FF7F78672BEAACCEA279744CC14D60E3912E81A14421989CF5B2C10FD1CDB6CA95E2CA8C574AA6C4F3856602A0D32A9978697752878C0DCB50EF5463EE61C83F776AB9D8098755AF00D2972D3E5E502C39A9CE52C8588472C1D3242CA658290F472D48CB0876752643C2F63CFEB66DF6E93C8BE2404DFA10AB3D8EEF214C371DC0EC29755C086574B1AA92A892B517F6E01056DD5EFEB2437E23100E4A4C3B0B"};
  }
}
