/*
 * Decodes a choice by the next tag: 128 (context-specific primitive [0]) fills KeyData, any other
 * tag fills Recipient; the other field stays null.
 */
namespace SftpClient
{
	internal sealed class KeyAgreementRecipient
	{
		internal IssuerAndSerialNumber2 Recipient = null;
		internal byte[] KeyData = null;
		internal KeyAgreementRecipient()
		{
		}
		/// <exception cref="T:SftpClient.EngineException"/>
		internal void Decode(BerStreamReader reader)
		{
			if (reader.dl() == 128)
			{
				this.KeyData = reader.dz();
			}
			else
			{
				Recipient = new IssuerAndSerialNumber2();
				Recipient.Read(reader);
			}
		}
	}
}
