/*
 * Holds a certificate's bytes and key with a creation stamp from ClockSource.y(), plus an optional
 * lifetime, age offset, nonce, hash, name and attributes set through Initialize. IsValid decides
 * whether the entry still counts. GetThumbprint gives the key under which CertificateCache stores
 * the entry.
 */
namespace SftpClient {
internal sealed class CertificateEntry {
  public CertificateEntry(byte[] certificate, byte[] key) {
    this.certificate=certificate;
    this.key=key;
    createdAt=ClockSource.y();
  }
  public void Initialize(byte[] certificate, byte[] key, byte[] hash, long lifetime, string name) {
    Initialize(certificate, key, hash, lifetime, 0, SessionBase.emptyBytes, name, 0);
  }
  /// <summary>
  /// Overwrites every field and resets createdAt, so re-initializing an entry restarts both its
  /// validity window and its age.
  /// </summary>
  public void Initialize(byte[] certificate, byte[] key, byte[] hash, long lifetime, long ageOffset, byte[] nonce, string name, int attributes) {
    this.certificate=certificate;
    this.key=key;
    createdAt=ClockSource.y();
    this.name=name;
    this.lifetime=lifetime;
    this.ageOffset=ageOffset;
    this.nonce=nonce;
    this.hash=hash;
    this.attributes=attributes;
  }
  public byte[] GetCertificate() {
    return certificate;
  }
  public byte[] GetKey() {
    return this.key;
  }
  public bool HasNonce() {
    return ageOffset>0||nonce.Length!=0;
  }
  public byte[] GetHash() {
    return this.hash;
  }
  public byte[] GetNonce() {
    return nonce;
  }
  /// <summary>
  /// ageOffset is added to the time elapsed since createdAt, so an entry initialized with offset
  /// 500 reports 500 right away.
  /// </summary>
  public long GetAge() {
    return ClockSource.y()-createdAt+ageOffset;
  }
  public int GetAttributes() {
    return attributes;
  }
  public void SetName(string value) {
    name=value;
  }
  public bool MatchesName(string value) {
    if ((object)value!=null) return value.Equals(name); else return false;
  }
  public string GetThumbprint() {
    return ToThumbprint(certificate);
  }
  /// <summary>
  /// With a non-empty hash, the window is lifetime*1000 after createdAt, so lifetime 30 gives
  /// createdAt+30000. Without a hash, a null or empty certificate is never valid, and any other
  /// certificate expires 600*60000 = 36000000 after createdAt.
  /// </summary>
  public bool IsValid() {
    if (this.hash.Length!=0) {
      return (ClockSource.y()<(createdAt+(lifetime*1000)));
    }
    else{
      if (certificate==null||certificate.Length==0) return false; else return (ClockSource.y()<(createdAt+(600L*60000)));
    }
  }
  public bool IsOlderThan(CertificateEntry other) {
    if (other==null) return true; else return (createdAt<other.createdAt);
  }
  public static string ToThumbprint(byte[] data) {
    return StringUtil.pM(CO.Q(data, true));
  }
  public bool MatchesCertificate(byte[] data) {
    if (!(data.Length==certificate.Length)) return false; else {
      for (int i=0; i<data.Length; i++) {
        if (!(data[i]==certificate[i])) return false;
      }
      return true;
    }
  }
  private byte[] certificate;
  private byte[] key;
  private long createdAt;
  private string name;
  private long lifetime = 0;
  private long ageOffset = 0;
  private byte[] nonce = SessionBase.emptyBytes;
  private byte[] hash = SessionBase.emptyBytes;
  private int attributes = 0;
}
}
