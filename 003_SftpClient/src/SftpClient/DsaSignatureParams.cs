/*
 * Encode-only value: an outer sequence holding a sequence with ParameterOid, followed by
 * ParameterData written through WriteTagged with tag 3.
 */
namespace SftpClient {
  internal sealed class DsaSignatureParams : DerValue {
    internal string ParameterOid;

    internal byte[] ParameterData;

    public DsaSignatureParams() {
      Tag = 48;
    }

    public override void Encode(DerEncoder b) {
      DerEncoder c = new DerEncoder();
      c.OpenSequence();
      c.OpenSequence();
      c.WriteOid(ParameterOid);
      c.CloseSequence();
      c.WriteTagged(ParameterData, 3);
      c.CloseSequence();
      b.WriteEncoded(c.ToArray());
    }
  }
}
