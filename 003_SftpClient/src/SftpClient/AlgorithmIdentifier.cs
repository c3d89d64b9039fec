/*
 * Encodes and decodes a DER sequence (tag 48) holding a digest algorithm identifier followed by an
 * EmptyPrimitive parameters field, in the same fixed order both ways.
 */
namespace SftpClient {
  internal sealed class AlgorithmIdentifier : DerValue {
    internal DigestAlgorithmIdentifier DigestAlgorithm = new DigestAlgorithmIdentifier();

    internal EmptyPrimitive Parameters = new EmptyPrimitive();

    public AlgorithmIdentifier() {
      Tag = 48;
    }

    public override void Encode(DerEncoder b) {
      DerEncoder c = new DerEncoder();
      this.DigestAlgorithm.Encode(c);
      this.Parameters.Encode(c);
      c.WrapInTag(Tag);
      b.WriteEncoded(c.ToArray());
    }

    /// <summary>
    /// Each field returns the current position while it is incomplete, so FinishDecode is reached
    /// only once both children report IsComplete.
    /// </summary>
    protected internal override int DecodeBody(byte[] b, int c) {
      c = this.DigestAlgorithm.Decode(b, c);
      if (!this.DigestAlgorithm.IsComplete) {
        return c;
      }
      else {
        c = this.Parameters.Decode(b, c);
        if (!this.Parameters.IsComplete) {
          return c;
        }
        else {
          c = FinishDecode(b, c);
          return c;
        }
      }
    }
  }
}
