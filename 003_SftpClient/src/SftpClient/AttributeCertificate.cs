/*
 * Parses a signed attribute certificate under a tag the caller gives: the certificate info, then
 * the signature algorithm, then the signature bit string, in that fixed order.
 */
namespace SftpClient {
internal sealed class AttributeCertificate {
	public AttributeCertificateInfo Info = new AttributeCertificateInfo();
	public AlgorithmIdentifier3 SignatureAlgorithm = new AlgorithmIdentifier3();
	public byte[] SignatureValue = SessionBase.emptyBytes;
	public void ReadFrom(Asn1Reader reader, int tag) {
		reader.BeginTag(tag);
		Info.ReadFrom(reader);
		this.SignatureAlgorithm.ReadFrom(reader);
		this.SignatureValue = reader.ReadBitString();
		reader.EndTag();
	}
}
}
