/*
 * Reads a tagged address as raw elements: a first element only if its tag is 160, then the next
 * element whatever its tag.
 */
namespace SftpClient {
internal sealed class X400Address {
	public byte[] PersonalName = null;
	public byte[] BuiltInStandard = SessionBase.emptyBytes;
	public void ReadFrom(Asn1Reader reader, int tag) {
		reader.BeginTag(tag);
		if (reader.PeekTag() == 160) {
			PersonalName = reader.ReadElement();
		}
		this.BuiltInStandard = reader.ReadElement();
		reader.EndTag();
	}
}
}
