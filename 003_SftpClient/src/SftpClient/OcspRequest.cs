/*
 * Reads a signed structure of a TbsCertificate3, a signature algorithm and a signature inside one
 * sequence, then stores the value returned by reader.dv() in trailer.
 */
namespace SftpClient
{
	using nsoftware.RaldaRix;
	internal sealed class OcspRequest
	{
		public void Read(BerStreamReader reader)
		{
			reader.dG();
			reader.dk();
			this.tbsCertificate.Read(reader);
			this.signatureAlgorithm.Read(reader);
			this.signature = reader.Gd();
			reader.dm();
			this.trailer = reader.dv();
		}
		public TbsCertificate3 tbsCertificate = new TbsCertificate3();
		public AlgorithmIdentifier4 signatureAlgorithm = new AlgorithmIdentifier4();
		public byte[] signature = ICharsetProvider.izg;
		public byte[] trailer = ICharsetProvider.izg;
	}
}
