/*
 * Decodes one recipient alternative chosen by its tag: 48 (SEQUENCE) as KeyTransRecipient, and [1]
 * to [4] (tags 161 to 164) as RecipientInfoSet, SignerCertificateInfo, DigestInfo and
 * OidWithValue. The matching field is filled and the others stay null.
 */
namespace SftpClient
{
	internal sealed class RecipientInfoChoice
	{
		internal KeyTransRecipient KeyTransRecipient = null;
		internal RecipientInfoSet KeyAgreeRecipient = null;
		internal SignerCertificateInfo PasswordRecipient = null;
		internal DigestInfo KekRecipient = null;
		internal OidWithValue OtherRecipient = null;
		/// <exception cref="T:SftpClient.EngineException"/>
		internal void Decode(BerStreamReader reader)
		{
			// With reader.dR() false Decode returns without reading, leaving every field null.
			if (!reader.dR())
			{
				return;
			}
			int tag = reader.dl();
			if (tag == 48)
			{
				this.KeyTransRecipient = new KeyTransRecipient();
				this.KeyTransRecipient.Decode(reader);
			}
			else if (tag == 161)
			{
				KeyAgreeRecipient = new RecipientInfoSet();
				KeyAgreeRecipient.Decode(reader, 161);
			}
			else if (tag == 162)
			{
				PasswordRecipient = new SignerCertificateInfo();
				PasswordRecipient.Decode(reader, 162);
			}
			else if (tag == 163)
			{
				KekRecipient = new DigestInfo();
				KekRecipient.Decode(reader, 163);
			}
			else if (tag == 164)
			{
				OtherRecipient = new OidWithValue();
				OtherRecipient.Read(reader, 164);
			}
		}
	}
}
