/*
 * Wraps a SftpClient.SecureTransferSession engine in a designer-friendly Component that exposes
 * SSH, SFTP and remote-command features as properties, methods and events. The constructor creates
 * the engine, handing it this instance and a shared syncObj, applies starting settings, and then
 * validates licensing, either with a supplied runtime key or through LicenseManager. Properties
 * and operation methods forward to the engine, and calls that need a license are gated on the
 * runtime-key check. Each Fire method builds an event-args object stamped with the engine's
 * charset and raises the matching event. It raises the event inline or, through InvokeEvent, on
 * the InvokeThrough SynchronizationContext, and it turns handler exceptions into engine errors.
 * Dispose releases the license object and then the engine.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Threading;

namespace nsoftware.RaldaRix {
    /// <summary>
    /// LicenseProvider names the provider class that LicenseManager.Validate uses for this type in
    /// the constructor. DefaultEvent makes OnUploadComplete the event a designer opens by default.
    /// </summary>
    [LicenseProvider(typeof(SSHPlexExtraValues))]
    [DefaultEvent("OnUploadComplete")]
    public class SSHPlex : System.ComponentModel.Component ,SftpClient.IFtpFileEvents, SftpClient.ISshEvents2   {
        // Member variables.
        private SftpClient.SecureTransferSession obj;
    
        // Event handlers.
        public delegate void OnAppendCompleteHandler(object sender, SSHPlexAppendCompleteEventArgs e);
        /// <summary>
        /// Each delegate has the same shape: the component as sender plus an args class specific to
        /// that event. Each one is paired with an event and a Fire method of the same name further
        /// down.
        /// </summary>
        public delegate void OnConnectedHandler(object sender, SSHPlexConnectedEventArgs e);
        public delegate void OnConnectionStatusHandler(object sender, SSHPlexConnectionStatusEventArgs e);
        public delegate void OnCreateFileCompleteHandler(object sender, SSHPlexCreateFileCompleteEventArgs e);
        public delegate void OnDeleteFileCompleteHandler(object sender, SSHPlexDeleteFileCompleteEventArgs e);
        public delegate void OnDirListHandler(object sender, SSHPlexDirListEventArgs e);
        public delegate void OnDisconnectedHandler(object sender, SSHPlexDisconnectedEventArgs e);
        public delegate void OnDownloadCompleteHandler(object sender, SSHPlexDownloadCompleteEventArgs e);
        public delegate void OnEndTransferHandler(object sender, SSHPlexEndTransferEventArgs e);
        public delegate void OnErrorHandler(object sender, SSHPlexErrorEventArgs e);
        public delegate void OnExecuteCompleteHandler(object sender, SSHPlexExecuteCompleteEventArgs e);
        public delegate void OnListDirectoryCompleteHandler(object sender, SSHPlexListDirectoryCompleteEventArgs e);
        public delegate void OnLogHandler(object sender, SSHPlexLogEventArgs e);
        public delegate void OnMakeDirectoryCompleteHandler(object sender, SSHPlexMakeDirectoryCompleteEventArgs e);
        public delegate void OnRemoveDirectoryCompleteHandler(object sender, SSHPlexRemoveDirectoryCompleteEventArgs e);
        public delegate void OnRenameFileCompleteHandler(object sender, SSHPlexRenameFileCompleteEventArgs e);
        /// <summary>
        /// Args for this delegate and the next two carry a value that the handler can change and
        /// that its Fire method copies back into the caller's array.
        /// </summary>
        public delegate void OnSSHCustomAuthHandler(object sender, SSHPlexSSHCustomAuthEventArgs e);
        public delegate void OnSSHKeyboardInteractiveHandler(object sender, SSHPlexSSHKeyboardInteractiveEventArgs e);
        public delegate void OnSSHServerAuthenticationHandler(object sender, SSHPlexSSHServerAuthenticationEventArgs e);
        public delegate void OnSSHStatusHandler(object sender, SSHPlexSSHStatusEventArgs e);
        public delegate void OnStartTransferHandler(object sender, SSHPlexStartTransferEventArgs e);
        public delegate void OnStderrHandler(object sender, SSHPlexStderrEventArgs e);
        public delegate void OnStdoutHandler(object sender, SSHPlexStdoutEventArgs e);
        /// <summary>
        /// Transfer handlers can set Cancel, which FireTransfer writes back into the caller's
        /// one-element array after the handler returns.
        /// </summary>
        public delegate void OnTransferHandler(object sender, SSHPlexTransferEventArgs e);
        public delegate void OnUpdateFileAttributesCompleteHandler(object sender, SSHPlexUpdateFileAttributesCompleteEventArgs e);
        public delegate void OnUploadCompleteHandler(object sender, SSHPlexUploadCompleteEventArgs e);
                                
        #region ASP.NET Detection

    /// <summary>
    /// Private token for LicenseManager.LockContext and UnlockContext. While the context is locked
    /// with it, LicenseManager refuses changes to CurrentContext from code that does not hold this
    /// same object.
    /// </summary>
    private static readonly Object licenseManagerLock = new Object();
    /// <summary>
    /// Cached HTTP context consulted first by GetHttpContext. Only when it is null does the lookup
    /// fall back to GetHttpContextBase.
    /// </summary>
    private static Object httpCtx = null;

    /// <summary>
    /// Returns an object only when one is available; the constructor uses a non-null result to pick
    /// the runtime license-context branch.
    /// </summary>
    private static Object GetHttpContext() {
      try {
        return httpCtx ?? GetHttpContextBase();
      }
      catch {
        // Any exception from the lookup counts as "no HTTP context", so the constructor falls
        // through to the plain LicenseManager.Validate path instead of failing.
        return null;
      }
    }
    private static Object GetHttpContextBase() {
      return null;
    }

    #endregion

        /// <summary>
        /// Lock object created per instance. It is handed to the engine at construction, and
        /// InvokeEvent uses it both as its lock and as the object passed to ThreadHelper.WaitOn.
        /// </summary>
        private object syncObj = null;

    /// <summary>
    /// All constructors chain into the (container, rtk) overload; a null rtk means no explicit
    /// runtime key was given.
    /// </summary>
    public SSHPlex() : this(null, null) { }
    public SSHPlex(string rtk) : this(null, rtk) { }

    /// <summary>
    /// The container overload is the one the forms designer calls so the component appears in the
    /// container's component list.
    /// </summary>
    public SSHPlex(System.ComponentModel.IContainer container) : this(container, null) { }
    public SSHPlex(System.ComponentModel.IContainer container, string rtk) {
      //required for Windows.Forms Class Composition Designer support
      if (container != null) container.Add(this);

      // Engine creation and all starting settings share one try. An EngineException from any
      // setter silently skips the remaining ones. If the engine constructor itself throws, obj
      // stays null.
      try {
        // Created before the engine so the same instance can be passed into it and later locked by
        // InvokeEvent.
        syncObj = new object();
        // The component passes itself to the engine, which is why the class implements the
        // engine's file and SSH event interfaces.
        obj = new SftpClient.SecureTransferSession(this, syncObj);
        // Several of these starting values match the DefaultValue attributes on the properties
        // below: port 22, timeout 60, permissions "0600", compression "none,zlib", empty host,
        // user, password, file names, local port 0, no overwrite, start byte 0. This lets designer
        // serialization skip properties left at them.
        obj.SetProductName("RaldaRix"); obj.SetBuildNumber("9045"); obj.SetChannelType(0); obj.SetScpFilePermissions("0600");obj.SetLocalFile(""); obj.SetLocalPort(0); obj.SetOverwrite(false); obj.SetRemoteFileName(""); obj.SetUserAuthMode(2); obj.SetCompressionAlgorithms("none,zlib"); obj.SetEncryptionAlgorithms("aes256-ctr,aes192-ctr,aes128-ctr,3des-ctr,arcfour256,arcfour128,arcfour,aes256-gcm@openssh.com,aes128-gcm@openssh.com,chacha20-poly1305@openssh.com");obj.SetSshHost("");obj.SetPassword("");obj.SetSshPort(22);obj.SetUser(""); obj.SetStartByte(0L); obj.SetTimeoutUnits(60); 
      }
      catch(SftpClient.EngineException ) { }
      
      // handle the RuntimeLicense attribute
      if (rtk != null) { 
        // A key given to the constructor is stored first so that RTKCheck validates this key
        // rather than a null one.
        this.rtk = rtk;
        // Checking immediately means any exception from the key check surfaces from the
        // constructor. On success rtk_pass is set, so later gated calls skip the check.
        RTKCheck();
      }
      else if ((GetHttpContext() != null) && (System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime)) {
        // ASP.NET runtime environment, so validate with a runtime license context
        lock(typeof(System.ComponentModel.LicenseManager)) {
          // The current context is saved so the finally block can restore it whether or not
          // validation succeeds.
          System.ComponentModel.LicenseContext ctxt = System.ComponentModel.LicenseManager.CurrentContext; 
          try {
            // A runtime-mode license context replaces the current one only for the duration of
            // this Validate call.
            System.ComponentModel.LicenseManager.CurrentContext = new SftpClient.RuntimeLicenseContext2();
            // Locking after the swap stops other code from replacing CurrentContext while Validate
            // runs; the outer lock on the LicenseManager type serializes this block across
            // instances.
            System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
            // The License returned here is not stored and the empty catch swallows every
            // exception, so on this branch lob stays null and licensing never makes the
            // constructor throw.
            System.ComponentModel.LicenseManager.Validate(typeof(SSHPlex), this);
          }
          catch(Exception) {
          }
          finally { 
            // restore the CurrentContext property
            System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
            // UnlockContext has to come first: LicenseManager rejects setting CurrentContext while
            // the context is locked by another object, so reversing these two lines would throw
            // inside finally.
            System.ComponentModel.LicenseManager.CurrentContext = ctxt; 
          }
        }
      }
      else lob = System.ComponentModel.LicenseManager.Validate(typeof(SSHPlex), this);


    }

    /// <summary>Information about the component. Click to visit the product web page.</summary>
    [ParenthesizePropertyName(true),Editor(typeof(AboutSSHPlexTypeEditor),typeof(System.Drawing.Design.UITypeEditor)),DefaultValue("RaldaRix 2024 - www.nsoftware.com"),Description("Information about the component. Click to visit the product web page.")]
    public string About {
      // The getter returns a fixed product string. The empty setter lets designers and serializers
      // assign the property without error or effect.
      get { return "RaldaRix 2024 [Build 9045]"; }
      set { }
    }

    /// <summary>
    /// Runtime key from the constructor, the RuntimeLicense setter or the helper lookup in the
    /// getter; null means none is known yet.
    /// </summary>
    private string rtk = null;
    /// <summary>
    /// Set only after CheckRuntimeKey returns normally; while it is true, RTKCheck does nothing.
    /// </summary>
    private bool rtk_pass = false;
    /// <summary>Runtime license key (derived automatically from the development license).</summary>
    [Browsable(false), Description("Runtime license key (derived automatically from the development license)."), DefaultValue(""), Category("SSHPlex"), DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content)]
    public string RuntimeLicense {
      // The getter lazily fills rtk, so merely reading RuntimeLicense can change the key that
      // later RTKCheck and Config("LicenseInfo") calls use.
      get {
        // A cached non-empty key short-circuits the helper lookup; an empty cached string does
        // not, and triggers a new lookup.
        if ((rtk != null) && (rtk.Length > 0))
          return rtk;

        try {
          // _hc is only a ref argument the helper may write; its value is not used afterwards.
          int _hc = 0;
          // The helper's result is cached in rtk. Any exception leaves rtk unchanged and is
          // swallowed by the catch.
          rtk = SftpClient.LicenseHelper.GetRuntimeKey(20, typeof(SSHPlex), ref _hc);
        }
        catch { }
        // Callers never get null: a missing or failed lookup yields the empty string.
        return rtk ?? "";
      }
      // Null and empty assignments are ignored, so they leave any existing key in place.
      set { if ((value != null) && (value.Length > 0)) rtk = value;
// "-" clears the key. For example, assigning "-" first stores "-" through the line above, and this
// line then resets rtk to null. rtk_pass is not touched, so a check that already passed is not
// repeated for a later key.
if (value == "-") rtk = null; }
    }

    /// <summary>
    /// Runs the key check against rtk as it is at call time, which may be null, and runs it only
    /// until it succeeds once for this instance.
    /// </summary>
    void RTKCheck() {
      if (!rtk_pass) {
        // If the helper throws, the exception propagates to the caller with rtk_pass still false,
        // so the next gated call checks again.
        SftpClient.LicenseHelper.CheckRuntimeKey(20, typeof(SSHPlex), rtk);
        rtk_pass = true;
      }
    }
    /// <summary>
    /// License granted by LicenseManager.Validate on the desktop path of the constructor. It
    /// belongs to this component and is released in MyDispose.
    /// </summary>
    private System.ComponentModel.License lob = null;

    /// <summary>
    /// Releases the license before the engine. Each release is guarded by a null check.
    /// </summary>
    private void MyDispose() {
      if (lob != null) {
        lob.Dispose();
        // Clearing the field makes a second Dispose skip the license instead of disposing it
        // twice.
        lob = null;
      }
      // obj can be null when engine creation failed in the constructor, hence the guard.
      if (obj != null) obj.Dispose();
    }

    /// <summary>Cleans up the unsafe resources used by the component and optionally releases resources.</summary>
    protected override void Dispose(bool disposing) {
      // MyDispose runs for both disposing and finalizer-style calls, since the flag is not
      // consulted here.
      try {
        MyDispose();
      }
      finally {
        // base.Dispose runs in finally, so Component cleanup such as removal from its site's
        // container and the Disposed event still happens if releasing the license or engine
        // throws.
        base.Dispose(disposing);
      }
    }

    /// <summary>Fired when an <em>Append</em> operation completes.</summary>		
    [Description("Fired when an Append operation completes.")]
    public event OnAppendCompleteHandler OnAppendComplete;
    /// <summary>
    /// Public but hidden from editor completion. Like every Fire method below, it does nothing
    /// without a subscriber; otherwise it builds the args, stamps the charset, delivers the event
    /// and absorbs handler exceptions.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireAppendComplete(string operationId, int errorCode, string errorDescription, string localFile, string remoteFile, string remotePath) {
      // Testing for subscribers first avoids building an args object that nobody would receive.
      if (OnAppendComplete != null) { 
        SSHPlexAppendCompleteEventArgs e = new SSHPlexAppendCompleteEventArgs();
        // The charset is read from the engine on every fire, so each args object carries the
        // setting current at that moment.
        e.Charset = obj.GetCharset();
        // Values are written straight into the args' underscore-prefixed fields rather than
        // through constructor parameters.
        e._OperationId = operationId;e._ErrorCode = errorCode;e._ErrorDescription = errorDescription;e._LocalFile = localFile;e._RemoteFile = remoteFile;e._RemotePath = remotePath;
        // A handler exception is wrapped in an EngineException with code -1 and a message naming
        // the event. It is raised again through OnError via ReportEventError and recorded on the
        // engine with SetError, so it never propagates to the engine's calling thread.
        try { 
          // Marshal only when an invoker is set and the current thread's SynchronizationContext is
          // a different object. For example, with InvokeThrough set to a UI context, a fire from a
          // worker thread is posted, while a fire already on the UI thread calls the handler
          // inline and so never waits on itself.
          if ((invoker != null) && !(invoker == SynchronizationContext.Current)) {
            // InvokeEvent blocks until the posted handler has run and rethrows its exception here,
            // so the catch below treats the marshaled and direct paths alike.
            InvokeEvent(OnAppendComplete, e); 
          } else
            OnAppendComplete(this, e);

        }catch(Exception ex){SftpClient.EngineException ce = new SftpClient.EngineException(ex, -1, "An unhandled error occurred in the AppendComplete event handler: " + ex.Message);ReportEventError(ce);obj.SetError(ce);}
      }
    }

    /// <summary>Fired immediately after a connection completes (or fails).</summary>		
    [Description("Fired immediately after a connection completes (or fails).")]
    public event OnConnectedHandler OnConnected;
    /// <summary>
    /// Connection-level event: it carries only a status code and description, with no operation id,
    /// unlike the per-operation completion events.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireConnected(int statusCode, string description) {
      if (OnConnected != null) { 
        SSHPlexConnectedEventArgs e = new SSHPlexConnectedEventArgs();
        e.Charset = obj.GetCharset();
        e._StatusCode = statusCode;e._Description = description;
        // Same delivery and error handling as FireAppendComplete; a throwing Connected handler is
        // reported with a message naming Connected.
        try { 
          if ((invoker != null) && !(invoker == SynchronizationContext.Current)) {
            InvokeEvent(OnConnected, e); 
          } else
            OnConnected(this, e);

        }catch(Exception ex){SftpClient.EngineException ce = new SftpClient.EngineException(ex, -1, "An unhandled error occurred in the Connected event handler: " + ex.Message);ReportEventError(ce);obj.SetError(ce);}
      }
    }

    /// <summary>Fired to indicate changes in the connection state.</summary>		
    [Description("Fired to indicate changes in the connection state.")]
    public event OnConnectionStatusHandler OnConnectionStatus;
    /// <summary>
    /// Adds a connectionEvent string to the status code and description so one handler can tell the
    /// kinds of connection state changes apart.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireConnectionStatus(string connectionEvent, int statusCode, string description) {
      if (OnConnectionStatus != null) { 
        SSHPlexConnectionStatusEventArgs e = new SSHPlexConnectionStatusEventArgs();
        e.Charset = obj.GetCharset();
        e._ConnectionEvent = connectionEvent;e._StatusCode = statusCode;e._Description = description;
        try { 
          if ((invoker != null) && !(invoker == SynchronizationContext.Current)) {
            InvokeEvent(OnConnectionStatus, e); 
          } else
            OnConnectionStatus(this, e);

        }catch(Exception ex){SftpClient.EngineException ce = new SftpClient.EngineException(ex, -1, "An unhandled error occurred in the ConnectionStatus event handler: " + ex.Message);ReportEventError(ce);obj.SetError(ce);}
      }
    }

    /// <summary>Fired when a <em>CreateFile</em> operation completes (or fails).</summary>		
    [Description("Fired when a CreateFile operation completes (or fails).")]
    public event OnCreateFileCompleteHandler OnCreateFileComplete;
    /// <summary>
    /// Completion event for CreateFile; it has no local file, since only a remote path and file are
    /// involved.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireCreateFileComplete(string operationId, int errorCode, string errorDescription, string remoteFile, string remotePath) {
      if (OnCreateFileComplete != null) { 
        SSHPlexCreateFileCompleteEventArgs e = new SSHPlexCreateFileCompleteEventArgs();
        e.Charset = obj.GetCharset();
        e._OperationId = operationId;e._ErrorCode = errorCode;e._ErrorDescription = errorDescription;e._RemoteFile = remoteFile;e._RemotePath = remotePath;
        try { 
          if ((invoker != null) && !(invoker == SynchronizationContext.Current)) {
            InvokeEvent(OnCreateFileComplete, e); 
          } else
            OnCreateFileComplete(this, e);

        }catch(Exception ex){SftpClient.EngineException ce = new SftpClient.EngineException(ex, -1, "An unhandled error occurred in the CreateFileComplete event handler: " + ex.Message);ReportEventError(ce);obj.SetError(ce);}
      }
    }

    /// <summary>Fired when a <em>DeleteFile</em> operation completes (or fails).</summary>		
    [Description("Fired when a DeleteFile operation completes (or fails).")]
    public event OnDeleteFileCompleteHandler OnDeleteFileComplete;
    /// <summary>
    /// Completion event for DeleteFile; its argument shape matches FireCreateFileComplete.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireDeleteFileComplete(string operationId, int errorCode, string errorDescription, string remoteFile, string remotePath) {
      if (OnDeleteFileComplete != null) { 
        SSHPlexDeleteFileCompleteEventArgs e = new SSHPlexDeleteFileCompleteEventArgs();
        e.Charset = obj.GetCharset();
        e._OperationId = operationId;e._ErrorCode = errorCode;e._ErrorDescription = errorDescription;e._RemoteFile = remoteFile;e._RemotePath = remotePath;
        try { 
          if ((invoker != null) && !(invoker == SynchronizationContext.Current)) {
            InvokeEvent(OnDeleteFileComplete, e); 
          } else
            OnDeleteFileComplete(this, e);

        }catch(Exception ex){SftpClient.EngineException ce = new SftpClient.EngineException(ex, -1, "An unhandled error occurred in the DeleteFileComplete event handler: " + ex.Message);ReportEventError(ce);obj.SetError(ce);}
      }
    }

    /// <summary>Fired when a directory entry is received.</summary>		
    [Description("Fired when a directory entry is received.")]
    public event OnDirListHandler OnDirList;
    /// <summary>
    /// Raised per directory entry, so a large listing calls the handler once for each entry, each
    /// time with a fresh args object and a fresh charset read.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireDirList(string operationId, string dirEntry, string fileName, bool isDir, long fileSize, string fileTime, bool isSymlink) {
      if (OnDirList != null) { 
        SSHPlexDirListEventArgs e = new SSHPlexDirListEventArgs();
        e.Charset = obj.GetCharset();
        // fileSize is a long, so entries of 2 GB and more are reported without overflow; isDir and
        // isSymlink are independent flags.
        e._OperationId = operationId;e._DirEntry = dirEntry;e._FileName = fileName;e._IsDir = isDir;e._FileSize = fileSize;e._FileTime = fileTime;e._IsSymlink = isSymlink;
        try { 
          if ((invoker != null) && !(invoker == SynchronizationContext.Current)) {
            InvokeEvent(OnDirList, e); 
          } else
            OnDirList(this, e);

        }catch(Exception ex){SftpClient.EngineException ce = new SftpClient.EngineException(ex, -1, "An unhandled error occurred in the DirList event handler: " + ex.Message);ReportEventError(ce);obj.SetError(ce);}
      }
    }

    /// <summary>Fired when a connection is closed.</summary>		
    [Description("Fired when a connection is closed.")]
    public event OnDisconnectedHandler OnDisconnected;
    /// <summary>
    /// Mirrors FireConnected; a throwing handler here is still reported through OnError and
    /// SetError.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireDisconnected(int statusCode, string description) {
      if (OnDisconnected != null) { 
        SSHPlexDisconnectedEventArgs e = new SSHPlexDisconnectedEventArgs();
        e.Charset = obj.GetCharset();
        e._StatusCode = statusCode;e._Description = description;
        try { 
          if ((invoker != null) && !(invoker == SynchronizationContext.Current)) {
            InvokeEvent(OnDisconnected, e); 
          } else
            OnDisconnected(this, e);

        }catch(Exception ex){SftpClient.EngineException ce = new SftpClient.EngineException(ex, -1, "An unhandled error occurred in the Disconnected event handler: " + ex.Message);ReportEventError(ce);obj.SetError(ce);}
      }
    }

    /// <summary>Fired when a <em>Download</em> operation completes (or fails).</summary>		
    [Description("Fired when a Download operation completes (or fails).")]
    public event OnDownloadCompleteHandler OnDownloadComplete;
    /// <summary>
    /// Completion event for Download; it carries both the local and remote sides of the transfer
    /// along with the error fields.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireDownloadComplete(string operationId, int errorCode, string errorDescription, string localFile, string remoteFile, string remotePath) {
      if (OnDownloadComplete != null) { 
        SSHPlexDownloadCompleteEventArgs e = new SSHPlexDownloadCompleteEventArgs();
        e.Charset = obj.GetCharset();
        e._OperationId = operationId;e._ErrorCode = errorCode;e._ErrorDescription = errorDescription;e._LocalFile = localFile;e._RemoteFile = remoteFile;e._RemotePath = remotePath;
        try { 
          if ((invoker != null) && !(invoker == SynchronizationContext.Current)) {
            InvokeEvent(OnDownloadComplete, e); 
          } else
            OnDownloadComplete(this, e);

        }catch(Exception ex){SftpClient.EngineException ce = new SftpClient.EngineException(ex, -1, "An unhandled error occurred in the DownloadComplete event handler: " + ex.Message);ReportEventError(ce);obj.SetError(ce);}
      }
    }

    /// <summary>Fired when a file completes downloading/uploading.</summary>		
    [Description("Fired when a file completes downloading/uploading.")]
    public event OnEndTransferHandler OnEndTransfer;
    /// <summary>
    /// direction is passed through as a raw int; this method does not interpret it.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireEndTransfer(string operationId, int direction, string localFile, string remoteFile, string remotePath) {
      if (OnEndTransfer != null) { 
        SSHPlexEndTransferEventArgs e = new SSHPlexEndTransferEventArgs();
        e.Charset = obj.GetCharset();
        e._OperationId = operationId;e._Direction = direction;e._LocalFile = localFile;e._RemoteFile = remoteFile;e._RemotePath = remotePath;
        try { 
          if ((invoker != null) && !(invoker == SynchronizationContext.Current)) {
            InvokeEvent(OnEndTransfer, e); 
          } else
            OnEndTransfer(this, e);

        }catch(Exception ex){SftpClient.EngineException ce = new SftpClient.EngineException(ex, -1, "An unhandled error occurred in the EndTransfer event handler: " + ex.Message);ReportEventError(ce);obj.SetError(ce);}
      }
    }

    /// <summary>Information about errors during data delivery.</summary>		
    [Description("Information about errors during data delivery.")]
    public event OnErrorHandler OnError;
    /// <summary>
    /// Error event fired by the engine itself; its handler exceptions take a shorter path than the
    /// other Fire methods.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireError(string operationId, int errorCode, string description, string localFile, string remoteFile) {
      if (OnError != null) { 
        SSHPlexErrorEventArgs e = new SSHPlexErrorEventArgs();
        e.Charset = obj.GetCharset();
        // Unlike the other args types, the operation id goes into a lower-case _operationId field.
        e._operationId = operationId;e._ErrorCode = errorCode;e._Description = description;e._LocalFile = localFile;e._RemoteFile = remoteFile;
        // The catch below skips ReportEventError, so a throwing OnError handler is not raised a
        // second time for its own failure; the error is only recorded with SetError.
        try { 
          if ((invoker != null) && !(invoker == SynchronizationContext.Current)) {
            InvokeEvent(OnError, e); 
          } else
            OnError(this, e);

        }catch(Exception ex){SftpClient.EngineException ce = new SftpClient.EngineException(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);obj.SetError(ce);}
      }
    }

    /// <summary>Fired when an <em>Execute</em> operation completes (or fails).</summary>		
    [Description("Fired when an Execute operation completes (or fails).")]
    public event OnExecuteCompleteHandler OnExecuteComplete;
    /// <summary>
    /// exitStatus is the remote command's status as the engine reports it, kept separate from
    /// errorCode, which describes the operation itself.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireExecuteComplete(string operationId, int errorCode, string errorDescription, int exitStatus) {
      if (OnExecuteComplete != null) { 
        SSHPlexExecuteCompleteEventArgs e = new SSHPlexExecuteCompleteEventArgs();
        e.Charset = obj.GetCharset();
        e._OperationId = operationId;e._ErrorCode = errorCode;e._ErrorDescription = errorDescription;e._ExitStatus = exitStatus;
        try { 
          if ((invoker != null) && !(invoker == SynchronizationContext.Current)) {
            InvokeEvent(OnExecuteComplete, e); 
          } else
            OnExecuteComplete(this, e);

        }catch(Exception ex){SftpClient.EngineException ce = new SftpClient.EngineException(ex, -1, "An unhandled error occurred in the ExecuteComplete event handler: " + ex.Message);ReportEventError(ce);obj.SetError(ce);}
      }
    }

    /// <summary>Fired when a <em>ListDirectory</em> operation completes (or fails).</summary>		
    [Description("Fired when a ListDirectory operation completes (or fails).")]
    public event OnListDirectoryCompleteHandler OnListDirectoryComplete;
    /// <summary>
    /// Fired once per ListDirectory operation, after the per-entry DirList events that share its
    /// operation id.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireListDirectoryComplete(string operationId, int errorCode, string errorDescription, string remotePath) {
      if (OnListDirectoryComplete != null) { 
        SSHPlexListDirectoryCompleteEventArgs e = new SSHPlexListDirectoryCompleteEventArgs();
        e.Charset = obj.GetCharset();
        e._OperationId = operationId;e._ErrorCode = errorCode;e._ErrorDescription = errorDescription;e._RemotePath = remotePath;
        try { 
          if ((invoker != null) && !(invoker == SynchronizationContext.Current)) {
            InvokeEvent(OnListDirectoryComplete, e); 
          } else
            OnListDirectoryComplete(this, e);

        }catch(Exception ex){SftpClient.EngineException ce = new SftpClient.EngineException(ex, -1, "An unhandled error occurred in the ListDirectoryComplete event handler: " + ex.Message);ReportEventError(ce);obj.SetError(ce);}
      }
    }

    /// <summary>Fired once for each log message.</summary>		
    [Description("Fired once for each log message.")]
    public event OnLogHandler OnLog;
    /// <summary>
    /// Log events can be frequent; every one still pays a charset read and, with InvokeThrough set,
    /// a blocking cross-thread post.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireLog(int logLevel, string message, string logType) {
      if (OnLog != null) { 
        SSHPlexLogEventArgs e = new SSHPlexLogEventArgs();
        e.Charset = obj.GetCharset();
        e._LogLevel = logLevel;e._Message = message;e._LogType = logType;
        try { 
          if ((invoker != null) && !(invoker == SynchronizationContext.Current)) {
            InvokeEvent(OnLog, e); 
          } else
            OnLog(this, e);

        }catch(Exception ex){SftpClient.EngineException ce = new SftpClient.EngineException(ex, -1, "An unhandled error occurred in the Log event handler: " + ex.Message);ReportEventError(ce);obj.SetError(ce);}
      }
    }

    /// <summary>Fired when a <em>MakeDirectory</em> operation completes (or fails).</summary>		
    [Description("Fired when a MakeDirectory operation completes (or fails).")]
    public event OnMakeDirectoryCompleteHandler OnMakeDirectoryComplete;
    /// <summary>
    /// Completion event for MakeDirectory; it carries only the remote path besides the error
    /// fields.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireMakeDirectoryComplete(string operationId, int errorCode, string errorDescription, string remotePath) {
      if (OnMakeDirectoryComplete != null) { 
        SSHPlexMakeDirectoryCompleteEventArgs e = new SSHPlexMakeDirectoryCompleteEventArgs();
        e.Charset = obj.GetCharset();
        e._OperationId = operationId;e._ErrorCode = errorCode;e._ErrorDescription = errorDescription;e._RemotePath = remotePath;
        try { 
          if ((invoker != null) && !(invoker == SynchronizationContext.Current)) {
            InvokeEvent(OnMakeDirectoryComplete, e); 
          } else
            OnMakeDirectoryComplete(this, e);

        }catch(Exception ex){SftpClient.EngineException ce = new SftpClient.EngineException(ex, -1, "An unhandled error occurred in the MakeDirectoryComplete event handler: " + ex.Message);ReportEventError(ce);obj.SetError(ce);}
      }
    }

    /// <summary>Fired when a <em>RemoveDirectory</em> operation completes (or fails).</summary>		
    [Description("Fired when a RemoveDirectory operation completes (or fails).")]
    public event OnRemoveDirectoryCompleteHandler OnRemoveDirectoryComplete;
    /// <summary>
    /// Carries directoryName in addition to remotePath, unlike FireMakeDirectoryComplete.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireRemoveDirectoryComplete(string operationId, int errorCode, string errorDescription, string directoryName, string remotePath) {
      if (OnRemoveDirectoryComplete != null) { 
        SSHPlexRemoveDirectoryCompleteEventArgs e = new SSHPlexRemoveDirectoryCompleteEventArgs();
        e.Charset = obj.GetCharset();
        e._OperationId = operationId;e._ErrorCode = errorCode;e._ErrorDescription = errorDescription;e._DirectoryName = directoryName;e._RemotePath = remotePath;
        try { 
          if ((invoker != null) && !(invoker == SynchronizationContext.Current)) {
            InvokeEvent(OnRemoveDirectoryComplete, e); 
          } else
            OnRemoveDirectoryComplete(this, e);

        }catch(Exception ex){SftpClient.EngineException ce = new SftpClient.EngineException(ex, -1, "An unhandled error occurred in the RemoveDirectoryComplete event handler: " + ex.Message);ReportEventError(ce);obj.SetError(ce);}
      }
    }

    /// <summary>Fired when a <em>RenameFile</em> operation completes (or fails).</summary>		
    [Description("Fired when a RenameFile operation completes (or fails).")]
    public event OnRenameFileCompleteHandler OnRenameFileComplete;
    /// <summary>
    /// newFileName travels with the original remoteFile so one handler sees both names of the
    /// rename.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireRenameFileComplete(string operationId, int errorCode, string errorDescription, string remoteFile, string remotePath, string newFileName) {
      if (OnRenameFileComplete != null) { 
        SSHPlexRenameFileCompleteEventArgs e = new SSHPlexRenameFileCompleteEventArgs();
        e.Charset = obj.GetCharset();
        e._OperationId = operationId;e._ErrorCode = errorCode;e._ErrorDescription = errorDescription;e._RemoteFile = remoteFile;e._RemotePath = remotePath;e._NewFileName = newFileName;
        try { 
          if ((invoker != null) && !(invoker == SynchronizationContext.Current)) {
            InvokeEvent(OnRenameFileComplete, e); 
          } else
            OnRenameFileComplete(this, e);

        }catch(Exception ex){SftpClient.EngineException ce = new SftpClient.EngineException(ex, -1, "An unhandled error occurred in the RenameFileComplete event handler: " + ex.Message);ReportEventError(ce);obj.SetError(ce);}
      }
    }

    /// <summary>Fired when the component is doing a custom authentication.</summary>		
    [Description("Fired when the component is doing a custom authentication.")]
    public event OnSSHCustomAuthHandler OnSSHCustomAuth;
    /// <summary>
    /// packet is a one-element in/out slot: element 0 is copied into the args before the handler
    /// runs and copied back afterwards.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSSHCustomAuth(string[] packet) {
      if (OnSSHCustomAuth != null) { 
        SSHPlexSSHCustomAuthEventArgs e = new SSHPlexSSHCustomAuthEventArgs();
        e.Charset = obj.GetCharset();
        // This indexing happens outside the try, so a null or empty array throws straight to the
        // caller instead of being reported through OnError.
        e._Packet = packet[0];
        try { 
          if ((invoker != null) && !(invoker == SynchronizationContext.Current)) {
            InvokeEvent(OnSSHCustomAuth, e); 
          } else
            OnSSHCustomAuth(this, e);

        }catch(Exception ex){SftpClient.EngineException ce = new SftpClient.EngineException(ex, -1, "An unhandled error occurred in the SSHCustomAuth event handler: " + ex.Message);ReportEventError(ce);obj.SetError(ce);}
        // The write-back follows the catch, so even a handler that threw leaves whatever value it
        // had set before throwing.
        packet[0] = e._Packet;
      }
    }

    /// <summary>Fired when the component receives a request for user input from the server.</summary>		
    [Description("Fired when the component receives a request for user input from the server.")]
    public event OnSSHKeyboardInteractiveHandler OnSSHKeyboardInteractive;
    /// <summary>
    /// response is a one-element in/out slot holding the answer to the server's prompt;
    /// echoResponse is input only.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSSHKeyboardInteractive(string name, string instructions, string prompt, string[] response, bool echoResponse) {
      if (OnSSHKeyboardInteractive != null) { 
        SSHPlexSSHKeyboardInteractiveEventArgs e = new SSHPlexSSHKeyboardInteractiveEventArgs();
        e.Charset = obj.GetCharset();
        // The incoming response[0] becomes the handler's starting value, so a handler that leaves
        // Response untouched returns it unchanged.
        e._Name = name;e._Instructions = instructions;e._Prompt = prompt;e._Response = response[0];e._EchoResponse = echoResponse;
        try { 
          if ((invoker != null) && !(invoker == SynchronizationContext.Current)) {
            InvokeEvent(OnSSHKeyboardInteractive, e); 
          } else
            OnSSHKeyboardInteractive(this, e);

        }catch(Exception ex){SftpClient.EngineException ce = new SftpClient.EngineException(ex, -1, "An unhandled error occurred in the SSHKeyboardInteractive event handler: " + ex.Message);ReportEventError(ce);obj.SetError(ce);}
        // Written back after the catch, so the caller always sees the args' final Response,
        // including after a handler exception.
        response[0] = e._Response;
      }
    }

    /// <summary>Fired after the server presents its public key to the client.</summary>		
    [Description("Fired after the server presents its public key to the client.")]
    public event OnSSHServerAuthenticationHandler OnSSHServerAuthentication;
    /// <summary>
    /// accept is a one-element in/out decision slot. The host key, fingerprint, algorithm and
    /// certificate fields are input only.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSSHServerAuthentication(byte[] hostKey, string fingerprint, string keyAlgorithm, string certSubject, string certIssuer, string status, bool[] accept) {
      if (OnSSHServerAuthentication != null) { 
        SSHPlexSSHServerAuthenticationEventArgs e = new SSHPlexSSHServerAuthenticationEventArgs();
        e.Charset = obj.GetCharset();
        // The handler starts from the incoming decision. For example, if accept[0] arrives false
        // and the handler sets Accept to true after comparing Fingerprint, true is written back
        // below.
        e._HostKeyB = hostKey;e._Fingerprint = fingerprint;e._KeyAlgorithm = keyAlgorithm;e._CertSubject = certSubject;e._CertIssuer = certIssuer;e._Status = status;e._Accept = accept[0];
        try { 
          if ((invoker != null) && !(invoker == SynchronizationContext.Current)) {
            InvokeEvent(OnSSHServerAuthentication, e); 
          } else
            OnSSHServerAuthentication(this, e);

        }catch(Exception ex){SftpClient.EngineException ce = new SftpClient.EngineException(ex, -1, "An unhandled error occurred in the SSHServerAuthentication event handler: " + ex.Message);ReportEventError(ce);obj.SetError(ce);}
        // Written back even when the handler threw, so an Accept value set before the exception
        // still takes effect.
        accept[0] = e._Accept;
      }
    }

    /// <summary>Fired to track the progress of the secure connection.</summary>		
    [Description("Fired to track the progress of the secure connection.")]
    public event OnSSHStatusHandler OnSSHStatus;
    /// <summary>
    /// Single-string status event with no operation id or error fields.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSSHStatus(string message) {
      if (OnSSHStatus != null) { 
        SSHPlexSSHStatusEventArgs e = new SSHPlexSSHStatusEventArgs();
        e.Charset = obj.GetCharset();
        e._Message = message;
        try { 
          if ((invoker != null) && !(invoker == SynchronizationContext.Current)) {
            InvokeEvent(OnSSHStatus, e); 
          } else
            OnSSHStatus(this, e);

        }catch(Exception ex){SftpClient.EngineException ce = new SftpClient.EngineException(ex, -1, "An unhandled error occurred in the SSHStatus event handler: " + ex.Message);ReportEventError(ce);obj.SetError(ce);}
      }
    }

    /// <summary>Fired when a file starts downloading/uploading.</summary>		
    [Description("Fired when a file starts downloading/uploading.")]
    public event OnStartTransferHandler OnStartTransfer;
    /// <summary>
    /// filePermissions is a one-element in/out slot, letting a handler change the permissions for
    /// the file about to transfer.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireStartTransfer(string operationId, int direction, string localFile, string remoteFile, string remotePath, string[] filePermissions) {
      if (OnStartTransfer != null) { 
        SSHPlexStartTransferEventArgs e = new SSHPlexStartTransferEventArgs();
        e.Charset = obj.GetCharset();
        // Element 0 is read here outside the try, so the array must have at least one element.
        e._OperationId = operationId;e._Direction = direction;e._LocalFile = localFile;e._RemoteFile = remoteFile;e._RemotePath = remotePath;e._FilePermissions = filePermissions[0];
        try { 
          if ((invoker != null) && !(invoker == SynchronizationContext.Current)) {
            InvokeEvent(OnStartTransfer, e); 
          } else
            OnStartTransfer(this, e);

        }catch(Exception ex){SftpClient.EngineException ce = new SftpClient.EngineException(ex, -1, "An unhandled error occurred in the StartTransfer event handler: " + ex.Message);ReportEventError(ce);obj.SetError(ce);}
        // Copied back after the handler returns or throws, so the caller reads the handler's final
        // FilePermissions.
        filePermissions[0] = e._FilePermissions;
      }
    }

    /// <summary>Fired when data (complete lines) come in through stderr.</summary>		
    [Description("Fired when data (complete lines) come in through stderr.")]
    public event OnStderrHandler OnStderr;
    /// <summary>
    /// Output arrives as raw bytes in _TextB; converting them to text is left to the args, which
    /// carry the charset stamped above.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireStderr(string operationId, byte[] text) {
      if (OnStderr != null) { 
        SSHPlexStderrEventArgs e = new SSHPlexStderrEventArgs();
        e.Charset = obj.GetCharset();
        e._OperationId = operationId;e._TextB = text;
        try { 
          if ((invoker != null) && !(invoker == SynchronizationContext.Current)) {
            InvokeEvent(OnStderr, e); 
          } else
            OnStderr(this, e);

        }catch(Exception ex){SftpClient.EngineException ce = new SftpClient.EngineException(ex, -1, "An unhandled error occurred in the Stderr event handler: " + ex.Message);ReportEventError(ce);obj.SetError(ce);}
      }
    }

    /// <summary>Fired when data (complete lines) come in through stdout.</summary>		
    [Description("Fired when data (complete lines) come in through stdout.")]
    public event OnStdoutHandler OnStdout;
    /// <summary>
    /// Same shape as FireStderr but raised for the stdout stream.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireStdout(string operationId, byte[] text) {
      if (OnStdout != null) { 
        SSHPlexStdoutEventArgs e = new SSHPlexStdoutEventArgs();
        e.Charset = obj.GetCharset();
        e._OperationId = operationId;e._TextB = text;
        try { 
          if ((invoker != null) && !(invoker == SynchronizationContext.Current)) {
            InvokeEvent(OnStdout, e); 
          } else
            OnStdout(this, e);

        }catch(Exception ex){SftpClient.EngineException ce = new SftpClient.EngineException(ex, -1, "An unhandled error occurred in the Stdout event handler: " + ex.Message);ReportEventError(ce);obj.SetError(ce);}
      }
    }

    /// <summary>Fired during file download/upload.</summary>		
    [Description("Fired during file download/upload.")]
    public event OnTransferHandler OnTransfer;
    /// <summary>
    /// Progress event: bytesTransferred is a long count and percentDone an int, and cancel is a
    /// one-element in/out flag.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTransfer(string operationId, int direction, string localFile, string remoteFile, string remotePath, long bytesTransferred, int percentDone, byte[] text, bool[] cancel) {
      if (OnTransfer != null) { 
        SSHPlexTransferEventArgs e = new SSHPlexTransferEventArgs();
        e.Charset = obj.GetCharset();
        // text carries the bytes for this step as received; the args hold a reference to the same
        // array.
        e._OperationId = operationId;e._Direction = direction;e._LocalFile = localFile;e._RemoteFile = remoteFile;e._RemotePath = remotePath;e._BytesTransferred = bytesTransferred;e._PercentDone = percentDone;e._TextB = text;e._Cancel = cancel[0];
        try { 
          if ((invoker != null) && !(invoker == SynchronizationContext.Current)) {
            InvokeEvent(OnTransfer, e); 
          } else
            OnTransfer(this, e);

        }catch(Exception ex){SftpClient.EngineException ce = new SftpClient.EngineException(ex, -1, "An unhandled error occurred in the Transfer event handler: " + ex.Message);ReportEventError(ce);obj.SetError(ce);}
        // Cancel write-back: for example, a handler that sets Cancel once PercentDone exceeds 50
        // leaves cancel[0] true when this method returns.
        cancel[0] = e._Cancel;
      }
    }

    /// <summary>Fired when a <em>UpdateFileAttributes</em> operation completes (or fails).</summary>		
    [Description("Fired when a UpdateFileAttributes operation completes (or fails).")]
    public event OnUpdateFileAttributesCompleteHandler OnUpdateFileAttributesComplete;
    /// <summary>
    /// Completion event for UpdateFileAttributes; its argument shape matches the create and delete
    /// completions.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireUpdateFileAttributesComplete(string operationId, int errorCode, string errorDescription, string remoteFile, string remotePath) {
      if (OnUpdateFileAttributesComplete != null) { 
        SSHPlexUpdateFileAttributesCompleteEventArgs e = new SSHPlexUpdateFileAttributesCompleteEventArgs();
        e.Charset = obj.GetCharset();
        e._OperationId = operationId;e._ErrorCode = errorCode;e._ErrorDescription = errorDescription;e._RemoteFile = remoteFile;e._RemotePath = remotePath;
        try { 
          if ((invoker != null) && !(invoker == SynchronizationContext.Current)) {
            InvokeEvent(OnUpdateFileAttributesComplete, e); 
          } else
            OnUpdateFileAttributesComplete(this, e);

        }catch(Exception ex){SftpClient.EngineException ce = new SftpClient.EngineException(ex, -1, "An unhandled error occurred in the UpdateFileAttributesComplete event handler: " + ex.Message);ReportEventError(ce);obj.SetError(ce);}
      }
    }

    /// <summary>Fired when an <em>Upload</em> operation completes (or fails).</summary>		
    [Description("Fired when an Upload operation completes (or fails).")]
    public event OnUploadCompleteHandler OnUploadComplete;
    /// <summary>
    /// Completion event for Upload; its argument shape matches FireDownloadComplete.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireUploadComplete(string operationId, int errorCode, string errorDescription, string localFile, string remoteFile, string remotePath) {
      if (OnUploadComplete != null) { 
        SSHPlexUploadCompleteEventArgs e = new SSHPlexUploadCompleteEventArgs();
        e.Charset = obj.GetCharset();
        e._OperationId = operationId;e._ErrorCode = errorCode;e._ErrorDescription = errorDescription;e._LocalFile = localFile;e._RemoteFile = remoteFile;e._RemotePath = remotePath;
        try { 
          if ((invoker != null) && !(invoker == SynchronizationContext.Current)) {
            InvokeEvent(OnUploadComplete, e); 
          } else
            OnUploadComplete(this, e);

        }catch(Exception ex){SftpClient.EngineException ce = new SftpClient.EngineException(ex, -1, "An unhandled error occurred in the UploadComplete event handler: " + ex.Message);ReportEventError(ce);obj.SetError(ce);}
      }
    }



    /// <summary>
    /// Raises OnError synchronously on the current thread, bypassing InvokeThrough. Only ErrorCode
    /// and Description are filled; Charset and the operation and file fields stay at their
    /// defaults.
    /// </summary>
    private void ReportEventError(SftpClient.EngineException ce)
    {
	    
      // Without an OnError subscriber, the handler failure is only recorded by the caller's
      // SetError.
      if (OnError != null)
      {
	    SSHPlexErrorEventArgs ee = new SSHPlexErrorEventArgs();
        ee._ErrorCode = ce.GetErrorCode();
        ee._Description = ce.GetDescription();
        // An exception thrown by this handler is not caught here; it escapes from the calling Fire
        // method's catch block before SetError runs.
        OnError(this, ee);
      }
    }

    /// <summary>
    /// Null by default, in which case every Fire method calls handlers inline on the thread that
    /// raised the event.
    /// </summary>
    private SynchronizationContext invoker;
    /// <summary>If set, events are posted through this synchronization context; if <c>null</c>, events are fired directly.</summary>
    [DefaultValue(null), Browsable(true), Description("If set to a valid Control, all event calls are synchronized through it.")]
    public SynchronizationContext InvokeThrough {
      // Any SynchronizationContext works here, not only one belonging to a control.
      get { return this.invoker; }
      set { invoker = value; }
    }

    /// <summary>
    /// Delivers one event on the invoker's context and blocks the firing thread until the handler
    /// has finished.
    /// </summary>
    private void InvokeEvent(System.Delegate onEventDelegate, Object onEventArgs) {
      lock (syncObj) { // we can't allow data events to
        // be invoked while other events are being processed.
        bool finished = false;
        // Holds the handler's exception from inside the posted callback so it can be rethrown on
        // the firing thread.
        System.Exception error = null;
        // Post is asynchronous, so completion is signalled through the captured finished flag
        // instead of a return value. The callback's obj parameter shadows the engine field and is
        // not used.
        invoker.Post(delegate(Object obj) {
          try {
            // DynamicInvoke runs every handler attached to the multicast delegate, in order, with
            // this component and the args.
            onEventDelegate.DynamicInvoke(new Object[] { this, onEventArgs });
          }
          catch (System.Exception ex) {
            // DynamicInvoke wraps handler exceptions in TargetInvocationException. Unwrapping
            // gives the Fire method's catch the handler's own exception and message.
            error = (ex is System.Reflection.TargetInvocationException && ex.InnerException != null) ? ex.InnerException : ex;
          }
          finally {
            // Set in finally so the wait loop below ends whether the handler returned or threw.
            finished = true;
          }
        }, null);
        // Repeats short timed waits on syncObj until the posted callback has set finished.
        while (!finished) {
          SftpClient.ThreadHelper.WaitOn(syncObj, 10); // a timeout is necessary to ensure no deadlock.
        }
        // The rethrow leaves the lock block, which releases syncObj before the Fire method's catch
        // runs.
        if (error != null)
          throw error;
      }
    }

#region Properties

    /// <summary>Gets or sets an object that can be used to synchronize access to this component.</summary>
    [Browsable(false), DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden), Description("Gets or sets an object that can be used to synchronize access to this component.")]
    public Object SyncRoot {
      // Stored in the engine; this component keeps no copy of its own.
      get {
        return obj.GetSyncRoot();
      }
      set {
        obj.SetSyncRoot(value);
      }
    }


    /// <summary>Specifies the Channel Type to be used by the component.</summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), Browsable(true), Category("SSHPlex"), DefaultValue(SSHPlexChannelTypes.cstSShell), Description("Specifies the Channel Type to be used by the component.")]
    public SSHPlexChannelTypes ChannelType {
      // Every property accessor below converts EngineException into RaldaRixException tagged
      // "SSHPlex", so callers see only one exception type.
      get {
        try {
          // The engine's int is cast without a range check, so a value with no named member still
          // comes back as that enum value.
          return (SSHPlexChannelTypes)obj.GetChannelType();
        } catch(SftpClient.EngineException ex) {
          throw new RaldaRixException(ex, "SSHPlex");
        }
      }
      set {
        try {
          // The enum's numeric value is what reaches the engine.
          obj.SetChannelType((int) value);
        }      catch(SftpClient.EngineException ex) {
          throw new RaldaRixException(ex, "SSHPlex");
        }
      }
    }


    /// <summary>Whether the component is connected.</summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false), Category("SSHPlex"), DefaultValue(false), ReadOnly(true), Description("Whether the component is connected.")]
    public bool Connected {
      get {
        try {
          // Read-only here; connecting goes through Connect or SSHLogon and disconnecting through
          // Disconnect or SSHLogoff.
          return obj.IsConnected();
        } catch(SftpClient.EngineException ex) {
          throw new RaldaRixException(ex, "SSHPlex");
        }
      }
    }


    /// <summary>Collection of entries resulting in the last directory listing.</summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), Browsable(false), Category("SSHPlex"), Description("Collection of entries resulting in the last directory listing.")]
    public DirEntryList DirList {
      get {
        try {
          // A new DirEntryList is built on every read, so two reads return distinct wrapper
          // objects.
          return new DirEntryList(obj.GetDirectoryEntries(), true);
        } catch(SftpClient.EngineException ex) {
          throw new RaldaRixException(ex, "SSHPlex");
        }
      }
    }


    /// <summary>The attributes of the RemoteFile .</summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false), Category("SSHPlex"), Description("The attributes of the RemoteFile .")]
    public SFTPFileAttributes FileAttributes {
      get {
        try {
          SftpClient.SftpAttributes ret__val = obj.GetFileAttributes();
          // Null from the engine maps to null; otherwise the engine object is wrapped in a new
          // SFTPFileAttributes on each read.
          return ret__val != null ? new SFTPFileAttributes(ret__val) : null;
        } catch(SftpClient.EngineException ex) {
          throw new RaldaRixException(ex, "SSHPlex");
        }
      }
      set  {
        try {
          // Unwrap hands the engine its own object back; null is passed on as null.
          obj.SetFileAttributes( value != null ? value.Unwrap() : null );
        } catch(SftpClient.EngineException ex) {
          throw new RaldaRixException(ex, "SSHPlex");
        }
      }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeFileAttributes() {
      // Designer serialization convention: the property is written only when this returns true. It
      // calls the getter, so a RaldaRixException from the engine surfaces during serialization.
      return FileAttributes != null;
    }
    

    /// <summary>The file permissions for the RemoteFile .</summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), Browsable(true), Category("SSHPlex"), DefaultValue("0600"), Description("The file permissions for the RemoteFile .")]
    public string FilePermissions {
      get {
        try {
          // Backed by the engine's SCP permission setting, which the constructor starts at "0600".
          return obj.GetScpFilePermissions();
        } catch(SftpClient.EngineException ex) {
          throw new RaldaRixException(ex, "SSHPlex");
        }
      }
      set {
        try {
          obj.SetScpFilePermissions(value);
        }      catch(SftpClient.EngineException ex) {
          throw new RaldaRixException(ex, "SSHPlex");
        }
      }
    }


    /// <summary>A set of properties related to firewall access.</summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Browsable(true), Category("SSHPlex"), Description("A set of properties related to firewall access.")]
    public Firewall Firewall {
      get {
        try {
          // Wraps the engine's settings object in a new Firewall on each read, or returns null
          // when the engine has none.
          SftpClient.FirewallSettings2 ret__val = obj.GetFirewall();
          return ret__val != null ? new Firewall(ret__val) : null;
        } catch(SftpClient.EngineException ex) {
          throw new RaldaRixException(ex, "SSHPlex");
        }
      }
      set  {
        try {
          // Null clears nothing here; it is simply forwarded to the engine as null.
          obj.SetFirewall( value != null ? value.Unwrap() : null );
        } catch(SftpClient.EngineException ex) {
          throw new RaldaRixException(ex, "SSHPlex");
        }
      }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeFirewall() {
      // Like the other ShouldSerialize methods, it lets the designer skip the property when the
      // getter yields null.
      return this.Firewall != null;
    }
    

    /// <summary>The path to a local file for upload/download.</summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), Browsable(true), Category("SSHPlex"), DefaultValue(""), Description("The path to a local file for upload/download.")]
    public string LocalFile {
      get {
        try {
          // The constructor starts this at the empty string to match the DefaultValue attribute.
          return obj.GetLocalFile();
        } catch(SftpClient.EngineException ex) {
          throw new RaldaRixException(ex, "SSHPlex");
        }
      }
      set {
        try {
          obj.SetLocalFile(value);
        }      catch(SftpClient.EngineException ex) {
          throw new RaldaRixException(ex, "SSHPlex");
        }
      }
    }


    /// <summary>The name of the local host or user-assigned IP interface through which connections are initiated or accepted.</summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(true), Category("SSHPlex"), DefaultValue(""), Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
    public string LocalHost {
      get {
        try {
          // Marked Hidden for serialization although browsable, so a value set in the designer is
          // not persisted to generated code.
          return obj.GetLocalHost();
        } catch(SftpClient.EngineException ex) {
          throw new RaldaRixException(ex, "SSHPlex");
        }
      }
      set {
        try {
          obj.SetLocalHost(value);
        }      catch(SftpClient.EngineException ex) {
          throw new RaldaRixException(ex, "SSHPlex");
        }
      }
    }


    /// <summary>The TCP port in the local host where the component binds.</summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), Browsable(true), Category("SSHPlex"), DefaultValue(0), Description("The TCP port in the local host where the component binds.")]
    public int LocalPort {
      get {
        try {
          // The constructor starts this at 0, matching the DefaultValue attribute.
          return obj.GetLocalPort();
        } catch(SftpClient.EngineException ex) {
          throw new RaldaRixException(ex, "SSHPlex");
        }
      }
      set {
        try {
          obj.SetLocalPort(value);
        }      catch(SftpClient.EngineException ex) {
          throw new RaldaRixException(ex, "SSHPlex");
        }
      }
    }


    /// <summary>This collection contains all running operations.</summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), Browsable(false), Category("SSHPlex"), Description("This collection contains all running operations.")]
    public SSHPlexOperationMap Operations {
      get {
        try {
          // A new SSHPlexOperationMap is built around the engine's pending operations on every
          // read.
          return new SSHPlexOperationMap(obj.GetPendingOperations());
        } catch(SftpClient.EngineException ex) {
          throw new RaldaRixException(ex, "SSHPlex");
        }
      }
    }


    /// <summary>Whether or not the component should overwrite files during transfer.</summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), Browsable(true), Category("SSHPlex"), DefaultValue(false), Description("Whether or not the component should overwrite files during transfer.")]
    public bool Overwrite {
      get {
        try {
          // Starts false from the constructor, matching the DefaultValue attribute.
          return obj.GetOverwrite();
        } catch(SftpClient.EngineException ex) {
          throw new RaldaRixException(ex, "SSHPlex");
        }
      }
      set {
        try {
          obj.SetOverwrite(value);
        }      catch(SftpClient.EngineException ex) {
          throw new RaldaRixException(ex, "SSHPlex");
        }
      }
    }


    /// <summary>The name of the remote file for uploading, downloading, etc.</summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), Browsable(true), Category("SSHPlex"), DefaultValue(""), Description("The name of the remote file for uploading, downloading, etc.")]
    public string RemoteFile {
      get {
        try {
          // Backed by the engine's remote file name setting; it is used by the parameterless
          // transfer methods such as Download, Upload and Append.
          return obj.GetRemoteFileName();
        } catch(SftpClient.EngineException ex) {
          throw new RaldaRixException(ex, "SSHPlex");
        }
      }
      set {
        try {
          obj.SetRemoteFileName(value);
        }      catch(SftpClient.EngineException ex) {
          throw new RaldaRixException(ex, "SSHPlex");
        }
      }
    }


    /// <summary>Instructs the component to accept the server host key that matches the supplied key.</summary>
    [Browsable(true), Editor(typeof(CertificateUITypeEditor), typeof(System.Drawing.Design.UITypeEditor)), DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content), Category("SSHPlex"), Description("Instructs the component to accept the server host key that matches the supplied key.")]
    public Certificate SSHAcceptServerHostKey {
      get {
        try {
          // Null from the engine maps to null; otherwise the native certificate is wrapped in a
          // new Certificate.
          SftpClient.NativeCertificate ret__val = obj.GetAcceptServerHostKey();
          return ret__val != null ? new Certificate(ret__val) : null;
        } catch(SftpClient.EngineException ex) {
          throw new RaldaRixException(ex, "SSHPlex");
        }
      }
      set  {
        try {
          // Unwrap passes the underlying native certificate; null is forwarded unchanged.
          obj.SetAcceptServerHostKey( value != null ? value.Unwrap() : null );
        } catch(SftpClient.EngineException ex) {
          throw new RaldaRixException(ex, "SSHPlex");
        }
      }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeSSHAcceptServerHostKey() {
      // Serialized only when a host key certificate is present.
      return SSHAcceptServerHostKey != null;
    }
    

    /// <summary>The authentication method to be used with the component when calling SSHLogon .</summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), Browsable(true), Category("SSHPlex"), DefaultValue(SSHPlexSSHAuthModes.amPassword), Description("The authentication method to be used with the component when calling SSHLogon .")]
    public SSHPlexSSHAuthModes SSHAuthMode {
      get {
        try {
          // The same unchecked int-to-enum cast as ChannelType.
          return (SSHPlexSSHAuthModes)obj.GetUserAuthMode();
        } catch(SftpClient.EngineException ex) {
          throw new RaldaRixException(ex, "SSHPlex");
        }
      }
      set {
        try {
          obj.SetUserAuthMode((int) value);
        }      catch(SftpClient.EngineException ex) {
          throw new RaldaRixException(ex, "SSHPlex");
        }
      }
    }


    /// <summary>A certificate to be used for authenticating the SSHUser .</summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Browsable(true), Editor(typeof(CertificateUITypeEditor),typeof(System.Drawing.Design.UITypeEditor)), Category("SSHPlex"), Description("A certificate to be used for authenticating the SSHUser .")]
    public Certificate SSHCert {
      get {
        try {
          // Same null-to-null wrapping as SSHAcceptServerHostKey, but for the client certificate.
          SftpClient.NativeCertificate ret__val = obj.GetSshCert();
          return ret__val != null ? new Certificate(ret__val) : null;
        } catch(SftpClient.EngineException ex) {
          throw new RaldaRixException(ex, "SSHPlex");
        }
      }
      set  {
        try {
          obj.SetSshCert( value != null ? value.Unwrap() : null );
        } catch(SftpClient.EngineException ex) {
          throw new RaldaRixException(ex, "SSHPlex");
        }
      }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeSSHCert() {
      // Serialized only when a client certificate is present.
      return SSHCert != null;
    }
    

    /// <summary>The comma-separated list containing all allowable compression algorithms.</summary>
    [Category("SSHPlex"), Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), Description("The comma-separated list containing all allowable compression algorithms."), DefaultValue("none,zlib")]
    public string SSHCompressionAlgorithms {
      get {
        try {
          // Kept by the engine as one comma-separated string; this wrapper neither parses nor
          // validates the list.
          return obj.GetCompressionAlgorithms();
        } catch(SftpClient.EngineException ex) {
          throw new RaldaRixException(ex, "SSHPlex");
        }
      }
      set {
        try {
          obj.SetCompressionAlgorithms(value);
        }      catch(SftpClient.EngineException ex) {
          throw new RaldaRixException(ex, "SSHPlex");
        }
      }
    }


    /// <summary>The comma-separated list containing all allowable encryption algorithms.</summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), Browsable(true), Category("SSHPlex"), DefaultValue("aes256-ctr,aes192-ctr,aes128-ctr,3des-ctr,arcfour256,arcfour128,arcfour,aes256-gcm@openssh.com,aes128-gcm@openssh.com,chacha20-poly1305@openssh.com"), Description("The comma-separated list containing all allowable encryption algorithms.")]
    public string SSHEncryptionAlgorithms {
      get {
        try {
          // Like the compression list, the string is passed through whole; its starting value is
          // set in the constructor.
          return obj.GetEncryptionAlgorithms();
        } catch(SftpClient.EngineException ex) {
          throw new RaldaRixException(ex, "SSHPlex");
        }
      }
      set {
        try {
          obj.SetEncryptionAlgorithms(value);
        }      catch(SftpClient.EngineException ex) {
          throw new RaldaRixException(ex, "SSHPlex");
        }
      }
    }


    /// <summary>The address of the Secure Shell (SSH) host.</summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), Browsable(true), Category("SSHPlex"), DefaultValue(""), Description("The address of the Secure Shell (SSH) host.")]
    public string SSHHost {
      get {
        try {
          // SSHLogon does not read this property; it passes its own host argument to the engine.
          return obj.GetSshHost();
        } catch(SftpClient.EngineException ex) {
          throw new RaldaRixException(ex, "SSHPlex");
        }
      }
      set {
        try {
          obj.SetSshHost(value);
        }      catch(SftpClient.EngineException ex) {
          throw new RaldaRixException(ex, "SSHPlex");
        }
      }
    }


    /// <summary>The password for Secure Shell (SSH) password-based authentication.</summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), Browsable(true), Category("SSHPlex"), DefaultValue(""), Description("The password for Secure Shell (SSH) password-based authentication.")]
    public string SSHPassword {
      get {
        try {
          // The getter returns the stored password as a plain string.
          return obj.GetPassword();
        } catch(SftpClient.EngineException ex) {
          throw new RaldaRixException(ex, "SSHPlex");
        }
      }
      set {
        try {
          obj.SetPassword(value);
        }      catch(SftpClient.EngineException ex) {
          throw new RaldaRixException(ex, "SSHPlex");
        }
      }
    }


    /// <summary>The port on the Secure Shell (SSH) server where the SSH service is running; by default, 22.</summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), Browsable(true), Category("SSHPlex"), DefaultValue(22), Description("The port on the Secure Shell (SSH) server where the SSH service is running; by default, 22.")]
    public int SSHPort {
      get {
        try {
          // Starts at 22 from the constructor. SSHLogon passes its own port argument instead of
          // reading this property.
          return obj.GetSshPort();
        } catch(SftpClient.EngineException ex) {
          throw new RaldaRixException(ex, "SSHPlex");
        }
      }
      set {
        try {
          obj.SetSshPort(value);
        }      catch(SftpClient.EngineException ex) {
          throw new RaldaRixException(ex, "SSHPlex");
        }
      }
    }


    /// <summary>The username for Secure Shell (SSH) authentication.</summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), Browsable(true), Category("SSHPlex"), DefaultValue(""), Description("The username for Secure Shell (SSH) authentication.")]
    public string SSHUser {
      get {
        try {
          return obj.GetUser();
        } catch(SftpClient.EngineException ex) {
          throw new RaldaRixException(ex, "SSHPlex");
        }
      }
      set {
        try {
          obj.SetUser(value);
        }      catch(SftpClient.EngineException ex) {
          throw new RaldaRixException(ex, "SSHPlex");
        }
      }
    }


    /// <summary>The offset in bytes at which to begin the upload or download.</summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), Browsable(true), DefaultValue(0L), Category("SSHPlex"), Description("The offset in bytes at which to begin the upload or download.")]
    public long StartByte {
      get {
        try {
          // A long, so offsets beyond the int range are representable.
          return obj.GetStartByte();
        } catch(SftpClient.EngineException ex) {
          throw new RaldaRixException(ex, "SSHPlex");
        }
      }
      set {
        try {
          obj.SetStartByte(value);
        }      catch(SftpClient.EngineException ex) {
          throw new RaldaRixException(ex, "SSHPlex");
        }
      }
    }


    /// <summary>This property includes the timeout for the component.</summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), Browsable(true), Category("SSHPlex"), DefaultValue(60), Description("This property includes the timeout for the component.")]
    public int Timeout {
      get {
        try {
          // Forwarded as the engine's timeout units; the constructor sets 60.
          return obj.GetTimeoutUnits();
        } catch(SftpClient.EngineException ex) {
          throw new RaldaRixException(ex, "SSHPlex");
        }
      }
      set {
        try {
          obj.SetTimeoutUnits(value);
        }      catch(SftpClient.EngineException ex) {
          throw new RaldaRixException(ex, "SSHPlex");
        }
      }
    }
#endregion

#region Methods

    /// <summary>Appends data to the end of a file on the Secure Shell (SSH) server at the specified remote file path.</summary>
    public string Append() {
    // Every operation method below first passes RTKCheck, then translates EngineException into
    // RaldaRixException.
    RTKCheck();
      // The returned string is the engine's result, passed through unchanged.
      try {
        return obj.AppendFileResult();
      } catch(SftpClient.EngineException ex) {
        throw new RaldaRixException(ex, "SSHPlex");
      }
    }

    /// <summary>Cancels the specified operation.</summary>
    public void CancelOperation(string operationId) {
    RTKCheck();
      try {
        // operationId selects a single pending operation, in contrast to Interrupt, which closes
        // the whole session.
        obj.CancelOperation(operationId);
      } catch(SftpClient.EngineException ex) {
        throw new RaldaRixException(ex, "SSHPlex");
      }
    }

    /// <summary>Changes the remote path.</summary>
    public void ChangeRemotePath(string remotePath) {
    RTKCheck();
      try {
        obj.ChangeRemotePath(remotePath);
      } catch(SftpClient.EngineException ex) {
        throw new RaldaRixException(ex, "SSHPlex");
      }
    }

    /// <summary>Checks (determines) whether the specified file and/or directory exists in the remote file system on the server.</summary>
    public bool CheckFileExists() {
    RTKCheck();
      try {
        // Returns a bool directly rather than a string result.
        return obj.CheckFileExists();
      } catch(SftpClient.EngineException ex) {
        throw new RaldaRixException(ex, "SSHPlex");
      }
    }

    /// <summary>Sets or retrieves a configuration setting.</summary>
    public string Config(string configurationString) {
    // Four exact keys are answered locally and the SetEditionAndPlat= prefix is handled below, all
    // before RTKCheck, so these work even without a passing runtime key.
    if (configurationString == "NodeID") return SftpClient.NodeIdentity.GetNodeId();
    else if (configurationString == "BuildInfo") return "24.0.9045";
    else if (configurationString == "MajorVersion") return "24";
    else if (configurationString == "LicenseInfo") return SftpClient.LicenseHelper.GetLicenseInfo(20, typeof(SSHPlex), rtk, "");
    else if (configurationString.StartsWith("SetEditionAndPlat=", StringComparison.InvariantCulture)) { 
      // Everything after the prefix is handed on; for example "SetEditionAndPlat=X" passes "X".
      SftpClient.LicenseHelper.SetEditionAndPlatform(configurationString.Substring("SetEditionAndPlat=".Length));
      // Returns the empty string without consulting the engine.
      return "";
    }
    // Matches a trimmed, case-insensitive prefix with an '=' after its start. For example
    // "UseFIPSCompliantAPI=true" triggers the FIPS license check, while the bare query
    // "UseFIPSCompliantAPI" does not.
    if (configurationString != null && configurationString.Trim().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0) {
      // This check runs before RTKCheck and before the engine sees the setting, so any exception
      // it raises stops the setting from being applied.
      SftpClient.LicenseHelper.CheckFipsLicense(rtk);
    }
      RTKCheck();
      try {
        // Every other string, query or assignment, is resolved by the engine.
        return obj.GetOrSetConfig(configurationString);
      } catch(SftpClient.EngineException ex) {
        throw new RaldaRixException(ex, "SSHPlex");
      }
    }

    /// <summary>Establishes a connection based on the channel and logs the client onto the SSH server.</summary>
    public void Connect() {
    RTKCheck();
      try {
        // Connects by setting the engine's connected state to true; no host or port is passed
        // here.
        obj.SetConnected(true);
      } catch(SftpClient.EngineException ex) {
        throw new RaldaRixException(ex, "SSHPlex");
      }
    }

    /// <summary>Creates a new, empty remote file using the SSH File Transfer Protocol (sftp).</summary>
    public string CreateFile(string fileName) {
    RTKCheck();
      try {
        return obj.CreateRemoteFileResult(fileName);
      } catch(SftpClient.EngineException ex) {
        throw new RaldaRixException(ex, "SSHPlex");
      }
    }

    /// <summary>Deletes a file at the specified remote file path on the Secure Shell (SSH) server.</summary>
    public string DeleteFile(string fileName) {
    RTKCheck();
      try {
        // fileName is passed straight through; the engine's string result is returned unchanged.
        return obj.DeleteRemoteFileResult(fileName);
      } catch(SftpClient.EngineException ex) {
        throw new RaldaRixException(ex, "SSHPlex");
      }
    }

    /// <summary>Disconnects from the SSH server.</summary>
    public void Disconnect() {
    RTKCheck();
      try {
        // The same engine call as SSHLogoff.
        obj.Disconnect();
      } catch(SftpClient.EngineException ex) {
        throw new RaldaRixException(ex, "SSHPlex");
      }
    }

    /// <summary>This method processes events in the control message queue.</summary>
    public void DoEvents() {
    RTKCheck();
      try {
        // Polls the engine for pending events; handlers run through the Fire methods during this
        // call.
        obj.PollEvents();
      } catch(SftpClient.EngineException ex) {
        throw new RaldaRixException(ex, "SSHPlex");
      }
    }

    /// <summary>Downloads a file from the Secure Shell (SSH) server using the specified channel.</summary>
    public string Download() {
    RTKCheck();
      try {
        return obj.DownloadFileResult();
      } catch(SftpClient.EngineException ex) {
        throw new RaldaRixException(ex, "SSHPlex");
      }
    }

    /// <summary>Issues the command to the remote host.</summary>
    public string Execute(string command) {
    RTKCheck();
      try {
        // The command string is passed as given; its outcome is reported separately through the
        // ExecuteComplete event.
        return obj.ExecuteCommandResult(command);
      } catch(SftpClient.EngineException ex) {
        throw new RaldaRixException(ex, "SSHPlex");
      }
    }

    /// <summary>Cancels the current file transfer operation.</summary>
    public void Interrupt() {
    RTKCheck();
      try {
        // Closes the engine session rather than cancelling one operation id, which is what
        // CancelOperation does.
        obj.CloseSession();
      } catch(SftpClient.EngineException ex) {
        throw new RaldaRixException(ex, "SSHPlex");
      }
    }

    /// <summary>Retrieves a directory listing from the SSH server.</summary>
    public string ListDirectory() {
    RTKCheck();
      try {
        // Directory entries arrive through DirList events and can be read afterwards from the
        // DirList property.
        return obj.ListDirectoryResult();
      } catch(SftpClient.EngineException ex) {
        throw new RaldaRixException(ex, "SSHPlex");
      }
    }

    /// <summary>Makes (creates) a directory on the SSH server.</summary>
    public string MakeDirectory(string newDir) {
    RTKCheck();
      try {
        return obj.MakeRemoteDirectoryResult(newDir);
      } catch(SftpClient.EngineException ex) {
        throw new RaldaRixException(ex, "SSHPlex");
      }
    }

    /// <summary>Retrieves the properties of the specified remote file or directory on the server.</summary>
    public void QueryFileAttributes() {
    RTKCheck();
      try {
        // Returns nothing, unlike most operations, which return the engine's string result.
        obj.RequestFileAttributes();
      } catch(SftpClient.EngineException ex) {
        throw new RaldaRixException(ex, "SSHPlex");
      }
    }

    /// <summary>This method queries the current working directory at the host.</summary>
    public string QueryRemotePath() {
    RTKCheck();
      try {
        // Returns the engine's answer directly instead of raising a completion event.
        return obj.QueryRemotePath();
      } catch(SftpClient.EngineException ex) {
        throw new RaldaRixException(ex, "SSHPlex");
      }
    }

    /// <summary>Removes a directory on the SSH server.</summary>
    public string RemoveDirectory(string dirName) {
    RTKCheck();
      try {
        return obj.RemoveRemoteDirectoryResult(dirName);
      } catch(SftpClient.EngineException ex) {
        throw new RaldaRixException(ex, "SSHPlex");
      }
    }

    /// <summary>Renames a file and saves it at the location specified by RemotePath using the given file name.</summary>
    public string RenameFile(string newName) {
    RTKCheck();
      try {
        // Only the new name is passed; the file being renamed comes from the engine's current
        // RemoteFile setting.
        return obj.RenameRemoteFileResult(newName);
      } catch(SftpClient.EngineException ex) {
        throw new RaldaRixException(ex, "SSHPlex");
      }
    }

    /// <summary>This method issues a command over an established shell session.</summary>
    public void SendCommand(string command) {
    RTKCheck();
      try {
        // The command travels over the existing shell session; its output is reported through the
        // Stdout and Stderr events.
        obj.SendCommand(command);
      } catch(SftpClient.EngineException ex) {
        throw new RaldaRixException(ex, "SSHPlex");
      }
    }

    /// <summary>SendStdinBytes is used to send binary standard input (stdin) data to a channel.</summary>
    public void SendStdinBytes(byte[] data) {
    RTKCheck();
      try {
        // Bytes are handed to the engine as given, without any charset conversion.
        obj.WriteData(data);
      } catch(SftpClient.EngineException ex) {
        throw new RaldaRixException(ex, "SSHPlex");
      }
    }

    /// <summary>SendStdinText sends string data to a channel through stdin.</summary>
    public void SendStdinText(string text) {
    RTKCheck();
      try {
        // The text goes through the engine's text writer, not SendStdinBytes, so any conversion to
        // bytes happens in the engine.
        obj.WriteText(text);
      } catch(SftpClient.EngineException ex) {
        throw new RaldaRixException(ex, "SSHPlex");
      }
    }

    /// <summary>Use this stream in which to download the file, when calling the Download method.</summary>
    public void SetDownloadStream(System.IO.Stream downloadStream) {
    RTKCheck();
      try {
        // The argument is converted with an explicit cast to the engine's stream type. Only
        // EngineException is translated, so any other exception, such as one from the cast,
        // propagates unchanged.
        obj.SetDownloadStream((SftpClient.TransferStream)downloadStream);
      } catch(SftpClient.EngineException ex) {
        throw new RaldaRixException(ex, "SSHPlex");
      }
    }

    /// <summary>Use this stream as the upload or append data when calling Upload or Append.</summary>
    public void SetUploadStream(System.IO.Stream uploadStream) {
    RTKCheck();
      try {
        // Same cast-and-forward as SetDownloadStream, applied to the upload side.
        obj.SetUploadStream((SftpClient.TransferStream)uploadStream);
      } catch(SftpClient.EngineException ex) {
        throw new RaldaRixException(ex, "SSHPlex");
      }
    }

    /// <summary>Disconnects the client from the SSH server if connected using SSHLogon.</summary>
    public void SSHLogoff() {
    RTKCheck();
      try {
        // The same engine call as Disconnect.
        obj.Disconnect();
      } catch(SftpClient.EngineException ex) {
        throw new RaldaRixException(ex, "SSHPlex");
      }
    }

    /// <summary>Initiates a connection with an SSH server at the specified address at the specified port number.</summary>
    public void SSHLogon(string SSHHost, int SSHPort) {
    RTKCheck();
      try {
        // The parameter names shadow the SSHHost and SSHPort properties; the arguments, not the
        // properties, are what reach the engine's Connect.
        obj.Connect(SSHHost, SSHPort);
      } catch(SftpClient.EngineException ex) {
        throw new RaldaRixException(ex, "SSHPlex");
      }
    }

    /// <summary>Updates the file attributes of the specified file or directory on the SSH server.</summary>
    public string UpdateFileAttributes() {
    RTKCheck();
      try {
        // Sends the engine's current attribute settings; completion is reported through
        // UpdateFileAttributesComplete.
        return obj.UpdateFileAttributesResult();
      } catch(SftpClient.EngineException ex) {
        throw new RaldaRixException(ex, "SSHPlex");
      }
    }

    /// <summary>Uploads a file to the Secure Shell (SSH) server using the specified channel method.</summary>
    public string Upload() {
    RTKCheck();
      try {
        // The engine's string result is returned unchanged; completion is reported through
        // UploadComplete.
        return obj.UploadFileResult();
      } catch(SftpClient.EngineException ex) {
        throw new RaldaRixException(ex, "SSHPlex");
      }
    }

#endregion

  }
}
