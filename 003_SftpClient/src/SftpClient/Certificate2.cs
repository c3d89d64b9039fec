/*
 * Models a certificate as a DER sequence of the to-be-signed part, the signature algorithm and the
 * signature value, decoded and encoded in that order. When EncodedBytes holds bytes, Encode writes
 * them unchanged instead of rebuilding the sequence from the fields.
 */
namespace SftpClient {
  internal sealed class Certificate2 : DerValue {
    internal TbsCertificate2 TbsPart = new TbsCertificate2();

    internal AlgorithmIdentifierBase SignatureAlgorithm = new AlgorithmIdentifierBase();

    internal AsnEncoder SignatureValue = new AsnEncoder();

    internal byte[] EncodedBytes = null;

    public Certificate2() {
      Tag = 48;
    }

    public override void Encode(DerEncoder b) {
      // Raw bytes take precedence, so edits to the fields have no effect on Encode while
      // EncodedBytes is set.
      if (EncodedBytes != null) {
        b.WriteRaw(EncodedBytes);
      }
      else {
        DerEncoder i = new DerEncoder();
        TbsPart.Encode(i);
        this.SignatureAlgorithm.Encode(i);
        this.SignatureValue.Encode(i);
        i.WrapInTag(Tag);
        b.WriteEncoded(i.ToArray());
      }
    }

    protected internal override int DecodeBody(byte[] b, int c) {
      c = TbsPart.Decode(b, c);
      if (!TbsPart.IsComplete) {
        return c;
      }
      else {
        c = this.SignatureAlgorithm.Decode(b, c);
        if (!this.SignatureAlgorithm.IsComplete) {
          return c;
        }
        else {
          c = this.SignatureValue.Decode(b, c);
          if (!this.SignatureValue.IsComplete) {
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
