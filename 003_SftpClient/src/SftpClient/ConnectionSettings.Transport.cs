/*
 * Sets up and drives one client connection: it picks a proxy from the system settings, tracks
 * connect state in x (1 while connecting, 2 once connected), and starts each asynchronous
 * operation by handing its arguments to a state-machine object. Settings such as session data
 * (bjs), timeout (bjt) and bju are kept in fields and pushed into Transport, either at once when
 * connected or through RestoreTransportSettings. Before TLS is used, ValidateProtocols and
 * ValidateSslProvider check the provider, protocol and cipher choices and adjust base.flags.
 * Certificate, message and handshake callbacks that arrive on a thread other than bct are queued
 * on bkn, and the caller blocks in WaitForReady until bkn.J() or pendingError ends the wait.
 */
namespace SftpClient {
  using System;
  using System.Runtime.CompilerServices;
  using System.Threading.Tasks;

  internal partial class ConnectionSettings : CommandSource, IKeyListOps {

    /// <summary>
    /// Fills options with a proxy host, port and type, or leaves options unchanged if no usable
    /// proxy is found. On Mono it asks GetMacProxy first; otherwise, or if that finds nothing, it
    /// parses the list from ProxyHelper.D. HTTPS entries get proxy type 1 and SOCKS entries get
    /// type 3.
    /// </summary>
    private void ApplySystemProxy() {
      if (SessionBase.IsMono()) {
        if (IsMacProxyAvailable()) {
          string proxyHost = "";
          int proxyPort = -1;
          // GetMacProxy reports through the ref arguments; the starting values "" and -1 count as
          // "no proxy", so the check below only passes if the lookup wrote both a host and a port.
          GetMacProxy("https://" + p, ref proxyHost, ref proxyPort);

          if (proxyHost.Length > 0 && proxyPort > -1) {
            options.SetHost(proxyHost);
            options.SetPort(proxyPort);
            options.SetProxyType(1);
            return;
          }
          // Runs only when the https lookup gave no host or no port. The same ref variables are
          // reused, so the check below sees whatever this second call leaves in them.
          GetMacProxy("socks://" + p + ":" + bjv.ToString(), ref proxyHost, ref proxyPort);

          if (proxyHost.Length > 0 && proxyPort > -1) {
            options.SetHost(proxyHost);
            options.SetPort(proxyPort);
            options.SetProxyType(3);
            return;
          }
        }
      }
      // Reached on non-Mono platforms, or when neither Mac lookup returned a host and port; if
      // ProxyHelper.P is false, options stay untouched.
      if (!ProxyHelper.P(UseCompression)) {
        return;
      }

      // The proxy list is split on ';', so each token is expected to look like "socks=host:port"
      // or "https=host:port".
      StringTokenizer2 tokenizer = new StringTokenizer2(ProxyHelper.D(UseCompression), ";");

      string socksHost = "";
      string httpsHost = "";
      int socksPort = -1;
      int httpsPort = -1;

      while (tokenizer.Q()) {
        string entry = tokenizer.X();
        int equalsIndex = entry.IndexOf("=", System.StringComparison.Ordinal);
        // colonIndex is the first ':' anywhere in the token; the prefixes checked below contain
        // none, so it falls after the '='.
        int colonIndex = entry.IndexOf(":", System.StringComparison.Ordinal);

        // Tokens with another prefix, or with no '=' or ':', are skipped. A later token of the
        // same kind overwrites an earlier one.
        if (equalsIndex > -1 && colonIndex > -1 && entry.StartsWith("socks=", System.StringComparison.Ordinal)) {
          socksHost = StringUtil.P(entry, equalsIndex + 1, colonIndex);
          // Int32.Parse throws FormatException or OverflowException if the text after the colon is
          // not a valid int, and that exception leaves this method.
          socksPort = System.Int32.Parse(StringUtil.Au(entry, colonIndex + 1).Trim());
        }
        else if (equalsIndex > -1 && colonIndex > -1 && entry.StartsWith("https=", System.StringComparison.Ordinal)) {
          httpsHost = StringUtil.P(entry, equalsIndex + 1, colonIndex);
          httpsPort = System.Int32.Parse(StringUtil.Au(entry, colonIndex + 1).Trim());
        }
      }

      // HTTPS wins when both kinds parsed: for a list holding both "https=..." and "socks=..."
      // entries, only the https host and port reach options, with type 1.
      if (httpsHost.Length > 0 && httpsPort > -1) {
        options.SetHost(httpsHost);
        options.SetPort(httpsPort);
        options.SetProxyType(1);
      } 
      else if (socksHost.Length > 0 && socksPort > -1) {
        options.SetHost(socksHost);
        options.SetPort(socksPort);
        options.SetProxyType(3);
      }
    }

    public bool IsConnecting() { return x == 1; }
    public virtual bool IsConnected() { return x == 2; }

    /// <summary>
    /// Every async entry point in this class has the same shape: fill a state-machine object with
    /// Owner and the arguments, set State to -1, and call Builder.Start. Start runs the machine
    /// until its first await that does not complete at once, and the caller gets Builder.Task.
    /// ConnectAsync's work happens in SendPendingAsync.
    /// </summary>
    public virtual Task ConnectAsync() {
      SendPendingAsync machine = new SendPendingAsync();
      machine.Builder = AsyncTaskMethodBuilder.Create();
      machine.Owner = this;
      machine.State = -1;
      machine.Builder.Start(ref machine);
      return machine.Builder.Task;
    }

    public virtual Task DisconnectAsync2() {
      ReceivePendingAsync machine = new ReceivePendingAsync();
      machine.Builder = AsyncTaskMethodBuilder.Create();
      machine.Owner = this;
      machine.State = -1;
      machine.Builder.Start(ref machine);
      return machine.Builder.Task;
    }

    public virtual Task SetSecureAsync2(bool enable) {
      SetModeAsync machine = new SetModeAsync();
      machine.Builder = AsyncTaskMethodBuilder.Create();
      machine.Owner = this;
      machine.Enable = enable;
      machine.State = -1;
      machine.Builder.Start(ref machine);
      return machine.Builder.Task;
    }

    public bool IsSecure() { return bjr; }

    /// <summary>
    /// bjs is always updated under syncObject, but Transport only gets it while connected (x == 2).
    /// Before that, RestoreTransportSettings pushes the stored value.
    /// </summary>
    public void SetSessionData(byte[] data) { lock (syncObject) { bjs = StringUtil.D(data); if (x == 2) Transport.U(bjs); } }

    public Task SendAsync(byte[] payload, int count, bool flushAfter) {
      WriteBufferAsync2 machine = new WriteBufferAsync2();
      machine.Builder = AsyncTaskMethodBuilder.Create();
      machine.Owner = this;
      machine.Payload = payload;
      machine.Count = count;
      machine.FlushAfter = flushAfter;
      machine.State = -1;
      machine.Builder.Start(ref machine);
      return machine.Builder.Task;
    }

    /// <summary>
    /// Passes the buffer range through StringUtil.S and stores the result through SetSessionData,
    /// so it follows the same lock and connected-only rules.
    /// </summary>
    public void WriteSegment(byte[] buffer, int offset, int count) { SetSessionData(StringUtil.S(buffer, offset, count)); }
    public byte[] GetSessionData() { return bjs; }

    public virtual Task ChangeHostAsync(string host) {
      OpenFileAsync machine = new OpenFileAsync();
      machine.Builder = AsyncTaskMethodBuilder.Create();
      machine.Owner = this;
      machine.FilePath = host;
      machine.State = -1;
      machine.Builder.Start(ref machine);
      return machine.Builder.Task;
    }

    public Task LoginAsync(AttributeSet source) {
      SendStreamAsync machine = new SendStreamAsync();
      machine.Builder = AsyncTaskMethodBuilder.Create();
      machine.Owner = this;
      machine.Source = source;
      machine.State = -1;
      machine.Builder.Start(ref machine);
      return machine.Builder.Task;
    }

    public virtual Task SetCredentialsAsync(AttributeSet sink, bool closeSink) {
      PumpAsync2 machine = new PumpAsync2();
      machine.Builder = AsyncTaskMethodBuilder.Create();
      machine.Owner = this;
      machine.Sink = sink;
      machine.CloseSink = closeSink;
      machine.State = -1;
      machine.Builder.Start(ref machine);
      return machine.Builder.Task;
    }

    /// <summary>
    /// This machine takes its owner through the field box instead of Owner; everything else follows
    /// the common pattern.
    /// </summary>
    public virtual Task ApplyCredentialsAsync(AttributeSet source) {
      AssignSourceAsync machine = new AssignSourceAsync();
      machine.Builder = AsyncTaskMethodBuilder.Create();
      machine.box = this;
      machine.Source = source;
      machine.State = -1;
      machine.Builder.Start(ref machine);
      return machine.Builder.Task;
    }

    /// <summary>
    /// Only stores the reference in bkp; nothing is sent to Transport here.
    /// </summary>
    public virtual void SetSessionToken(AttributeSet source) {
      bkp = source;
    }

    protected internal virtual Task OnConnectedAsync() {
      CloseAsync4 machine = new CloseAsync4();
      machine.Builder = AsyncTaskMethodBuilder.Create();
      machine.Owner = this;
      machine.State = -1;
      machine.Builder.Start(ref machine);
      return machine.Builder.Task;
    }

    public Task SendRawAsync(byte[] data) {
      WriteBytesAsync machine = new WriteBytesAsync();
      machine.Builder = AsyncTaskMethodBuilder.Create();
      machine.Owner = this;
      machine.Data = data;
      machine.State = -1;
      machine.Builder.Start(ref machine);
      return machine.Builder.Task;
    }

    public virtual Task WriteAsync(byte[] buffer, int offset, int remaining) {
      WriteRangeAsync machine = new WriteRangeAsync();
      machine.Builder = AsyncTaskMethodBuilder.Create();
      machine.Owner = this;
      machine.Buffer = buffer;
      machine.Offset = offset;
      machine.Remaining = remaining;
      machine.State = -1;
      machine.Builder.Start(ref machine);
      return machine.Builder.Task;
    }

    internal Task ReadAsync(byte[] buffer, int offset, int count) {
      WriteSegmentAsync machine = new WriteSegmentAsync();
      machine.Builder = AsyncTaskMethodBuilder.Create();
      machine.Owner = this;
      machine.Buffer = buffer;
      machine.Offset = offset;
      machine.Count = count;
      machine.State = -1;
      machine.Builder.Start(ref machine);
      return machine.Builder.Task;
    }

    internal Task ReadChunkAsync(byte[] buffer, int offset, int remaining, int chunkSize, int maxChunk) {
      WriteLoopAsync machine = new WriteLoopAsync();
      machine.Builder = AsyncTaskMethodBuilder.Create();
      machine.Owner = this;
      machine.Buffer = buffer;
      machine.Offset = offset;
      machine.Remaining = remaining;
      machine.ChunkSize = chunkSize;
      machine.MaxChunk = maxChunk;
      machine.State = -1;
      machine.Builder.Start(ref machine);
      return machine.Builder.Task;
    }

    internal virtual Task WriteFramedAsync(byte[] body, int length) {
      PendingOperation machine = new PendingOperation();
      machine.Builder = AsyncTaskMethodBuilder.Create();
      machine.Owner = this;
      machine.Body = body;
      machine.Length = length;
      machine.State = -1;
      machine.Builder.Start(ref machine);
      return machine.Builder.Task;
    }

    internal Task TransmitAsync(byte[] body, int offset, int length, int timeout) {
      SendRangeMachine machine = new SendRangeMachine();
      machine.Builder = AsyncTaskMethodBuilder.Create();
      machine.Owner = this;
      machine.Body = body;
      machine.Offset = offset;
      machine.Length = length;
      machine.Timeout = timeout;
      machine.State = -1;
      machine.Builder.Start(ref machine);
      return machine.Builder.Task;
    }

    /// <summary>
    /// Returns 0 unless connected. When bkr is set, it returns the stored count bku without asking
    /// Transport. A nonzero Xo() also gives 0.
    /// </summary>
    public virtual int GetAvailableBytes() {
      lock (syncObject) {
        if (x != 2)
          return 0;

        if (bkr)
          return bku;

        if (Xo() != 0) {
          return 0;
        }
        return Transport.a();
      }
    }

    /// <summary>
    /// Reports UseSharedInstance, which ResetDisposed sets to false.
    /// </summary>
    public virtual bool IsHandshakeDone() { return UseSharedInstance; }

    /// <summary>
    /// Unlike SetSessionData, this pushes the timeout to Transport in every state, and also keeps
    /// it in bjt so RestoreTransportSettings can apply it again.
    /// </summary>
    public void SetTimeout(int timeout) {
      lock (syncObject) {
        bjt = timeout;
        Transport.V(timeout);
      }
    }

    public int GetTimeout() { return bjt; }

    public Task ApplyTimeoutAsync(int index) {
      EnsureConnectedMachine machine = new EnsureConnectedMachine();
      machine.Builder = AsyncTaskMethodBuilder.Create();
      machine.Owner = this;
      machine.Index = index;
      machine.State = -1;
      machine.Builder.Start(ref machine);
      return machine.Builder.Task;
    }

    public Task SetProtocolAsync(int tunnelFlag) {
      MarkTunnelMachine machine = new MarkTunnelMachine();
      machine.Builder = AsyncTaskMethodBuilder.Create();
      machine.Owner = this;
      machine.TunnelFlag = tunnelFlag;
      machine.State = -1;
      machine.Builder.Start(ref machine);
      return machine.Builder.Task;
    }

    /// <summary>
    /// In the wrappers below, every setter takes syncObject before calling Transport; the getters
    /// read without the lock. GetPendingCount reads the field bmp and does not touch Transport.
    /// </summary>
    public int GetPendingCount() { return bmp; }
    public bool IsSslReady() { return Transport.X(); }
    public void SetFlag(bool value) { lock (syncObject) Transport.b(value); }
    public void SetVerified(bool value) { lock (syncObject) Transport.N(value); }
    public bool IsAlive() { return Transport.t(); }
    public void SetBufferSize(int value) { lock (syncObject) Transport.C(value); }
    public int GetMaxRetries() { return Transport.N(); }
    public void SetNonBlocking(bool value) { lock (syncObject) Transport.WS(value); }
    public bool HasPendingWrites() { return Transport.py(); }
    public virtual void SetAutoReconnect(bool value) { lock (syncObject) Transport.Wq(value); }

    public virtual bool IsSecureChannel() { return Transport.M(); }
    public void SetLimit(int value) { lock (syncObject) Transport.WW(value); }
    public int GetWindowSize() { return Transport.z(); }
    public virtual void SetWindowSize(int value) { lock (syncObject) Transport.WL(value); }
    public virtual int GetSendBufferSize() { return Transport.pG(); }
    public virtual void SetSendBufferSize(int value) { lock (syncObject) Transport.I(value); }
    public int GetChannelWindowSize() { return Transport.C(); }
    public virtual void SetReceiveBufferSize(int value) { lock (syncObject) Transport.k(value); }

    public int IsCompressionAllowed() { return Transport.h(); }
    internal void SetOffset(long value) { lock (syncObject) Transport.a(value); }
    internal long GetOffset() { return Transport.I(); }

    public override void SetTimeoutOverride(int value) {
      base.SetTimeoutOverride(value);
    }

    /// <summary>
    /// All three conditions are needed: options must be non-null, its proxy type must be nonzero,
    /// and options.IsEnabled() must be true.
    /// </summary>
    public bool HasActiveProxy() { 
      return options != null && options.GetProxyType() != 0 && options.IsEnabled();  
    }

    private string GetUserAgentHeader() {
      string identity = options.GetIdentity();
      // Gives a complete header line ending in CRLF, so callers can join it directly into a
      // request. When StringUtil.yi is true for the identity, it gives an empty string.
      return !StringUtil.yi(identity) ? "User-Agent: " + identity + "\r\n" : "";
    }

    private Task SendConnectRequestAsync() {
      ConnectRequestMachine machine = new ConnectRequestMachine();
      machine.Builder = AsyncTaskMethodBuilder.Create();
      machine.Owner = this;
      machine.State = -1;
      machine.Builder.Start(ref machine);
      return machine.Builder.Task;
    }

    private Task ProcessResponseAsync(byte[] data, bool isFinal) {
      ResponseFilterMachine machine = new ResponseFilterMachine();
      machine.Builder = AsyncTaskMethodBuilder.Create();
      machine.Owner = this;
      machine.Data = data;
      machine.IsFinal = isFinal;
      machine.State = -1;
      machine.Builder.Start(ref machine);
      return machine.Builder.Task;
    }

    /// <summary>
    /// Proxy type 4 selects "NTLM"; every other type selects "Negotiate".
    /// </summary>
    private string GetAuthSchemeName() { return options.GetProxyType() == 4 ? "NTLM" : "Negotiate"; }
    /// <summary>
    /// Calls Transport.Ro() twice and returns null when there is no object to call pd() on.
    /// </summary>
    private object GetTransportContext() {  return Transport.Ro() == null ? null : Transport.Ro().pd(); }

    /// <summary>
    /// Creates bka on first use from ForceCompatibility and useNegotiate, and sets its resume and
    /// default-certificate values once. Later calls reuse the same bka, so those two settings are
    /// not read again.
    /// </summary>
    internal string CreateAuthToken(string scheme, string protocol, string host, string target, string challenge) {
      if (bka == null) {
        bka = new SessionState(false, ForceCompatibility, useNegotiate);
        bka.M(this.GetAutoResume());
        bka.J(GetDefaultCertificate());
      }

      try {
        // Runs on every call, so bka gets the current value of i even when bka was created
        // earlier.
        bka.S(i);
        byte[] challengeBytes = StringUtil.k(StringUtil.yp(challenge));
        byte[] tokenBytes = bka.x(scheme, protocol, this.Description, host, target, challengeBytes, GetTransportContext());

        // When bka.x returns no token, the caller gets an empty string, not null.
        if (tokenBytes == null)
          return "";

        string token = StringUtil.pM(StringUtil.Q(tokenBytes));
        // Takes out CR LF pairs from the encoded token so it stays on one line.
        token = token.Replace("\r\n", "");
        return token;
      }
      catch (Exception e) {
        throw new SshException(0, SshException.P(e));
      }
    }

    protected internal virtual Task OnDataReceivedAsync(byte[] data) {
      ConnectionOpenMachine machine = new ConnectionOpenMachine();
      machine.Builder = AsyncTaskMethodBuilder.Create();
      machine.Owner = this;
      machine.Data = data;
      machine.State = -1;
      machine.Builder.Start(ref machine);
      return machine.Builder.Task;
    }

    private Task SendDigestConnectAsync() {
      DigestConnectMachine machine = new DigestConnectMachine();
      machine.Builder = AsyncTaskMethodBuilder.Create();
      machine.Owner = this;
      machine.State = -1;
      machine.Builder.Start(ref machine);
      return machine.Builder.Task;
    }

    private Task SendBasicConnectAsync() {
      BasicConnectMachine machine = new BasicConnectMachine();
      machine.Builder = AsyncTaskMethodBuilder.Create();
      machine.Owner = this;
      machine.State = -1;
      machine.Builder.Start(ref machine);
      return machine.Builder.Task;
    }

    private Task AuthenticateResponseAsync(byte[] data, bool isFinal) {
      AuthenticateMachine machine = new AuthenticateMachine();
      machine.Builder = AsyncTaskMethodBuilder.Create();
      machine.Owner = this;
      machine.Data = data;
      machine.IsFinal = isFinal;
      machine.State = -1;
      machine.Builder.Start(ref machine);
      return machine.Builder.Task;
    }

    private Task HandleConnectResponseAsync(byte[] buffer, bool isFinal) {
      ConnectResponseMachine machine = new ConnectResponseMachine();
      machine.Builder = AsyncTaskMethodBuilder.Create();
      machine.Owner = this;
      machine.Buffer = buffer;
      machine.IsFinal = isFinal;
      machine.State = -1;
      machine.Builder.Start(ref machine);
      return machine.Builder.Task;
    }

    private Task SendSocksConnectAsync() {
      SocksConnectMachine machine = new SocksConnectMachine();
      machine.Builder = AsyncTaskMethodBuilder.Create();
      machine.Owner = this;
      machine.State = -1;
      machine.Builder.Start(ref machine);
      return machine.Builder.Task;
    }

    private Task HandleSocksReplyAsync(byte[] reply, bool isRetry) {
      SocksReplyMachine machine = new SocksReplyMachine();
      machine.Builder = AsyncTaskMethodBuilder.Create();
      machine.Owner = this;
      machine.Reply = reply;
      machine.IsRetry = isRetry;
      machine.State = -1;
      machine.Builder.Start(ref machine);
      return machine.Builder.Task;
    }

    private Task SendSocks4RequestAsync() {
      Socks4RequestMachine machine = new Socks4RequestMachine();
      machine.Builder = AsyncTaskMethodBuilder.Create();
      machine.Owner = this;
      machine.State = -1;
      machine.Builder.Start(ref machine);
      return machine.Builder.Task;
    }

    private Task SendSocksGreetingAsync() {
      SocksGreetingMachine machine = new SocksGreetingMachine();
      machine.Builder = AsyncTaskMethodBuilder.Create();
      machine.Owner = this;
      machine.State = -1;
      machine.Builder.Start(ref machine);
      return machine.Builder.Task;
    }

    private Task SendSocksAuthAsync() {
      SocksAuthMachine machine = new SocksAuthMachine();
      machine.Builder = AsyncTaskMethodBuilder.Create();
      machine.Owner = this;
      machine.State = -1;
      machine.Builder.Start(ref machine);
      return machine.Builder.Task;
    }

    // EncodeSocksAddress (BuildProxyBytes in ConnectionSettings.ProxyHandshake.cs) is shared with the sync owner:
    // ClientConnection2 holds it.

    private Task OpenTunnelAsync() {
      OpenTunnelMachine machine = new OpenTunnelMachine();
      machine.Builder = AsyncTaskMethodBuilder.Create();
      machine.Owner = this;
      machine.State = -1;
      machine.Builder.Start(ref machine);
      return machine.Builder.Task;
    }

    private Task SendSocks5ConnectAsync() {
      Socks5ConnectMachine machine = new Socks5ConnectMachine();
      machine.Builder = AsyncTaskMethodBuilder.Create();
      machine.Owner = this;
      machine.State = -1;
      machine.Builder.Start(ref machine);
      return machine.Builder.Task;
    }

    private Task SendSocks5ResolveAsync() {
      Socks5ResolveMachine machine = new Socks5ResolveMachine();
      machine.Builder = AsyncTaskMethodBuilder.Create();
      machine.Owner = this;
      machine.State = -1;
      machine.Builder.Start(ref machine);
      return machine.Builder.Task;
    }

    /// <summary>
    /// Handles the address part of a SOCKS5 reply. length is the first byte after the address type,
    /// and readLength counts the reply bytes still to come after it. For type 1 that is 3 more
    /// address bytes plus a 2-byte port, which makes 5.
    /// </summary>
    private void PrepareAddressRead(byte addressType, byte length) {
      int readLength;
      string prefix;

      switch (addressType) {
        case 1:
          // For type 1 the first address byte is already known, so it becomes the start of the
          // address text. A byte of 192, for example, gives the prefix "192.".
          prefix = ((int)(length & 0xFF)).ToString() + ".";
          readLength = 5;
          break;
        case 3:
          prefix = "";
          // For type 3 the byte is the name's length rather than part of the name, so the prefix
          // is empty and readLength is the name length plus the 2 port bytes.
          readLength = (byte)(length + 2);
          break;
        case 4:
          // For type 4, 15 more address bytes plus the 2 port bytes give 17; the prefix is
          // StringUtil.z of the first byte followed by ':'.
          prefix = StringUtil.z(length) + ":";
          readLength = 17;
          break;
        default:
          // Any other address type ends the exchange with SshException code 118, with the text
          // from StringUtil.py of bkl in the message.
          throw new SshException(118, "Firewall error. " + StringUtil.py(bkl) + ".");
      }

      // The prefix is kept in bjy only when bkm is set; otherwise it is discarded.
      if (bkm) {
        bjy = prefix;
      }

      // bjq is set to 4 before readLength is passed to Transport.V.
      bjq = 4;
      Transport.V(readLength);
    }

    private Task ReadProxyAddressAsync(byte[] replyBytes) {
      ProxyAddressMachine machine = new ProxyAddressMachine();
      machine.Builder = AsyncTaskMethodBuilder.Create();
      machine.Owner = this;
      machine.ReplyBytes = replyBytes;
      machine.State = -1;
      machine.Builder.Start(ref machine);
      return machine.Builder.Task;
    }

    private Task HandleAuthenticationAsync(byte[] bytes, bool isFinal) {
      AuthenticationStateMachine machine = new AuthenticationStateMachine();
      machine.Builder = AsyncTaskMethodBuilder.Create();
      machine.Owner = this;
      machine.Bytes = bytes;
      machine.IsFinal = isFinal;
      machine.State = -1;
      machine.Builder.Start(ref machine);
      return machine.Builder.Task;
    }

    /// <summary>
    /// Pushes the stored values bjs, bjt and bju into Transport in one go. These are the same
    /// fields that SetSessionData and SetTimeout update.
    /// </summary>
    private void RestoreTransportSettings() {
      Transport.U(bjs);
      Transport.V(bjt);
      Transport.Q(bju);
    }

    protected internal virtual void OnStatusChanged(object status) {
    }

    internal Task HandleErrorAsync(SshException failure) { 
      SessionResetStateMachine machine = new SessionResetStateMachine();
      machine.Builder = AsyncTaskMethodBuilder.Create();
      machine.Owner = this;
      machine.Failure = failure;
      machine.State = -1;
      machine.Builder.Start(ref machine);
      return machine.Builder.Task;
    }

    internal Task WriteCommandAsync(byte[] payload, bool flush) {
      DataPumpStateMachine machine = new DataPumpStateMachine();
      machine.Builder = AsyncTaskMethodBuilder.Create();
      machine.Owner = this;
      machine.Payload = payload;
      machine.flush = flush;
      machine.State = -1;
      machine.Builder.Start(ref machine);
      return machine.Builder.Task;
    }

    protected internal virtual void OnBytesSent(byte[] data) { 
    }

    internal Task NotifyErrorAsync(SshException failure) {
      ConnectStateMachine2 machine = new ConnectStateMachine2();
      machine.Builder = AsyncTaskMethodBuilder.Create();
      machine.Owner = this;
      machine.Failure = failure;
      machine.State = -1;
      machine.Builder.Start(ref machine);
      return machine.Builder.Task;
    }
    
    /// <summary>
    /// Errors are reported only while connected (x == 2); in any other state this call does
    /// nothing.
    /// </summary>
    internal void HandleError(SshException error) {
      if (x == 2) {
        ReportError(error);
      }
    }

    internal Task FlushAsync() {
      ProbeStateMachine machine = new ProbeStateMachine();
      machine.Builder = AsyncTaskMethodBuilder.Create();
      machine.Owner = this;
      machine.State = -1;
      machine.Builder.Start(ref machine);
      return machine.Builder.Task;
    }

    internal void ResetDisposed() {
      UseSharedInstance = false;
    }

    /// <summary>
    /// Unlike the other entry points, this one uses the generic builder, so its task carries a bool
    /// result from HandshakeStateMachine.
    /// </summary>
    private Task<bool> RunHandshakeAsync(int timeoutSeconds) {
      HandshakeStateMachine machine = new HandshakeStateMachine();
      machine.Builder = AsyncTaskMethodBuilder<bool>.Create();
      machine.Owner = this;
      machine.TimeoutSeconds = timeoutSeconds;
      machine.State = -1;
      machine.Builder.Start(ref machine);
      return machine.Builder.Task;
    }

    /// <summary>
    /// Throws code 202 if SslProvider is 1 while SessionBase.usePlatformSecurityApi is off. It then
    /// adjusts base.flags for the chosen provider: 0 clears bit 8, 1 clears bits 1 and 8, and 2
    /// sets bit 8.
    /// </summary>
    public void ValidateSslProvider() {
      if (!SessionBase.usePlatformSecurityApi && SslProvider == 1) { throw new SshException(202, "The value set for SSLProvider is not compatible with the value set for UseInternalSecurityAPI"); }

      bool delayEvents = false;

      // Only provider 1 with both bits of mask 12288 set goes through the TLS 1.3 check.
      if (SslProvider == 1 && (GetSecurityFlags() & 12288) == 12288) {
        // bla works as a cache: a negative value means not yet checked, so IsTls13Available runs
        // at most once while bla stays at 0 or 1.
        if (bla < 0) {
          bla = IsTls13Available() ? 1 : 0;
        }
        if (bla == 1) {
          delayEvents = true;
        } else {
          // When TLS 1.3 is not available and bly is not set, code 202 is thrown; with bly set,
          // the method goes on without delayEvents.
          if (!bly)
            throw new SshException(202, "TLS1.3 is not supported on the current version of Windows.");
        }
      }

      if (SslProvider == 0) {
        if ((base.flags & 8) != 0) {
          base.flags = base.flags & ~8;
        }
      }
      else if (SslProvider == 1) {
        // Provider 1 calls base.SetFlag(false) and clears bits 1 and 8. SetFlags(0) is called only
        // when the TLS 1.3 check above passed.
        base.SetFlag(false);
        base.flags = base.flags & ~9;
        if (delayEvents) SetFlags(0);
      }
      else if (SslProvider == 2) {
        base.flags = base.flags | 8;
      }
    }

    /// <summary>
    /// Returns false on anything but Windows. On Windows it needs major version 10 or higher and a
    /// build number in version[2] of at least 20348 on server editions or 22000 otherwise. For
    /// example, 10.x.19045 on a non-server edition returns false.
    /// </summary>
    public bool IsTls13Available() {
      if (!SessionBase.IsWindows())
        return false;

      bool isServer = WindowsVersion.Q();
      int[] version = WindowsVersion.J();

      return version[0] >= 10 && ((isServer && version[2] >= 20348) || (!isServer && !(version[2] < 22000)));
    }

    /// <summary>
    /// Runs ValidateSslProvider first, so provider errors come before protocol errors.
    /// </summary>
    protected internal void ValidateProtocols() {
      ValidateSslProvider();

      if (effectiveVerifyMode == 1 && RequiresSecureFallback()) {
        // Mask 48 is reported as SSL 3.0 and mask 12 as SSL 2.0. If both masks have bits set, one
        // exception names both protocols.
        if ((SecurityFlags & 48) != 0 && (SecurityFlags & 12) != 0) {
          throw new SshException(278, "Unsupported SSL protocols enabled: SSL 3.0, SSL 2.0");
        } else if ((SecurityFlags & 48) != 0) {
          throw new SshException(278, "Unsupported SSL protocol enabled: SSL 3.0");
        } else if ((SecurityFlags & 12) != 0) {
          throw new SshException(278, "Unsupported SSL protocol enabled: SSL 2.0");
        }
      }
    }

    /// <summary>
    /// cipherSuites must not be null, since Trim is called on it. When StringUtil.Ao is false for
    /// the trimmed value and "*", each ';'-separated entry is checked, and the first invalid one
    /// throws code 202.
    /// </summary>
    public static void ValidateCipherSuites(bool useInternal, string cipherSuites) {
      if (!StringUtil.Ao(cipherSuites.Trim(), "*")) {
        string[] suites = StringUtil.V(cipherSuites, ";", true);
        for (int index = 0; index < suites.Length; index++) {
          bool valid = true;
          if (useInternal) {
            // Internal mode accepts an entry only when CipherSuite.h, given
            // SessionBase.useFipsMode, returns a positive value.
            valid = CipherSuite.h(suites[index], SessionBase.useFipsMode) > 0;
          } else {
            // Platform mode works only on Windows; other platforms get code 702 at the first
            // entry.
            if (!SessionBase.IsWindows()) {
              throw new SshException(702, "Functionality not available on " + PlatformInfo.r() + ".");
            }
            uint suiteId = 0;
            // Each entry is upper-cased before ParseAddress checks it; the parsed suiteId is not
            // used here.
            valid = ParseAddress(suites[index].ToUpper(), ref suiteId);
          }

          if (!valid)
            throw new SshException(202, "Invalid SSLEnabledCipherSuites Value: " + suites[index] + ".");
        }
      }
    }

    private Task CompleteConnectAsync() {
      ConnectCompleteStateMachine machine = new ConnectCompleteStateMachine();
      machine.Builder = AsyncTaskMethodBuilder.Create();
      machine.Owner = this;
      machine.State = -1;
      machine.Builder.Start(ref machine);
      return machine.Builder.Task;
    }

    private Task ConnectWithRetryAsync() {
      RetryLoopStateMachine machine = new RetryLoopStateMachine();
      machine.Builder = AsyncTaskMethodBuilder.Create();
      machine.Owner = this;
      machine.State = -1;
      machine.Builder.Start(ref machine);
      return machine.Builder.Task;
    }

    /// <summary>
    /// Blocks the calling thread until pendingError is set or bkn.J() returns true, checking again
    /// after each Utilities.Delay(syncObject, 20).
    /// </summary>
    protected internal virtual void WaitForReady() {
      while (pendingError == null && !bkn.J()) {
        TaskHelper.W(Utilities.Delay(syncObject, 20));
      }
    }

    private Task SendBufferAsync(byte[] payload, int offset, int length, bool flush) {
      SendBufferStateMachine machine = new SendBufferStateMachine();
      machine.Builder = AsyncTaskMethodBuilder.Create();
      machine.Owner = this;
      machine.payload = payload;
      machine.offset = offset;
      machine.length = length;
      machine.flush = flush;
      machine.State = -1;
      machine.Builder.Start(ref machine);
      return machine.Builder.Task;
    }

    public override Task CloseAsync() {
      ResetStateMachine machine = new ResetStateMachine();
      machine.Builder = AsyncTaskMethodBuilder.Create();
      machine.Owner = this;
      machine.State = -1;
      machine.Builder.Start(ref machine);
      return machine.Builder.Task;
    }

    internal void SendText(string text) {
      SendMessage(text);
    }

    public virtual void OnClosing() {
    }

    public virtual void SendMessage(string message) {
      // When bct is set and the caller is another thread, the message is queued on bkn and the
      // caller waits in WaitForReady. On the owning thread, it goes straight to bmh. If bmh is
      // null, the message is dropped.
      if (bct != null && (object)Utilities.CurrentThread() != (object)bct) {
        bkn.r(message);
        WaitForReady();
      }
      else if (bmh != null) {
        bmh.SendMessage(message);
      }
    }

    /// <summary>
    /// Passes straight to the virtual ProcessHandshake, so subclasses that override it also change
    /// this path.
    /// </summary>
    internal void CheckCertificate(byte[] certificateData, string subject, string issuer, string status, bool[] accept) {
      ProcessHandshake(certificateData, subject, issuer, status, accept);
    }

    /// <summary>
    /// accept is a one-element array used as an in/out flag. Its value is passed to
    /// bmh.ProcessHandshake at the end, so bmh sees the decision made here and can change it.
    /// </summary>
    public virtual void ProcessHandshake(byte[] certificateData, string subject, string issuer, string status, bool[] accept) {
      // Calls from a thread other than bct are queued on bkn with the same array, and the caller
      // blocks until WaitForReady returns.
      if (bct != null && (object)Utilities.CurrentThread() != (object)bct) {
        bkn.s(certificateData, subject, issuer, status, accept);
        WaitForReady();
      }
      else {
        CertificateContext trusted = GetCertificate();
        CertificateContext received = new CertificateContext(certificateData);

        // With bmg set, every certificate is accepted and the trusted-certificate check is
        // skipped.
        if (bmg) {
          accept[0] = true;
        }
        else {
          if (trusted != null) {
            byte[] trustedBytes = trusted.RR();
            // The trusted certificate is checked only if accept is still false and RR() returned
            // bytes. A StringUtil.t match against TlsUtilities.WildcardBytes accepts; otherwise
            // accept takes StringUtil.y's result for the trusted and received bytes.
            if (!accept[0] && trustedBytes.Length != 0) {
              if (StringUtil.t(trustedBytes, TlsUtilities.WildcardBytes)) {
                accept[0] = true;
              } else {
                accept[0] = StringUtil.y(trustedBytes, received.RR());
              }
            }
          }
        }

        // ClientCertificate gets a second chance with the same wildcard-then-compare rule, and
        // only while accept is still false.
        if (!accept[0] && ClientCertificate != null) {
          byte[] clientBytes = ClientCertificate.RR();
          if (clientBytes.Length != 0) {
            if (StringUtil.t(clientBytes, TlsUtilities.WildcardBytes)) {
              accept[0] = true;
            } else {
              accept[0] = StringUtil.y(clientBytes, received.RR());
            }
          }
        }

        // The received certificate is stored in ble whether or not it was accepted.
        ble = received;

        if (bmh != null) {
          bmh.ProcessHandshake(certificateData, subject, issuer, status, accept);
        }
      }
    }

    /// <summary>
    /// Calls from a thread other than bct are queued on bkn and the caller waits. On the owning
    /// thread, success and failure each send a status reply first; InternalLevel becomes 3 on both
    /// paths.
    /// </summary>
    public virtual void OnHandshakeComplete(SshException error) {
      if (bct != null && (object)Utilities.CurrentThread() != (object)bct) {
        bkn.D(error);
        WaitForReady();
      }
      else {
        if (error == null) {
          SendReply("SSL handshake complete.", pendingError);
          if (Transport.Ro() != null) {
            object context = Transport.Ro().pB();
            // When Transport offers a new context that differs from A, the previous bkz is
            // disposed if it is IDisposable and then replaced by the new one. A is updated to the
            // new value in every case.
            if (context != null && !context.Equals(this.A)) {
              if (bkz is IDisposable) {
                ((IDisposable)bkz).Dispose();
              }
              bkz = context;
            }
            this.A = context;
          }
        }
        else {
          // The error is recorded before the reply so pendingError holds it. The DoConnectAsync
          // call is then waited on, and any SshException it throws is caught and ignored.
          SetError(error);
          SendReply("SSL connection broken.", pendingError);
          try {
            TaskHelper.W(DoConnectAsync(false, false));
          } catch (SshException) { }
        }

        // AuthenticateAsync runs after a failure in any state, but after a success only when x ==
        // 2; it is waited on synchronously.
        if (x == 2 || error != null) {
          TaskHelper.W(AuthenticateAsync(error));
        }

        InternalLevel = 3;
      }
    }
  }
}
