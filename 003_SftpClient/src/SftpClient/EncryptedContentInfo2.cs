/*
 * Decodes a content type, an AlgorithmIdentifier4 and optional content; Content stays null when
 * nothing follows the algorithm.
 */
namespace SftpClient
{
	internal sealed class EncryptedContentInfo2
	{
		internal string ContentType = "";
		internal AlgorithmIdentifier4 Algorithm = new AlgorithmIdentifier4();
		internal BufferUtil Content = null;
		internal bool ContentPresent = true;
		internal EncryptedContentInfo2()
		{
		}
		/// <exception cref="T:SftpClient.EngineException"/>
		internal void Decode(BerStreamReader reader)
		{
			reader.dk();
			ContentType = reader.GY();
			Algorithm.Read(reader);
			if (reader.dR())
			{
				Content = new BufferUtil();
				// With the constructed bit 0x20 set, the content is a [0] wrapper whose segments
				// are each passed to Content; otherwise the single value is.
				if ((reader.dl() & 32) == 32)
				{
					reader.Q(160);
					while (reader.dR())
					{
						Content.Q(reader.Gl());
					}
					reader.de();
				}
				else
				{
					Content.Q(reader.Gl());
				}
			}
			reader.dm();
		}
	}
}
