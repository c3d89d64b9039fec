/*
 * Reads a tagged digest description: an enumerated object type, then an OID only when the next tag
 * is 6, then the digest algorithm and the digest bit string.
 */
namespace SftpClient {
internal sealed class ObjectDigestInfo {
	public int DigestedObjectType = 0;
	public string OtherObjectTypeId = null;
	public AlgorithmIdentifier3 DigestAlgorithm = new AlgorithmIdentifier3();
	public byte[] Digest = SessionBase.emptyBytes;
	public void ReadFrom(Asn1Reader reader, int tag) {
		reader.BeginTag(tag);
		this.DigestedObjectType = reader.ReadEnumerated();
		if (reader.PeekTag() == 6) {
			OtherObjectTypeId = reader.ReadOid();
		}
		DigestAlgorithm.ReadFrom(reader);
		Digest = reader.ReadBitString();
		reader.EndTag();
	}
}
}
