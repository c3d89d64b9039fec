/*
 * Provides a TCP listening server and helpers. ClientOptions packs two mode settings into a flag
 * word. DigestAuthenticator builds HTTP Digest Authorization headers from a server challenge.
 * OperationQueue holds one pending callback and delivers it under its owner's lock. TcpServer does
 * its socket setup on the caller's thread in SetListening, then starts ListenLoop on a new thread
 * and waits until that loop sets isListening. StopListening closes the socket so the blocking
 * Accept returns, and the loop then clears ListenThread.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace SftpClient {
internal sealed class ClientOptions {
  public int PrimaryMode = 0, SecondaryMode = 0;
  public bool Enabled = true;
  public bool Verbose = false;
  public bool Strict = false;
  /// <summary>
  /// Mode 1 or 2 of each setting maps to its own bit, and any other value adds nothing. For
  /// example, PrimaryMode 2 and SecondaryMode 1 give 2 | 4 = 6.
  /// </summary>
  public int GetFlags() {
    int flags = 0;
    if (PrimaryMode == 1) {
      flags |= 1;
    } else if (PrimaryMode == 2) {
      flags |= 2;
    }
    if (SecondaryMode == 1) {
      flags |= 4;
    } else if (SecondaryMode == 2) {
      flags |= 8;
    }

    return flags;
  }

  public string ExpectedHash = "6d99fb265eb1c5b3744765fcbc648f3cd8e1bffafdc4c2f99b9d47cf7ff1c24f";
}
}
namespace SftpClient {
/// <summary>
/// Usage order is SetCredentials and SetRequest, then ParseChallenge with the server's challenge
/// text, then BuildHeader for each request. nonceCount persists between BuildHeader calls until the
/// next challenge is parsed.
/// </summary>
internal sealed class DigestAuthenticator {
  private string realm = "", qop = "", nonce = "", opaque = "", algorithm = "MD5", cnonce = "";
  private int nonceCount = 0;

  private string user = "", password = "";
  private string method = "", uri = "";
  private byte[] body = new byte[0];

  public DigestAuthenticator() {
    Reset();
  }

  /// <summary>
  /// Clears only the challenge-derived state and keeps credentials and request data, so
  /// ParseChallenge can call it on every new challenge.
  /// </summary>
  public void ResetState() {
    realm = "";
    qop = "";
    nonce = "";
    opaque = "";
    algorithm = "MD5";
    cnonce = "";
    nonceCount = 0;
  }

  /// <summary>
  /// Full reset: challenge state plus credentials, method, uri and body.
  /// </summary>
  public void Reset() {
    ResetState();
    user = "";
    password = "";
    method = "";
    uri = "";
    body = new byte[0];
  }

  public void SetCredentials(string username, string password) {
    user = username;
    this.password = password;
  }

  public void SetRequest(string method, string uri, byte[] body) {
    this.method = method;
    this.uri = uri;
    this.body = body;
    // A null body is replaced by an empty array, so auth-int hashing in ComputeResponse always has
    // a byte array to convert.
    if (this.body == null) this.body = new byte[0];
  }

  /// <summary>
  /// Each call starts from a clean challenge state, so values from an earlier challenge never leak
  /// into the new one. A missing algorithm defaults to MD5.
  /// </summary>
  public void ParseChallenge(string challenge) {
    ResetState();
    qop = GetTokenValue(challenge, "qop");
    algorithm = GetTokenValue(challenge, "algorithm");
    if (algorithm.Length == 0) algorithm = "MD5";
    realm = GetTokenValue(challenge, "realm");
    nonce = GetTokenValue(challenge, "nonce");
    opaque = GetTokenValue(challenge, "opaque");
    if (qop.Length > 0) {
      // Select between auth and auth-int
      string[] options = StringHelper.Tu(qop, ",", true);
      // qop is cleared before the scan, so if the server offers neither auth nor auth-int, qop
      // stays empty and the response uses the form without nc and cnonce.
      qop = "";
      for (int i = 0; i < options.Length; i++) {
        if (options[i].Equals("auth") || options[i].Equals("auth-int")) {
          qop = options[i];
          break;
        }
      }
    }
    if (qop.Length > 0 && !cnonce.StartsWith("*", StringComparison.Ordinal)) {
      // Nonce is required - generate it now
      cnonce = qop + algorithm + realm + nonce + opaque + StreamUtil.CurrentUnixMilliseconds().ToString();
      cnonce = HashHex(6, cnonce); // MD5 always used
      // The count restarts at zero for a new cnonce; BuildHeader pre-increments it, so the first
      // header sends a count of 1.
      nonceCount = 0;
    }
  }

  /// <summary>
  /// hashType stays -1 unless the algorithm starts with MD5. For MD5-sess, HA1 is first hashed and
  /// extended with nonce and cnonce, and it is hashed again in HashPair. The result is
  /// hash(hex(HA1):nonce:[nc:cnonce:qop:]hex(HA2)).
  /// </summary>
  public string ComputeResponse() {
    int hashType = -1;
    string clientNonce = cnonce;
    if (clientNonce.StartsWith("*", StringComparison.Ordinal)) {
      clientNonce = StringHelper.hk(clientNonce, 1);
    }
    string ha1 = "";
    if (algorithm.StartsWith("MD5", StringComparison.Ordinal)) {
      hashType = 6;
      // HA1 = MD5(username:realm:password)
      ha1 = user + ":" + realm + ":" + password;
      if (algorithm.Equals("MD5-sess")) {
        ha1 = HashHex(hashType, ha1) + ":" + nonce + ":" + clientNonce;
      }
    }
    // HA2 = MD5(method:uri)
    string ha2 = method + ":" + uri;
    if (StringHelper.hF(qop, "auth-int")) {
      ha2 = ha2 + ":" + HashHex(hashType, StringHelper.AV(body));
    }
    // response = MD5(HA1:nonce:HA2)
    string response = nonce + ":";
    if (qop.Length > 0) {
      // Reads nonceCount as already incremented by BuildHeader, so the count hashed here matches
      // the nc value written into the header.
      string count = StringHelper.AV(StringHelper.k(8, StringHelper.P(nonceCount, 4))); // lowercase hex; 8 digits
      response = response + count + ":" + clientNonce + ":" + qop + ":";
    }
    response += HashHex(hashType, ha2);
    response = HashPair(hashType, HashHex(hashType, ha1), response);
    return response;
  }

  /// <summary>
  /// Without a user or a parsed nonce there is nothing to answer, and an empty string is returned.
  /// nonceCount is incremented before ComputeResponse runs, so both use the same count.
  /// </summary>
  public string BuildHeader() {
    if (user.Length == 0 || nonce.Length == 0) return "";

    StringAccumulator header = new StringAccumulator("Digest username=\"" + user + "\"");
    header.ci(", realm=\"" + realm + "\"");
    if (qop.Length > 0) {
      header.ci(", qop=\"" + qop + "\"");
    }
    header.ci(", algorithm=\"" + algorithm + "\"");
    header.ci(", uri=\"" + uri + "\"");
    header.ci(", nonce=\"" + nonce + "\"");
    byte[] countBytes = StringHelper.k(8, StringHelper.P(++nonceCount, 4)); // lowercase hex
    header.ci(", nc=" + StringHelper.AV(countBytes));
    // A cnonce beginning with * goes through the same StringHelper.hk step here and in
    // ComputeResponse, so the header and the hash carry the same value.
    string clientNonce = cnonce;
    if (clientNonce.StartsWith("*", StringComparison.Ordinal)) {
      clientNonce = StringHelper.hk(clientNonce, 1);
    }
    header.ci(", cnonce=\"" + clientNonce + "\"");
    header.ci(", response=\"" + ComputeResponse() + "\"");
    if (opaque.Length > 0) {
      header.ci(", opaque=\"" + opaque + "\"");
    }

    return header.U();
  }

  /// <summary>
  /// The lookup matches the first occurrence of name followed by =. For realm="x", nonce=... the
  /// opening quote sets inquotes to 1 and is skipped. The closing quote brings it back to 0, the
  /// next comma ends the value, and the quote before that comma is dropped, giving x.
  /// </summary>
  private static string GetTokenValue(string header, string name) {
    int startpos = 0;
    int toppos = -1;
    int inquotes = 0;
    startpos = header.IndexOf(name + "=" , StringComparison.Ordinal);
    if (startpos == -1) return "";
    startpos += name.Length + 1;
    if (header[startpos] == '"') startpos += ++inquotes;
    for (int i = startpos; toppos == -1 && i < header.Length; i++) {
      switch (header[i]) {
        case ',':
          if (inquotes == 0) toppos = i; // value not quoted
          if (toppos > 0 && header[toppos - 1] == '"') toppos--; // drop the closing quote
          break;
        case '"':
          inquotes--;
          break;
      }
    }
    // With no terminating comma, the value runs to the end of the header, dropping a final
    // closing quote when the last token is quoted.
    if (toppos == -1) toppos = (header[header.Length-1] == '"') ? header.Length-1 : header.Length; // value not quoted
    return StringHelper.TZ(header, startpos, toppos);
  }

  /// <summary>
  /// Hashes data with the algorithm selected by size, then renders the digest as the text form used
  /// in the header.
  /// </summary>
  private static string HashHex(int size, string data) {
    byte[] bytes = StringHelper.AP(data);
    bytes = StringHelper.k(size, bytes);
    bytes = StringHelper.k(8, bytes); // lowercase
    return StringHelper.AV(bytes);
  }

  private static string HashPair(int size, string left, string right) {
    return HashHex(size, left + ":" + right);
  }
}
}
namespace SftpClient {
/// <summary>
/// Holds a single slot: each Queue call overwrites whatever was pending, so only the most recent
/// request is delivered. The code numbers in pending choose the owner callback in RunQueued.
/// </summary>
internal sealed class OperationQueue {
  private ClientConnection2 owner;
  private object syncRoot;
  private int pending = 0;
  private EngineException error = null;
  private string name = "";
  private object arg1 = null;
  private object arg2 = null;
  private byte[] data = null;
  private string fileName = "";
  private string memberName = "";
  private string password = "";
  private bool[] flags = null;

  internal OperationQueue(ClientConnection2 upper) {
    this.owner = upper;
    // Uses the owner's izr object as its lock, so dispatch is serialized with the owner's own
    // locked sections.
    this.syncRoot = upper.izr;
  }

  internal void QueueOperation(EngineException ex) {
    pending = 4;
    error = ex;
  }

  internal void QueueNamedOperation(string text, EngineException ex) {
    pending = 7;
    name = text;
    error = ex;
  }

  internal void QueueMode(EngineException c) {
    pending = 5;
    error = c;
  }

  internal void QueueUpload(byte[] fileContents, string fileName, string memberName, string password, bool[] flags) {
    pending = 3;
    data            = fileContents;
    this.fileName   = fileName;
    this.memberName = memberName;
    this.password   = password;
    this.flags      = flags;
  }

  internal void QueueRename(string password) {
    pending = 2;
    this.password = password;
  }

  internal void QueueFinish(EngineException ex) {
    // Unlike the other queue methods, this one also clears arg1 and arg2.
    pending = 8;
    error = ex;
    arg1 = null;
    arg2 = null;
  }

  internal void RunQueued() {
    lock (syncRoot) {
      int current = pending;
      // pending is cleared before the callback runs, so an operation queued from inside the
      // callback is kept for the next RunQueued rather than being wiped.
      pending = 0;
      switch (current) {
        case 2:
          owner.OnQueuedSslStatus(password);
          break;
        case 3:
          owner.OnQueuedSslServerAuthentication(data, fileName, memberName, password, flags);
          break;
        case 6:
          owner.OnQueuedError(error, arg1, arg2);
          break;
        case 8:
          owner.OnSslHandshakeEnded(error);
          break;
        case 4:
          owner.OnQueuedConnected(error);
          break;
        case 7:
          owner.OnQueuedStatus(name, error);
          break;
        case 5:
          owner.OnQueuedDisconnected(error);
          break;
      }

      ThreadHelper.k(syncRoot);
    }
  }

  internal bool IsIdle() {
    return pending == 0;
  }
}
}
namespace SftpClient {
/// <summary>
/// Subclasses decide what happens to each accepted connection through HasFreeSlot and AcceptSocket,
/// which ListenLoop calls while holding izr.
/// </summary>
internal abstract class TcpServer : ClientConnection2 {
  public Thread ListenThread = null;
  private Socket serverSocket = null;
  protected internal bool exclusiveBind = true;
  protected internal int backlog = 0;
  protected internal bool isListening = false;
  protected internal bool useDefaultHost = false;
  protected internal bool useFallbackAddress = false;

  /// <summary>
  /// portRange holds entries such as 5000-5002 or 6000. currentPort remembers the last port tried,
  /// so FindNextPort can continue from it.
  /// </summary>
  private string portRange = "";
  private int currentPort = -1;
  private bool useBackgroundThread = false;
  protected internal abstract bool HasFreeSlot();
  protected internal abstract bool AcceptSocket(Socket socket);

  internal TcpServer(object crr, object crrblank) : base(crr, crrblank) {}

  /// <summary>
  /// ShareLocalPort is the inverse view of BindExclusively. ServerSocketHandle is read-only and
  /// gives an empty string when no socket exists. Setters fall through to return an empty string,
  /// and unknown options go to the base class.
  /// </summary>
  protected internal override string ProcessOption(ChannelRequest opt) {
    if (opt.a("BindExclusively")) {
      if (opt.U()) {
        return GetExclusiveBind().ToString() ?? "";
      }
      else {
        SetExclusiveBind(opt.D());
      }
    }
    else if (opt.a("ShareLocalPort")) {
      if (opt.U()) {
        return GetExclusiveBind() ? "false" : "true";
      }
      else {
        SetExclusiveBind(!opt.D());
      }
    }
    else if (opt.a("ServerSocketHandle") && opt.U()) {
      return (serverSocket != null && serverSocket.Handle != IntPtr.Zero) ? serverSocket.Handle.ToString() : "";
    }
    else if (opt.a("UseBackgroundThread")) {
      if (opt.U()) {
        return useBackgroundThread.ToString() ?? "";
      }
      else {
        useBackgroundThread = opt.D();
      }
    }
    else {
      return base.ProcessOption(opt);
    }
    return "";
  }

  /// <summary>
  /// The bound port cannot change while the socket is open, so this setter refuses changes during
  /// listening.
  /// </summary>
  public override void SetLocalPort(int value) {
    lock (izr) {
      if (isListening) {
        throw new EngineException(106, "Cannot change LocalPort when Listening is true.");
      }
      else {
        base.SetLocalPort(value);
      }
    }
  }

  public override void SetLocalHost(string value) {
    lock (izr) {
      if (isListening) {
        throw new EngineException(107, "Cannot change LocalHost when Listening is true.");
      }
      else {
        ConfiguredLocalHost = value;
        m.SetLocalHost(value);
      }
    }
  }

  /// <summary>
  /// While listening, the port comes from the live socket, which can differ from the configured one
  /// when a port range is searched.
  /// </summary>
  public override int GetLocalPort() {
    lock (izr) {
      return (isListening ? ThreadHelper.r(serverSocket) : base.GetLocalPort());
    }
  }

  /// <summary>
  /// Precedence is the live socket's host, then the configured host, then the default host if
  /// useDefaultHost is set; otherwise the result is an empty string.
  /// </summary>
  public override string GetLocalHost() {
    lock (izr) {
      if (isListening) {
        return ThreadHelper.U(serverSocket);
      }
      if (ConfiguredLocalHost != null && ConfiguredLocalHost.Length > 0) {
        return ConfiguredLocalHost;
      }
      if (useDefaultHost) {
        return GetDefaultHost();
      }
    }
    return "";
  }

  protected internal virtual string GetDefaultHost() {
    return ThreadHelper.S();
  }

  public void SetBacklog(int i) {
    // Negative values are clamped to 0, and SetListening treats 0 as a backlog of 50.
    backlog = i > 0 ? i : 0;
  }

  public int GetBacklog() {
    return backlog;
  }

  public void SetExclusiveBind(bool t) {
    exclusiveBind = t;
  }

  public bool GetExclusiveBind() {
    return exclusiveBind;
  }

  public bool IsListening() {
    return isListening;
  }

  // LocalHost and Localport must already be set.
  public virtual void SetListening(bool value) {
    if (value) { // start
      // Calling with true while already listening restarts the server on a fresh socket.
      if (isListening) Stop();
      ResolveSslStartMode();

      // Check security
      if (GetEffectiveSslStartMode() == 1 || GetEffectiveSslStartMode() == 0) {
        if (GetSslCertificate() == null) {
          const string certificateMessage = "A valid certificate is required before the server can be activated.";
          throw new EngineException(282, certificateMessage);
        }

        CheckSslProtocols();
        ClientConnection2.CheckCipherSuites(((ICharsetProvider)this).b(), GetSslCipherSuites());
      }

      IPAddress address = null;

      // The local host may have changed since the socket was last created so try
      // to create the socket again
      string localHost = GetLocalHost();
      int localPort = GetLocalPort();
      Exception createError = null;

      try {
        // With no local host, the socket binds to the wildcard address of the family chosen by
        // UsesIPv6.
        address = UsesIPv6() ? IPAddress.IPv6Any : IPAddress.Any;
        if (localHost.Length > 0) {
          IPHostEntry localHostInfo = IPAddress.TryParse(localHost.Trim(), out address) ? null : Dns.GetHostEntry(localHost);
          if (localHostInfo != null && localHostInfo.AddressList.Length > 0) {
            // select the address family that was specified by the caller
            address = localHostInfo.AddressList[0]; // just one is OK here.
            for (int i = 0; i < localHostInfo.AddressList.Length; i++) {
              // When DNS returns several addresses, the first one matching the IPv4/IPv6 choice
              // wins; otherwise the first address in the list is used.
              if (localHostInfo.AddressList[i].AddressFamily == (UsesIPv6() ? AddressFamily.InterNetworkV6 : AddressFamily.InterNetwork)) {
                address = localHostInfo.AddressList[i];
                break;
              }
            }
          }
        }
        this.serverSocket = new Socket(address.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
      }
      catch (Exception ex) {
        this.serverSocket = null;
        createError = ex;
      }

      try {
        // The fallback address is tried only when socket creation failed and no local host was
        // configured.
        if (this.serverSocket == null && (localHost == null || localHost.Length == 0) && useFallbackAddress) {
          // we couldn't bind to "ANY" so try the fallback address
          address = AddressFallback.V();
          this.serverSocket = new Socket(address.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
        }
      }
      catch (Exception ex) {
        this.serverSocket = null;
        createError = ex;
      }

      if (this.serverSocket == null) {
        string message = "Could not create server socket";
        if (createError != null) message = message + ": " + EngineException.e(createError);
        else message = message + ".";
        throw new EngineException((createError is SocketException ? EngineException.k(createError) : 0), message);
      }

      // we have a server socket so configure it to our liking
      try {
        try {
          // IPv6Only is turned off only for an IPv6 address when GetIPVersion returns 2. Any error
          // from this option is ignored.
          if (address.AddressFamily == AddressFamily.InterNetworkV6 && GetIPVersion() == 2) {
            this.serverSocket.SetSocketOption(SocketOptionLevel.IPv6, SocketOptionName.IPv6Only, false);
          }
        }
        catch (Exception) {
        }
        // Setting exclusive to disable on Mono throws exception
        try {
          if (Type.GetType("Mono.Runtime", false) == null) {
            this.serverSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ExclusiveAddressUse, (exclusiveBind ? 1 : 0));
          }
        }
        catch (TypeLoadException) { }
        // ReuseAddress is changed only when it disagrees with the wanted sharing. For example,
        // with exclusiveBind true and reuse on, it is set to 0.
        bool reuse = ((int)this.serverSocket.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress) == 1);
        if (reuse == exclusiveBind) {
          this.serverSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, (exclusiveBind ? 0 : 1));
        }
      }
      catch (Exception ex) {
        this.serverSocket = null;
        string message = "Could not configure server socket: " + EngineException.e(ex);
        throw new EngineException((ex is SocketException ? EngineException.k(ex) : 0), message);
      }

      if (portRange != null && portRange.Length > 0) {
        //We'll search for the first port in our list starting at the beginning.
        currentPort = FindNextPort(portRange, currentPort);
        localPort = currentPort;
      }

      // At this point we have a server socket created so try to bind to the specified port
      int startPort = currentPort;
      while (true) {
        try {
          this.serverSocket.Bind(new IPEndPoint(address, localPort));
          this.serverSocket.Listen((backlog == 0 ? 50 : backlog));
          currentPort = localPort;
        }
        catch (Exception ex) {
          int code = EngineException.k(ex);
          string message = "Could not bind server socket: " + EngineException.e(ex);
          // Without a port range, or when no next port is found, the first bind failure is fatal.
          // Otherwise each failed port is reported through RaiseError and the next one is tried.
          if (!(portRange != null && portRange.Length != 0) || ((currentPort = FindNextPort(portRange, currentPort)) == -1)) {
            this.serverSocket = null;
            throw new EngineException(code, message);
          }
          else {
            if (currentPort == startPort) {
              // We've exhausted our list. Throw Exception.
              this.serverSocket = null;
              throw new EngineException(code, message);
            }

            //We move to next port in the list
            localPort = currentPort;
            RaiseError(code, message);
            continue;
          }
        }
        break;
      }

      // We're finally ready to roll the server socket so we can accept a connection
      // Initialize and start the polling thread here.
      try {
        ListenThread = new Thread(new ThreadStart(ListenLoop));
        ListenThread.IsBackground = useBackgroundThread;
        ListenThread.Start();
        // Waits for ListenLoop to set isListening, so when SetListening returns the accept thread
        // is running.
        while (!isListening) {
          SleepMilliseconds(1);
        }
      }
      catch (EngineException ex) {
        Stop();
        throw ex;
      }
    }
    else if (isListening) {
      // stop
      Stop();
    }
  }

  /// <summary>
  /// Entries are handled in order, and an entry ending in - is treated as running to 65535. For
  /// 5000-5002,6000: current -1 gives 5000, current 5000 gives 5001, and current 5002 gives 6000.
  /// Current 6000 wraps to the first low bound, 5000. Entries that fail to parse are skipped.
  /// </summary>
  public static int FindNextPort(string portlist, int currentport) {
    string[] ports = StringHelper.Tu(portlist, ",", true);
    int next = -1;
    for (int i = 0; i < ports.Length; i++) {
      if (ports[i].Length == 0) continue;
      if (ports[i].Trim().EndsWith("-", StringComparison.Ordinal)) ports[i] += "65535";
      string[] range = StringHelper.Tu(ports[i], "-", true);
      int low = 0;
      int high = 0;
      try {
        if (range.Length > 0) {
          low = Int32.Parse(range[0]);
          if (next < 0) next = low;
          if (low > currentport) {
            return low;
          }
        }
        if (range.Length > 1) {
          high = Int32.Parse(range[1]);
          if (currentport < high) {
            return (currentport + 1);
          }
        }
        else if (low == currentport) {
          continue;
        }
      }
      catch (Exception) {}
    }
    return next;
  }

  protected internal void Stop() {
    StopListening(true);
  }

  /// <summary>
  /// Closing the socket makes the blocking Accept in ListenLoop throw, which lets that loop notice
  /// that isListening is false. With forever set, the call waits until ListenLoop has cleared
  /// ListenThread.
  /// </summary>
  protected internal virtual void StopListening(bool forever) {
    lock(izr) {
      // Returns early when both the flag and the thread show the server already stopped, so
      // repeated Stop calls do nothing.
      if (!isListening && ListenThread == null) return;  // already stopped
      isListening = false;
      if (serverSocket != null) {
        try {
          serverSocket.Close();
        }
        catch (IOException) {}
      }
      ThreadHelper.k(izr);
      if (forever) {
        while (ListenThread != null) {
          ThreadHelper.W(izr, 20);
        }
      }
    }
  }

  protected internal virtual void ListenLoop() {
    // Setting the flag here releases the wait at the end of SetListening.
    isListening = true;

    while (isListening) {
      lock (izr) {
        if (!isListening) break;
      }
      try {
        Socket pendingConnection = serverSocket.Accept();
        lock (izr) {
          // When the subclass reports no free slot, the connection is reported, shut down and
          // closed, and the loop keeps listening.
          if (!HasFreeSlot()) {
            RaiseError(0, "Out of connection slots.");
            try {
              pendingConnection.Shutdown(SocketShutdown.Both);
            }
            catch (Exception) { }
            try {
              pendingConnection.Close();
            }
            catch (Exception) { }
            continue;
          }

          try {
            // A socket that AcceptSocket rejects is closed here; an accepted socket is left to the
            // subclass.
            if (!AcceptSocket(pendingConnection)) {
              try {
                pendingConnection.Shutdown(SocketShutdown.Both);
              }
              catch (Exception) { }
              try {
                pendingConnection.Close();
              }
              catch (Exception) { }
            }

            // Checks for a stop request made while the subclass handled the connection, and clears
            // the socket and thread references before leaving.
            if (!isListening) { // if shutdown indicated, exit
              serverSocket = null;
              ListenThread = null;
              ThreadHelper.k(izr);
              return;
            }
          }
          catch (Exception ex) {
            try {
              pendingConnection.Shutdown(SocketShutdown.Both);
            }
            catch (Exception) { }
            try {
              pendingConnection.Close();
            }
            catch (Exception) { }
            string message = "Listening error: " + EngineException.e(ex);
            RaiseError(0, message);
            I(ex);
            continue;
          }
        }
      }
      catch (SocketException) {
      }
      catch (IOException) {
      }
      catch (Exception ex) {
        RaiseError(0, EngineException.e(ex));
        continue;
      }
    }

    lock (izr) {
      serverSocket = null;
      ThreadHelper.k(izr);
    }
    // Clearing ListenThread is what ends the wait in StopListening(true) and lets a later
    // SetListening start again.
    ListenThread = null;
  }
}
}
