/*
 * Holds four fields, each wrapped in its own explicit tag from 160 to 163: hash algorithm, mask
 * generation, PSource and TrailerField. The constructor values act as defaults for any field that
 * a decoded value omits.
 */
namespace SftpClient {
  internal sealed class OaepParameters : DerValue {
    internal DigestAlgorithmIdentifier HashAlgorithm = new DigestAlgorithmIdentifier();

    internal MaskGenAlgorithm MaskGen = new MaskGenAlgorithm();

    internal DerShortInteger PSource = new DerShortInteger();

    internal DerShortInteger TrailerField = new DerShortInteger();

    public OaepParameters() {
      this.HashAlgorithm.Oid.Value = "1.3.14.3.2.26";
      this.HashAlgorithm.Parameters.SetPresent(false);
      this.PSource.Value = 20;
      TrailerField.Value = 1;
      Tag = 48;
    }

    protected internal override int DecodeBody(byte[] b, int c) {
      // Each field is optional and checked in order; a field is read by decoding a DerValue with
      // the expected tag and loading its Data. IsComplete is set even when no field matched, so
      // this decode does not wait for more input.
      if (PeekTag(b, c) == 160) {
        DerValue n = new DerValue();
        n.SetTag(160);
        c = n.Decode(b, c);
        this.HashAlgorithm.LoadFrom(n.Data);
      }

      if (PeekTag(b, c) == 161) {
        DerValue r = new DerValue();
        r.SetTag(161);
        c = r.Decode(b, c);
        MaskGen.LoadFrom(r.Data);
      }

      if (PeekTag(b, c) == 162) {
        DerValue @as = new DerValue();
        @as.SetTag(162);
        c = @as.Decode(b, c);
        this.PSource.LoadFrom(@as.Data);
      }

      if (PeekTag(b, c) == 163) {
        DerValue be = new DerValue();
        be.SetTag(163);
        c = be.Decode(b, c);
        TrailerField.LoadFrom(be.Data);
      }

      IsComplete = true;
      return c;
    }

    public override void Encode(DerEncoder b) {
      DerEncoder c = new DerEncoder();
      DerEncoder n;
      // The hash and mask-generation fields are left out when their hash OID equals the
      // constructor default, so a default object encodes only the [2] and [3] fields.
      if (this.HashAlgorithm != null && this.HashAlgorithm.Oid.Value != "1.3.14.3.2.26") {
        n = new DerEncoder();
        this.HashAlgorithm.Encode(n);
        n.WrapInTag(160);
        c.WriteEncoded(n.ToArray());
      }

      DerEncoder r;
      if (MaskGen != null && MaskGen.HashAlgorithm != null && MaskGen.HashAlgorithm.Oid.Value != "1.3.14.3.2.26") {
        r = new DerEncoder();
        MaskGen.Encode(r);
        r.WrapInTag(161);
        c.WriteEncoded(r.ToArray());
      }

      DerEncoder s = new DerEncoder();
      this.PSource.Encode(s);
      s.WrapInTag(162);
      c.WriteEncoded(s.ToArray());
      DerEncoder @as = new DerEncoder();
      TrailerField.Encode(@as);
      @as.WrapInTag(163);
      c.WriteEncoded(@as.ToArray());
      c.WrapInTag(Tag);
      b.WriteEncoded(c.ToArray());
    }
  }
}
