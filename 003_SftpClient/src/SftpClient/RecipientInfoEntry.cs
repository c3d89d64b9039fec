/*
 * Decodes a RecipientKeyChoice followed by Identifier bytes; Choice exists from construction, so
 * Decode fills it in place.
 */
namespace SftpClient
{
	internal sealed class RecipientInfoEntry
	{
		internal RecipientKeyChoice Choice = new RecipientKeyChoice();
		internal byte[] Identifier = ICharsetProvider.izg;
		internal RecipientInfoEntry()
		{
		}
		/// <exception cref="T:SftpClient.EngineException"/>
		internal void Decode(BerStreamReader reader)
		{
			reader.dk();
			Choice.Decode(reader);
			this.Identifier = reader.dz();
			reader.dm();
		}
	}
}
