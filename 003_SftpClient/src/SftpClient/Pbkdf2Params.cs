/*
 * Reads and writes PBKDF2 parameters: a salt given directly or through a source algorithm, an
 * iteration count, an optional key length and an optional PRF. An absent key length becomes -1,
 * and an absent PRF becomes the default PRF OID. Encode omits both again, so a decode followed by
 * an encode keeps them absent.
 */
namespace SftpClient {
internal sealed class Pbkdf2Params {
  public byte[] Salt = null;
  public AlgorithmIdentifier3 SaltSource = new AlgorithmIdentifier3();
  public int IterationCount = 0;
  public int KeyLength = -1;
  public AlgorithmIdentifier3 Prf = new AlgorithmIdentifier3();
  
  public void Decode(Asn1Reader reader) {
    reader.BeginSequence();
    int tag = reader.PeekTag();
    // Tag 4 is an OCTET STRING salt, and tag 48 is a SEQUENCE naming the salt source. Any other
    // tag throws SshException 446.
    if (tag == 4) {
      Salt = reader.ReadBytes();
    } else {
      if (tag == 48) {
        SaltSource.ReadFrom(reader);
      } else {
        throw new SshException(446, "CAsnPBKDF2Params: parse failed");
      }
    }
    IterationCount = reader.ReadInteger();
    if (reader.PeekTag() == 2) {
      KeyLength = reader.ReadInteger();
    }
    if (reader.PeekTag() == 48) {
      Prf.ReadFrom(reader);
    } else {
      // When no PRF SEQUENCE follows, the PBKDF2 default PRF OID is filled in, with null
      // parameters.
      Prf.Algorithm = "1.2.840.113549.2.7";
      Prf.Parameters = null;
    }
    reader.EndSequence();
  }
  public void Encode(AsnBuilder builder) {
    builder.BeginSequence();
    if (Salt != null) {
      builder.WriteOctetString(Salt);
    } else {
      // Encode needs either Salt or a non-empty SaltSource.Algorithm, and with neither it throws
      // 446. When both are set, Salt is written.
      if (SaltSource.Algorithm.Length > 0) {
        SaltSource.WriteTo(builder);
      } else {
        throw new SshException(446, "CAsnPBKDF2Params: build failed");
      }
    }
    builder.WriteInteger(IterationCount);
    // A KeyLength of 0 is written. Only negative values are left out.
    if (KeyLength >= 0) {
      builder.WriteInteger(KeyLength);
    }
    if (Prf.Algorithm.Length > 0 && Prf.Algorithm != "1.2.840.113549.2.7") {
      Prf.WriteTo(builder);
    }
    builder.EndSequence();
  }
}
}
