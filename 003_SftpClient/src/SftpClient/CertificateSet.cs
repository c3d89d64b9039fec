/*
 * A DER set (tag 49) whose items are created and encoded as CertificateChoice3 values; SignedData
 * retags it 160.
 */
namespace SftpClient {
  using System;

  internal sealed class CertificateSet : DerSetOf {
    public CertificateSet() {
      ((DerValue)this).Tag = 49;
    }

    public override void Encode(DerEncoder b) {
      DerEncoder c = new DerEncoder();
      // Each item is cast to CertificateChoice3, so an item of any other type makes encoding fail.
      for (int i = 0; i < Items.Count; i++) {
        if (!(Items[i] is DerValue)) throw new SshException(222, "Type validation error in ExtendedCertificatesAndCertificates.");
        ((CertificateChoice3)Items[i]).Encode(c);
      }

      c.WrapInTag(((DerValue)this).Tag);
      b.WriteEncoded(c.ToArray());
    }

    protected internal override DerValue CreateItem() {
      return new CertificateChoice3();
    }
  }
}
