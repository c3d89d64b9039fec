/*
 * A DerOctetString subtype with nothing added; AlgorithmIdentifier uses it for Parameters.
 */
namespace SftpClient {
  internal sealed class EmptyPrimitive : DerOctetString {
    public EmptyPrimitive() {
    }
  }
}
