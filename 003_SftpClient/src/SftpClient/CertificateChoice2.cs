/*
 * Decodes a choice by the next tag. Context tag [1] constructed (161) becomes an
 * ExtendedCertificate2, and any other tag is read as a RawCertificate. The other field stays null.
 */
namespace SftpClient {
internal sealed class CertificateChoice2 {
  public RawCertificate Certificate = null;
  public ExtendedCertificate2 Extended = null;
  
  public void Decode(Asn1Reader reader) {
    
    int tag = reader.PeekTag();
    if (tag == 161) {
      Extended = new ExtendedCertificate2();
      Extended.Decode(reader, 161);
    } else {
      Certificate = new RawCertificate();
      Certificate.ReadFrom(reader);
    }
  }
}
}
