/*
 * A DER sequence (tag 48) of a version integer and an EncryptedContentInfoValue, encoded and
 * decoded in that order. Decoding stops at the first incomplete field and returns its position;
 * FinishDecode runs only after both fields are complete.
 */
namespace SftpClient {
  using System;

  internal sealed class EncryptedData : DerValue {
    internal DerInteger Version = new DerInteger();

    internal EncryptedContentInfoValue EncryptedContentInfo = new EncryptedContentInfoValue();

    public EncryptedData() {
      Tag = 48;
    }

    public override void Encode(DerEncoder b) {
      DerEncoder c = new DerEncoder();
      this.Version.Encode(c);
      this.EncryptedContentInfo.Encode(c);
      c.WrapInTag(Tag);
      b.WriteEncoded(c.ToArray());
    }

    protected internal override int DecodeBody(byte[] b, int c) {
      c = this.Version.Decode(b, c);
      if (!this.Version.IsComplete) {
        return c;
      }
      else {
        c = this.EncryptedContentInfo.Decode(b, c);
        if (!this.EncryptedContentInfo.IsComplete) {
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
