/*
 * Decodes a SEQUENCE of an OID and one optional element kept as raw bytes. Parameters stays null
 * when the SEQUENCE ends after the OID.
 */
namespace SftpClient {
internal sealed class OidWithParameters {
  public string Oid = "";
  public byte[] Parameters = null;
  
  public void Decode(Asn1Reader reader) {
    
    reader.BeginSequence();
    Oid = reader.ReadOid();
    if (reader.HasMore()) {
      
      Parameters = reader.ReadElement();
    }
    reader.EndSequence();
  }
}
}
