/*
 * Sets its own OID and makes HashAlgorithm its Parameters, so the hash identifier, which has no
 * parameters of its own, is nested inside this one.
 */
namespace SftpClient {
  internal sealed class MaskGenAlgorithm : AlgorithmIdentifierBase {
    internal DigestAlgorithmIdentifier HashAlgorithm = new DigestAlgorithmIdentifier();

    public MaskGenAlgorithm() {
      Oid.Value = "1.2.840.113549.1.1.8";
      Parameters = HashAlgorithm;
      HashAlgorithm.Parameters.SetPresent(false);
      HashAlgorithm.Oid.Value = "1.3.14.3.2.26";
    }
  }
}
