/*
 * Decodes a recipient entry inside the caller's tag (162 from RecipientInfo). It reads version,
 * KekIdentifier, key-encryption algorithm and encrypted key, in that order. Version starts at 4
 * and is then overwritten by the decoded value.
 */
using System;
namespace SftpClient {
internal sealed class KekRecipientInfo {
  public int Version = 4;
  public KekIdentifier KekId = new KekIdentifier();
  public AlgorithmIdentifier3 KeyEncryptionAlgorithm = new AlgorithmIdentifier3();
  public byte[] EncryptedKey = SessionBase.emptyBytes;
  
  public void Decode(Asn1Reader reader, int tag) {
    reader.BeginTag(tag);
    Version = reader.ReadInteger();
    KekId.Decode(reader);
    KeyEncryptionAlgorithm.ReadFrom(reader);
    EncryptedKey = reader.ReadOctets();
    
    reader.EndTag();
  }
}
}
