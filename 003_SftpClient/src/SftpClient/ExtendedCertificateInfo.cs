/*
 * Reads the extended certificate body: a version integer, an embedded X509Certificate, then
 * attributes decoded by an UnprotectedAttributes set up with 49.
 */
using System;
namespace SftpClient {
internal sealed class ExtendedCertificateInfo {
	public int Version = 0;
	public X509Certificate Certificate = new X509Certificate();
	public UnprotectedAttributes Attributes = new UnprotectedAttributes(49);
	public void ReadFrom(Asn1Reader reader) {
		reader.BeginSequence();
		Version = reader.ReadInteger();
		Certificate.ReadFrom(reader);
		Attributes.Decode(reader);
		reader.EndSequence();
	}
}
}
