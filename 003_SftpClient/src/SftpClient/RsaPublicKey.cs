/*
 * A DER sequence of two big integers, Modulus then Exponent, in that order for both encoding and
 * decoding, so swapping them breaks round trips. SubjectPublicKeyInfo2 decodes one from the key
 * bits for two algorithm OIDs.
 */
namespace SftpClient {
  internal sealed class RsaPublicKey : DerValue {
    internal DerBigInteger Modulus = new DerBigInteger();

    internal DerBigInteger Exponent = new DerBigInteger();

    public RsaPublicKey() {
      Tag = 48;
    }

    public override void Encode(DerEncoder b) {
      DerEncoder c = new DerEncoder();
      Modulus.Encode(c);
      Exponent.Encode(c);
      c.WrapInTag(Tag);
      b.WriteEncoded(c.ToArray());
    }

    protected internal override int DecodeBody(byte[] b, int c) {
      c = Modulus.Decode(b, c);
      if (!Modulus.IsComplete) {
        return c;
      }
      else {
        c = Exponent.Decode(b, c);
        if (!Exponent.IsComplete) {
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
