/*
 * Decodes Digest bytes, then optionally a string in ContentOid and, only after it, an
 * AlgorithmIdentifier6; parts missing at the end leave ContentOid and Algorithm null.
 */
namespace SftpClient
{
	internal sealed class KeyEncryptionInfo
	{
		internal byte[] Digest = ICharsetProvider.izg;
		internal string ContentOid = null;
		internal AlgorithmIdentifier6 Algorithm = null;
		internal KeyEncryptionInfo()
		{
		}
		/// <exception cref="T:SftpClient.EngineException"/>
		internal void Decode(BerStreamReader reader)
		{
			reader.dk();
			this.Digest = reader.dz();
			if (reader.dR())
			{
				ContentOid = reader.GO();
				if (reader.dR())
				{
					Algorithm = new AlgorithmIdentifier6();
					Algorithm.Decode(reader);
				}
			}
			reader.dm();
		}
	}
}
