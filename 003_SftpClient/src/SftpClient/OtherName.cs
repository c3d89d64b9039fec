/*
 * Reads a tagged type OID followed by the raw encoded value element, which is not decoded any
 * further.
 */
namespace SftpClient {
internal sealed class OtherName {
	public string TypeId = "";
	public byte[] Value = SessionBase.emptyBytes;
	public void ReadFrom(Asn1Reader reader, int tag) {
		reader.BeginTag(tag);
		this.TypeId = reader.ReadOid();
		Value = reader.ReadElement();
		reader.EndTag();
	}
}
}
