/*
 * Decodes a signed-data body in encoded order: version, SET of digest algorithms, encapsulated
 * content, optional [0] certificates, optional [1] CRLs, then the SET of signer infos. The
 * digest-algorithm and signer lists are appended to and not cleared. Certificates and Crls are
 * created only when their tag is present.
 */
using System;
using System.Collections.Generic;
namespace SftpClient {
internal sealed class SignedDataBody {
  public int Version = 0;
  public List<AlgorithmIdentifier3> DigestAlgorithms = new List<AlgorithmIdentifier3>();
  public EncapsulatedContentInfo EncapContent = new EncapsulatedContentInfo();
  public List<CertificateChoice> Certificates = null;
  public List<CertificateChoice2> Crls = null;
  public List<SignerInfo2> SignerInfos = new List<SignerInfo2>();
  
  public void Decode(Asn1Reader reader) {
    
    reader.BeginSequence();
    Version = reader.ReadInteger();
    reader.BeginSet();
    while (reader.HasMore()) {
      AlgorithmIdentifier3 algorithm = new AlgorithmIdentifier3();
      algorithm.ReadFrom(reader);
      DigestAlgorithms.Add(algorithm);
    }
    reader.EndSet();
    EncapContent.Decode(reader);
    // A null Certificates or Crls means the part was absent, and an empty list means present but
    // empty. The [1] set is checked after [0], so CRLs are found only in that order.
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
    if (reader.PeekTag() == 161) {
      reader.BeginTag(161);
      Crls = new List<CertificateChoice2>();
      while (reader.HasMore()) {
        CertificateChoice2 crl = new CertificateChoice2();
        crl.Decode(reader);
        Crls.Add(crl);
      }
      reader.EndTag();
    }
    // The signer SET is read unconditionally, so it must follow any certificate and CRL sets.
    reader.BeginSet();
    while (reader.HasMore()) {
      SignerInfo2 signerInfo = new SignerInfo2();
      signerInfo.ReadFrom(reader);
      SignerInfos.Add(signerInfo);
    }
    reader.EndSet();
    reader.EndSequence();
  }
}
}
