/*
 * Wraps an SSH engine object as a designer-friendly component that opens a connection to an SSH
 * server and asks it to forward remote ports back to this side. Properties pass their values
 * straight to the engine, and methods such as SSHLogon, RequestForwarding and SendChannelData call
 * the engine after a license check. The engine calls back into the public Fire methods through
 * IChannelEvents and ISshEvents2. Each Fire method builds an event-args object and raises the
 * matching event, either directly or through the InvokeThrough context via InvokeEvent. Where the
 * engine passes a one-element array, the Fire method copies the handler's answer back into it.
 * License checks run in the constructor and through RTKCheck at the start of the public methods,
 * but not in property accessors.
 */
using System;
using System.ComponentModel;
using System.Threading;
using nsoftware.RaldaRix;
using SftpClient;
namespace nsoftware.RaldaRix {
  /// <summary>
  /// OnSSHStatus is the event a designer opens when the component is double-clicked. The
  /// LicenseProvider type is the one LicenseManager.Validate consults in the constructor.
  /// </summary>
  [DefaultEvent("OnSSHStatus")]
  [LicenseProvider(typeof(SSHReverseTunnelExtraValues))]
  public class SSHReverseTunnel : Component, IChannelEvents, ISshEvents2 {
    /// <summary>
    /// Key passed to LicenseManager.LockContext and UnlockContext while the license context is
    /// swapped in the constructor. Because it is static, every instance locks and unlocks with the
    /// same key.
    /// </summary>
    static readonly Object licenseManagerLock = new Object();
    /// <summary>
    /// Returned by GetHttpContext when non-null. When it is null, GetHttpContextBase decides the
    /// result.
    /// </summary>
    static Object httpCtx = null;

    /// <summary>
    /// Engine that does all protocol work. It is created once in the constructor, and every
    /// property, method and Fire helper in this class reads or writes through it.
    /// </summary>
    private SftpClient.SSHEngine obj;
    /// <summary>
    /// Created before the engine and handed to it. InvokeEvent also uses it as its lock and wait
    /// object, so the engine and the event marshalling share one monitor.
    /// </summary>
    private Object syncObj;
    /// <summary>
    /// Runtime license key. It is set by the constructor argument or the RuntimeLicense setter,
    /// filled lazily by the RuntimeLicense getter, and passed to verification, to the LicenseInfo
    /// query and to the FIPS check in Config.
    /// </summary>
    private string rtk;
    /// <summary>
    /// License object returned by the plain LicenseManager.Validate path. It stays null on the
    /// other two constructor paths, and MyDispose disposes and clears it.
    /// </summary>
    private System.ComponentModel.License lob;

    /// <summary>
    /// Any exception from the lookup becomes null, so a failure here sends the constructor down the
    /// plain Validate path instead of the swapped-context path.
    /// </summary>
    static Object GetHttpContext() {
      try {
        return httpCtx ?? GetHttpContextBase();
      } catch {        return null;      }
    }

    /// <summary>
    /// Returns null, so GetHttpContext is non-null only when httpCtx has been assigned.
    /// </summary>
    static Object GetHttpContextBase() {
      return null;    }
    
    
    #region Constructors
    /// <summary>
    /// Each of these three constructors chains to the two-argument one. A null rtk means the
    /// license comes from LicenseManager rather than from a key.
    /// </summary>
    public SSHReverseTunnel() : this((IContainer) null, null) { }

    /// <summary>
    /// Supplying a key here makes the constructor verify it at once through RTKCheck.
    /// </summary>
    public SSHReverseTunnel(String rtk) : this((IContainer)null, rtk) { }

    /// <summary>
    /// Used by the designer, which passes its container so that disposal follows the form's
    /// lifetime.
    /// </summary>
    public SSHReverseTunnel(IContainer container) : this(container, null) { }

    /// <summary>
    /// Becomes true only after VerifyRuntimeLicense returns without throwing. From then on RTKCheck
    /// skips verification for this instance, even if rtk is changed later.
    /// </summary>
    bool rtk_pass = false;
    /// <summary>
    /// Steps run in a fixed order. First the component joins the container, then the engine is
    /// created and given its defaults, then the license is validated by one of three paths: an
    /// explicit key checked by RTKCheck, a temporary RuntimeLicenseContext2 when an HTTP context
    /// exists at runtime, or a plain LicenseManager.Validate whose License is kept in lob.
    /// </summary>
    public SSHReverseTunnel(IContainer container, String rtk) {
      // Once added, disposing the container calls Dispose(true) on this component, which in turn
      // disposes the engine through MyDispose.
      if (container != null)
        container.Add(this);

      try
      {
        // Must exist before the engine is constructed, because the engine receives it as its
        // synchronization object.
        this.syncObj = new Object();
        // Passing this makes the component the engine's callback target, so engine activity
        // reaches the Fire methods below.
        obj = new SftpClient.SSHEngine(this, this.syncObj);
        obj.SetProductName("RaldaRix");
        obj.SetBuildNumber("9045");

	
        // LocalPort 0, the compression and encryption lists, empty host, password and user, port
        // 22 and timeout 60 equal the DefaultValue attributes on the matching properties. A
        // designer therefore treats them as unchanged and does not serialize them. If one side is
        // edited, edit the other to match.
        obj.SetLocalPort(0);
        // The raw value 2 is stored as an int, and the SSHAuthMode getter later casts it to
        // SSHReverseTunnelSSHAuthModes.
        obj.SetUserAuthMode(2);
        obj.SetCompressionAlgorithms("none,zlib");
        obj.SetEncryptionAlgorithms("aes256-ctr,aes192-ctr,aes128-ctr,3des-ctr,arcfour256,arcfour128,arcfour,aes256-gcm@openssh.com,aes128-gcm@openssh.com,chacha20-poly1305@openssh.com");
        obj.SetSshHost("");
        obj.SetPassword("");
        obj.SetSshPort(22);
        obj.SetUser("");
        obj.SetTimeoutUnits(60);
        

      }
      catch (EngineException ie)
      {
      }

      // An explicit key takes priority over both LicenseManager paths. RTKCheck verifies it
      // immediately instead of waiting for the first method call.
      if (rtk != null) {
        this.rtk = rtk;
        RTKCheck();
      }
      else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
        // CurrentContext is process-wide. Locking on the LicenseManager type stops two instances
        // of this class from swapping it at the same time.
        lock (typeof(LicenseManager)) {
          LicenseContext context = LicenseManager.CurrentContext;
          try {
            // LockContext stops other code from replacing CurrentContext until UnlockContext runs.
            // Exceptions from Validate are swallowed on this path, and its License is not stored,
            // so lob stays null.
            LicenseManager.CurrentContext = new RuntimeLicenseContext2();
            LicenseManager.LockContext(licenseManagerLock);
            LicenseManager.Validate(typeof(SSHReverseTunnel), this);
          }
          catch (Exception) {
          }
          finally {
            // Unlocking must come before restoring the saved context, because LicenseManager
            // refuses to change CurrentContext while it is locked. Both steps sit in finally, so
            // they run even when Validate throws.
            LicenseManager.UnlockContext(licenseManagerLock);
            LicenseManager.CurrentContext = context;
          }
        }
      }
      else {
        // LicenseManager.Validate throws LicenseException when no valid license is found, so
        // construction fails here. On success, the returned License is kept for disposal.
        this.lob = LicenseManager.Validate(typeof(SSHReverseTunnel), this);
      }
    }
    #endregion Constructors

    #region Properties
    /// <summary>
    /// Information about the component. Click to visit the product web page.
    /// </summary>
    [Description("Information about the component. Click to visit the product web page.")]
    [Editor(typeof(AboutSSHReverseTunnelTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
    [ParenthesizePropertyName(true)]
    [DefaultValue("RaldaRix 2024 - www.nsoftware.com")]
    public string About {
      // Returns fixed text whatever was assigned. The empty setter lets designers and serializers
      // write the property without effect.
      get { return "RaldaRix 2024 [Build 9045]"; }
      set { } 
    }

    /// <summary>
    /// Runtime license key (derived automatically from the development license). 
    /// </summary>
    [Description("Runtime license key (derived automatically from the development license).")]
    [Browsable(false)]
    [DefaultValue("")]
    [Category("SSHReverseTunnel")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public string RuntimeLicense {
      // Returns the stored key when it is non-empty. Otherwise it asks LicenseHelper to derive
      // one, using the same 19 that every LicenseHelper call in this class passes. Any exception
      // leaves rtk as it was, and a null result is reported as "".
      get {
        if (rtk != null && rtk.Length > 0) return rtk;
        try {
          // Receives a value by ref that is not read afterwards.
          int s = 0;
          rtk = SftpClient.LicenseHelper.GetRuntimeLicense(19, typeof(SSHReverseTunnel), ref s);
        }
        catch (Exception ex) {
        }        
        return rtk ?? "";
      }
      // Null or empty values leave the key unchanged. For "-", the first check stores it and the
      // second check clears it to null, so the next getter call derives a key again. For example,
      // value "-" gives rtk = "-" and then rtk = null.
      set {
        if (((value != null) && (value.Length > 0))) { 
          this.rtk = value;
        }
        if (value == "-")
          this.rtk = null;
      }
    }

    #endregion


    #region Private_Methods
    /// <summary>
    /// Verifies the current rtk on each call until one verification succeeds; after that it returns
    /// at once. If verification throws, rtk_pass stays false and the exception reaches the caller
    /// of the public method.
    /// </summary>
    void RTKCheck() {
      if (!rtk_pass) {
        SftpClient.LicenseHelper.VerifyRuntimeLicense(19, typeof(SSHReverseTunnel), rtk);
        rtk_pass = true;
      }
    }

    
    /// <summary>
    /// Disposes the license first and then the engine. lob is set to null so a second call skips
    /// it, but obj keeps its reference, so a second call disposes the engine again.
    /// </summary>
    private void MyDispose() {
      if (lob != null) {
        lob.Dispose();
        lob = null;
      }
      if (obj != null)
        obj.Dispose();
    }

    /// <summary>
    /// The finally block makes sure base.Dispose still runs, removing the component from its
    /// container and raising Disposed, even when engine disposal throws.
    /// </summary>
    protected override void Dispose(bool disposing) {
      try {
        this.MyDispose();
      }
      finally {
        base.Dispose(disposing);
      }
    }    
    
    #endregion
    #region Events
    #region OnConnected
    /// <summary>
    /// Each event below follows the same pattern: a handler delegate, a public event, and a Fire
    /// method that the engine calls.
    /// </summary>
    public delegate void OnConnectedHandler(object sender, SSHReverseTunnelConnectedEventArgs e);

    /// <summary>
    /// Fired immediately after a connection completes (or fails).
    /// </summary>
    [Description("Fired immediately after a connection completes (or fails).")]
    public event OnConnectedHandler OnConnected;

    /// <summary>
    /// Fire methods are public so the engine can call them, but hidden from IntelliSense. Each one
    /// does nothing when no handler is attached, copies the engine's charset into the args, raises
    /// the event, and turns any handler exception into an EngineException with code -1.
    /// </summary>
    [EditorBrowsable (EditorBrowsableState.Never)]
    public void FireConnected(int statusCode, string description) {
      if (OnConnected != null) {
        SSHReverseTunnelConnectedEventArgs e = new SSHReverseTunnelConnectedEventArgs();
        e.Charset = obj.GetCharset();
        e._StatusCode = statusCode;
        e._Description = description;

          try {
            // The marshalled path is used only when a context is set and the current thread is on
            // a different context. InvokeEvent waits for the posted callback, so posting from the
            // context's own thread would make it wait on itself. The single & evaluates both
            // operands, and the result is the same as with &&.
            if (this.invoker != null & !object.ReferenceEquals(invoker, SynchronizationContext.Current)) {
              InvokeEvent(OnConnected, e);
            }
            else
              OnConnected(this, e);          
          }
          catch (Exception ex) {
            // OnError is raised through ReportEventError first, and then the engine receives the
            // wrapped exception through SetError.
            EngineException ce = new EngineException(ex, -1, "An unhandled error occurred in the Connected event handler: " + ex.Message);
            ReportEventError(ce);
            obj.SetError(ce);
          }      
      }
    }
    #endregion Connected

    #region OnConnectionStatus
    public delegate void OnConnectionStatusHandler(object sender, SSHReverseTunnelConnectionStatusEventArgs e);

    /// <summary>
    /// Fired to indicate changes in the connection state.
    /// </summary>
    [Description("Fired to indicate changes in the connection state.")]
    public event OnConnectionStatusHandler OnConnectionStatus;

    /// <summary>
    /// Carries the connection event text, status code and description unchanged from the engine.
    /// Dispatch and error handling are the same as in FireConnected.
    /// </summary>
    [EditorBrowsable (EditorBrowsableState.Never)]
    public void FireConnectionStatus(string connectionEvent, int statusCode, string description) {
      if (OnConnectionStatus != null) {
        SSHReverseTunnelConnectionStatusEventArgs e = new SSHReverseTunnelConnectionStatusEventArgs();
        e.Charset = obj.GetCharset();
        e._ConnectionEvent = connectionEvent;
        e._StatusCode = statusCode;
        e._Description = description;

          try {
            if (this.invoker != null & !object.ReferenceEquals(invoker, SynchronizationContext.Current)) {
              InvokeEvent(OnConnectionStatus, e);
            }
            else
              OnConnectionStatus(this, e);          
          }
          catch (Exception ex) {
            // Handler failures take the same route as in FireConnected: OnError first, then the
            // engine's SetError.
            EngineException ce = new EngineException(ex, -1, "An unhandled error occurred in the ConnectionStatus event handler: " + ex.Message);
            ReportEventError(ce);
            obj.SetError(ce);
          }      
      }
    }
    #endregion ConnectionStatus

    #region OnDisconnected
    public delegate void OnDisconnectedHandler(object sender, SSHReverseTunnelDisconnectedEventArgs e);

    /// <summary>
    /// Fired when a connection is closed.
    /// </summary>
    [Description("Fired when a connection is closed.")]
    public event OnDisconnectedHandler OnDisconnected;

    /// <summary>
    /// Raised with the engine's status code and description when a connection closes. Subscribers
    /// see the same args fields as in FireConnected.
    /// </summary>
    [EditorBrowsable (EditorBrowsableState.Never)]
    public void FireDisconnected(int statusCode, string description) {
      if (OnDisconnected != null) {
        SSHReverseTunnelDisconnectedEventArgs e = new SSHReverseTunnelDisconnectedEventArgs();
        e.Charset = obj.GetCharset();
        e._StatusCode = statusCode;
        e._Description = description;

          try {
            if (this.invoker != null & !object.ReferenceEquals(invoker, SynchronizationContext.Current)) {
              InvokeEvent(OnDisconnected, e);
            }
            else
              OnDisconnected(this, e);          
          }
          catch (Exception ex) {
            // A throwing Disconnected handler is reported through OnError before the engine
            // receives the error.
            EngineException ce = new EngineException(ex, -1, "An unhandled error occurred in the Disconnected event handler: " + ex.Message);
            ReportEventError(ce);
            obj.SetError(ce);
          }      
      }
    }
    #endregion Disconnected

    #region OnError
    public delegate void OnErrorHandler(object sender, SSHReverseTunnelErrorEventArgs e);

    /// <summary>
    /// Fired when information is available about errors during data delivery.
    /// </summary>
    [Description("Fired when information is available about errors during data delivery.")]
    public event OnErrorHandler OnError;

    /// <summary>
    /// Unlike the other Fire methods, a failing handler here is not passed to ReportEventError. An
    /// exception thrown by an OnError handler therefore goes only to the engine and does not raise
    /// OnError again.
    /// </summary>
    [EditorBrowsable (EditorBrowsableState.Never)]
    public void FireError(int errorCode, string description) {
      if (OnError != null) {
        SSHReverseTunnelErrorEventArgs e = new SSHReverseTunnelErrorEventArgs();
        e.Charset = obj.GetCharset();
        e._ErrorCode = errorCode;
        e._Description = description;

          try {
            if (this.invoker != null & !object.ReferenceEquals(invoker, SynchronizationContext.Current)) {
              InvokeEvent(OnError, e);
            }
            else
              OnError(this, e);          
          }
          catch (Exception ex) {
            // Only the engine learns of the failure, because there is no ReportEventError call.
            EngineException ce = new EngineException(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
            obj.SetError(ce);
          }      
      }
    }
    #endregion Error

    #region OnLog
    public delegate void OnLogHandler(object sender, SSHReverseTunnelLogEventArgs e);

    /// <summary>
    /// Fired once for each log message.
    /// </summary>
    [Description("Fired once for each log message.")]
    public event OnLogHandler OnLog;

    /// <summary>
    /// Log level, message and log type are passed through unchanged. With no handler attached, log
    /// messages are dropped here.
    /// </summary>
    [EditorBrowsable (EditorBrowsableState.Never)]
    public void FireLog(int logLevel, string message, string logType) {
      if (OnLog != null) {
        SSHReverseTunnelLogEventArgs e = new SSHReverseTunnelLogEventArgs();
        e.Charset = obj.GetCharset();
        e._LogLevel = logLevel;
        e._Message = message;
        e._LogType = logType;

          try {
            if (this.invoker != null & !object.ReferenceEquals(invoker, SynchronizationContext.Current)) {
              InvokeEvent(OnLog, e);
            }
            else
              OnLog(this, e);          
          }
          catch (Exception ex) {
            EngineException ce = new EngineException(ex, -1, "An unhandled error occurred in the Log event handler: " + ex.Message);
            ReportEventError(ce);
            obj.SetError(ce);
          }      
      }
    }
    #endregion Log

    #region OnReconnectAttempt
    /// <summary>
    /// The retry parameters are only read by the handler. cancel[0] is the single value the engine
    /// reads back after the call.
    /// </summary>
    public delegate void OnReconnectAttemptHandler(object sender, SSHReverseTunnelReconnectAttemptEventArgs e);

    /// <summary>
    /// Fired when attempting to reconnect.
    /// </summary>
    [Description("Fired when attempting to reconnect.")]
    public event OnReconnectAttemptHandler OnReconnectAttempt;

    [EditorBrowsable (EditorBrowsableState.Never)]
    public void FireReconnectAttempt(string host, int port, int retryCount, int retriesRemaining, int maxRetryCount, int retryInterval, int retryType, int remoteListeningPort, bool[] cancel) {
      if (OnReconnectAttempt != null) {
        SSHReverseTunnelReconnectAttemptEventArgs e = new SSHReverseTunnelReconnectAttemptEventArgs();
        e.Charset = obj.GetCharset();
        e._Host = host;
        e._Port = port;
        e._RetryCount = retryCount;
        e._RetriesRemaining = retriesRemaining;
        e._MaxRetryCount = maxRetryCount;
        e._RetryInterval = retryInterval;
        e._RetryType = retryType;
        e._RemoteListeningPort = remoteListeningPort;
        // Copied from the engine's array so the handler starts from the engine's current choice.
        e._Cancel = cancel[0];

          try {
            if (this.invoker != null & !object.ReferenceEquals(invoker, SynchronizationContext.Current)) {
              InvokeEvent(OnReconnectAttempt, e);
            }
            else
              OnReconnectAttempt(this, e);          
          }
          catch (Exception ex) {
            EngineException ce = new EngineException(ex, -1, "An unhandled error occurred in the ReconnectAttempt event handler: " + ex.Message);
            ReportEventError(ce);
            obj.SetError(ce);
          }      

	  // Runs after the try/catch, so the engine gets whatever e._Cancel holds even when the
	  // handler threw. With no handler attached, cancel[0] keeps the value the engine supplied.
	  cancel[0] = e._Cancel;
      }
    }
    #endregion ReconnectAttempt

    #region OnSSHChannelClosed
    public delegate void OnSSHChannelClosedHandler(object sender, SSHReverseTunnelSSHChannelClosedEventArgs e);

    /// <summary>
    /// Fired when a channel is closed.
    /// </summary>
    [Description("Fired when a channel is closed.")]
    public event OnSSHChannelClosedHandler OnSSHChannelClosed;

    /// <summary>
    /// Receives only the channel id. Channel details are available through the Channels property.
    /// </summary>
    [EditorBrowsable (EditorBrowsableState.Never)]
    public void FireSSHChannelClosed(string channelId) {
      if (OnSSHChannelClosed != null) {
        SSHReverseTunnelSSHChannelClosedEventArgs e = new SSHReverseTunnelSSHChannelClosedEventArgs();
        e.Charset = obj.GetCharset();
        e._ChannelId = channelId;

          try {
            if (this.invoker != null & !object.ReferenceEquals(invoker, SynchronizationContext.Current)) {
              InvokeEvent(OnSSHChannelClosed, e);
            }
            else
              OnSSHChannelClosed(this, e);          
          }
          catch (Exception ex) {
            EngineException ce = new EngineException(ex, -1, "An unhandled error occurred in the SSHChannelClosed event handler: " + ex.Message);
            ReportEventError(ce);
            obj.SetError(ce);
          }      
      }
    }
    #endregion SSHChannelClosed

    #region OnSSHChannelData
    public delegate void OnSSHChannelDataHandler(object sender, SSHReverseTunnelSSHChannelDataEventArgs e);

    /// <summary>
    /// Fired when the SSHHost sends channel data to the client.
    /// </summary>
    [Description("Fired when the SSHHost sends channel data to the client.")]
    public event OnSSHChannelDataHandler OnSSHChannelData;

    /// <summary>
    /// The handler receives the engine's byte array itself, not a copy, so it should not keep the
    /// array or change it beyond the call.
    /// </summary>
    [EditorBrowsable (EditorBrowsableState.Never)]
    public void FireSSHChannelData(string channelId, byte[] channelData, bool channelDataEOLFound) {
      if (OnSSHChannelData != null) {
        SSHReverseTunnelSSHChannelDataEventArgs e = new SSHReverseTunnelSSHChannelDataEventArgs();
        e.Charset = obj.GetCharset();
        e._ChannelId = channelId;
        e._ChannelDataB = channelData;
        e._ChannelDataEOLFound = channelDataEOLFound;

          try {
            if (this.invoker != null & !object.ReferenceEquals(invoker, SynchronizationContext.Current)) {
              InvokeEvent(OnSSHChannelData, e);
            }
            else
              OnSSHChannelData(this, e);          
          }
          catch (Exception ex) {
            EngineException ce = new EngineException(ex, -1, "An unhandled error occurred in the SSHChannelData event handler: " + ex.Message);
            ReportEventError(ce);
            obj.SetError(ce);
          }      
      }
    }
    #endregion SSHChannelData

    #region OnSSHChannelEOF
    public delegate void OnSSHChannelEOFHandler(object sender, SSHReverseTunnelSSHChannelEOFEventArgs e);

    /// <summary>
    /// Fired when the remote peer signals the end of the data stream for the channel.
    /// </summary>
    [Description("Fired when the remote peer signals the end of the data stream for the channel.")]
    public event OnSSHChannelEOFHandler OnSSHChannelEOF;

    /// <summary>
    /// Raised when the peer ends its data stream on a channel. It uses the same dispatch as the
    /// other single-id channel events.
    /// </summary>
    [EditorBrowsable (EditorBrowsableState.Never)]
    public void FireSSHChannelEOF(string channelId) {
      if (OnSSHChannelEOF != null) {
        SSHReverseTunnelSSHChannelEOFEventArgs e = new SSHReverseTunnelSSHChannelEOFEventArgs();
        e.Charset = obj.GetCharset();
        e._ChannelId = channelId;

          try {
            if (this.invoker != null & !object.ReferenceEquals(invoker, SynchronizationContext.Current)) {
              InvokeEvent(OnSSHChannelEOF, e);
            }
            else
              OnSSHChannelEOF(this, e);          
          }
          catch (Exception ex) {
            EngineException ce = new EngineException(ex, -1, "An unhandled error occurred in the SSHChannelEOF event handler: " + ex.Message);
            ReportEventError(ce);
            obj.SetError(ce);
          }      
      }
    }
    #endregion SSHChannelEOF

    #region OnSSHChannelOpened
    public delegate void OnSSHChannelOpenedHandler(object sender, SSHReverseTunnelSSHChannelOpenedEventArgs e);

    /// <summary>
    /// Fired when a channel is successfully opened.
    /// </summary>
    [Description("Fired when a channel is successfully opened.")]
    public event OnSSHChannelOpenedHandler OnSSHChannelOpened;

    /// <summary>
    /// Signals a successful channel open by id. It uses the same dispatch and error routing as
    /// FireSSHChannelClosed.
    /// </summary>
    [EditorBrowsable (EditorBrowsableState.Never)]
    public void FireSSHChannelOpened(string channelId) {
      if (OnSSHChannelOpened != null) {
        SSHReverseTunnelSSHChannelOpenedEventArgs e = new SSHReverseTunnelSSHChannelOpenedEventArgs();
        e.Charset = obj.GetCharset();
        e._ChannelId = channelId;

          try {
            if (this.invoker != null & !object.ReferenceEquals(invoker, SynchronizationContext.Current)) {
              InvokeEvent(OnSSHChannelOpened, e);
            }
            else
              OnSSHChannelOpened(this, e);          
          }
          catch (Exception ex) {
            EngineException ce = new EngineException(ex, -1, "An unhandled error occurred in the SSHChannelOpened event handler: " + ex.Message);
            ReportEventError(ce);
            obj.SetError(ce);
          }      
      }
    }
    #endregion SSHChannelOpened

    #region OnSSHChannelOpenRequest
    public delegate void OnSSHChannelOpenRequestHandler(object sender, SSHReverseTunnelSSHChannelOpenRequestEventArgs e);

    /// <summary>
    /// Fired when the peer attempts to open a new channel.
    /// </summary>
    [Description("Fired when the peer attempts to open a new channel.")]
    public event OnSSHChannelOpenRequestHandler OnSSHChannelOpenRequest;

    /// <summary>
    /// Lets the handler accept or reject an incoming channel. accept[0] carries the engine's
    /// default in and the handler's decision out.
    /// </summary>
    [EditorBrowsable (EditorBrowsableState.Never)]
    public void FireSSHChannelOpenRequest(string channelId, string service, string connectedAddress, int connectedPort, string originAddress, int originPort, bool[] accept) {
      if (OnSSHChannelOpenRequest != null) {
        SSHReverseTunnelSSHChannelOpenRequestEventArgs e = new SSHReverseTunnelSSHChannelOpenRequestEventArgs();
        e.Charset = obj.GetCharset();
        e._ChannelId = channelId;
        e._Service = service;
        e._ConnectedAddress = connectedAddress;
        e._ConnectedPort = connectedPort;
        e._OriginAddress = originAddress;
        e._OriginPort = originPort;
        // The handler sees the engine's default as e._Accept, so leaving it unchanged keeps that
        // default.
        e._Accept = accept[0];

          try {
            if (this.invoker != null & !object.ReferenceEquals(invoker, SynchronizationContext.Current)) {
              InvokeEvent(OnSSHChannelOpenRequest, e);
            }
            else
              OnSSHChannelOpenRequest(this, e);          
          }
          catch (Exception ex) {
            EngineException ce = new EngineException(ex, -1, "An unhandled error occurred in the SSHChannelOpenRequest event handler: " + ex.Message);
            ReportEventError(ce);
            obj.SetError(ce);
          }      

	// Written back after the try/catch, so a throwing handler still returns whatever value
	// e._Accept held at the time. With no handler attached, the array is left untouched.
	accept[0] = e._Accept;
      }
    }
    #endregion SSHChannelOpenRequest

    #region OnSSHChannelReadyToSend
    public delegate void OnSSHChannelReadyToSendHandler(object sender, SSHReverseTunnelSSHChannelReadyToSendEventArgs e);

    /// <summary>
    /// Fired when the component is ready to send data.
    /// </summary>
    [Description("Fired when the component is ready to send data.")]
    public event OnSSHChannelReadyToSendHandler OnSSHChannelReadyToSend;

    /// <summary>
    /// Raised per channel id when the engine can accept more outgoing data. SendChannelData is the
    /// matching method.
    /// </summary>
    [EditorBrowsable (EditorBrowsableState.Never)]
    public void FireSSHChannelReadyToSend(string channelId) {
      if (OnSSHChannelReadyToSend != null) {
        SSHReverseTunnelSSHChannelReadyToSendEventArgs e = new SSHReverseTunnelSSHChannelReadyToSendEventArgs();
        e.Charset = obj.GetCharset();
        e._ChannelId = channelId;

          try {
            if (this.invoker != null & !object.ReferenceEquals(invoker, SynchronizationContext.Current)) {
              InvokeEvent(OnSSHChannelReadyToSend, e);
            }
            else
              OnSSHChannelReadyToSend(this, e);          
          }
          catch (Exception ex) {
            EngineException ce = new EngineException(ex, -1, "An unhandled error occurred in the SSHChannelReadyToSend event handler: " + ex.Message);
            ReportEventError(ce);
            obj.SetError(ce);
          }      
      }
    }
    #endregion SSHChannelReadyToSend

    #region OnSSHChannelRequest
    /// <summary>
    /// The raw request packet is passed by reference. success[0] returns the handler's verdict to
    /// the engine.
    /// </summary>
    public delegate void OnSSHChannelRequestHandler(object sender, SSHReverseTunnelSSHChannelRequestEventArgs e);

    /// <summary>
    /// Fired when the SSHHost sends a channel request to the client.
    /// </summary>
    [Description("Fired when the SSHHost sends a channel request to the client.")]
    public event OnSSHChannelRequestHandler OnSSHChannelRequest;

    [EditorBrowsable (EditorBrowsableState.Never)]
    public void FireSSHChannelRequest(string channelId, string requestType, byte[] packet, bool[] success) {
      if (OnSSHChannelRequest != null) {
        SSHReverseTunnelSSHChannelRequestEventArgs e = new SSHReverseTunnelSSHChannelRequestEventArgs();
        e.Charset = obj.GetCharset();
        e._ChannelId = channelId;
        e._RequestType = requestType;
        e._PacketB = packet;
        e._Success = success[0];

          try {
            if (this.invoker != null & !object.ReferenceEquals(invoker, SynchronizationContext.Current)) {
              InvokeEvent(OnSSHChannelRequest, e);
            }
            else
              OnSSHChannelRequest(this, e);          
          }
          catch (Exception ex) {
            EngineException ce = new EngineException(ex, -1, "An unhandled error occurred in the SSHChannelRequest event handler: " + ex.Message);
            ReportEventError(ce);
            obj.SetError(ce);
          }      

	// Copied back even when the handler threw. An untouched e._Success returns the engine's own
	// starting value.
	success[0] = e._Success;
      }
    }
    #endregion SSHChannelRequest

    #region OnSSHChannelRequested
    public delegate void OnSSHChannelRequestedHandler(object sender, SSHReverseTunnelSSHChannelRequestedEventArgs e);

    /// <summary>
    /// Fired if the SSHChannelRequest was successful; any further processing for the channel request should be done here.
    /// </summary>
    [Description("Fired if the SSHChannelRequest was successful; any further processing for the channel request should be done here.")]
    public event OnSSHChannelRequestedHandler OnSSHChannelRequested;

    /// <summary>
    /// Has no reply array, so nothing flows back to the engine from this event apart from errors
    /// through SetError.
    /// </summary>
    [EditorBrowsable (EditorBrowsableState.Never)]
    public void FireSSHChannelRequested(string channelId, string requestType, byte[] packet) {
      if (OnSSHChannelRequested != null) {
        SSHReverseTunnelSSHChannelRequestedEventArgs e = new SSHReverseTunnelSSHChannelRequestedEventArgs();
        e.Charset = obj.GetCharset();
        e._ChannelId = channelId;
        e._RequestType = requestType;
        e._PacketB = packet;

          try {
            if (this.invoker != null & !object.ReferenceEquals(invoker, SynchronizationContext.Current)) {
              InvokeEvent(OnSSHChannelRequested, e);
            }
            else
              OnSSHChannelRequested(this, e);          
          }
          catch (Exception ex) {
            EngineException ce = new EngineException(ex, -1, "An unhandled error occurred in the SSHChannelRequested event handler: " + ex.Message);
            ReportEventError(ce);
            obj.SetError(ce);
          }      
      }
    }
    #endregion SSHChannelRequested

    #region OnSSHCustomAuth
    public delegate void OnSSHCustomAuthHandler(object sender, SSHReverseTunnelSSHCustomAuthEventArgs e);

    /// <summary>
    /// Fired when the component is doing a custom authentication.
    /// </summary>
    [Description("Fired when the component is doing a custom authentication.")]
    public event OnSSHCustomAuthHandler OnSSHCustomAuth;

    /// <summary>
    /// The engine passes the packet as a one-element string array. The handler may replace
    /// e._Packet, and that replacement is what goes back.
    /// </summary>
    [EditorBrowsable (EditorBrowsableState.Never)]
    public void FireSSHCustomAuth(string[] packet) {
      if (OnSSHCustomAuth != null) {
        SSHReverseTunnelSSHCustomAuthEventArgs e = new SSHReverseTunnelSSHCustomAuthEventArgs();
        e.Charset = obj.GetCharset();
        e._Packet = packet[0];

          try {
            if (this.invoker != null & !object.ReferenceEquals(invoker, SynchronizationContext.Current)) {
              InvokeEvent(OnSSHCustomAuth, e);
            }
            else
              OnSSHCustomAuth(this, e);          
          }
          catch (Exception ex) {
            EngineException ce = new EngineException(ex, -1, "An unhandled error occurred in the SSHCustomAuth event handler: " + ex.Message);
            ReportEventError(ce);
            obj.SetError(ce);
          }      

	// Whatever string e._Packet holds after the handler replaces the engine's packet, including a
	// value set before a throw.
	packet[0] = e._Packet;
      }
    }
    #endregion SSHCustomAuth

    #region OnSSHKeyboardInteractive
    public delegate void OnSSHKeyboardInteractiveHandler(object sender, SSHReverseTunnelSSHKeyboardInteractiveEventArgs e);

    /// <summary>
    /// Fired when the component receives a request for user input from the server.
    /// </summary>
    [Description("Fired when the component receives a request for user input from the server.")]
    public event OnSSHKeyboardInteractiveHandler OnSSHKeyboardInteractive;

    /// <summary>
    /// Each call carries one prompt. The handler's reply travels back through response[0], and
    /// echoResponse is read-only information.
    /// </summary>
    [EditorBrowsable (EditorBrowsableState.Never)]
    public void FireSSHKeyboardInteractive(string name, string instructions, string prompt, string[] response, bool echoResponse) {
      if (OnSSHKeyboardInteractive != null) {
        SSHReverseTunnelSSHKeyboardInteractiveEventArgs e = new SSHReverseTunnelSSHKeyboardInteractiveEventArgs();
        e.Charset = obj.GetCharset();
        e._Name = name;
        e._Instructions = instructions;
        e._Prompt = prompt;
        e._Response = response[0];
        e._EchoResponse = echoResponse;

          try {
            if (this.invoker != null & !object.ReferenceEquals(invoker, SynchronizationContext.Current)) {
              InvokeEvent(OnSSHKeyboardInteractive, e);
            }
            else
              OnSSHKeyboardInteractive(this, e);          
          }
          catch (Exception ex) {
            EngineException ce = new EngineException(ex, -1, "An unhandled error occurred in the SSHKeyboardInteractive event handler: " + ex.Message);
            ReportEventError(ce);
            obj.SetError(ce);
          }      

	// Returns the handler's reply. If no handler is attached, response[0] keeps whatever the
	// engine placed there.
	response[0] = e._Response;
      }
    }
    #endregion SSHKeyboardInteractive

    #region OnSSHServerAuthentication
    public delegate void OnSSHServerAuthenticationHandler(object sender, SSHReverseTunnelSSHServerAuthenticationEventArgs e);

    /// <summary>
    /// Fired after the server presents its public key to the client.
    /// </summary>
    [Description("Fired after the server presents its public key to the client.")]
    public event OnSSHServerAuthenticationHandler OnSSHServerAuthentication;

    /// <summary>
    /// Receives the server's host key bytes, fingerprint, algorithm, certificate subject and
    /// issuer, and status. accept[0] carries the accept decision in both directions.
    /// </summary>
    [EditorBrowsable (EditorBrowsableState.Never)]
    public void FireSSHServerAuthentication(byte[] hostKey, string fingerprint, string keyAlgorithm, string certSubject, string certIssuer, string status, bool[] accept) {
      if (OnSSHServerAuthentication != null) {
        SSHReverseTunnelSSHServerAuthenticationEventArgs e = new SSHReverseTunnelSSHServerAuthenticationEventArgs();
        e.Charset = obj.GetCharset();
        e._HostKeyB = hostKey;
        e._Fingerprint = fingerprint;
        e._KeyAlgorithm = keyAlgorithm;
        e._CertSubject = certSubject;
        e._CertIssuer = certIssuer;
        e._Status = status;
        e._Accept = accept[0];

          try {
            if (this.invoker != null & !object.ReferenceEquals(invoker, SynchronizationContext.Current)) {
              InvokeEvent(OnSSHServerAuthentication, e);
            }
            else
              OnSSHServerAuthentication(this, e);          
          }
          catch (Exception ex) {
            EngineException ce = new EngineException(ex, -1, "An unhandled error occurred in the SSHServerAuthentication event handler: " + ex.Message);
            ReportEventError(ce);
            obj.SetError(ce);
          }      

	// Copied back after the try/catch. With no handler attached, the engine's initial accept[0]
	// stands unchanged.
	accept[0] = e._Accept;
      }
    }
    #endregion SSHServerAuthentication

    #region OnSSHStatus
    public delegate void OnSSHStatusHandler(object sender, SSHReverseTunnelSSHStatusEventArgs e);

    /// <summary>
    /// Fired to track the progress of the secure connection.
    /// </summary>
    [Description("Fired to track the progress of the secure connection.")]
    public event OnSSHStatusHandler OnSSHStatus;

    /// <summary>
    /// This is the designer's default event. It carries a single status message through the usual
    /// dispatch.
    /// </summary>
    [EditorBrowsable (EditorBrowsableState.Never)]
    public void FireSSHStatus(string message) {
      if (OnSSHStatus != null) {
        SSHReverseTunnelSSHStatusEventArgs e = new SSHReverseTunnelSSHStatusEventArgs();
        e.Charset = obj.GetCharset();
        e._Message = message;

          try {
            if (this.invoker != null & !object.ReferenceEquals(invoker, SynchronizationContext.Current)) {
              InvokeEvent(OnSSHStatus, e);
            }
            else
              OnSSHStatus(this, e);          
          }
          catch (Exception ex) {
            EngineException ce = new EngineException(ex, -1, "An unhandled error occurred in the SSHStatus event handler: " + ex.Message);
            ReportEventError(ce);
            obj.SetError(ce);
          }      
      }
    }
    #endregion SSHStatus

    #endregion Events
    #region Events Helpers

    /// <summary>
    /// Raises OnError directly on the current thread, without going through InvokeThrough. The args
    /// have no Charset set. Callers pass exceptions built with code -1, so ErrorCode is -1 here.
    /// </summary>
    void ReportEventError(EngineException ce) {
      if (OnError != null) {
        SSHReverseTunnelErrorEventArgs ee = new SSHReverseTunnelErrorEventArgs();
        ee._ErrorCode = ce.GetCode();
        ee._Description = ce.GetDescription();
        OnError(this, ee);
      }
    }

    /// <summary>
    /// Null by default, so events run on whatever thread the engine raises them. A non-null context
    /// sends them through InvokeEvent.
    /// </summary>
    [Description("If set to a valid Control, all event calls are synchronized through it.")]
    [DefaultValue((String)null)]
    [Browsable(true)]
    public System.Threading.SynchronizationContext InvokeThrough {
      get {
        return invoker;
      }
      set {
        invoker = value;
      }
    }
    SynchronizationContext invoker;
    /// <summary>
    /// Holds syncObj for the whole round trip, so at most one marshalled event per component is in
    /// flight. It posts the handler call to the invoker, polls in 10 ms steps until the callback's
    /// finally block sets finished, and then rethrows any handler error here. The calling Fire
    /// method's catch block then wraps it.
    /// </summary>
    private void InvokeEvent(Delegate onEventDelegate, object onEventArgs) {
      lock (this.syncObj) {
        // Set inside the posted callback's finally block, so it is set even if the handler throws
        // and the wait loop can end. A handler exception thrown on the target context is kept
        // and thrown again on this thread.
        bool finished = false;
        System.Exception error = null;
        invoker.Post(new SendOrPostCallback(delegate(object obj) {
          try {
            onEventDelegate.DynamicInvoke(new object[] { this, onEventArgs });
          } catch (System.Exception ex) {
            // DynamicInvoke wraps handler exceptions in TargetInvocationException. Unwrapping it
            // keeps the handler's own exception and message for the Fire method's error text.
            error = (ex is System.Reflection.TargetInvocationException && ex.InnerException != null) ? ex.InnerException : ex;
          } finally {
            finished = true;
          }
        }), null);
        while (!finished) {
          SftpClient.ThreadHelper.Wait(syncObj, 10);
        }
        if (error != null)
          throw error;
      }
    }
    #endregion Events Helpers
    #region SyncRoot

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [Description("Gets or sets an object that can be used to synchronize access to this component.")]
    public Object SyncRoot {
      // Forwards to the engine's sync root, which is separate from syncObj.
      get { return obj.GetSyncRoot(); }
      set { obj.SetSyncRoot(value); }
    }
    #endregion SyncRoot

    #region Channels Property

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Browsable(true)]
    [Description("A collection of currently open channels.")]
    [Category("SSHReverseTunnel")]
    public SSHRTChannelMap Channels {
      get {
        try {
          // Each read builds a new SSHRTChannelMap around the engine's current channels. Engine
          // failures are rethrown as RaldaRixException tagged with the component name, as in every
          // accessor below.
          return new SSHRTChannelMap(obj.GetChannels());
        }
        catch(EngineException ex) {
          throw new RaldaRixException(ex, "SSHReverseTunnel");
        }
      }
    }

    #endregion
    #region Connected Property

    [DefaultValue(false)]
    [Description("The component to be connected.")]
    [Category("SSHReverseTunnel")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [ReadOnly(true)]
    public Boolean Connected {
      // Read-only and hidden from designer serialization, so it is never saved to or restored from
      // design-time code.
      get {
        try {
          return obj.IsConnected();
        }
        catch(EngineException ex) {
          throw new RaldaRixException(ex, "SSHReverseTunnel");
        }
      }
    }

    #endregion
    #region Firewall Property

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Browsable(true)]
    [Description("A set of properties related to firewall access.")]
    [Category("SSHReverseTunnel")]
    public Firewall Firewall {
      get {
        try {
          // Wraps the engine's settings in a new Firewall on each read. A null from the engine
          // yields null.
          FirewallSettings2 aa = obj.GetFirewall();
          return aa != null ? new Firewall(aa) : null;
        }
        catch(EngineException ex) {
          throw new RaldaRixException(ex, "SSHReverseTunnel");
        }
      }
      set {
        try {
          // A null Firewall is passed to the engine as null. Otherwise the wrapped engine object
          // is unwrapped and handed over.
          obj.SetFirewall(value != null ? value.Unwrap() : null);
        }
        catch(EngineException ex) {
          throw new RaldaRixException(ex, "SSHReverseTunnel");
        }
      }
    }
    /// <summary>
    /// The designer serializes Firewall only while this returns true. Each check reads the property
    /// and so calls the engine.
    /// </summary>
    [EditorBrowsable (EditorBrowsableState.Never)]
    private bool ShouldSerializeFirewall() {
      return this.Firewall != null;
    }

    #endregion
    #region LocalHost Property

    /// <summary>
    /// Hidden from serialization, so a value set in the designer is not written to generated code.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(true)]
    [Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
    [DefaultValue("")]
    [Category("SSHReverseTunnel")]
    public String LocalHost {
      get {
        try {
          return obj.GetLocalHost();
        }
        catch(EngineException ex) {
          throw new RaldaRixException(ex, "SSHReverseTunnel");
        }
      }
      set {
        try {
          obj.SetLocalHost(value);
        }
        catch(EngineException ex) {
          throw new RaldaRixException(ex, "SSHReverseTunnel");
        }
      }
    }

    #endregion
    #region LocalPort Property

    /// <summary>
    /// The engine was set to 0 in the constructor, matching this DefaultValue.
    /// </summary>
    [DefaultValue(0)]
    [Description("The TCP port in the local host where the component binds.")]
    [Category("SSHReverseTunnel")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Browsable(true)]
    public Int32 LocalPort {
      get {
        try {
          return obj.GetLocalPort();
        }
        catch(EngineException ex) {
          throw new RaldaRixException(ex, "SSHReverseTunnel");
        }
      }
      set {
        try {
          obj.SetLocalPort(value);
        }
        catch(EngineException ex) {
          throw new RaldaRixException(ex, "SSHReverseTunnel");
        }
      }
    }

    #endregion
    #region SSHAcceptServerHostKey Property

    [Description("Instructs the component to accept the server host key that matches the supplied key.")]
    [Editor(typeof(CertificateUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Category("SSHReverseTunnel")]
    [Browsable(true)]
    public Certificate SSHAcceptServerHostKey {
      // Builds a new Certificate wrapper on each read, or returns null when the engine has no key
      // set.
      get {
        try {
          NativeCertificate aa  = obj.GetAcceptServerHostKey();
          return aa != null ? new Certificate(aa) : null;
        }
        catch(EngineException ex) {
          throw new RaldaRixException(ex, "SSHReverseTunnel");
        }
      }
      set {
        try {
          // Passing null clears the key in the engine. A certificate is unwrapped to its native
          // form first.
          obj.SetAcceptServerHostKey(value != null ? value.Unwrap() : null);
        }
        catch(EngineException ex) {
          throw new RaldaRixException(ex, "SSHReverseTunnel");
        }
      }
    }
    /// <summary>
    /// Serialized only when a host key is set. The check calls the engine through the getter.
    /// </summary>
    [EditorBrowsable (EditorBrowsableState.Never)]
    private bool ShouldSerializeSSHAcceptServerHostKey() {
      return SSHAcceptServerHostKey != null;
    }

    #endregion
    #region SSHAuthMode Property

    [DefaultValue(SSHReverseTunnelSSHAuthModes.amPassword)]
    [Description("The authentication method to be used with the component when calling SSHLogon .")]
    [Category("SSHReverseTunnel")]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public SSHReverseTunnelSSHAuthModes SSHAuthMode {
      get {
        try {
          // Engine ints are cast to the enum without a range check, so an undefined value shows up
          // as a numeric enum value.
          return (SSHReverseTunnelSSHAuthModes) obj.GetUserAuthMode();
        }
        catch(EngineException ex) {
          throw new RaldaRixException(ex, "SSHReverseTunnel");
        }
      }
      set {
        try {
          // The enum's underlying integer is forwarded unchanged.
          obj.SetUserAuthMode((int) value);
        }
        catch(EngineException ex) {
          throw new RaldaRixException(ex, "SSHReverseTunnel");
        }
      }
    }

    #endregion
    #region SSHCert Property

    [Description("A certificate to be used for authenticating the SSHUser .")]
    [Editor(typeof(CertificateUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Category("SSHReverseTunnel")]
    [Browsable(true)]
    public Certificate SSHCert {
      get {
        try {
          // Same pattern as SSHAcceptServerHostKey: a new wrapper on each read, and null when the
          // engine holds none.
          NativeCertificate aa = obj.GetSshCert();
          return aa != null ? new Certificate(aa) : null;
        }
        catch(EngineException ex) {
          throw new RaldaRixException(ex, "SSHReverseTunnel");
        }
      }
      set {
        try {
          // Null clears the engine's certificate. Otherwise the unwrapped native certificate is
          // stored.
          obj.SetSshCert(value != null ? value.Unwrap() : null);
        }
        catch(EngineException ex) {
          throw new RaldaRixException(ex, "SSHReverseTunnel");
        }
      }
    }
    /// <summary>
    /// The designer serializes SSHCert only while the engine holds one.
    /// </summary>
    [EditorBrowsable (EditorBrowsableState.Never)]
    private bool ShouldSerializeSSHCert() {
      return SSHCert != null;
    }

    #endregion
    #region SSHCompressionAlgorithms Property

    /// <summary>
    /// The list is forwarded as text. Any parsing or validation of the names happens in the engine.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Browsable(true)]
    [Description("The comma-separated list containing all allowable compression algorithms.")]
    [DefaultValue("none,zlib")]
    [Category("SSHReverseTunnel")]
    public String SSHCompressionAlgorithms {
      get {
        try {
          return obj.GetCompressionAlgorithms();
        }
        catch(EngineException ex) {
          throw new RaldaRixException(ex, "SSHReverseTunnel");
        }
      }
      set {
        try {
          obj.SetCompressionAlgorithms(value);
        }
        catch(EngineException ex) {
          throw new RaldaRixException(ex, "SSHReverseTunnel");
        }
      }
    }

    #endregion
    #region SSHEncryptionAlgorithms Property

    /// <summary>
    /// This DefaultValue string must match the one set in the constructor character for character,
    /// or the designer treats the default as a change and serializes it.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [DefaultValue("aes256-ctr,aes192-ctr,aes128-ctr,3des-ctr,arcfour256,arcfour128,arcfour,aes256-gcm@openssh.com,aes128-gcm@openssh.com,chacha20-poly1305@openssh.com")]
    [Description("The comma-separated list containing all allowable encryption algorithms.")]
    [Category("SSHReverseTunnel")]
    [Browsable(true)]
    public String SSHEncryptionAlgorithms {
      get {
        try {
          return obj.GetEncryptionAlgorithms();
        }
        catch(EngineException ex) {
          throw new RaldaRixException(ex, "SSHReverseTunnel");
        }
      }
      set {
        try {
          obj.SetEncryptionAlgorithms(value);
        }
        catch(EngineException ex) {
          throw new RaldaRixException(ex, "SSHReverseTunnel");
        }
      }
    }

    #endregion
    #region SSHHost Property

    /// <summary>
    /// Stored in the engine. SSHLogon takes its own host and port arguments rather than reading
    /// these properties.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Browsable(true)]
    [Description("The address of the Secure Shell (SSH) host.")]
    [DefaultValue("")]
    [Category("SSHReverseTunnel")]
    public String SSHHost {
      get {
        try {
          return obj.GetSshHost();
        }
        catch(EngineException ex) {
          throw new RaldaRixException(ex, "SSHReverseTunnel");
        }
      }
      set {
        try {
          obj.SetSshHost(value);
        }
        catch(EngineException ex) {
          throw new RaldaRixException(ex, "SSHReverseTunnel");
        }
      }
    }

    #endregion
    #region SSHPassword Property

    /// <summary>
    /// Getter and setter both go straight to the engine. This wrapper keeps no copy.
    /// </summary>
    [Description("The password for Secure Shell (SSH) password-based authentication.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [DefaultValue("")]
    [Category("SSHReverseTunnel")]
    [Browsable(true)]
    public String SSHPassword {
      get {
        try {
          return obj.GetPassword();
        }
        catch(EngineException ex) {
          throw new RaldaRixException(ex, "SSHReverseTunnel");
        }
      }
      set {
        try {
          obj.SetPassword(value);
        }
        catch(EngineException ex) {
          throw new RaldaRixException(ex, "SSHReverseTunnel");
        }
      }
    }

    #endregion
    #region SSHPort Property

    /// <summary>
    /// The engine was given 22 in the constructor, matching this default.
    /// </summary>
    [Description("The port on the Secure Shell (SSH) server where the SSH service is running; by default, 22.")]
    [Category("SSHReverseTunnel")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [DefaultValue(22)]
    [Browsable(true)]
    public Int32 SSHPort {
      get {
        try {
          return obj.GetSshPort();
        }
        catch(EngineException ex) {
          throw new RaldaRixException(ex, "SSHReverseTunnel");
        }
      }
      set {
        try {
          obj.SetSshPort(value);
        }
        catch(EngineException ex) {
          throw new RaldaRixException(ex, "SSHReverseTunnel");
        }
      }
    }

    #endregion
    #region SSHUser Property

    /// <summary>
    /// Forwarded unchanged to the engine, which starts out with an empty user name.
    /// </summary>
    [DefaultValue("")]
    [Description("The username for Secure Shell (SSH) authentication.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Category("SSHReverseTunnel")]
    [Browsable(true)]
    public String SSHUser {
      get {
        try {
          return obj.GetUser();
        }
        catch(EngineException ex) {
          throw new RaldaRixException(ex, "SSHReverseTunnel");
        }
      }
      set {
        try {
          obj.SetUser(value);
        }
        catch(EngineException ex) {
          throw new RaldaRixException(ex, "SSHReverseTunnel");
        }
      }
    }

    #endregion
    #region Timeout Property

    /// <summary>
    /// Forwarded as the engine's timeout units. 60 matches the constructor's initial value.
    /// </summary>
    [DefaultValue(60)]
    [Description("This property includes the timeout for the component.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Category("SSHReverseTunnel")]
    [Browsable(true)]
    public Int32 Timeout {
      get {
        try {
          return obj.GetTimeoutUnits();
        }
        catch(EngineException ex) {
          throw new RaldaRixException(ex, "SSHReverseTunnel");
        }
      }
      set {
        try {
          obj.SetTimeoutUnits(value);
        }
        catch(EngineException ex) {
          throw new RaldaRixException(ex, "SSHReverseTunnel");
        }
      }
    }

    #endregion


    #region Methods

    /// <summary>
    /// Every method below follows one pattern: RTKCheck, then a single engine call, with
    /// EngineException rethrown as RaldaRixException. Here the engine is asked to cancel the
    /// forwarding for this address and port.
    /// </summary>
    public void CancelForwarding(String address, int port) {
      RTKCheck();
      try {
        obj.CancelRemoteForwarding(address, port);
      }
      catch(EngineException ex) {
        throw new RaldaRixException(ex, "SSHReverseTunnel");
      }
    }

    /// <summary>
    /// Closes one channel by id through the engine. The OnSSHChannelClosed event reports the
    /// closure.
    /// </summary>
    public void CloseChannel(String channelId) {
      RTKCheck();
      try {
        obj.CloseChannelById(channelId);
      }
      catch(EngineException ex) {
        throw new RaldaRixException(ex, "SSHReverseTunnel");
      }
    }

    /// <summary>
    /// Five keys are answered before RTKCheck, so they work without a verified key. The first four
    /// compare exactly and are case-sensitive. For SetEditionAndPlat, the text after the prefix is
    /// passed on, so "SetEditionAndPlat=X" passes "X" and returns "".
    /// </summary>
    public String Config(String configurationString) {
      if (configurationString == "NodeID") return SftpClient.NodeIdentity.GetNodeId();
      else if (configurationString == "BuildInfo") return "24.0.9045";
      else if (configurationString == "MajorVersion") return "24";
      else if (configurationString == "LicenseInfo") return SftpClient.LicenseHelper.GetLicenseInfo(19, typeof(SSHReverseTunnel), rtk, "");
      else if (configurationString.StartsWith("SetEditionAndPlat=", System.StringComparison.InvariantCulture)) { SftpClient.LicenseHelper.SetEditionAndPlatform(configurationString.Substring("SetEditionAndPlat=".Length)); return ""; }
      else {
        // Matches only a setting, meaning a name followed by '=' somewhere after the first
        // character. Case and leading spaces are ignored. For example, " usefipscompliantapi=true"
        // triggers CheckFipsLicense, while a bare "UseFIPSCompliantAPI" query does not.
        if (configurationString != null && configurationString.Trim().StartsWith("UseFIPSCompliantAPI", System.StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0)
          SftpClient.LicenseHelper.CheckFipsLicense(rtk);
      }

      RTKCheck();
      try {
        // Every other string, including the FIPS setting after its license check, goes to the
        // engine. The engine both reads and writes configuration through this one call.
        return obj.GetOrSetConfig(configurationString);
      }
      catch(EngineException ex) {
        throw new RaldaRixException(ex, "SSHReverseTunnel");
      }
    }

    /// <summary>
    /// Turns an encoded packet string back into bytes. EncodePacket below goes the other way.
    /// </summary>
    public byte[] DecodePacket(string encodedPacket) {
      RTKCheck();
      try {
        return obj.DecodePacket(encodedPacket);
      }
      catch(EngineException ex) {
        throw new RaldaRixException(ex, "SSHReverseTunnel");
      }
    }

    /// <summary>
    /// Processes events from the internal message queue.
    /// </summary>
    public void DoEvents() {
      // Lets the engine run briefly on the calling thread, so queued events can fire from here.
      RTKCheck();
      try {
        obj.WaitBriefly();
      }
      catch(EngineException ex) {
        throw new RaldaRixException(ex, "SSHReverseTunnel");
      }
    }

    /// <summary>
    /// Counterpart of DecodePacket: it turns raw packet bytes into the engine's string encoding.
    /// </summary>
    public string EncodePacket(byte[] packet) {
      RTKCheck();
      try {
        return obj.EncodePacket(packet);
      }
      catch(EngineException ex) {
        throw new RaldaRixException(ex, "SSHReverseTunnel");
      }
    }

    public void ExchangeKeys() {
      RTKCheck();
      try {
        // Forwards to the engine's Refresh call. Errors are rethrown the same way as in the other
        // methods.
        obj.Refresh();
      }
      catch(EngineException ex) {
        throw new RaldaRixException(ex, "SSHReverseTunnel");
      }
    }

    public string GetSSHParam(byte[] payload, string field) {
      RTKCheck();
      try {
        // Reads a named field as text. GetSSHParamBytes reads the same field as raw bytes.
        return obj.ReadRequestFieldText(payload, field);
      }
      catch(EngineException ex) {
        throw new RaldaRixException(ex, "SSHReverseTunnel");
      }
    }

    public byte[] GetSSHParamBytes(byte[] payload, string field) {
      RTKCheck();
      try {
        // Byte form of GetSSHParam, for fields that are not text.
        return obj.ReadRequestField(payload, field);
      }
      catch(EngineException ex) {
        throw new RaldaRixException(ex, "SSHReverseTunnel");
      }
    }

    /// <summary>
    /// Asks the server to listen on address and port, and names the host and port this side
    /// forwards incoming connections to. Incoming channels then arrive through
    /// OnSSHChannelOpenRequest.
    /// </summary>
    public void RequestForwarding(String address, int port, String forwardingHost, int forwardingPort) {
      RTKCheck();
      try {
        obj.RequestRemoteForwarding(address, port, forwardingHost, forwardingPort);
      }
      catch(EngineException ex) {
        throw new RaldaRixException(ex, "SSHReverseTunnel");
      }
    }

    /// <summary>
    /// Forwards to the engine's reset. Property values are not reapplied here, so the engine's own
    /// reset decides what survives.
    /// </summary>
    public void Reset() {
      RTKCheck();
      try {
        obj.ResetOnReset();
      }
      catch(EngineException ex) {
        throw new RaldaRixException(ex, "SSHReverseTunnel");
      }
    }

    /// <summary>
    /// Sends the bytes on the channel with this id. OnSSHChannelReadyToSend reports when the engine
    /// can take more.
    /// </summary>
    public void SendChannelData(String channelId, byte[] data) {
      RTKCheck();
      try {
        obj.SendChannelData(channelId, data);
      }
      catch(EngineException ex) {
        throw new RaldaRixException(ex, "SSHReverseTunnel");
      }
    }

    /// <summary>
    /// Returns the payload produced by WriteRequestField. Callers should use the returned array
    /// rather than assume their input was changed in place.
    /// </summary>
    public byte[] SetSSHParam(byte[] payload, string fieldType, string fieldValue) {
      RTKCheck();
      try {
        return obj.WriteRequestField(payload, fieldType, fieldValue);
      }
      catch(EngineException ex) {
        throw new RaldaRixException(ex, "SSHReverseTunnel");
      }
    }

    /// <summary>
    /// Forwards to the engine's Disconnect. OnDisconnected reports the result.
    /// </summary>
    public void SSHLogoff() {
      RTKCheck();
      try {
        obj.Disconnect();
      }
      catch(EngineException ex) {
        throw new RaldaRixException(ex, "SSHReverseTunnel");
      }
    }

    /// <summary>
    /// The parameters shadow the SSHHost property and SSHPort fields, so this call uses the
    /// arguments, not the property values.
    /// </summary>
    public void SSHLogon(String SSHHost, int SSHPort) {
      RTKCheck();
      try {
        obj.Connect(SSHHost, SSHPort);
      }
      catch(EngineException ex) {
        throw new RaldaRixException(ex, "SSHReverseTunnel");
      }
    }

    #endregion
  }

  
}
