/*
 * Decoding skips the body, returning the position just past its Length bytes.
 */
namespace SftpClient {
  internal sealed class OpaqueContent : DerValue {
    public OpaqueContent() {
      Tag = 4;
    }

    protected internal override int DecodeBody(byte[] b, int c) {
      IsComplete = true;
      return c + Length;
    }
  }
}
