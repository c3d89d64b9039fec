/*
 * Parses a tagged version-2 attribute certificate: the info body, the signature algorithm and the
 * signature bit string, read in that order inside the caller's tag.
 */
namespace SftpClient {
internal sealed class AttributeCertificateV2 {
	public AttributeCertificateInfoV2 Info = new AttributeCertificateInfoV2();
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
