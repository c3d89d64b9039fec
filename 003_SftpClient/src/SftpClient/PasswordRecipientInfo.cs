/*
 * Decodes a password recipient inside the caller's tag: version, optional KDF algorithm under [0],
 * encryption scheme and encrypted key. KdfAlgorithm stays null unless the [0] element comes next.
 */
using System;
namespace SftpClient {
internal sealed class PasswordRecipientInfo {
  public int Version = 0;
  public AlgorithmIdentifier3 KdfAlgorithm = null;
  public AlgorithmIdentifier3 EncryptionScheme = new AlgorithmIdentifier3();
  public byte[] EncryptedKey = SessionBase.emptyBytes;
  
  public void Decode(Asn1Reader reader, int tag) {
    reader.BeginTag(tag);
    
    Version = reader.ReadInteger();
    if (reader.PeekTag() == 160) {
      KdfAlgorithm = new AlgorithmIdentifier3();
      KdfAlgorithm.ReadFromTagged(reader, 160);
    }
    EncryptionScheme.ReadFrom(reader);
    EncryptedKey = reader.ReadOctets();
    reader.EndTag();
  }
}
}
