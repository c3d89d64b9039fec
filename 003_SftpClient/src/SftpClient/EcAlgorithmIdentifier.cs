/*
 * Encode-only value: one encoder writes a sequence start, a fixed algorithm OID and CurveOid; a
 * second starts a sequence, adds those bytes and KeyData with tag 3, and writes the result to b.
 */
namespace SftpClient {
  internal sealed class EcAlgorithmIdentifier : DerValue {
    internal string CurveOid;

    internal byte[] KeyData;

    public EcAlgorithmIdentifier() {
      Tag = 48;
    }

    public override void Encode(DerEncoder b) {
      DerEncoder c = new DerEncoder();
      c.BeginSequence();
      c.WriteOid("1.2.840.10045.2.1");
      c.WriteOid(this.CurveOid);
      DerEncoder i = new DerEncoder();
      i.BeginSequence();
      i.WriteEncoded(c.ToArray());
      i.WriteTagged(this.KeyData, 3);
      b.WriteEncoded(i.ToArray());
    }
  }
}
