/*
 * Reads one revoked entry: the serial, the revocation time as a string, and extensions when
 * anything follows. Extensions stays null otherwise.
 */
using System.Collections.Generic;
namespace SftpClient {
internal sealed class RevokedCertificate {
	public byte[] SerialNumber = SessionBase.emptyBytes;
	public string RevocationDate = "";
	public List<X509Extension> Extensions = null;
	public void ReadFrom(Asn1Reader reader) {
		reader.BeginSequence();
		SerialNumber = reader.ReadBytes();
		RevocationDate = reader.ReadTimeString();
		if (reader.HasMore()) {
			this.Extensions = new List<X509Extension>();
			X509Extension.ReadSequenceInto(reader, this.Extensions);
		}
		reader.EndSequence();
	}
}
}
