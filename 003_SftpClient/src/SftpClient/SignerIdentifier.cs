/*
 * Fills exactly one field: tag 128 is read as a key identifier, and any other tag as issuer and
 * serial.
 */
namespace SftpClient {
internal sealed class SignerIdentifier {
	public IssuerAndSerialNumber IssuerAndSerial = null;
	public byte[] SubjectKeyIdentifier = null;
	public void ReadFrom(Asn1Reader reader) {
		int tag = reader.PeekTag();
		if (tag == 128) {
			this.SubjectKeyIdentifier = reader.ReadBytes();
		} else {
			this.IssuerAndSerial = new IssuerAndSerialNumber();
			this.IssuerAndSerial.ReadFrom(reader);
		}
	}
}
}
