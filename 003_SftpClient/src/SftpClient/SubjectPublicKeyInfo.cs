/*
 * Reads and writes an algorithm identifier followed by a public key bit string.
 */
using System;
namespace SftpClient {
internal sealed class SubjectPublicKeyInfo {
	public AlgorithmIdentifier3 Algorithm = new AlgorithmIdentifier3();
	public byte[] PublicKey = SessionBase.emptyBytes;
	public void ReadFrom(Asn1Reader reader) {
		reader.BeginSequence();
		Algorithm.ReadFrom(reader);
		PublicKey = reader.ReadBitString();
		reader.EndSequence();
	}
	public void WriteTo(AsnBuilder writer) {
		writer.BeginSequence();
		Algorithm.WriteTo(writer);
		writer.WriteBitString(PublicKey);
		writer.EndSequence();
	}
	/// <summary>
	/// Equality compares only the algorithm OID and the key bytes, the bytes through
	/// StringUtil.BytesEqual. Algorithm parameters are ignored.
	/// </summary>
	public override bool Equals(object obj) {
		if (!(obj is SubjectPublicKeyInfo)) return false;
		SubjectPublicKeyInfo other = (SubjectPublicKeyInfo)obj;
		return other.Algorithm.Algorithm.Equals(Algorithm.Algorithm) && StringUtil.BytesEqual(other.PublicKey, PublicKey);
	}
}
}
