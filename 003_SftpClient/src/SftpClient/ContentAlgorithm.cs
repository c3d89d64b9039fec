/*
 * Decodes an element under the caller's tag: Key bytes, then optionally a string in Oid and, only
 * after it, an AlgorithmIdentifier6; absent parts keep their defaults.
 */
namespace SftpClient
{
	internal sealed class ContentAlgorithm
	{
		internal byte[] Key = ICharsetProvider.izg;
		internal string Oid = null;
		internal AlgorithmIdentifier6 Algorithm = null;
		internal ContentAlgorithm()
		{
		}
		/// <exception cref="T:SftpClient.EngineException"/>
		internal void Decode(BerStreamReader reader, int tag)
		{
			reader.Q(tag);
			Key = reader.dz();
			if (reader.dR())
			{
				Oid = reader.GO();
				if (reader.dR())
				{
					this.Algorithm = new AlgorithmIdentifier6();
					this.Algorithm.Decode(reader);
				}
			}
			reader.de();
		}
	}
}
