/*
 * Decodes a SEQUENCE of a KeyAgreeRecipientId choice followed by the encrypted key bytes.
 */
namespace SftpClient {
internal sealed class RecipientEncryptedKey {
  public KeyAgreeRecipientId RecipientId = new KeyAgreeRecipientId();
  public byte[] EncryptedKey = SessionBase.emptyBytes;
  
  public void Decode(Asn1Reader reader) {
    
    reader.BeginSequence();
    RecipientId.Decode(reader);
    
    EncryptedKey = reader.ReadBytes();
    reader.EndSequence();
  }
}
}
