/*
 * An AlgorithmIdentifierBase subtype that adds nothing; ExtendedCertificate3 uses it for its
 * signature algorithm.
 */
namespace SftpClient {
  internal sealed class AlgorithmWithoutParams : AlgorithmIdentifierBase {
    public AlgorithmWithoutParams() {
    }
  }
}
