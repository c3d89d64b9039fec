/*
 * OCSP CertID with a hash algorithm, an issuer name hash, an issuer key hash and a serial number.
 * Read fills the fields in the same order that Write emits them, so a read followed by a write
 * keeps that order.
 */
namespace SftpClient
{
	using nsoftware.RaldaRix;
	internal sealed class OcspCertId
	{
		public void Read(BerStreamReader reader)
		{
			reader.dk();
			this.hashAlgorithm.Read(reader);
			this.issuerNameHash = reader.dz();
			this.issuerKeyHash = reader.dz();
			this.serialNumber = reader.dz();
			reader.dm();
		}
		public void Write(DerStreamWriter writer)
		{
			writer.M();
			this.hashAlgorithm.Write(writer);
			writer.J(this.issuerNameHash);
			writer.J(this.issuerKeyHash);
			writer.g(this.serialNumber);
			writer.g();
		}
		public AlgorithmIdentifier4 hashAlgorithm = new AlgorithmIdentifier4();
		public byte[] issuerNameHash = ICharsetProvider.izg;
		public byte[] issuerKeyHash = ICharsetProvider.izg;
		public byte[] serialNumber = ICharsetProvider.izg;
	}
}
