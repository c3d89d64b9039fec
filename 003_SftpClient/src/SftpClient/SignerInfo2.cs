/*
 * Reads a signer entry in field order: version, signer identifier and digest algorithm, then
 * signed attributes only when tag 160 comes next. After the signature algorithm and signature
 * bytes, unsigned attributes are read only when tag 161 follows. Absent attribute groups leave
 * their fields null, and each group that is present gets an UnprotectedAttributes created with its
 * own tag.
 */
using System;
namespace SftpClient {
internal sealed class SignerInfo2 {
	public int Version = 0;
	public SignerIdentifier Identifier = new SignerIdentifier();
	public AlgorithmIdentifier3 DigestAlgorithm = new AlgorithmIdentifier3();
	public UnprotectedAttributes SignedAttributes = null;
	public AlgorithmIdentifier3 SignatureAlgorithm = new AlgorithmIdentifier3();
	public byte[] Signature = SessionBase.emptyBytes;
	public UnprotectedAttributes UnsignedAttributes = null;
	public void ReadFrom(Asn1Reader reader) {
		reader.BeginSequence();
		this.Version = reader.ReadInteger();
		this.Identifier.ReadFrom(reader);
		this.DigestAlgorithm.ReadFrom(reader);
		int tag = reader.PeekTag();
		if (tag == 160) {
			SignedAttributes = new UnprotectedAttributes(tag);
			SignedAttributes.Decode(reader);
		}
		this.SignatureAlgorithm.ReadFrom(reader);
		this.Signature = reader.ReadBytes();
		if (reader.HasMore()) {
			tag = reader.PeekTag();
			if (tag == 161) {
				UnsignedAttributes = new UnprotectedAttributes(tag);
				UnsignedAttributes.Decode(reader);
			}
		}
		reader.EndSequence();
	}
}
}
