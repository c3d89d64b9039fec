/*
 * Reads a string into Oid and, when reader.dR() is true, optional parameter bytes into Parameters.
 */
namespace SftpClient
{
	internal sealed class AlgorithmIdentifier6
	{
		internal string Oid = "";
		internal byte[] Parameters = null;
		internal AlgorithmIdentifier6()
		{
		}
		/// <exception cref="T:SftpClient.EngineException"/>
		internal void Decode(BerStreamReader reader)
		{
			reader.dk();
			Oid = reader.GY();
			if (reader.dR())
			{
				Parameters = reader.dw();
			}
			reader.dm();
		}
	}
}
