/*
 * A DER set (tag 49) of DigestAlgorithmIdentifier items; decoding creates each item through
 * CreateItem.
 */
namespace SftpClient {
  using System;

  internal sealed class DigestAlgorithmSet : DerSetOf {
    public DigestAlgorithmSet() {
      ((DerValue)this).Tag = 49;
    }

    public override void Encode(DerEncoder b) {
      DerEncoder c = new DerEncoder();
      for (int i = 0; i < Items.Count; i++) {
        // An item of any other type stops encoding with SshException 222 before anything is
        // written to b.
        if (!(Items[i] is DigestAlgorithmIdentifier)) throw new SshException(222, "Type validation error in DigestAlgorithmIdentifiers.");
        ((DigestAlgorithmIdentifier)Items[i]).Encode(c);
      }

      c.WrapInTag(((DerValue)this).Tag);
      b.WriteEncoded(c.ToArray());
    }

    protected internal override DerValue CreateItem() {
      return new DigestAlgorithmIdentifier();
    }
  }
}
