/*
 * Reads a tagged format OID followed by one raw element that holds the certificate in that format.
 */
namespace SftpClient {
internal sealed class OtherCertificate {
	public string FormatOid = "";
	public byte[] FormatValue = SessionBase.emptyBytes;
	public void ReadFrom(Asn1Reader reader, int tag) {
		reader.BeginTag(tag);
		FormatOid = reader.ReadOid();
		FormatValue = reader.ReadElement();
		reader.EndTag();
	}
}
}
