/*
 * A DER sequence of a version, a Certificate2 and a TaggedValue of extra attributes, encoded and
 * decoded in that order. Unlike the optional tagged fields in other classes, ExtraAttributes has
 * no presence check, so it is always written and always expected when decoding.
 */
namespace SftpClient {
  using System;

  internal sealed class ExtendedCertificateInfo2 : DerValue {
    internal DerInteger Version = new DerInteger();

    internal Certificate2 CertificateBody = new Certificate2();

    internal TaggedValue ExtraAttributes = new TaggedValue();

    public ExtendedCertificateInfo2() {
      Tag = 48;
    }

    public override void Encode(DerEncoder b) {
      DerEncoder c = new DerEncoder();
      this.Version.Encode(c);
      CertificateBody.Encode(c);
      this.ExtraAttributes.Encode(c);
      c.WrapInTag(Tag);
      b.WriteEncoded(c.ToArray());
    }

    protected internal override int DecodeBody(byte[] b, int c) {
      c = this.Version.Decode(b, c);
      if (!this.Version.IsComplete) {
        return c;
      }
      else {
        c = CertificateBody.Decode(b, c);
        if (!CertificateBody.IsComplete) {
          return c;
        }
        else {
          c = this.ExtraAttributes.Decode(b, c);
          if (!this.ExtraAttributes.IsComplete) {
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
}
