/*
 * Chooses the form by the next tag. Constructed [0] (160) is decoded as a RecipientKeyIdentifier,
 * and any other tag as an IssuerAndSerialNumber. The unused field stays null.
 */
namespace SftpClient {
internal sealed class KeyAgreeRecipientId {
  public IssuerAndSerialNumber IssuerAndSerial = null;
  public RecipientKeyIdentifier RecipientKeyId = null;
  
  public void Decode(Asn1Reader reader) {
    
    int tag = reader.PeekTag();
    if (tag == 160) {
      RecipientKeyId = new RecipientKeyIdentifier();
      RecipientKeyId.Decode(reader, tag);
    } else {
      IssuerAndSerial = new IssuerAndSerialNumber();
      IssuerAndSerial.ReadFrom(reader);
    }
  }
}
}
