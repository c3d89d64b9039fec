/*
 * Reads and writes a certificate as its signed body, signature algorithm and signature bit string.
 * The body is handed to TbsCertificate, and the three parts are kept in the same order in both
 * directions.
 */
namespace SftpClient {
internal sealed class X509Certificate {
	public TbsCertificate CertificateData = new TbsCertificate();
	public AlgorithmIdentifier3 SignatureAlgorithm = new AlgorithmIdentifier3();
	public byte[] SignatureValue = SessionBase.emptyBytes;
	internal static char[] LookupChars;
	public void ReadFrom(Asn1Reader reader) {
		reader.BeginSequence();
		this.CertificateData.ReadFrom(reader);
		SignatureAlgorithm.ReadFrom(reader);
		this.SignatureValue = reader.ReadBitString();
		reader.EndSequence();
	}
	public void WriteTo(AsnBuilder writer) {
		writer.BeginSequence();
		this.CertificateData.WriteTo(writer);
		SignatureAlgorithm.WriteTo(writer);
		writer.WriteBitString(this.SignatureValue);
		writer.EndSequence();
	}
}
}
