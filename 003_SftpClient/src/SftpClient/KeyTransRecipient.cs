/*
 * Decodes Version, a KeyAgreementRecipient choice, an AlgorithmIdentifier4 and EncryptedKey in
 * fixed order; none is optional, and both sub-objects exist before Decode runs.
 */
namespace SftpClient
{
	internal sealed class KeyTransRecipient
	{
		internal int Version = 0;
		internal KeyAgreementRecipient Agreement = new KeyAgreementRecipient();
		internal AlgorithmIdentifier4 Parameters = new AlgorithmIdentifier4();
		internal byte[] EncryptedKey = ICharsetProvider.izg;
		internal KeyTransRecipient()
		{
		}
		/// <exception cref="T:SftpClient.EngineException"/>
		internal void Decode(BerStreamReader reader)
		{
			reader.dk();
			this.Version = reader.GG();
			this.Agreement.Decode(reader);
			Parameters.Read(reader);
			EncryptedKey = reader.dz();
			reader.dm();
		}
	}
}
