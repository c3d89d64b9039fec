/*
 * Describes one certificate of a store and fills each thumbprint field on first request from
 * ChainVerifier.o, using the algorithm label and the encoded certificate.
 */
namespace SftpClient {
internal sealed class CertificateRecord {
  public string GetMd5Thumbprint() {
    // An empty field means not yet computed; with no Certificate the field stays empty and is
    // returned as it is.
    if (this.md5Thumbprint.Length==0&&Certificate!=null) this.md5Thumbprint= ChainVerifier.o("MD5", Certificate.GetEncodedBytes());
    return this.md5Thumbprint;
  }
  public string GetSha1Thumbprint() {
    if (this.sha1Thumbprint.Length==0&&Certificate!=null) this.sha1Thumbprint= ChainVerifier.o("SHA1", Certificate.GetEncodedBytes());
    return this.sha1Thumbprint;
  }
  public string GetSha256Thumbprint() {
    if (sha256Thumbprint.Length==0&&Certificate!=null) sha256Thumbprint= ChainVerifier.o("SHA256", Certificate.GetEncodedBytes());
    return sha256Thumbprint;
  }
  internal string Subject = "";
  internal string Strength = "";
  internal string md5Thumbprint = "";
  internal string sha1Thumbprint = "";
  internal string sha256Thumbprint = "";
  internal CertificateChoice3 Certificate = null;
  internal bool HasPrivateKey = false;
}
}
