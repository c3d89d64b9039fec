/*
 * A DER set (tag 49) of SignerInfo items; CreateItem supplies a new SignerInfo for each decoded
 * element, and encoding throws SshException 222 if any item is of another type.
 */
namespace SftpClient {
  using System;

  internal sealed class SignerInfoSet : DerSetOf {
    public SignerInfoSet() {
      ((DerValue)this).Tag = 49;
    }

    public override void Encode(DerEncoder b) {
      DerEncoder c = new DerEncoder();
      for (int i = 0; i < Items.Count; i++) {
        if (!(Items[i] is SignerInfo)) throw new SshException(222, "Type validation error in SignerInfos.");
        ((SignerInfo)Items[i]).Encode(c);
      }

      c.WrapInTag(((DerValue)this).Tag);
      b.WriteEncoded(c.ToArray());
    }

    protected internal override DerValue CreateItem() {
      return new SignerInfo();
    }
  }
}
