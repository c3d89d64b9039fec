namespace SftpClient {
  /// <summary>
  /// One row of the key selector's certificate lists (sync twin of the async CertificateRecord2):
  /// the subject, issuer, expiry date and thumbprint come from the encoded certificate alone; the
  /// certificate in its store (with its key) is opened only when the row is chosen.
  /// </summary>
  internal sealed class CertListItem {
    private readonly int storeType;
    private readonly byte[] storeData;
    private readonly string password;
    private readonly byte[] encoded;
    private NativeCertificate inStore = null;
    private NativeCertificate shown = null;

    public CertListItem(int storeType, byte[] storeData, string password, byte[] encoded) {
      this.storeType = storeType;
      this.storeData = storeData;
      this.password = password;
      this.encoded = encoded;
    }

    // The certificate as its store holds it.
    public NativeCertificate k() {
      if (inStore == null) inStore = new NativeCertificate(storeType, storeData, password, encoded);
      return inStore;
    }

    // The encoded certificate only: no store data or password reach it.
    private NativeCertificate Shown() {
      if (shown == null) shown = new NativeCertificate(encoded);
      return shown;
    }

    public string D() { return Shown().GetSubject(); }
    public string P() { return Shown().GetIssuer(); }
    public string t() { return Shown().GetExpirationDate(); }
    public string S() { return Shown().GetThumbprintText(); }
  }
}
