// CertificateChoice2, a renamed copy of CertificateChoice, names the certificate it reads
// RawCertificate: it is X509Certificate.
global using RawCertificate = SftpClient.X509Certificate;
