/*
 * Reads issuer names, a serial and an optional unique ID. ReadTagged lets V2Holder and
 * V2IssuerInfo read this under tag 160 instead of 48.
 */
using System.Collections.Generic;
namespace SftpClient {
internal sealed class IssuerSerial2 {
	public List<GeneralName2> Issuer = new List<GeneralName2>();
	public byte[] SerialNumber = SessionBase.emptyBytes;
	public byte[] IssuerUniqueId = null;
	public void ReadFrom(Asn1Reader reader) {
		ReadTagged(reader, 48);
	}
	public void ReadTagged(Asn1Reader reader, int tag) {
		reader.BeginTag(tag);
		GeneralName2.ReadSequenceOf(reader, Issuer);
		SerialNumber = reader.ReadBytes();
		if (reader.HasMore()) {
			IssuerUniqueId = reader.ReadBitString();
		}
		reader.EndTag();
	}
}
}
