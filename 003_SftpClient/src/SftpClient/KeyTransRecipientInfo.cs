/*
 * Decodes a SEQUENCE of version, recipient identifier, key-encryption algorithm and encrypted key,
 * in that order. RecipientInfo selects this form when the next tag is a plain SEQUENCE (48).
 */
using System;
namespace SftpClient {
internal sealed class KeyTransRecipientInfo {
  public int Version = 0;
  public KeyTransRecipientId RecipientId = new KeyTransRecipientId();
  public AlgorithmIdentifier3 KeyEncryptionAlgorithm = new AlgorithmIdentifier3();
  public byte[] EncryptedKey = SessionBase.emptyBytes;
  
  public void Decode(Asn1Reader reader) {
    
    reader.BeginSequence();
    Version = reader.ReadInteger();
    RecipientId.Decode(reader);
    KeyEncryptionAlgorithm.ReadFrom(reader);
    EncryptedKey = reader.ReadBytes();
    reader.EndSequence();
  }
}
}
