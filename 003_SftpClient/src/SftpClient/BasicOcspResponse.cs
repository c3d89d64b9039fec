/*
 * Parses a response body: the data decoded by ResponderId, the signature algorithm, the signature
 * bit string and an optional list of certificates under tag 160. Two Mark calls bracket the read.
 * The bytes taken with GetMarkedBytes after the responder data go into ProducedAt, and those taken
 * after the whole sequence go into Extensions.
 */
using System.Collections.Generic;
namespace SftpClient {
internal sealed class BasicOcspResponse {
	public void ReadFrom(Asn1Reader reader) {
		reader.Mark();
		reader.BeginSequence();
		reader.Mark();
		Responder.ReadFrom(reader);
		ProducedAt = reader.GetMarkedBytes();
		SignatureAlgorithm.ReadFrom(reader);
		Signature = reader.ReadBitString();
		if (reader.HasMore()) {
			reader.BeginTag(160);
			Certificates = new List<X509Certificate>();
			reader.BeginSequence();
			while (reader.HasMore()) {
				X509Certificate certificate = new X509Certificate();
				certificate.ReadFrom(reader);
				Certificates.Add(certificate);
			}
			reader.EndSequence();
			reader.EndTag();
		}
		reader.EndSequence();
		Extensions = reader.GetMarkedBytes();
	}
	public byte[] ProducedAt = null;
	public ResponderId Responder = new ResponderId();
	public AlgorithmIdentifier3 SignatureAlgorithm = new AlgorithmIdentifier3();
	public byte[] Signature = SessionBase.emptyBytes;
	public List<X509Certificate> Certificates = null;
	public byte[] Extensions = SessionBase.emptyBytes;
}
}
