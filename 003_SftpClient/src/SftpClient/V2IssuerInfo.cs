/*
 * Inside the caller's tag, reads up to three optional parts in order: names (tag 48), base
 * certificate (tag 160) and object digest (tag 161). Parts that are absent stay null.
 */
using System.Collections.Generic;
namespace SftpClient {
internal sealed class V2IssuerInfo {
	public List<GeneralName2> Names = null;
	public IssuerSerial2 BaseCertificate = null;
	public ObjectDigestInfo ObjectDigest = null;
	public void ReadFrom(Asn1Reader reader, int tag) {
		reader.BeginTag(tag);
		if (reader.HasMore() && reader.PeekTag() == 48) {
			this.Names = new List<GeneralName2>();
			GeneralName2.ReadSequenceOf(reader, this.Names);
		}
		if (reader.HasMore() && reader.PeekTag() == 160) {
			BaseCertificate = new IssuerSerial2();
			BaseCertificate.ReadTagged(reader, 160);
		}
		if (reader.HasMore() && reader.PeekTag() == 161) {
			ObjectDigest = new ObjectDigestInfo();
			ObjectDigest.ReadFrom(reader, 161);
		}
		reader.EndTag();
	}
}
}
