/*
 * Inside the caller's tag, reads the subject key identifier, then an optional GeneralizedTime
 * date, and then optional extra attributes, which are read only after a date.
 */
namespace SftpClient {
internal sealed class RecipientKeyIdentifier {
  public byte[] SubjectKeyId = SessionBase.emptyBytes;
  public string Date = null;
  public OidWithParameters ExtraAttributes = null;
  
  public void Decode(Asn1Reader reader, int tag) {
    reader.BeginTag(tag);
    SubjectKeyId = reader.ReadBytes();
    // Any element after the identifier is taken as the date. Date and ExtraAttributes stay null
    // when absent.
    if (reader.HasMore()) {
      
      Date = reader.ReadGeneralizedTime();
      if (reader.HasMore()) {
        ExtraAttributes = new OidWithParameters();
        ExtraAttributes.Decode(reader);
      }
    }
    reader.EndTag();
  }
}
}
