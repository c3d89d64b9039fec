/*
 * Loads a PKCS7 bundle from bytes or, for type 11, from a file path, and unwraps either of two
 * text armor forms. It then parses the SignedData and orders its certificates into an issuer-first
 * chain in the inherited Entries list, which selection and leaf lookup work on. Load never opens a
 * CertificateStore2, so it sets no key and no Properties. The static helpers build a SignedData
 * ContentInfo2 and append certificates to it.
 */
namespace SftpClient {
internal sealed class Pkcs7Store : CertificateStoreBase, IAsyncSession, System.IDisposable {
  protected internal Pkcs7Store() {
  }
  public override void Load(int type, byte[] data, string source) {
    byte[] beginMarker, endMarker;
    if (type==11) {
      // For type 11 the data bytes carry a file path; a path that is not readable fails with 303,
      // and a read failure fails with 305.
      string path=StringUtil.pz(data);
      var file=new ErrorNotifier(path);
      if (!Utilities.IsReadableFile(path)) {
        throw new SshException(303, "Could not open file ("+file.a()+").");
      }
      try {
        data=ChainVerifier.yl(path);
      }
      catch (System.Exception){
        throw new SshException(305, "Could not read file ("+file.a()+").");
      }
    }
    beginMarker=StringUtil.yp("-----BEGIN PKCS7-----");
    endMarker=StringUtil.yp("-----END PKCS7-----");
    // For armor at offset 0, the begin marker and the CR/LF after it are skipped, and the end
    // marker's index is stepped back over CR/LF. For '-----BEGIN PKCS7-----\r\nABC\r\n-----END
    // PKCS7-----', start becomes 23 and end goes from 28 to 25, so the three bytes 'ABC' are
    // passed on.
    if (BufferComparer.a(beginMarker, 0, data, 0, beginMarker.Length)) {
      int start=beginMarker.Length;
      while (start<data.Length&&(data[start]==13||data[start]==10)) start++;
      int end=BufferComparer.W(data, endMarker);
      if (end<0) throw new SshException(0, "Cannot find '-----END PKCS7-----' in the P7B file.");
      end--;
      while (end>=0&&(data[end]==13||data[end]==10)) end--;
      data=StringUtil.k(StringUtil.S(data, start, (end-start)+1));
    }
    else if (StringUtil.yk(data)) {
      // The second armor form is searched anywhere in the text and its body is stripped of
      // whitespace. If decoding throws, data is left as it was and parsed unchanged.
      var text=StringUtil.pz(data);
      int begin=text.IndexOf("-----BEGIN PKCS #7 SIGNED DATA-----", System.StringComparison.Ordinal);
      if (!(begin<0)) {
        int finish=text.IndexOf("-----END PKCS #7 SIGNED DATA-----", begin, System.StringComparison.Ordinal);
        if (finish>begin) {
          begin+="-----BEGIN PKCS #7 SIGNED DATA-----".Length;
          text=StringUtil.P(text, begin, finish);
          text=text.Replace("\r", "").Replace("\n", "").Replace("\t", "").Replace(" ", "");
          try {
            byte[] decoded=StringUtil.W(text);
            data=decoded;
          }
          catch (System.Exception){
          }
        }
      }
    }
    this.ParseSignedData(data);
  }
  private void ParseSignedData(byte[] data) {
    var content=new ContentInfo2();
    content.f(data);
    // Anything other than SignedData inside the wrapper is rejected with 271.
    if (!(content.ContentWrapper.Inner is SignedData)) {
      throw new SshException(271, "Blob is not a correct PKCS7 structure.");
    }
    var signedData=((SignedData)content.ContentWrapper.Inner);
    for (int i=0; i<signedData.Certificates.e(); i++) {
      var record=new CertificateRecord();
      record.Certificate= ((CertificateChoice3)signedData.Certificates.k(i));
      record.Subject= CertificateStoreBase.GetSubject(record.Certificate);
      Entries.Add(record);
    }
    this.SortChain(Entries);
  }
  /// <summary>
  /// Starts from the first record and prepends issuers until none is left, then appends, from the
  /// last chain element onward, the certificates each one issued. For [Mid, Leaf, Root] the result
  /// is [Root, Mid, Leaf]. Records not linked to that chain are dropped when the list is rebuilt.
  /// </summary>
  private void SortChain(ItemList records) {
    if (!(records.Count>1)) return;
    var chain=new ItemList();
    var current=((CertificateRecord)records[0]);
    records.RemoveAt(0);
    chain.Add(current);
    while (true) {
      var issuer=this.TakeLinked(current, records, true);
      if (issuer!=null) {
        current=issuer;
        chain.a(current, 0);
      }
      else{
        break;
      }
    }
    current=((CertificateRecord)chain[chain.Count-1]);
    while (true) {
      var issued=this.TakeLinked(current, records, false);
      if (issued!=null) {
        current=issued;
        chain.Add(current);
      }
      else{
        break;
      }
    }
    records.Clear();
    for (int i=0; i<chain.Count; i++) records.Add(chain[i]);
  }
  /// <summary>
  /// Returns the first candidate whose subject equals the record's issuer (findIssuer) or whose
  /// issuer equals the record's subject. The match is removed from candidates, so each certificate
  /// joins the chain at most once.
  /// </summary>
  private CertificateRecord TakeLinked(CertificateRecord record, ItemList candidates, bool findIssuer) {
    string subject=CertificateStoreBase.GetSubject(record.Certificate);
    string issuer=GetIssuer(record.Certificate);
    if (findIssuer) {
      for (int i=0; i<candidates.Count; i++) {
        var candidate=((CertificateRecord)candidates[i]);
        string candidateSubject=CertificateStoreBase.GetSubject(candidate.Certificate);
        if (issuer.Equals(candidateSubject)) {
          candidates.RemoveAt(i);
          return candidate;
        }
      }
    }
    else{
      for (int i=0; i<candidates.Count; i++) {
        var candidate=((CertificateRecord)candidates[i]);
        string candidateIssuer=GetIssuer(candidate.Certificate);
        if (subject.Equals(candidateIssuer)) {
          candidates.RemoveAt(i);
          return candidate;
        }
      }
    }
    return null;
  }
  /// <summary>
  /// Matches like the base subject search but with no private-key shortcut and no early exit, so
  /// with '*' the last record wins, and a certificate-bytes match overrides any subject match. It
  /// leaves the store and Certificate untouched and throws 272 when nothing matches.
  /// </summary>
  public override FileHandleInfo SelectCertificate(string subject, byte[] certificate) {
    CertificateRecord found=null;
    for (int i=0; i<Entries.Count; i++) {
      var record=((CertificateRecord)Entries[i]);
      string recordSubject=CertificateStoreBase.GetSubject(record.Certificate);
      if (subject.Equals("*")) {
        found=record;
      }
      else if ((StringUtil.Ao(recordSubject, subject))||(StringUtil.Ao(ChainVerifier.pv(recordSubject), ChainVerifier.pv(subject)))) {
        found=record;
      }
      else if ((found==null)&&((recordSubject.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf(subject.ToLower(System.Globalization.CultureInfo.InvariantCulture), System.StringComparison.Ordinal)>-1)||(ChainVerifier.pv(recordSubject).ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf(ChainVerifier.pv(subject.ToLower(System.Globalization.CultureInfo.InvariantCulture)), System.StringComparison.Ordinal)>-1))) {
        found=record;
      }
      if (StringUtil.t(ChainVerifier.pu(certificate), GetCertificateBytes(record.Certificate))) {
        found=record;
      }
    }
    var info=new FileHandleInfo();
    if (found!=null) {
      SubjectName= CertificateStoreBase.GetSubject(found.Certificate);
      byte[] encoded=GetCertificateBytes(found.Certificate);
      info.o(encoded);
      info.S(GetNotBefore(found.Certificate));
      info.V(GetNotAfter(found.Certificate));
      info.I(GetKeyUsages(found.Certificate));
      info.f(GetIssuer(found.Certificate));
      info.L(GetIssuerName(found.Certificate));
      info.P(found.Subject);
      info.y(this.GetPublicKeyAlgorithm(found.Certificate));
      info.t(GetKeySize(found.Certificate));
      info.C(GetSerialNumber(found.Certificate));
      info.k(this.GetSignatureAlgorithm(found.Certificate));
      info.h(SubjectName);
      info.W(CertificateStoreBase.GetSubjectName(found.Certificate));
      info.N(ChainVerifier.o("MD5", encoded));
      info.z(ChainVerifier.o("SHA1", encoded));
      info.AW(ChainVerifier.o("SHA256", encoded));
      info.AR(this.GetVersion(found.Certificate));
      info.AA(found.Strength);
    }
    else{
      throw new SshException(272, "Cannot find specified certificate.");
    }
    LastSelected=info.o();
    return info;
  }
  public static ContentInfo2 CreateSignedData() {
    var content=new ContentInfo2();
    content.ContentWrapper= new ExplicitTagged();
    var signedData=new SignedData();
    content.ContentWrapper.Inner= signedData;
    signedData.EncapContentInfo.ContentType.a="1.2.840.113549.1.7.1";
    signedData.EncapContentInfo.ContentType.J(false);
    signedData.EncapContentInfo.ContentWrapper.J(false);
    content.ContentType.a="1.2.840.113549.1.7.2";
    return content;
  }
  /// <summary>
  /// Creates the wrapper and an empty SignedData when they are missing, so it works on a fresh
  /// ContentInfo2 as well as on one from CreateSignedData.
  /// </summary>
  public static void AddCertificate(ContentInfo2 content, byte[] data) {
    if (content.ContentWrapper==null) {
      content.ContentWrapper= new ExplicitTagged();
    }
    var signedData=((SignedData)content.ContentWrapper.Inner);
    if (signedData==null) {
      signedData= new SignedData();
      content.ContentWrapper.Inner= signedData;
      signedData.EncapContentInfo.ContentType.a="1.2.840.113549.1.7.1";
      signedData.EncapContentInfo.ContentType.J(false);
      signedData.EncapContentInfo.ContentWrapper.J(false);
    }
    var choice=new CertificateChoice3();
    var certificate=new Certificate2();
    certificate.f(data);
    choice.CertificateBody= certificate;
    signedData.Certificates.e(choice);
  }
  /// <summary>
  /// A leaf is the first entry that has an issuer among the other entries and that issued none of
  /// them. A self-issued root fails the first test because an entry is never compared with itself.
  /// For [Root, Mid, Leaf], Leaf is returned; a single entry, or any exception, gives null.
  /// </summary>
  public byte[] GetLeafCertificate() {
    if (Entries.Count==0) return null; else {
      try {
        var issuers=new string[Entries.Count];
        var subjects=new string[Entries.Count];
        for (int i=0; i<Entries.Count; i++) {
          issuers[i]=GetIssuer(((CertificateRecord)Entries[i]).Certificate);
          subjects[i]=CertificateStoreBase.GetSubject(((CertificateRecord)Entries[i]).Certificate);
        }
        for (int i=0; i<Entries.Count; i++) {
          bool hasIssuer=false, hasIssued=false;
          int j=0;
          while (j<Entries.Count) {
            if (j==i) {
            }
            else{
              if (!hasIssuer&&issuers[i].Equals(subjects[j])) hasIssuer= true;
              if (!hasIssued&&subjects[i].Equals(issuers[j])) hasIssued= true;
            }
            j++;
          }
          if (hasIssuer&&!hasIssued) return GetCertificateBytes(((CertificateRecord)Entries[i]).Certificate);
        }
        return null;
      }
      catch (System.Exception){
        return null;
      }
    }
  }
}
}
