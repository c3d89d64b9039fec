/*
 * Writes a certificate with its issuer certificate, subject, algorithm, extension strings, data
 * bytes and a chain given as a list of byte arrays.
 */
using System.Collections.Generic;

namespace SftpClient {
  internal interface IUploadWriter {
    void Write(NativeCertificate certificate, NativeCertificate issuerCertificate, string subject, string algorithm, List<string> extensions, byte[] data, List<byte[]> chain);
  }
}
