/*
 * Loads a certificate store through CertificateStore2, turns its certificates into
 * CertificateRecord entries and keeps the store's key in Certificate. Selection, key, chain and
 * export requests are then answered from these. Password must be set before Load, because
 * LoadStore reads it when taking the key, and Load must come before any selection. FindCertificate
 * is the common search behind the three Select methods; a successful pick updates SubjectName,
 * LastSelected and, when a store is open, Certificate and Properties. Signing, import, raw export,
 * transform, handle access and Remove throw 702 here.
 */
namespace SftpClient {
internal class CertificateStoreBase : SessionBase, IAsyncSession, System.IDisposable {
  protected internal Qh Certificate = null;
  protected internal string Password = "";
  protected internal ItemList Entries = new ItemList();
  protected internal string SubjectName = "";
  protected internal int LoadType = 0;
  protected internal byte[] Data = SessionBase.emptyBytes;
  protected internal string Source = "";
  /// <summary>
  /// Filled only when the store has a key without key data and qx() holds; while it is non-empty,
  /// FindCertificate describes this key instead of any record.
  /// </summary>
  protected internal byte[] PublicKey = SessionBase.emptyBytes;
  protected internal byte[] LastSelected = SessionBase.emptyBytes;
  protected internal System.Collections.Hashtable Properties = new System.Collections.Hashtable();
  private CertificateStore2 store = null;
  protected internal CertificateStoreBase() : base(new object()) {
  }
  /// <summary>
  /// Source and LoadType are set first because LoadStore passes Source to the store, and
  /// ExportPrivateKeyPem and HasPrivateKey later branch on LoadType. LoadStore receives the
  /// original data, not the value stored in Data.
  /// </summary>
  public virtual void Load(int type, byte[] data, string source) {
    Source=source;
    LoadType=type;
    Data=StringUtil.D(data);
    this.LoadStore(type, data);
  }
  public virtual void ResetState() {
  }
  private void LoadStore(int type, byte[] data) {
    bool isPem;
    // For type codes 6, 8, 13, 14, 16, 18 and 21, the bytes first pass through StringUtil.pz and
    // ChainVerifier.py; other types are parsed as given. Null or empty data after this step loads
    // nothing and raises no error.
    switch (type) {
    case 6:
    case 8:
    case 13:
    case 14:
    case 16:
    case 18:
      isPem=true;
      break;
    default:
      isPem=(type==21);
      break;
    }
    if (isPem) {
      data=ChainVerifier.py(StringUtil.pz(data));
    }
    if ((data==null)||(data.Length==0)) {
    }
    else{
      string error="";
      try {
        store= new CertificateStore2();
        store.k(data, ChainVerifier.y(type), Source);
        // A null qH result counts as a failed load; the store's qt() text is kept for the catch
        // below before the exception is raised.
        if (store.qH()==null) {
          error= store.qt();
          throw new SshException("Invalid certificate data");
        }
        var certificates=store.ql();
        for (int i=0; i<certificates.Count; i++) {
          var entry=((global::CertificateEntry)certificates[i]);
          var record=new CertificateRecord();
          record.Certificate= entry.q;
          record.Subject= GetSubject(entry.q);
          Entries.Add(record);
        }
        // The key is taken with Password, and Properties are replaced by the store's. A store
        // without key data but with qx() true yields only a public key body; when that body is
        // empty, the up() text is used with its begin and end lines removed.
        if (store.qH()!=null) {
          this.Certificate= ChainVerifier.mP(store.qH(), Password);
          this.Properties= store.qH().Properties;
          if (!store.qH().HasKeyData()&&store.qx()) {
            PublicKey= store.qH().GetPublicKeyBody();
            if (PublicKey.Length==0) {
              var pem=ChainVerifier.up(store.qH());
              pem=pem.Replace("-----BEGIN PUBLIC KEY-----\r\n", "").Replace("-----END PUBLIC KEY-----\r\n", "");
              PublicKey= StringUtil.yp(pem);
            }
          }
        }
      }
      catch (SshException ex){
        // The error text, captured only when qH was null, is mapped to codes 280 and 9999 first.
        // An exception already carrying 9999 is rethrown, and every other failure becomes the
        // generic 271.
        if (error.Contains(ChainVerifier.Y)) {
          throw new SshException(280, ChainVerifier.Y);
        }
        if (error.Contains(ChainVerifier.com)) {
          throw new SshException(9999, ChainVerifier.com);
        }
        if (ex.y()==9999) {
          throw ex;
        }
        else {
          string message="The certificate store could not be opened.";
          throw new SshException(271, message);
        }
      }
      // A store that gave a private key but no certificate gets one placeholder record, marked
      // HasPrivateKey so that a subject search picks it at once.
      if (Entries.Count==0&&this.Certificate!=null&&this.Certificate.pA()!=null) {
        var record=new CertificateRecord();
        record.Certificate= CreatePlaceholderCertificate(this.Certificate);
        record.Subject= GetSubject(record.Certificate);
        record.HasPrivateKey= true;
        Entries.Add(record);
      }
    }
  }
  /// <summary>
  /// Wraps the key in a certificate built by ChainVerifier.R, whose subject is 'CN=pem_key_'
  /// followed by StringUtil.o(); a CryptographicException is rethrown as SshException.
  /// </summary>
  private static CertificateChoice3 CreatePlaceholderCertificate(Qh key) {
    var choice=new CertificateChoice3();
    var keyStore=new KeyStore();
    ChainVerifier.mD(keyStore, key);
    try {
      choice.CertificateBody= ChainVerifier.R(keyStore, "CN=pem_key_"+StringUtil.o(), 1, 0, 365, null, null, "SHA1");
    }
    catch (System.Security.Cryptography.CryptographicException ex){
      throw new SshException(ex);
    }
    return choice;
  }
  public System.Collections.Hashtable GetProperties() {
    return this.Properties;
  }
  public virtual FileHandleInfo SelectByThumbprint(string thumbprint) {
    return this.FindCertificate("", "", "", null, thumbprint);
  }
  public virtual FileHandleInfo SelectByIssuer(string issuer, string serialNumber) {
    return this.FindCertificate(issuer, serialNumber, "", null, null);
  }
  public virtual FileHandleInfo SelectCertificate(string subject, byte[] certificate) {
    return this.FindCertificate("", "", subject, certificate, null);
  }
  /// <summary>
  /// Each call uses one criterion, in a fixed priority: a non-empty thumbprint, else issuer and
  /// serial number when both are non-empty, else subject. The three Select methods pass empty
  /// strings or null for the unused ones. The thumbprint is lowered with the invariant culture
  /// before comparing.
  /// </summary>
  protected internal virtual FileHandleInfo FindCertificate(string issuer, string serialNumber, string subject, byte[] certificate, string thumbprint) {
    CertificateRecord found=null;
    if ((object)thumbprint!=null) thumbprint=thumbprint.ToLower(System.Globalization.CultureInfo.InvariantCulture);
    for (int i=0; i<Entries.Count; i++) {
      var record=((CertificateRecord)Entries[i]);
      if ((object)thumbprint!=null&&thumbprint.Length>0) {
        string hash="";
        // The length chooses the field: 32 characters selects MD5, 40 selects SHA1 and 64 selects
        // SHA256. Any other length throws 272 at the first record, and an empty Entries list never
        // reaches this check.
        if (thumbprint.Length==32) {
          hash= record.GetMd5Thumbprint();
        }
        else if (thumbprint.Length==40) {
          hash= record.GetSha1Thumbprint();
        }
        else if (thumbprint.Length==64) {
          hash= record.GetSha256Thumbprint();
        }
        else {
          throw new SshException(272, "Unsupported thumbprint hash algorithm.");
        }
        if (hash.Equals(thumbprint)) {
          found=record;
          break;
        }
      }
      else if (issuer.Length>0&&serialNumber.Length>0) {
        string recordIssuer=GetIssuer(record.Certificate);
        string recordSerial=GetSerialNumber(record.Certificate);
        // The issuer must match exactly, while serial numbers match case-insensitively; there is
        // no break, so the last matching record wins.
        if (recordIssuer.Equals(issuer)&&recordSerial.ToUpper(System.Globalization.CultureInfo.InvariantCulture).Equals(serialNumber.ToUpper(System.Globalization.CultureInfo.InvariantCulture))) {
          found=record;
        }
      }
      else{
        string recordSubject=GetSubject(record.Certificate);
        // A '*' subject, or any record with HasPrivateKey, ends the search at that record before
        // the other tests run.
        if (subject.Equals("*")||record.HasPrivateKey) {
          found=record;
          break;
        }
        else if ((StringUtil.Ao(recordSubject, subject))||(StringUtil.Ao(ChainVerifier.pv(recordSubject), ChainVerifier.pv(subject)))) {
          found=record;
          break;
        }
        else if ((found==null)&&((recordSubject.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf(subject.ToLower(System.Globalization.CultureInfo.InvariantCulture), System.StringComparison.Ordinal)>-1)||(ChainVerifier.pv(recordSubject).ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf(ChainVerifier.pv(subject.ToLower(System.Globalization.CultureInfo.InvariantCulture)), System.StringComparison.Ordinal)>-1))) {
          found=record;
        }
        // A certificate-bytes match overrides any subject match made for this record or for
        // earlier ones.
        if (StringUtil.t(ChainVerifier.pu(certificate), GetCertificateBytes(record.Certificate))) {
          found=record;
        }
      }
    }
    var info=new FileHandleInfo();
    // When a public key was loaded, the result describes that key even if no record matched. pG()
    // values 1 to 4 select the algorithm label, and the three thumbprints are taken over
    // pb(PublicKey).
    if (PublicKey!=null&&PublicKey.Length!=0) {
      info.o(PublicKey);
      if (this.Certificate.pG()==1) {
        info.y("RSA_RSA");
      }
      else if (this.Certificate.pG()==2) {
        info.y("X957_DSA");
      }
      else if (this.Certificate.pG()==3) {
        info.y("IdEcPublicKey");
      }
      else if (this.Certificate.pG()==4) {
        info.y("EdDSA");
      }
      byte[] keyBytes=ChainVerifier.pb(PublicKey);
      info.N(ChainVerifier.o("MD5", keyBytes));
      info.z(ChainVerifier.o("SHA1", keyBytes));
      info.AW(ChainVerifier.o("SHA256", keyBytes));
      if (this.Certificate!=null) {
        info.t(this.Certificate.pY());
      }
      if (Utilities.SyncContains(this.Properties, "JWK-NotBefore")) info.S(((string)Utilities.SyncGet(this.Properties, "JWK-NotBefore")));
      if (Utilities.SyncContains(this.Properties, "JWK-NotAfter")) info.V(((string)Utilities.SyncGet(this.Properties, "JWK-NotAfter")));
    }
    else if (found!=null) {
      // The store is handed the chosen subject, and Certificate and Properties are then taken from
      // it again, so later GetPrivateKey, HasPrivateKey and GetProperties calls read what the
      // store reports after the selection.
      SubjectName= GetSubject(found.Certificate);
      if (store!=null) {
        store.o(SubjectName);
        this.Certificate= ChainVerifier.mP(store.qH(), Password);
        this.Properties= store.qH().Properties;
      }
      byte[] encoded=GetCertificateBytes(found.Certificate);
      info.o(encoded);
      info.S(GetNotBefore(found.Certificate));
      info.V(GetNotAfter(found.Certificate));
      info.I(GetKeyUsages(found.Certificate));
      info.f(GetIssuer(found.Certificate));
      info.L(GetIssuerName(found.Certificate));
      info.P(found.Subject);
      info.y(GetPublicKeyAlgorithm(found.Certificate));
      info.t(GetKeySize(found.Certificate));
      info.C(GetSerialNumber(found.Certificate));
      info.k(this.GetSignatureAlgorithm(found.Certificate));
      info.h(SubjectName);
      info.W(GetSubjectName(found.Certificate));
      info.N(ChainVerifier.o("MD5", encoded));
      info.z(ChainVerifier.o("SHA1", encoded));
      info.AW(ChainVerifier.o("SHA256", encoded));
      info.AR(this.GetVersion(found.Certificate));
      info.AA(found.Strength);
      info.AL(found.HasPrivateKey);
    }
    else{
      throw new SshException(272, "Cannot find specified certificate.");
    }
    LastSelected=info.o();
    return info;
  }
  public virtual void Remove(string name) {
    throw new SshException(702, "Not implemented.");
  }
  protected internal byte[] GetCertificateBytes(CertificateChoice3 certificate) {
    return StringUtil.D(certificate.GetEncodedBytes());
  }
  protected internal string GetNotBefore(CertificateChoice3 certificate) {
    var date=ChainVerifier.k(certificate.CertificateBody.TbsPart.Y.Y.W, certificate.CertificateBody.TbsPart.Y.Y.w);
    return AsnTime.FormatDateTime(date, "dd-MMM-yyyy HH:mm:ss");
  }
  protected internal string GetNotAfter(CertificateChoice3 certificate) {
    var date=ChainVerifier.k(certificate.CertificateBody.TbsPart.Y.P.W, certificate.CertificateBody.TbsPart.Y.P.w);
    return AsnTime.FormatDateTime(date, "dd-MMM-yyyy HH:mm:ss");
  }
  protected internal ItemList GetKeyUsages(CertificateChoice3 certificate) {
    if (certificate.CertificateBody.TbsPart.L.d) {
      var policies=new PolicyInfoList();
      policies.f(certificate.CertificateBody.TbsPart.L.cle);
      return ChainVerifier.yW(policies);
    }
    else{
      return new ItemList();
    }
  }
  protected internal string GetIssuer(CertificateChoice3 certificate) {
    return ChainVerifier.D(certificate.CertificateBody.TbsPart.dxm.dxa);
  }
  protected internal string GetIssuerName(CertificateChoice3 certificate) {
    return ChainVerifier.u(certificate.CertificateBody.TbsPart.dxm.dxa, true);
  }
  protected internal static string GetPublicKeyData(CertificateChoice3 certificate) {
    return ChainVerifier.yR(certificate.CertificateBody.TbsPart.k);
  }
  protected internal string GetPublicKeyAlgorithm(CertificateChoice3 certificate) {
    return ChainVerifier.yj(certificate.CertificateBody.TbsPart.k);
  }
  protected internal int GetKeySize(CertificateChoice3 certificate) {
    return ChainVerifier.ys(certificate.CertificateBody.TbsPart.k);
  }
  protected internal string GetSerialNumber(CertificateChoice3 certificate) {
    byte[] serial=certificate.CertificateBody.TbsPart.dxl.cle;
    // Left-pads with '0' to two characters per serial byte, so a two-byte serial whose string is
    // '10A' becomes '010A'; a longer string is left as it is.
    string hex=new BigNum(1, serial).Q(16).ToUpper(System.Globalization.CultureInfo.InvariantCulture);
    for (int i=hex.Length; i<(serial.Length*2); i++) {
      hex="0"+hex;
    }
    return hex;
  }
  protected internal string GetSignatureAlgorithm(CertificateChoice3 certificate) {
    string oid=certificate.CertificateBody.SignatureAlgorithm.W.a;
    return ChainVerifier.pz(oid);
  }
  protected internal static string GetSubject(CertificateChoice3 certificate) {
    return ChainVerifier.D(certificate.CertificateBody.TbsPart.d.dxa);
  }
  protected internal static string GetSubjectName(CertificateChoice3 certificate) {
    return ChainVerifier.u(certificate.CertificateBody.TbsPart.d.dxa, true);
  }
  protected internal string GetVersion(CertificateChoice3 certificate) {
    // The stored version is zero-based, so 0, 1 and 2 become V1, V2 and V3, and any other value
    // gives an empty string.
    switch (((lG)certificate.CertificateBody.TbsPart.j.G).w) {
    case 0:
      return "V1";
    case 1:
      return "V2";
    case 2:
      return "V3";
    default:
      return "";
    }
  }
  public virtual IStreamHolder GetPrivateKey(string name) {
    if (this.Certificate!=null) {
      return this.Certificate.pA();
    }
    return null;
  }
  /// <summary>
  /// With a loaded key, its public part is returned. Otherwise the records are searched: '*' and
  /// exact subject matches take the latest such record, an ordinal case-sensitive substring match
  /// counts only while nothing has matched, and a certificate-bytes match overrides them all.
  /// </summary>
  public virtual IPropertyHolder GetPublicKey(string subject, byte[] certificate) {
    if (this.Certificate!=null) {
      return this.Certificate.pR();
    }
    else{
      CertificateRecord found=null;
      for (int i=0; i<Entries.Count; i++) {
        var record=((CertificateRecord)Entries[i]);
        if (subject.Equals("*")) {
          found=record;
        }
        else if (GetSubject(record.Certificate).Equals(subject)) {
          found=record;
        }
        else if ((found==null)&&(GetSubject(record.Certificate).IndexOf(subject, System.StringComparison.Ordinal)>-1)) {
          found=record;
        }
        if (StringUtil.t(ChainVerifier.pu(certificate), GetCertificateBytes(record.Certificate))) {
          found=record;
        }
      }
      // found is null when nothing matched, and then no public key is returned, as callers expect.
      return found==null ? null : GetPublicKeyFor(found.Certificate);
    }
  }
  protected internal IPropertyHolder GetPublicKeyFor(CertificateChoice3 certificate) {
    if (certificate==null) {
      return null;
    }
    return ChainVerifier.yE(certificate.CertificateBody.TbsPart.k);
  }
  /// <summary>
  /// Uses the same selection as GetPublicKey but prefers the found record's key over the loaded
  /// one. With no key at all, the empty byte array is still passed on with the 'PUBLIC KEY' label
  /// instead of returning null.
  /// </summary>
  public virtual string GetPublicKeyPem(string subject, byte[] certificate) {
    CertificateRecord found=null;
    for (int i=0; i<Entries.Count; i++) {
      var record=((CertificateRecord)Entries[i]);
      if (subject.Equals("*")) {
        found=record;
      }
      else if (GetSubject(record.Certificate).Equals(subject)) {
        found=record;
      }
      else if ((found==null)&&(GetSubject(record.Certificate).IndexOf(subject, System.StringComparison.Ordinal)>-1)) {
        found=record;
      }
      if (StringUtil.t(ChainVerifier.pu(certificate), GetCertificateBytes(record.Certificate))) {
        found=record;
      }
    }
    byte[] encoded=SessionBase.emptyBytes;
    IPropertyHolder key=null;
    if (found!=null&&found.Certificate!=null) {
      key= GetPublicKeyFor(found.Certificate);
    }
    else if (this.Certificate!=null) {
      key= this.Certificate.pR();
    }
    if (key!=null) {
      encoded= key.OR();
    }
    return StringUtil.pN(StringUtil.f(encoded, "PUBLIC KEY"));
  }
  public virtual string ExportPrivateKeyPem(string name) {
    // Load types 20 and 23 are refused with 288. With no loaded key, or when reading or encoding
    // the key throws, the result is null.
    if ((LoadType==20)||(LoadType==23)) {
      throw new SshException(288, "PKCS#11 private key cannot be exported");
    }
    string pem;
    try {
      if (this.Certificate==null) {
        pem= null;
      }
      else{
        IStreamHolder key=this.Certificate.pA();
        byte[] encoded=SessionBase.emptyBytes;
        if (key!=null) {
          encoded= key.OR();
        }
        pem= StringUtil.pN(StringUtil.f(encoded, "PRIVATE KEY"));
      }
    }
    catch (System.Exception){
      pem= null;
    }
    return pem;
  }
  public virtual bool HasPrivateKey(string name) {
    bool result;
    try {
      // For types 20 and 23, the answer is whether the PKCS11_PRIVATE_KEY_HANDLE property is
      // nonzero. Unboxing a missing entry, or a value of another type, throws, and the catch turns
      // that into false.
      if ((LoadType==20)||(LoadType==23)) {
        result= ((ulong)Utilities.SyncGet(this.Properties, "PKCS11_PRIVATE_KEY_HANDLE")!=0);
      }
      else if (this.Certificate==null) {
        result= false;
      }
      else{
        result= this.Certificate.pA()!=null;
      }
    }
    catch (System.Exception){
      result= false;
    }
    return result;
  }
  public virtual string GetKeyPassword(string name) {
    return "";
  }
  /// <summary>
  /// Returns -1 when records exist but no key was loaded, 0 when nothing was loaded, and otherwise
  /// the key's pG() value; FindCertificate maps values 1 to 4 to RSA, DSA, EC and EdDSA labels.
  /// </summary>
  public virtual int GetKeyType() {
    if (this.Certificate==null) {
      if (Entries.Count>0) {
        return -1;
      }
      return 0;
    }
    return this.Certificate.pG();
  }
  /// <summary>
  /// Chooses the last record whose Subject equals the argument, falling back to the first record.
  /// That certificate comes first in the result, and BuildChain appends its issuers after it; with
  /// no records, an empty array is returned.
  /// </summary>
  public virtual CertificateContext[] GetCertificateChain(string subject) {
    var chain=new ItemList();
    CertificateChoice3 selected=null;
    for (int i=0; i<Entries.Count; i++) {
      var record=((CertificateRecord)Entries[i]);
      if (record.Subject.Equals(subject)) {
        selected= record.Certificate;
      }
    }
    if (selected==null&&Entries.Count>0) {
      selected= ((CertificateRecord)Entries[0]).Certificate;
    }
    if (selected!=null) {
      chain.Add(new CertificateContext(StringUtil.f(GetCertificateBytes(selected), "CERTIFICATE")));
      BuildChain(selected, chain);
    }
    return (CertificateContext[])chain.ToArray(typeof(CertificateContext));
  }
  /// <summary>
  /// Stops at a self-issued certificate. Otherwise it takes the first record whose subject equals
  /// the issuer and for which ChainVerifier.mm returns true, appends it and recurses from it.
  /// Candidates where mm throws CryptographicException are skipped, and if none passes, the chain
  /// ends here.
  /// </summary>
  private void BuildChain(CertificateChoice3 certificate, ItemList chain) {
    string subject=GetSubject(certificate);
    string issuer=GetIssuer(certificate);
    if (subject.Equals(issuer)) {
    }
    else{
      for (int i=0; i<Entries.Count; i++) {
        var record=((CertificateRecord)Entries[i]);
        string recordSubject=GetSubject(record.Certificate);
        if (issuer.Equals(recordSubject)) {
          var issuerCertificate=new CertificateContext(StringUtil.f(GetCertificateBytes(record.Certificate), "CERTIFICATE"));
          try {
            if (ChainVerifier.mm(certificate.CertificateBody, issuerCertificate)) {
              chain.Add(issuerCertificate);
              BuildChain(record.Certificate, chain);
              return;
            }
          }
          catch (System.Security.Cryptography.CryptographicException){
          }
        }
      }
    }
  }
  /// <summary>
  /// Logs every record in list order with its subject, issuer and serial number, always passing
  /// false as the last argument.
  /// </summary>
  public virtual void WriteCertificates(CertificateSession session) {
    for (int i=0; i<Entries.Count; i++) {
      CertificateChoice3 certificate=((CertificateRecord)Entries[i]).Certificate;
      session.LogCertList(StringUtil.f(GetCertificateBytes(certificate), "CERTIFICATE"), GetSubject(certificate), GetIssuer(certificate), GetSerialNumber(certificate), false);
    }
  }
  public virtual void Sign(string subject, int type, int length, int days, CertificateContext issuer, FileHandleInfo info, ItemList extensions, string algorithm, int flags, string value1, string value2, string value3, string value4) {
    throw new SshException(702, "Functionality not available");
  }
  public virtual byte[] ExportRaw(string name) {
    throw new SshException(702, "Functionality not available");
  }
  public virtual void Import(byte[] data, string name, string password, int flags) {
    throw new SshException(702, "Functionality not available");
  }
  public virtual void Sign(string subject, int type, int length, int days, CertificateContext issuer, FileHandleInfo info, ItemList extensions, string algorithm, int flags, string value1, string value2, string value3) {
    throw new SshException(702, "Functionality not available");
  }
  public virtual string Transform(byte[] data, int offset, int length, int mode, string name) {
    throw new SshException(702, "Functionality not available");
  }
  public virtual nint GetHandle() {
    throw new SshException(702, "Functionality not available");
  }
  public virtual void SetHandle(nint handle) {
    throw new SshException(702, "Functionality not available");
  }
}
}
