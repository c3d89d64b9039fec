/*
 * Decodes an algorithm identifier and the public key bits, then parses the key into KeyValue
 * according to the algorithm OID. Encoding writes only Algorithm and PublicKeyBits, so KeyValue
 * has no effect on the output.
 */
namespace SftpClient {
  using System;

  internal sealed class SubjectPublicKeyInfo2 : DerValue {
    internal AlgorithmIdentifierBase Algorithm = new AlgorithmIdentifierBase();

    internal AsnEncoder PublicKeyBits = new AsnEncoder();

    internal DerValue KeyValue = null;

    public SubjectPublicKeyInfo2() {
      Tag = 48;
    }

    public override void Encode(DerEncoder b) {
      DerEncoder c = new DerEncoder();
      Algorithm.Encode(c);
      this.PublicKeyBits.Encode(c);
      c.WrapInTag(Tag);
      b.WriteEncoded(c.ToArray());
    }

    protected internal override int DecodeBody(byte[] b, int c) {
      c = Algorithm.Decode(b, c);
      if (!Algorithm.IsComplete) {
        return c;
      }
      else {
        c = this.PublicKeyBits.Decode(b, c);
        if (!this.PublicKeyBits.IsComplete) {
          return c;
        }
        else {
          byte[] i = this.PublicKeyBits.Data;
          // The first byte of the bits must be zero; it is dropped and the rest is parsed. For
          // example Data {0, 0x30, ...} gives r {0x30, ...}, one byte shorter.
          if (i[0] != 0) {
            throw new SshException(225, "Unrecognized public key format.");
          }

          byte[] r = new byte[i.Length - 1];
          Array.Copy(i, 1, r, 0, r.Length);
          // Two OIDs parse r as an RsaPublicKey sequence and one parses it as a DerBigInteger; the
          // other listed OIDs keep r unparsed in an AsnEncoder, and any other OID throws
          // SshException 225 naming it.
          if (Algorithm.Oid.Value == "1.2.840.113549.1.1.1" || Algorithm.Oid.Value == "1.2.840.113549.1.1.10") {
            KeyValue = new RsaPublicKey();
            KeyValue.Decode(r, 0);
          }
          else if (Algorithm.Oid.Value == "1.2.840.10040.4.1") {
            KeyValue = new DerBigInteger();
            KeyValue.Decode(r, 0);
          }
          else if (Algorithm.Oid.Value == "1.2.840.10045.2.1") {
            KeyValue = new AsnEncoder(r);
          }
          else if (Algorithm.Oid.Value == "1.3.101.112" || Algorithm.Oid.Value == "1.3.101.113") {
            KeyValue = new AsnEncoder(r);
          }
          else if (Algorithm.Oid.Value == "1.3.101.110" || Algorithm.Oid.Value == "1.3.101.111") {
            KeyValue = new AsnEncoder(r);
          }
          else {
            throw new SshException(225, "Unrecognized public key format (algorithm: " + Algorithm.Oid.Value + ").");
          }

          c = FinishDecode(b, c);
          return c;
        }
      }
    }
  }
}
