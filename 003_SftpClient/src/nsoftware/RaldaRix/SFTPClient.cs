/*
 * Wraps a TransferSession2 engine as a designer-friendly Component that exposes SFTP transfer,
 * directory and SSH packet operations. The constructor builds the engine with a shared lock
 * object, seeds it with the defaults that the properties advertise, and then selects a
 * license-validation path. Properties and methods forward to the engine and rethrow any
 * EngineException as RaldaRixException. The engine receives this instance, and the public Fire
 * methods turn raw values into event-args objects and raise the matching event, either directly or
 * marshalled through InvokeThrough. Each operation method runs RTKCheck before it touches the
 * engine.
 */
using SftpClient;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Threading;
using System.IO;
namespace nsoftware.RaldaRix {
  /// <summary>
  /// DefaultEvent makes OnTransfer the event a designer wires up by default. The LicenseProvider
  /// attribute that follows names the provider that LicenseManager.Validate consults in the
  /// constructor.
  /// </summary>
  [DefaultEvent("OnTransfer")]
  [LicenseProvider(typeof(nsoftware.RaldaRix.SFTPClientExtraValues))]
  
  public class SFTPClient : Component, ISFTPComponent, IDirectoryEvents, ISshEvents2 {
    /// <summary>
    /// The engine behind every property and operation. It is created once in the constructor and
    /// released in MyDispose.
    /// </summary>
    private TransferSession2 obj;
    /// <summary>
    /// Lock shared with the engine through its constructor. InvokeEvent also holds it while it
    /// waits for a marshalled handler to finish.
    /// </summary>
    private object syncObj;
    /// <summary>
    /// Runtime key. It comes from the constructor argument or the RuntimeLicense setter, or the
    /// RuntimeLicense getter fills it lazily and caches it.
    /// </summary>
    private string rtk;
    /// <summary>
    /// License object returned by LicenseManager.Validate on the plain validation path. MyDispose
    /// disposes it and clears it.
    /// </summary>
    private License lob;
    
    /// <summary>
    /// Static token passed to LicenseManager.LockContext and UnlockContext, so that only this
    /// holder can unlock the swapped context.
    /// </summary>
    private static readonly Object licenseManagerLock = new Object();
  
    private static Object httpCtx = null;
    /// <summary>
    /// Returns the cached httpCtx if it is set, otherwise the base lookup. Any exception from the
    /// lookup becomes null. With httpCtx null and GetHttpContextBase returning null, the result is
    /// null, so the constructor takes either the rtk branch or the plain Validate branch.
    /// </summary>
    private static Object GetHttpContext() {
      try {
        return httpCtx ?? GetHttpContextBase();
      } catch {
        return null;
      }
    }
  
    /// <summary>
    /// Base lookup used by GetHttpContext; as written it returns null.
    /// </summary>
    private static Object GetHttpContextBase() {
      return null;
    }
  
    /// <summary>
    /// The three convenience constructors all delegate to the two-argument one. A null container
    /// skips container registration, and a null rtk sends licensing through LicenseManager instead
    /// of RTKCheck.
    /// </summary>
    public SFTPClient() : this(null, null) {}
    public SFTPClient(string rtk) : this(null, rtk) {}
    public SFTPClient(IContainer container) : this(container, null) {}
    
    /// <summary>
    /// Becomes true after LicenseHelper.y has run once without throwing. From then on, RTKCheck
    /// does nothing for this instance.
    /// </summary>
    private bool rtk_pass = false;
    /// <summary>
    /// The order here matters. The instance is registered with the container, then the engine is
    /// built and seeded, and the license is checked last, so that any path can already rely on a
    /// configured engine.
    /// </summary>
    public SFTPClient(System.ComponentModel.IContainer container, string rtk) {
      // Registering with the container means that disposing the container later calls
      // Dispose(bool) on this component.
      if (container != null) container.Add(this);
      try {
        // syncObj must exist before the engine, because the engine constructor takes it as its
        // lock.
        syncObj = new object();
        // The engine gets this instance, which implements ISFTPComponent, IDirectoryEvents and
        // ISshEvents2, plus the shared lock.
        obj = new TransferSession2(this, syncObj);
        ((ICharsetProvider)obj).D("RaldaRix");
        obj.o("9045");
        
        // The setters below write into the engine the same values that the properties'
        // DefaultValue attributes declare. The designer omits properties equal to their
        // DefaultValue, so serialized forms and runtime state stay in step.
        obj.SetLocalFile("");
        
        obj.SetLocalPort(0);
        
        obj.SetOverwrite(false);
        
        obj.SetRemoteFile2("");
        
        // Stored as an int; the SSHAuthMode getter casts it back to SFTPClientSSHAuthModes.
        obj.SetUserAuthMode(2);
        
        // Comma-separated list, identical to the DefaultValue of SSHCompressionAlgorithms.
        obj.SetCompressionAlgorithms("none,zlib");
        
        // Comma-separated list in preference order, identical to the DefaultValue of
        // SSHEncryptionAlgorithms.
        obj.SetEncryptionAlgorithms("aes256-ctr,aes192-ctr,aes128-ctr,3des-ctr,arcfour256,arcfour128,arcfour,aes256-gcm@openssh.com,aes128-gcm@openssh.com,chacha20-poly1305@openssh.com");
        
        obj.SetSshHost(""); 
        obj.SetPassword("");
        
        // 22 is the standard SSH port and matches the DefaultValue of SSHPort.
        obj.SetSshPort(22); 
        obj.SetUser("");
        
        obj.SetStartByte(0L); 
        // Read back through the Timeout property, whose DefaultValue is also 60.
        obj.SetTimeoutUnits(60); 
      } catch (EngineException ex) {
      }
      
      // An explicit runtime key takes priority. It is stored and checked at once through RTKCheck,
      // which also sets rtk_pass so that later operation calls skip the check.
      if (rtk != null){
        this.rtk = rtk;
        RTKCheck();
      } else if (GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime){
        // Locking on the LicenseManager type serializes the swap of the process-wide
        // CurrentContext with any other code that locks the same way.
        lock(typeof(System.ComponentModel.LicenseManager)){
          // The previous context is kept so the finally block can put it back whether or not
          // validation succeeds.
          LicenseContext prevCtx = System.ComponentModel.LicenseManager.CurrentContext;
          try{
            // Validate will resolve the license against this RuntimeLicenseContext2 instead of the
            // context that was current.
            System.ComponentModel.LicenseManager.CurrentContext = new RuntimeLicenseContext2();
            // The context is assigned before locking, because LicenseManager refuses to change
            // CurrentContext while it is locked.
            System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
            // Unlike the plain branch, this branch does not store the License result in lob, so
            // MyDispose has nothing from it to release.
            System.ComponentModel.LicenseManager.Validate(typeof(SFTPClient), this);
          }catch(Exception ex){
          }finally{
            // Unlocking must come before restoring prevCtx, since assigning CurrentContext while
            // it is locked would throw.
            System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
            System.ComponentModel.LicenseManager.CurrentContext = prevCtx;
          }
        }
      } else
        lob = System.ComponentModel.LicenseManager.Validate(typeof(SFTPClient), this);
    }
  
    /// <summary>
    /// Read-only in effect. The property grid shows it and its editor opens a dialog, and the
    /// DefaultValue keeps it out of serialized code.
    /// </summary>
    [DefaultValue("SSH Components 2024 - www.sshcomponents.example")]
    [Description("Information about the component. Click to visit the product web page.")]
    [ParenthesizePropertyName(true)]
    [Editor(typeof(AboutSFTPClientTypeEditor), typeof(UITypeEditor))]
    public string About {
      get {
        // Constant text, independent of any engine state.
        return "SSH Components 2024 [Build 9045]";
      }
      // An empty setter keeps the property writable for the designer while discarding whatever is
      // assigned.
      set {}
    }
    
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [DefaultValue("")]
    [Category("SFTPClient")]
    [Description("Runtime license key (derived automatically from the development license).")]
    public string RuntimeLicense
    {
      get {
        // A key that is already known (non-null, non-empty) is returned without asking
        // LicenseHelper.
        if (rtk != null && rtk.Length > 0) return rtk;
        try {
          int sflag = 0;
          // LicenseHelper.f is asked for a key; its result is cached in rtk, so the next read
          // returns it from the first check.
          rtk = LicenseHelper.f(17, typeof(SFTPClient), ref sflag);
        } catch (Exception e){
      
        }
        // Callers never receive null; a missing key reads as an empty string.
        if (rtk != null) return rtk;
        return "";
      }
      set {
        // Null and empty assignments are ignored and keep the current key.
        if (value != null && value.Length > 0){
          rtk = value;
        }
        // "-" clears the key. For example, assigning "-" first passes the length check and stores
        // "-", then this line resets rtk to null, so the next get derives a key again.
        if (value == "-") rtk = null;
      }
    }
    
    /// <summary>
    /// Runs the key check once per instance. If LicenseHelper.y throws, rtk_pass stays false and
    /// the next operation tries again. Every operation method calls this outside its try block, so
    /// its exceptions are not converted to RaldaRixException.
    /// </summary>
    private void RTKCheck() {
      if (!rtk_pass) {
        LicenseHelper.y(17, typeof(SFTPClient), this.rtk);
        rtk_pass = true;
      }
    }
    
    /// <summary>
    /// lob is nulled after disposal, so a second call skips it. The engine is disposed whenever it
    /// is present.
    /// </summary>
    private void MyDispose() {
      if (lob != null) {
        lob.Dispose();
        lob = null;
      }
      
      if (obj != null) obj.Dispose();
    }
  
    /// <summary>
    /// The finally block makes sure base.Dispose, which detaches the component from its site and
    /// container, still runs if releasing the engine throws.
    /// </summary>
    protected override void Dispose( bool disposing ) {
      try {
        MyDispose();
      }
      finally {
        base.Dispose( disposing );
      }
    }
  
          
    /// <summary>
    /// Every event below follows one pattern. The Fire method does nothing without subscribers;
    /// otherwise it fills an args object, tags it with the engine's charset, runs the handler, and
    /// routes a handler exception back to the engine.
    /// </summary>
    [Description("Fired immediately after a connection completes (or fails).")]
    public event OnConnectedHandler OnConnected;
    public delegate void OnConnectedHandler(object sender, SFTPClientConnectedEventArgs e);
    /// <summary>
    /// Public so the engine can raise the event through this instance, but hidden from
    /// IntelliSense.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireConnected(int statusCode, string description) {
      // Without subscribers, no args object is allocated and the call returns at once.
      if (OnConnected != null) {
        SFTPClientConnectedEventArgs e = new SFTPClientConnectedEventArgs();
        // Charset is copied from obj.D() on each raise, so it reflects the engine at that moment.
        e.Charset = obj.D();
        e._StatusCode = statusCode;
        e._Description = description;
        
        try {
          // When InvokeThrough is set and is not the current context, the handler is posted to it
          // and this thread blocks until the handler has run. Otherwise the handler runs on the
          // raising thread.
          if (invoker != null && invoker != SynchronizationContext.Current) {            
            InvokeEvent(this.OnConnected, e);
          }
          else this.OnConnected(this, e);
        }        
        catch (Exception __ex) {
          // A handler failure becomes an EngineException with code -1 and a prefixed message. For
          // example, a handler throwing "boom" yields "An unhandled error occurred in the
          // Connected event handler: boom". That exception goes to OnError via ReportEventError
          // and then to obj.I.
          EngineException ipwex = new EngineException(__ex, -1, "An unhandled error occurred in the Connected event handler: " + __ex.Message);
          ReportEventError(ipwex);
          obj.I(ipwex);
        }
                
      }
    }
    
    [Description("Fired to indicate changes in the connection state.")]
    public event OnConnectionStatusHandler OnConnectionStatus;
    public delegate void OnConnectionStatusHandler(object sender, SFTPClientConnectionStatusEventArgs e);
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireConnectionStatus(string connectionEvent, int statusCode, string description) {
      // Same pattern as FireConnected, with a connection event name added to status code and
      // description.
      if (OnConnectionStatus != null) {
        SFTPClientConnectionStatusEventArgs e = new SFTPClientConnectionStatusEventArgs();
        e.Charset = obj.D();
        e._ConnectionEvent = connectionEvent;
        e._StatusCode = statusCode;
        e._Description = description;
        
        try {
          if (invoker != null && invoker != SynchronizationContext.Current) {            
            InvokeEvent(this.OnConnectionStatus, e);
          }
          else this.OnConnectionStatus(this, e);
        }        
        catch (Exception __ex) {
          EngineException ipwex = new EngineException(__ex, -1, "An unhandled error occurred in the ConnectionStatus event handler: " + __ex.Message);
          ReportEventError(ipwex);
          obj.I(ipwex);
        }
                
      }
    }
    
    [Description("Fired when a directory entry is received.")]
    public event OnDirListHandler OnDirList;
    public delegate void OnDirListHandler(object sender, SFTPClientDirListEventArgs e);
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireDirList(string dirEntry, string fileName, bool isDir, long fileSize, string fileTime, bool isSymlink) {
      // Raised once per received directory entry with its parsed fields. The raw entry text
      // travels alongside name, size, time and the directory and symlink flags.
      if (OnDirList != null) {
        SFTPClientDirListEventArgs e = new SFTPClientDirListEventArgs();
        e.Charset = obj.D();
        e._DirEntry = dirEntry;
        e._FileName = fileName;
        e._IsDir = isDir;
        e._FileSize = fileSize;
        e._FileTime = fileTime;
        e._IsSymlink = isSymlink;
        
        try {
          if (invoker != null && invoker != SynchronizationContext.Current) {            
            InvokeEvent(this.OnDirList, e);
          }
          else this.OnDirList(this, e);
        }        
        catch (Exception __ex) {
          EngineException ipwex = new EngineException(__ex, -1, "An unhandled error occurred in the DirList event handler: " + __ex.Message);
          ReportEventError(ipwex);
          obj.I(ipwex);
        }
                
      }
    }
    
    [Description("Fired when a connection is closed.")]
    public event OnDisconnectedHandler OnDisconnected;
    public delegate void OnDisconnectedHandler(object sender, SFTPClientDisconnectedEventArgs e);
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireDisconnected(int statusCode, string description) {
      // Same pattern as FireConnected, carrying the closing status code and description.
      if (OnDisconnected != null) {
        SFTPClientDisconnectedEventArgs e = new SFTPClientDisconnectedEventArgs();
        e.Charset = obj.D();
        e._StatusCode = statusCode;
        e._Description = description;
        
        try {
          if (invoker != null && invoker != SynchronizationContext.Current) {            
            InvokeEvent(this.OnDisconnected, e);
          }
          else this.OnDisconnected(this, e);
        }        
        catch (Exception __ex) {
          EngineException ipwex = new EngineException(__ex, -1, "An unhandled error occurred in the Disconnected event handler: " + __ex.Message);
          ReportEventError(ipwex);
          obj.I(ipwex);
        }
                
      }
    }
    
    [Description("Fired when a file completes downloading or uploading.")]
    public event OnEndTransferHandler OnEndTransfer;
    public delegate void OnEndTransferHandler(object sender, SFTPClientEndTransferEventArgs e);
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireEndTransfer(int direction, string localFile, string remoteFile) {
      // Raised once when a file finishes, with the integer direction and both file paths.
      if (OnEndTransfer != null) {
        SFTPClientEndTransferEventArgs e = new SFTPClientEndTransferEventArgs();
        e.Charset = obj.D();
        e._Direction = direction;
        e._LocalFile = localFile;
        e._RemoteFile = remoteFile;
        
        try {
          if (invoker != null && invoker != SynchronizationContext.Current) {            
            InvokeEvent(this.OnEndTransfer, e);
          }
          else this.OnEndTransfer(this, e);
        }        
        catch (Exception __ex) {
          EngineException ipwex = new EngineException(__ex, -1, "An unhandled error occurred in the EndTransfer event handler: " + __ex.Message);
          ReportEventError(ipwex);
          obj.I(ipwex);
        }
                
      }
    }
    
    [Description("Fired when errors occur during data delivery.")]
    public event OnErrorHandler OnError;
    public delegate void OnErrorHandler(object sender, SFTPClientErrorEventArgs e);
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireError(int errorCode, string description, string localFile, string remoteFile) {
      // Same pattern as the other events, except for the catch block.
      if (OnError != null) {
        SFTPClientErrorEventArgs e = new SFTPClientErrorEventArgs();
        e.Charset = obj.D();
        e._ErrorCode = errorCode;
        e._Description = description;
        e._LocalFile = localFile;
        e._RemoteFile = remoteFile;
        
        try {
          if (invoker != null && invoker != SynchronizationContext.Current) {            
            InvokeEvent(this.OnError, e);
          }
          else this.OnError(this, e);
        }        
        catch (Exception __ex) {
          // ReportEventError is deliberately skipped here: it raises OnError, and a throwing
          // OnError handler would re-enter this path endlessly.
          EngineException ipwex = new EngineException(__ex, -1, "An unhandled error occurred in the Error event handler: " + __ex.Message);
          obj.I(ipwex);
        }
                
      }
    }
    
    [Description("Fired once for each log message.")]
    public event OnLogHandler OnLog;
    public delegate void OnLogHandler(object sender, SFTPClientLogEventArgs e);
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireLog(int logLevel, string message, string logType) {
      // Raised once per log message, with its level, text and type.
      if (OnLog != null) {
        SFTPClientLogEventArgs e = new SFTPClientLogEventArgs();
        e.Charset = obj.D();
        e._LogLevel = logLevel;
        e._Message = message;
        e._LogType = logType;
        
        try {
          if (invoker != null && invoker != SynchronizationContext.Current) {            
            InvokeEvent(this.OnLog, e);
          }
          else this.OnLog(this, e);
        }        
        catch (Exception __ex) {
          EngineException ipwex = new EngineException(__ex, -1, "An unhandled error occurred in the Log event handler: " + __ex.Message);
          ReportEventError(ipwex);
          obj.I(ipwex);
        }
                
      }
    }
    
    [Description("Fired when the component is doing a custom authentication.")]
    public event OnSSHCustomAuthHandler OnSSHCustomAuth;
    public delegate void OnSSHCustomAuthHandler(object sender, SFTPClientSSHCustomAuthEventArgs e);
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSSHCustomAuth(string[] packet) {
      // packet acts as an in/out slot. packet[0] seeds the args, and after the handler runs the
      // possibly changed value is written back. The array must be non-null with at least one
      // element.
      if (OnSSHCustomAuth != null) {
        SFTPClientSSHCustomAuthEventArgs e = new SFTPClientSSHCustomAuthEventArgs();
        e.Charset = obj.D();
        e._Packet = packet[0];
        
        try {
          if (invoker != null && invoker != SynchronizationContext.Current) {            
            InvokeEvent(this.OnSSHCustomAuth, e);
          }
          else this.OnSSHCustomAuth(this, e);
        }        
        catch (Exception __ex) {
          EngineException ipwex = new EngineException(__ex, -1, "An unhandled error occurred in the SSHCustomAuth event handler: " + __ex.Message);
          ReportEventError(ipwex);
          obj.I(ipwex);
        }
        // The write-back also runs after a handler exception, so the engine sees whatever the
        // handler left in e._Packet before failing.
        packet[0] = e._Packet;       
      }
    }
    
    [Description("Fired when the component receives a request for user input from the server.")]
    public event OnSSHKeyboardInteractiveHandler OnSSHKeyboardInteractive;
    public delegate void OnSSHKeyboardInteractiveHandler(object sender, SFTPClientSSHKeyboardInteractiveEventArgs e);
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSSHKeyboardInteractive(string name, string instructions, string prompt, string[] response, bool echoResponse) {
      // response[0] is the in/out slot for the user's answer to the server prompt. echoResponse is
      // passed only as information for the handler.
      if (OnSSHKeyboardInteractive != null) {
        SFTPClientSSHKeyboardInteractiveEventArgs e = new SFTPClientSSHKeyboardInteractiveEventArgs();
        e.Charset = obj.D();
        e._Name = name;
        e._Instructions = instructions;
        e._Prompt = prompt;
        e._Response = response[0];
        e._EchoResponse = echoResponse;
        
        try {
          if (invoker != null && invoker != SynchronizationContext.Current) {            
            InvokeEvent(this.OnSSHKeyboardInteractive, e);
          }
          else this.OnSSHKeyboardInteractive(this, e);
        }        
        catch (Exception __ex) {
          EngineException ipwex = new EngineException(__ex, -1, "An unhandled error occurred in the SSHKeyboardInteractive event handler: " + __ex.Message);
          ReportEventError(ipwex);
          obj.I(ipwex);
        }
        // The handler's answer, or the unchanged seed if the handler did not touch it, is returned
        // through the array.
        response[0] = e._Response;       
      }
    }
    
    [Description("Fired after the server presents its public key to the client.")]
    public event OnSSHServerAuthenticationHandler OnSSHServerAuthentication;
    public delegate void OnSSHServerAuthenticationHandler(object sender, SFTPClientSSHServerAuthenticationEventArgs e);
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSSHServerAuthentication(byte[] hostKey, string fingerprint, string keyAlgorithm, string certSubject, string certIssuer, string status, bool[] accept) {
      // accept[0] carries the accept decision in and out. hostKey is handed to the args as the
      // same array reference, not a copy.
      if (OnSSHServerAuthentication != null) {
        SFTPClientSSHServerAuthenticationEventArgs e = new SFTPClientSSHServerAuthenticationEventArgs();
        e.Charset = obj.D();
        e._HostKeyB = hostKey;
        e._Fingerprint = fingerprint;
        e._KeyAlgorithm = keyAlgorithm;
        e._CertSubject = certSubject;
        e._CertIssuer = certIssuer;
        e._Status = status;
        e._Accept = accept[0];
        
        try {
          if (invoker != null && invoker != SynchronizationContext.Current) {            
            InvokeEvent(this.OnSSHServerAuthentication, e);
          }
          else this.OnSSHServerAuthentication(this, e);
        }        
        catch (Exception __ex) {
          EngineException ipwex = new EngineException(__ex, -1, "An unhandled error occurred in the SSHServerAuthentication event handler: " + __ex.Message);
          ReportEventError(ipwex);
          obj.I(ipwex);
        }
        // Without subscribers this line is not reached, so accept[0] keeps the value the caller
        // put in.
        accept[0] = e._Accept;       
      }
    }
    
    [Description("Fired to track the progress of the secure connection.")]
    public event OnSSHStatusHandler OnSSHStatus;
    public delegate void OnSSHStatusHandler(object sender, SFTPClientSSHStatusEventArgs e);
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSSHStatus(string message) {
      // Raised with a progress message at each stage of the secure connection.
      if (OnSSHStatus != null) {
        SFTPClientSSHStatusEventArgs e = new SFTPClientSSHStatusEventArgs();
        e.Charset = obj.D();
        e._Message = message;
        
        try {
          if (invoker != null && invoker != SynchronizationContext.Current) {            
            InvokeEvent(this.OnSSHStatus, e);
          }
          else this.OnSSHStatus(this, e);
        }        
        catch (Exception __ex) {
          EngineException ipwex = new EngineException(__ex, -1, "An unhandled error occurred in the SSHStatus event handler: " + __ex.Message);
          ReportEventError(ipwex);
          obj.I(ipwex);
        }
                
      }
    }
    
    [Description("Fired when a file starts downloading or uploading.")]
    public event OnStartTransferHandler OnStartTransfer;
    public delegate void OnStartTransferHandler(object sender, SFTPClientStartTransferEventArgs e);
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireStartTransfer(int direction, string localFile, string remoteFile) {
      // Raised once when a file begins, with the same direction and path arguments as
      // FireEndTransfer.
      if (OnStartTransfer != null) {
        SFTPClientStartTransferEventArgs e = new SFTPClientStartTransferEventArgs();
        e.Charset = obj.D();
        e._Direction = direction;
        e._LocalFile = localFile;
        e._RemoteFile = remoteFile;
        
        try {
          if (invoker != null && invoker != SynchronizationContext.Current) {            
            InvokeEvent(this.OnStartTransfer, e);
          }
          else this.OnStartTransfer(this, e);
        }        
        catch (Exception __ex) {
          EngineException ipwex = new EngineException(__ex, -1, "An unhandled error occurred in the StartTransfer event handler: " + __ex.Message);
          ReportEventError(ipwex);
          obj.I(ipwex);
        }
                
      }
    }
    
    [Description("Fired during file download or upload.")]
    public event OnTransferHandler OnTransfer;
    public delegate void OnTransferHandler(object sender, SFTPClientTransferEventArgs e);
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTransfer(int direction, string localFile, string remoteFile, long bytesTransferred, int percentDone, byte[] text, bool[] cancel) {
      // Raised repeatedly during a transfer with bytes and percent so far and the data chunk as
      // text. cancel[0] carries the handler's stop request back out.
      if (OnTransfer != null) {
        SFTPClientTransferEventArgs e = new SFTPClientTransferEventArgs();
        e.Charset = obj.D();
        e._Direction = direction;
        e._LocalFile = localFile;
        e._RemoteFile = remoteFile;
        e._BytesTransferred = bytesTransferred;
        e._PercentDone = percentDone;
        e._TextB = text;
        e._Cancel = cancel[0];
        
        try {
          if (invoker != null && invoker != SynchronizationContext.Current) {            
            InvokeEvent(this.OnTransfer, e);
          }
          else this.OnTransfer(this, e);
        }        
        catch (Exception __ex) {
          EngineException ipwex = new EngineException(__ex, -1, "An unhandled error occurred in the Transfer event handler: " + __ex.Message);
          ReportEventError(ipwex);
          obj.I(ipwex);
        }
        // After InvokeEvent returns, the handler has finished, so a cancel set on another context
        // is visible here.
        cancel[0] = e._Cancel;       
      }
    }
    
    /// <summary>
    /// Builds a fresh ErrorEventArgs from the exception's S() and J() values, without Charset or
    /// file paths, and calls OnError directly on the current thread, not through InvokeThrough. It
    /// is not wrapped in a try block, so an exception from an OnError handler leaves the Fire
    /// method's catch before obj.I is reached.
    /// </summary>
    private void ReportEventError(EngineException ce) {
      // Note:
      // This method only gets called if an unhandled exception occurred within an Fire method.
      // i.e. '... event handler: " + ex.Message'
      // Never bind ErroEvent to this method.  This could end up in an infinite recursion!
      if (OnError != null) {
        SFTPClientErrorEventArgs e = new SFTPClientErrorEventArgs();
        e._ErrorCode = ce.S(); 
        e._Description = ce.J(); 
        OnError(this, e);
      }
    }
  
    /// <summary>
    /// Null by default, which makes every handler run synchronously on the thread that raises it.
    /// </summary>
    private SynchronizationContext invoker = null;
    
    [DefaultValue(null)]
    [Description("If set to a valid Control, all event calls are synchronized through it.")]
    [Browsable(true)]
    public SynchronizationContext InvokeThrough {
      get {
        return invoker;
      }
      set {
        // Any context is accepted without checks; assigning null restores direct calls.
        invoker = value;
      }
    }
  
    /// <summary>
    /// Posts the handler to invoker while holding syncObj, then polls finished, calling
    /// ThreadHelper.W with syncObj and 10 between checks. A handler failure is captured on the
    /// target context and rethrown here, so the caller's catch block handles it as if the handler
    /// had run inline.
    /// </summary>
    private void InvokeEvent(Delegate onEventDelegate, object onEventArgs) {
      lock (syncObj) {
        bool finished = false;
        System.Exception error = null;
        // The lambda parameter named obj is the Post state, null here, and it hides the engine
        // field inside the delegate body.
        invoker.Post(delegate(object obj) {
          try {
            // DynamicInvoke passes this instance and the prepared args. Handlers mutate the same
            // args object that the Fire method later reads back.
            onEventDelegate.DynamicInvoke(new object[] { this, onEventArgs });
          }
          catch (System.Exception ex) {
            // DynamicInvoke wraps handler exceptions in TargetInvocationException. Unwrapping it
            // means the Fire method's message carries the handler's own text.
            error = (ex is System.Reflection.TargetInvocationException && ex.InnerException != null) ? ex.InnerException : ex;
          }
          finally {
            // Setting the flag in finally ends the wait loop even when the handler throws.
            finished = true;
          }
        }, null);
        // The loop only ends after the posted callback has run. If the target context never
        // processes its queue, this thread stays here while still holding syncObj.
        while(!finished) {
          ThreadHelper.W(syncObj, 10);
        }
        if (error != null)
          throw error;
      }
    }
  
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Description("Gets or sets an object that can be used to synchronize access to this component.")]
    [Browsable(false)]
    public object SyncRoot 
    {
      // Both accessors go straight to the engine through obj.o() and obj.dY, without the
      // EngineException translation that the other properties apply.
      get { return obj.o(); }
      set { obj.dY(value); }
    }
                                        
    
    /// <summary> Whether the component is connected.</summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
    [Category("SFTPClient")]
    [Description("Whether the component is connected.")]
    [DefaultValue(false)]
    public bool Connected {
      get {
        try {
          // Like every engine-backed property, an EngineException is rethrown as RaldaRixException
          // tagged "SFTPClient", with the original attached.
          return obj.IsConnected();
        }
        catch(EngineException ex) {
          throw new RaldaRixException(ex, "SFTPClient");
        }
      }
      
    }
    
    /// <summary> Collection of entries resulting in the last directory listing.</summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Category("SFTPClient")]
    [Description("Collection of entries resulting in the last directory listing.")]
    public DirEntryList DirList {
      get {
        try {
          // Each read builds a new DirEntryList from the engine's current entries, passing true as
          // the second argument. Code that reads it in a loop should keep one instance.
          return new DirEntryList(obj.GetDirectoryEntries(), true); 
        }
        catch(EngineException ex) {
          throw new RaldaRixException(ex, "SFTPClient");
        }
      }
      
    }
    
    /// <summary> The attributes of the <c>RemoteFile</c> .</summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("SFTPClient")]
    [Description("The attributes of the RemoteFile .")]
    public SFTPFileAttributes FileAttributes {
      get {
        try {
          SftpAttributes sdkobj = obj.GetFileProperties();
          // A null engine value stays null; otherwise it is wrapped in a new SFTPFileAttributes on
          // each read.
          return (sdkobj != null) ? new SFTPFileAttributes(sdkobj) : null;
        }
        catch(EngineException ex) {
          throw new RaldaRixException(ex, "SFTPClient");
        }
      }
      set {
        try {
          // The wrapper is unwrapped back to the engine type; null is passed through as null.
          obj.SetFileProperties((value != null) ? value.Unwrap() : null);
        }
        catch(EngineException ex) {
          throw new RaldaRixException(ex, "SFTPClient");
        }
      }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeFileAttributes() {
      // The designer serializes FileAttributes only when the getter returns non-null. The check
      // runs the getter, so an engine error surfaces here as RaldaRixException.
      return FileAttributes != null;
    }
    
    /// <summary> A set of properties related to firewall access.</summary>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Category("SFTPClient")]
    [Description("A set of properties related to firewall access.")]
    public Firewall Firewall {
      get {
        try {
          FirewallSettings2 sdkobj = obj.GetFirewall();
          // Same wrapping scheme as FileAttributes: null stays null, otherwise a new Firewall
          // wrapper is built on each read.
          return (sdkobj != null) ? new Firewall(sdkobj) : null;
        }
        catch(EngineException ex) {
          throw new RaldaRixException(ex, "SFTPClient");
        }
      }
      set {
        try {
          // The unwrapped settings, or null, replace the engine's firewall settings.
          obj.SetFirewall((value != null) ? value.Unwrap() : null);
        }
        catch(EngineException ex) {
          throw new RaldaRixException(ex, "SFTPClient");
        }
      }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeFirewall() {
      // Serialized only when the engine returns firewall settings.
      return Firewall != null;
    }
    

    /// <summary> The current status of the component.</summary>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
    [Category("SFTPClient")]
    [Description("The current status of the component.")]
    [DefaultValue(true)]
    public bool Idle {
      get {
        try {
          // Reflects the engine's idle state. It is read-only here, and its DefaultValue of true
          // matches a fresh component.
          return obj.IsIdle();
        }
        catch(EngineException ex) {
          throw new RaldaRixException(ex, "SFTPClient");
        }
      }
      
    }
    
    /// <summary> The path to a local file for upload or download.</summary>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Category("SFTPClient")]
    [Description("The path to a local file for upload or download.")]
    [DefaultValue("")]
    public string LocalFile {
      get {
        try {
          // The constructor seeds this with "", matching its DefaultValue.
          return obj.GetLocalFile();
        }
        catch(EngineException ex) {
          throw new RaldaRixException(ex, "SFTPClient");
        }
      }
      set {
        try {
          obj.SetLocalFile(value);
        }
        catch(EngineException ex) {
          throw new RaldaRixException(ex, "SFTPClient");
        }
      }
    }
    
    /// <summary> The name of the local host or user-assigned IP interface through which connections are initiated or accepted.</summary>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("SFTPClient")]
    [Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
    [DefaultValue("")]
    public string LocalHost {
      get {
        try {
          // Unlike the neighbouring properties, the constructor does not seed this one, so its
          // initial value comes from the engine itself.
          return obj.GetLocalHost();
        }
        catch(EngineException ex) {
          throw new RaldaRixException(ex, "SFTPClient");
        }
      }
      set {
        try {
          obj.SetLocalHost(value);
        }
        catch(EngineException ex) {
          throw new RaldaRixException(ex, "SFTPClient");
        }
      }
    }
    
    /// <summary> The TCP port in the local host where the component binds.</summary>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Category("SFTPClient")]
    [Description("The TCP port in the local host where the component binds.")]
    [DefaultValue(0)]
    public int LocalPort {
      get {
        try {
          // 0 is the seeded value and the DefaultValue.
          return obj.GetLocalPort();
        }
        catch(EngineException ex) {
          throw new RaldaRixException(ex, "SFTPClient");
        }
      }
      set {
        try {
          obj.SetLocalPort(value);
        }
        catch(EngineException ex) {
          throw new RaldaRixException(ex, "SFTPClient");
        }
      }
    }
    
    /// <summary> The value indicating whether or not the component should overwrite files during transfer.</summary>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Category("SFTPClient")]
    [Description("The value indicating whether or not the component should overwrite files during transfer.")]
    [DefaultValue(false)]
    public bool Overwrite {
      get {
        try {
          // Seeded as false in the constructor.
          return obj.GetOverwrite();
        }
        catch(EngineException ex) {
          throw new RaldaRixException(ex, "SFTPClient");
        }
      }
      set {
        try {
          obj.SetOverwrite(value);
        }
        catch(EngineException ex) {
          throw new RaldaRixException(ex, "SFTPClient");
        }
      }
    }
    
    /// <summary> The name of the remote file for uploading or downloading.</summary>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Category("SFTPClient")]
    [Description("The name of the remote file for uploading or downloading.")]
    [DefaultValue("")]
    public string RemoteFile {
      get {
        try {
          // The getter reads GetRemoteFile while the setter writes through SetRemoteFile2, the
          // same call the constructor uses to seed "".
          return obj.GetRemoteFile();
        }
        catch(EngineException ex) {
          throw new RaldaRixException(ex, "SFTPClient");
        }
      }
      set {
        try {
          obj.SetRemoteFile2(value);
        }
        catch(EngineException ex) {
          throw new RaldaRixException(ex, "SFTPClient");
        }
      }
    }
    
    /// <summary> The current path in the secure file transfer protocol (SFTP) server.</summary>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
    [Category("SFTPClient")]
    [Description("The current path in the secure file transfer protocol (SFTP) server.")]
    [DefaultValue("")]
    public string RemotePath {
      get {
        try {
          // Read-only here; it changes through ChangeRemotePath.
          return obj.GetRemoteDirectory();
        }
        catch(EngineException ex) {
          throw new RaldaRixException(ex, "SFTPClient");
        }
      }
      
    }
    
    /// <summary> Instructs the component to accept the server host key that matches the supplied key.</summary>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Editor(typeof(CertificateUITypeEditor), typeof(UITypeEditor))]
    [Category("SFTPClient")]
    [Description("Instructs the component to accept the server host key that matches the supplied key.")]
    public Certificate SSHAcceptServerHostKey {
      get {
        try {
          NativeCertificate sdkobj = obj.GetAcceptServerHostKey();
          // Null from the engine stays null, otherwise a new Certificate wrapper is returned each
          // time.
          return (sdkobj != null) ? new Certificate(sdkobj) : null;
        }
        catch(EngineException ex) {
          throw new RaldaRixException(ex, "SFTPClient");
        }
      }
      set {
        try {
          // The certificate is unwrapped before being handed to the engine; null passes as null.
          obj.SetAcceptServerHostKey((value != null) ? value.Unwrap() : null);
        }
        catch(EngineException ex) {
          throw new RaldaRixException(ex, "SFTPClient");
        }
      }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeSSHAcceptServerHostKey() {
      // Serialized only when a host key is set.
      return SSHAcceptServerHostKey != null;
    }
    
    /// <summary> The authentication method to be used with the component when calling <c> SSHLogon</c> .</summary>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Category("SFTPClient")]
    [Description("The authentication method to be used with the component when calling SSHLogon .")]
    [DefaultValue(SFTPClientSSHAuthModes.amPassword)]
    public SFTPClientSSHAuthModes SSHAuthMode {
      get {
        try {
          // The engine's int is cast straight to the enum. An int without a named member still
          // casts and shows as a bare number.
          return (SFTPClientSSHAuthModes)(obj.GetUserAuthMode());
        }
        catch(EngineException ex) {
          throw new RaldaRixException(ex, "SFTPClient");
        }
      }
      set {
        try {
          // The enum travels to the engine as its underlying int.
          obj.SetUserAuthMode((int)value);
        }
        catch(EngineException ex) {
          throw new RaldaRixException(ex, "SFTPClient");
        }
      }
    }
    
    /// <summary> A certificate to be used for authenticating the <c>SSHUser</c> .</summary>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Editor(typeof(CertificateUITypeEditor), typeof(UITypeEditor))]
    [Category("SFTPClient")]
    [Description("A certificate to be used for authenticating the SSHUser .")]
    public Certificate SSHCert {
      get {
        try {
          NativeCertificate sdkobj = obj.GetSshCert();
          // Same wrapping as SSHAcceptServerHostKey.
          return (sdkobj != null) ? new Certificate(sdkobj) : null;
        }
        catch(EngineException ex) {
          throw new RaldaRixException(ex, "SFTPClient");
        }
      }
      set {
        try {
          // Unwrapped, or null, before reaching the engine.
          obj.SetSshCert((value != null) ? value.Unwrap() : null);
        }
        catch(EngineException ex) {
          throw new RaldaRixException(ex, "SFTPClient");
        }
      }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeSSHCert() {
      // Serialized only when a client certificate is set.
      return SSHCert != null;
    }
    
    /// <summary> The comma-separated list containing all allowable compression algorithms.</summary>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Category("SFTPClient")]
    [Description("The comma-separated list containing all allowable compression algorithms.")]
    [DefaultValue("none,zlib")]
    public string SSHCompressionAlgorithms {
      get {
        try {
          // Holds the full comma-separated string as stored; this layer performs no parsing or
          // validation.
          return obj.GetCompressionAlgorithms();
        }
        catch(EngineException ex) {
          throw new RaldaRixException(ex, "SFTPClient");
        }
      }
      set {
        try {
          obj.SetCompressionAlgorithms(value);
        }
        catch(EngineException ex) {
          throw new RaldaRixException(ex, "SFTPClient");
        }
      }
    }
    
    /// <summary> The comma-separated list containing all allowable encryption algorithms.</summary>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Category("SFTPClient")]
    [Description("The comma-separated list containing all allowable encryption algorithms.")]
    [DefaultValue("aes256-ctr,aes192-ctr,aes128-ctr,3des-ctr,arcfour256,arcfour128,arcfour,aes256-gcm@openssh.com,aes128-gcm@openssh.com,chacha20-poly1305@openssh.com")]
    public string SSHEncryptionAlgorithms {
      get {
        try {
          // The stored list is returned as is; any change replaces the whole list.
          return obj.GetEncryptionAlgorithms();
        }
        catch(EngineException ex) {
          throw new RaldaRixException(ex, "SFTPClient");
        }
      }
      set {
        try {
          obj.SetEncryptionAlgorithms(value);
        }
        catch(EngineException ex) {
          throw new RaldaRixException(ex, "SFTPClient");
        }
      }
    }
    
    /// <summary> The address of the Secure Shell (SSH) host.</summary>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Category("SFTPClient")]
    [Description("The address of the Secure Shell (SSH) host.")]
    [DefaultValue("")]
    public string SSHHost {
      get {
        try {
          // Seeded as "". SSHLogon takes its own host and port arguments and does not read this
          // property.
          return obj.GetSshHost();
        }
        catch(EngineException ex) {
          throw new RaldaRixException(ex, "SFTPClient");
        }
      }
      set {
        try {
          obj.SetSshHost(value);
        }
        catch(EngineException ex) {
          throw new RaldaRixException(ex, "SFTPClient");
        }
      }
    }
    
    /// <summary> The password for Secure Shell (SSH) password-based authentication.</summary>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Category("SFTPClient")]
    [Description("The password for Secure Shell (SSH) password-based authentication.")]
    [DefaultValue("")]
    public string SSHPassword {
      get {
        try {
          // Seeded as "". The getter returns the stored password as plain text.
          return obj.GetPassword();
        }
        catch(EngineException ex) {
          throw new RaldaRixException(ex, "SFTPClient");
        }
      }
      set {
        try {
          obj.SetPassword(value);
        }
        catch(EngineException ex) {
          throw new RaldaRixException(ex, "SFTPClient");
        }
      }
    }
    
    /// <summary> The port on the Secure Shell (SSH) server where the SSH service is running; by default, 22.</summary>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Category("SFTPClient")]
    [Description("The port on the Secure Shell (SSH) server where the SSH service is running; by default, 22.")]
    [DefaultValue(22)]
    public int SSHPort {
      get {
        try {
          // Seeded as 22. Range checking, if any, is left to the engine.
          return obj.GetSshPort();
        }
        catch(EngineException ex) {
          throw new RaldaRixException(ex, "SFTPClient");
        }
      }
      set {
        try {
          obj.SetSshPort(value);
        }
        catch(EngineException ex) {
          throw new RaldaRixException(ex, "SFTPClient");
        }
      }
    }
    
    /// <summary> The username for Secure Shell (SSH) authentication.</summary>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Category("SFTPClient")]
    [Description("The username for Secure Shell (SSH) authentication.")]
    [DefaultValue("")]
    public string SSHUser {
      get {
        try {
          // Seeded as "".
          return obj.GetUser();
        }
        catch(EngineException ex) {
          throw new RaldaRixException(ex, "SFTPClient");
        }
      }
      set {
        try {
          obj.SetUser(value);
        }
        catch(EngineException ex) {
          throw new RaldaRixException(ex, "SFTPClient");
        }
      }
    }
    
    /// <summary> The offset in bytes at which to begin the upload or download.</summary>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Category("SFTPClient")]
    [Description("The offset in bytes at which to begin the upload or download.")]
    [DefaultValue(0L)]
    public long StartByte {
      get {
        try {
          // A 64-bit offset seeded as 0L, so files beyond 2 GB can be resumed.
          return obj.GetStartByte();
        }
        catch(EngineException ex) {
          throw new RaldaRixException(ex, "SFTPClient");
        }
      }
      set {
        try {
          obj.SetStartByte(value);
        }
        catch(EngineException ex) {
          throw new RaldaRixException(ex, "SFTPClient");
        }
      }
    }
    
    /// <summary> The timeout for the component.</summary>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Category("SFTPClient")]
    [Description("The timeout for the component.")]
    [DefaultValue(60)]
    public int Timeout {
      get {
        try {
          // Read through GetTimeoutUnits and seeded as 60.
          return obj.GetTimeoutUnits();
        }
        catch(EngineException ex) {
          throw new RaldaRixException(ex, "SFTPClient");
        }
      }
      set {
        try {
          obj.SetTimeoutUnits(value);
        }
        catch(EngineException ex) {
          throw new RaldaRixException(ex, "SFTPClient");
        }
      }
    }
    
    /// <summary>Appends a file.</summary>
    public void Append() {
      // Each operation method first runs RTKCheck, then forwards to one engine call and converts
      // EngineException to RaldaRixException.
      RTKCheck();
      try {
        obj.StartAppend();
      }
      catch(EngineException ex) {
        throw new RaldaRixException(ex, "SFTPClient");
      }
    }
    
    /// <summary>Changes the current directory.</summary>
    /// <param name="remotePath">The directory on the remote SSH server.</param>
    public void ChangeRemotePath(string remotePath) {
      RTKCheck();
      try {
        // On success the new location is what RemotePath reports.
        obj.ChangeDirectory(remotePath);
      }
      catch(EngineException ex) {
        throw new RaldaRixException(ex, "SFTPClient");
      }
    }
    
    /// <summary>Determines whether or not the remote file exists.</summary>
    /// <returns>True if exists, false otherwise.</returns>
    public bool CheckFileExists() {
      RTKCheck();
      try {
        // Returns the engine's answer; engine errors become RaldaRixException instead of false.
        return obj.RemoteFileExists();
      }
      catch(EngineException ex) {
        throw new RaldaRixException(ex, "SFTPClient");
      }
    }
    
    /// <summary>Sets or retrieves a configuration setting.</summary>
    /// <param name="configurationString">A configuration string.</param>
    /// <returns>The value of the provided configuration setting.</returns>
    public string Config(string configurationString) {
      // Several keys are answered locally, with no RTKCheck or engine call; the matches are exact
      // and case-sensitive. For example, "BuildInfo" returns "24.0.9045" and "MajorVersion"
      // returns "24". A null argument passes these equality tests but then reaches StartsWith and
      // throws NullReferenceException.
      if (configurationString == "NodeID") return NodeIdentity.y();
      else if (configurationString == "BuildInfo") return "24.0.9045";
      else if (configurationString == "MajorVersion") return "24";
      else if (configurationString == "LicenseInfo") return LicenseHelper.Q(17, typeof(SFTPClient), rtk, "");
      else if (configurationString.StartsWith("SetEditionAndPlat=", StringComparison.InvariantCulture)) { LicenseHelper.a(configurationString.Substring("SetEditionAndPlat=".Length)); return ""; } else {
        // A trimmed, case-insensitive UseFIPSCompliantAPI with an '=' after the first character
        // first calls LicenseHelper.J with rtk. For example, " usefipscompliantapi=true" triggers
        // the call, while the bare query "UseFIPSCompliantAPI" does not.
        if (configurationString != null && configurationString.Trim().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0) {
          LicenseHelper.J(rtk);
        }
        RTKCheck();
        try {
          // The whole string goes to the engine, which both sets values given as name=value and
          // returns the queried values.
          return obj.GetOrSetConfig(configurationString);
        }
        catch(EngineException ex) {
          throw new RaldaRixException(ex, "SFTPClient");
        }
      }
    }
    
    /// <summary>Establishes a connection with an SSH server without parsing any of the SSH packets received from the server.</summary>
    public void Connect() {
      RTKCheck();
      try {
        // Connecting goes through the engine's connected flag, not through SSHLogon's host and
        // port arguments.
        obj.SetConnected(true);
      }
      catch(EngineException ex) {
        throw new RaldaRixException(ex, "SFTPClient");
      }
    }
    
    /// <summary>Creates a file on the remote Secure Shell (SSH) server.</summary>
    /// <param name="fileName">The name of the file to create.</param>
    public void CreateFile(string fileName) {
      RTKCheck();
      try {
        // The file is created through the engine's touch operation.
        obj.TouchRemoteFile(fileName);
      }
      catch(EngineException ex) {
        throw new RaldaRixException(ex, "SFTPClient");
      }
    }
    
    /// <summary>Decodes a SSH packet from text format according to BASE64 encoding.</summary>
    /// <param name="encodedPacket">The encoded packet.</param>
    /// <returns>The result of the decoding, a SSH packet.</returns>
    public byte[] DecodePacket(string encodedPacket) {
      RTKCheck();
      try {
        // Base64 text becomes packet bytes; engine failures surface as RaldaRixException.
        return obj.DecodePacket(encodedPacket);
      }
      catch(EngineException ex) {
        throw new RaldaRixException(ex, "SFTPClient");
      }
    }
    
    /// <summary>Deletes a file on the remote Secure Shell (SSH) server.</summary>
    /// <param name="fileName">The name of the file to delete.</param>
    public void DeleteFile(string fileName) {
      RTKCheck();
      try {
        // The named file is deleted through the engine.
        obj.DeleteRemoteFile(fileName);
      }
      catch(EngineException ex) {
        throw new RaldaRixException(ex, "SFTPClient");
      }
    }
    
    /// <summary>Closes the connection with an SSH server without parsing any of the SSH packets received from the server.</summary>
    public void Disconnect() {
      RTKCheck();
      try {
        // Calls the same engine method as SSHLogoff.
        obj.Disconnect();
      }
      catch(EngineException ex) {
        throw new RaldaRixException(ex, "SFTPClient");
      }
    }
    
    /// <summary>Processes events from the internal message queue.</summary>
    public void DoEvents() {
      RTKCheck();
      try {
        // Gives the engine a short wait in which queued events can be raised on the calling
        // thread.
        obj.WaitBriefly();
      }
      catch(EngineException ex) {
        throw new RaldaRixException(ex, "SFTPClient");
      }
    }
    
    /// <summary>Downloads a file from the SSH server.</summary>
    public void Download() {
      RTKCheck();
      try {
        // Starts a download using the engine's current LocalFile, RemoteFile and StartByte
        // settings.
        obj.StartDownload();
      }
      catch(EngineException ex) {
        throw new RaldaRixException(ex, "SFTPClient");
      }
    }
    
    /// <summary>Downloads a specified range of bytes from the specified file.</summary>
    /// <param name="path">The directory path to the file.</param>
    /// <param name="fileName">The name of the file on the SFTP Server.</param>
    /// <param name="startByte">The start of the range in bytes.</param>
    /// <param name="count">The length of the range in bytes.</param>
    /// <param name="buffer">Buffer for the response from the server.</param>
    /// <returns>The size of the file.</returns>
    public int DownloadRange(string path, string fileName, long startByte, int count, byte[] buffer) {
      RTKCheck();
      try {
        // The caller allocates buffer, and the int result comes straight from the engine.
        return obj.DownloadRange(path, fileName, startByte, count, buffer);
      }
      catch(EngineException ex) {
        throw new RaldaRixException(ex, "SFTPClient");
      }
    }
    
    /// <summary>Encodes an SSH packet into text format according to BASE64 encoding.</summary>
    /// <param name="packet">The SSH packet.</param>
    /// <returns>The result of the encoding, text string.</returns>
    public string EncodePacket(byte[] packet) {
      RTKCheck();
      try {
        // Inverse of DecodePacket: packet bytes become Base64 text.
        return obj.EncodePacket(packet);
      }
      catch(EngineException ex) {
        throw new RaldaRixException(ex, "SFTPClient");
      }
    }
    
    /// <summary>Extracts the value of a field from an incoming SSH packet.</summary>
    /// <param name="payload">An SSH packet to parse.</param>
    /// <param name="field">The name of the field whose value should be extracted.</param>
    /// <returns>The value of the field with the given name in String format.</returns>
    public string GetSSHParam(byte[] payload, string field) {
      RTKCheck();
      try {
        // Text form of the named field; GetSSHParamBytes returns the same field as raw bytes.
        return obj.ReadRequestFieldText(payload, field);
      }
      catch(EngineException ex) {
        throw new RaldaRixException(ex, "SFTPClient");
      }
    }
    
    /// <summary>Extracts the value of a field from an incoming SSH packet as a byte array.</summary>
    /// <param name="payload">An SSH packet to parse.</param>
    /// <param name="field">The name of the field whose value should be extracted.</param>
    /// <returns>The value of the field with the given name as a byte array.</returns>
    public byte[] GetSSHParamBytes(byte[] payload, string field) {
      RTKCheck();
      try {
        // Raw bytes of the named field, for values that do not survive a text conversion.
        return obj.ReadRequestField(payload, field);
      }
      catch(EngineException ex) {
        throw new RaldaRixException(ex, "SFTPClient");
      }
    }
    
    /// <summary>Interrupts the current action.</summary>
    public void Interrupt() {
      RTKCheck();
      try {
        // Forwards to the engine's cancel operation.
        obj.Cancel();
      }
      catch(EngineException ex) {
        throw new RaldaRixException(ex, "SFTPClient");
      }
    }
    
    /// <summary>Lists the contents of the current remote directory.</summary>
    public void ListDirectory() {
      RTKCheck();
      try {
        // Entries arrive through OnDirList, and DirList reflects them afterwards.
        obj.RequestDirectoryListing();
      }
      catch(EngineException ex) {
        throw new RaldaRixException(ex, "SFTPClient");
      }
    }
    
    /// <summary>Creates a new directory on the remote server.</summary>
    /// <param name="newDir">The directory on the remote SSH server.</param>
    public void MakeDirectory(string newDir) {
      RTKCheck();
      try {
        // Only the new directory's name is passed; any parent directories are not created here.
        obj.CreateRemoteDirectory(newDir);
      }
      catch(EngineException ex) {
        throw new RaldaRixException(ex, "SFTPClient");
      }
    }
    
    /// <summary>Gets the attributes of the remote file.</summary>
    public void QueryFileAttributes() {
      RTKCheck();
      try {
        // Loads the attributes that the FileAttributes getter then returns.
        obj.LoadFileProperties();
      }
      catch(EngineException ex) {
        throw new RaldaRixException(ex, "SFTPClient");
      }
    }
    
    /// <summary>Queues a file to be uploaded to or downloaded from the SSH server.</summary>
    /// <param name="localFile">The file on the local machine that will be uploaded to or downloaded from the SSH server.</param>
    /// <param name="remoteFile">The remote file that will be uploaded to or downloaded from the SSH server.</param>
    public void QueueFile(string localFile, string remoteFile) {
      RTKCheck();
      try {
        // Adds one local/remote pair to the engine's queue; ResetQueue clears it.
        obj.EnqueuePair(localFile, remoteFile);
      }
      catch(EngineException ex) {
        throw new RaldaRixException(ex, "SFTPClient");
      }
    }
    
    /// <summary>Removes a directory on the remote SSH server.</summary>
    /// <param name="dirName">The directory name to be removed on the remote SSH server.</param>
    public void RemoveDirectory(string dirName) {
      RTKCheck();
      try {
        // Only the given directory name is sent to the engine.
        obj.RemoveRemoteDirectory(dirName);
      }
      catch(EngineException ex) {
        throw new RaldaRixException(ex, "SFTPClient");
      }
    }
    
    /// <summary>Renames a file on the remote SSH Server.</summary>
    /// <param name="newName">The new name of the file on the remote SSH server.</param>
    public void RenameFile(string newName) {
      RTKCheck();
      try {
        // Only the new name is passed; the current name comes from engine state, not from this
        // call.
        obj.RenameRemoteFile(newName);
      }
      catch(EngineException ex) {
        throw new RaldaRixException(ex, "SFTPClient");
      }
    }
    
    /// <summary>Resets the component.</summary>
    public void Reset() {
      RTKCheck();
      try {
        // Forwards to the engine's reset operation; whether property values return to their seeded
        // defaults depends on the engine.
        obj.ResetOnReset();
      }
      catch(EngineException ex) {
        throw new RaldaRixException(ex, "SFTPClient");
      }
    }
    
    /// <summary>Resets the File List.</summary>
    public void ResetQueue() {
      RTKCheck();
      try {
        // Empties the engine's queue of pairs added by QueueFile.
        obj.ClearTransferQueue();
      }
      catch(EngineException ex) {
        throw new RaldaRixException(ex, "SFTPClient");
      }
    }
    
    /// <summary>Sets the stream where downloaded data is written to.</summary>
    /// <param name="downloadStream">The stream that will be written to.</param>
    public void SetDownloadStream(Stream downloadStream) {
      RTKCheck();
      try {
        // The stream must be a TransferStream. Any other Stream throws InvalidCastException here,
        // which is not wrapped in RaldaRixException.
        obj.SetDownloadStream((TransferStream)downloadStream);
      }
      catch(EngineException ex) {
        throw new RaldaRixException(ex, "SFTPClient");
      }
    }
    
    /// <summary>Sets the value of a field in an SSH packet to be sent.</summary>
    /// <param name="payload">The SSH packet whose parameters to set.</param>
    /// <param name="fieldType">The type of the field to set.</param>
    /// <param name="fieldValue">The new field value to set.</param>
    /// <returns>The SSH packet with a new parameter set.</returns>
    public byte[] SetSSHParam(byte[] payload, string fieldType, string fieldValue) {
      RTKCheck();
      try {
        // Returns the packet as rebuilt by the engine, so callers should use the result rather
        // than the original payload.
        return obj.WriteRequestField(payload, fieldType, fieldValue);
      }
      catch(EngineException ex) {
        throw new RaldaRixException(ex, "SFTPClient");
      }
    }
    
    /// <summary>Sets the stream that data is uploaded from.</summary>
    /// <param name="uploadStream">The stream that will be read from.</param>
    public void SetUploadStream(Stream uploadStream) {
      RTKCheck();
      try {
        // A null stream passes the cast and reaches the engine as null.
        obj.SetUploadStream((TransferStream)uploadStream);
      }
      catch(EngineException ex) {
        throw new RaldaRixException(ex, "SFTPClient");
      }
    }
    
    /// <summary>Closes the SSH connection to an SSH server, and disconnects.</summary>
    public void SSHLogoff() {
      RTKCheck();
      try {
        // Same engine call as Disconnect.
        obj.Disconnect();
      }
      catch(EngineException ex) {
        throw new RaldaRixException(ex, "SFTPClient");
      }
    }
    
    /// <summary>Logs on to an SSH server.</summary>
    /// <param name="SSHHost">The address of the SSH host to which to connect.</param>
    /// <param name="SSHPort">The port on the SSH server where SSH service is active.</param>
    public void SSHLogon(string SSHHost, int SSHPort) {
      RTKCheck();
      try {
        // The parameter names match the SSHHost and SSHPort properties, but the arguments given
        // here are what the engine receives.
        obj.Connect(SSHHost, SSHPort);
      }
      catch(EngineException ex) {
        throw new RaldaRixException(ex, "SFTPClient");
      }
    }
    
    
    /// <summary>Updates the remote file with the new attributes.</summary>
    public void UpdateFileAttributes() {
      RTKCheck();
      try {
        // Pushes the values set through the FileAttributes setter to the remote file.
        obj.ApplyFileProperties();
      }
      catch(EngineException ex) {
        throw new RaldaRixException(ex, "SFTPClient");
      }
    }
    
    /// <summary>Uploads a file to the SSH server.</summary>
    public void Upload() {
      RTKCheck();
      try {
        // Starts an upload using the engine's current LocalFile, RemoteFile and StartByte
        // settings.
        obj.StartUpload();
      }
      catch(EngineException ex) {
        throw new RaldaRixException(ex, "SFTPClient");
      }
    }
    
    /// <summary>Uploads a byte array to a specified location in the specified file.</summary>
    /// <param name="path">The directory path where the file will be uploaded.</param>
    /// <param name="fileName">The name of the file on the SFTP Server.</param>
    /// <param name="startByte">The start of the range in bytes.</param>
    /// <param name="count">The length of the range in bytes.</param>
    /// <param name="buffer">The bytes being uploaded.</param>
    public void UploadRange(string path, string fileName, long startByte, int count, byte[] buffer) {
      RTKCheck();
      try {
        // Sends count bytes from buffer to the file at offset startByte; any buffer checks are
        // left to the engine.
        obj.UploadRange(path, fileName, startByte, count, buffer);
      }
      catch(EngineException ex) {
        throw new RaldaRixException(ex, "SFTPClient");
      }
    }
  }
}
