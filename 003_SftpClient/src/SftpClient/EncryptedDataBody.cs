/*
 * Decodes a SEQUENCE holding a version integer, followed by the EncryptedContentInfo that fills
 * EncryptedContent.
 */
using System;
namespace SftpClient {
internal sealed class EncryptedDataBody {
  public int Version = 0;
  internal EncryptedContentInfo EncryptedContent = new EncryptedContentInfo();
  
  public void Decode(Asn1Reader reader) {
    
    reader.BeginSequence();
    Version = reader.ReadInteger();
    EncryptedContent.Decode(reader);
    reader.EndSequence();
  }
}
}
