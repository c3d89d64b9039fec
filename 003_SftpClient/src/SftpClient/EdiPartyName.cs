/*
 * Reads a tagged party name as raw elements. The first element is always read; an element with tag
 * 48 and one with tag 49 are read only when each comes next.
 */
namespace SftpClient {
internal sealed class EdiPartyName {
	public byte[] NameAssigner = SessionBase.emptyBytes;
	public byte[] PartyName = null;
	public byte[] DirectoryString = null;
	public void ReadFrom(Asn1Reader reader, int tag) {
		reader.BeginTag(tag);
		this.NameAssigner = reader.ReadElement();
		if (reader.HasMore() && reader.PeekTag() == 48) {
			this.PartyName = reader.ReadElement();
		}
		if (reader.HasMore() && reader.PeekTag() == 49) {
			this.DirectoryString = reader.ReadElement();
		}
		reader.EndTag();
	}
}
}
