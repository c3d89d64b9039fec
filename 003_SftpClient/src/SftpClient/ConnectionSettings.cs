/*
 * Holds the settings and runtime flags of one secured client connection and drives its work
 * through a ProxyTransport that the constructor creates. The constructor takes its event listeners
 * from the owner object, and may also take the remote host and port from an already connected
 * socket. Most setters change fields under syncObject and are allowed only while the state field
 * is 0 or 3; other states make them throw SshException. ResetState puts nearly every field back to
 * its declared default. Connect, read, write and close work runs in the nested state types that
 * the Task-returning methods start.
 */
#pragma warning disable
using System;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
namespace SftpClient {
	internal partial class ConnectionSettings : CommandSource, IKeyListOps
  {
    /// <summary>
    /// Completed at most once by CompleteReady, which swaps it out for null before setting its
    /// result.
    /// </summary>
    protected TaskCompletionSource<int> ReadyWaiter = new TaskCompletionSource<int>();
    /// <summary>
    /// Connection state read under syncObject; setters accept changes in 0 and 3, SetVerifyMode
    /// refuses only 1 and 2, and the local host/port getters and SetPaused act differently in 2.
    /// </summary>
    private int state = 0;
    private int bytesQueued = 0;
    private int retryCount = 0;
		private bool isSecure = true;
    private byte[] inputBuffer = SessionBase.emptyBytes;
    private int bufferSize = 2048;
		private bool paused = false;
    private int remotePort = 0;
    private String host = "";
    protected internal int LocalPortNumber = 0;
    protected internal string LocalHostName = "";
    protected internal bool UseSharedInstance = false;
    private String firewallPrefix = "";
    protected internal ProxyTransport Transport = null;
    protected internal String Description = "";
    private SessionState session = null;
    private bool sendEnabled = true;
    protected internal bool ForceCompatibility = false;
    protected internal bool useNegotiate = false;
    protected internal int ReceiveTimeout = 0;
    private String name = "";
    protected internal FirewallSettings options = new FirewallSettings();
    private byte[] customData = SessionBase.emptyBytes;
    private bool isAuthenticated = false;
    private byte[] outputBuffer = SessionBase.emptyBytes;
    private ProxyCredentials credentials = new ProxyCredentials();
    private String label = "";
    private BufferComparer incomingQueue = new BufferComparer();
    private BufferComparer outgoingQueue = new BufferComparer();
    private int retryCount2 = 0;
    private int maxRetries = 0;
    private bool isClosing = false;
    private byte[] certBytes = SessionBase.emptyBytes;
    private bool keepOpen = false;
    private CertificateStore certStore = null;
    private bool hasPending = false;
    private AttributeSet pendingCertChain = null;
    protected internal bool Reusable = true;
    /// <summary>
    /// Backs GetCheckPeer/SetCheckPeer; SetPaused also reads it to decide whether to call Bi(false)
    /// when pausing.
    /// </summary>
    private bool isClosed = true;
    private bool isSecure2 = false;
    private bool isHandshaking = false;
    private bool isRenegotiating = false;
    private int cachedResult = 0;
    private int currentStep = 0;
    /// <summary>
    /// Read and written as the session lifetime by GetSessionLifetime/SetSessionLifetime.
    /// </summary>
    internal int Port = 40;
    internal int mode = 0;
    internal int priority = 0;
    private bool isAutoReset = false;
    private object disposableHandle = null;
    public String HostFilter = "*";
    /// <summary>
    /// SetSecurityFlags keeps bit 2 of base.flags in step with whether this value contains every
    /// bit of 12288.
    /// </summary>
    public int SecurityFlags = 4032;
    public int MaxFrameSize = 2048;
    private CertificateContext defaultCertificate = null;
    private CertificateCache authenticator = null;
    private Object context = null;
    /// <summary>
    /// Comma-separated list that is only stored and reset in this file; nothing here parses it.
    /// </summary>
    private String SignatureAlgorithms = "sha512-ecdsa,sha512-rsa,sha512-dsa,sha384-ecdsa,sha384-rsa,sha384-dsa,sha256-ecdsa,sha256-rsa,sha256-dsa,sha224-ecdsa,sha224-rsa,sha224-dsa,sha1-ecdsa,sha1-rsa,sha1-dsa";
    private String ecdheGroups = "ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1";
    private String subjectFilter = "";
    private String issuerFilter = "";
    private String serverNameIndication = "";
    private String alpnList = "";
    /// <summary>
    /// Despite its name, this is the value behind GetUseSessionTickets/SetUseSessionTickets.
    /// </summary>
    private bool isServer = false;
    private bool ignoreCertErrors = false;
    private bool skipRevocationCheck = false;
    private byte[] clientHello = SessionBase.emptyBytes;
    private string serverCommonName = "";
    /// <summary>
    /// Returned and replaced by GetCertStore/SetCertStore; certStore, the CertificateStore built in
    /// the constructor, is a separate object.
    /// </summary>
    private VerificationOptions certStore2 = new VerificationOptions();
    private String signatureSchemes = "rsa_pss_sha256,rsa_pss_sha384,rsa_pss_sha512,rsa_pkcs1_sha256,rsa_pkcs1_sha384,rsa_pkcs1_sha512,ecdsa_secp256r1_sha256,ecdsa_secp384r1_sha384,ecdsa_secp521r1_sha512,ed25519,ed448";
    private String keyShareGroups = "ecdhe_x25519,ecdhe_x448,ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1,ffdhe_2048,ffdhe_3072,ffdhe_4096,ffdhe_6144,ffdhe_8192";
    private String preferredGroups = "ecdhe_x25519,ecdhe_secp256r1,ecdhe_secp384r1,ffdhe_2048,ffdhe_3072";
    public String ProviderName = "*";
    private CertificateContext localCertificate = null;
    protected internal CertificateContext ClientCertificate = null;
    protected internal CertificateContext SslCertificate = null;
    protected internal int SslProvider = 0;
    private bool isDisposing = false;
    protected internal int InternalLevel = 0;
    /// <summary>
    /// Default 3 counts as "not set" for IsVerifyModeSet; effectiveVerifyMode is derived from it
    /// only when UpdateEffectiveVerifyMode runs.
    /// </summary>
    private int verifyMode = 3;
    protected internal int effectiveVerifyMode = 3;
    private bool allowWildcards = true;
    private bool requireClientCert = false;
    private bool isSniEnabled = false;
    /// <summary>
    /// useTls13 and useTls12 hold separate answers for GetUseTls/SetUseTls, which choose between
    /// them through RequiresSecureFallback().
    /// </summary>
    private bool useTls13 = false;
    private bool useTls12 = true;
    /// <summary>
    /// Backs GetUseWindowsTrust/SetUseWindowsTrust.
    /// </summary>
    private bool skipValidation = false;
    private bool allowResumption = true;
    private IKeyListOps eventListener = null;
    private bool requireSni = true;
    private string proxyUser = "";
    protected internal string Password = "";
    private String proxyPassword = null;
    private ISessionOps eventSink = null;
    protected internal bool UseCompression = true;
    private bool autoResume = false;
    private bool expectClose = true;
    public bool PreferServerOrder = false;
    public int MaxSessionCount = 0;
    protected internal string TrustedCaPath = "";
    private int connectAttempts = 0;
    private int handshakeStep = 0;
    private BufferComparer sessionCache = new BufferComparer();
    private bool forceFullHandshake = false;
    private string textEncoding = "UTF-8";
    /// <summary>
    /// Semicolon-separated candidate file paths, kept as one string and reset in ResetState.
    /// </summary>
    private string caBundlePaths = "/etc/ssl/ca-bundle.pem;/etc/pki/tls/certs/ca-bundle.crt;/etc/ssl/certs/ca-certificates.crt;/etc/pki/tls/cacert.pem";
    private bool strictParsing = true;
    private bool allowInsecure = false;
		/// <summary>
		/// Stores port in the state type and starts it; the returned task finishes when that state
		/// type's work does.
		/// </summary>
		[AsyncStateMachine(typeof(AsyncLoopState))]
    internal override Task ProcessAsync(int port) { AsyncLoopState stateMachine = new AsyncLoopState(); stateMachine.builder = AsyncTaskMethodBuilder.Create(); stateMachine.owner = this; stateMachine.port = port; stateMachine.state = -1; stateMachine.builder.Start(ref stateMachine); return stateMachine.builder.Task; }
    /// <summary>
    /// Releases anyone waiting on ReadyWaiter, then starts record dispatch only for a positive
    /// count; for example, 0 completes the waiter and dispatches nothing.
    /// </summary>
    protected override void CompleteReady(int count)
    {
      // Interlocked.Exchange leaves null in the field, so two racing calls cannot both call
      // SetResult, which would throw on the second.
      TaskCompletionSource<int> waiter = Interlocked.Exchange(ref ReadyWaiter, null);
      if (waiter != null)
      {
        waiter.SetResult(0);
      }
      if (count > 0)
      {
        // DispatchRecords returns void, so this call does not wait for it, and its exceptions
        // never reach this method.
        DispatchRecords(count);
      }
    }
		/// <summary>
		/// Runs with an async void builder: callers cannot await it or catch its exceptions, and
		/// count arrives as timeoutSeconds.
		/// </summary>
		[AsyncStateMachine(typeof(DispatchState))]
    private void DispatchRecords(int timeoutSeconds) { DispatchState stateMachine = new DispatchState(); stateMachine.builder = AsyncVoidMethodBuilder.Create(); stateMachine.owner = this; stateMachine.timeoutSeconds = timeoutSeconds; stateMachine.state = -1; stateMachine.builder.Start(ref stateMachine); }
    /// <summary>
    /// Chains to the main constructor with no socket, so host and remotePort keep their empty
    /// defaults.
    /// </summary>
    public ConnectionSettings(object owner, Object bd)
      : this(owner, null, bd)
    { }
    /// <summary>
    /// bd is an optional already connected socket, handed to the new transport; be goes to the base
    /// class and to the transport.
    /// </summary>
    public ConnectionSettings(Object owner, Socket bd, Object be)
			: base(be)
		{
			// owner becomes the event sink and/or key listener only if it implements ISessionOps
			// or IKeyListOps.
			SetListeners(owner);
			verifyMode = 3;
			certStore = new CertificateStore(this);
			Transport = new ProxyTransport(this, bd, be);
			// With a socket, the remote address and port come from it, so
			// GetRemoteHost/GetRemotePort reflect the live peer.
			if (bd != null) {
				host = Utilities.GetRemoteAddress(bd);
				remotePort = Utilities.GetRemotePort(bd);
			}
			// Sets useNegotiate only on Win32NT with version above 6.0: 6.0 gives false, 6.1 and
			// 10.0 give true. ResetState later sets it to false whatever the platform.
			if (System.Environment.OSVersion.Platform == System.PlatformID.Win32NT &&
					(System.Environment.OSVersion.Version.Major > 6 ||
					 System.Environment.OSVersion.Version.Major == 6 && System.Environment.OSVersion.Version.Minor > 0)) {
				useNegotiate = true;
			}
		}
    /// <summary>
    /// Starts the work in CloseAsyncMachine and returns its task.
    /// </summary>
    [AsyncStateMachine(typeof(CloseAsyncMachine))]
    public virtual Task ConnectAsync2() { CloseAsyncMachine stateMachine = new CloseAsyncMachine(); stateMachine.builder = AsyncTaskMethodBuilder.Create(); stateMachine.owner = this; stateMachine.state = -1; stateMachine.builder.Start(ref stateMachine); return stateMachine.builder.Task; }
		/// <summary>
		/// Public entry point that only forwards to ResetState, which subclasses can override.
		/// </summary>
		public virtual void Reset()
		{
			ResetState();
    }
    /// <summary>
    /// Restores fields to the same values as their declarations, plus base-class values. It leaves
    /// Transport, certStore, ReadyWaiter and both listeners as they are, so the object keeps its
    /// transport and owner after a reset.
    /// </summary>
    protected internal virtual void ResetState()
    {
      this.state = 0;
      bytesQueued = 0;
      retryCount = 0;
      isSecure = true;
      inputBuffer = SessionBase.emptyBytes;
      bufferSize = 2048;
      paused = false;
      remotePort = 0;
      host = "";
      LocalPortNumber = 0;
      LocalHostName = "";
      UseSharedInstance = false;
      firewallPrefix = "";
      // The timeout returns to 60 through the base override rather than through a field in this
      // class.
      SetTimeoutOverride(60);
      this.Description = "";
      // session becomes null here, so GetSessionInfo needs a new session assigned before it is
      // called again.
      session = null;
      sendEnabled = true;
      ForceCompatibility = false;
      useNegotiate = false;
      ReceiveTimeout = 0;
      name = "";
      options = new FirewallSettings();
      customData = SessionBase.emptyBytes;
      isAuthenticated = false;
      outputBuffer = SessionBase.emptyBytes;
      credentials = new ProxyCredentials();
      label = "";
      incomingQueue = new BufferComparer();
      outgoingQueue = new BufferComparer();
      retryCount2 = 0;
      maxRetries = 0;
      isClosing = false;
      certBytes = SessionBase.emptyBytes;
      keepOpen = false;
      hasPending = false;
      pendingCertChain = null;
      Reusable = true;
      this.isClosed = true;
      isSecure2 = false;
      isHandshaking = false;
      isRenegotiating = false;
      cachedResult = 0;
      currentStep = 0;
      base.D = 0;
      bcs = 0L;
      this.Port = 40;
      mode = 0;
      priority = 0;
      isAutoReset = false;
      disposableHandle = null;
      HostFilter = "*";
      SecurityFlags = 4032;
      MaxFrameSize = 2048;
      defaultCertificate = null;
      authenticator = null;
      context = null;
      SignatureAlgorithms = "sha512-ecdsa,sha512-rsa,sha512-dsa,sha384-ecdsa,sha384-rsa,sha384-dsa,sha256-ecdsa,sha256-rsa,sha256-dsa,sha224-ecdsa,sha224-rsa,sha224-dsa,sha1-ecdsa,sha1-rsa,sha1-dsa";
      ecdheGroups = "ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1";
      subjectFilter = "";
      issuerFilter = "";
      serverNameIndication = "";
      alpnList = "";
      isServer = false;
      ignoreCertErrors = false;
      skipRevocationCheck = false;
      signatureSchemes = "rsa_pss_sha256,rsa_pss_sha384,rsa_pss_sha512,rsa_pkcs1_sha256,rsa_pkcs1_sha384,rsa_pkcs1_sha512,ecdsa_secp256r1_sha256,ecdsa_secp384r1_sha384,ecdsa_secp521r1_sha512,ed25519,ed448";
      keyShareGroups = "ecdhe_x25519,ecdhe_x448,ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1,ffdhe_2048,ffdhe_3072,ffdhe_4096,ffdhe_6144,ffdhe_8192";
      preferredGroups = "ecdhe_x25519,ecdhe_secp256r1,ecdhe_secp384r1,ffdhe_2048,ffdhe_3072";
      ProviderName = "*";
      localCertificate = null;
			ClientCertificate = null;
			SslCertificate = null;
      SslProvider = 0;
      expectClose = true;
      clientHello = SessionBase.emptyBytes;
      serverCommonName = "";
      certStore2 = new VerificationOptions();
      PreferServerOrder = false;
      MaxSessionCount = 0;
      forceFullHandshake = false;
      strictParsing = true;
      isDisposing = false;
      InternalLevel = 0;
      verifyMode = 3;
      effectiveVerifyMode = 3;
      allowWildcards = true;
      requireClientCert = false;
      isSniEnabled = false;
      useTls13 = false;
      useTls12 = true;
      skipValidation = false;
      allowResumption = true;
      requireSni = true;
      proxyUser = "";
      Password = "";
      proxyPassword = null;
      UseCompression = true;
      autoResume = false;
      TrustedCaPath = "";
      connectAttempts = 0;
      handshakeStep = 0;
      sessionCache = new BufferComparer();
      textEncoding = "UTF-8";
      caBundlePaths = "/etc/ssl/ca-bundle.pem;/etc/pki/tls/certs/ca-bundle.crt;/etc/ssl/certs/ca-certificates.crt;/etc/pki/tls/cacert.pem";
      allowInsecure = false;
		}
		/// <summary>
		/// Applies bd in the base first, then passes the same object to the transport when one
		/// exists.
		/// </summary>
		public override void SetEventSink(Object bd)
		{
			base.SetEventSink(bd);
      if (Transport != null && Transport != null) Transport.Y(bd);
    }
    /// <summary>
    /// Each interface is checked on its own, so one object can fill both roles. An object
    /// implementing neither leaves earlier listeners in place.
    /// </summary>
    public virtual void SetListeners(Object bd) { 
			if (bd is ISessionOps) { 
				eventSink = (ISessionOps)bd; 
			} 
			if (bd is IKeyListOps) { 
				eventListener = (IKeyListOps)bd; 
			} 
		}
    public virtual void ClearListeners() { 
			eventSink = null; 
			eventListener = null; 
		}
    /// <summary>
    /// A managed dispose that has not yet run drives DoConnectAsync(false, false) to completion,
    /// ignoring any exception so teardown goes on. The transport and any IDisposable handle are
    /// disposed on both paths before the base runs.
    /// </summary>
    public override void Dispose2(bool bd)
    { 
			if (bd && !isDisposed) { 
				try { 
					TaskHelper.W(DoConnectAsync(false, false)); 
				} catch (Exception) { 
				} 
				// The certificate store is dropped only on the managed path; an unmanaged call
				// keeps the reference.
				certStore = null; 
			} 
			if (Transport != null && Transport != null) { 
				((IDisposable)Transport).Dispose(); 
			} 
			if (disposableHandle is IDisposable) { 
				((IDisposable)disposableHandle).Dispose(); 
			} 
			base.Dispose2(bd); 
		}
    /// <summary>
    /// Writes isClosed, the same flag that SetPaused reads, so changing it also changes how pausing
    /// behaves.
    /// </summary>
    public void SetCheckPeer(bool bd)
    { this.isClosed = bd; }
    public bool GetCheckPeer()
    { return this.isClosed; }
    public bool GetIgnoreCertErrors()
    { return ignoreCertErrors; }
    public void SetIgnoreCertErrors(bool bd)
    { ignoreCertErrors = bd; }
    /// <summary>
    /// Requires a session object; it is null after construction and after ResetState, and a null
    /// session throws NullReferenceException.
    /// </summary>
    public string GetSessionInfo()
    { return session.e(); }
		/// <summary>
		/// Stores the request as reader and starts ProcessRecordState; the task yields that state
		/// type's string result.
		/// </summary>
		[AsyncStateMachine(typeof(ProcessRecordState))]
    protected internal override Task<string> ProcessRecordAsync(ConfigurationRequest bd) { ProcessRecordState stateMachine = new ProcessRecordState(); stateMachine.builder = AsyncTaskMethodBuilder<string>.Create(); stateMachine.owner = this; stateMachine.reader = bd; stateMachine.state = -1; stateMachine.builder.Start(ref stateMachine); return stateMachine.builder.Task; }
		internal void SetTransportBlocking(bool bd)
    {
      Transport.Wf(bd);
    }
    internal bool IsTransportReady()
    {
      return Transport.pu();
    }
    internal bool TransportHasData()
    {
      return Transport.Ra();
    }
    internal void SetTransportFlushing(bool bd)
    {
      Transport.RG(bd);
    }
    /// <summary>
    /// Unlike the other transport pass-throughs here, this quietly does nothing when Transport is
    /// null.
    /// </summary>
    internal void SetTransportWindow(int bd, int be)
    {
      if (Transport != null)
      {
        Transport.bwa = bd;
        Transport.j = be;
      }
    }
    public virtual void SetStep(int bd)
    { currentStep = bd; }
    public virtual int GetStep()
    { return currentStep; }
    public string GetEcdheGroups()
    {
      return ecdheGroups;
    }
    public void SetEcdheGroups(string bd)
    {
      ecdheGroups = bd;
    }
    public string GetSignatureSchemes()
    {
      return signatureSchemes;
    }
    public void SetSignatureSchemes(string bd)
    {
      signatureSchemes = bd;
    }
    public string GetPreferredGroups()
    {
      return preferredGroups;
    }
    public void SetPreferredGroups(string bd)
    {
      preferredGroups = bd;
    }
    public string GetKeyShareGroups()
    {
      return keyShareGroups;
    }
    public void SetKeyShareGroups(string bd)
    {
      keyShareGroups = bd;
    }
    public string GetAlpnList()
    {
      return alpnList;
    }
    public void SetAlpnList(string bd)
    {
      alpnList = bd;
    }
    public string GetServerName()
    {
      return serverNameIndication;
    }
    public void SetServerName(string bd)
    {
      serverNameIndication = bd;
    }
    public bool GetUseSessionTickets()
    {
      return isServer;
    }
    public void SetUseSessionTickets(bool bd)
    {
      isServer = bd;
    }
    public void SetAutoResume(bool bd)
    {
      autoResume = bd;
    }
    public bool GetAutoResume()
    {
      return autoResume;
    }
    public void SetTransportNoDelay(bool bd)
    {
      Transport.X(bd);
    }
    public bool GetTransportConnected()
    {
      return Transport.k();
    }
    public int GetTransportCount()
    {
      return Transport.W();
    }
    public void SetTransportLimit(int bd)
    {
      Transport.U(bd);
    }
    public void SetExpectClose(bool bd)
    {
      expectClose = bd;
    }
    public virtual bool GetExpectClose()
    {
      return expectClose;
    }
    public string GetServerCommonName()
    {
      return serverCommonName;
    }
    public void SetServerCommonName(string bd)
    {
      serverCommonName = bd;
    }
    public VerificationOptions GetCertStore()
    {
      return certStore2;
    }
    public void SetCertStore(VerificationOptions bd)
    {
      certStore2 = bd;
    }
		/// <summary>
		/// Starts PollingLoop and returns its task; this method does not loop itself.
		/// </summary>
		[AsyncStateMachine(typeof(PollingLoop))]
    protected internal Task PumpAsync() { PollingLoop stateMachine = new PollingLoop(); stateMachine.builder = AsyncTaskMethodBuilder.Create(); stateMachine.owner = this; stateMachine.state = -1; stateMachine.builder.Start(ref stateMachine); return stateMachine.builder.Task; }
    public bool GetReusable()
    {
      return Reusable;
    }
    public void SetReusable(bool bd)
    {
      Reusable = bd;
    }
    public bool GetPaused()
    {
      return paused;
    }
    /// <summary>
    /// The flag is stored first. A pause while isClosed is true also runs Bi(false) to completion.
    /// </summary>
    public void SetPaused(bool bd)
    {
      paused = bd;
      if (bd && this.isClosed)
      {
        TaskHelper.W(Bi(false));
      }
      // Only in state 2 is the transport told, for both pausing and resuming; in other states the
      // flag is only recorded.
      bool be = this.state == 2;
      if (be)
      {
        Transport.Q(bd);
      }
    }
    /// <summary>
    /// Allowed only in states 0 and 3; any other state throws 211 and leaves keepOpen unchanged.
    /// </summary>
    public void SetKeepOpen(bool bd)
    {
      lock (this.syncObject)
      {
        if (this.state == 0 || this.state == 3)
        {
          keepOpen = bd;
        }
        else
        {
          string bl = "Action impossible in control's present state.";
          throw new SshException(211, bl);
        }
      }
    }
    public bool GetKeepOpen()
    {
      return keepOpen;
    }
    public void SetLabel(string bd)
    {
      label = bd;
    }
    public string GetLabel()
    {
      return label;
    }
    public virtual String GetName()
    { return name; }
    public virtual void SetName(string bd)
    { name = bd; }
    /// <summary>
    /// Reads useTls12 when RequiresSecureFallback() is true and useTls13 otherwise, so the answer
    /// can change if that mode changes.
    /// </summary>
    public bool GetUseTls()
    { return RequiresSecureFallback() ? useTls12 : useTls13; }
    /// <summary>
    /// Writes only the field for the current mode; the other one keeps its earlier value.
    /// </summary>
    public void SetUseTls(bool bd)
    { if (RequiresSecureFallback()) useTls12 = bd; else useTls13 = bd; }
    /// <summary>
    /// Copies both fields, so the copy matches the source whichever mode either object is later in.
    /// </summary>
    public void CopyProtocolFlags(ConnectionSettings bd)
    { useTls13 = bd.useTls13; useTls12 = bd.useTls12; }
    public bool IsSniEnabled()
    { return isSniEnabled; }
    public void SetSniEnabled(bool bd)
    { isSniEnabled = bd; }
    /// <summary>
    /// Refused while in state 1 or 2. OnClosing runs only when the value really changes, so setting
    /// the current value again triggers nothing.
    /// </summary>
    public virtual void SetVerifyMode(int bd)
    {
      lock (this.syncObject)
      {
        if (this.state == 1 || this.state == 2)
        {
          string bl = "Action impossible while connected.";
          throw new SshException(212, bl);
        }
        if (!(bd == verifyMode))
        {
          verifyMode = bd;
          OnClosing();
        }
      }
    }
    public virtual int GetVerifyMode()
    {
      return verifyMode;
    }
    /// <summary>
    /// True for any value except the default 3, including 0.
    /// </summary>
    public bool IsVerifyModeSet()
    {
      return !(verifyMode == 3);
    }
    /// <summary>
    /// Maps 0 to 1 and keeps any other value: 0 becomes 1, 2 stays 2, 3 stays 3.
    /// </summary>
    internal virtual void UpdateEffectiveVerifyMode()
    {
      effectiveVerifyMode = verifyMode == 0 ? 1 : verifyMode;
    }
    public bool GetAllowWildcards()
    {
      return allowWildcards;
    }
    public void SetAllowWildcards(bool bd)
    {
      allowWildcards = bd;
    }
    public bool GetAllowResumption() { return allowResumption; }
    public void SetAllowResumption(bool bd) { allowResumption = bd; }
    public void SetRequireSni(bool bd) { requireSni = bd; }
    public bool GetRequireSni() { return requireSni; }
    public bool GetRequireClientCert()
    {
      return requireClientCert;
    }
    public void SetRequireClientCert(bool bd)
    {
      requireClientCert = bd;
    }
		/// <summary>
		/// NegotiateAsync, FlushAsync2 and CloseAsync3 each start their own state type with only
		/// the owner set.
		/// </summary>
		[AsyncStateMachine(typeof(NegotiateState))]
    public Task NegotiateAsync() { NegotiateState stateMachine = new NegotiateState(); stateMachine.builder = AsyncTaskMethodBuilder.Create(); stateMachine.owner = this; stateMachine.state = -1; stateMachine.builder.Start(ref stateMachine); return stateMachine.builder.Task; }
		[AsyncStateMachine(typeof(FlushState))]
    internal Task FlushAsync2() { FlushState stateMachine = new FlushState(); stateMachine.builder = AsyncTaskMethodBuilder.Create(); stateMachine.owner = this; stateMachine.state = -1; stateMachine.builder.Start(ref stateMachine); return stateMachine.builder.Task; }
		[AsyncStateMachine(typeof(CloseState))]
    internal Task CloseAsync3() { CloseState stateMachine = new CloseState(); stateMachine.builder = AsyncTaskMethodBuilder.Create(); stateMachine.owner = this; stateMachine.state = -1; stateMachine.builder.Start(ref stateMachine); return stateMachine.builder.Task; }
		/// <summary>
		/// bd travels into the state type as its mode field.
		/// </summary>
		[AsyncStateMachine(typeof(AsyncOperationState))]
    internal Task FlushBufferAsync(int bd) { AsyncOperationState stateMachine = new AsyncOperationState(); stateMachine.builder = AsyncTaskMethodBuilder.Create(); stateMachine.owner = this; stateMachine.mode = bd; stateMachine.state = -1; stateMachine.builder.Start(ref stateMachine); return stateMachine.builder.Task; }
    public virtual void SetLocalCertificate(CertificateContext bd)
    {
      localCertificate = bd;
    }
    public virtual CertificateContext GetLocalCertificate()
    {
      return localCertificate;
    }
    public CertificateContext GetCertificate() { return localCertificate; }
    public virtual CertificateContext GetSslCertificate() { return SslCertificate; }
    public int GetSslProvider()
    {
      return SslProvider;
    }
    public void SetSslProvider(int bd)
    {
      // An unchanged value returns before any validation. After that, value 1 is checked against
      // the static platform-API setting before the range test; for example, 5 fails with "Invalid
      // value" and 1 with the platform API off fails on compatibility.
      if (bd == SslProvider) return;
      if (!SessionBase.usePlatformSecurityApi && bd == 1) throw new SshException(202, "The value set for SSLProvider is not compatible with the value set for UseInternalSecurityAPI");
      if (bd < 0 || bd > 2) throw new SshException(202, "Invalid value for SSLProvider");
      SslProvider = bd;
    }
    /// <summary>
    /// null clears the certificate without checks. Otherwise the checks run in order (RP(), Sd(),
    /// then Sw() together with SI()), and the first failure throws, leaving the previous
    /// certificate in place.
    /// </summary>
    public virtual void SetSslCertificate(CertificateContext bd)
    {
      if (bd != null)
      {
        if (!bd.RP())
        {
          throw new SshException(223, "SSLCert must have a private key.");
        }
        if (bd.Sd())
        {
          throw new SshException(702, "PKCS11 certificates are not yet supported for this operation.");
        }
        // Rejected only when Sw() is false and SI() is also IntPtr.Zero; either one alone is
        // enough to pass.
        if (!bd.Sw() && bd.SI() == IntPtr.Zero)
        {
          throw new SshException(281, "SSLCert must have an X509 certificate.");
        }
      }
      SslCertificate = bd;
    }
		public void SetProviderName(string bd)
    {
      lock (this.syncObject)
      {
        ProviderName = StringUtil.y(bd);
      }
    }
    /// <summary>
    /// The "*" placeholder is reported as a fixed provider name, not returned as "*".
    /// </summary>
    public string GetProviderName()
    {
      if (ProviderName.Equals("*")) {
        return "Microsoft Unified Security Protocol Provider";
      }
      return ProviderName;
    }
    /// <summary>
    /// Holds syncObject and tests the names in order, stopping at the first match. "Internal" and
    /// any provider name change the static SessionBase.usePlatformSecurityApi, which every instance
    /// shares; "InternalThisInstance" only calls SetFlag(true) on this object.
    /// </summary>
    public void SetProviderOrInternal(string bd)
    {
      lock (this.syncObject)
      {
        if (StringUtil.Ao(bd, "Internal"))
        {
          SessionBase.usePlatformSecurityApi = false;
          return;
        }
        if (StringUtil.Ao(bd, "InternalThisInstance"))
        {
          SetFlag(true);
          return;
        }
        // Any other name turns the platform API back on for all instances before storing that
        // name.
        SessionBase.usePlatformSecurityApi = true;
        SetProviderName(bd);
      }
    }
    /// <summary>
    /// When RequiresSecureFallback() is true the answer is "Internal" whatever name is stored.
    /// </summary>
    public string GetProviderOrInternal()
    {
      if (RequiresSecureFallback())
        return "Internal";
      else
        return GetProviderName();
    }
    public void SetUseWindowsTrust(bool bd) { skipValidation = bd; }
    public bool GetUseWindowsTrust() { return skipValidation; }
    public virtual void OnSessionChanged(bool bd) { }
    public virtual bool SupportsRenegotiation() { return false; }
    public virtual CertificateContext GetDefaultCertificate() { return defaultCertificate; }
		/// <summary>
		/// Stored in the Port field, whose default is 40; no range check is made.
		/// </summary>
		public void SetSessionLifetime(int bd)
    {
      this.Port = bd;
    }
    public int GetSessionLifetime()
    {
      return this.Port;
    }
    public string GetHostFilter()
    {
      return HostFilter;
    }
    public void SetHostFilter(string bd)
    {
      HostFilter = bd;
    }
    /// <summary>
    /// Bit 2 of base.flags is set only when the value contains both bits of 12288: 4096 alone
    /// clears it, while 12288 or 16383 sets it. The new value is stored after the flag is updated.
    /// </summary>
    public void SetSecurityFlags(int bd)
    {
      if ((bd & 12288) == 12288)
      {
        base.flags = (System.Int16)(base.flags | 2);
      }
      else
      {
        base.flags = (System.Int16)(base.flags & ~2);
      }
      SecurityFlags = bd;
    }
    public int GetSecurityFlags()
    {
      return SecurityFlags;
    }
    public void SetMode(int bd) { mode = bd; }
    public int GetMode() { return mode; }
		/// <summary>
		/// Any exception from the native library check, including a failure to load it, becomes
		/// false.
		/// </summary>
		public static bool IsMacProxyAvailable()
    {
      try
      {
        return nsoftware.Sys.Internal.Public.CFLib.IsCFAvailable();
      }
      catch (Exception)
      {
      }
      return false;
    }
    /// <summary>
    /// Exceptions are swallowed, so on failure be and bl keep whatever the caller passed in.
    /// </summary>
    public static void GetMacProxy(string bd, ref string be, ref int bl)
    {
      try
      {
        nsoftware.Sys.Internal.Public.CFLib.GetMacProxy(bd, ref be, ref bl);
      }
      catch (Exception)
      {
      }
    }
		public static bool ParseAddress(string bd, ref uint be) { return WindowsVersion.u(bd, ref be); }
    public void SetAuthenticator(CertificateCache bd) { authenticator = bd; }
		/// <summary>
		/// Stricter than the other setters: only state 0 is accepted, and state 3 also throws 211.
		/// </summary>
		public virtual void SetSocket(Socket bd)
		{
			lock (this.syncObject)
			{
				if (this.state != 0)
				{
					string bm = "Action impossible in control's present state.";
					throw new SshException(211, bm);
				}
				Transport.M((object)bd);
			}
		}
		/// <summary>
		/// Starts SendStateMachine and returns its task.
		/// </summary>
		[AsyncStateMachine(typeof(SendStateMachine))]
    public virtual Task ShutdownAsync() { SendStateMachine stateMachine = new SendStateMachine(); stateMachine.builder = AsyncTaskMethodBuilder.Create(); stateMachine.owner = this; stateMachine.state = -1; stateMachine.builder.Start(ref stateMachine); return stateMachine.builder.Task; }
		/// <summary>
		/// bd is stored as commandText and be as code before the state type starts.
		/// </summary>
		[AsyncStateMachine(typeof(CommandStateMachine))]
    public virtual Task ConnectToAsync(string bd, int be) { CommandStateMachine stateMachine = new CommandStateMachine(); stateMachine.builder = AsyncTaskMethodBuilder.Create(); stateMachine.owner = this; stateMachine.commandText = bd; stateMachine.code = be; stateMachine.state = -1; stateMachine.builder.Start(ref stateMachine); return stateMachine.builder.Task; }
		[AsyncStateMachine(typeof(DisconnectState))]
    public virtual Task DisconnectAsync() { DisconnectState stateMachine = new DisconnectState(); stateMachine.builder = AsyncTaskMethodBuilder.Create(); stateMachine.owner = this; stateMachine.state = -1; stateMachine.builder.Start(ref stateMachine); return stateMachine.builder.Task; }
		/// <summary>
		/// ReadStringAsync, ReadRecordAsync and ReadSizedStringAsync each return the string their
		/// state type produces; the size argument travels as charCode.
		/// </summary>
		[AsyncStateMachine(typeof(ReadLineStateMachine))]
    public Task<string> ReadStringAsync() { ReadLineStateMachine stateMachine = new ReadLineStateMachine(); stateMachine.builder = AsyncTaskMethodBuilder<string>.Create(); stateMachine.owner = this; stateMachine.state = -1; stateMachine.builder.Start(ref stateMachine); return stateMachine.builder.Task; }
		[AsyncStateMachine(typeof(ReadRecordState))]
    internal Task<string> ReadRecordAsync() { ReadRecordState stateMachine = new ReadRecordState(); stateMachine.builder = AsyncTaskMethodBuilder<string>.Create(); stateMachine.owner = this; stateMachine.state = -1; stateMachine.builder.Start(ref stateMachine); return stateMachine.builder.Task; }
		[AsyncStateMachine(typeof(FetchStringStateMachine))]
    internal Task<string> ReadSizedStringAsync(int bd) { FetchStringStateMachine stateMachine = new FetchStringStateMachine(); stateMachine.builder = AsyncTaskMethodBuilder<string>.Create(); stateMachine.owner = this; stateMachine.charCode = bd; stateMachine.state = -1; stateMachine.builder.Start(ref stateMachine); return stateMachine.builder.Task; }
		/// <summary>
		/// requestMode goes in as mode and bd as text.
		/// </summary>
		[AsyncStateMachine(typeof(ConnectAsyncStateMachine))]
    internal Task<string> SendRequestAsync(int requestMode, string bd) { ConnectAsyncStateMachine stateMachine = new ConnectAsyncStateMachine(); stateMachine.builder = AsyncTaskMethodBuilder<string>.Create(); stateMachine.owner = this; stateMachine.mode = requestMode; stateMachine.text = bd; stateMachine.state = -1; stateMachine.builder.Start(ref stateMachine); return stateMachine.builder.Task; }
		/// <summary>
		/// WriteAsync, SendAsync, WriteBufferAsync, SendStringAsync and SendLineAsync only store
		/// their arguments and start their state types. WriteBufferAsync passes offset and count
		/// through without checking them here.
		/// </summary>
		[AsyncStateMachine(typeof(SendBytesStateMachine))]
    public virtual Task WriteAsync(byte[] bd) { SendBytesStateMachine stateMachine = new SendBytesStateMachine(); stateMachine.builder = AsyncTaskMethodBuilder.Create(); stateMachine.owner = this; stateMachine.data = bd; stateMachine.state = -1; stateMachine.builder.Start(ref stateMachine); return stateMachine.builder.Task; }
		[AsyncStateMachine(typeof(WriteBytesState))]
    public virtual Task SendAsync(byte[] bd) { WriteBytesState stateMachine = new WriteBytesState(); stateMachine.builder = AsyncTaskMethodBuilder.Create(); stateMachine.owner = this; stateMachine.data = bd; stateMachine.state = -1; stateMachine.builder.Start(ref stateMachine); return stateMachine.builder.Task; }
		[AsyncStateMachine(typeof(WriteBufferState))]
    public virtual Task WriteBufferAsync(byte[] bd, int be, int bl) { WriteBufferState stateMachine = new WriteBufferState(); stateMachine.builder = AsyncTaskMethodBuilder.Create(); stateMachine.owner = this; stateMachine.data = bd; stateMachine.offset = be; stateMachine.count = bl; stateMachine.state = -1; stateMachine.builder.Start(ref stateMachine); return stateMachine.builder.Task; }
		[AsyncStateMachine(typeof(SendStringState))]
    public virtual Task SendStringAsync(string bd) { SendStringState stateMachine = new SendStringState(); stateMachine.builder = AsyncTaskMethodBuilder.Create(); stateMachine.owner = this; stateMachine.text = bd; stateMachine.state = -1; stateMachine.builder.Start(ref stateMachine); return stateMachine.builder.Task; }
		[AsyncStateMachine(typeof(SendLineState))]
    public Task SendLineAsync(string bd) { SendLineState stateMachine = new SendLineState(); stateMachine.builder = AsyncTaskMethodBuilder.Create(); stateMachine.owner = this; stateMachine.text = bd; stateMachine.state = -1; stateMachine.builder.Start(ref stateMachine); return stateMachine.builder.Task; }
    public virtual FirewallSettings GetOptions()
    {
      return options;
    }
    /// <summary>
    /// Allowed in states 0 and 3. A non-null value is cloned, so later changes by the caller do not
    /// reach this object, and the stored copy is marked not connected.
    /// </summary>
    public virtual void SetOptions(FirewallSettings bd)
    {
      lock (this.syncObject)
      {
        if (this.state == 0 || this.state == 3)
        {
          if (bd != null)
          {
            try
            {
              options = (FirewallSettings)bd.Clone();
            }
            catch (Exception)
            {
              // If Clone throws, the caller's own object is kept, and the SetConnected(false)
              // below then changes that shared object.
              options = bd;
            }
            options.SetConnected(false);
          }
          else
          {
            // null is accepted, so GetOptions can return null afterwards.
            options = null;
          }
        }
        else
        {
          string bm = "Action impossible in control's present state.";
          throw new SshException(211, bm);
        }
      }
    }
    public byte[] GetCustomData() { return customData; }
    /// <summary>
    /// null resets to the shared empty array whatever be and bl are. Otherwise bl bytes starting at
    /// be are copied; for example, 10 bytes with be=2 and bl=5 keep bytes 2 to 6. A range past the
    /// end makes Array.Copy throw before customData changes, though the new array has already been
    /// assigned.
    /// </summary>
    public void SetCustomDataRange(byte[] bd, int be, int bl)
    {
      lock (this.syncObject)
      {
        if (this.state == 0 || this.state == 3)
        {
          if (bd == null)
          {
            customData = SessionBase.emptyBytes;
          }
          else
          {
            customData = new Byte[bl];
            Array.Copy(bd, be, customData, 0, bl);
          }
        }
        else
        {
          string bm = "Action impossible in control's present state.";
          throw new SshException(211, bm);
        }
      }
    }
    /// <summary>
    /// Passes the whole array, or length 0 for null, which the range method turns into the empty
    /// array.
    /// </summary>
    public void SetCustomData(byte[] bd) { SetCustomDataRange(bd, 0, bd == null ? 0 : bd.Length); }
    /// <summary>
    /// LocalHostName keeps the value as given, while the transport receives it after StringUtil.y.
    /// </summary>
    public virtual void SetLocalHost(string bd)
    {
      lock (this.syncObject)
      {
        if (this.state == 0 || this.state == 3)
        {
          LocalHostName = bd;
          Transport.L(StringUtil.y(bd));
        }
        else
        {
          string bm = "Cannot change the LocalHost at this time. A connection is in progress.";
          throw new SshException(107, bm);
        }
      }
    }
    /// <summary>
    /// While in state 2 a non-empty LocalHostName wins; otherwise the transport's value is
    /// returned.
    /// </summary>
    public virtual string GetLocalHost()
    {
      lock (this.syncObject)
      {
        return (this.state == 2 && LocalHostName.Length > 0) ? LocalHostName : Transport.b();
      }
    }
    /// <summary>
    /// Only the transport is updated; LocalPortNumber is not touched here.
    /// </summary>
    public virtual void SetLocalPort(int bd)
    {
      lock (this.syncObject)
      {
        if (this.state == 0 || this.state == 3)
        {
          Transport.f(bd);
        }
        else
        {
          string bm = "Cannot change the LocalPort at this time. A connection is in progress.";
          throw new SshException(106, bm);
        }
      }
    }
    /// <summary>
    /// While in state 2 a non-zero LocalPortNumber wins; otherwise the transport's value is
    /// returned.
    /// </summary>
    public virtual int GetLocalPort()
    {
      lock (this.syncObject)
      {
        return (this.state == 2 && LocalPortNumber != 0) ? LocalPortNumber : Transport.D();
      }
    }
    /// <summary>
    /// Stores the value after StringUtil.y, and only in states 0 and 3; otherwise throws 101.
    /// </summary>
    public virtual void SetRemoteHost(string bd)
    { lock (this.syncObject) { if(this.state == 0 || this.state == 3) { host = StringUtil.y(bd); } else { string bm = "Cannot change the RemoteHost at this time. A connection is in progress."; throw new SshException(101, bm); } } }
    public virtual string GetRemoteHost()
    { return host; }
    /// <summary>
    /// A missing transport or any exception from it gives an empty string instead of an error.
    /// </summary>
    public string GetRemoteAddress() { try { if (Transport != null) { return Transport.y(); } } catch (Exception) { } return ""; }
    /// <summary>
    /// Only in states 0 and 3; otherwise throws 100 and keeps the old port.
    /// </summary>
    public void SetRemotePort(int bd)
    { lock (this.syncObject) { if(this.state == 0 || this.state == 3) { remotePort = bd; } else { string bm = "Cannot change the RemotePort at this time. A connection is in progress."; throw new SshException(100, bm); } } }
    public virtual int GetRemotePort()
    { return remotePort; }
    /// <summary>
    /// Runs the base reset first, then clears InternalLevel, which the base does not touch.
    /// </summary>
    internal override void ResetInternalState()
    { base.ResetInternalState(); InternalLevel = 0; }
		/// <summary>
		/// The flag is stored as connecting before ConnectOrReconnectStateMachine starts.
		/// </summary>
		[AsyncStateMachine(typeof(ConnectOrReconnectStateMachine))]
    public virtual Task SetSecureAsync(bool bd) { ConnectOrReconnectStateMachine stateMachine = new ConnectOrReconnectStateMachine(); stateMachine.builder = AsyncTaskMethodBuilder.Create(); stateMachine.owner = this; stateMachine.connecting = bd; stateMachine.state = -1; stateMachine.builder.Start(ref stateMachine); return stateMachine.builder.Task; }
		/// <summary>
		/// Dispose2 calls this with (false, false); bd travels as IncludeBuffer, and this state
		/// type uses capitalised field names.
		/// </summary>
		[AsyncStateMachine(typeof(ConnectCoreState))]
    internal virtual Task DoConnectAsync(bool forceRetry, bool bd) { ConnectCoreState stateMachine = new ConnectCoreState(); stateMachine.Builder = AsyncTaskMethodBuilder.Create(); stateMachine.Owner = this; stateMachine.ForceRetry = forceRetry; stateMachine.IncludeBuffer = bd; stateMachine.State = -1; stateMachine.Builder.Start(ref stateMachine); return stateMachine.Builder.Task; }
	}
}
