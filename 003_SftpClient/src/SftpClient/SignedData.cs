/*
 * Decodes and encodes a DER sequence of a version, a digest algorithm set, encapsulated content,
 * optional certificates under 160, optional CRLs under 161 and signer infos. Every field is
 * guarded by its IsComplete flag, so a call that returns early resumes at the first unfinished
 * field on the next call. The presence of each optional field is decided once by peeking the next
 * tag, and two flags keep that decision across calls.
 */
namespace SftpClient {
  using System;

  internal sealed class SignedData : DerValue {
    internal DerInteger Version = new DerInteger();

    internal DigestAlgorithmSet DigestAlgorithms = new DigestAlgorithmSet();

    internal ContentInfo2 EncapContentInfo = new ContentInfo2();

    internal CertificateSet Certificates = new CertificateSet();

    internal TaggedValue Crls = new TaggedValue();

    internal SignerInfoSet SignerInfos = new SignerInfoSet();

    private bool certificatesChecked = false;

    private bool crlsChecked = false;

    public SignedData() {
      Tag = 48;
      ((DerValue)this.Certificates).Tag = 160;
      Crls.SetPresent(false);
    }

    /// <summary>
    /// The reader goes only to the encapsulated ContentInfo2, which hands it to the content class
    /// it creates.
    /// </summary>
    public SignedData(IAsyncReader b) {
      this.EncapContentInfo = new ContentInfo2(b);
      Tag = 48;
      ((DerValue)this.Certificates).Tag = 160;
      Crls.SetPresent(false);
    }

    public override void Encode(DerEncoder b) {
      DerEncoder c = new DerEncoder();
      // Encode always writes version 1, whatever Version held before.
      this.Version.Value = 1;
      this.Version.Encode(c);
      DigestAlgorithms.Encode(c);
      this.EncapContentInfo.Encode(c);
      if (this.Certificates.IsPresent()) {
        this.Certificates.SetTag(160);
        this.Certificates.Encode(c);
      }

      if (Crls.IsPresent()) {
        Crls.SetTag(161);
        Crls.Encode(c);
      }

      SignerInfos.Encode(c);
      c.WrapInTag(Tag);
      b.WriteEncoded(c.ToArray());
    }

    protected internal override int DecodeBody(byte[] b, int c) {
      if (!this.Version.IsComplete) {
        c = this.Version.Decode(b, c);
        if (!this.Version.IsComplete) {
          return c;
        }
      }

      if (!DigestAlgorithms.IsComplete) {
        c = DigestAlgorithms.Decode(b, c);
        if (!DigestAlgorithms.IsComplete) {
          return c;
        }
      }

      if (!this.EncapContentInfo.IsComplete) {
        c = this.EncapContentInfo.Decode(b, c);
        if (!this.EncapContentInfo.IsComplete) {
          return c;
        }
      }

      // A tag can only be peeked with a byte available, so an empty remainder returns and waits;
      // any tag other than 160 marks the certificates absent.
      if (certificatesChecked == false) {
        if (!(c < b.Length)) {
          return c;
        }

        CheckCertificates(b, c);
      }

      if (this.Certificates.IsPresent()) {
        if (!this.Certificates.IsComplete) {
          c = this.Certificates.Decode(b, c);
          if (!this.Certificates.IsComplete) {
            return c;
          }
        }
      }

      if (crlsChecked == false) {
        if (!(c < b.Length)) {
          return c;
        }

        CheckCrls(b, c);
      }

      if (Crls.IsPresent()) {
        if (!Crls.IsComplete) {
          c = Crls.Decode(b, c);
          if (!Crls.IsComplete) {
            return c;
          }
        }
      }

      // Signer infos are required, and decoding completes only after them.
      if (!SignerInfos.IsComplete) {
        c = SignerInfos.Decode(b, c);
        if (!SignerInfos.IsComplete) {
          return c;
        }
      }

      c = base.FinishDecode(b, c);
      return c;
    }

    /// <summary>
    /// Only tag 160 counts as certificates; CheckCrls applies the same rule with 161.
    /// </summary>
    private void CheckCertificates(byte[] b, int c) {
      if (base.PeekTag(b, c) == 160) {
        this.Certificates.SetPresent(true);
      }
      else {
        this.Certificates.SetPresent(false);
      }

      certificatesChecked = true;
    }

    private void CheckCrls(byte[] b, int c) {
      if (base.PeekTag(b, c) == 161) {
        Crls.SetPresent(true);
      }
      else {
        Crls.SetPresent(false);
      }

      crlsChecked = true;
    }
  }
}
