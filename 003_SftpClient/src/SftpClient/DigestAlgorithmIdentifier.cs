/*
 * An AlgorithmIdentifierBase subtype with nothing added, used for the digest algorithm fields.
 */
namespace SftpClient {
  internal sealed class DigestAlgorithmIdentifier : AlgorithmIdentifierBase {
    public DigestAlgorithmIdentifier() {
    }
  }
}
