/*
 * Parses a tagged extended certificate: the info, the signature algorithm and the signature bit
 * string, in that order, inside the caller's tag.
 */
namespace SftpClient {
internal sealed class ExtendedCertificate {
	public ExtendedCertificateInfo Info = new ExtendedCertificateInfo();
	public AlgorithmIdentifier3 SignatureAlgorithm = new AlgorithmIdentifier3();
	public byte[] SignatureValue = SessionBase.emptyBytes;
	public void ReadFrom(Asn1Reader reader, int tag) {
		reader.BeginTag(tag);
		Info.ReadFrom(reader);
		SignatureAlgorithm.ReadFrom(reader);
		SignatureValue = reader.ReadBitString();
		reader.EndTag();
	}
}
}
