/*
 * Inside the caller's tag, reads a type OID and keeps the next element as raw bytes in OtherValue.
 */
namespace SftpClient {
internal sealed class OtherRecipientInfo {
  public string OtherType = "";
  public byte[] OtherValue = SessionBase.emptyBytes;
  
  public void Decode(Asn1Reader reader, int tag) {
    reader.BeginTag(tag);
    OtherType = reader.ReadOid();
    OtherValue = reader.ReadElement();
    reader.EndTag();
  }
}
}
