/*
 * Wraps an SSH port-forwarding engine in a designer-friendly component. The constructor builds the
 * engine with a lock object the two share, seeds its default settings, then checks the license
 * either through an explicit runtime key or through the platform LicenseManager. The properties
 * and methods forward to the engine and turn each EngineException into a RaldaRixException. Events
 * reach subscribers through the public Fire methods, which fill an argument object, call handlers
 * directly or through the InvokeThrough context, and report handler exceptions back through the
 * Error event and the engine. Values a handler may change travel in one-element arrays and are
 * written back after the handler returns.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Drawing.Design;
using nsoftware.RaldaRix;

namespace nsoftware.RaldaRix
{
using SftpClient;

  /// <summary>
  ///   The SSHTunnel component allows you to easily port forward over an encrypted SSH connection.
  /// </summary>
  [LicenseProvider(typeof(SSHTunnelExtraValues))]
  [DefaultEvent("OnSSHStatus")]
  public class SSHTunnel : System.ComponentModel.Component, SftpClient.ISshEvents22 {

    /// <summary>
    /// Shared by every instance as the key for LicenseManager.LockContext and UnlockContext;
    /// unlocking needs the same object that locked, so it must stay static and readonly.
    /// </summary>
    private static readonly object licenseManagerLock = new object();
    private static object httpCtx = null;

    /// <summary>
    /// Returns the cached httpCtx when it is set, otherwise the value of GetHttpContextBase; any
    /// exception while fetching yields null, so the constructor then takes the plain validation
    /// branch.
    /// </summary>
    private static object GetHttpContext() {
      try {
       return httpCtx ?? GetHttpContextBase();
      } catch { return null; }
    }

    private static object GetHttpContextBase() {
      return null;
    }

    /// <summary>
    /// The engine that does all protocol work; every property, method and Fire helper reads or
    /// writes through it, so most members fail with a null reference if construction did not create
    /// it.
    /// </summary>
    SshEngine2 obj;
    /// <summary>
    /// One lock object handed to the engine and also locked by InvokeEvent, so marshalled event
    /// calls are serialized with the engine's own critical sections.
    /// </summary>
    private object syncObj;
    /// <summary>
    /// Runtime license key; it is set by the constructor, by the RuntimeLicense setter, or cached
    /// by the RuntimeLicense getter after it is derived.
    /// </summary>
    private string rtk;
    /// <summary>
    /// License object returned by LicenseManager.Validate in the default constructor path; it is
    /// disposed and cleared in MyDispose.
    /// </summary>
    System.ComponentModel.License lob;
    /// <summary>
    /// The three shorter constructors all forward to the (container, rtk) constructor, passing null
    /// for whichever argument they do not take.
    /// </summary>
    public SSHTunnel() : this((System.ComponentModel.IContainer)null, (string)null) { }
    public SSHTunnel(string rtk) : this((System.ComponentModel.IContainer)null, rtk) { }
    public SSHTunnel(System.ComponentModel.IContainer container) : this(container, (string)null) { }
    /// <summary>
    /// Set to true once RTKCheck succeeds, so the key is checked at most once per instance after
    /// success.
    /// </summary>
    bool rtk_pass = false;
    /// <summary>
    /// Registers with the container first, then builds and configures the engine, and finally picks
    /// one of three license paths depending on rtk, the HTTP context and LicenseManager usage mode.
    /// </summary>
    public SSHTunnel(System.ComponentModel.IContainer container, string rtk) {
      if (container != null) container.Add(this);
      try {
        syncObj = new Object();
        // Passing this lets the engine deliver events to the component, which implements the
        // engine's event interface through the Fire methods below.
        obj = new SshEngine2(this, syncObj);

        ((ICharsetProvider)obj).SetProductName("RaldaRix");
        // The build number passed here matches the one shown by About and Config("BuildInfo"),
        // which return it as fixed text.
        obj.SetBuildNumber("9045");
        // An empty array, not null, is the starting default EOL, so DefaultEOL decodes to an empty
        // string on a fresh instance.
        obj.SetDefaultEol(new byte[0]);
        obj.SetDefaultSingleLineMode(false);
        obj.SetDefaultTimeout(0);
        obj.SetKeepAlive(false);
        obj.SetLinger(true);
        obj.SetLocalPort(0);
        // The auth mode is stored as a plain int here; the SSHAuthMode property casts between this
        // int and SSHTunnelSSHAuthModes.
        obj.SetSshAuthMode(2);
        obj.SetSshCompressionAlgorithms("none,zlib");
        // This list is the same text as the DefaultValue attribute on SSHEncryptionAlgorithms, so
        // the designer treats an untouched instance as unchanged and does not serialize it.
        obj.SetSshEncryptionAlgorithms("aes256-ctr,aes192-ctr,aes128-ctr,3des-ctr,arcfour256,arcfour128,arcfour,aes256-gcm@openssh.com,aes128-gcm@openssh.com,chacha20-poly1305@openssh.com");
        obj.SetSshForwardHost("");
        obj.SetSshForwardPort(0);
        obj.SetSshHost("");
        obj.SetSshPassword("");
        obj.SetSshPort(22);
        obj.SetSshUser("");

      }
      catch (EngineException) {
      }
      // An explicit key skips LicenseManager entirely; RTKCheck validates it right away, so a bad
      // key surfaces from the constructor.
      if (rtk != null) {
        this.rtk = rtk;
        RTKCheck();
      } else if (GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) {
        // Locking on the LicenseManager type keeps other code that locks the same object from
        // swapping CurrentContext while it is temporarily replaced below.
        lock(typeof(System.ComponentModel.LicenseManager)) {
          // The current context is saved so the finally block can put it back even when validation
          // throws.
          System.ComponentModel.LicenseContext currentContext = System.ComponentModel.LicenseManager.CurrentContext;
          try {
            System.ComponentModel.LicenseManager.CurrentContext = new RuntimeLicenseContext2();
            // LockContext stops other callers from changing CurrentContext until UnlockContext
            // runs with the same licenseManagerLock object.
            System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
            // In this branch any validation exception is swallowed and the returned license is not
            // kept, so lob stays null and MyDispose has nothing to release.
            System.ComponentModel.LicenseManager.Validate(typeof(SSHTunnel), this);
          } catch (Exception) {

          } finally {
            // Unlocking has to happen before CurrentContext is restored, because the context
            // cannot be set while it is locked.
            System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
            System.ComponentModel.LicenseManager.CurrentContext = currentContext;
          }
        }
      } else
        lob = System.ComponentModel.LicenseManager.Validate(typeof(SSHTunnel), this);
    }
    /// <summary>
    /// About always returns the fixed text from its getter and ignores assignments, so values
    /// written by a designer never change it.
    /// </summary>
    [DefaultValue("RaldaRix 2024 - www.sshvendor.example")]
    [Description("Information about the component. Click to visit the product web page.")]
    [Editor(typeof(AboutSSHTunnelTypeEditor), typeof(UITypeEditor))]
    [ParenthesizePropertyName(true)]
    public string About {
      get { return "RaldaRix 2024 [Build 9045]"; }
      set { }
    }
    /// <summary>
    /// Hidden from the property grid but serialized as content, so a key derived at design time can
    /// be written into the generated code.
    /// </summary>
    [DefaultValue("")]
    [Browsable(false)]
    [Category("SSHTunnel")]
    [Description("Runtime license key (derived automatically from the development license).")]
    [DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
    public string RuntimeLicense {
      // A stored non-empty key is returned as is; otherwise the key is derived once through
      // LicenseHelper and cached in rtk for later calls.
      get {
        if (rtk != null && rtk.Length > 0) return rtk;
        try {
          int i = 0;
          // The ref int is passed in as 0 and its updated value is not read afterwards.
          rtk = LicenseHelper.GetRuntimeKey(81, typeof(SSHTunnel), ref i);
        }
        catch (Exception) {}
        // When derivation throws or returns null, callers get an empty string rather than null.
        return rtk ?? "";
      }
      // Null and empty values leave the key unchanged, and "-" clears it. For example, setting "-"
      // first stores "-" because it is non-empty, then the next check resets rtk to null, so the
      // next get derives a key again.
      set {
        if (value != null && value.Length>0) {
          rtk = value;
        }
        if (value == "-") rtk = null;
      }
    }
    /// <summary>
    /// Each public operation calls this first; if CheckRuntimeKey throws, rtk_pass stays false and
    /// the check runs again on the next call.
    /// </summary>
    void RTKCheck() {
      if(!rtk_pass) {
        LicenseHelper.CheckRuntimeKey(81, typeof(SSHTunnel), rtk);
        rtk_pass = true;
      }
    }
    /// <summary>
    /// Releases the license before the engine; lob is nulled so a repeated Dispose does not dispose
    /// it twice.
    /// </summary>
    private void MyDispose() {
      if (lob != null) {
        lob.Dispose();
        lob = null;
      }
      if (obj != null) obj.Dispose();
    }

    /// <summary>
    /// The finally block makes sure base.Dispose runs, removing the component from its site and
    /// raising Disposed, even if releasing the engine throws.
    /// </summary>
    protected override void Dispose(bool disposing) {
      try { MyDispose();
      } finally { base.Dispose (disposing);}
    }
    #region OnConnected

    /// <summary>
    /// Each event below uses the same pattern: a private delegate field, lock-free add and remove
    /// accessors, and a Fire method that builds the arguments and invokes the handlers.
    /// </summary>
    public delegate void OnConnectedHandler(object sender, SSHTunnelConnectedEventArgs e);
    OnConnectedHandler connectedHandler;
    [Description("This event is fired immediately after a connection completes (or fails).")]
    public event OnConnectedHandler OnConnected {
      // The handler list is rebuilt from a snapshot and published with CompareExchange; if another
      // thread changed the field in between, the exchange fails and the loop retries with the new
      // value, so no concurrent subscription is lost.
      add { OnConnectedHandler o, c;
            do { o = connectedHandler;
                  c = (OnConnectedHandler)Delegate.Combine(o, value);
            } while (o != Interlocked.CompareExchange(ref connectedHandler, c, o));}
      // Removal follows the same retry loop as add; removing a handler that was never added leaves
      // the list unchanged, because Delegate.Remove returns the source when there is no match.
      remove { OnConnectedHandler o, c;
            do { o = connectedHandler;
                  c = (OnConnectedHandler)Delegate.Remove(o, value);
            } while (o != Interlocked.CompareExchange(ref connectedHandler, c, o));}
    }
    /// <summary>
    /// Hidden from IntelliSense because these Fire methods are entry points for delivering events,
    /// not part of the component's usual API.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireConnected(string connectionId, int statusCode, string description) {
      // With no subscriber no argument object is built and nothing is invoked.
      if (connectedHandler != null) {
        SSHTunnelConnectedEventArgs e = new SSHTunnelConnectedEventArgs();
        // The engine's current charset is copied into every argument object so that string views
        // of byte data, such as DataIn Text, decode with it.
        e.Charset = obj.GetCharset();
        e._ConnectionId = connectionId;
        e._StatusCode = statusCode;
        e._Description = description;
        try {
          // Calls are marshalled only when a context is set and the current thread is not already
          // running in it; otherwise the handlers run directly on the calling thread.
          if (invoker != null && invoker != System.Threading.SynchronizationContext.Current)
            InvokeEvent(connectedHandler, e);
          else
            connectedHandler(this, e);
        } catch (Exception exc) {
          // Handler exceptions do not propagate to the caller; they are wrapped with code -1 and a
          // message naming the event, then sent to the Error event and to the engine.
          EngineException error = new EngineException(exc, -1, "An unhandled error occurred in the Connected event handler: " + exc.Message);

          ReportEventError(error);
          obj.ReportError(error);
        }
      }
    }
    #endregion
    #region OnConnectionRequest

    public delegate void OnConnectionRequestHandler(object sender, SSHTunnelConnectionRequestEventArgs e);
    OnConnectionRequestHandler connectionRequestHandler;
    [Description("This event is fired when a request for connection comes from a remote host.")]
    public event OnConnectionRequestHandler OnConnectionRequest {
      add { OnConnectionRequestHandler o, c;
            do { o = connectionRequestHandler;
                  c = (OnConnectionRequestHandler)Delegate.Combine(o, value);
            } while (o != Interlocked.CompareExchange(ref connectionRequestHandler, c, o));}
      remove { OnConnectionRequestHandler o, c;
            do { o = connectionRequestHandler;
                  c = (OnConnectionRequestHandler)Delegate.Remove(o, value);
            } while (o != Interlocked.CompareExchange(ref connectionRequestHandler, c, o));}
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireConnectionRequest(string address, int port, bool[] accept) {
      if (connectionRequestHandler != null) {
        SSHTunnelConnectionRequestEventArgs e = new SSHTunnelConnectionRequestEventArgs();
        e.Charset = obj.GetCharset();
        e._Address = address;
        e._Port = port;
        // The handler sees the incoming value as its starting Accept and may change it.
        e._Accept = accept[0];
        try {
          if (invoker != null && invoker != System.Threading.SynchronizationContext.Current)
            InvokeEvent(connectionRequestHandler, e);
          else
            connectionRequestHandler(this, e);
        } catch (Exception exc) {
          EngineException error = new EngineException(exc, -1, "An unhandled error occurred in the ConnectionRequest event handler: " + exc.Message);

          ReportEventError(error);
          obj.ReportError(error);
        }
        // The write-back runs after the try block, so it also happens when the handler threw; the
        // caller then gets whatever Accept held at that point.
        accept[0] = e._Accept;
      }
    }
    #endregion
    #region OnDataIn

    public delegate void OnDataInHandler(object sender, SSHTunnelDataInEventArgs e);
    OnDataInHandler dataInHandler;
    [Description("This event is fired when data come in.")]
    public event OnDataInHandler OnDataIn {
      add { OnDataInHandler o, c;
            do { o = dataInHandler;
                  c = (OnDataInHandler)Delegate.Combine(o, value);
            } while (o != Interlocked.CompareExchange(ref dataInHandler, c, o));}
      remove { OnDataInHandler o, c;
            do { o = dataInHandler;
                  c = (OnDataInHandler)Delegate.Remove(o, value);
            } while (o != Interlocked.CompareExchange(ref dataInHandler, c, o));}
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireDataIn(string connectionId, byte[] text, bool EOL) {
      if (dataInHandler != null) {
        SSHTunnelDataInEventArgs e = new SSHTunnelDataInEventArgs();
        e.Charset = obj.GetCharset();
        e._ConnectionId = connectionId;
        e._TextB = text;
        e._EOL = EOL;
        try {
          if (invoker != null && invoker != System.Threading.SynchronizationContext.Current)
            InvokeEvent(dataInHandler, e);
          else
            dataInHandler(this, e);
        } catch (Exception exc) {
          EngineException error = new EngineException(exc, -1, "An unhandled error occurred in the DataIn event handler: " + exc.Message);

          ReportEventError(error);
          obj.ReportError(error);
        }
      }
    }
    #endregion
    #region OnDisconnected

    public delegate void OnDisconnectedHandler(object sender, SSHTunnelDisconnectedEventArgs e);
    OnDisconnectedHandler disconnectedHandler;
    [Description("Fired when a connection is closed.")]
    public event OnDisconnectedHandler OnDisconnected {
      add { OnDisconnectedHandler o, c;
            do { o = disconnectedHandler;
                  c = (OnDisconnectedHandler)Delegate.Combine(o, value);
            } while (o != Interlocked.CompareExchange(ref disconnectedHandler, c, o));}
      remove { OnDisconnectedHandler o, c;
            do { o = disconnectedHandler;
                  c = (OnDisconnectedHandler)Delegate.Remove(o, value);
            } while (o != Interlocked.CompareExchange(ref disconnectedHandler, c, o));}
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireDisconnected(string connectionId, int statusCode, string description) {
      if (disconnectedHandler != null) {
        SSHTunnelDisconnectedEventArgs e = new SSHTunnelDisconnectedEventArgs();
        e.Charset = obj.GetCharset();
        e._ConnectionId = connectionId;
        e._StatusCode = statusCode;
        e._Description = description;
        try {
          if (invoker != null && invoker != System.Threading.SynchronizationContext.Current)
            InvokeEvent(disconnectedHandler, e);
          else
            disconnectedHandler(this, e);
        } catch (Exception exc) {
          EngineException error = new EngineException(exc, -1, "An unhandled error occurred in the Disconnected event handler: " + exc.Message);

          ReportEventError(error);
          obj.ReportError(error);
        }
      }
    }
    #endregion
    #region OnError

    public delegate void OnErrorHandler(object sender, SSHTunnelErrorEventArgs e);
    OnErrorHandler errorHandler;
    [Description("Fired when errors occur during data delivery.")]
    public event OnErrorHandler OnError {
      add { OnErrorHandler o, c;
            do { o = errorHandler;
                  c = (OnErrorHandler)Delegate.Combine(o, value);
            } while (o != Interlocked.CompareExchange(ref errorHandler, c, o));}
      remove { OnErrorHandler o, c;
            do { o = errorHandler;
                  c = (OnErrorHandler)Delegate.Remove(o, value);
            } while (o != Interlocked.CompareExchange(ref errorHandler, c, o));}
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireError(string connectionId, int errorCode, string description) {
      if (errorHandler != null) {
        SSHTunnelErrorEventArgs e = new SSHTunnelErrorEventArgs();
        e.Charset = obj.GetCharset();
        e._ConnectionId = connectionId;
        e._ErrorCode = errorCode;
        e._Description = description;
        try {
          if (invoker != null && invoker != System.Threading.SynchronizationContext.Current)
            InvokeEvent(errorHandler, e);
          else
            errorHandler(this, e);
        } catch (Exception exc) {
          EngineException error = new EngineException(exc, -1, "An unhandled error occurred in the Error event handler: " + exc.Message);

          // Only the engine hears about an exception thrown by an Error handler.
          obj.ReportError(error);
        }

      }
    }
    #endregion
    #region OnLog

    public delegate void OnLogHandler(object sender, SSHTunnelLogEventArgs e);
    OnLogHandler logHandler;
    [Description("Fired once for each log message.")]
    public event OnLogHandler OnLog {
      add { OnLogHandler o, c;
            do { o = logHandler;
                  c = (OnLogHandler)Delegate.Combine(o, value);
            } while (o != Interlocked.CompareExchange(ref logHandler, c, o));}
      remove { OnLogHandler o, c;
            do { o = logHandler;
                  c = (OnLogHandler)Delegate.Remove(o, value);
            } while (o != Interlocked.CompareExchange(ref logHandler, c, o));}
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireLog(int logLevel, string message, string logType) {
      if (logHandler != null) {
        SSHTunnelLogEventArgs e = new SSHTunnelLogEventArgs();
        e.Charset = obj.GetCharset();
        e._LogLevel = logLevel;
        e._Message = message;
        e._LogType = logType;
        try {
          if (invoker != null && invoker != System.Threading.SynchronizationContext.Current)
            InvokeEvent(logHandler, e);
          else
            logHandler(this, e);
        } catch (Exception exc) {
          EngineException error = new EngineException(exc, -1, "An unhandled error occurred in the Log event handler: " + exc.Message);

          ReportEventError(error);
          obj.ReportError(error);
        }
      }
    }
    #endregion
    #region OnReconnectAttempt

    public delegate void OnReconnectAttemptHandler(object sender, SSHTunnelReconnectAttemptEventArgs e);
    OnReconnectAttemptHandler reconnectAttemptHandler;
    [Description("Fired when attempting to reconnect.")]
    public event OnReconnectAttemptHandler OnReconnectAttempt {
      add { OnReconnectAttemptHandler o, c;
            do { o = reconnectAttemptHandler;
                  c = (OnReconnectAttemptHandler)Delegate.Combine(o, value);
            } while (o != Interlocked.CompareExchange(ref reconnectAttemptHandler, c, o));}
      remove { OnReconnectAttemptHandler o, c;
            do { o = reconnectAttemptHandler;
                  c = (OnReconnectAttemptHandler)Delegate.Remove(o, value);
            } while (o != Interlocked.CompareExchange(ref reconnectAttemptHandler, c, o));}
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireReconnectAttempt(string host, int port, int retryCount, int retriesRemaining, int maxRetryCount, int retryInterval, int retryType, int remoteListeningPort, bool[] cancel) {
      if (reconnectAttemptHandler != null) {
        SSHTunnelReconnectAttemptEventArgs e = new SSHTunnelReconnectAttemptEventArgs();
        e.Charset = obj.GetCharset();
        e._Host = host;
        e._Port = port;
        e._RetryCount = retryCount;
        e._RetriesRemaining = retriesRemaining;
        e._MaxRetryCount = maxRetryCount;
        e._RetryInterval = retryInterval;
        e._RetryType = retryType;
        e._RemoteListeningPort = remoteListeningPort;
        // Cancel starts from the value in the caller's array, so a caller that passes true gets
        // true back unless a handler clears it.
        e._Cancel = cancel[0];
        try {
          if (invoker != null && invoker != System.Threading.SynchronizationContext.Current)
            InvokeEvent(reconnectAttemptHandler, e);
          else
            reconnectAttemptHandler(this, e);
        } catch (Exception exc) {
          EngineException error = new EngineException(exc, -1, "An unhandled error occurred in the ReconnectAttempt event handler: " + exc.Message);

          ReportEventError(error);
          obj.ReportError(error);
        }
        cancel[0] = e._Cancel;
      }
    }
    #endregion
    #region OnSSHCustomAuth

    public delegate void OnSSHCustomAuthHandler(object sender, SSHTunnelSSHCustomAuthEventArgs e);
    OnSSHCustomAuthHandler sshCustomAuthHandler;
    [Description("Fired when the component is doing a custom authentication.")]
    public event OnSSHCustomAuthHandler OnSSHCustomAuth {
      add { OnSSHCustomAuthHandler o, c;
            do { o = sshCustomAuthHandler;
                  c = (OnSSHCustomAuthHandler)Delegate.Combine(o, value);
            } while (o != Interlocked.CompareExchange(ref sshCustomAuthHandler, c, o));}
      remove { OnSSHCustomAuthHandler o, c;
            do { o = sshCustomAuthHandler;
                  c = (OnSSHCustomAuthHandler)Delegate.Remove(o, value);
            } while (o != Interlocked.CompareExchange(ref sshCustomAuthHandler, c, o));}
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSSHCustomAuth(string[] packet) {
      if (sshCustomAuthHandler != null) {
        SSHTunnelSSHCustomAuthEventArgs e = new SSHTunnelSSHCustomAuthEventArgs();
        e.Charset = obj.GetCharset();
        e._Packet = packet[0];
        try {
          if (invoker != null && invoker != System.Threading.SynchronizationContext.Current)
            InvokeEvent(sshCustomAuthHandler, e);
          else
            sshCustomAuthHandler(this, e);
        } catch (Exception exc) {
          EngineException error = new EngineException(exc, -1, "An unhandled error occurred in the SSHCustomAuth event handler: " + exc.Message);

          ReportEventError(error);
          obj.ReportError(error);
        }
        packet[0] = e._Packet;
      }
    }
    #endregion
    #region OnSSHKeyboardInteractive

    public delegate void OnSSHKeyboardInteractiveHandler(object sender, SSHTunnelSSHKeyboardInteractiveEventArgs e);
    OnSSHKeyboardInteractiveHandler sshKeyboardInteractiveHandler;
    [Description("Fired when the component receives a request for user input from the server.")]
    public event OnSSHKeyboardInteractiveHandler OnSSHKeyboardInteractive {
      add { OnSSHKeyboardInteractiveHandler o, c;
            do { o = sshKeyboardInteractiveHandler;
                  c = (OnSSHKeyboardInteractiveHandler)Delegate.Combine(o, value);
            } while (o != Interlocked.CompareExchange(ref sshKeyboardInteractiveHandler, c, o));}
      remove { OnSSHKeyboardInteractiveHandler o, c;
            do { o = sshKeyboardInteractiveHandler;
                  c = (OnSSHKeyboardInteractiveHandler)Delegate.Remove(o, value);
            } while (o != Interlocked.CompareExchange(ref sshKeyboardInteractiveHandler, c, o));}
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSSHKeyboardInteractive(string name, string instructions, string prompt, string[] response, bool echoResponse) {
      if (sshKeyboardInteractiveHandler != null) {
        SSHTunnelSSHKeyboardInteractiveEventArgs e = new SSHTunnelSSHKeyboardInteractiveEventArgs();
        e.Charset = obj.GetCharset();
        e._Name = name;
        e._Instructions = instructions;
        e._Prompt = prompt;
        e._Response = response[0];
        e._EchoResponse = echoResponse;
        try {
          if (invoker != null && invoker != System.Threading.SynchronizationContext.Current)
            InvokeEvent(sshKeyboardInteractiveHandler, e);
          else
            sshKeyboardInteractiveHandler(this, e);
        } catch (Exception exc) {
          EngineException error = new EngineException(exc, -1, "An unhandled error occurred in the SSHKeyboardInteractive event handler: " + exc.Message);

          ReportEventError(error);
          obj.ReportError(error);
        }
        response[0] = e._Response;
      }
    }
    #endregion
    #region OnSSHServerAuthentication

    public delegate void OnSSHServerAuthenticationHandler(object sender, SSHTunnelSSHServerAuthenticationEventArgs e);
    OnSSHServerAuthenticationHandler sshServerAuthenticationHandler;
    [Description("Fired after the server presents its public key to the client.")]
    public event OnSSHServerAuthenticationHandler OnSSHServerAuthentication {
      add { OnSSHServerAuthenticationHandler o, c;
            do { o = sshServerAuthenticationHandler;
                  c = (OnSSHServerAuthenticationHandler)Delegate.Combine(o, value);
            } while (o != Interlocked.CompareExchange(ref sshServerAuthenticationHandler, c, o));}
      remove { OnSSHServerAuthenticationHandler o, c;
            do { o = sshServerAuthenticationHandler;
                  c = (OnSSHServerAuthenticationHandler)Delegate.Remove(o, value);
            } while (o != Interlocked.CompareExchange(ref sshServerAuthenticationHandler, c, o));}
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSSHServerAuthentication(byte[] hostKey, string fingerprint, string keyAlgorithm, string certSubject, string certIssuer, string status, bool[] accept) {
      if (sshServerAuthenticationHandler != null) {
        SSHTunnelSSHServerAuthenticationEventArgs e = new SSHTunnelSSHServerAuthenticationEventArgs();
        e.Charset = obj.GetCharset();
        e._HostKeyB = hostKey;
        e._Fingerprint = fingerprint;
        e._KeyAlgorithm = keyAlgorithm;
        e._CertSubject = certSubject;
        e._CertIssuer = certIssuer;
        e._Status = status;
        e._Accept = accept[0];
        try {
          if (invoker != null && invoker != System.Threading.SynchronizationContext.Current)
            InvokeEvent(sshServerAuthenticationHandler, e);
          else
            sshServerAuthenticationHandler(this, e);
        } catch (Exception exc) {
          EngineException error = new EngineException(exc, -1, "An unhandled error occurred in the SSHServerAuthentication event handler: " + exc.Message);

          ReportEventError(error);
          obj.ReportError(error);
        }
        // The accept decision is copied back for the caller, including when the handler threw
        // partway through.
        accept[0] = e._Accept;
      }
    }
    #endregion
    #region OnSSHStatus

    public delegate void OnSSHStatusHandler(object sender, SSHTunnelSSHStatusEventArgs e);
    OnSSHStatusHandler sshStatusHandler;
    [Description("Fired to track the progress of the secure connection.")]
    public event OnSSHStatusHandler OnSSHStatus {
      add { OnSSHStatusHandler o, c;
            do { o = sshStatusHandler;
                  c = (OnSSHStatusHandler)Delegate.Combine(o, value);
            } while (o != Interlocked.CompareExchange(ref sshStatusHandler, c, o));}
      remove { OnSSHStatusHandler o, c;
            do { o = sshStatusHandler;
                  c = (OnSSHStatusHandler)Delegate.Remove(o, value);
            } while (o != Interlocked.CompareExchange(ref sshStatusHandler, c, o));}
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSSHStatus(string message) {
      if (sshStatusHandler != null) {
        SSHTunnelSSHStatusEventArgs e = new SSHTunnelSSHStatusEventArgs();
        e.Charset = obj.GetCharset();
        e._Message = message;
        try {
          if (invoker != null && invoker != System.Threading.SynchronizationContext.Current)
            InvokeEvent(sshStatusHandler, e);
          else
            sshStatusHandler(this, e);
        } catch (Exception exc) {
          EngineException error = new EngineException(exc, -1, "An unhandled error occurred in the SSHStatus event handler: " + exc.Message);

          ReportEventError(error);
          obj.ReportError(error);
        }
      }
    }
    #endregion
    /// <summary>
    /// Raises the Error event directly with the code and description of a handler failure; it does
    /// not go through InvokeThrough and does not set ConnectionId or Charset, so those stay at
    /// their defaults.
    /// </summary>
    private void ReportEventError(EngineException ce) {
      if (errorHandler != null) {
        SSHTunnelErrorEventArgs e = new SSHTunnelErrorEventArgs();
        e._ErrorCode = ce.GetErrorCode();
        e._Description = ce.GetDescription();
        errorHandler(this, e);
      }
    }

    /// <summary>
    /// Null means handlers run on the thread that calls the Fire method.
    /// </summary>
    private SynchronizationContext invoker = null;

    [DefaultValue(null)]
    [Description("If set to a valid Control, all event calls are synchronized through it.")]
    [Browsable(true)]
    public SynchronizationContext InvokeThrough {

      get { return invoker; }
      set { invoker = value; }
    }

    /// <summary>
    /// Posts the call to the context, then holds syncObj and waits in 10 ms steps until the posted
    /// delegate marks itself finished, so the Fire method does not return before the handlers have
    /// run.
    /// </summary>
    private void InvokeEvent(Delegate onEventDelegate, object onEventArgs) {
      lock (syncObj) {
        bool finished = false;
        System.Exception error = null;
        invoker.Post((object obj) => {
          try {
            // An exception thrown here is kept and thrown again on the waiting thread, so it
            // reaches the catch in the Fire method that asked for the call.
            onEventDelegate.DynamicInvoke(new object[] { this, onEventArgs });
          } catch (System.Exception ex) {
            // DynamicInvoke wraps a handler's exception in TargetInvocationException; unwrapping
            // it lets the Fire method's message carry the handler's own exception text.
            error = (ex is System.Reflection.TargetInvocationException && ex.InnerException != null) ? ex.InnerException : ex;
          } finally {
            // Set in finally so the waiting loop ends whether the handler returned normally or
            // threw.
            finished = true;
          }
        }, null);

        while (!finished) {
          ThreadHelper.Wait(syncObj, 10);
        }
        // Throwing here, after the wait, makes a marshalled failure look to the Fire method like a
        // direct one.
        if (error != null)
          throw error;
      }
    }

    [Browsable(false)]
    [Description("Gets or sets an object that can be used to synchronize access to this component.")]
    [DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
    public object SyncRoot { get { return obj.GetSyncRoot();} set { obj.SetSyncRoot(value); }}
    [Browsable(false)]
    [Category("SSHTunnel")]
    [DefaultValue(false)]
    [DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
    [Description("Whether the component is connected.")]
    [ReadOnly(true)]
    public bool Connected {
      // Reads the engine's live state on every access, so the value can change between reads while
      // connections open or close.
      get {
        try {
          return obj.IsConnected();
        }
        catch(EngineException ex) {
          // Every engine failure is rethrown as RaldaRixException tagged with the component
          // name, keeping the original as the inner cause.
          throw new RaldaRixException(ex, "SSHTunnel");
        }
      }
    }
    [Browsable(false)]
    [Category("SSHTunnel")]
    [DefaultValue(5)]
    [DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
    [Description("This property includes the maximum number of pending connections maintained by the Transmission Control Protocol (TCP)/IP subsystem.")]
    public int ConnectionBacklog {
      get {
        try {
          return obj.GetBacklog();
        }
        catch(EngineException ex) {
          throw new RaldaRixException(ex, "SSHTunnel");
        }
      }
      set {
        try {
          obj.SetBacklog(value);
        }
        catch(EngineException ex) {
          throw new RaldaRixException(ex, "SSHTunnel");
        }
      }
    }
    [Browsable(true)]
    [Category("SSHTunnel")]
    [Description("This property includes a collection of currently connected clients.")]
    [DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
    public ConnectionMap Connections {
      // Builds a new ConnectionMap wrapper around the engine's collection on each read, so two
      // reads do not return the same wrapper object.
      get {
        try {
          return new ConnectionMap(obj.GetConnections());
        }
        catch(EngineException ex) {
          throw new RaldaRixException(ex, "SSHTunnel");
        }
      }
    }
    [Browsable(false)]
    [Category("SSHTunnel")]
    [Description("This property includes a default end-of-line (EOL) value to be used by incoming connections.")]
    [DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
    public byte[] DefaultEOLB {
      // Returns the engine's EOL bytes as it gives them, without making a copy.
      get {
        try {
          return obj.GetDefaultEol();
        }
        catch(EngineException ex) {
          throw new RaldaRixException(ex, "SSHTunnel");
        }
      }
      // The input is cloned before it reaches the engine, so changing the caller's array later
      // does not change the EOL; null is passed through unchanged.
      set {
        try {
          obj.SetDefaultEol(value != null ? (byte[])value.Clone(): null);
        }
        catch(EngineException ex) {
          throw new RaldaRixException(ex, "SSHTunnel");
        }
      }
    }
    [Browsable(true)]
    [Category("SSHTunnel")]
    [DefaultValue("")]
    [Description("This property includes a default end-of-line (EOL) value to be used by incoming connections.")]
    public string DefaultEOL {
      // The same EOL bytes viewed as text, decoded and encoded with the engine's current charset,
      // so switching charsets changes how existing bytes read.
      get {
        try {
          return TextDecoder2.Decode(obj.GetDefaultEol(), obj.GetCharset());
        }
        catch(EngineException ex) {
          throw new RaldaRixException(ex, "SSHTunnel");
        }
      }
      set {
        try {
          obj.SetDefaultEol(TextDecoder2.Encode(value, obj.GetCharset()));
        }
        catch(EngineException ex) {
          throw new RaldaRixException(ex, "SSHTunnel");
        }
      }
    }
    /// <summary>
    /// Stores only the slice from offset of the given length; the bounds check on offset and length
    /// is left to StringHelper.CopyRange.
    /// </summary>
    public void SetDefaultEOL(byte[] value, int offset, int length) {
      try {
        obj.SetDefaultEol(StringHelper.CopyRange(value, offset, length));
      }
      catch(EngineException ex) {
        throw new RaldaRixException(ex, "SSHTunnel");
      }
    }
    [Browsable(true)]
    [Category("SSHTunnel")]
    [DefaultValue(false)]
    [Description("This property tells the component whether or not to treat new connections as line oriented.")]
    [DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
    public bool DefaultSingleLineMode {
      get {
        try {
          return obj.IsDefaultSingleLineMode();
        }
        catch(EngineException ex) {
          throw new RaldaRixException(ex, "SSHTunnel");
        }
      }
      set {
        try {
          obj.SetDefaultSingleLineMode(value);
        }
        catch(EngineException ex) {
          throw new RaldaRixException(ex, "SSHTunnel");
        }
      }
    }
    [Browsable(true)]
    [Category("SSHTunnel")]
    [DefaultValue(0)]
    [Description("This property includes an initial timeout value to be used by incoming connections.")]
    [DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
    public int DefaultTimeout {
      get {
        try {
          return obj.GetDefaultTimeout();
        }
        catch(EngineException ex) {
          throw new RaldaRixException(ex, "SSHTunnel");
        }
      }
      set {
        try {
          obj.SetDefaultTimeout(value);
        }
        catch(EngineException ex) {
          throw new RaldaRixException(ex, "SSHTunnel");
        }
      }
    }
    [Browsable(true)]
    [Category("SSHTunnel")]
    [Description("A set of properties related to firewall access.")]
    [DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
    public Firewall Firewall {
      // A null engine setting maps to a null Firewall, otherwise a fresh wrapper is built on each
      // read; the setter unwraps it back to the engine type.
      get {
        try {
          FirewallSettings2 v = obj.GetFirewall();
          return v != null? new Firewall(v): null;
        }
        catch(EngineException ex) {
          throw new RaldaRixException(ex, "SSHTunnel");
        }
      }
      set {
        try {
          obj.SetFirewall(value != null ? value.Unwrap() : null);
        }
        catch(EngineException ex) {
          throw new RaldaRixException(ex, "SSHTunnel");
        }
      }
    }
    /// <summary>
    /// The designer finds this method by its ShouldSerialize name and writes Firewall into
    /// generated code only when it is not null.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeFirewall() {
      return Firewall != null;
    }
    [Browsable(true)]
    [Category("SSHTunnel")]
    [DefaultValue(false)]
    [Description("When True, KEEPALIVE packets are enabled (for long connections).")]
    [DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
    public bool KeepAlive {
      get {
        try {
          return obj.GetKeepAlive();
        }
        catch(EngineException ex) {
          throw new RaldaRixException(ex, "SSHTunnel");
        }
      }
      set {
        try {
          obj.SetKeepAlive(value);
        }
        catch(EngineException ex) {
          throw new RaldaRixException(ex, "SSHTunnel");
        }
      }
    }
    [Browsable(true)]
    [Category("SSHTunnel")]
    [DefaultValue(true)]
    [Description("When set to True, connections are terminated gracefully.")]
    [DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
    public bool Linger {
      get {
        try {
          return obj.GetLinger();
        }
        catch(EngineException ex) {
          throw new RaldaRixException(ex, "SSHTunnel");
        }
      }
      set {
        try {
          obj.SetLinger(value);
        }
        catch(EngineException ex) {
          throw new RaldaRixException(ex, "SSHTunnel");
        }
      }
    }
    [Browsable(false)]
    [Category("SSHTunnel")]
    [DefaultValue(false)]
    [DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
    [Description("This property indicates whether the component is listening for incoming connections on LocalPort.")]
    [ReadOnly(true)]
    public bool Listening {
      get {
        try {
          return obj.IsListening();
        }
        catch(EngineException ex) {
          throw new RaldaRixException(ex, "SSHTunnel");
        }
      }
    }
    [Browsable(true)]
    [Category("SSHTunnel")]
    [DefaultValue("")]
    [Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
    [DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
    public string LocalHost {
      get {
        try {
          return obj.GetLocalHost();
        }
        catch(EngineException ex) {
          throw new RaldaRixException(ex, "SSHTunnel");
        }
      }
      set {
        try {
          obj.SetLocalHost(value);
        }
        catch(EngineException ex) {
          throw new RaldaRixException(ex, "SSHTunnel");
        }
      }
    }
    [Browsable(true)]
    [Category("SSHTunnel")]
    [DefaultValue(0)]
    [Description("The TCP port in the local host where the component binds.")]
    [DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
    public int LocalPort {
      get {
        try {
          return obj.GetLocalPort();
        }
        catch(EngineException ex) {
          throw new RaldaRixException(ex, "SSHTunnel");
        }
      }
      set {
        try {
          obj.SetLocalPort(value);
        }
        catch(EngineException ex) {
          throw new RaldaRixException(ex, "SSHTunnel");
        }
      }
    }
    [Browsable(true)]
    [Category("SSHTunnel")]
    [Description("Instructs the component to accept the server host key that matches the supplied key.")]
    [DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
    [Editor(typeof(CertificateUITypeEditor), typeof(UITypeEditor))]
    public Certificate SSHAcceptServerHostKey {
      // As with Firewall, the engine's certificate is wrapped on every read and unwrapped on
      // write, and null is kept as null in both directions.
      get {
        try {
          NativeCertificate v = obj.GetAcceptServerHostKey();
          return v != null? new Certificate(v): null;
        }
        catch(EngineException ex) {
          throw new RaldaRixException(ex, "SSHTunnel");
        }
      }
      set {
        try {
          obj.SetAcceptServerHostKey(value != null ? value.Unwrap() : null);
        }
        catch(EngineException ex) {
          throw new RaldaRixException(ex, "SSHTunnel");
        }
      }
    }
    /// <summary>
    /// Found by name through the designer's ShouldSerialize convention; the key is serialized only
    /// when one is set.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeSSHAcceptServerHostKey() {
      return SSHAcceptServerHostKey != null;
    }
    [Browsable(true)]
    [Category("SSHTunnel")]
    [DefaultValue(SSHTunnelSSHAuthModes.amPassword)]
    [Description("The authentication method to be used with the component when calling SSHLogon .")]
    [DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
    public SSHTunnelSSHAuthModes SSHAuthMode {
      // The engine's int is cast to the enum and back with no range check, so a value not defined
      // in SSHTunnelSSHAuthModes passes through unchanged.
      get {
        try {
          return (SSHTunnelSSHAuthModes)(int) obj.GetSshAuthMode();
        }
        catch(EngineException ex) {
          throw new RaldaRixException(ex, "SSHTunnel");
        }
      }
      set {
        try {
          obj.SetSshAuthMode((int)value);
        }
        catch(EngineException ex) {
          throw new RaldaRixException(ex, "SSHTunnel");
        }
      }
    }
    [Browsable(true)]
    [Category("SSHTunnel")]
    [Description("A certificate to be used for authenticating the SSHUser .")]
    [DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
    [Editor(typeof(CertificateUITypeEditor), typeof(UITypeEditor))]
    public Certificate SSHCert {
      // Each read returns a new Certificate wrapper; compare certificates by their content rather
      // than by reference.
      get {
        try {
          NativeCertificate v = obj.GetSshCert();
          return v != null? new Certificate(v): null;
        }
        catch(EngineException ex) {
          throw new RaldaRixException(ex, "SSHTunnel");
        }
      }
      set {
        try {
          obj.SetSshCert(value != null ? value.Unwrap() : null);
        }
        catch(EngineException ex) {
          throw new RaldaRixException(ex, "SSHTunnel");
        }
      }
    }
    /// <summary>
    /// Found by name through the designer's ShouldSerialize convention; SSHCert is serialized only
    /// when a certificate is set.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeSSHCert() {
      return SSHCert != null;
    }
    [Browsable(true)]
    [Category("SSHTunnel")]
    [DefaultValue("none,zlib")]
    [Description("The comma-separated list containing all allowable compression algorithms.")]
    [DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
    public string SSHCompressionAlgorithms {
      get {
        try {
          return obj.GetSshCompressionAlgorithms();
        }
        catch(EngineException ex) {
          throw new RaldaRixException(ex, "SSHTunnel");
        }
      }
      set {
      	try {
      		obj.SetSshCompressionAlgorithms(value);
      	}
      	catch(EngineException ex) {
      		throw new RaldaRixException(ex, "SSHTunnel");
      	}
      }
    }
    [Browsable(true)]
    [Category("SSHTunnel")]
    [DefaultValue("aes256-ctr,aes192-ctr,aes128-ctr,3des-ctr,arcfour256,arcfour128,arcfour,aes256-gcm@openssh.com,aes128-gcm@openssh.com,chacha20-poly1305@openssh.com")]
    [Description("The comma-separated list containing all allowable encryption algorithms.")]
    [DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
    public string SSHEncryptionAlgorithms {
      get {
        try {
          return obj.GetSshEncryptionAlgorithms();
        }
        catch(EngineException ex) {
          throw new RaldaRixException(ex, "SSHTunnel");
        }
      }
      set {
      	try {
      		obj.SetSshEncryptionAlgorithms(value);
      	}
      	catch(EngineException ex) {
      		throw new RaldaRixException(ex, "SSHTunnel");
      	}
      }
    }
    [Browsable(true)]
    [Category("SSHTunnel")]
    [DefaultValue("")]
    [Description("The address of the remote host. Domain names are resolved to IP addresses.")]
    [DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
    public string SSHForwardHost {
      get {
        try {
          return obj.GetSshForwardHost();
        }
        catch(EngineException ex) {
          throw new RaldaRixException(ex, "SSHTunnel");
        }
      }
      set {
      	try {
      		obj.SetSshForwardHost(value);
      	}
      	catch(EngineException ex) {
      		throw new RaldaRixException(ex, "SSHTunnel");
      	}
      }
    }
    [Browsable(true)]
    [Category("SSHTunnel")]
    [DefaultValue(0)]
    [Description("The Transmission Control Protocol (TCP) port in the remote host.")]
    [DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
    public int SSHForwardPort {
      get {
        try {
          return obj.GetSshForwardPort();
        }
        catch(EngineException ex) {
          throw new RaldaRixException(ex, "SSHTunnel");
        }
      }
      set {
      	try {
      		obj.SetSshForwardPort(value);
      	}
      	catch(EngineException ex) {
      		throw new RaldaRixException(ex, "SSHTunnel");
      	}
      }
    }
    [Browsable(true)]
    [Category("SSHTunnel")]
    [DefaultValue("")]
    [Description("The address of the Secure Shell (SSH) host.")]
    [DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
    public string SSHHost {
      get {
        try {
          return obj.GetSshHost();
        }
        catch(EngineException ex) {
          throw new RaldaRixException(ex, "SSHTunnel");
        }
      }
      set {
      	try {
      		obj.SetSshHost(value);
      	}
      	catch(EngineException ex) {
      		throw new RaldaRixException(ex, "SSHTunnel");
      	}
      }
    }
    [Browsable(true)]
    [Category("SSHTunnel")]
    [DefaultValue("")]
    [Description("The password for Secure Shell (SSH) password-based authentication.")]
    [DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
    public string SSHPassword {
      get {
        try {
          return obj.GetSshPassword();
        }
        catch(EngineException ex) {
          throw new RaldaRixException(ex, "SSHTunnel");
        }
      }
      set {
      	try {
      		obj.SetSshPassword(value);
      	}
      	catch(EngineException ex) {
      		throw new RaldaRixException(ex, "SSHTunnel");
      	}
      }
    }
    [Browsable(true)]
    [Category("SSHTunnel")]
    [DefaultValue(22)]
    [Description("The port on the Secure Shell (SSH) server where the SSH service is running; by default, 22.")]
    [DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
    public int SSHPort {
      get {
        try {
          return obj.GetSshPort();
        }
        catch(EngineException ex) {
          throw new RaldaRixException(ex, "SSHTunnel");
        }
      }
      set {
      	try {
      		obj.SetSshPort(value);
      	}
      	catch(EngineException ex) {
      		throw new RaldaRixException(ex, "SSHTunnel");
      	}
      }
    }
    [Browsable(true)]
    [Category("SSHTunnel")]
    [DefaultValue("")]
    [Description("The username for Secure Shell (SSH) authentication.")]
    [DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
    public string SSHUser {
      get {
        try {
          return obj.GetSshUser();
        }
        catch(EngineException ex) {
          throw new RaldaRixException(ex, "SSHTunnel");
        }
      }
      set {
      	try {
      		obj.SetSshUser(value);
      	}
      	catch(EngineException ex) {
      		throw new RaldaRixException(ex, "SSHTunnel");
      	}
      }
    }
    /// <summary>
    /// Some keys are answered here and return early without RTKCheck or the engine; any other
    /// string gets the runtime key check and is then handed to the engine's option parser.
    /// </summary>
    public string Config(string configurationString) {
      if (configurationString == "NodeID")
        return NodeIdentity.GetNodeId();
      if (configurationString == "BuildInfo")
        return "24.0.9045";
      if (configurationString == "MajorVersion")
        return "24";
      if (configurationString == "LicenseInfo")
        return LicenseHelper.GetLicenseInfo(81, typeof(SSHTunnel), rtk, "");
      // The text after the prefix is passed on; for "SetEditionAndPlat=X" the argument is "X", and
      // the method returns an empty string.
      if (configurationString.StartsWith("SetEditionAndPlat=", StringComparison.InvariantCulture)) {
        LicenseHelper.SetEditionAndPlatform(configurationString.Substring("SetEditionAndPlat=".Length));
        return "";
      }
      if (configurationString != null) {
        // The match ignores leading and trailing spaces and letter case and needs an '=' after the
        // first character; for example " usefipscompliantapi=true" enables FIPS mode and then
        // still goes on to ProcessOption.
        if (configurationString.Trim().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0)
          LicenseHelper.EnableFipsMode(rtk);
      }
      RTKCheck();
      try {
       return obj.ProcessOption(configurationString);
      }
      catch(EngineException ex) {
        throw new RaldaRixException(ex, "SSHTunnel");
      }
    }

    /// <summary>
    /// Every operation from here on runs RTKCheck before calling the engine, so a failed key check
    /// stops the call before any engine work starts.
    /// </summary>
    public void Connect() {
      RTKCheck();
      try {
        obj.Connect();
      }
      catch (EngineException ex) {
        throw new RaldaRixException(ex, "SSHTunnel");
      }
    }
    public byte[] DecodePacket(string encodedPacket) {
      RTKCheck();
      try {
        return obj.DecodePacket(encodedPacket);
      }
      catch (EngineException ex) {
        throw new RaldaRixException(ex, "SSHTunnel");
      }
    }
    /// <summary>
    /// Closes only the connection with the given ID through the engine; the listener and other
    /// connections are not touched.
    /// </summary>
    public void Disconnect(string connectionId) {
      RTKCheck();
      try {
        obj.CloseConnection(connectionId);
      }
      catch (EngineException ex) {
        throw new RaldaRixException(ex, "SSHTunnel");
      }
    }
    /// <summary>
    /// Passes straight to the engine's DoEvents, wrapping any engine error the same way as the
    /// other calls.
    /// </summary>
    public void DoEvents() {
      RTKCheck();
      try {
        obj.DoEvents();
      }
      catch (EngineException ex) {
        throw new RaldaRixException(ex, "SSHTunnel");
      }
    }
    public string EncodePacket(byte[] packet) {
      RTKCheck();
      try {
        return obj.EncodePacket(packet);
      }
      catch (EngineException ex) {
        throw new RaldaRixException(ex, "SSHTunnel");
      }
    }
    /// <summary>
    /// The value is returned as a string; GetSSHParamBytes reads the same field as raw bytes.
    /// </summary>
    public string GetSSHParam(byte[] payload, string field) {
      RTKCheck();
      try {
        return obj.GetSshParam(payload, field);
      }
      catch (EngineException ex) {
        throw new RaldaRixException(ex, "SSHTunnel");
      }
    }
    public byte[] GetSSHParamBytes(byte[] payload, string field) {
      RTKCheck();
      try {
        return obj.GetSshParamBytes(payload, field);
      }
      catch (EngineException ex) {
        throw new RaldaRixException(ex, "SSHTunnel");
      }
    }
    public void Reset() {
      RTKCheck();
      try {
        obj.Reset();
      }
      catch (EngineException ex) {
        throw new RaldaRixException(ex, "SSHTunnel");
      }
    }
    /// <summary>
    /// Returns the payload produced by the engine after the field is set; use the returned array
    /// rather than the one passed in.
    /// </summary>
    public byte[] SetSSHParam(byte[] payload, string fieldType, string fieldValue) {
      RTKCheck();
      try {
        return obj.SetSshParam(payload, fieldType, fieldValue);
      }
      catch (EngineException ex) {
        throw new RaldaRixException(ex, "SSHTunnel");
      }
    }
    public void Shutdown() {
      RTKCheck();
      try {
        obj.Shutdown();
      }
      catch (EngineException ex) {
        throw new RaldaRixException(ex, "SSHTunnel");
      }
    }
    /// <summary>
    /// Maps to the engine's Activate; StopListening maps to Deactivate.
    /// </summary>
    public void StartListening() {
      RTKCheck();
      try {
        obj.Activate();
      }
      catch (EngineException ex) {
        throw new RaldaRixException(ex, "SSHTunnel");
      }
    }
    public void StopListening() {
      RTKCheck();
      try {
        obj.Deactivate();
      }
      catch (EngineException ex) {
        throw new RaldaRixException(ex, "SSHTunnel");
      }
    }
  }
}
