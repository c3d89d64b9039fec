/*
 * A DER sequence of an ExtendedCertificateInfo2, an AlgorithmWithoutParams signature algorithm and
 * an AsnEncoder signature, in that order both ways; CertificateChoice3 creates it when the element
 * tag is 160. Each decode step returns early while its field is incomplete, and FinishDecode runs
 * only after all three fields are complete.
 */
namespace SftpClient {
  internal sealed class ExtendedCertificate3 : DerValue {
    internal ExtendedCertificateInfo2 Info = new ExtendedCertificateInfo2();

    internal AlgorithmWithoutParams SignatureAlgorithm = new AlgorithmWithoutParams();

    internal AsnEncoder Signature = new AsnEncoder();

    public ExtendedCertificate3() {
      Tag = 48;
    }

    public override void Encode(DerEncoder b) {
      DerEncoder c = new DerEncoder();
      this.Info.Encode(c);
      SignatureAlgorithm.Encode(c);
      Signature.Encode(c);
      c.WrapInTag(Tag);
      b.WriteEncoded(c.ToArray());
    }

    protected internal override int DecodeBody(byte[] b, int c) {
      c = this.Info.Decode(b, c);
      if (!this.Info.IsComplete) {
        return c;
      }
      else {
        c = SignatureAlgorithm.Decode(b, c);
        if (!SignatureAlgorithm.IsComplete) {
          return c;
        }
        else {
          c = Signature.Decode(b, c);
          if (!Signature.IsComplete) {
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
