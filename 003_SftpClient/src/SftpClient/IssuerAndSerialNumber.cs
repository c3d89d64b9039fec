/*
 * Reads an issuer distinguished name followed by a serial number, both inside one sequence.
 */
namespace SftpClient {
internal sealed class IssuerAndSerialNumber {
	public IssuerName Issuer = new IssuerName();
	public byte[] SerialNumber = SessionBase.emptyBytes;
	public void ReadFrom(Asn1Reader reader) {
		reader.BeginSequence();
		Issuer.ReadFrom(reader);
		SerialNumber = reader.ReadBytes();
		reader.EndSequence();
	}
}
}
