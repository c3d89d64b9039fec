/*
 * Reads, in order, the response data, the value from dv() into tbsResponseData, the signature
 * algorithm and the signature, and then an optional block tagged 160 ([0]) holding a list of
 * Certificate3 objects.
 */
namespace SftpClient
{
	using nsoftware.RaldaRix;
	internal sealed class BasicOcspResponse2
	{
		public void Read(BerStreamReader reader)
		{
			reader.dG();
			reader.dk();
			reader.dG();
			this.responseData.Read(reader);
			this.tbsResponseData = reader.dv();
			this.signatureAlgorithm.Read(reader);
			this.signature = reader.Gd();
			// certificates stays null when the block is absent, and is an empty list when the
			// block holds no certificate.
			if (reader.dR())
			{
				reader.Q(160);
				certificates = new System.Collections.Generic.List<Certificate3>();
				reader.dk();
				while (reader.dR())
				{
					Certificate3 certificate = new Certificate3();
					certificate.Read(reader);
					certificates.Add(certificate);
				}
				reader.dm();
				reader.de();
			}
			reader.dm();
			this.trailer = reader.dv();
		}
		public byte[] tbsResponseData = null;
		public OcspResponseData responseData = new OcspResponseData();
		public AlgorithmIdentifier4 signatureAlgorithm = new AlgorithmIdentifier4();
		public byte[] signature = ICharsetProvider.izg;
		public System.Collections.Generic.List<Certificate3> certificates = null;
		public byte[] trailer = ICharsetProvider.izg;
	}
}
