/*
 * Opens the tag given by the caller, reads an OID, keeps the next element as raw bytes in
 * Parameters, and then closes the tag.
 */
namespace SftpClient {
internal sealed class ExtendedCertificate2 {
  public string ObjectId = "";
  public byte[] Parameters = SessionBase.emptyBytes;
  
  
  public void Decode(Asn1Reader reader, int tag) {
    reader.BeginTag(tag);
    
    
    ObjectId = reader.ReadOid();
    
    Parameters = reader.ReadElement();
    
    
    
    reader.EndTag();
  }
}
}
