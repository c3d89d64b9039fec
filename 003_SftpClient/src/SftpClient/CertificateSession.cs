/*
 * Holds the settings and state for certificate work: creating, issuing, importing, parsing and
 * exporting certificates, generating and deleting keys, building and signing CSRs, listing stores,
 * keys and chains, and running CRL and OCSP checks. Settings live in private fields. Callers read
 * and write them by name through ProcessConfigAsync, and each operation reads the fields it needs
 * when it runs. Listing operations first replace the shared output writer. The Log* methods then
 * forward each row to the optional callbacks and append it to that writer, whose text the
 * operation returns. ThrowIfCancelled chooses between the native Windows code paths and the
 * managed or internal ones, and CreateCertificateAsync changes useInternalApi only for the length
 * of one call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Microsoft.Win32;

namespace SftpClient
{
   /// <summary>
   /// ResetSettings restores only part of the state. Fields it does not touch, such as keyLength,
   /// validityTime, the PFX algorithm names, the request fields and customExtensions, keep their
   /// values across ResetAsync.
   /// </summary>
   internal sealed class CertificateSession : SessionBase
   {
      /// <summary>
      /// Holds the OnSystemStore delegate that is handed to the native store enumeration in
      /// EnumerateCurrentUserStores and EnumerateLocalMachineStores. Because it is kept in a field,
      /// the delegate stays referenced for the life of the session.
      /// </summary>
      private event WindowsVersion.PC SystemStoreFound;
      /// <summary>
      /// Returns true only when the process runs on Windows, SessionBase.usePlatformSecurityApi is
      /// set and this session's useInternalApi is false. Callers use the result to pick native
      /// store and key calls over managed code, and TPM operations throw when it is false.
      /// </summary>
      internal bool ThrowIfCancelled ()
      {
         return SessionBase.IsWindows () && SessionBase.usePlatformSecurityApi && !useInternalApi;
      }
      /// <summary>
      /// Called only from the constructor, and only when the session is not internal and runs on
      /// Windows, so SystemStoreFound stays unset in every other case.
      /// </summary>
      private void InitStoreCallback ()
      {
         SystemStoreFound = new WindowsVersion.PC (OnSystemStore);
      }
      internal CertificateSession (object owner, object lockObject) : this (owner, lockObject, false)
      {
      }
      /// <summary>
      /// Current certificate. Many operations throw 272 when it is null, and ResetSettings sets it
      /// to null through SetCertificate.
      /// </summary>
      private CertificateContext certificate = new CertificateContext ();
      /// <summary>
      /// Extensions copied from the certificate by Rc whenever a non-null certificate is set.
      /// Setting null leaves the previous list in place, so CompareOrdinal and certificate creation
      /// can still use it.
      /// </summary>
      private ItemList defaultExtensions = new ItemList ();
      /// <summary>
      /// Extensions set by the caller. When the list has entries it replaces defaultExtensions
      /// during creation and issuing. SetExtension and GetExtension also keep key usage, subject
      /// alternative names, extended key usage and basic constraints here while no certificate is
      /// set.
      /// </summary>
      private ItemList customExtensions = new ItemList ();
      private int keyLength = 2048;
      /// <summary>
      /// Import action code written to the log through DescribeImportAction and passed to the
      /// native import. The default 3 is logged as the replace-existing action.
      /// </summary>
      private int importAction = 3;
      /// <summary>
      /// The value 99 turns off the type check in ParseCertificateAsync. Any other value is
      /// compared with the parsed store by CheckStoreType.
      /// </summary>
      private int importStoreType = 99;
      /// <summary>
      /// The constructor calls ResetSettings, which sets this to 1, so 0 is never seen by callers.
      /// SetKeyType accepts only 1 or 2.
      /// </summary>
      private int keyType = 0;
      private int publicExponent = 0;
      private int storeType = 0;
      /// <summary>
      /// validityTime and validityOffset are passed unchanged to certificate creation, issuing and
      /// CSR signing.
      /// </summary>
      private int validityTime = 365;
      private int validityOffset = 0;
      private string comment = "";
      private string reservedText = "";
      private string serialNumberText = "";
      private string signatureAlgorithm = "SHA256";
      private string publicKeyAlgorithm = "";
      private string storePassword = "";
      private string csp = "Microsoft Base Cryptographic Provider v1.0";
      private string ksp = "Microsoft Software Key Storage Provider";
      private bool replaceKey = false;
      /// <summary>
      /// What this holds depends on storeType. For types 2 and 6 it is turned into a file name and
      /// written to. For types 3 and 7 CreateCertificateAsync replaces it with the created data.
      /// Either way it is passed to every store Load call.
      /// </summary>
      private byte[] storeContent = StringUtil.yG ("MY");
      /// <summary>
      /// Result of the last LoadCertificateFileAsync or ExportCertificateAsync. The ExportedCert
      /// and SavedCert settings read it back.
      /// </summary>
      private byte[] exportedCert = SessionBase.emptyBytes;
      private bool encodeExportedCert = false;
      /// <summary>
      /// Both PFX algorithm fields hold either a scheme name or an OID. ResolveEncryptionOid turns
      /// names into OIDs at each use, and the default is the OID it gives for PBES2-AES-256-CBC.
      /// </summary>
      private string pfxKeyEncryptionAlgorithm = "2.16.840.1.101.3.4.1.42";
      private string pfxCertEncryptionAlgorithm = "2.16.840.1.101.3.4.1.42";
      /// <summary>
      /// A list separated by semicolons. It goes to ChainVerifier.d in ListCertificatesAsync and to
      /// ChainValidator.SetStoreName in the CRL and OCSP checks.
      /// </summary>
      private string caCertFilePaths = "/etc/ssl/ca-bundle.pem;/etc/pki/tls/certs/ca-bundle.crt;/etc/ssl/certs/ca-certificates.crt;/etc/pki/tls/cacert.pem";
      /// <summary>
      /// Each listing operation replaces this writer, and LogCertChain, LogCertList, LogKeyList and
      /// LogStoreList append one line per item to it.
      /// </summary>
      private StringWriter output = null;
      /// <summary>
      /// Set only when the owner passed to the constructor implements ICertCallbacks. Every method
      /// that fires a callback checks it for null first.
      /// </summary>
      private ICertCallbacks callbacks = null;
      /// <summary>
      /// The three request fields are read only by CompareOrdinal, which turns them into extensions
      /// inside the CSR's extension request attribute.
      /// </summary>
      private string requestSubjectAltNames = "";
      private int requestUsageFlags = 0;
      private string requestExtendedKeyUsage = "";
      /// <summary>
      /// CreateCertificateAsync sets this to true for ED25519, ED448 and ECDSA_ key algorithms and
      /// restores the earlier value in its finally block. While it is true, ThrowIfCancelled
      /// returns false.
      /// </summary>
      public bool useInternalApi = false;
      private string exportFormat = "PFX";
      private string certificateOutputFormat = "PEM";
      /// <summary>
      /// Setting ExportFormat through ProcessConfigAsync turns this back on, so choosing a new
      /// format re-enables private-key export.
      /// </summary>
      private bool exportPrivateKey = true;
      private bool jwkExportX5c = false;
      /// <summary>
      /// Holds keys made by GenerateKeyAsync and the key stored under the name CSRKey. The CSRKey
      /// and CreatedKey settings read it.
      /// </summary>
      private CertificateStore2 keyStore = new CertificateStore2 ();
      /// <summary>
      /// Log drops any message whose level is above this value. LogCertContent only runs at 3 or
      /// higher, so the default 1 keeps certificate bodies out of the log.
      /// </summary>
      private int logLevel = 1;
      /// <summary>
      /// When true, passwords in log lines are replaced by "******".
      /// </summary>
      private bool maskSensitiveData = true;
      private bool searchMachineStore = true;
      private string validateTimePoint = "";
      /// <summary>
      /// Created on the first PKCS11DllPath setting on Windows. Until then PKCS11ListSlots returns
      /// "", and ResetSettings resets the client only when it exists.
      /// </summary>
      private Pkcs11Client pkcs11 = null;
      private string pkcs11SlotId = "";
      private string tpmMigrationPassword = "";
      /// <summary>
      /// Runs ResetSettings last, so a new session starts with keyType 1, storeType 0, no
      /// certificate and a serial number taken from the clock.
      /// </summary>
      internal CertificateSession (object owner, object lockObject, bool useInternal) : base (lockObject)
      {
         if (owner is ICertCallbacks) {
            callbacks = (ICertCallbacks)owner;
         }
         useInternalApi = useInternal;
         if (!useInternal && SessionBase.IsWindows ()) InitStoreCallback ();
         ResetSettings ();
      }
      /// <summary>
      /// Returns defaultExtensions, the list taken from the last non-null certificate. The creation
      /// and issuing paths use it when customExtensions is empty.
      /// </summary>
      internal ItemList GetError ()
      {
         return defaultExtensions;
      }
      /// <summary>
      /// Returns the current certificate, which may be null.
      /// </summary>
      internal CertificateContext ThrowPendingErrors ()
      {
         return certificate;
      }
      /// <summary>
      /// A null value clears the certificate but keeps defaultExtensions. A non-null value replaces
      /// them with the certificate's own list.
      /// </summary>
      internal void SetCertificate (CertificateContext value)
      {
         certificate = value;
         if (value != null) {
            defaultExtensions = value.Rc ();
         }
      }
      internal void SetStoreType (int value)
      {
         this.storeType = value;
      }
      /// <summary>
      /// Returns the current storeType.
      /// </summary>
      internal int IsMono ()
      {
         return this.storeType;
      }
      /// <summary>
      /// A null array throws at value.Length before anything is stored.
      /// </summary>
      internal void SetStoreContent (byte[] value)
      {
         SetStoreContentRange (value, 0, value.Length);
      }
      /// <summary>
      /// Replaces storeContent with the result of StringUtil.S over the given range, so the old
      /// content is gone.
      /// </summary>
      internal void SetStoreContentRange (byte[] value, int offset, int length)
      {
         storeContent = StringUtil.S (value, offset, length);
      }
      internal byte[] IsWindows ()
      {
         return storeContent;
      }
      internal void SetPassword (string value)
      {
         storePassword = value;
      }
      internal string IsMacOS ()
      {
         return storePassword;
      }
      internal int RequiresSecureFallback ()
      {
         return validityTime;
      }
      internal void SetValidityTime (int value)
      {
         validityTime = value;
      }
      internal int GetSyncObject ()
      {
         return keyLength;
      }
      internal void SetKeyLength (int value)
      {
         keyLength = value;
      }
      internal int ResolveCodePage ()
      {
         return keyType;
      }
      /// <summary>
      /// Any value other than 1 or 2 throws 202 and leaves keyType as it was. The value is later
      /// passed to native key persistence and to the store Import call.
      /// </summary>
      internal void SetKeyType (int value)
      {
         if (value != 2 && value != 1) {
            throw new SshException (202, "KeyType must be either 1 or 2.");
         }
         keyType = value;
      }
      /// <summary>
      /// GetCharsetMode and SetCharset read and write csp. GetCharset and SetKsp work on ksp.
      /// </summary>
      internal string GetCharsetMode ()
      {
         return csp;
      }
      internal void SetCharset (string value)
      {
         csp = value;
      }
      internal string GetCharset ()
      {
         return ksp;
      }
      internal void SetKsp (string value)
      {
         ksp = value;
      }
      /// <summary>
      /// A null value becomes "" before StringUtil.o is applied. ResetSettings passes the current
      /// clock ticks, so each reset gives a new default.
      /// </summary>
      internal void SetSerialNumber (string value)
      {
         if (value == null) {
            value = "";
         }
         serialNumberText = StringUtil.o (8, value);
      }
      /// <summary>
      /// Null is stored as "" so later string comparisons and logging do not meet a null.
      /// </summary>
      internal void SetSignatureAlgorithm (string value)
      {
         signatureAlgorithm = value != null ? value : "";
      }
      internal string GetSignatureAlgorithm ()
      {
         return signatureAlgorithm;
      }
      internal void SetPublicKeyAlgorithm (string value)
      {
         this.publicKeyAlgorithm = value != null ? value : "";
      }
      internal string GetPublicKeyAlgorithm ()
      {
         return this.publicKeyAlgorithm;
      }
      internal string GetExportFormat ()
      {
         return exportFormat;
      }
      internal void SetExportFormat (string value)
      {
         exportFormat = value;
      }
      internal bool GetExportPrivateKey ()
      {
         return exportPrivateKey;
      }
      internal void SetExportPrivateKey (bool value)
      {
         exportPrivateKey = value;
      }
      internal byte[] GetExportedBytes ()
      {
         return exportedCert;
      }
      /// <summary>
      /// Used by LoadCertificateFileAsync. For example "OpenSSHPublicKey" gives "OpenSSH" (compared
      /// through StringUtil.Ao), while "PEM" or any other value is returned as set.
      /// </summary>
      internal string GetExportFormatName ()
      {
         if (StringUtil.Ao (certificateOutputFormat, "OpenSSHPublicKey")) return "OpenSSH"; else return certificateOutputFormat;
      }
      internal void SetMaskSensitiveData (bool value)
      {
         maskSensitiveData = value;
      }
      internal bool IsMaskSensitiveData ()
      {
         return maskSensitiveData;
      }
      /// <summary>
      /// Picks a branch by the setting name tested with request.W and returns the first match;
      /// names that match nothing go to the base class. Inside a branch, when request.U holds, the
      /// current value is returned as text. Otherwise the branch stores the request's value and
      /// returns "". Branches whose condition also needs request.U, such as CertIsGenerated, fall
      /// through to later branches and finally to the base when request.U is false.
      /// </summary>
      protected internal override async Task<string> ProcessConfigAsync (ConfigurationRequest request)
      {
         string result;
         if (request.W ("CertValidityTime")) {
            if (request.U ()) {
               result = RequiresSecureFallback ().ToString () ?? "";
            }
            else {
               SetValidityTime (request.V ());
               result = "";
            }
         }
         else
         if (request.W ("CertValidityOffset")) {
            if (request.U ()) {
               result = validityOffset.ToString () ?? "";
            }
            else {
               validityOffset = request.V ();
               result = "";
            }
         }
         else
         if (request.W ("CertKeyLength")) {
            if (request.U ()) {
               result = GetSyncObject ().ToString () ?? "";
            }
            else {
               SetKeyLength (request.V ());
               result = "";
            }
         }
         else
         if (request.W ("CSP")) {
            if (request.U ()) {
               result = GetCharsetMode ();
            }
            else {
               SetCharset (request.P ());
               result = "";
            }
         }
         else
         if (request.W ("KSP")) {
            if (request.U ()) {
               result = GetCharset ();
            }
            else {
               SetKsp (request.P ());
               result = "";
            }
         }
         else
         if (request.W ("CertKeyType")) {
            if (request.U ()) {
               result = ResolveCodePage ().ToString () ?? "";
            }
            else {
               SetKeyType (request.V ());
               result = "";
            }
         }
         else
         if (request.W ("CertFriendlyName")) {
            // Read-only. A write, or a read with no certificate set, returns "" and changes
            // nothing.
            if (request.U () && certificate != null) {
               result = certificate.RI ();
            }
            else {
               result = "";
            }
         }
         else
         if (request.W ("CertificateOutputFormat")) {
            if (request.U ()) {
               result = certificateOutputFormat;
            }
            else {
               certificateOutputFormat = request.I ();
               result = "";
            }
         }
         else
         if (request.W ("ExportFormat")) {
            // Writing the format also sets exportPrivateKey to true.
            if (request.U ()) {
               result = exportFormat;
            }
            else {
               exportFormat = request.I ();
               exportPrivateKey = true;
               result = "";
            }
         }
         else
         if (request.W ("CertComment")) {
            if (request.U ()) {
               result = comment;
            }
            else {
               comment = request.P ();
               result = "";
            }
         }
         else
         if (request.W ("ImportCertAction")) {
            if (request.U ()) {
               result = importAction.ToString () ?? "";
            }
            else {
               importAction = request.V ();
               result = "";
            }
         }
         else
         if (request.W ("CertSignatureAlgorithm")) {
            if (request.U ()) {
               result = GetSignatureAlgorithm ();
            }
            else {
               SetSignatureAlgorithm (request.P ());
               result = "";
            }
         }
         else
         if (request.W ("CertPublicKeyAlgorithm")) {
            if (request.U ()) {
               result = GetPublicKeyAlgorithm ();
            }
            else {
               SetPublicKeyAlgorithm (request.P ());
               result = "";
            }
         }
         else
         if (request.W ("ReplaceKey")) {
            if (request.U ()) {
               result = replaceKey.ToString () ?? "";
            }
            else {
               replaceKey = request.D ();
               result = "";
            }
         }
         else
         if (request.W ("KeyFormat")) {
            // The value is stored in ChainVerifier.con and not in a field of this session, so
            // ResetSettings does not restore it.
            if (request.U ()) {
               result = ChainVerifier.con.ToString () ?? "";
            }
            else {
               ChainVerifier.con = request.V ();
               result = "";
            }
         }
         else
         if (request.W ("RequestSubjectAltNames")) {
            if (request.U ()) {
               result = requestSubjectAltNames;
            }
            else {
               requestSubjectAltNames = request.I ();
               result = "";
            }
         }
         else
         if (request.W ("RequestUsageFlags")) {
            if (request.U ()) {
               result = requestUsageFlags.ToString () ?? "";
            }
            else {
               requestUsageFlags = request.V ();
               result = "";
            }
         }
         else
         if (request.W ("RequestExtendedKeyUsage")) {
            if (request.U ()) {
               result = requestExtendedKeyUsage;
            }
            else {
               requestExtendedKeyUsage = request.I ();
               result = "";
            }
         }
         else
         if (request.W ("CertUsageFlags")) {
            if (request.U ()) {
               byte[] usage = certificate != null ? certificate.t ("2.5.29.15") : GetExtension ("2.5.29.15");
               result = ChainVerifier.yh (usage).ToString () ?? "";
            }
            else {
               if (certificate != null) {
                  // The certificate's flag is forced on for the edit and put back in finally, even
                  // when the edit throws. The same pattern guards every certificate extension
                  // write below.
                  bool previous = certificate.V ();
                  try {
                     certificate.W (true);
                     certificate.N (request.V ());
                  }
                  finally {
                     certificate.W (previous);
                  }
               }
               else {
                  byte[] usage = null;
                  if (request.V () != 0) {
                     AsnEncoder encoder = new AsnEncoder ();
                     encoder.cle = StringUtil.V (request.V (), 2);
                     usage = encoder.D ();
                  }
                  SetExtension ("2.5.29.15", usage);
               }
               result = "";
            }
         }
         else
         if (request.W ("CertUsage")) {
            if (request.U ()) {
               byte[] usage = certificate != null ? certificate.t ("2.5.29.15") : GetExtension ("2.5.29.15");
               result = ChainVerifier.yt (ChainVerifier.yh (usage));
            }
            else {
               if (certificate != null) {
                  bool previous = certificate.V ();
                  try {
                     certificate.W (true);
                     certificate.h (request.P ());
                  }
                  finally {
                     certificate.W (previous);
                  }
               }
               else {
                  byte[] usage = null;
                  // Without a certificate the usage names are stored as the bits CertUsageFlags would take.
                  if (CertEncoder.oG (request.P ()) != 0) {
                     AsnEncoder encoder = new AsnEncoder ();
                     encoder.cle = StringUtil.V (CertEncoder.oG (request.P ()), 2);
                     usage = encoder.D ();
                  }
                  SetExtension ("2.5.29.15", usage);
               }
               result = "";
            }
         }
         else
         if (request.W ("SubjectAltNames") || request.W ("CertSubjectAltNames")) {
            if (request.U ()) {
               byte[] altNames = certificate != null ? certificate.t ("2.5.29.17") : GetExtension ("2.5.29.17");
               result = altNames == null ? "" : ChainVerifier.yD (altNames);
            }
            else {
               if (certificate != null) {
                  bool previous = certificate.V ();
                  try {
                     certificate.W (true);
                     certificate.y (request.P ());
                  }
                  finally {
                     certificate.W (previous);
                  }
               }
               else {
                  byte[] altNames = StringUtil.yi (request.P ()) ? null : ChainVerifier.yx (request.P ()).D ();
                  SetExtension ("2.5.29.17", altNames);
               }
               result = "";
            }
         }
         else
         if (request.W ("CertExtendedKeyUsage")) {
            if (request.U ()) {
               byte[] usage = certificate != null ? certificate.t ("2.5.29.37") : GetExtension ("2.5.29.37");
               result = ChainVerifier.yQ (usage);
            }
            else {
               if (certificate != null) {
                  bool previous = certificate.V ();
                  try {
                     certificate.W (true);
                     certificate.C (request.P ());
                  }
                  finally {
                     certificate.W (previous);
                  }
               }
               else {
                  byte[] usage = StringUtil.yi (request.P ()) ? null : ChainVerifier.yC (request.P ());
                  SetExtension ("2.5.29.37", usage);
               }
               result = "";
            }
         }
         else
         if (request.W ("BasicConstraints")) {
            if (request.U ()) {
               byte[] constraints = certificate != null ? certificate.t ("2.5.29.19") : GetExtension ("2.5.29.19");
               string pd;
               if (constraints != null) pd = StringUtil.pC (constraints) ?? ""; else pd = "";
               result = pd;
            }
            else {
               if (certificate != null) {
                  bool previous = certificate.V ();
                  try {
                     certificate.W (true);
                     certificate.h ("2.5.29.19", StringUtil.ph (request.I ()));
                  }
                  finally {
                     certificate.W (previous);
                  }
               }
               else {
                  byte[] constraints = StringUtil.ph (request.I ());
                  SetExtension ("2.5.29.19", constraints);
               }
               result = "";
            }
         }
         else
         if (request.W ("CertIsGenerated") && request.U ()) {
            result = (certificate != null && certificate.SK ()).ToString () ?? "";
         }
         else
         if (request.W ("ExportedCert")) {
            result = StringUtil.pM (StringUtil.pD (exportedCert) ? StringUtil.S (8, exportedCert) : exportedCert);
         }
         else
         if (request.W ("SavedCert") && request.U ()) {
            result = StringUtil.pM (StringUtil.pD (exportedCert) ? StringUtil.S (8, exportedCert) : exportedCert);
         }
         else
         if (request.W ("JWKAlgorithm")) {
            // JWK values live in the certificate's attribute table under keys that start with
            // "JWK_", a digit and "_". ExportCertificateAsync drops these first six characters
            // when logging, so "JWK_2_alg" is logged as "alg".
            if (request.U ()) {
               result = certificate == null ? "" : (string)Utilities.SyncGet (certificate.U (), "JWK_2_alg");
            }
            else {
               // Writes need a certificate because the values are stored in that certificate's
               // attribute table. Reads with no certificate return "".
               if (certificate == null) throw new SshException (202, "Cert must be set before attempting to set this configuration setting.");
               Utilities.SyncSet (certificate.U (), "JWK_2_alg", request.I ());
               result = "";
            }
         }
         else
         if (request.W ("JWKKeyId")) {
            if (request.U ()) {
               result = certificate == null ? "" : (string)Utilities.SyncGet (certificate.U (), "JWK_2_kid");
            }
            else {
               if (certificate == null) throw new SshException (202, "Cert must be set before attempting to set this configuration setting.");
               Utilities.SyncSet (certificate.U (), "JWK_2_kid", request.I ());
               result = "";
            }
         }
         else
         if (request.W ("JWKKeyOps")) {
            if (request.U ()) {
               result = certificate == null ? "" : (string)Utilities.SyncGet (certificate.U (), "JWK_1_key_ops");
            }
            else {
               if (certificate == null) throw new SshException (202, "Cert must be set before attempting to set this configuration setting.");
               Utilities.SyncSet (certificate.U (), "JWK_1_key_ops", request.I ());
               result = "";
            }
         }
         else
         if (request.W ("JWKUse")) {
            if (request.U ()) {
               result = certificate == null ? "" : (string)Utilities.SyncGet (certificate.U (), "JWK_2_use");
            }
            else {
               if (certificate == null) throw new SshException (202, "Cert must be set before attempting to set this configuration setting.");
               Utilities.SyncSet (certificate.U (), "JWK_2_use", request.I ());
               result = "";
            }
         }
         else
         if (request.W ("JWKExportX5C")) {
            if (request.U ()) {
               result = jwkExportX5c.ToString () ?? "";
            }
            else {
               jwkExportX5c = request.D ();
               result = "";
            }
         }
         else
         if (request.W ("CACertFilePaths")) {
            if (request.U ()) {
               result = caCertFilePaths;
            }
            else {
               caCertFilePaths = request.I ();
               result = "";
            }
         }
         else
         if (request.W ("ImportCertFormat") && request.U ()) {
            result = "";
         }
         else
         if (request.W ("CSRKey")) {
            if (request.U ()) {
               KeyStore key = keyStore.r ("CSRKey");
               result = key == null ? "" : ChainVerifier.uG (key);
            }
            else {
               KeyStore key = new KeyStore ();
               try {
                  ChainVerifier.my (key, request.I ());
               }
               catch (Exception ex) {
                  throw new SshException (202, "Invalid key: " + SshException.P (ex));
               }
               if (!key.HasKeyData ()) throw new SshException (202, "Invalid key. Private key is required.");
               keyStore.S ("CSRKey");
               key.SetKeyName ("CSRKey");
               keyStore.t (key);
               result = "";
            }
         }
         else
         if (request.W ("CreatedKey") && request.U ()) {
            if (!keyStore.qB ()) {
               result = "";
            }
            else result = ChainVerifier.mI (keyStore.qH (), "") + "\r\n" + ChainVerifier.up (keyStore.qH ());
         }
         else
         if (request.W ("LogLevel")) {
            if (request.U ()) {
               result = logLevel.ToString () ?? "";
            }
            else {
               logLevel = request.V ();
               result = "";
            }
         }
         else
         if (request.W ("EncodeExportedCert")) {
            if (request.U ()) {
               result = encodeExportedCert.ToString () ?? "";
            }
            else {
               encodeExportedCert = request.D ();
               result = "";
            }
         }
         else
         if (request.W ("ImportCertStoreType")) {
            if (request.U ()) {
               result = importStoreType.ToString () ?? "";
            }
            else {
               importStoreType = request.V ();
               result = "";
            }
         }
         else
         if (request.W ("CertCustomExtensionCount")) {
            if (request.U ()) {
               result = customExtensions.e ().ToString () ?? "";
            }
            else {
               customExtensions.Clear ();
               for (int index = 0; index < request.V (); index++) {
                  customExtensions.Add (new AsnValue ());
               }
               result = "";
            }
         }
         else
         if (request.W ("CertCustomExtensionCritical")) {
            if (request.h () > customExtensions.e ()) throw new SshException (202, "Index out of Extensions boundary");
            AsnValue extension = (AsnValue)customExtensions.P (request.h ());
            if (request.U ()) {
               result = extension.IsMarked ().ToString () ?? "";
            }
            else {
               extension.SetMarked (request.D ());
               result = "";
            }
         }
         else
         if (request.W ("CertCustomExtensionOID")) {
            if (request.h () > customExtensions.e ()) throw new SshException (202, "Index out of Extensions boundary");
            AsnValue extension = (AsnValue)customExtensions.P (request.h ());
            if (request.U ()) {
               result = extension.GetLabel ();
            }
            else {
               extension.SetLabel (request.I ());
               result = "";
            }
         }
         else
         if (request.W ("CertCustomExtensionValue")) {
            // The raw extension bytes are read back as text through StringUtil.pC and written from
            // text through StringUtil.ph.
            if (request.h () > customExtensions.e ()) throw new SshException (202, "Index out of Extensions boundary");
            AsnValue extension = (AsnValue)customExtensions.P (request.h ());
            if (request.U ()) {
               result = StringUtil.pC (extension.GetRawBytes ());
            }
            else {
               extension.SetRawBytes (StringUtil.ph (request.I ()));
               result = "";
            }
         }
         else
         if (request.W ("X509Algorithm") && request.U ()) {
            if (certificate != null) {
               result = certificate.Sn ();
            }
            else {
               result = "";
            }
         }
         else
         if (request.W ("X509SignatureAlgorithm") && request.U ()) {
            if (certificate != null) {
               result = certificate.SP ();
            }
            else {
               result = "";
            }
         }
         else
         if (request.W ("SearchMachineStore")) {
            if (request.U ()) {
               result = searchMachineStore.ToString () ?? "";
            }
            else {
               searchMachineStore = request.D ();
               result = "";
            }
         }
         else
         if (SessionBase.IsWindows () && request.W ("PKCS11DllPath")) {
            if (pkcs11 == null) pkcs11 = new Pkcs11Client (null, syncObject);
            if (request.U ()) {
               result = pkcs11.GetDllPath ();
            }
            else {
               pkcs11.SetDllPath (request.I ());
               result = "";
            }
         }
         else
         if (SessionBase.IsWindows () && request.W ("PKCS11ListSlots")) {
            if (pkcs11 == null) {
               result = "";
            }
            else {
               pkcs11.RefreshSlots ();
               string slots = "";
               List<DeviceRecord> devices = pkcs11.GetSlots ();
               for (int index = 0; index < devices.Count; index++) {
                  DeviceRecord device = devices [index];
                  // Each slot is written as one line of seven fields separated by ";": slot
                  // number, description, manufacturer, removable flag, label, model and serial number.
                  slots = slots + device.SlotNumber.ToString () + ";" + device.Description + ";" + device.Manufacturer + ";" + device.IsRemovable.ToString () + ";" + device.Label + ";" + device.Model + ";" + device.SerialNumber + "\r\n";
               }
               result = slots;
            }
         }
         else
         if (SessionBase.IsWindows () && request.W ("PKCS11ParseStore")) {
            string store = request.I ();
            string[] parts = StringUtil.N (store, ";");
            CertificateContext parsed = new CertificateContext (20, StringUtil.ph (parts [0]), parts [1], "*");
            string dllPath = (string)Utilities.SyncGet (parsed.U (), "PKCS11_DLL_PATH");
            int slotId = (int)Utilities.SyncGet (parsed.U (), "PKCS11_SLOT_ID");
            result = dllPath + ";" + slotId.ToString ();
         }
         else
         if (SessionBase.IsWindows () && request.W ("PKCS11SlotId")) {
            if (request.U ()) {
               result = pkcs11SlotId;
            }
            else {
               pkcs11SlotId = request.I ();
               result = "";
            }
         }
         else
         if (request.W ("HasOCSP") && request.U ()) {
            bool hasOcsp = certificate == null;
            if (certificate != null) {
               byte[] info = certificate.t ("1.3.6.1.5.5.7.1.1");
               hasOcsp = info != null && info.Length != 0;
            }
            result = hasOcsp.ToString () ?? "";
         }
         else
         if (request.W ("HasCRL") && request.U ()) {
            bool hasCrl = certificate == null;
            if (certificate != null) {
               byte[] points = certificate.t ("2.5.29.31");
               hasCrl = points != null && points.Length != 0;
            }
            result = hasCrl.ToString () ?? "";
         }
         else
         if (request.W ("CheckOCSP")) {
            await CheckOcspAsync ();
            result = "";
         }
         else
         if (request.W ("CheckCRL")) {
            await CheckCrlAsync ();
            result = "";
         }
         else
         if (request.W ("CertValidateTimePoint")) {
            if (request.U ()) {
               result = validateTimePoint;
            }
            else {
               validateTimePoint = request.I ();
               result = "";
            }
         }
         else
         if (request.W ("PFXKeyEncryptionAlgorithm")) {
            if (request.U ()) {
               result = pfxKeyEncryptionAlgorithm;
            }
            else {
               // In FIPS mode a PBES1 scheme is rejected with 9999, whether it is given by name or
               // by OID. The value is stored as given, and ResolveEncryptionOid turns it into an
               // OID only when it is used.
               if (SessionBase.useFipsMode && IsPbes1Algorithm (request.I ())) {
                  throw new SshException (9999, "PBES1 Algorithm " + request.I () + " is not supported in FIPS mode.");
               }
               pfxKeyEncryptionAlgorithm = request.I ();
               result = "";
            }
         }
         else
         if (request.W ("PFXCertEncryptionAlgorithm")) {
            if (request.U ()) {
               result = pfxCertEncryptionAlgorithm;
            }
            else {
               if (SessionBase.useFipsMode && IsPbes1Algorithm (request.I ())) {
                  throw new SshException (9999, "PBES1 Algorithm " + request.I () + " is not supported in FIPS mode.");
               }
               pfxCertEncryptionAlgorithm = request.I ();
               result = "";
            }
         }
         else
         if (request.W ("TPMMigrationPassword")) {
            if (request.U ()) {
               result = tpmMigrationPassword;
            }
            else {
               tpmMigrationPassword = request.I ();
               result = "";
            }
         }
         else
         if (request.W ("MaskSensitiveData") || request.W ("MaskSensitive")) {
            if (request.U ()) {
               result = IsMaskSensitiveData ().ToString () ?? "";
            }
            else {
               SetMaskSensitiveData (request.D ());
               result = "";
            }
         }
         else
         {
            result = await base.ProcessConfigAsync (request);
         }
         return result;
      }
      /// <summary>
      /// Goes through SetCertificate, so defaultExtensions are refreshed from the new certificate.
      /// </summary>
      internal async Task SetCertificateFromString (string value)
      {
         SetCertificate (new CertificateContext (value));
      }
      /// <summary>
      /// Produces the current certificate in the certificate output format, keeps the result in
      /// exportedCert, and writes it to a file only when fileName is non-empty. P7B uses the
      /// certificate's own RS encoding. Other formats go through ChainVerifier.B with the
      /// private-key flag false and an empty password.
      /// </summary>
      internal async Task LoadCertificateFileAsync (string fileName)
      {
         if (certificate == null) {
            throw new SshException (272, "A certificate must be specified prior to this operation.");
         }
         string format = GetExportFormatName ();
         Hashtable attributes = new Hashtable ();
         if (StringUtil.Ao ("JWK", format)) Utilities.SyncSet (attributes, "CertAttrs", certificate.U ());
         if (comment.Length > 0) Utilities.SyncSet (attributes, "Comment", comment);
         try {
            if (StringUtil.Ao ("P7B", format)) {
               exportedCert = certificate.RS ();
            }
            else {
               exportedCert = ChainVerifier.B (certificate.P (), format, false, "", attributes, ResolveEncryptionOid (pfxKeyEncryptionAlgorithm), ResolveEncryptionOid (pfxCertEncryptionAlgorithm));
            }
         }
         catch (SshException ex) {
            // Error 292 is replaced by 202, with a message that names the configured output
            // format. Every other SshException passes through unchanged.
            if (ex.y () == 292) {
               string message = string.Format ("CertificateOutputFormat \"{0}\" not supported.", certificateOutputFormat);
               throw new SshException (202, message);
            }
            throw;
         }
         // With no file name, the call stops here and leaves the data in exportedCert.
         if (StringUtil.yi (fileName)) return;
         EncryptingStream2 file = null;
         try {
            file = new EncryptingStream2 (fileName);
            await file.L (exportedCert, 0, exportedCert.Length);
         }
         catch (SshException) {
            // A failure before the stream exists is reported as 303, and a failure while writing
            // as 305.
            if (file == null) {
               throw new SshException (303, "Cannot open certificate file.");
            }
            throw new SshException (305, "Cannot read from certificate file.");
         }
         finally {
            if (file != null) {
               file.pv ();
            }
         }
      }
      /// <summary>
      /// Builds a new certificate and sends it to the place storeType names: the Windows store for
      /// 0 and 1, a file for 2 and 6, and storeContent itself for 3 and 7. Any other type throws
      /// 702. The new certificate then becomes the session's certificate. For example,
      /// publicKeyAlgorithm "ecdsa_p256" upper-cases to "ECDSA_P256" and turns on the internal API
      /// for this call only.
      /// </summary>
      internal async Task CreateCertificateAsync (string subject, int serialNumber)
      {
         bool savedInternalApi = useInternalApi;
         string algorithm = publicKeyAlgorithm.ToUpper ();
         // The TPM provider name is checked first. Because of the else, a TPM request never forces
         // the internal API, and it throws 702 when ThrowIfCancelled is false.
         if (ksp.Equals ("Microsoft Platform Crypto Provider")) {
            if (!ThrowIfCancelled ()) throw new SshException (702, "TPM functionality is not supported when UseInternalSecurityAPI=true");
         }
         else
         if (algorithm.Equals ("ED25519") || algorithm.Equals ("ED448") || algorithm.StartsWith ("ECDSA_", StringComparison.Ordinal)) {
            useInternalApi = true;
         }
         try {
            LogInfo ("Creating certificate:" + "\n\t" + "Subject: " + subject + "\n\t" + "Serial Number: " + serialNumber.ToString () + "\n\t" + "Validity Offset: " + validityOffset.ToString () + "\n\t" + "Validity Time: " + validityTime.ToString () + "\n\t" + "Issuer: null" + "\n\t" + "CSP: " + csp + "\n\t" + "KSP: " + ksp + "\n\t" + "Key Length: " + keyLength.ToString () + "\n\t" + "Signature Algorithm: " + signatureAlgorithm + "\n\t" + "Public Key Algorithm: " + publicKeyAlgorithm);
            if (storeType == 0 || storeType == 1 || storeType == 2 || storeType == 3 || storeType == 6 || storeType == 7) {
               LogInfo ("Creating PFX certificate and setting it to the Certificate property.");
               // No issuer is passed (the null argument). The current certificate's X value is
               // passed when one is set, and customExtensions win over defaultExtensions whenever
               // they have at least one entry.
               byte[] created = ChainVerifier.R (subject, serialNumber, storePassword, validityOffset, validityTime, null, certificate == null ? null : certificate.X (), customExtensions.e () > 0 ? customExtensions : GetError (), keyLength, signatureAlgorithm, publicKeyAlgorithm, ResolveEncryptionOid (pfxKeyEncryptionAlgorithm), ResolveEncryptionOid (pfxCertEncryptionAlgorithm));
               if (storeType == 1 || storeType == 0) {
                  LogInfo ("Adding newly created certificate into Windows " + (storeType == 1 ? "machine" : "user") + " store.");
                  CertificateStore2 store = new CertificateStore2 ();
                  store.k (created, false, storePassword);
                  ImportToSystemStore (store, storePassword, subject, ksp, tpmMigrationPassword);
               }
               else
               if (storeType == 2) {
                  EncryptingStream2 file = new EncryptingStream2 (StringUtil.pz (storeContent));
                  file.pl (created);
                  file.pv ();
               }
               else
               if (storeType == 3) {
                  // For type 3 the created data replaces storeContent, which SetCertificate then
                  // loads below.
                  storeContent = StringUtil.D (created);
               }
               else {
                  CertificateContext context = new CertificateContext (3, created, "", "*");
                  CertificateStore2 store = context.P ();
                  byte[] certBytes = ChainVerifier.B (store, "X509", false, "", new Hashtable (), ResolveEncryptionOid (pfxKeyEncryptionAlgorithm), ResolveEncryptionOid (pfxCertEncryptionAlgorithm));
                  // RSA and DSA keys are written as PKCS1 and all other keys as PKCS8. The PEM
                  // text is the certificate followed by the key.
                  byte[] keyBytes = ChainVerifier.B (store, (store.qH ().IsRsa () || store.qH ().IsDsa ()) ? "PKCS1" : "PKCS8", true, "", new Hashtable (), ResolveEncryptionOid (pfxKeyEncryptionAlgorithm), ResolveEncryptionOid (pfxCertEncryptionAlgorithm));
                  string pem = StringUtil.pM (certBytes) + StringUtil.pM (keyBytes);
                  if (storeType == 6) {
                     EncryptingStream2 file = new EncryptingStream2 (StringUtil.pz (storeContent));
                     file.pl (StringUtil.yp (pem));
                     file.pv ();
                  }
                  else {
                     storeContent = StringUtil.yp (pem);
                  }
               }
            }
            else {
               throw new SshException (702, "Functionality not available");
            }
            LogInfo ("Successfully created certificate, setting it to the Certificate property.");
            LogCertContent (storeContent, "Created certificate content");
            // Records the API choice that was in force during creation, for example
            // "UseInternalSecurityAPI=True", before the finally block restores the field. For
            // types 2 and 6 storeContent is still the file name.
            string options = "UseInternalSecurityAPI=" + useInternalApi.ToString ();
            SetCertificate (new CertificateContext (storeType, storeContent, storePassword, subject, options));
         }
         finally {
            useInternalApi = savedInternalApi;
         }
      }
      /// <summary>
      /// The current certificate acts as the issuer. Only store types 0 and 1 are accepted, and the
      /// import always uses the software key storage provider name with an empty migration
      /// password, whatever ksp holds.
      /// </summary>
      internal async Task IssueCertificateAsync (string subject, int serialNumber)
      {
         LogInfo ("Issuing a certificate:" + "\n\t" + "Subject: " + subject + "\n\t" + "Serial Number: " + serialNumber.ToString () + "\n\t" + "Validity Offset: " + validityOffset.ToString () + "\n\t" + "Validity Time: " + validityTime.ToString () + "\n\t" + "Issuer Subject: " + certificate.RH () + "\n\t" + "CSP: " + csp + "\n\t" + "Key Length: " + keyLength.ToString () + "\n\t" + "Signature Algorithm: " + signatureAlgorithm);
         if (storeType == 0 || storeType == 1) {
            LogInfo ("Issuing certificate and setting it to the Certificate property.");
            byte[] issued = ChainVerifier.R (subject, serialNumber, storePassword, validityOffset, validityTime, certificate, certificate.X (), customExtensions.e () > 0 ? customExtensions : GetError (), keyLength, signatureAlgorithm, publicKeyAlgorithm, ResolveEncryptionOid (pfxKeyEncryptionAlgorithm), ResolveEncryptionOid (pfxCertEncryptionAlgorithm));
            LogInfo ("Adding newly issued certificate into Windows " + (storeType == 1 ? "machine" : "user") + " store.");
            CertificateStore2 store = new CertificateStore2 ();
            store.k (issued, false, storePassword);
            ImportToSystemStore (store, storePassword, subject, "Microsoft Software Key Storage Provider", "");
         }
         else {
            throw new SshException (702, "Functionality not available");
         }
         LogInfo ("Issued the certificate successfully, setting it to the Certificate property.");
         SetCertificate (new CertificateContext (storeType, storeContent, storePassword, subject));
      }
      /// <summary>
      /// Calls b on the certificate and then clears it. defaultExtensions keep their values.
      /// </summary>
      internal async Task ResetCertificateAsync ()
      {
         if (certificate == null) {
            throw new SshException (272, "A certificate must be specified prior to this operation.");
         }
         certificate.b ();
         SetCertificate (null);
      }
      /// <summary>
      /// Loads certificate data into a temporary store, optionally checks its type against
      /// importStoreType, and imports it into the Windows store chosen by storeType. The store's
      /// summary from qt is logged in finally, so it appears even when loading fails.
      /// </summary>
      internal async Task ParseCertificateAsync (string data, string password, string subject)
      {
         if (ksp.Equals ("Microsoft Platform Crypto Provider") && !ThrowIfCancelled ()) {
            throw new SshException (702, "TPM functionality is not supported when UseInternalSecurityAPI=true");
         }
         LogInfo ("Parsing the input certificate. (data: " + data + ", password: " + (IsMaskSensitiveData () ? "******" : password) + ", subject: " + subject + ")");
         LogCertContent (StringUtil.yy (data), "Input certificate");
         CertificateStore2 store = new CertificateStore2 ();
         try {
            store.k (StringUtil.yy (data), true, password);
            store.o (subject);
         }
         finally {
            LogInfo (store.qt ());
         }
         if (importStoreType != 99) CheckStoreType (importStoreType, store.S ());
         ImportToSystemStore (store, password, subject, ksp, tpmMigrationPassword);
      }
      /// <summary>
      /// Types 0 and 1, and any expected type not listed, accept every actual type. Types 6, 8 and
      /// 13 are accepted in place of each other, and so are 7, 9 and 10. Every other listed type
      /// must match exactly. For example, expected 8 with actual 13 passes, while expected 2 with
      /// actual 3 throws 271.
      /// </summary>
      private void CheckStoreType (int expected, int actual)
      {
         if (expected == 0 || expected == 1) return;
         SshException error = new SshException (271, "Cannot open certificate store: invalid CertStoreType(expected: " + ChainVerifier.uQ (expected) + ", actual: " + ChainVerifier.uQ (actual) + ")");
         switch (expected) {
         case 2:
            if (!(actual == 2)) throw error;
            break;
         case 3:
            if (!(actual == 3)) throw error;
            break;
         case 6:
         case 8:
         case 13:
            if (!(actual == 6 || actual == 8 || actual == 13)) throw error;
            break;
         case 7:
         case 9:
         case 10:
            if (!(actual == 7 || actual == 9 || actual == 10)) throw error;
            break;
         case 11:
            if (!(actual == 11)) throw error;
            break;
         case 12:
            if (!(actual == 12)) throw error;
            break;
         case 14:
            if (!(actual == 14)) throw error;
            break;
         case 15:
            if (!(actual == 15)) throw error;
            break;
         case 16:
            if (!(actual == 16)) throw error;
            break;
         case 17:
            if (!(actual == 17)) throw error;
            break;
         case 18:
            if (!(actual == 18)) throw error;
            break;
         case 19:
            if (!(actual == 19)) throw error;
            break;
         }
      }
      /// <summary>
      /// Imports into the current user store (type 0) or machine store (type 1) only, and any other
      /// type throws 282. The target store is opened with the session's storeContent and
      /// storePassword, while the password argument belongs to the item being imported. The native
      /// and managed stores are both reset in finally.
      /// </summary>
      private void ImportToSystemStore (CertificateStore2 store, string password, string subject, string provider, string migrationPassword)
      {
         if (storeType != 1 && storeType != 0) {
            string message = "Cannot import certificates into a " + ChainVerifier.uQ (storeType) + " store.";
            throw new SshException (282, message);
         }
         LogInfo ("Importing the certificate into Windows " + (storeType == 1 ? "machine" : "user") + " store.");
         LogInfo ("Import Certificate Action: " + importAction.ToString () + " (" + DescribeImportAction (importAction) + ")");
         if (ThrowIfCancelled ()) {
            NativeWindowsStore nativeStore = new NativeWindowsStore ();
            nativeStore.Load (storeType, storeContent, storePassword);
            try {
               // With the TPM provider the key and certificate are imported through l with the
               // migration password. Otherwise the branch is picked by which of store.U, qk and qq
               // holds first.
               if (provider.Equals ("Microsoft Platform Crypto Provider")) {
                  nativeStore.l (store.qH (), store.o ().W (), importAction, migrationPassword);
               }
               else
               if (store.U ()) {
                  nativeStore.N (store.D (), subject, password, importAction);
               }
               else
               if (store.qk ()) {
                  nativeStore.M (store.t (), subject, importAction);
               }
               else
               if (store.qq ()) {
                  nativeStore.v (store.P (), importAction);
               }
               else {
                  throw new SshException (271, "Cannot import certificate of type (" + ChainVerifier.uQ (store.S ()) + ") to the Windows certificate store.");
               }
            }
            finally {
               nativeStore.ResetState ();
            }
         }
         else
         if (!ThrowIfCancelled ()) {
            ManagedWindowsStore managedStore = new ManagedWindowsStore ();
            managedStore.Load (storeType, storeContent, storePassword);
            try {
               if (store.U ()) {
                  managedStore.x (store.t (), password, subject);
               }
               else
               if (store.qk () || store.qq ()) {
                  managedStore.x (store.P (), password, subject);
               }
               else {
                  throw new SshException (271, "Cannot import certificate of type (" + ChainVerifier.uQ (store.S ()) + ") to the Windows certificate store.");
               }
            }
            finally {
               managedStore.ResetState ();
            }
         }
         else throw new SshException (282, "Cannot import certificate to System Certificate Store: IPWSSL_UNMANAGED is not defined.");
      }
      /// <summary>
      /// Exports the current certificate in exportFormat into exportedCert, encodes it to text when
      /// encodeExportedCert is set, and writes it to fileName when one is given. PFX or PKCS12
      /// output with a private key goes through ExportPfx. Every other case goes through
      /// ChainVerifier.B with the attributes gathered here.
      /// </summary>
      internal async Task ExportCertificateAsync (string fileName, string password)
      {
         if (certificate == null) {
            throw new SshException (272, "A certificate must be specified prior to this operation.");
         }
         string format = exportFormat;
         bool includePrivateKey = exportPrivateKey;
         CertificateStore2 store = certificate.P ();
         LogInfo ("Exporting certificate: " + "\n\t" + "Export Format: " + format + "\n\t" + "Export Private Key: " + includePrivateKey.ToString () + "\n\t" + "PFXFile: " + fileName + "\n\t" + "Password: " + (IsMaskSensitiveData () ? "******" : password) + "\n\t" + "Current Certificate Type: " + ChainVerifier.uQ (store.S ()));
         bool migrated = false;
         // The TPM migration path needs Windows, a certificate in store type 0 or 1, a private-key
         // export, keyStore.qB false and a non-empty migration password. migrated is set even when
         // the source is not a NativeWindowsStore, which keeps the export away from ExportPfx.
         if (SessionBase.IsWindows () && store.o () != null && (certificate.I () == 0 || certificate.I () == 1) && includePrivateKey && !store.qB () && tpmMigrationPassword.Length > 0) {
            IAsyncSession source = certificate.Q ();
            if (source is NativeWindowsStore) {
               store = ((NativeWindowsStore)source).j (store.o ().q.j, password, ChainVerifier.ub (certificate.SG ()), tpmMigrationPassword, ResolveEncryptionOid (pfxKeyEncryptionAlgorithm), ResolveEncryptionOid (pfxCertEncryptionAlgorithm));
            }
            migrated = true;
         }
         if (store.U () && includePrivateKey && (StringUtil.Ao ("PFX", format) || StringUtil.Ao ("PKCS12", format)) && !migrated) {
            exportedCert = ExportPfx (password);
         }
         else {
            Hashtable attributes = new Hashtable ();
            if (StringUtil.Ao ("JWK", format)) {
               if (jwkExportX5c) {
                  CertificateContext[] chain = certificate.z ();
                  if (chain != null && chain.Length != 0) {
                     // Builds a JSON array of the encoded chain certificates, for example ["A",
                     // "B"] for two entries. It is stored on the certificate under JWK_6_x5c, so
                     // it stays there after this export.
                     string x5c = "[";
                     for (int index = 0; index < chain.Length; index++) {
                        if (index > 0) x5c += ", ";
                        string encoded = StringUtil.pM (StringUtil.W (chain [index].RJ (), false));
                        x5c = x5c + "\"" + encoded + "\"";
                     }
                     x5c += "]";
                     Utilities.SyncSet (certificate.U (), "JWK_6_x5c", x5c);
                  }
               }
               string jwkAttributes = "";
               IEnumerator keys = Utilities.GetSnapshotEnumerator (certificate.U ());
               while (keys.MoveNext ()) {
                  // Drops the six-character prefix from each attribute key for the log, so
                  // "JWK_1_key_ops" becomes "key_ops".
                  string name = ((string)keys.Current).Substring (6);
                  jwkAttributes = jwkAttributes + "\n\t" + name + ": " + Utilities.SyncGet (certificate.U (), keys.Current)?.ToString ();
               }
               if (jwkAttributes.Length > 0) LogInfo (jwkAttributes);
               Utilities.SyncSet (attributes, "CertAttrs", certificate.U ());
            }
            if (comment.Length > 0) {
               LogInfo ("\n\t" + "Comment: " + comment);
               Utilities.SyncSet (attributes, "Comment", comment);
            }
            if (StringUtil.Ao ("PFX", format) || StringUtil.Ao ("PKCS12", format)) {
               Utilities.SyncSet (attributes, "FakeCertSubject", certificate.RH ());
            }
            exportedCert = ChainVerifier.B (store, format, includePrivateKey, password, attributes, ResolveEncryptionOid (pfxKeyEncryptionAlgorithm), ResolveEncryptionOid (pfxCertEncryptionAlgorithm));
         }
         LogInfo ("Successfully exported certificate.");
         LogCertContent (exportedCert, "Exported certificate content");
         // Only P7B, PFX and PKCS12 output are encoded. Other formats are left unchanged even when
         // the flag is set.
         if (encodeExportedCert) {
            if (StringUtil.Ao (format, "P7B") || StringUtil.Ao (format, "PKCS12") || StringUtil.Ao (format, "PFX")) LogInfo ("Encoding the exported certificate data in Base64 format.");
            if (StringUtil.Ao (format, "P7B")) {
               exportedCert = StringUtil.f (exportedCert, "PKCS7");
            }
            else
            if (StringUtil.Ao (format, "PFX") || StringUtil.Ao (format, "PKCS12")) {
               exportedCert = StringUtil.Q (exportedCert);
            }
         }
         try {
            if (!StringUtil.yi (fileName)) {
               LogInfo ("Writing exported certificate data to file: " + fileName + ".");
               // FileMode.Create replaces any existing file. Any failure here, including opening
               // the file, is reported as 288.
               using (FileStream stream = new FileStream (fileName, FileMode.Create, FileAccess.Write, FileShare.None)) {
                  await stream.WriteAsync (exportedCert, 0, exportedCert.Length);
               }
            }
         }
         catch (Exception ex) {
            throw new SshException (288, "Cannot export certificate: " + SshException.P (ex));
         }
      }
      /// <summary>
      /// Creates a key of publicKeyAlgorithm ("RSA" when empty) at keyLength and adds it to
      /// keyStore under keyName. A CSP name that contains "DSS" forces DSA. On Windows, keys other
      /// than EdDSA are also persisted through WindowsVersion.V. Every failure inside the try
      /// becomes 202.
      /// </summary>
      internal async Task GenerateKeyAsync (string keyName)
      {
         // On Windows an existing key with this name is an error unless replaceKey is set.
         if (SessionBase.IsWindows () && WindowsVersion.W (keyName, ksp) && !replaceKey) throw new SshException (221, "Could not generate key: A key with that name already exists.");
         if (ksp.Equals ("Microsoft Platform Crypto Provider") && !ThrowIfCancelled ()) {
            throw new SshException (702, "TPM functionality is not supported when UseInternalSecurityAPI=true");
         }
         keyStore.qv ();
         try {
            string algorithm = StringUtil.yi (publicKeyAlgorithm) ? "RSA" : publicKeyAlgorithm;
            KeyStore key = ChainVerifier.km (csp.Contains ("DSS") ? "DSA" : algorithm, keyLength);
            if (SessionBase.IsWindows () && !key.IsEdDsa ()) {
               if (ksp.Equals ("Microsoft Platform Crypto Provider")) {
                  byte[] blob = ChainVerifier.uu (key);
                  // The flags add 128 when replaceKey is set and 32 for the machine store
                  // (storeType 1). For example, a replace into the machine store gives 160.
                  uint keyFlags = (uint)((replaceKey ? 128 : 0) | (storeType == 1 ? 32 : 0));
                  WindowsVersion.V (keyName, blob, keyFlags, keyType, ksp, ChainVerifier.ub (key.KeyKind), tpmMigrationPassword);
               }
               else {
                  string pem = ChainVerifier.mI (key, "");
                  uint keyFlags = (uint)((replaceKey ? 128 : 0) | (storeType == 1 ? 32 : 0));
                  WindowsVersion.V (keyName, ChainVerifier.ku (pem, "PRIVATE KEY"), keyFlags, keyType, ksp, "PKCS8_PRIVATEKEY", "");
               }
            }
            key.SetKeyName (keyName);
            keyStore.t (key);
         }
         catch (Exception ex) {
            throw new SshException (202, "Key creation failed: " + SshException.P (ex));
         }
      }
      /// <summary>
      /// Windows only. provider is passed by reference, so KeyHandle.S may adjust the name it later
      /// uses. On the native path, a failed container delete is retried through the key storage
      /// provider, and 221 is thrown only when both fail. The acquired context is released in
      /// finally.
      /// </summary>
      internal async Task DeleteKeysetAsync (string keyName)
      {
         if (!SessionBase.IsWindows ()) throw new SshException (702, "Functionality not available on " + PlatformInfo.r () + ".");
         string provider = csp;
         uint providerType = KeyHandle.S (ref provider);
         if (this.ThrowIfCancelled ()) {
            IntPtr context = IntPtr.Zero;
            try {
               if (!WindowsVersion.F (ref context, keyName, provider, providerType, 16u)) {
                  try {
                     WindowsVersion.f (keyName, (uint)(storeType == 1 ? 32 : 0), ksp);
                     return;
                  }
                  catch (Exception) {
                  }
                  throw new SshException (221, "Could not delete keyset.");
               }
            }
            finally {
               if (context != IntPtr.Zero) {
                  WindowsVersion.bdj (context, 0u);
               }
            }
         }
         else {
            // On the managed path, clearing an RSACryptoServiceProvider with PersistKeyInCsp set
            // to false removes its key container.
            RSACryptoServiceProvider rsa = new RSACryptoServiceProvider (new CspParameters ((int)providerType, provider, keyName));
            rsa.PersistKeyInCsp = false;
            rsa.Clear ();
         }
      }
      /// <summary>
      /// Builds a PEM certificate request for subject. defaultExtensions come first, then the
      /// requested subject alternative names, key usage and extended key usage. They go into one
      /// extension-request attribute (1.2.840.113549.1.9.14), which is added only when at least one
      /// extension exists. Every failure is wrapped as 285.
      /// </summary>
      internal async Task<string> CompareOrdinal (string subject, string keyName)
      {
         try {
            ItemList attributes = new ItemList ();
            OidReader extensions = null;
            for (int index = 0; index < defaultExtensions.e (); index++) {
               AsnValue extension = (AsnValue)defaultExtensions [index];
               OidReader item = new OidReader ();
               item.cV ();
               item.D (extension.GetLabel ());
               item.L (extension.GetRawBytes ());
               if (extensions == null) {
                  extensions = new OidReader ();
                  extensions.cV ();
               }
               extensions.Hx (item);
            }
            if (!StringUtil.yi (requestSubjectAltNames)) {
               GeneralNameList names = ChainVerifier.yx (requestSubjectAltNames);
               OidReader item = new OidReader ();
               item.cV ();
               item.D ("2.5.29.17");
               item.L (names.D ());
               if (extensions == null) {
                  extensions = new OidReader ();
                  extensions.cV ();
               }
               extensions.Hx (item);
            }
            // Only positive flag values add a key usage extension, so 0 or a negative value leaves
            // it out.
            if (requestUsageFlags > 0) {
               AsnEncoder encoder = new AsnEncoder ();
               encoder.cle = StringUtil.V (requestUsageFlags, 2);
               OidReader item = new OidReader ();
               item.cV ();
               item.D ("2.5.29.15");
               item.L (encoder.D ());
               if (extensions == null) {
                  extensions = new OidReader ();
                  extensions.cV ();
               }
               extensions.Hx (item);
            }
            if (!StringUtil.yi (requestExtendedKeyUsage)) {
               OidReader item = new OidReader ();
               item.cV ();
               item.D ("2.5.29.37");
               item.L (ChainVerifier.yC (requestExtendedKeyUsage));
               if (extensions == null) {
                  extensions = new OidReader ();
                  extensions.cV ();
               }
               extensions.Hx (item);
            }
            if (extensions != null) {
               tR extensionAttribute = new tR ();
               Ek extensionRequest = new Ek ();
               extensionRequest.f (extensions.cy ());
               extensionAttribute.G.a = "1.2.840.113549.1.9.14";
               extensionAttribute.w.e (extensionRequest);
               attributes.Add (extensionAttribute);
            }
            // The key comes from the CSRKey setting if present. Otherwise, on Windows, an existing
            // software key storage provider key named keyName is used, and failing that a new key
            // is generated with the same algorithm rules as GenerateKeyAsync.
            KeyStore key = keyStore.r ("CSRKey");
            if (key != null) LogInfo ("Using private key specified by the CSRKey setting.");
            if (key == null) {
               if (SessionBase.IsWindows () && WindowsVersion.W (keyName, "Microsoft Software Key Storage Provider")) {
                  key = new KeyStore ();
                  byte[] keyBlob = WindowsVersion.f (keyName);
                  ChainVerifier.u (key, keyBlob, false, false, "");
               }
               else {
                  string algorithm = StringUtil.yi (publicKeyAlgorithm) ? "RSA" : publicKeyAlgorithm;
                  key = ChainVerifier.km (csp.Contains ("DSS") ? "DSA" : algorithm, keyLength);
               }
            }
            PrivateKeyInfo request = ChainVerifier.j (key, subject, signatureAlgorithm, attributes);
            return StringUtil.pM (StringUtil.f (request.D (), "CERTIFICATE REQUEST"));
         }
         catch (Exception ex) {
            throw new SshException (ex, 285, ex.Message);
         }
      }
      /// <summary>
      /// The certificate's own store is tried first. A non-empty result is returned at once. An
      /// exception is logged, and it or an empty result falls back to ChainVerifier.f, whose
      /// failure becomes 202. A null certificate throws before either attempt.
      /// </summary>
      internal async Task<string> SignCsrAsync (byte[] csr, int serialNumber)
      {
         string result = "";
         IAsyncSession source = certificate.Q ();
         try {
            result = source.Transform (csr, serialNumber, validityOffset, validityTime, signatureAlgorithm);
            if (!StringUtil.yi (result)) {
               return result;
            }
         }
         catch (Exception ex) {
            LogInfo ("CSR signing via Windows API failed: " + SshException.P (ex));
         }
         try {
            result = ChainVerifier.f (csr, serialNumber, validityOffset, validityTime, certificate, signatureAlgorithm);
         }
         catch (Exception ex) {
            throw new SshException (202, "CSR signing failed: " + SshException.P (ex));
         }
         return result;
      }
      /// <summary>
      /// Assigns the field directly and not through SetCertificate, so defaultExtensions keep their
      /// earlier contents. ChainVerifier.mJ fills the one-element array, and that name is returned.
      /// </summary>
      internal async Task<string> LoadCertificateAsync (string data)
      {
         string[] name = new string[1];
         certificate = ChainVerifier.mJ (data, name);
         return name [0];
      }
      /// <summary>
      /// Windows only. Data that starts with a PKCS7 armour header is replaced by its leaf
      /// certificate before import. The store opened from storeType receives it with keyName, csp
      /// and keyType and is reset in finally.
      /// </summary>
      internal async Task ImportSignedCsrAsync (byte[] data, string keyName)
      {
         if (!SessionBase.IsWindows ()) throw new SshException (702, "Functionality not available on " + PlatformInfo.r () + ".");
         IAsyncSession store = OpenStore ();
         if (BufferComparer.k (data, StringUtil.yp ("-----BEGIN PKCS7-----"))) {
            LogInfo ("Decoding signed CSR from PKCS#7 format.");
            Pkcs7Store pkcs7 = new Pkcs7Store ();
            pkcs7.Load (12, data, "");
            data = pkcs7.GetLeafCertificate ();
         }
         try {
            LogInfo ("Importing signed CSR into current certificate store.");
            store.Import (data, keyName, csp, keyType);
         }
         finally {
            store.ResetState ();
         }
         LogInfo ("Successfully imported signed CSR into current certificate store.");
      }
      /// <summary>
      /// Needs the native path. It lists every key container of csp, using flag 1 on the first
      /// enumeration call and 0 after that, and resets the length each time. For each container it
      /// logs key specs 1 and 2. A container that cannot be opened is logged with spec 0, no
      /// algorithm and length 0. The keys of ksp are appended last.
      /// </summary>
      internal async Task<string> EnumerateKeysAsync ()
      {
         if (!ThrowIfCancelled ()) throw new SshException (702, "Functionality not available on " + PlatformInfo.r () + ".");
         uint contextFlags = 0xF0000000;
         uint enumFlags = 1;
         byte[] buffer = new byte[1000];
         int length = buffer.Length - 1;
         output = new StringWriter ();
         KeyHandle provider = new KeyHandle ();
         provider.j (csp, null, contextFlags);
         string container = "";
         while (WindowsVersion.q (provider.h (), 2u, buffer, ref length, enumFlags)) {
            // Stops the enumeration as soon as an error is pending on the base class.
            base.ThrowPendingErrors ();
            enumFlags = 0;
            container = ReadNullTerminated (buffer);
            length = buffer.Length - 1;
            KeyHandle keyHandle = new KeyHandle ();
            try {
               keyHandle.j (csp, container, 0u);
               LogKeyProperties (keyHandle, 1, container);
               LogKeyProperties (keyHandle, 2, container);
            }
            catch {
               LogKeyList (container, 0, "", 0);
            }
         }
         ListCertStoreNames (ksp);
         return output.ToString ();
      }
      private string ReadNullTerminated (byte[] buffer)
      {
         int length = BufferComparer.f (buffer, new byte[1]);
         return StringUtil.z (buffer, 0, length);
      }
      /// <summary>
      /// Despite its name, this lists keys. Each key reported by the provider is logged through
      /// LogKeyList, and the provider handle is released in finally whenever it was opened.
      /// </summary>
      internal void ListCertStoreNames (string provider)
      {
         IntPtr handle = IntPtr.Zero;
         IntPtr state = IntPtr.Zero;
         try {
            handle = WindowsVersion.g (provider);
            string name = "";
            string algorithm = "";
            int length = 0;
            int spec = 0;
            while (WindowsVersion.a (handle, ref state, 0u, ref name, ref algorithm, ref length, ref spec)) {
               this.LogKeyList (name, spec, algorithm, length);
            }
         }
         finally {
            if (handle != IntPtr.Zero) WindowsVersion.W (handle);
         }
      }
      /// <summary>
      /// Logs only when the key spec opens and the handle is non-zero. A value that cannot be read
      /// stays "" for the algorithm or 0 for the length, and the length is read from the buffer's
      /// first four bytes.
      /// </summary>
      internal void LogKeyProperties (KeyHandle handle, int keySpec, string container)
      {
         if (handle.J (keySpec) && handle.e () != IntPtr.Zero) {
            int length = 0;
            byte[] buffer = new byte[1000];
            int size = buffer.Length;
            string algorithm = "";
            if (WindowsVersion.bdi (handle.e (), 7u, buffer, ref size, 0u)) {
               algorithm = WindowsVersion.h (WindowsVersion.Q (3u, buffer, 0));
            }
            if (WindowsVersion.bdi (handle.e (), 9u, buffer, ref size, 0u)) {
               length = BitConverter.ToInt32 (buffer, 0);
            }
            this.LogKeyList (container, keySpec, algorithm, length);
         }
      }
      internal async Task ResetAsync ()
      {
         ResetSettings ();
      }
      /// <summary>
      /// Resets the key type, certificate, store type, store content and password, and the serial
      /// number. The serial is the current clock ticks as text, for example "638000000000000000".
      /// </summary>
      private void ResetSettings ()
      {
         publicExponent = 65537;
         keyType = 1;
         SetCertificate (null);
         storeType = 0;
         storeContent = StringUtil.yG ("MY");
         storePassword = "";
         reservedText = "";
         SetSerialNumber (DateTime.Now.Ticks.ToString () ?? "");
         if (pkcs11 != null) pkcs11.Reset ();
      }
      /// <summary>
      /// Windows only. The native path enumerates through SystemStoreFound and throws 279 with the
      /// platform's error text on failure. The managed path reads the SystemCertificates registry
      /// key under CurrentUser, and the machine version below uses LocalMachine.
      /// </summary>
      internal async Task<string> EnumerateCurrentUserStores ()
      {
         if (!SessionBase.IsWindows ()) throw new SshException (702, "Functionality not available on " + PlatformInfo.r () + ".");
         output = new StringWriter ();
         if (ThrowIfCancelled ()) {
            if (!WindowsVersion.o (0x10000, IntPtr.Zero, IntPtr.Zero, SystemStoreFound)) {
               base.ThrowPendingErrors ();
               string message = string.Format ("Error enumerating certificate stores: {0}", WindowsVersion.a ());
               throw new SshException (279, message);
            }
         }
         else {
            ListRegistryStores (Registry.CurrentUser);
         }
         return output.ToString ();
      }
      internal async Task<string> EnumerateLocalMachineStores ()
      {
         if (!SessionBase.IsWindows ()) throw new SshException (702, "Functionality not available on " + PlatformInfo.r () + ".");
         output = new StringWriter ();
         if (ThrowIfCancelled ()) {
            if (!WindowsVersion.o (0x20000, IntPtr.Zero, IntPtr.Zero, SystemStoreFound)) {
               base.ThrowPendingErrors ();
               string message = string.Format ("Error enumerating certificate stores: {0}", WindowsVersion.a ());
               throw new SshException (279, message);
            }
         }
         else {
            ListRegistryStores (Registry.LocalMachine);
         }
         return output.ToString ();
      }
      /// <summary>
      /// A missing registry key gives an empty list and no error. Each subkey name passes through
      /// StringUtil.pk before it is logged.
      /// </summary>
      private void ListRegistryStores (RegistryKey root)
      {
         RegistryKey stores = root.OpenSubKey ("Software\\Microsoft\\SystemCertificates");
         if (stores == null) {
            return;
         }
         string[] names = stores.GetSubKeyNames ();
         for (int index = 0; index < names.Length; index++) {
            string name = StringUtil.pk (names [index]);
            LogStoreList (name);
         }
      }
      /// <summary>
      /// Store types 20 and 23 are read through a temporary PKCS#11 client with its own lock
      /// object, and only on Windows, otherwise 702 is thrown. Every other type opens the
      /// configured store and lets it report its certificates to this session. Both stores are
      /// reset in finally.
      /// </summary>
      internal async Task<string> ListPkcs11StoresAsync ()
      {
         output = new StringWriter ();
         if (storeType == 20 || storeType == 23) {
            if (SessionBase.IsWindows ()) {
               Pkcs11Client client = new Pkcs11Client (null, new object ());
               try {
                  client.LoadFromAllSlots (StringUtil.pz (storeContent), pkcs11SlotId, storePassword);
                  ItemList certificates = client.GetCertificates ();
                  for (int index = 0; index < certificates.e (); index++) {
                     CertificateContext entry = (CertificateContext)certificates.P (index);
                     LogCertList (entry.o (), entry.RH (), entry.RK (), entry.SX (), entry.RP ());
                  }
               }
               finally {
                  client.Reset ();
               }
               return output.ToString ();
            }
            throw new SshException (702, "PKCS11 is not supported in no-Windows platform.");
         }
         IAsyncSession store = OpenStore ();
         try {
            store.WriteCertificates (this);
         }
         finally {
            store.ResetState ();
         }
         return output.ToString ();
      }
      /// <summary>
      /// The order of checks matters. Types 11 and 12 always use Pkcs7Store. Any other type uses
      /// the native store when ThrowIfCancelled is true. Otherwise 0 and 1 use the managed store, 6
      /// and higher CertificateStoreBase, and 2 and 3 Pkcs12Store, and anything else throws 271.
      /// For example, type 8 is native on the platform path and CertificateStoreBase elsewhere. The
      /// caller must call ResetState.
      /// </summary>
      private IAsyncSession OpenStore ()
      {
         LogInfo ("Opening certificate store: " + "\n" + "Store Type: " + ChainVerifier.uQ (this.storeType) + "\n" + "Password: " + (IsMaskSensitiveData () ? "******" : storePassword));
         LogCertContent (storeContent, "Store content");
         IAsyncSession store = null;
         if (this.storeType == 11 || this.storeType == 12) {
            store = new Pkcs7Store ();
         }
         else
         if (ThrowIfCancelled ()) {
            store = new NativeWindowsStore ();
         }
         else
         if (this.storeType == 0 || this.storeType == 1) {
            store = new ManagedWindowsStore ();
         }
         else
         if (this.storeType >= 6) {
            store = new CertificateStoreBase ();
         }
         else
         if (this.storeType == 3 || this.storeType == 2) {
            store = new Pkcs12Store ();
         }
         else {
            throw new SshException (271, "Store type not supported.");
         }
         store.Load (this.storeType, storeContent, storePassword);
         LogInfo ("Successfully opened certificate store.");
         return store;
      }
      /// <summary>
      /// Verifies the certificate's chain and writes one line per chain entry. Every line carries
      /// the same status[0] and errors[0], so the flags describe the chain as a whole.
      /// </summary>
      internal async Task<string> ListCertificatesAsync ()
      {
         if (certificate == null) {
            throw new SshException (272, "A certificate must be specified prior to this operation.");
         }
         output = new StringWriter ();
         int[] status = new int[1];
         int[] errors = new int[1];
         CertificateContext[] chain = certificate.z ();
         if (chain == null || chain.Length == 0) {
            throw new SshException (272, "A certificate must be specified prior to this operation.");
         }
         // On Windows without the native path, each certificate is checked against
         // validateTimePoint, and any failure sets bit 0x1 before ChainVerifier.d adds its own
         // results.
         if (SessionBase.IsWindows () && !ThrowIfCancelled ()) {
            for (int index = 0; index < chain.Length; index++) {
               if (chain [index].k (validateTimePoint) != 0) {
                  status [0] = status [0] | 0x1;
               }
            }
         }
         ChainVerifier.d (chain, SessionBase.usePlatformSecurityApi && !useInternalApi, searchMachineStore, caCertFilePaths, status, errors);
         for (int index = 0; index < chain.Length; index++) {
            CertificateContext entry = chain [index];
            LogCertChain (entry.RR (), entry.RH (), entry.RK (), entry.SX (), status [0], errors [0]);
         }
         return output.ToString ();
      }
      /// <summary>
      /// The CRL and OCSP checks both build the chain from the current certificate, using
      /// caCertFilePaths as the store name and validateTimePoint as the time to check.
      /// </summary>
      internal async Task CheckCrlAsync ()
      {
         ChainValidator validator = new ChainValidator ();
         validator.SetStoreName (caCertFilePaths);
         List<CertificateContext> chain = validator.BuildChain (certificate);
         await validator.CheckCrlAsync (chain, true, validateTimePoint);
      }
      internal async Task CheckOcspAsync ()
      {
         ChainValidator validator = new ChainValidator ();
         validator.SetStoreName (caCertFilePaths);
         List<CertificateContext> chain = validator.BuildChain (certificate);
         await validator.CheckOcspAsync (chain, true, validateTimePoint);
      }
      /// <summary>
      /// Called only for PFX or PKCS12 exports with a private key. Native and managed Windows
      /// sources export directly with the password. A Pkcs12Store source is re-encoded with the
      /// current export settings, and any other source throws 288.
      /// </summary>
      private byte[] ExportPfx (string password)
      {
         IAsyncSession source = certificate.Q ();
         if (source is NativeWindowsStore) {
            return source.ExportRaw (password);
         }
         else
         if (source is ManagedWindowsStore) {
            return source.ExportRaw (password);
         }
         else
         if (source is Pkcs12Store) {
            return ChainVerifier.B (certificate.P (), exportFormat, exportPrivateKey, password, new Hashtable (), ResolveEncryptionOid (pfxKeyEncryptionAlgorithm), ResolveEncryptionOid (pfxCertEncryptionAlgorithm));
         }
         else throw new SshException (288, "Cannot export certificate to PFX.");
      }
      /// <summary>
      /// Logs each store name found by the native enumeration. Returning false once the base class
      /// has a pending error ends the enumeration, and the enumerating method then calls
      /// ThrowPendingErrors.
      /// </summary>
      private bool OnSystemStore (IntPtr storeName, uint flags, IntPtr storeInfo, IntPtr reserved, IntPtr argument)
      {
         LogStoreList (Marshal.PtrToStringUni (storeName));
         return pendingError == null;
      }
      /// <summary>
      /// Writes subject, issuer, serial, trust status and trust info separated by tabs, with the
      /// two numbers in lowercase hex. For example, a status of 255 is written as "ff".
      /// </summary>
      internal void LogCertChain (byte[] encoded, string subject, string issuer, string serialNumber, int trustStatus, int trustInfo)
      {
         if (callbacks != null) {
            callbacks.FireCertChain (encoded, subject, issuer, serialNumber, trustStatus, trustInfo);
         }
         output.WriteLine ("{0}\t{1}\t{2}\t{3:x}\t{4:x}", subject, issuer, serialNumber, trustStatus, trustInfo);
      }
      internal void LogCertList (byte[] encoded, string subject, string issuer, string serialNumber, bool hasPrivateKey)
      {
         if (callbacks != null) {
            callbacks.FireCertList (encoded, subject, issuer, serialNumber, hasPrivateKey);
         }
         output.WriteLine ("{0}\t{1}\t{2}\t{3}", subject, issuer, serialNumber, hasPrivateKey);
      }
      internal void LogKeyList (string container, int keySpec, string algorithm, int length)
      {
         if (callbacks != null) {
            callbacks.FireKeyList (container, keySpec, algorithm, length);
         }
         output.WriteLine ("{0}\t{1}\t{2}\t{3}", container, keySpec, algorithm, length);
      }
      /// <summary>
      /// Status messages go only to the error callback and are not written to output.
      /// </summary>
      public override void OnStatus (int code, string description)
      {
         if (callbacks != null) {
            callbacks.FireError (code, description);
         }
      }
      internal void LogStoreList (string name)
      {
         if (callbacks != null) {
            callbacks.FireStoreList (name);
         }
         output.WriteLine (name);
      }
      /// <summary>
      /// Sends to the log callback only; nothing is written to output.
      /// </summary>
      internal void LogMessage (int level, string message, string source)
      {
         if (callbacks != null) {
            callbacks.FireLog (level, message, source);
         }
      }
      /// <summary>
      /// When the content, read as a path, names an existing file, the file's bytes are logged
      /// instead. StringUtil.S is applied when StringUtil.pD holds. The whole block is logged at
      /// level 3 under "Certificate Store".
      /// </summary>
      public void LogCertContent (byte[] content, string label)
      {
         if (logLevel < 3) return;
         if (File.Exists (StringUtil.pz (content))) content = ChainVerifier.yl (StringUtil.pz (content));
         if (StringUtil.pD (content)) content = StringUtil.S (1, content);
         Log (3, label + ": " + "\n" + StringUtil.pM (content), "Certificate Store");
      }
      public void LogInfo (string message)
      {
         Log (1, message, "Info");
      }
      /// <summary>
      /// With logLevel 1, level 3 messages are dropped. One trailing CRLF is removed, so "abc\r\n"
      /// is sent as "abc".
      /// </summary>
      public void Log (int level, string message, string source)
      {
         if (level > logLevel) {
            return;
         }
         if (message.EndsWith ("\r\n", StringComparison.Ordinal)) message = message.Substring (0, message.Length - 2);
         LogMessage (level, message, source);
      }
      /// <summary>
      /// Gives the log a name for the import action codes 1 to 7. Any other value gets a fixed
      /// fallback text.
      /// </summary>
      private string DescribeImportAction (int action)
      {
         switch (action)
         {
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
      /// Maps the known PBES scheme names to their OIDs and returns any other text unchanged, so
      /// OIDs pass through. For example "PBES2-AES-128-CBC" gives "2.16.840.1.101.3.4.1.2", while
      /// "1.2.3" stays "1.2.3".
      /// </summary>
      private string ResolveEncryptionOid (string algorithm)
      {
         switch (algorithm)
         {
         case "PBES2-AES-256-CBC":
            return "2.16.840.1.101.3.4.1.42";
         case "PBES2-AES-128-CBC":
            return "2.16.840.1.101.3.4.1.2";
         case "PBES2-DES-EDE3-CBC":
            return "1.2.840.113549.3.7";
         case "PBES1-RC4-128":
            return "1.2.840.113549.1.12.1.1";
         case "PBES1-RC4-40":
            return "1.2.840.113549.1.12.1.2";
         case "PBES1-3-KeyTripleDES-CBC":
            return "1.2.840.113549.1.12.1.3";
         case "PBES1-2-KeyTripleDES-CBC":
            return "1.2.840.113549.1.12.1.4";
         case "PBES1-RC2-128-CBC":
            return "1.2.840.113549.1.12.1.5";
         case "PBES1-RC2-40-CBC":
            return "1.2.840.113549.1.12.1.6";
         default:
            return algorithm;
         }
      }
      /// <summary>
      /// Names are resolved first, so "PBES1-RC4-40" and the OID it maps to both count as PBES1.
      /// Every PBES2 name returns false.
      /// </summary>
      private bool IsPbes1Algorithm (string algorithm)
      {
         string oid = ResolveEncryptionOid (algorithm);
         if (oid.Equals ("1.2.840.113549.1.12.1.1") ||
            oid.Equals ("1.2.840.113549.1.12.1.2") ||
            oid.Equals ("1.2.840.113549.1.12.1.3") ||
            oid.Equals ("1.2.840.113549.1.12.1.4") ||
            oid.Equals ("1.2.840.113549.1.12.1.5") ||
            oid.Equals ("1.2.840.113549.1.12.1.6"))
         {
            return true;
         }
         return false;
      }
      /// <summary>
      /// Only the first entry with a matching OID is changed. A null or empty value removes that
      /// entry, and any other value replaces its bytes. When no entry matches, a new one is
      /// appended with the given value.
      /// </summary>
      private void SetExtension (string oid, byte[] value)
      {
         for (int index = 0; index < customExtensions.e (); index++) {
            AsnValue extension = (AsnValue)customExtensions.k (index);
            if (oid.Equals (extension.GetLabel ())) {
               if (value == null || value.Length == 0) {
                  customExtensions.D (index);
               }
               else {
                  ((AsnValue)customExtensions.P (index)).SetRawBytes (value);
               }
               return;
            }
         }
         customExtensions.Add (new AsnValue (oid, value, false));
      }
      /// <summary>
      /// Returns the raw bytes of the first entry whose label equals the OID, or null when no entry
      /// matches.
      /// </summary>
      private byte[] GetExtension (string oid)
      {
         for (int index = 0; index < customExtensions.e (); index++) {
            AsnValue extension = (AsnValue)customExtensions.P (index);
            if (oid.Equals (extension.GetLabel ())) {
               return extension.GetRawBytes ();
            }
         }
         return null;
      }
   }
}
