/*
 * Chooses one of three forms by the next tag. Primitive [0] (128) gives SubjectKeyId, constructed
 * [1] (161) gives an OriginatorPublicKey, and any other tag gives an IssuerAndSerialNumber. Only
 * one field is set.
 */
namespace SftpClient {
internal sealed class OriginatorIdentifierOrKey {
  public IssuerAndSerialNumber IssuerAndSerial = null;
  public byte[] SubjectKeyId = null;
  public OriginatorPublicKey PublicKey = null;
  
  public void Decode(Asn1Reader reader) {
    
    int tag = reader.PeekTag();
    if (tag == 128) {
      
      SubjectKeyId = reader.ReadBytes();
    } else {
      if (tag == 161) {
        PublicKey = new OriginatorPublicKey();
        PublicKey.Decode(reader, tag);
      } else {
        IssuerAndSerial = new IssuerAndSerialNumber();
        IssuerAndSerial.ReadFrom(reader);
      }
    }
  }
}
}
