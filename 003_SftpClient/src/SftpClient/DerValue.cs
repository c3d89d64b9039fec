// The incremental BER element under the name the DER copy of the structures uses: DerValue is
// Asn1Object, and these are the names its callers read the OID symbol table by.
global using DerValue = SftpClient.Asn1Object;

namespace SftpClient {
  internal partial class Asn1Object {
    public static System.Collections.Hashtable OidNames { get { return OidSymbols; } }
    public static string GetOidName(string oid) { return LookupSymbol(oid); }
  }
}
