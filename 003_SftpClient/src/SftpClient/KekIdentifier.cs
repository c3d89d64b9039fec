/*
 * Decodes a SEQUENCE of key identifier bytes, followed by an optional GeneralizedTime date and
 * optional other attributes.
 */
namespace SftpClient {
internal sealed class KekIdentifier {
  public byte[] KeyIdentifier = SessionBase.emptyBytes;
  public string Date = null;
  public OidWithParameters OtherAttributes = null;
  
  public void Decode(Asn1Reader reader) {
    reader.BeginSequence();
    KeyIdentifier = reader.ReadBytes();
    // Any element after the identifier is read as the date. OtherAttributes is read only after a
    // date, and both stay null when absent.
    if (reader.HasMore()) {
      Date = reader.ReadGeneralizedTime();
      if (reader.HasMore()) {
        OtherAttributes = new OidWithParameters();
        OtherAttributes.Decode(reader);
      }
    }
    reader.EndSequence();
  }
}
}
