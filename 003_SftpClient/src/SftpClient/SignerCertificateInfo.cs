/*
 * Decodes a tagged element holding Revision, a KeyEncryptionInfo header, an AlgorithmIdentifier4
 * trailer and Checksum bytes in fixed order; every Decode replaces the default Revision of 4.
 */
namespace SftpClient
{
	internal sealed class SignerCertificateInfo
	{
		internal int Revision = 4;
		internal KeyEncryptionInfo Header = new KeyEncryptionInfo();
		internal AlgorithmIdentifier4 Trailer = new AlgorithmIdentifier4();
		internal byte[] Checksum = ICharsetProvider.izg;
		internal SignerCertificateInfo()
		{
		}
		/// <exception cref="T:SftpClient.EngineException"/>
		internal void Decode(BerStreamReader reader, int tag)
		{
			reader.Q(tag);
			Revision = reader.GG();
			Header.Decode(reader);
			Trailer.Read(reader);
			Checksum = reader.Gl();
			reader.de();
		}
	}
}
