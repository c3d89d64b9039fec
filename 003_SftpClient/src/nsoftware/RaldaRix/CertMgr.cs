/*
 * Wraps a certificate-management engine as a designer-friendly component. The constructor builds a
 * CertificateManager bound to a private lock object, gives it store, password, store-type and
 * export defaults, and then settles licensing either from an explicit runtime key or through
 * LicenseManager. Properties pass straight through to the engine, converting text with the
 * engine's charset and rethrowing EngineException as a component exception tagged "CertMgr". The
 * engine calls back into the Fire methods through ICertEvents. Each of these builds event args and
 * raises the matching event, marshalling it through InvokeThrough when needed. Operations run only
 * after RTKCheck, whose pass is latched for the life of the instance.
 */
namespace nsoftware.RaldaRix {
  using System;
  using System.ComponentModel;
  using System.Drawing.Design;
  using System.Reflection;
  using System.Threading;
  using SftpClient;

  [LicenseProviderAttribute(typeof(CertMgrExtraValues))]
  [DefaultEvent("OnStoreList")]
  public class CertMgr : Component, ICertEvents  {
    /// <summary>
    /// Key object for LicenseManager.LockContext and UnlockContext. The unlock must present the
    /// same object, so it is a single static readonly instance.
    /// </summary>
    private static readonly object licenseManagerLock = new object();
    private static object httpCtx = null;


    /// <summary>
    /// Returns httpCtx when set, otherwise the base lookup. Any exception becomes null, so a
    /// failing lookup steers the constructor away from the swapped-context licensing branch instead
    /// of aborting construction.
    /// </summary>
    static object GetHttpContext() {
      try {
        return httpCtx ?? GetHttpContextBase();
      }
      catch {
        return null;
      }
    }

    /// <summary>
    /// A null result here makes GetHttpContext null whenever httpCtx is unset, so the constructor
    /// falls to its final LicenseManager.Validate branch.
    /// </summary>
    static object GetHttpContextBase() {
      return null;
    }


    /// <summary>
    /// The engine instance. Every property and operation delegates to it, and the Fire methods
    /// store handler failures on it through SetError.
    /// </summary>
    private CertificateManager obj;
    /// <summary>
    /// Shared with the engine at construction. InvokeEvent also holds it and waits on it while a
    /// posted handler runs.
    /// </summary>
    private Object syncObj;
    /// <summary>
    /// Runtime key. Null or empty means none has been given, and the RuntimeLicense getter then
    /// tries to derive one and caches it here.
    /// </summary>
    private string rtk;
    /// <summary>
    /// Latch set once licensing has passed, either by RTKCheck or by the design-assembly match in
    /// the constructor. While it is true, RTKCheck does nothing.
    /// </summary>
    private bool rtk_pass = false;

    // Class initialization.
    public CertMgr() : this(null, null) { }

    public CertMgr(string rtk) : this(null, rtk) { }

    public CertMgr(IContainer container) : this(container, null) { }

    /// <summary>
    /// Registers with the container first, so a container that disposes its components can reach
    /// this one even if a later step fails.
    /// </summary>
    public CertMgr(IContainer container, string rtk) {
      if (container != null) container.Add(this);
      // Any EngineException raised while creating or configuring the engine is swallowed, so
      // construction still continues on to the licensing steps.
      try {
        syncObj = new object();
        obj = new CertificateManager(this, syncObj);
        ((ICharsetProvider)obj).SetProductName("RaldaRix");
        ((ICharsetProvider)obj).SetBuildNumber("9045");
        // These values match the DefaultValue attributes on CertStore ("MY"), CertStorePassword
        // (""), ExportFormat ("PFX") and ExportPrivateKey (true). As a result, the designer sees
        // them as defaults and does not serialize them.
        obj.SetStoreContent(StringHelper.ToBytes("MY"));
        obj.SetStorePassword("");
        obj.SetCertStoreType(0);
        obj.SetExportFormat("PFX");
        obj.SetExportPrivateKey(true);
      }
      catch (EngineException) {
      }

      // An explicit key is stored and validated at once through RTKCheck, which also sets the
      // rtk_pass latch.
      if (rtk != null) {
        this.rtk = rtk;
        RTKCheck();
      }
      else {
        // If the assembly that called this constructor has exactly this full name, licensing is
        // treated as passed without a key.
        string CALLING_ASSEMBLY = "nsoftware.RaldaRix.Design, Version=24.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf";
        Assembly callingAsm = Assembly.GetCallingAssembly();
        if (callingAsm != null && CALLING_ASSEMBLY == callingAsm.FullName)
          rtk_pass = true;
        else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
          // CurrentContext is process-wide, so swapping it is serialized by locking on the
          // LicenseManager type.
          lock(typeof(LicenseManager)) {
            // Saved here so the finally block can put back whatever context other code was using.
            LicenseContext saveContext = LicenseManager.CurrentContext;		
            try {
              LicenseManager.CurrentContext = new RuntimeLicenseContext2();
              // Locking the context stops other code from replacing CurrentContext while Validate
              // runs under the substituted context.
              LicenseManager.LockContext(licenseManagerLock);
              // The returned license is discarded and any failure is swallowed, so lob stays null
              // on this path and construction never fails here.
              LicenseManager.Validate(typeof(CertMgr), (object)this);
            }
            catch (Exception) {
            }
            finally {
              // Unlocking must come before restoring, because LicenseManager refuses to change
              // CurrentContext while it is locked.
              LicenseManager.UnlockContext(licenseManagerLock);
              LicenseManager.CurrentContext = saveContext;
            }
          }
        }
        else
          this.lob = LicenseManager.Validate(typeof(CertMgr), (object)this);
      }
    }

    [BrowsableAttribute(true)]
    [ParenthesizePropertyNameAttribute(true)]
    [EditorAttribute(typeof(AboutCertMgrTypeEditor), typeof(UITypeEditor))]
    [DescriptionAttribute("Information about the component. Click to visit the product web page.")]
    [DefaultValue("RaldaRix 2024 - www.vendor.example")]
    public string About { 
      // Fixed text shown in the designer's About entry.
      get { return "\x49\x50\x57\x6f\x72\x6b\x73\x20\x53\x53\x48\x20\x32\x30\x32\x34\x20\x5b\x42\x75\x69\x6c\x64\x20\x39\x30\x34\x35\x5d"; }
      // Assignments are ignored, so designer-generated code that sets About has no effect.
      set {  }
    }

    [BrowsableAttribute(false)]
    [CategoryAttribute("CertMgr")]
    [DefaultValue("")]
    [DescriptionAttribute("Runtime license key (derived automatically from the development license).")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public string RuntimeLicense {
      get { 
        // An explicit key wins. Otherwise a key is derived from the development license through
        // LicenseHelper and cached in rtk. Any failure is swallowed, and the getter returns ""
        // when no key results.
        if (rtk != null && rtk.Length > 0)
          return this.rtk;
        else {
          try {
            // Passed by ref as the helper requires; its value after the call is not read here.
            int INIT = 0;
            this.rtk = LicenseHelper.GetRuntimeKey(57, typeof(CertMgr), ref INIT);}
          catch (Exception e) { 
          } 
          return rtk ?? ""; 
        }
      }
      // Null or empty input leaves the current key unchanged. "-" clears it: it is first stored,
      // then replaced by null, so the next get tries derivation again.
      set {
        if (value != null && value.Length > 0) {
          this.rtk = value;
        }

        if (value == "-") this.rtk = null;
      }
    }
    /// <summary>
    /// Validates the stored key only until the first success. After that, rtk_pass short-circuits
    /// every later operation. A key set afterwards through RuntimeLicense is therefore not
    /// validated again.
    /// </summary>
    private void RTKCheck() {
      if (!rtk_pass) {
        LicenseHelper.ValidateRuntimeKey(57, typeof(CertMgr), rtk);
        rtk_pass = true;
      }
    }

    /// <summary>
    /// License returned by LicenseManager.Validate on the constructor's last branch, released in
    /// MyDispose.
    /// </summary>
    private License lob;

    /// <summary>
    /// Releases the license, then the engine. lob is nulled so a second dispose skips it.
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
    /// The finally block makes base.Dispose run even if releasing the engine throws.
    /// </summary>
    protected override void Dispose(bool disposing) {
      try {
        MyDispose();
      }
      finally {
        base.Dispose(disposing);
      }
    }

    // Events.

    public delegate void OnCertChainHandler(object sender, CertMgrCertChainEventArgs e);
    [DescriptionAttribute("This event shows the certificate chain for the certificate (see the ShowCertificateChain method).")]
    public event OnCertChainHandler OnCertChain;

    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    public void FireCertChain(byte[] certEncoded, string certSubject, string certIssuer, string certSerialNumber, int trustStatus, int trustInfo) {
      if (OnCertChain != null) {
        CertMgrCertChainEventArgs e = new CertMgrCertChainEventArgs();
        e.Charset = obj.GetCharset();
        e._CertEncodedB = certEncoded;
        e._CertSubject = certSubject;
        e._CertIssuer = certIssuer;
        e._CertSerialNumber = certSerialNumber;
        e._TrustStatus = trustStatus;
        e._TrustInfo = trustInfo;
        
        try {
          // Handlers are marshalled only when InvokeThrough is set and differs from the calling
          // thread's SynchronizationContext. For example, when the engine fires on the UI thread
          // and InvokeThrough is that UI context, the handler runs inline.
          if (invoker != null & !Object.ReferenceEquals(invoker, System.Threading.SynchronizationContext.Current))
            InvokeEvent(OnCertChain, e);
          else
            OnCertChain(this, e);
        }
        catch (Exception ex) {
          // A throwing handler is wrapped with code -1, reported to OnError and recorded on the
          // engine. It is not rethrown here, so the engine's own error handling decides what the
          // caller sees.
          EngineException pe = new EngineException(ex, -1, "An unhandled error occurred in the CertChain event handler: " + ex.Message);
          this.ReportEventError(pe);
          obj.SetError(pe);
        }
      }
    }

    public delegate void OnCertListHandler(object sender, CertMgrCertListEventArgs e);
    [DescriptionAttribute("This event lists the certificates in a store (see the ListStoreCertificates method).")]
    public event OnCertListHandler OnCertList;

    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    public void FireCertList(byte[] certEncoded, string certSubject, string certIssuer, string certSerialNumber, bool hasPrivateKey) {
      if (OnCertList != null) {
        CertMgrCertListEventArgs e = new CertMgrCertListEventArgs();
        e.Charset = obj.GetCharset();
        e._CertEncodedB = certEncoded;
        e._CertSubject = certSubject;
        e._CertIssuer = certIssuer;
        e._CertSerialNumber = certSerialNumber;
        e._HasPrivateKey = hasPrivateKey;
        
        try {
          if (invoker != null & !Object.ReferenceEquals(invoker, System.Threading.SynchronizationContext.Current))
            InvokeEvent(OnCertList, e);
          else
            OnCertList(this, e);
        }
        catch (Exception ex) {
          EngineException pe = new EngineException(ex, -1, "An unhandled error occurred in the CertList event handler: " + ex.Message);
          this.ReportEventError(pe);
          obj.SetError(pe);
        }
      }
    }

    public delegate void OnErrorHandler(object sender, CertMgrErrorEventArgs e);
    [DescriptionAttribute("Fired when information is available about errors during data delivery.")]
    public event OnErrorHandler OnError;

    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    public void FireError(int errorCode, string description) {
      if (OnError != null) {
        CertMgrErrorEventArgs e = new CertMgrErrorEventArgs();
        e.Charset = obj.GetCharset();
        e._ErrorCode = errorCode;
        e._Description = description;
        
        try {
          if (invoker != null & !Object.ReferenceEquals(invoker, System.Threading.SynchronizationContext.Current))
            InvokeEvent(OnError, e);
          else
            OnError(this, e);
        }
        catch (Exception ex) {
          EngineException pe = new EngineException(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
          obj.SetError(pe);
        }
      }
    }

    public delegate void OnKeyListHandler(object sender, CertMgrKeyListEventArgs e);
    [DescriptionAttribute("This lists the keysets in a Cryptographic Service Provider (CSP); see the ListKeys method.")]
    public event OnKeyListHandler OnKeyList;

    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    public void FireKeyList(string keyContainer, int keyType, string algId, int keyLen) {
      if (OnKeyList != null) {
        CertMgrKeyListEventArgs e = new CertMgrKeyListEventArgs();
        e.Charset = obj.GetCharset();
        e._KeyContainer = keyContainer;
        e._KeyType = keyType;
        e._AlgId = algId;
        e._KeyLen = keyLen;
        
        try {
          if (invoker != null & !Object.ReferenceEquals(invoker, System.Threading.SynchronizationContext.Current))
            InvokeEvent(OnKeyList, e);
          else
            OnKeyList(this, e);
        }
        catch (Exception ex) {
          EngineException pe = new EngineException(ex, -1, "An unhandled error occurred in the KeyList event handler: " + ex.Message);
          this.ReportEventError(pe);
          obj.SetError(pe);
        }
      }
    }

    public delegate void OnLogHandler(object sender, CertMgrLogEventArgs e);
    [DescriptionAttribute("This event fires once for each log message.")]
    public event OnLogHandler OnLog;

    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    public void FireLog(int logLevel, string message, string logType) {
      if (OnLog != null) {
        CertMgrLogEventArgs e = new CertMgrLogEventArgs();
        e.Charset = obj.GetCharset();
        e._LogLevel = logLevel;
        e._Message = message;
        e._LogType = logType;
        
        try {
          if (invoker != null & !Object.ReferenceEquals(invoker, System.Threading.SynchronizationContext.Current))
            InvokeEvent(OnLog, e);
          else
            OnLog(this, e);
        }
        catch (Exception ex) {
          EngineException pe = new EngineException(ex, -1, "An unhandled error occurred in the Log event handler: " + ex.Message);
          this.ReportEventError(pe);
          obj.SetError(pe);
        }
      }
    }

    public delegate void OnStoreListHandler(object sender, CertMgrStoreListEventArgs e);
    [DescriptionAttribute("This lists the system certificate stores (see the ListCertificateStores and ListMachineStores methods).")]
    public event OnStoreListHandler OnStoreList;

    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    public void FireStoreList(string certStore) {
      if (OnStoreList != null) {
        CertMgrStoreListEventArgs e = new CertMgrStoreListEventArgs();
        e.Charset = obj.GetCharset();
        e._CertStore = certStore;
        
        try {
          if (invoker != null & !Object.ReferenceEquals(invoker, System.Threading.SynchronizationContext.Current))
            InvokeEvent(OnStoreList, e);
          else
            OnStoreList(this, e);
        }
        catch (Exception ex) {
          EngineException pe = new EngineException(ex, -1, "An unhandled error occurred in the StoreList event handler: " + ex.Message);
          this.ReportEventError(pe);
          obj.SetError(pe);
        }
      }
    }

    /// <summary>
    /// Raises OnError directly on the current thread, without going through InvokeThrough. Only the
    /// code and description are filled from the wrapped exception; Charset is left unset.
    /// </summary>
    private void ReportEventError(EngineException ce) {
      if (OnError != null) {
        CertMgrErrorEventArgs e = new CertMgrErrorEventArgs();
        e._ErrorCode = ce.GetCode();
        e._Description = ce.GetDescription();
        OnError(this, e);
      }
    }

    /// <summary>
    /// Backing field for InvokeThrough, read by every Fire method to decide whether to marshal.
    /// </summary>
    private SynchronizationContext invoker;
    [DefaultValue(null)]
    [Browsable(true)]
    [Description("If set to a valid Control, all event calls are synchronized through it.")]
    public SynchronizationContext InvokeThrough { 
      get { return invoker; }
      set { invoker = value; }
    }

    /// <summary>
    /// Turns an asynchronous Post into a blocking call. The delegate is posted, then the caller
    /// polls in 10 ms waits on syncObj until the posted code sets finished. Any exception it
    /// captured is then rethrown on the firing thread. syncObj stays locked for the whole wait.
    /// </summary>
    private void InvokeEvent(Delegate onEventDelegate, Object onEventArgs) {
      lock (syncObj) {
        bool finished = false;
        System.Exception error = null;
        invoker.Post(delegate(object obj) {
          try {
            onEventDelegate.DynamicInvoke(new object[] { this, onEventArgs });
          }
          catch (System.Exception ex) {
            // DynamicInvoke wraps handler exceptions in TargetInvocationException. Unwrapping it
            // lets the Fire method's catch report the handler's own message.
            error = (ex is System.Reflection.TargetInvocationException && ex.InnerException != null) ? ex.InnerException : ex;
          }
          finally {
            finished = true;
          }
        }, null);
        while (!finished)
          ThreadHelper.Wait(syncObj, 10);
        if (error != null)
          throw error;
      }
    }
    
    [BrowsableAttribute(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DescriptionAttribute("Gets or sets an object that can be used to synchronize access to this component.")]
    public Object SyncRoot { 
      // Both directions go straight to the engine's sync root, not to syncObj.
      get { return obj.GetSyncRoot(); }
      set { obj.SetSyncRoot(value); }
    }

    [BrowsableAttribute(true)]
    [CategoryAttribute("CertMgr")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [EditorAttribute(typeof(CertificateUITypeEditor), typeof(UITypeEditor))]
    [DescriptionAttribute("This is the currently selected certificate.")]
    public Certificate Cert { 
      get {
        try {
          // Each get wraps the engine's native certificate in a new Certificate, so repeated reads
          // return distinct objects. The result is null when nothing is selected.
          NativeCertificate val = obj.GetCertificate();
          return val != null ? new Certificate(val) : null;
        }
        catch (EngineException ex) {
          throw new RaldaRixException(ex, "CertMgr");
        }
      }
      set {
        try {
          // Null clears the selection. Otherwise, the underlying native certificate is handed to
          // the engine.
          obj.SetCertificate((value != null) ? value.Unwrap() : null);
        }
        catch (EngineException ex) {
          throw new RaldaRixException(ex, "CertMgr");
        }
      }
    }
    // Method to check whether the Cert property should be serialized
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    private bool ShouldSerializeCert() {
      // Found by the designer through its ShouldSerialize naming pattern, so Cert is written out
      // only while a certificate is selected.
      return Cert != null;
    }

    [BrowsableAttribute(false)]
    [CategoryAttribute("CertMgr")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [DescriptionAttribute("This is a list of extensions used by the currently selected certificate.")]
    public CertExtensionList CertExtensions { 
      get {
        try {
          // Builds a new list over the engine's extensions on every read.
          return new CertExtensionList(
            obj.GetCertExtensions(), false);
        }
        catch (EngineException ex) {
          throw new RaldaRixException(ex, "CertMgr");
        }
      }
    }

    [BrowsableAttribute(false)]
    [CategoryAttribute("CertMgr")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DescriptionAttribute("This is the certificate store to search for certificates.")]
    public byte[] CertStoreB { 
      get {
        try {
          // Returns the engine's raw store bytes, with no charset conversion.
          return obj.GetStoreContent();
        }
        catch (EngineException ex) {
          throw new RaldaRixException(ex, "CertMgr");
        }
      }
      set {
        try {
          // Cloned so that later changes to the caller's array do not alter the stored store
          // value.
          obj.SetStoreContent((value != null) ? (byte[])value.Clone() : null);
        }
        catch (EngineException ex) {
          throw new RaldaRixException(ex, "CertMgr");
        }
      }
    }

    [BrowsableAttribute(true)]
    [CategoryAttribute("CertMgr")]
    [DefaultValue("MY")]
    [DescriptionAttribute("This is the certificate store to search for certificates.")]
    public string CertStore { 
      get {
        try {
          // Decodes the same bytes as CertStoreB with the engine charset. With the constructor
          // defaults, this reads back "MY".
          return TextDecoder2.Decode(obj.GetStoreContent(), obj.GetCharset());
        }
        catch (EngineException ex) {
          throw new RaldaRixException(ex, "CertMgr");
        }
      }
      set {
        try {
          // Encodes with the engine's current charset, so changing the charset afterwards affects
          // how CertStore reads back.
          obj.SetStoreContent(TextDecoder2.Encode(value, obj.GetCharset()));
        }
        catch (EngineException ex) {
          throw new RaldaRixException(ex, "CertMgr");
        }
      }
    }

    public void SetCertStore(byte[] value, int offset, int length) {
      try {
        // Stores only the length bytes starting at offset. For example, offset 2 and length 3 on a
        // 10-byte array keep bytes 2 through 4.
        obj.SetStoreContent((StringHelper.Slice(value,offset,length)));
      }
      catch (EngineException ex) {
        throw new RaldaRixException(ex, "CertMgr");
      }
    }

    [BrowsableAttribute(true)]
    [CategoryAttribute("CertMgr")]
    [DefaultValue("")]
    [DescriptionAttribute("This is the password for the certificate store (if any).")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public string CertStorePassword { 
      get {
        try {
          return obj.GetStorePassword();
        }
        catch (EngineException ex) {
          throw new RaldaRixException(ex, "CertMgr");
        }
      }
      set {
        try {
          obj.SetStorePassword(value);
        }
        catch (EngineException ex) {
          throw new RaldaRixException(ex, "CertMgr");
        }
      }
    }

    [BrowsableAttribute(true)]
    [CategoryAttribute("CertMgr")]
    [DefaultValue(CertStoreTypes.cstUser)]
    [DescriptionAttribute("This is the type of certificate store for CertStore .")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public CertStoreTypes CertStoreType { 
      get {
        try {
          // The engine holds the store type as an int; the getter and setter cast it to and from
          // CertStoreTypes.
          return (CertStoreTypes)obj.GetCertStoreType();
        }
        catch (EngineException ex) {
          throw new RaldaRixException(ex, "CertMgr");
        }
      }
      set {
        try {
          obj.SetCertStoreType((int)value);
        }
        catch (EngineException ex) {
          throw new RaldaRixException(ex, "CertMgr");
        }
      }
    }

    [BrowsableAttribute(false)]
    [CategoryAttribute("CertMgr")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DescriptionAttribute("This is the exported certificate string.")]
    [ReadOnlyAttribute(true)]
    public byte[] ExportedCertB { 
      get {
        try {
          // Read-only raw bytes held by the engine's export state. ExportedCert decodes these same
          // bytes.
          return obj.GetExportedCertData();
        }
        catch (EngineException ex) {
          throw new RaldaRixException(ex, "CertMgr");
        }
      }
    }

    [BrowsableAttribute(false)]
    [CategoryAttribute("CertMgr")]
    [DefaultValue("")]
    [DescriptionAttribute("This is the exported certificate string.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string ExportedCert { 
      get {
        try {
          // Charset-decoded text view of ExportedCertB.
          return TextDecoder2.Decode(obj.GetExportedCertData(), obj.GetCharset());
        }
        catch (EngineException ex) {
          throw new RaldaRixException(ex, "CertMgr");
        }
      }
    }

    [BrowsableAttribute(true)]
    [CategoryAttribute("CertMgr")]
    [DefaultValue("PFX")]
    [DescriptionAttribute("This is the format to which the certificate is exported.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public string ExportFormat { 
      get {
        try {
          // Format name passed through as text; the engine interprets it.
          return obj.GetExportFormat();
        }
        catch (EngineException ex) {
          throw new RaldaRixException(ex, "CertMgr");
        }
      }
      set {
        try {
          obj.SetExportFormat(value);
        }
        catch (EngineException ex) {
          throw new RaldaRixException(ex, "CertMgr");
        }
      }
    }

    [BrowsableAttribute(true)]
    [CategoryAttribute("CertMgr")]
    [DefaultValue(true)]
    [DescriptionAttribute("This controls whether to export the private key.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public bool ExportPrivateKey { 
      get {
        try {
          // Flag passed straight through; the constructor sets it to true.
          return obj.GetExportPrivateKey();
        }
        catch (EngineException ex) {
          throw new RaldaRixException(ex, "CertMgr");
        }
      }
      set {
        try {
          obj.SetExportPrivateKey(value);
        }
        catch (EngineException ex) {
          throw new RaldaRixException(ex, "CertMgr");
        }
      }
    }

    /// <summary>
    /// Every operation below first enforces the runtime license, then converts engine failures into
    /// RaldaRixException tagged with the component name. Engine errors therefore never reach
    /// callers in their raw form.
    /// </summary>
    public void CheckCRL() {
      this.RTKCheck();
      try {
        // Runs the engine's CRL revocation check.
        this.obj.CheckCrlRevocation();
      }
      catch (EngineException ex) {
        throw new RaldaRixException(ex, "CertMgr");
      }
    }

    public void CheckOCSP() {
      this.RTKCheck();
      try {
        // Runs the engine's OCSP revocation check.
        this.obj.CheckOcspRevocation();
      }
      catch (EngineException ex) {
        throw new RaldaRixException(ex, "CertMgr");
      }
    }

    public string Config
(string configurationString) {
      // The four fixed keys and the SetEditionAndPlat= prefix are answered before RTKCheck, so
      // they work without a valid runtime key. The prefix form passes the text after "=" to
      // LicenseHelper and returns "".
      if (configurationString == "NodeID") return NodeIdentity.GetNodeId();
      else if (configurationString == "BuildInfo") return "24.0.9045";
      else if (configurationString == "MajorVersion") return "24";
      else if (configurationString == "LicenseInfo") return LicenseHelper.GetLicenseInfo(57, typeof(CertMgr), rtk, "");
      else if (configurationString.StartsWith("SetEditionAndPlat=", StringComparison.InvariantCulture)) {
        LicenseHelper.SetEditionAndPlatform(configurationString.Substring("SetEditionAndPlat=".Length)); return "";
      }

      // Setting the FIPS option needs an extra license check. The match ignores case and leading
      // spaces, and needs an "=" after position 0. For example, "  usefipscompliantapi=true"
      // triggers the check, while the bare query "UseFIPSCompliantAPI" does not.
      if (configurationString != null && (configurationString.Trim().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0))
        LicenseHelper.CheckFipsLicense(rtk);
      this.RTKCheck();
      try {
        // All other strings go to the engine, which returns the value for a query or the result of
        // an assignment.
        return this.obj.GetOrSetConfig(configurationString);
      }
      catch (EngineException ex) {
        throw new RaldaRixException(ex, "CertMgr");
      }
    }

    public void CreateCertificate(string certSubject, int serialNumber) {
      this.RTKCheck();
      try {
        // The engine creates the certificate from the subject and serial number.
        this.obj.CreateCertificate(certSubject, serialNumber);
      }
      catch (EngineException ex) {
        throw new RaldaRixException(ex, "CertMgr");
      }
    }

    public void CreateKey(string keyName) {
      this.RTKCheck();
      try {
        // Maps to the engine's GenerateKey, using the given key name.
        this.obj.GenerateKey(keyName);
      }
      catch (EngineException ex) {
        throw new RaldaRixException(ex, "CertMgr");
      }
    }

    public void DeleteCertificate() {
      this.RTKCheck();
      try {
        // Maps to the engine's DeleteCertificate.
        this.obj.DeleteCertificate();
      }
      catch (EngineException ex) {
        throw new RaldaRixException(ex, "CertMgr");
      }
    }

    public void DeleteKey(string keyName) {
      this.RTKCheck();
      try {
        // Maps to the engine's DeleteKeyContainer, so the name given is a key container name.
        this.obj.DeleteKeyContainer(keyName);
      }
      catch (EngineException ex) {
        throw new RaldaRixException(ex, "CertMgr");
      }
    }

    public void ExportCertificate(string certFile, string password) {
      this.RTKCheck();
      try {
        // The file name and password go to the engine, together with the ExportFormat and
        // ExportPrivateKey settings it holds.
        this.obj.ExportCertificate(certFile, password);
      }
      catch (EngineException ex) {
        throw new RaldaRixException(ex, "CertMgr");
      }
    }

    public string GenerateCSR(string certSubject, string keyName) {
      this.RTKCheck();
      try {
        // Returns the engine's CSR text for the subject and key name.
        return this.obj.CreateCsr(certSubject, keyName);
      }
      catch (EngineException ex) {
        throw new RaldaRixException(ex, "CertMgr");
      }
    }

    public void ImportCertificate(string certFile, string password, string subject) {
      this.RTKCheck();
      try {
        // Passes the file, password and subject to the engine's import.
        this.obj.ImportCertificate(certFile, password, subject);
      }
      catch (EngineException ex) {
        throw new RaldaRixException(ex, "CertMgr");
      }
    }

    public void ImportSignedCSR(byte[] signedCSR, string keyName) {
      this.RTKCheck();
      try {
        // The signed CSR bytes are passed as given, without cloning.
        this.obj.ImportSignedCsr(signedCSR, keyName);
      }
      catch (EngineException ex) {
        throw new RaldaRixException(ex, "CertMgr");
      }
    }

    public void IssueCertificate(string certSubject, int serialNumber) {
      this.RTKCheck();
      try {
        // Passes the subject and serial number to the engine's IssueCertificate.
        this.obj.IssueCertificate(certSubject, serialNumber);
      }
      catch (EngineException ex) {
        throw new RaldaRixException(ex, "CertMgr");
      }
    }

    public string ListCertificateStores() {
      this.RTKCheck();
      try {
        // Returns the engine's string result for the store list.
        return this.obj.ListCertStores();
      }
      catch (EngineException ex) {
        throw new RaldaRixException(ex, "CertMgr");
      }
    }

    public string ListKeys() {
      this.RTKCheck();
      try {
        // Maps to the engine's ListKeyContainers.
        return this.obj.ListKeyContainers();
      }
      catch (EngineException ex) {
        throw new RaldaRixException(ex, "CertMgr");
      }
    }

    public string ListMachineStores() {
      this.RTKCheck();
      try {
        // Maps to the engine's ListMachineCertStores.
        return this.obj.ListMachineCertStores();
      }
      catch (EngineException ex) {
        throw new RaldaRixException(ex, "CertMgr");
      }
    }

    public string ListStoreCertificates() {
      this.RTKCheck();
      try {
        // Maps to the engine's ListCertificates.
        return this.obj.ListCertificates();
      }
      catch (EngineException ex) {
        throw new RaldaRixException(ex, "CertMgr");
      }
    }

    public void ReadCertificate(string fileName) {
      this.RTKCheck();
      try {
        // Passes the file name to the engine's ReadCertificate.
        this.obj.ReadCertificate(fileName);
      }
      catch (EngineException ex) {
        throw new RaldaRixException(ex, "CertMgr");
      }
    }

    public string ReadCSR(string CSR) {
      this.RTKCheck();
      try {
        // Returns the engine's result for the CSR text.
        return this.obj.ReadCsr(CSR);
      }
      catch (EngineException ex) {
        throw new RaldaRixException(ex, "CertMgr");
      }
    }

    public void Reset() {
      this.RTKCheck();
      try {
        // Maps to the engine's ResetSettings. It is licensed like any other operation, so it too
        // fails before the key check passes.
        this.obj.ResetSettings();
      }
      catch (EngineException ex) {
        throw new RaldaRixException(ex, "CertMgr");
      }
    }

    public void SaveCertificate(string fileName) {
      this.RTKCheck();
      try {
        // Maps to the engine's WriteCertificateToFile.
        this.obj.WriteCertificateToFile(fileName);
      }
      catch (EngineException ex) {
        throw new RaldaRixException(ex, "CertMgr");
      }
    }

    public string ShowCertificateChain() {
      this.RTKCheck();
      try {
        // Returns the engine's chain result.
        return this.obj.ShowCertificateChain();
      }
      catch (EngineException ex) {
        throw new RaldaRixException(ex, "CertMgr");
      }
    }

    public string SignCSR(byte[] CSR, int serialNumber) {
      this.RTKCheck();
      try {
        // The CSR bytes and serial number go to the engine, which returns the signed result as a
        // string.
        return this.obj.SignCsr(CSR, serialNumber);
      }
      catch (EngineException ex) {
        throw new RaldaRixException(ex, "CertMgr");
      }
    }

  }

}
