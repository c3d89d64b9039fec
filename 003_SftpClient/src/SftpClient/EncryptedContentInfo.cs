/*
 * Decodes the content type OID, the content-encryption algorithm and the optional encrypted
 * content, collecting that content in a ByteBuffer2. EncryptedContent stays null when the content
 * is absent.
 */
namespace SftpClient {
internal sealed class EncryptedContentInfo {
  public string ContentType = "";
  public AlgorithmIdentifier3 ContentEncryptionAlgorithm = new AlgorithmIdentifier3();
  public ByteBuffer2 EncryptedContent = null;
  public bool IsConstructed = true;
  
  public void Decode(Asn1Reader reader) {
    
    reader.BeginSequence();
    ContentType = reader.ReadOid();
    ContentEncryptionAlgorithm.ReadFrom(reader);
    if (reader.HasMore()) {
      EncryptedContent = new ByteBuffer2();
      // Bit 32 of the tag marks a constructed encoding, whose octet chunks under [0] are appended
      // in order. A primitive encoding is a single chunk.
      if ((reader.PeekTag() & 32) == 32) {
        reader.BeginTag(160);
        while (reader.HasMore()) {
          EncryptedContent.Append(reader.ReadOctets());
        }
        reader.EndTag();
      } else {
        EncryptedContent.Append(reader.ReadOctets());
      }
    }
    reader.EndSequence();
  }
}
}
