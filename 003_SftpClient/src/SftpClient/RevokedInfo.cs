/*
 * Reads a tagged revocation time and, if more follows, a reason under tag 160. Reason stays -1
 * when it is absent.
 */
namespace SftpClient {
internal sealed class RevokedInfo {
	public string RevocationTime = "";
	public int Reason = -1;
	public void ReadFrom(Asn1Reader reader, int tag) {
		reader.BeginTag(tag);
		RevocationTime = reader.ReadGeneralizedTime();
		if (reader.HasMore()) {
			reader.BeginTag(160);
			Reason = reader.ReadEnumerated();
			reader.EndTag();
		}
		reader.EndTag();
	}
}
}
