using System.Collections.Generic;

namespace SftpClient
{
  /// <summary>
  /// One attribute of a PKCS#10 certificate request (RFC 2986): its type OID (w.F) and its values
  /// (a); CertEncoder.h writes it into the request's attribute set.
  /// </summary>
  internal sealed class CsrRequest {
    internal sealed class AttributeType { internal string F = ""; }

    internal AttributeType w = new AttributeType();
    internal List<Asn1Object> a = new List<Asn1Object>();
  }
}
