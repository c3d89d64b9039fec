/*
 * Decodes an AlgorithmIdentifier4 into Payload, reusing the object made at construction, followed
 * by the Tail bytes.
 */
namespace SftpClient
{
	internal sealed class SignatureValue2
	{
		internal AlgorithmIdentifier4 Payload = new AlgorithmIdentifier4();
		internal byte[] Tail = new byte[0];
		/// <exception cref="T:SftpClient.EngineException"/>
		internal void Decode(BerStreamReader reader)
		{
			reader.dk();
			this.Payload.Read(reader);
			Tail = reader.GF();
			reader.dm();
		}
	}
}
