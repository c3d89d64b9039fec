/*
 * Picks the form by tag. Primitive [0] (128) yields SubjectKeyId bytes, and any other tag yields
 * an IssuerAndSerialNumber. The unused field stays null.
 */
namespace SftpClient {
internal sealed class KeyTransRecipientId {
  public IssuerAndSerialNumber IssuerAndSerial = null;
  public byte[] SubjectKeyId = null;
  
  public void Decode(Asn1Reader reader) {
    
    if (reader.PeekTag() == 128) {
      
      SubjectKeyId = reader.ReadBytes();
    } else {
      IssuerAndSerial = new IssuerAndSerialNumber();
      IssuerAndSerial.ReadFrom(reader);
    }
  }
}
}
