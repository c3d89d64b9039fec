/*
 * Decodes an element under the caller's tag holding an AlgorithmIdentifier4 in Certificates and
 * PublicKey bytes; Certificates exists from construction.
 */
namespace SftpClient
{
	internal sealed class OriginatorPublicKey2
	{
		internal AlgorithmIdentifier4 Certificates = new AlgorithmIdentifier4();
		internal byte[] PublicKey = ICharsetProvider.izg;
		internal OriginatorPublicKey2()
		{
		}
		/// <exception cref="T:SftpClient.EngineException"/>
		internal void Decode(BerStreamReader reader, int tag)
		{
			reader.Q(tag);
			Certificates.Read(reader);
			PublicKey = reader.Gd();
			reader.dm();
		}
	}
}
