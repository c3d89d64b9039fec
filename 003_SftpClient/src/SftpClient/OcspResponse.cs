/*
 * Reads a response status and, when a tag 160 element follows, reads its body into ResponseBody.
 * Bytes taken with GetMarkedBytes after the sequence go into ExtraData.
 */
namespace SftpClient {
internal sealed class OcspResponse {
	public int Status;
	public void ReadFrom(Asn1Reader reader) {
		reader.Mark();
		reader.BeginSequence();
		Status = reader.ReadEnumerated();
		if (reader.HasMore()) {
			int tag = reader.PeekTag();
			if (tag == 160) {
				reader.BeginTag(tag);
				ResponseBody = new ResponseBytes();
				ResponseBody.ReadFrom(reader);
				reader.EndTag();
			}
		}
		reader.EndSequence();
		ExtraData = reader.GetMarkedBytes();
	}
	/// <summary>
	/// Status values other than 0 to 3, 5 and 6 give the generic text. For example, 4 returns
	/// "Unknown response status: 4".
	/// </summary>
	public string GetStatusText() {
		switch (Status) {
		case 0:
			return "OK";
		case 1:
			return "Illegal confirmation request";
		case 2:
			return "Internal error in issuer";
		case 3:
			return "Try again later";
		case 5:
			return "Must sign the request";
		case 6:
			return "Request unauthorized";
		default:
			return "Unknown response status: " + Status.ToString();
		}
	}
	public ResponseBytes ResponseBody = null;
	public byte[] ExtraData = SessionBase.emptyBytes;
}
}
