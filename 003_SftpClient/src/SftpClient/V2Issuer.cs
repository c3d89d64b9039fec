/*
 * Chooses by the next tag: tag 160 is read as V2IssuerInfo and anything else as a sequence of
 * names. The other field stays null.
 */
using System.Collections.Generic;
namespace SftpClient {
internal sealed class V2Issuer {
	public List<GeneralName2> Names = null;
	public V2IssuerInfo IssuerInfo = null;
	public void ReadFrom(Asn1Reader reader) {
		if (reader.PeekTag() == 160) {
			IssuerInfo = new V2IssuerInfo();
			IssuerInfo.ReadFrom(reader, 160);
		} else {
			this.Names = new List<GeneralName2>();
			GeneralName2.ReadSequenceOf(reader, this.Names);
		}
	}
}
}
