/*
 * A DER sequence (tag 48) of two DerTime values, NotBefore then NotAfter, encoded and decoded in
 * that order. Decoding returns at the first incomplete time and calls FinishDecode only after both
 * times are complete.
 */
namespace SftpClient {
  internal sealed class Validity2 : DerValue {
    internal static byte[] CachedBytes;
    internal DerTime NotBefore = new DerTime();

    internal DerTime NotAfter = new DerTime();

    public Validity2() {
      Tag = 48;
    }

    public override void Encode(DerEncoder b) {
      DerEncoder c = new DerEncoder();
      NotBefore.Encode(c);
      NotAfter.Encode(c);
      c.WrapInTag(Tag);
      b.WriteEncoded(c.ToArray());
    }

    protected internal override int DecodeBody(byte[] b, int c) {
      c = NotBefore.Decode(b, c);
      if (!NotBefore.IsComplete) {
        return c;
      }
      else {
        c = NotAfter.Decode(b, c);
        if (!NotAfter.IsComplete) {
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
