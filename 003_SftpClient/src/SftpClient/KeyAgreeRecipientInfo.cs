/*
 * Decodes a key-agreement recipient inside the caller's tag. It reads version, the originator
 * wrapped in explicit [0], optional user keying material, the key-encryption algorithm, and then a
 * SEQUENCE of RecipientEncryptedKey entries. Each step continues where the last stopped, so this
 * order must match the encoding.
 */
using System;
using System.Collections.Generic;
namespace SftpClient {
internal sealed class KeyAgreeRecipientInfo {
  public int Version = 3;
  public OriginatorIdentifierOrKey Originator = new OriginatorIdentifierOrKey();
  public byte[] UserKeyingMaterial = null;
  public AlgorithmIdentifier3 KeyEncryptionAlgorithm = new AlgorithmIdentifier3();
  public List<RecipientEncryptedKey> RecipientEncryptedKeys = new List<RecipientEncryptedKey>();
  
  public void Decode(Asn1Reader reader, int tag) {
    reader.BeginTag(tag);
    
    Version = reader.ReadInteger();
    reader.BeginTag(160);
    Originator.Decode(reader);
    reader.EndTag();
    // The user keying material [1] is optional and is read only when its tag is next.
    if (reader.PeekTag() == 161) {
      reader.BeginTag(161);
      
      // UserKeyingMaterial stays null, rather than empty, when the [1] element is absent.
      UserKeyingMaterial = reader.ReadBytes();
      reader.EndTag();
    }
    KeyEncryptionAlgorithm.ReadFrom(reader);
    // Entries are appended in encoded order, and an empty SEQUENCE leaves RecipientEncryptedKeys
    // empty.
    reader.BeginSequence();
    while (reader.HasMore()) {
      RecipientEncryptedKey encryptedKey = new RecipientEncryptedKey();
      encryptedKey.Decode(reader);
      RecipientEncryptedKeys.Add(encryptedKey);
    }
    reader.EndSequence();
    reader.EndTag();
  }
}
}
