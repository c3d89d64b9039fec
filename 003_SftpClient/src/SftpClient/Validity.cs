/*
 * Reads and writes the not-before and not-after times as strings through ReadTimeString and
 * WriteTime, in that order.
 */
namespace SftpClient {
internal sealed class Validity {
	public string NotBefore = "";
	public string NotAfter = "";
	public void ReadFrom(Asn1Reader reader) {
		reader.BeginSequence();
		this.NotBefore = reader.ReadTimeString();
		NotAfter = reader.ReadTimeString();
		reader.EndSequence();
	}
	public void WriteTo(AsnBuilder writer) {
		writer.BeginSequence();
		writer.WriteTime(this.NotBefore);
		writer.WriteTime(NotAfter);
		writer.EndSequence();
	}
}
}
