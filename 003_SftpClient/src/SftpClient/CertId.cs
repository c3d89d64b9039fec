/*
 * Reads and writes a certificate identifier: hash algorithm, issuer name hash, issuer key hash and
 * serial number. The serial is read as plain bytes but written with WriteIntegerBytes, and both
 * methods must keep the same field order.
 */
namespace SftpClient {
internal sealed class CertId {
	public AlgorithmIdentifier3 HashAlgorithm = new AlgorithmIdentifier3();
	public byte[] IssuerNameHash = SessionBase.emptyBytes;
	public byte[] IssuerKeyHash = SessionBase.emptyBytes;
	public byte[] SerialNumber = SessionBase.emptyBytes;
	public void ReadFrom(Asn1Reader reader) {
		reader.BeginSequence();
		HashAlgorithm.ReadFrom(reader);
		this.IssuerNameHash = reader.ReadBytes();
		IssuerKeyHash = reader.ReadBytes();
		this.SerialNumber = reader.ReadBytes();
		reader.EndSequence();
	}
	public void WriteTo(AsnBuilder writer) {
		writer.BeginSequence();
		HashAlgorithm.WriteTo(writer);
		writer.WriteOctetString(this.IssuerNameHash);
		writer.WriteOctetString(IssuerKeyHash);
		writer.WriteIntegerBytes(this.SerialNumber);
		writer.EndSequence();
	}
}
}
