/*
 * Reads a holder sequence of three optional parts: base certificate (tag 160), entity names (tag
 * 161) and object digest (tag 162). They are recognized only in that order, and absent parts stay
 * null.
 */
using System.Collections.Generic;
namespace SftpClient {
internal sealed class V2Holder {
	public IssuerSerial2 BaseCertificate = null;
	public List<GeneralName2> EntityNames = null;
	public ObjectDigestInfo ObjectDigest = null;
	public void ReadFrom(Asn1Reader reader) {
		reader.BeginSequence();
		if (reader.HasMore() && reader.PeekTag() == 160) {
			BaseCertificate = new IssuerSerial2();
			BaseCertificate.ReadTagged(reader, 160);
		}
		if (reader.HasMore() && reader.PeekTag() == 161) {
			EntityNames = new List<GeneralName2>();
			GeneralName2.ReadTaggedOf(reader, 161, EntityNames);
		}
		if (reader.HasMore() && reader.PeekTag() == 162) {
			ObjectDigest = new ObjectDigestInfo();
			ObjectDigest.ReadFrom(reader, 162);
		}
		reader.EndSequence();
	}
}
}
