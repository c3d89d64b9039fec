/*
 * Decodes a choice by the next tag: 160 ([0] constructed) fills Primary as a ContentAlgorithm read
 * under that tag, any other tag fills Fallback as IssuerAndSerialNumber2.
 */
namespace SftpClient
{
	internal sealed class RecipientKeyChoice
	{
		internal IssuerAndSerialNumber2 Fallback = null;
		internal ContentAlgorithm Primary = null;
		internal RecipientKeyChoice()
		{
		}
		/// <exception cref="T:SftpClient.EngineException"/>
		internal void Decode(BerStreamReader reader)
		{
			int tag = reader.dl();
			if (tag == 160)
			{
				Primary = new ContentAlgorithm();
				Primary.Decode(reader, tag);
			}
			else
			{
				this.Fallback = new IssuerAndSerialNumber2();
				this.Fallback.Read(reader);
			}
		}
	}
}
