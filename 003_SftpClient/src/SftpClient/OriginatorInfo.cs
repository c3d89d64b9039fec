/*
 * Decodes the optional certificate set [0] and CRL set [1] inside the caller's tag. A null list
 * means the part was absent, and an empty list means it was present with no entries.
 */
using System.Collections.Generic;
namespace SftpClient {
internal sealed class OriginatorInfo {
  public List<CertificateChoice> Certificates = null;
  public List<CertificateChoice2> CrlEntries = null;
  
  public void Decode(Asn1Reader reader, int tag) {
    reader.BeginTag(tag);
    if (reader.HasMore()) {
      if (reader.PeekTag() == 160) {
        reader.BeginTag(160);
        Certificates = new List<CertificateChoice>();
        while (reader.HasMore()) {
          CertificateChoice certificate = new CertificateChoice();
          certificate.ReadFrom(reader);
          Certificates.Add(certificate);
        }
        reader.EndTag();
      }
      // The [1] set is looked for only after the [0] set, so it must follow that set in the
      // encoding. An empty wrapper leaves both lists null.
      if (reader.HasMore()) {
        if (reader.PeekTag() == 161) {
          reader.BeginTag(161);
          CrlEntries = new List<CertificateChoice2>();
          while (reader.HasMore()) {
            CertificateChoice2 crl = new CertificateChoice2();
            crl.Decode(reader);
            CrlEntries.Add(crl);
          }
          reader.EndTag();
        }
      }
    }
    reader.EndTag();
  }
}
}
