/*
 * Creates, issues, imports, exports and deletes certificates, generates and deletes keys, builds
 * and signs CSRs, and lists stores, keys, certificates and chains. All operations share the
 * instance's fields: the current certificate, the store type, content and password, the extension
 * lists and the in-memory key store. Callers fill these through the setters or the named settings
 * in dR before calling an operation. Listing operations create a fresh StringWriter in output, and
 * each Fire method raises the owner's event and writes one line to it, so the listing's return
 * value is the collected lines. CanUseInternalApi chooses between the WindowsCertStore/native-call
 * paths and the SystemCertStore/registry/.NET paths.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.IO;
using Microsoft.Win32;


namespace SftpClient {
 /// <summary>
 /// Built on ICharsetProvider: it passes context to the base constructor, overrides dR to add
 /// certificate settings and falls back to base.dR for other names, and overrides RaiseError to
 /// forward errors to the owner's event sink.
 /// </summary>
 internal sealed class CertificateManager : ICharsetProvider {
  /// <summary>
  /// Holds the native store-enumeration delegate in a field, which keeps it reachable for as long
  /// as ListCertStores hands it to native code that calls back into OnSystemStoreEnumerated.
  /// </summary>
  private event NativeMethods.EnumStoresCallback storeEnumCallback;

  /// <summary>
  /// True only when ICharsetProvider.W() holds, ICharsetProvider.UsePlatformSecurityApi is set and
  /// this instance's useInternalSecurityApi is false; a true result selects the WindowsCertStore
  /// and native-provider branches throughout the class.
  /// </summary>
  internal bool CanUseInternalApi() {
   return ICharsetProvider.W() && ICharsetProvider.UsePlatformSecurityApi && !useInternalSecurityApi;
  }

  /// <summary>
  /// Binds the callback to this instance so that each store name the native enumerator reports
  /// reaches FireStoreList and the output writer.
  /// </summary>
  private void InitStoreCallback() {
   storeEnumCallback = new NativeMethods.EnumStoresCallback(this.OnSystemStoreEnumerated);
  }

   /// <summary>
   /// Convenience overload that leaves useInternalSecurityApi false, so the native paths stay
   /// available when the platform checks pass.
   /// </summary>
   internal CertificateManager(object owner, object context) : 
		this(owner, context, false)
	{}
  /// <summary>
  /// The owner becomes the event sink only if it implements ICertEvents; otherwise events stays
  /// null and the Fire methods only write to output. ResetDefaults runs last, so keyType ends up 1
  /// and certificate ends up null whatever the field initializers say.
  /// </summary>
  internal CertificateManager(object owner, object context, bool internalApi) : base(context) {
   if (owner is ICertEvents) {
    events = (ICertEvents) owner;
   }
   useInternalSecurityApi = internalApi;
   if (! internalApi && ICharsetProvider.W()) InitStoreCallback();
   ResetDefaults();
  }
 /// <summary>
 /// ResetDefaults sets this to null during construction, which is why operations that need a
 /// certificate first check for null and throw 272.
 /// </summary>
 private NativeCertificate certificate = new NativeCertificate();
 /// <summary>
 /// Replaced by SetCertificate with the certificate's extensions; used by CreateCertificate and
 /// IssueCertificate when customExtensions is empty, and by CreateCsr to fill the extension
 /// request.
 /// </summary>
 private CertificateList certExtensions = new CertificateList();
 /// <summary>
 /// Edited through the CertCustomExtension* settings and, when no certificate is set, through the
 /// key-usage, SAN, EKU and BasicConstraints settings; when it has any entries it takes the place
 /// of certExtensions for new certificates.
 /// </summary>
 private CertificateList customExtensions = new CertificateList();
 private int keyLength = 2048;
 /// <summary>
 /// Passed to the Windows store import; GetImportActionName shows that the default 3 is logged as
 /// replace-existing.
 /// </summary>
 private int importCertAction = 3;
 /// <summary>
 /// The default 99 makes ImportCertificate skip CheckStoreType; any other value must agree with the
 /// parsed input's type.
 /// </summary>
 private int importCertStoreType = 99;
 /// <summary>
 /// SetKeyType accepts only 1 or 2, and ResetDefaults sets 1, so the initial 0 is never seen after
 /// construction.
 /// </summary>
 private int keyType = 0;
 private int publicExponent = 0;
 /// <summary>
 /// The log messages treat 1 as the machine store and 0 as the user store. CreateCertificate,
 /// OpenStore and CheckStoreType give the other values their own handling.
 /// </summary>
 private int certStoreType = 0;
 /// <summary>
 /// Validity time and offset are passed together to certificate creation, issuing and CSR signing.
 /// </summary>
 private int validityTime = 365;
 private int validityOffset = 0;
 private String certComment = "";
 private String certSubject = "";
 /// <summary>
 /// Written only through SetKeyStorePassword; ResetDefaults seeds it from the current clock ticks.
 /// </summary>
 private String keyStorePassword = "";
 private String signatureAlgorithm = "SHA256";
 private String publicKeyAlgorithm = "";
 private String storePassword = "";
 /// <summary>
 /// GenerateKey and CreateCsr switch the key algorithm to DSA whenever this name contains "DSS".
 /// </summary>
 private String csp = "Microsoft Base Cryptographic Provider v1.0";
 /// <summary>
 /// Compared against the TPM provider name to choose the TPM branches in creation, import, key
 /// generation and export.
 /// </summary>
 private String ksp = "Microsoft Software Key Storage Provider";
 private bool replaceKey = false;
 /// <summary>
 /// How these bytes are read depends on certStoreType: for types 0 and 1 they name the system
 /// store, for types 2 and 6 CreateCertificate treats them as a file path, and for types 3 and 7 it
 /// replaces them with the created data itself.
 /// </summary>
 private byte[] storeContent = StringHelper.AP("MY");
 /// <summary>
 /// Filled by WriteCertificateToFile and ExportCertificate, and read back through
 /// GetExportedCertData and the ExportedCert and SavedCert settings.
 /// </summary>
 private byte[] exportedCert = izg;
 private bool encodeExportedCert = false;
 /// <summary>
 /// Both PFX algorithm fields may hold a name or an OID; GetPbesOid turns known names into OIDs
 /// before use. The default equals the OID that GetPbesOid gives for PBES2-AES-256-CBC.
 /// </summary>
 private String pfxKeyEncryptionAlgorithm = "2.16.840.1.101.3.4.1.42";
 private String pfxCertEncryptionAlgorithm = "2.16.840.1.101.3.4.1.42";
 /// <summary>
 /// A semicolon-separated list of CA bundle files, passed to chain building and to the CRL and OCSP
 /// validators as extra certificates.
 /// </summary>
 private String caCertFilePaths = "/etc/ssl/ca-bundle.pem;/etc/pki/tls/certs/ca-bundle.crt;/etc/ssl/certs/ca-certificates.crt;/etc/pki/tls/cacert.pem";
 /// <summary>
 /// Created afresh by each listing method; the Fire methods that write lines need one of those
 /// methods to have created it first.
 /// </summary>
 private System.IO.StringWriter output = null;
 private ICertEvents events = null;
 private String requestSubjectAltNames = "";
 private int requestUsageFlags = 0;
 private String requestExtendedKeyUsage = "";
 /// <summary>
 /// CreateCertificate sets this to true for EdDSA and ECDSA keys and restores it in its finally
 /// block; while it is true, CanUseInternalApi returns false.
 /// </summary>
 public bool useInternalSecurityApi = false;
 /// <summary>
 /// Setting ExportFormat through dR also sets exportPrivateKey back to true.
 /// </summary>
 private String exportFormat = "PFX";
 private String certificateOutputFormat = "PEM";
 private bool exportPrivateKey = true;
 private bool jwkExportX5c = false;
 /// <summary>
 /// Holds generated keys and the key stored under the name "CSRKey", which CreateCsr uses before
 /// any other key source.
 /// </summary>
 private CertStore keyStore = new CertStore();
 /// <summary>
 /// LogMessage drops messages whose level is above this, and LogCertificate needs at least 3, so
 /// certificate dumps are off by default.
 /// </summary>
 private int logLevel = 1;
 /// <summary>
 /// When set, passwords appear in log text as "******" instead of their value.
 /// </summary>
 private bool maskSensitiveData = true;
 private bool searchMachineStore = true;
 /// <summary>
 /// Passed to CheckValidity and to the CRL and OCSP checks; it stays empty until the
 /// CertValidateTimePoint setting changes it.
 /// </summary>
 private String validateTimePoint = "";
	/// <summary>
	/// Created on first use of the PKCS11DllPath setting; ResetDefaults calls ResetState on it when
	/// it exists.
	/// </summary>
	private Pkcs11Token pkcs11Token = null;
	private string pkcs11SlotId = "";
	/// <summary>
	/// Used for TPM-backed key generation, import and export; when it is empty, ExportCertificate
	/// skips the TPM re-export branch.
	/// </summary>
	private string tpmMigrationPassword = "";

 internal CertificateList GetCertExtensions() {
  return certExtensions;
 }

 internal NativeCertificate GetCertificate() {
  return certificate;
 }
 /// <summary>
 /// A null argument clears the certificate but leaves certExtensions as they were, so a later
 /// CreateCertificate or CreateCsr still sees the previous certificate's extensions.
 /// </summary>
 internal void SetCertificate(NativeCertificate cert) {
  certificate = cert;
  if (cert != null) {
   certExtensions = cert.GetExtensions();
  }
 }

 internal void SetCertStoreType(int storeType) {
  certStoreType = storeType;
 }
 internal int GetCertStoreType() {
  return certStoreType;
 }

 internal void SetStoreContent(byte[] content) {
  // A null array throws here through content.Length before the range overload is reached.
  this.SetStoreContentRange(content, 0, content.Length);
 }
 internal void SetStoreContentRange(byte[] content, int offset, int count) {
  storeContent = StringHelper.TR(content, offset, count);
 }
 internal byte[] GetStoreContent() {
  return storeContent;
 }

 internal void SetStorePassword(String password) {
  storePassword = password;
 }
 internal String GetStorePassword() {
  return storePassword;
 }

 internal int GetValidityTime() {
  return validityTime;
 }
 internal void SetValidityTime(int value) {
  validityTime = value;
 }

 internal int GetKeyLength() {
  return keyLength;
 }
 internal void SetKeyLength(int value) {
  keyLength = value;
 }

 internal int GetKeyType() {
  return keyType;
 }
 internal void SetKeyType(int value) {
  // Any value other than 1 or 2 throws error 202 and leaves keyType unchanged.
  if (value != 2 && value != 1) {
   throw new EngineException(202, "KeyType must be either 1 or 2.");
  }
  keyType = value;
 }
 internal String GetCsp() {
  return csp;
 }
 internal void SetCsp(String value) {
	 csp = value;
 }

 internal String GetKsp() {
  return ksp;
 }
 internal void SetKsp(String value) {
	 ksp = value;
 }

 internal void SetKeyStorePassword(String value) {
  // Null is stored as the empty string before the conversion through StringHelper.U.
  if (value == null) value = "";
  keyStorePassword = StringHelper.U(8, value);
 }

 internal void SetSignatureAlgorithm(String value) {
  // Null is stored as the empty string, so readers never get null back.
  this.signatureAlgorithm = (value != null) ? value: "";
 }
 internal String GetSignatureAlgorithm() {
  return this.signatureAlgorithm;
 }

 internal void SetPublicKeyAlgorithm(String value) {
  publicKeyAlgorithm = (value != null) ? value : "";
 }
 internal String GetPublicKeyAlgorithm() {
  return publicKeyAlgorithm;
 }

 internal string GetExportFormat() {
  return exportFormat;
 }
 internal void SetExportFormat(string value) {
  exportFormat = value;
 }

 internal bool GetExportPrivateKey() {
  return exportPrivateKey;
 }
 internal void SetExportPrivateKey(bool value) {
  exportPrivateKey = value;
 }

 internal byte[] GetExportedCertData() {
  return exportedCert;
 }

 internal String GetCertificateOutputFormat() {
  // The value is stored as set and translated only here: when hF matches "OpenSSHPublicKey",
  // encoding uses "OpenSSH", while the CertificateOutputFormat setting still returns the stored
  // text.
  if (StringHelper.hF(certificateOutputFormat, "OpenSSHPublicKey")) return "OpenSSH"; else return certificateOutputFormat;
 }

 internal void SetMaskSensitiveData(bool value) {
  maskSensitiveData = value;
 }
 internal bool IsMaskSensitiveData() {
  return maskSensitiveData;
 }

 /// <summary>
 /// Handles certificate settings by name. In most branches, when request.U() holds, the current
 /// value is returned as text; otherwise the new value from the request is stored and the method
 /// falls through to return "". Some names answer only when U() holds and otherwise do nothing.
 /// Names matching no branch go to base.dR.
 /// </summary>
 protected internal override String dR(ChannelRequest request) {
  if (request.a("CertValidityTime")) {
   if (request.U()) {
    return String.Concat(this.GetValidityTime());
    
   }
   SetValidityTime(request.V());
  }
  else if (request.a("CertValidityOffset")) {
   if (request.U()) {
    return String.Concat(validityOffset);
    
   }
   validityOffset = request.V();
  }
  else if (request.a("CertKeyLength")) {
   if (request.U()) {
    return String.Concat(GetKeyLength());
    
   }
   SetKeyLength(request.V());
  }
  else if (request.a("CSP")) {
   if (request.U()) {

    return GetCsp();
   
   }
   SetCsp(request.P());
  }
  else if (request.a("KSP")) {
   if (request.U()) {

    return GetKsp();
   
   }
   SetKsp(request.P());
  }
  else if (request.a("CertKeyType")) {
   if (request.U()) {
    return String.Concat(GetKeyType());
    
   }
   SetKeyType(request.V());
  }
  else if (request.a("CertFriendlyName")) {
   // Read-only; without a certificate the branch falls through and returns "".
   if (request.U() && certificate != null) {
    return certificate.Gk();   
   }
  } 
  else if (request.a("CertificateOutputFormat")) {
   if (request.U()) {
    return certificateOutputFormat;
   }
   certificateOutputFormat = request.I();
  }
  else if (request.a("ExportFormat")) {
   if (request.U()) {
    return exportFormat;
   }
   exportFormat = request.I();
   // Every change of export format turns private-key export back on; SetExportPrivateKey has to be
   // called after this to turn it off.
   exportPrivateKey = true;
  }
  else if (request.a("CertComment")) {
   if (request.U()) {
    return certComment;
    
   }
   certComment = request.P();
  }
  else if (request.a("ImportCertAction")) {
   if (request.U()) {
    return String.Concat(importCertAction);
    
   }
   importCertAction = request.V();
  }
  else if (request.a("CertSignatureAlgorithm")) {
   if (request.U()) {
    return GetSignatureAlgorithm();
    
   }
   SetSignatureAlgorithm(request.P());
  }
  else if (request.a("CertPublicKeyAlgorithm")) {
   if (request.U()) {
    return this.GetPublicKeyAlgorithm();
    
   }
   this.SetPublicKeyAlgorithm(request.P());
  }
  else if (request.a("ReplaceKey")) {
   if (request.U()) {
    return String.Concat(this.replaceKey);
    
   }
   this.replaceKey = request.D();
  }
  else if (request.a("KeyFormat")) {
	  if(request.U()) {
          // CertEncoder.jep is a member of the type, not of this instance, so setting KeyFormat
          // here changes it for every user of CertEncoder.
          return CertEncoder.jep.ToString() ?? "";
	  }
	  CertEncoder.jep = request.V();
  }
  else if (request.a("RequestSubjectAltNames")) {
   if (request.U()) {
    return requestSubjectAltNames;
    
   }
   requestSubjectAltNames = request.I();
  }
  else if (request.a("RequestUsageFlags")) {
   if (request.U()) {
    return String.Concat(requestUsageFlags);
    
   }
   requestUsageFlags = request.V();
  }
  else if (request.a("RequestExtendedKeyUsage")) {
   if (request.U()) {
    return requestExtendedKeyUsage;
    
   }
   requestExtendedKeyUsage = request.I();
  }
  else if (request.a("CertUsageFlags")) {
   if (request.U()) {
    byte[] ku = certificate != null ? certificate.GetExtension("2.5.29.15") : GetCustomExtension("2.5.29.15");
    return String.Concat(CertEncoder.oD(ku));
    
   }
   if (certificate != null) {
    // The certificate's editable flag is saved, forced on for the change and restored in finally,
    // so the flag returns to its prior state even if the setter throws.
    bool was_answered = certificate.IsEditable();
    try {
     certificate.SetEditable(true);
     certificate.SetKeyUsage ( request.V());
    }
    finally {
     certificate.SetEditable(was_answered);
    }
   }
   else {
    byte[] extVal = null;
    // A flag value of 0 leaves extVal null, and SetCustomExtension then handles the keyUsage entry
    // as it does any empty value.
    if (request.V() != 0) {
     Asn1BitString v = new Asn1BitString();
     v.content = StringHelper.P ( request.V(), 2);
     extVal = v.GetEncoded();
    }
    SetCustomExtension("2.5.29.15", extVal);
   }
  }
  else if (request.a("CertUsage")) {
   if (request.U()) {
    byte[] ku = certificate != null ? certificate.GetExtension("2.5.29.15") : GetCustomExtension("2.5.29.15");
    return CertEncoder.oP ( CertEncoder.oD(ku));
   }
   if (certificate != null) {
    bool was_answered = certificate.IsEditable();
    try {
     certificate.SetEditable(true);
     certificate.SetKeyUsageText (request.P());
    }
    finally {
     certificate.SetEditable(was_answered);
    }
   }
   else {
    byte[] extVal = null;
    // Without a certificate the usage names are stored as the bits CertUsageFlags would take.
    if (CertEncoder.oG(request.P()) != 0) {
     Asn1BitString v = new Asn1BitString();
     v.content = StringHelper.P ( CertEncoder.oG(request.P()), 2);
     extVal = v.GetEncoded();
    }
    SetCustomExtension("2.5.29.15", extVal);
   }
  }
  else if (request.a("SubjectAltNames") || request.a("CertSubjectAltNames")) {
   if (request.U()) {
    byte[] ku = certificate != null ? certificate.GetExtension("2.5.29.17") : GetCustomExtension("2.5.29.17");
    return (ku == null) ? "" : CertEncoder.xE(ku);
   }
   if (certificate != null) {
    bool was_answered = certificate.IsEditable();
    try {
     certificate.SetEditable(true);
     certificate.SetSubjectAltNames (request.P());
    }
    finally {
     certificate.SetEditable(was_answered);
    }
   }
   else {
    // When StringHelper.AN holds for the text, null is passed to SetCustomExtension; otherwise the
    // names are parsed by CertEncoder.xm and stored in their encoded form.
    byte[] extVal = StringHelper.AN(request.P()) ? null : (CertEncoder.xm(request.P())).GetEncoded();
    SetCustomExtension("2.5.29.17",extVal);
   }
  }
  else if (request.a("CertExtendedKeyUsage")) {
   if (request.U()) {
    byte[] ku = certificate != null ? certificate.GetExtension("2.5.29.37") : GetCustomExtension("2.5.29.37");
    return CertEncoder.ox(ku);
   }
   if (certificate != null) {
     bool was_answered = certificate.IsEditable();
     try {
      certificate.SetEditable(true);
      certificate.SetExtendedKeyUsage ( request.P());
     }
     finally {
      certificate.SetEditable(was_answered);
     }
   }
   else {
    byte[] extVal = StringHelper.AN( request.P()) ? null : CertEncoder.oo(request.P());
    SetCustomExtension("2.5.29.37",extVal);
   }
  } else if (request.a("BasicConstraints")) {
   if (request.U()) {
    byte[] bc = certificate != null ? certificate.GetExtension("2.5.29.19") : GetCustomExtension ("2.5.29.19");
    return (bc != null) ? (StringHelper.AL (bc) ?? "") : "";
   }
   if (certificate != null) {
    bool was_answered = certificate.IsEditable();
    try {
     certificate.SetEditable(true);
     certificate.SetExtension ( "2.5.29.19", StringHelper.Ao (request.I() ) );
    }
    finally {
     certificate.SetEditable(was_answered);
    }
   }
   else {
    byte[] extVal = StringHelper.Ao(request.I());
    SetCustomExtension("2.5.29.19",extVal);
   }
  }
  else if (request.a("CertIsGenerated") && request.U()) {
    // Reports True only when a certificate is set and IsNativeKey holds for it.
    return ((certificate != null) && certificate.IsNativeKey()).ToString();
  }
  else if (request.a("ExportedCert")) {
   // Answers whether or not U() holds and never changes state; SavedCert returns the same text but
   // only for reads.
   return StringHelper.AI((StringHelper.z(exportedCert) ? StringHelper.k(8,exportedCert) : exportedCert));
  }
  else if (request.a("SavedCert") && request.U()) {
    return StringHelper.AI((StringHelper.z(exportedCert) ? StringHelper.k(8,exportedCert) : exportedCert));
  }
  else if (request.a("JWKAlgorithm")) {
   // The JWK settings are kept in the current certificate's store properties under "JWK_n_" keys,
   // which ExportCertificate passes to the JWK encoder. Reads without a certificate give "", and
   // writes without one throw 202.
   if (request.U()) return (certificate == null) ? "" : (String)ThreadHelper.f(certificate.GetStoreProperties(), "JWK_2_alg");
   if (certificate == null) throw new EngineException(202, "Cert must be set before attempting to set this configuration setting."); ThreadHelper.e(certificate.GetStoreProperties(), "JWK_2_alg", request.I());
  }
  else if (request.a("JWKKeyId")) {
   if (request.U()) return (certificate == null) ? "" : (String)ThreadHelper.f(certificate.GetStoreProperties(), "JWK_2_kid");
   if (certificate == null) throw new EngineException(202, "Cert must be set before attempting to set this configuration setting."); ThreadHelper.e(certificate.GetStoreProperties(), "JWK_2_kid", request.I());
  }
  else if (request.a("JWKKeyOps")) {
   if (request.U()) return (certificate == null) ? "" : (String)ThreadHelper.f(certificate.GetStoreProperties(), "JWK_1_key_ops");
   if (certificate == null) throw new EngineException(202, "Cert must be set before attempting to set this configuration setting."); ThreadHelper.e(certificate.GetStoreProperties(), "JWK_1_key_ops", request.I());
  }
  else if (request.a("JWKUse")) {
   if (request.U()) return (certificate == null) ? "" : (String)ThreadHelper.f(certificate.GetStoreProperties(), "JWK_2_use");
   if (certificate == null) throw new EngineException(202, "Cert must be set before attempting to set this configuration setting."); ThreadHelper.e(certificate.GetStoreProperties(), "JWK_2_use", request.I());
  }
  else if (request.a("JWKExportX5C")) {
   // Read by ExportCertificate: when true and the format is JWK, the certificate chain is added as
   // the x5c attribute.
   if (request.U()) return String.Concat(this.jwkExportX5c);
   this.jwkExportX5c = request.D();
  }
  else if (request.a("CACertFilePaths")) {
    if (request.U()) {
      return caCertFilePaths;
    }
    caCertFilePaths = request.I();
   
  }
  else if (request.a("ImportCertFormat") && request.U()) {
		  return "";
  }
  else if (request.a("CSRKey")) {
   if (request.U()) {
    // The read side returns the stored CSRKey in text form, or "" if none is stored. The write
    // side parses the key, wraps parse failures in error 202 and refuses keys without private
    // parts, so a bad value never replaces the stored key.
    KeyParameterStore csrKey = keyStore.V("CSRKey");
    return (csrKey == null) ? "" : CertEncoder.Wp(csrKey, "");
   }
   KeyParameterStore key = new KeyParameterStore();
   try {
    CertEncoder.LL(key, request.I());
   }catch(Exception ex) {
    throw new EngineException(202, "Invalid key: " + EngineException.e(ex));
   }
   if (!key.HasPrivateComponents()) throw new EngineException(202, "Invalid key. Private key is required.");
   keyStore.Q("CSRKey");
   // The key gets the name "CSRKey" before it is added, which is the name CreateCsr looks up.
   key.SetKeyName("CSRKey");
   keyStore.D(key);
  }
  else if (request.a("CreatedKey") && request.U()) {
    // Gives "" when keyStore.P() does not hold; otherwise it returns two text forms of
    // keyStore.Ab() joined by CRLF.
    if (!keyStore.P()) return "";
    return CertEncoder.Wp(keyStore.Ab(), "") + "\r\n" + CertEncoder.ov(keyStore.Ab());    
  }
  else if (request.a("LogLevel")) {
   if (request.U()) return logLevel.ToString() ?? "";
   logLevel = request.V();
  }
  else if (request.a("EncodeExportedCert")) {
   if (request.U()) {
    return String.Concat(encodeExportedCert);
    
   }
   encodeExportedCert = request.D();
  }
  else if (request.a("ImportCertStoreType")) {
   if (request.U()) {
    return String.Concat(importCertStoreType);
    
   }
   importCertStoreType = request.V();
  }
  else if (request.a("CertCustomExtensionCount")) {
   if (request.U()) return String.Concat(customExtensions.W());
   // Setting a count clears the list and adds that many empty entries; for example, a count of 2
   // creates entries 0 and 1, which the OID, Value and Critical settings then fill by index.
   customExtensions.Clear();
   for (int loopindex = 0; loopindex < request.V(); loopindex++) {
    customExtensions.Add(new NamedBlob());
   }
  }
  else if (request.a("CertCustomExtensionCritical")) {
   // The index comes from request.h(); the Critical flag is stored as the entry's enabled flag.
   if (request.h() > customExtensions.W()) throw new EngineException(202, "Index out of Extensions boundary");
   
   NamedBlob ext = (NamedBlob)customExtensions.P(request.h());
   if (request.U()) return ext.GetEnabled().ToString() ?? "";
   ext.SetEnabled(request.D());
  }
  else if (request.a("CertCustomExtensionOID")) {
   if (request.h() > customExtensions.W()) throw new EngineException(202, "Index out of Extensions boundary");
   
   NamedBlob ext = (NamedBlob)customExtensions.P(request.h());
   if (request.U()) return ext.GetName();
   ext.SetName(request.I());
  }
  else if (request.a("CertCustomExtensionValue")) {
   if (request.h() > customExtensions.W()) throw new EngineException(202, "Index out of Extensions boundary");
   
   NamedBlob ext = (NamedBlob)customExtensions.P(request.h());
   if (request.U()) return StringHelper.AL(ext.GetData());
   // The value text goes through StringHelper.Ao before it is stored, and the read side returns it
   // through StringHelper.AL.
   ext.SetData(StringHelper.Ao(request.I()));
  }
  else if (request.a("X509Algorithm") && request.U()) {
   // Read-only; with no certificate the branch falls through to "".
   if (certificate != null) return certificate.GetPublicKeyAlgorithm();
  }
  else if (request.a("X509SignatureAlgorithm") && request.U()) {
   if (certificate != null) return certificate.GetSignatureAlgorithm();
  }
  else if (request.a("SearchMachineStore")) {
   if (request.U()) return String.Concat(this.searchMachineStore);
   this.searchMachineStore = request.D();
  }
  else if (ICharsetProvider.W() && request.a("PKCS11DllPath")) {
	// The token is created on first use of this setting, whether the request reads or writes the
	// value.
	if (pkcs11Token == null) pkcs11Token = new Pkcs11Token(null, izr);
	if (request.U()) return pkcs11Token.GetDllPath();
	pkcs11Token.SetDllPath(request.I());
  }
  else if (ICharsetProvider.W() && request.a("PKCS11ListSlots")) {
	// Returns "" until PKCS11DllPath has created a token. Otherwise it reloads the slot list and
	// returns one CRLF-ended line per slot with seven semicolon-separated fields; two slots give
	// two lines.
	if (pkcs11Token == null) return "";
	pkcs11Token.LoadSlotList();
	string retVal = "";
	List<Pkcs11SlotInfo> slots = pkcs11Token.GetSlots();
	for (int i = 0; i < slots.Count; i++) {
		Pkcs11SlotInfo slot = slots[i];
		retVal += slot.SlotId + ";" + slot.Description + ";" + slot.Manufacturer + ";" + slot.IsRemovable + ";" + slot.Label + ";" + slot.Model + ";" + slot.SerialNumber + "\r\n";
	}
	return retVal;
  }
  else if (ICharsetProvider.W() && request.a("PKCS11ParseStore")) {
	// The input is split on ";": the first part becomes store content through StringHelper.Ao and
	// the second is passed as the password for a type-20 store. The result is the DLL path and
	// slot id read back from the store properties, joined by ";". Input with fewer than two parts
	// throws on slotArgs[1].
	string[] slotArgs = StringHelper.hh(request.I(), ";");
	NativeCertificate cert = new NativeCertificate(20, StringHelper.Ao(slotArgs[0]), slotArgs[1], "*");
	string dllPath = (string)ThreadHelper.f(cert.GetStoreProperties(), "PKCS11_DLL_PATH");
	int slotId = (int)ThreadHelper.f(cert.GetStoreProperties(), "PKCS11_SLOT_ID");
	return dllPath + ";" + slotId;
  }
  else if (ICharsetProvider.W() && request.a("PKCS11SlotId")) {
	if (request.U()) return pkcs11SlotId;
	pkcs11SlotId = request.I();
  }
  else if (request.a("HasOCSP") && request.U()) {
    	// Without a certificate this reports True. With one, it reports whether the authority
    	// information access extension (1.3.6.1.5.5.7.1.1) is present and non-empty.
    	bool found = certificate == null;
    	if (certificate != null) {
      byte[] ext = certificate.GetExtension("1.3.6.1.5.5.7.1.1");
      		found = (ext != null) && (ext.Length > 0);
    	}
	    return found.ToString();
  }
  else if (request.a("HasCRL") && request.U()) {
	    bool found = certificate == null;
    	if (certificate != null) {
      		byte[] ext = certificate.GetExtension("2.5.29.31");
      		found = (ext != null) && (ext.Length > 0);
    	}
	    return found.ToString();
  }
  else if (request.a("CheckOCSP")) {
	// Runs the check for both read and write requests and then returns ""; any outcome surfaces
	// only through what the check itself does.
	CheckOcspRevocation();
  }
  else if (request.a("CheckCRL")) {
	  CheckCrlRevocation();
  }
  else if (request.a("CertValidateTimePoint")) {
   if (request.U()) return validateTimePoint;
   validateTimePoint = request.I();
  }
  else if (request.a("PFXKeyEncryptionAlgorithm")) {
   if (request.U()) {
    return pfxKeyEncryptionAlgorithm;
   }
   // When izj is set, PBES1 choices given by name or by OID are refused with error 9999 and the
   // stored algorithm is not changed.
   if (izj && IsPbes1Algorithm(request.I())) throw new EngineException(9999, "PBES1 Algorithm " + request.I() + " is not supported in FIPS mode.");
   pfxKeyEncryptionAlgorithm = request.I();
  }
  else if (request.a("PFXCertEncryptionAlgorithm")) {
   if (request.U()) {
    return pfxCertEncryptionAlgorithm;
   }
   if (izj && IsPbes1Algorithm (request.I())) throw new EngineException(9999, "PBES1 Algorithm " + request.I() + " is not supported in FIPS mode.");
   pfxCertEncryptionAlgorithm = request.I();
  }
  else if (request.a("TPMMigrationPassword")) {
   if (request.U()) {
    return tpmMigrationPassword;
   }
   tpmMigrationPassword = request.I();
  }
  else if (request.a("MaskSensitiveData") || request.a("MaskSensitive")) {
   if (request.U()) {
    return String.Concat(IsMaskSensitiveData());
   }
   SetMaskSensitiveData(request.D());
  }
  else {
   return base.dR (request);
  }
  return "";
 }

 internal void ReadCertificate(String source) {
  // SetCertificate is used instead of a direct assignment so that certExtensions follows the newly
  // read certificate.
  SetCertificate(new NativeCertificate(source));
 }

 /// <summary>
 /// Encodes the current certificate in the output format and keeps the bytes in exportedCert. P7B
 /// takes the certificate's PKCS#7 chain; other formats go through CertEncoder.h with the JWK
 /// attributes and the comment when they apply. An error 292 from the encoder becomes 202 naming
 /// the unsupported format; when StringHelper.AN(path) holds, nothing is written to disk.
 /// </summary>
 internal void WriteCertificateToFile(String path) {
  if (certificate == null) {
   string message = "A certificate must be specified prior to this operation.";
   throw new EngineException(272, message);
  }
  string exportFormat = GetCertificateOutputFormat();
  Hashtable parameters = new Hashtable();
  if (StringHelper.hF("JWK", exportFormat)) ThreadHelper.e(parameters, "CertAttrs", certificate.GetStoreProperties());
  if (certComment.Length > 0) ThreadHelper.e(parameters, "Comment", certComment);
  
  try {
   if (StringHelper.hF("P7B", exportFormat)) {
    exportedCert = certificate.GetPkcs7Chain(); //No encoding in PKCS#7
   }
   else {
	exportedCert = CertEncoder.h(certificate.GetExportStore(), exportFormat, false, "", parameters, this.GetPbesOid(this.pfxKeyEncryptionAlgorithm), this.GetPbesOid(pfxCertEncryptionAlgorithm));
   }
  }
  catch(EngineException e) {
   if(e.S() == 292){
	string message = String.Format("CertificateOutputFormat \"{0}\" not supported.", certificateOutputFormat);
	throw new EngineException(202, message);
   }else {
	   throw e;
  	}
  }

  if(StringHelper.AN(path))return;
  
  // If file is still null in the catch, the CertFile constructor failed and error 303 is thrown;
  // otherwise the write failed and error 305 is thrown.
  CertFile file = null;
  try {
   file = new CertFile(path);
   file.Hc(exportedCert);
  }
  catch(EngineException) {
   if (file == null) {
    throw new EngineException(303, "Cannot open certificate file.");
   }
   else {
    throw new EngineException(305, "Cannot read from certificate file.");
   }
  }
  finally {
   if (file != null) {
    file.Hn();
   } 
  }
 }

 /// <summary>
 /// Creates a certificate with a new key and places it where certStoreType says, then loads it as
 /// the current certificate. Keys under the TPM provider need CanUseInternalApi. ED25519, ED448 and
 /// ECDSA_* algorithms force useInternalSecurityApi on for the whole call, which also sends any
 /// Windows-store import to SystemCertStore. The finally block restores the caller's flag.
 /// </summary>
 internal void CreateCertificate(String subject, int serialNumber) {
  bool orig = useInternalSecurityApi;
  String oidECKeyAlgName = this.publicKeyAlgorithm.ToUpper();
  if(this.ksp.Equals("Microsoft Platform Crypto Provider"))
  {
   if(!CanUseInternalApi()) throw new EngineException(702,"TPM functionality is not supported when UseInternalSecurityAPI=true");
  }
  else if(oidECKeyAlgName.Equals("ED25519") || oidECKeyAlgName.Equals("ED448") || oidECKeyAlgName.StartsWith("ECDSA_", StringComparison.Ordinal)) 
	{
		useInternalSecurityApi = true;
	}

  try {
   LogInfo("Creating certificate:" +
    "\n\tSubject: " + subject +
    "\n\tSerial Number: " + serialNumber +
    "\n\tValidity Offset: " + this.validityOffset +
    "\n\tValidity Time: " + this.validityTime +
    "\n\tIssuer: null" +
    "\n\tCSP: " + csp + 
    "\n\tKSP: " + ksp + 
    "\n\tKey Length: " + keyLength + 
    "\n\tSignature Algorithm: " + this.signatureAlgorithm + 
    "\n\tPublic Key Algorithm: " + publicKeyAlgorithm);
   // Only store types 0, 1, 2, 3, 6 and 7 are accepted; any other value, for example 5, throws
   // 702.
   if(!(certStoreType != 0 && certStoreType != 1 && certStoreType != 2 && certStoreType != 3 && certStoreType != 6) || 
	   certStoreType == 7)
   {
   LogInfo("Creating PFX certificate and setting it to the Certificate property.");
   // No issuer certificate is passed, unlike IssueCertificate. Custom extensions replace the
   // current certificate's extensions whenever any are defined.
   byte[] certBuffer = CertEncoder.q(subject, serialNumber, storePassword, this.validityOffset, this.validityTime, null, certificate == null ? null : certificate.e(), (customExtensions.W() > 0 ? customExtensions : this.GetCertExtensions()), this.keyLength, this.signatureAlgorithm, this.publicKeyAlgorithm, this.GetPbesOid(this.pfxKeyEncryptionAlgorithm), this.GetPbesOid(this.pfxCertEncryptionAlgorithm));
   if(certStoreType == 1 || certStoreType == 0) {
    LogInfo("Adding newly created certificate into Windows " + (certStoreType == 1 ? "machine" : "user") + " store.");
    CertStore newCert = new CertStore();
    newCert.g(certBuffer, false, this.storePassword);
    this.ImportIntoWindowsStore(newCert, this.storePassword, subject, this.ksp, this.tpmMigrationPassword);
   } else if(certStoreType == 2) {
    // For type 2, storeContent is taken as a file path and the created data is written there;
    // storeContent itself is left unchanged.
    CertFile fso = new CertFile(StringHelper.Af(storeContent));
    fso.Hc(certBuffer);
    fso.Hn();
   } else if(certStoreType == 3) {
    // For type 3, the created data becomes the store content, and the certificate is later loaded
    // from it.
    storeContent = StringHelper.o(certBuffer);
   } else {
    // Types 6 and 7 get the certificate text followed by its private key text. RSA and DSA keys
    // use PKCS1 and all other keys use PKCS8. Type 6 writes the result to the file named by
    // storeContent, and type 7 keeps it in storeContent.
    NativeCertificate cert = new NativeCertificate (3, certBuffer, "", "*");
    CertStore handle = cert.GetExportStore();
    byte[] byteCert = CertEncoder.h(handle, "X509", false, "", new Hashtable(), this.GetPbesOid(this.pfxKeyEncryptionAlgorithm), this.GetPbesOid(this.pfxCertEncryptionAlgorithm));
    byte[] byteKey = CertEncoder.h(handle, (handle.Ab().IsRsa() || handle.Ab().IsDsa()) ? "PKCS1" : "PKCS8", true, "", new Hashtable(), this.GetPbesOid(this.pfxKeyEncryptionAlgorithm), this.GetPbesOid(this.pfxCertEncryptionAlgorithm));
    String concatStr = StringHelper.AI(byteCert) + StringHelper.AI(byteKey);
    if(certStoreType == 6) {
     CertFile fso = new CertFile(StringHelper.Af(storeContent));
     fso.Hc(StringHelper.Ay(concatStr));
     fso.Hn();
    }
    else
    {
     storeContent = StringHelper.Ay (concatStr);
    }
   }
  }
  else {
   throw new EngineException(702, "Functionality not available");
  }

  LogInfo("Successfully created certificate, setting it to the Certificate property.");

  // For types 0 and 1 this logs the store name rather than certificate data, since storeContent is
  // not replaced on those paths.
  LogCertificate(storeContent, "Created certificate content");

  string bufOpt = "UseInternalSecurityAPI=" + useInternalSecurityApi.ToString();
  // The option string carries the possibly forced useInternalSecurityApi value, so the certificate
  // is loaded the same way it was created.
  SetCertificate(new NativeCertificate(certStoreType, storeContent, storePassword, subject, bufOpt));
  }
  finally {
   this.useInternalSecurityApi = orig;
  }
 }

 /// <summary>
 /// Uses the current certificate as the issuer, so it must be set; GetSubject is called on it
 /// before any check. Only store types 0 and 1 are supported, and the import always uses the
 /// software key storage provider with no migration password. The issued certificate then replaces
 /// the issuer as the current certificate.
 /// </summary>
 internal void IssueCertificate(String subject, int serialNumber) {
  LogInfo("Issuing a certificate:" +
   "\n\tSubject: " + subject +
   "\n\tSerial Number: " + serialNumber +
   "\n\tValidity Offset: " + validityOffset  + 
   "\n\tValidity Time: " + validityTime +
   "\n\tIssuer Subject: " + certificate.GetSubject() +
   "\n\tCSP: " + csp + 
   "\n\tKey Length: " + keyLength + 
   "\n\tSignature Algorithm: " + this.signatureAlgorithm);
   if(certStoreType == 0 || certStoreType == 1)
   {
    LogInfo("Issuing certificate and setting it to the Certificate property.");
    byte[] certBuffer = CertEncoder.q(subject, serialNumber, this.storePassword, this.validityOffset, this.validityTime, this.certificate, certificate.e(), (this.customExtensions.W() > 0 ? this.customExtensions : GetCertExtensions()), this.keyLength, this.signatureAlgorithm, this.publicKeyAlgorithm, this.GetPbesOid(this.pfxKeyEncryptionAlgorithm), this.GetPbesOid(this.pfxCertEncryptionAlgorithm));
    LogInfo("Adding newly issued certificate into Windows " + (certStoreType == 1 ? "machine" : "user") + " store.");
    CertStore newCert = new CertStore();
    newCert.g(certBuffer, false, this.storePassword);
    ImportIntoWindowsStore(newCert, this.storePassword, subject, "Microsoft Software Key Storage Provider", "");
   }
   else 
   {
       throw new EngineException(702, "Functionality not available");
   }
   LogInfo("Issued the certificate successfully, setting it to the Certificate property.");
   SetCertificate(new NativeCertificate(certStoreType, this.storeContent, this.storePassword, subject));
 }

 internal void DeleteCertificate() {
  if (certificate == null) {
   string message = "A certificate must be specified prior to this operation.";
   throw new EngineException(272, message);
  }
  // The store entry is updated before the reference is dropped; SetCertificate(null) leaves
  // certExtensions in place.
  certificate.UpdateStoreEntry();
  SetCertificate(null);
 }

 internal void ImportCertificate(String data, String password, String subject) {
  // The TPM provider check runs before the input is parsed, so an unsupported setup fails before
  // any work is done.
  if (this.ksp.Equals("Microsoft Platform Crypto Provider") && !CanUseInternalApi()) {
   throw new EngineException(702,"TPM functionality is not supported when UseInternalSecurityAPI=true");
  }
  LogInfo("Parsing the input certificate. (data: " + data + ", password: " + (IsMaskSensitiveData() ? "******" : password) + ", subject: " + subject + ")");
  LogCertificate(StringHelper.At(data), "Input certificate");
  CertStore handle = new CertStore();
  // The finally block logs what the handle reports even when parsing or subject selection throws.
  try {
   handle.g(StringHelper.At(data), true, password);
   handle.L(subject);
  }
  finally {
   LogInfo(handle.AI());
  }
 
  // The type check runs only when ImportCertStoreType was changed from 99. ImportIntoWindowsStore
  // then requires certStoreType to be 0 or 1.
  if (importCertStoreType != 99) CheckStoreType(importCertStoreType, handle.X());
  
  this.ImportIntoWindowsStore(handle, password, subject, this.ksp, this.tpmMigrationPassword);
 }

 /// <summary>
 /// Checks that the parsed input has the type the caller expects. Expected types 0 and 1 accept
 /// anything. Types 6, 8 and 13 accept one another, and so do 7, 9 and 10. Types 2, 3, 11, 12 and
 /// 14 to 19 need an exact match, and any other expected value accepts anything. For example,
 /// expected 8 with actual 13 passes, while expected 2 with actual 3 throws 271.
 /// </summary>
 private void CheckStoreType(int expectedType, int actualType) {
  if (expectedType == 0 || expectedType == 1)
   return;

  // The exception is built up front with CertEncoder.Dx text for both types but is thrown only in
  // the mismatch cases.
  EngineException mismatch = new EngineException(271, "Cannot open certificate store: invalid CertStoreType(expected: " +
    CertEncoder.Dx(expectedType) + ", actual: " + CertEncoder.Dx(actualType) + ")");

  switch (expectedType) {
   case 2:
    if (actualType != 2)
     throw mismatch;
    break;
   case 3:
    if (actualType != 3)
     throw mismatch;
    break;
   case 6:
   case 8:
   case 13:
    if ((actualType != 6) &&
     (actualType != 8) &&
     (actualType != 13))
     throw mismatch;
    break;
   case 7:
   case 9:
   case 10:
    if ( (actualType != 7) && 
      (actualType != 9)  && 
      (actualType != 10))
     throw mismatch;
    break;
   case 11:
    if (actualType != 11)
     throw mismatch;
    break;
   case 12:
    if (actualType != 12)
     throw mismatch;
    break;
   case 14:
    if (actualType != 14)
     throw mismatch;
    break;
   case 15:
    if (actualType != 15)
     throw mismatch;
    break;
   case 16:
    if (actualType != 16)
     throw mismatch;
    break;
   case 17:
    if (actualType != 17)
     throw mismatch;
    break;
   case 18:
    if (actualType != 18)
     throw mismatch;
    break;
   case 19:
    if (actualType != 19)
     throw mismatch;
    break;
   default:
    break;
  }
 }
 /// <summary>
 /// Imports into the user or machine system store named by storeContent and throws 282 for any
 /// other store type. When CanUseInternalApi holds, the import goes through WindowsCertStore, with
 /// a TPM branch that uses the key container name and migration password. Otherwise it goes through
 /// SystemCertStore. Hv is called in finally whether or not the import throws.
 /// </summary>
 private void ImportIntoWindowsStore(CertStore cert, String password, String subject, String provider, String migrationPassword) {
  if ((certStoreType != 1) && (certStoreType != 0)) {
   string message = "Cannot import certificates into a " + CertEncoder.Dx(certStoreType) + " store.";
   throw new EngineException(282, message);
  }

  LogInfo("Importing the certificate into Windows " + ((certStoreType == 1) ? "machine" : "user") + " store.");
  LogInfo("Import Certificate Action: " + importCertAction + " (" + this.GetImportActionName(importCertAction) + ")");
  if(this.CanUseInternalApi()) {
   WindowsCertStore windowsStore = new WindowsCertStore();
   windowsStore.Tj(certStoreType, storeContent, storePassword);
   try {
    if (provider.Equals("Microsoft Platform Crypto Provider")) {
		windowsStore.h(cert.Ab(), cert.h().KeyContainerName, importCertAction, migrationPassword);
    } else if (cert.y()) {
		windowsStore.a(cert.b(), subject, password, importCertAction);
    } else if (cert.L()) {
		windowsStore.X(cert.I(), subject, importCertAction);
    } else if (cert.D()) {
		windowsStore.Tx(cert.t(), importCertAction);
    } else {
     string message = "Cannot import certificate of type (" + CertEncoder.Dx(cert.X()) + ") to the Windows certificate store.";
     throw new EngineException(271, message);
    }
   }
   finally {
	windowsStore.Hv();
   }
  }
  else {
   SystemCertStore systemStore = new SystemCertStore();
   systemStore.Tj(certStoreType, storeContent, storePassword);
   try {
    // Without the internal API, a handle passing L() or D() is imported from t(), while one
    // passing y() is imported from I().
    if(cert.y()) {
		systemStore.N(cert.I(), password, subject);
     } else if(cert.L() || cert.D()) {
	  systemStore.N(cert.t(), password, subject);
     } else {
      String message = "Cannot import certificate of type (" + CertEncoder.Dx(cert.X()) + ") to the Windows certificate store.";
      throw new EngineException(271, message);
     }
    }
    finally {
	 systemStore.Hv();
    } 
   }
  }

 /// <summary>
 /// Exports the current certificate in exportFormat into exportedCert and, when a path is given,
 /// also writes it to that file. A TPM key with a migration password is re-exported through
 /// WindowsCertStore. PFX and PKCS12 exports with a private key go through ExportToPfx, and every
 /// other case goes through CertEncoder.h with format-specific parameters. Any failure while
 /// writing the file becomes error 288.
 /// </summary>
 internal void ExportCertificate(string path, string password) {
  if (certificate == null) {
   string message = "A certificate must be specified prior to this operation.";
   throw new EngineException(272, message);
  }
  string exportFormat = this.exportFormat;
  bool pk = exportPrivateKey;
  CertStore certHandle = certificate.GetExportStore();
  LogInfo("Exporting certificate: " +
   "\n\tExport Format: " + exportFormat +
   "\n\tExport Private Key: " + pk +
   "\n\tPFXFile: " + path +
   "\n\tPassword: " + (IsMaskSensitiveData() ? "******" : password) +
   "\n\tCurrent Certificate Type: " + CertEncoder.Dx(certHandle.X()));
  bool isExported = false;
  // The TPM branch needs the platform check, a key container, a user or machine store, private-key
  // export, keyHandle.P() not holding and a non-empty migration password. isExported is set even
  // when the handler is not a WindowsCertStore, which then keeps the PFX path below from being
  // taken.
  if ((ICharsetProvider.W() && certHandle.h() != null && (certificate.GetStoreType() == 0 || certificate.GetStoreType() == 1)) & pk && !certHandle.P() && this.tpmMigrationPassword.Length > 0)
  {
    IFileSession store = certificate.GetStoreHandler();
    if(store is WindowsCertStore)
    {
     certHandle = ((WindowsCertStore)store).W(certHandle.h().KeyContainerName, password, CertEncoder.on(certificate.GetKeyAlgorithmId()), this.tpmMigrationPassword, GetPbesOid(this.pfxKeyEncryptionAlgorithm), GetPbesOid(this.pfxCertEncryptionAlgorithm));
    }
    isExported = true;
  }
  // This path needs y() on the handle, a private key, a PFX or PKCS12 format and no earlier TPM
  // export. For example, a PFX export with exportPrivateKey false goes to CertEncoder.h instead.
  if (certHandle.y() && pk && (StringHelper.hF("PFX", exportFormat) || StringHelper.hF("PKCS12", exportFormat)) && !isExported) {
   exportedCert = ExportToPfx(password);
  }
  else
  {
   Hashtable hosting_params = new Hashtable();
   if (StringHelper.hF("JWK", exportFormat)) {
    if(this.jwkExportX5c) {
     NativeCertificate[] chain = certificate.GetStoreChain();
     if(chain != null && chain.Length > 0) {
      // Builds a JSON-style array of each chain certificate's encoding, for example ["A", "B"] for
      // a two-certificate chain, and stores it as the certificate's JWK_6_x5c property.
      string x5cAttr = "[";
      for(int i = 0; i < chain.Length; i++) {
       if(i > 0) x5cAttr += ", ";
       string base64_cert = StringHelper.AI(StringHelper.h(chain[i].GetEncoded(), false));
       x5cAttr += "\"" + base64_cert + "\"";
      }
      x5cAttr += "]";
      ThreadHelper.e(certificate.GetStoreProperties(), "JWK_6_x5c", x5cAttr);
     }
    }
    string debugstr = "";
    IEnumerator attrs = ThreadHelper.P(certificate.GetStoreProperties());
    while(attrs.MoveNext()) {
      // Property names shorter than six characters would make Substring throw; for example,
      // "JWK_2_alg" is logged as "alg".
      String attrName = ((String)attrs.Current).Substring(6); //removing "JWK_%_" prefix
      debugstr += "\n\t" + attrName + ": " + ThreadHelper.f(certificate.GetStoreProperties(), attrs.Current);
     }
    if(debugstr.Length > 0) LogInfo(debugstr);
    ThreadHelper.e(hosting_params, "CertAttrs", certificate.GetStoreProperties());
   }
   if(this.certComment.Length > 0) {
    LogInfo("\n\tComment: " + this.certComment);
    ThreadHelper.e(hosting_params, "Comment", this.certComment);
   }
   // PFX and PKCS12 encodings also receive the certificate subject under the FakeCertSubject
   // parameter.
   if(StringHelper.hF("PFX", exportFormat) || StringHelper.hF("PKCS12", exportFormat)) ThreadHelper.e(hosting_params, "FakeCertSubject", certificate.GetSubject());
   this.exportedCert = CertEncoder.h(certHandle, exportFormat, pk, password, hosting_params, this.GetPbesOid(this.pfxKeyEncryptionAlgorithm), this.GetPbesOid(this.pfxCertEncryptionAlgorithm));
  }

  LogInfo("Successfully exported certificate.");
  LogCertificate(this.exportedCert, "Exported certificate content");
  
  // Only P7B, PFX and PKCS12 output change here: P7B passes through StringHelper.D with the PKCS7
  // label and PFX or PKCS12 through StringHelper.I. Other formats are left as encoded.
  if (encodeExportedCert) {
   if (StringHelper.hF(exportFormat, "P7B") || StringHelper.hF(exportFormat, "PKCS12") || StringHelper.hF(exportFormat, "PFX"))
    LogInfo ("Encoding the exported certificate data in Base64 format.");
   if (StringHelper.hF(exportFormat, "P7B")) {
    exportedCert = StringHelper.D(exportedCert, "PKCS7");
   } else if (StringHelper.hF(exportFormat, "PFX") || StringHelper.hF(exportFormat, "PKCS12")) {
    exportedCert = StringHelper.I(exportedCert);
   }
  }
  try {
   if(!StringHelper.AN(path))
   {
   LogInfo ("Writing exported certificate data to file: " + path + ".");
   File.WriteAllBytes(path, exportedCert);
   }
  }
  catch (System.Exception e) {
   string message = "Cannot export certificate: " + EngineException.e(e);
   throw new EngineException(288, message);
  }
 }

 /// <summary>
 /// Creates a key pair and adds it to keyStore under keyName. On the Windows platform, a key that
 /// already exists under ksp is refused unless replaceKey is set, and keys other than EdDSA are
 /// also persisted through the native provider. Errors raised inside the try block are wrapped as
 /// 202, while the 221 and 702 checks above it are thrown as they are.
 /// </summary>
 internal void GenerateKey(String keyName) {
  if (ICharsetProvider.W()) {
   if (NativeMethods.a(keyName, ksp) && !replaceKey) throw new EngineException(221, "Could not generate key: A key with that name already exists.");
  }
  if (ksp.Equals("Microsoft Platform Crypto Provider") && !CanUseInternalApi()) throw new EngineException(702,"TPM functionality is not supported when UseInternalSecurityAPI=true");
  keyStore.AG();
  try {
   // The algorithm defaults to RSA when publicKeyAlgorithm is empty according to StringHelper.AN;
   // a csp containing "DSS" forces DSA regardless.
   String alg = StringHelper.AN(publicKeyAlgorithm) ? "RSA" : publicKeyAlgorithm;
   KeyParameterStore key = CertEncoder.LG (csp.Contains("DSS") ? "DSA" : alg, keyLength);
   if (ICharsetProvider.W() && !key.IsEdDsa()) {
    if (ksp.Equals("Microsoft Platform Crypto Provider"))
    {
     byte[] pDataOut = CertEncoder.ot(key);
     // The flags combine 128 for replaceKey and 32 for the machine store; for example, replaceKey
     // with certStoreType 1 gives 160.
     uint uiParam=(uint) ((this.replaceKey? 128 : 0) | ((certStoreType == 1) ? 32 : 0));
     NativeMethods.k(keyName, pDataOut, uiParam, keyType, ksp, CertEncoder.on (key.KeyType), this.tpmMigrationPassword);
    }
    else
    {
     // Non-TPM providers receive the key as PKCS8 private-key data converted from its text form.
     String keyStr = CertEncoder.Wp (key, "");
     uint uiParam = (uint) ((this.replaceKey ? 128 : 0) | ((certStoreType == 1) ? 32 : 0));
     NativeMethods.k(keyName, CertEncoder.LA (keyStr, "PRIVATE KEY"), uiParam, keyType, ksp, "PKCS8_PRIVATEKEY", "");
    }
   }
   key.SetKeyName(keyName);
   keyStore.D(key);
  }
  catch(Exception e) {
   throw new EngineException(202, "Key creation failed: " + EngineException.e(e));
  }
 }

 /// <summary>
 /// Deletes the key container keyName. With the internal API, it first tries through the CSP named
 /// by csp; if that fails, it tries through ksp. Any failure of that second try becomes error 221.
 /// Otherwise .NET's RSACryptoServiceProvider opens the container and removes it by turning off
 /// PersistKeyInCsp and calling Clear.
 /// </summary>
 internal void DeleteKeyContainer (string keyName) {
  if (!ICharsetProvider.W()) throw new EngineException(702, "Functionality not available on " + OsVersionInfo.r() + ".");
  String providerName = csp;
  // providerName is passed by ref, so the lookup can change the name used in the calls below.
  uint provParam = KeyEnumerator.GetProviderType(ref providerName);
  if (CanUseInternalApi()) {
   IntPtr hDesProv = IntPtr.Zero;
   try {
    if (!NativeMethods.jae(ref hDesProv, keyName, providerName, provParam, 16u)) {
     try {
      NativeMethods.k(keyName, (uint) ((certStoreType == 1) ? 32 : 0), ksp);
      return;
     }
     catch (Exception){
     }
     throw new EngineException(221, "Could not delete keyset.");
    }
   }
   finally {
    // The provider handle is released in finally whenever the native call set it, including when
    // the method returns early from the fallback.
    if (hDesProv != IntPtr.Zero) {
     NativeMethods.jag(hDesProv, 0u);
    }
   }
  }
  else { 
   RSACryptoServiceProvider rsaKp = new RSACryptoServiceProvider(new CspParameters((int)provParam, providerName, keyName));
   rsaKp.PersistKeyInCsp = false;
   rsaKp.Clear();
  }
 }

 /// <summary>
 /// Builds a PEM certificate request for subject. The requested extensions come from certExtensions
 /// and then from the Request* settings, and any present are wrapped in a single extensionRequest
 /// attribute. The key is the stored CSRKey if one exists; otherwise it is an existing
 /// software-provider key named keyName, or else a freshly generated key. Any failure becomes error
 /// 285 with the original exception attached.
 /// </summary>
 internal String CreateCsr(String subject, string keyName) {
  try {
   CertificateList extensions = new CertificateList();
   Asn1Codec attribute = null;
   // Each extension is written as a SEQUENCE of its OID and an OCTET STRING value, with no
   // critical flag; the outer SEQUENCE is created only when the first extension arrives.
   for (int i=0; i < certExtensions.W(); i++)
   {
    NamedBlob ext = (NamedBlob)certExtensions[i];
    Asn1Codec newAttr = new Asn1Codec();
    newAttr.SetSequenceTag();
    newAttr.WriteObjectId(ext.GetName());
    newAttr.WriteOctetString(ext.GetData());
    if (attribute == null)
    {
     attribute = new Asn1Codec();
     attribute.SetSequenceTag();
    }
    attribute.AppendStream(newAttr);
   }
   if (!StringHelper.AN(requestSubjectAltNames))
   {
    SubjectAltNameSet san = CertEncoder.xm(requestSubjectAltNames);
    Asn1Codec newAttr = new Asn1Codec();
    newAttr.SetSequenceTag();
    newAttr.WriteObjectId("2.5.29.17");
    newAttr.WriteOctetString(san.GetEncoded());
    if (attribute == null)
    {
     attribute = new Asn1Codec();
     attribute.SetSequenceTag();
    }
    attribute.AppendStream(newAttr);
   }
   if (requestUsageFlags > 0)
   {
    Asn1BitString v = new Asn1BitString();
    v.content = StringHelper.P(requestUsageFlags, 2);
    Asn1Codec newAttr = new Asn1Codec();
    newAttr.SetSequenceTag();
    newAttr.WriteObjectId("2.5.29.15");
    newAttr.WriteOctetString(v.GetEncoded());
    if (attribute == null)
    {
     attribute = new Asn1Codec();
     attribute.SetSequenceTag();
    }
    attribute.AppendStream(newAttr);
   }
   if (!StringHelper.AN(requestExtendedKeyUsage))
   {
    Asn1Codec newAttr = new Asn1Codec();
    newAttr.SetSequenceTag();
    newAttr.WriteObjectId("2.5.29.37");
    newAttr.WriteOctetString(CertEncoder.oo(requestExtendedKeyUsage));
    if (attribute == null)
    {
     attribute = new Asn1Codec();
     attribute.SetSequenceTag();
    }
    attribute.AppendStream(newAttr);
   }
   // Without any extension, no attribute is added; otherwise the sequence is re-decoded and added
   // under the PKCS#9 extensionRequest OID 1.2.840.113549.1.9.14.
   if (attribute != null)
   {
	CsrRequest extension = new CsrRequest();
    Asn1Wrapper value = new Asn1Wrapper();
    value.Decode(attribute.EncodeToBytes());
    extension.w.F = "1.2.840.113549.1.9.14";
    extension.a.Add(value);
    extensions.Add(extension);
   }

   KeyParameterStore key = keyStore.V("CSRKey");
   if (key != null) LogInfo("Using private key specified by the CSRKey setting.");
   // keyName matters only when no CSRKey is stored. A generated key is used for this request alone
   // and is not added to keyStore.
   if (key == null) {
    if (ICharsetProvider.W() && NativeMethods.a(keyName, "Microsoft Software Key Storage Provider")) {
     key = new KeyParameterStore();
     byte[] pbPrivateKeyBlob = NativeMethods.y(keyName);
     CertEncoder.M(key, pbPrivateKeyBlob, false, false, "");
    }
    else
    {
     String rsaOID = StringHelper.AN(publicKeyAlgorithm) ? "RSA" : publicKeyAlgorithm;
     key = CertEncoder.LG(csp.Contains("DSS") ? "DSA" : rsaOID, keyLength);
    }
   }

   PublicKeyInfo csr = CertEncoder.h(key, subject, signatureAlgorithm, extensions);
   return StringHelper.AI(StringHelper.D(csr.GetEncoded(), "CERTIFICATE REQUEST"));
  }
  catch (Exception e) {
	throw new EngineException (e, 285, e.Message);
  }
}

 /// <summary>
 /// Tries the certificate store handler's Transform first and returns its result unless
 /// StringHelper.AN holds for it. A failure there is only logged. The fallback signs with
 /// CertEncoder.K and the current certificate, and a failure there becomes 202. The current
 /// certificate must be set, since GetStoreHandler is called on it directly.
 /// </summary>
 internal string SignCsr(byte[] data, int dataType) {
  String signature = "";
  
  IFileSession certStore = certificate.GetStoreHandler();
  try {
   signature = certStore.Transform(data, dataType, this.validityOffset, this.validityTime, this.signatureAlgorithm);
   if (!StringHelper.AN(signature)) return signature;
  }
  catch (Exception e) {
   LogInfo("CSR signing via Windows API failed: " + EngineException.e(e));
  }

  // try to sign via own implementation
  try {
   signature = CertEncoder.K(data, dataType, validityOffset, validityTime, certificate, this.signatureAlgorithm);
  }
  catch (Exception e) {
   throw new EngineException(202, "CSR signing failed: " + EngineException.e(e));
  }
  return signature;
 }

 internal String ReadCsr(string path) {
  // The one-element array receives the subject from CertEncoder.WE. Assigning certificate directly
  // bypasses SetCertificate, so certExtensions is not refreshed.
  String[] subj = new String[1];
  certificate = CertEncoder.WE(path, subj);
  return subj[0];
 }

 internal void ImportSignedCsr(byte[] data, string password) {
  if (!ICharsetProvider.W()) throw new EngineException(702, "Functionality not available on " + OsVersionInfo.r() + ".");
  // The store is opened before the data is inspected. Data that BufferUtil.f matches against the
  // PKCS#7 PEM header is first converted through a type-12 Pkcs7CertStore, and the store is
  // disposed in finally after the import.
  IFileSession store = OpenStore();
  if(BufferUtil.f(data, StringHelper.Ay("-----BEGIN PKCS7-----"))) {
   LogInfo("Decoding signed CSR from PKCS#7 format.");
   Pkcs7CertStore BlobStore = new Pkcs7CertStore ();
   BlobStore.Tj(12, data, "");
   data = BlobStore.b();
  }
  try {
   LogInfo("Importing signed CSR into current certificate store.");
   store.Import(data, password, this.csp, this.keyType);
  }
  finally {
   store.Dispose();
  }
  LogInfo("Successfully imported signed CSR into current certificate store.");
 }

 /// <summary>
 /// Lists key containers, and is available only when CanUseInternalApi holds. It walks the CSP's
 /// containers and reports key specs 1 and 2 for each. A container that cannot be opened is
 /// reported with zeros. Keys from ksp are added afterwards, and the return value is the collected
 /// output text.
 /// </summary>
 internal String ListKeyContainers() {
  if (CanUseInternalApi()) {
   uint verifyContextFlag = 0xF0000000u;

   uint flags = 1u;

   byte[] szProviderName = new byte[1000];
		
   // The length passed is one less than the buffer, so the final byte is never written; it is
   // reset before each later call because the call updates it by ref.
   int providerNameLength = szProviderName.Length - 1;
		
   output = new System.IO.StringWriter();

   KeyEnumerator provType = new KeyEnumerator();
   provType.AcquireContext(csp, (string)null, verifyContextFlag);
   string provName = "";
   // The first call passes flag 1u and later calls pass 0u; pending errors and events are checked
   // on each pass of the loop.
   while (NativeMethods.jaf(provType.GetProvider(), 2u, szProviderName, ref providerNameLength, flags)) {
    this.CheckPendingErrorsAndEvents();
    flags = 0u;
    provName = GetProviderName(szProviderName);
    providerNameLength = szProviderName.Length - 1;
    KeyEnumerator provider = new KeyEnumerator();
    try {
     provider.AcquireContext(csp, provName, 0u);
     AddKeyIfPresent(provider, 1, provName);
     AddKeyIfPresent(provider, 2, provName);
    }
    catch {
     FireKeyList(provName, 0, "", 0);
    }
   }
  
   ListKeysInStore(String.Copy(ksp));
   return output.ToString();
  }
else {
   throw new EngineException(702, "Functionality not available on " + OsVersionInfo.r() + ".");
  }
 }

 private String GetProviderName(byte[] buffer) {
  // The name length is taken from where BufferUtil.W finds a single zero byte in the buffer.
  int iSize = BufferUtil.W(buffer, new byte[1]);
  return StringHelper.pF(buffer, 0, iSize);
 }


 /// <summary>
 /// Reports every key that the enumerator over storeName yields through FireKeyList, and closes the
 /// enumeration handle in finally when it was opened.
 /// </summary>
 internal void ListKeysInStore(String storeName) {
  IntPtr hEnum = IntPtr.Zero;
  IntPtr hKey = IntPtr.Zero;
  try {
   hEnum = NativeMethods.L (storeName);
   String name = "";
   String type = "";
   int status = 0;
   int flags = 0;
   while (NativeMethods.m(hEnum, ref hKey, 0u, ref name, ref type, ref status, ref flags))
    FireKeyList(name, flags, type, status);
  } finally
  {
    if(hEnum != IntPtr.Zero) NativeMethods.h(hEnum);
  }
 }
 internal void AddKeyIfPresent(KeyEnumerator provider, int keySpec, String providerName) {
  // Only a key spec the container actually holds is reported. If a property query fails, its value
  // stays "" or 0; the integer comes from the first four bytes of the buffer.
  if (provider.GetUserKey(keySpec) && provider.GetUserKeyHandle() != IntPtr.Zero) {
   int uidata = 0;
   byte[] bufData = new byte[1000];
   int szData = bufData.Length;
   String sidata = "";
   if (NativeMethods.j(provider.GetUserKeyHandle(), 7u, bufData, ref szData, 0u))
    sidata = NativeMethods.P(NativeMethods.e(3u,bufData, 0));
   if (NativeMethods.j(provider.GetUserKeyHandle(), 9u, bufData, ref szData, 0u))
    uidata = System.BitConverter.ToInt32(bufData, 0);
   FireKeyList(providerName, keySpec, sidata, uidata);
  }
 }

 internal void ResetSettings() {
  ResetDefaults();
 }

 /// <summary>
 /// Resets only the store selection, key type, public exponent, certificate, subject and keystore
 /// password, and resets any PKCS#11 token's state. Key length, algorithms, extensions, export and
 /// log settings keep their values.
 /// </summary>
 private void ResetDefaults() {
  publicExponent = 65537;
  keyType = 1;
  SetCertificate(null);
  certStoreType = 0;
  storeContent = StringHelper.AP("MY");
  storePassword = "";
  certSubject = "";
  SetKeyStorePassword(System.DateTime.Now.Ticks.ToString());
  if (pkcs11Token != null) pkcs11Token.ResetState();
 }

 /// <summary>
 /// Lists the current user's certificate stores. With the internal API, the native enumerator calls
 /// storeEnumCallback for each store; a failure checks pending errors first and then throws 279
 /// with the native error text. Without it, the store names are read from the user registry.
 /// </summary>
 internal String ListCertStores() {
  if (!ICharsetProvider.W()) throw new EngineException(702, "Functionality not available on " + OsVersionInfo.r() + ".");
  output = new System.IO.StringWriter();
  if (CanUseInternalApi()) {
   if (!NativeMethods.P(65536, IntPtr.Zero, IntPtr.Zero, storeEnumCallback)) {
    this.CheckPendingErrorsAndEvents();
    string message = string.Format("Error enumerating certificate stores: {0}", NativeMethods.e());
    throw new EngineException(279, message);
   }
  } else {
   ListRegistryStores(Microsoft.Win32.Registry.CurrentUser);
  }
  return output.ToString();
 }
 
 /// <summary>
 /// Does the same as ListCertStores for the machine scope, using flag 131072 and the LocalMachine
 /// registry hive.
 /// </summary>
 internal String ListMachineCertStores() {
  if (!ICharsetProvider.W()) throw new EngineException(702, "Functionality not available on " + OsVersionInfo.r() + ".");
  output = new System.IO.StringWriter();
  if (CanUseInternalApi()) {
   if (!NativeMethods.P(131072, IntPtr.Zero, IntPtr.Zero, storeEnumCallback)) {
    this.CheckPendingErrorsAndEvents();
    string message = string.Format("Error enumerating certificate stores: {0}", NativeMethods.e());
    throw new EngineException(279, message);
   }
  } else {
   ListRegistryStores(Microsoft.Win32.Registry.LocalMachine);
  }
  return output.ToString();
 }

 private void ListRegistryStores(Microsoft.Win32.RegistryKey root) {
  // A missing SystemCertificates key lists nothing and leaves output empty; each subkey name
  // passes through StringHelper.AW before it is reported.
  RegistryKey rootKey = root.OpenSubKey("Software\\Microsoft\\SystemCertificates");

  if (rootKey == null) {
   return;
  }

  String[] subKeys = rootKey.GetSubKeyNames();
	
  for (int i=0; i<subKeys.Length; i++) {
   String name = StringHelper.AW(subKeys[i]);
   this.FireStoreList(name);
  }
 }
 /// <summary>
 /// Lists the certificates in the selected store. Store types 20 and 23 are read through a
 /// temporary Pkcs11Token, whose state is reset in finally, and are refused off the Windows
 /// platform. All other types go through OpenStore and the store's WriteCertificates with this
 /// instance as the receiver, and the store is disposed in finally.
 /// </summary>
 internal String ListCertificates() {
  output = new System.IO.StringWriter();
  IFileSession store;
  if(certStoreType == 20 || certStoreType == 23) {
	if (ICharsetProvider.W()) {
		Pkcs11Token pk11obj = new Pkcs11Token(null, new object());
		try {
			pk11obj.LoadAllSlots(StringHelper.Af(this.storeContent), this.pkcs11SlotId, this.storePassword);
			CertificateList certs = pk11obj.GetCertificates();
			for(int i = 0; i < certs.W(); i ++) {
			   NativeCertificate item = (NativeCertificate)certs.P(i);
			   this.FireCertList(item.GetEncoded(), 
					item.GetSubject(), 
					item.GetIssuer(),
					item.GetSerialNumber(),
					item.HasPrivateKey());
			}
		} finally {
			pk11obj.ResetState();
		}
		return output.ToString();
	} else {
		throw new EngineException(702, "PKCS11 is not supported in no-Windows platform.");
	}
  }
  store = OpenStore();
  try {
   store.WriteCertificates(this);
  }
  finally {
   store.Dispose();
  }
  return output.ToString();
 }

 /// <summary>
 /// Picks the store implementation in a fixed order. Types 11 and 12 come first; next, the internal
 /// API takes every remaining type. Without it, 0 and 1 go to SystemCertStore, 6 and above to
 /// PfxCertStore, and 2 and 3 to FileCertStore. For example, type 2 with CanUseInternalApi true
 /// opens a WindowsCertStore. Types 4 and 5 and negative values throw 271. The caller owns the
 /// returned store and must Dispose it.
 /// </summary>
 private IFileSession OpenStore() {
  LogInfo("Opening certificate store: \nStore Type: " + CertEncoder.Dx(this.certStoreType) + "\nPassword: " + (IsMaskSensitiveData() ? "******" : this.storePassword));
  LogCertificate(storeContent, "Store content");
  IFileSession store = null;

  if ((certStoreType == 11) || (certStoreType == 12))
   store = new Pkcs7CertStore ();
  else if(CanUseInternalApi())
	store = new WindowsCertStore ();
  else if((certStoreType == 0) || (certStoreType == 1))
	store = new SystemCertStore ();
  else if(certStoreType >= 6) {
   store = new PfxCertStore();
  }
  else if ((certStoreType == 3) || (certStoreType == 2)) {
   store = new FileCertStore();
  }
  else throw new EngineException(271, "Store type not supported.");
  
  store.Load(certStoreType, storeContent, storePassword);
  LogInfo("Successfully opened certificate store.");
  return store;
 }

 /// <summary>
 /// Builds the current certificate's chain, validates it and reports each member with the same
 /// status and error values. A missing certificate and an empty chain both throw 272. Trust values
 /// are written to output in hexadecimal.
 /// </summary>
 internal String ShowCertificateChain() {
  if (certificate == null) {
   string message = "A certificate must be specified prior to this operation.";
   throw new EngineException(272, message);
  }
  output = new System.IO.StringWriter();
  int[] status = new int[1];
  int[] errorInfo = new int[1];
  NativeCertificate[] certChain = certificate.GetStoreChain();
  if (certChain == null || certChain.Length == 0) {
   string message = "A certificate must be specified prior to this operation.";
   throw new EngineException(272, message);
  }
  // On this path each chain certificate is also checked against validateTimePoint, and any failure
  // sets bit 1 in the status before CertEncoder.j adds its own result.
  if (ICharsetProvider.W() && !this.CanUseInternalApi()) {
   for(int i = 0; i < certChain.Length; i++) {
    if(certChain[i].CheckValidity(validateTimePoint) != 0) {
     status[0] |= 1;
    }
   }
  }
  CertEncoder.j(certChain, (ICharsetProvider.UsePlatformSecurityApi && !useInternalSecurityApi), this.searchMachineStore, this.caCertFilePaths, status, errorInfo);
  foreach (NativeCertificate cert in certChain) {
   FireCertChain(cert.GetEncoded(),
    cert.GetSubject(),
    cert.GetIssuer(),
    cert.GetSerialNumber(),
    status[0], errorInfo[0]);
  }
  return output.ToString();
 }

 internal void CheckCrlRevocation() {
  // Builds the chain from the current certificate with the CA bundle files as extra certificates,
  // then checks CRLs across it at validateTimePoint.
  CertificateChainValidator chker = new CertificateChainValidator();
  chker.SetExtraCertificatesFile(caCertFilePaths);
  List<NativeCertificate> chain = chker.BuildChain(this.certificate);
  chker.CheckCrlChain(chain, true, this.validateTimePoint);
 }
 internal void CheckOcspRevocation() {
  // Does the same as CheckCrlRevocation but checks OCSP instead of CRLs.
  CertificateChainValidator chker = new CertificateChainValidator();
  chker.SetExtraCertificatesFile(caCertFilePaths);
  List<NativeCertificate> chain = chker.BuildChain(this.certificate);
  chker.CheckOcspChain(chain, true, this.validateTimePoint);
 }

 private byte[] ExportToPfx(String password) {
  // Windows and system stores export their own PFX data with the password. File stores are
  // re-encoded with the current format, private-key flag and PBES algorithms. Any other handler
  // throws 288.
  IFileSession certSession = certificate.GetStoreHandler();
  if (certSession is WindowsCertStore) return certSession.ExportRaw(password);
  else if (certSession is SystemCertStore) return certSession.ExportRaw(password);
  else if (certSession is FileCertStore) return CertEncoder.h(certificate.GetExportStore(), exportFormat, exportPrivateKey, password, new Hashtable(), this.GetPbesOid(this.pfxKeyEncryptionAlgorithm), this.GetPbesOid(this.pfxCertEncryptionAlgorithm));
  else throw new EngineException(288, "Cannot export certificate to PFX.");
 }

 /// <summary>
 /// Native store-enumeration callback: reports each system store name, and its return value tells
 /// the native enumerator whether to go on; it continues only while PendingSessionError is null.
 /// </summary>
 private bool OnSystemStoreEnumerated (IntPtr pvSystemStore, uint dwFlags, IntPtr pStoreInfo, IntPtr pReserved, IntPtr pvArg) {
  // The store name arrives as a native UTF-16 string pointer.
  FireStoreList(Marshal.PtrToStringUni(pvSystemStore));
  return PendingSessionError == null;
 }
 /// <summary>
 /// Raises the owner's event when one exists and always writes a tab-separated line. Trust status
 /// and info use hex format, so 26 appears as "1a".
 /// </summary>
 internal void FireCertChain(byte[] certData, string subject, string issuer, string serialNumber, int trustStatus, int trustInfo) {
  if (events != null) {
   events.FireCertChain(certData, subject, issuer, serialNumber, trustStatus, trustInfo);
  }
  output.WriteLine("{0}\t{1}\t{2}\t{3:x}\t{4:x}", subject, issuer, serialNumber, trustStatus , trustInfo);
 }
 /// <summary>
 /// Writes subject, issuer, serial and the private-key flag as True or False, separated by tabs.
 /// </summary>
 internal void FireCertList (byte[] certData, string subject, string issuer, string serialNumber, bool hasPrivateKey) {
  if (events != null) {
   events.FireCertList(certData, subject, issuer, serialNumber, hasPrivateKey);
  }
  output.WriteLine("{0}\t{1}\t{2}\t{3}", subject, issuer, serialNumber, hasPrivateKey);
 }
 internal void FireKeyList(string keyContainer, int keyType, string algId, int keyLen) {
  if (events != null) {
   events.FireKeyList(keyContainer, keyType, algId, keyLen);
  }
  output.WriteLine("{0}\t{1}\t{2}\t{3}", keyContainer, keyType, algId, keyLen);
 }
 /// <summary>
 /// Errors reach only the event sink; nothing is written to output.
 /// </summary>
 public override void RaiseError (int errorCode, string description) {
  if (events != null) {
   events.FireError(errorCode, description);
  }
 }
 /// <summary>
 /// Each store name becomes one output line, so a listing's return text has one line per store.
 /// </summary>
 internal void FireStoreList(String storeName) {
  if (events != null) {
   events.FireStoreList(storeName);
  }
  output.WriteLine(storeName);
 }
 internal void FireLog(int level, string message, string logType) {
  if (events != null) {
   events.FireLog(level, message, logType);
  }
 }
 /// <summary>
 /// Runs only when logLevel is at least 3. If the data, read as text, names an existing file, the
 /// file's contents are logged instead. Data for which StringHelper.z holds is first converted
 /// through StringHelper.k.
 /// </summary>
 public void LogCertificate(byte[] data, string label) {
  if (logLevel < 3) return;

  if (File.Exists(StringHelper.Af(data))) data = CertEncoder.oF(StringHelper.Af(data));
  if (StringHelper.z(data)) data = StringHelper.k(1, data);
  LogMessage(3, label + ": \n" + StringHelper.AI(data), "Certificate Store");
 }
 public void LogInfo(String message) {
  LogMessage(1, message, "Info");
 }
 /// <summary>
 /// Messages above logLevel are dropped; with the default 1, LogInfo messages are passed on and
 /// LogCertificate output is not. One trailing CRLF is removed before the message goes to FireLog.
 /// </summary>
 public void LogMessage(int level, string message, string lt) {
  if (level > logLevel) {
   return;
  }

  if (message.EndsWith("\r\n", StringComparison.Ordinal)) message = message.Substring(0, message.Length - 2);
  this.FireLog(level, message, lt);
 }

 private string GetImportActionName(int action) {
  // Values outside 1 to 7 get a fixed "unknown" text rather than an error, since this is used only
  // for logging.
  switch (action) {
   case 1:
    return "CERT_STORE_ADD_NEW";
   case 2:
    return "CERT_STORE_ADD_USE_EXISTING ";
   case 3:
    return "CERT_STORE_ADD_REPLACE_EXISTING";
   case 4:
    return "CERT_STORE_ADD_ALWAYS";
   case 5:
    return "CERT_STORE_ADD_REPLACE_EXISTING_INHERIT_PROPERTIES";
   case 6:
    return "CERT_STORE_ADD_NEWER";
   case 7:
    return "CERT_STORE_ADD_NEWER_INHERIT_PROPERTIES";
   default:
    return "Unknown import certificate action value.";
  }
 }

 /// <summary>
 /// Turns the supported PBES names into OIDs and returns any other string unchanged, so a caller
 /// may give either form; "PBES2-AES-128-CBC" becomes "2.16.840.1.101.3.4.1.2", while an OID comes
 /// back as given.
 /// </summary>
 private String GetPbesOid(String oidName) {
  switch (oidName) {
   case "PBES2-AES-256-CBC": return "2.16.840.1.101.3.4.1.42";
   case "PBES2-AES-128-CBC": return "2.16.840.1.101.3.4.1.2";
   case "PBES2-DES-EDE3-CBC": return "1.2.840.113549.3.7";
   case "PBES1-RC4-128": return "1.2.840.113549.1.12.1.1";
   case "PBES1-RC4-40": return "1.2.840.113549.1.12.1.2";
   case "PBES1-3-KeyTripleDES-CBC": return "1.2.840.113549.1.12.1.3";
   case "PBES1-2-KeyTripleDES-CBC": return "1.2.840.113549.1.12.1.4";
   case "PBES1-RC2-128-CBC": return "1.2.840.113549.1.12.1.5";
   case "PBES1-RC2-40-CBC": return "1.2.840.113549.1.12.1.6";
   default: return oidName;
  }
 }

 /// <summary>
 /// True for the six PBES1 OIDs, whether given by name or by OID, since the value goes through
 /// GetPbesOid first.
 /// </summary>
 private bool IsPbes1Algorithm(String pbesName) {
  String oid = this.GetPbesOid(pbesName);
  if(oid.Equals("1.2.840.113549.1.12.1.1") ||
          oid.Equals("1.2.840.113549.1.12.1.2") ||
          oid.Equals("1.2.840.113549.1.12.1.3") ||
          oid.Equals("1.2.840.113549.1.12.1.4") ||
          oid.Equals("1.2.840.113549.1.12.1.5") ||
          oid.Equals("1.2.840.113549.1.12.1.6")) {
   return true;
  }else {
   return false;
  }
 }

 /// <summary>
 /// Only the first entry whose name equals oid is touched: a null or empty value hands its index to
 /// customExtensions.D, and any other value replaces its data. With no match, a new entry is
 /// appended, even when extValue is null.
 /// </summary>
 private void SetCustomExtension(string oid, byte[] extValue) {
  for (int i=0; i<customExtensions.W(); i++) {
   NamedBlob ext = (NamedBlob)customExtensions.k(i);
   if(oid.Equals(ext.GetName())) {
    if(extValue == null || extValue.Length == 0) {
     customExtensions.D(i);
    } else {
     ((NamedBlob)customExtensions.P(i)).SetData(extValue);
    }
    return;
   }
  }
  customExtensions.Add(new NamedBlob(oid, extValue, false));
 }
 private byte[] GetCustomExtension(string oid) {
  // Returns the data of the first entry named oid, or null when there is none, which the dR
  // readers show as an absent extension.
  for (int i=0; i<customExtensions.W(); i++) {
   NamedBlob ext = (NamedBlob)customExtensions.P(i);
   if(oid.Equals(ext.GetName())) {
    return ext.GetData();
   }
  }
  return null;
 }

 private static Hashtable lookupTable = new Hashtable();
}
}
