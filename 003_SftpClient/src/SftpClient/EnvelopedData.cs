/*
 * Decodes enveloped data: Version, an optional [0] (tag 160) CertificateSet2, a run of
 * RecipientInfoChoice entries, the EncryptedContentInfo2, and an optional [1] (tag 161)
 * AttributeSet2. Optional parts are recognised by the value reader.dl() returns before reading,
 * and RecipientInfos keeps the order found.
 */
using System;
using System.Collections.Generic;

namespace SftpClient
{
	internal sealed class EnvelopedData
	{
		internal int Version = 0;
		internal CertificateSet2 CertificateSet = null;
		internal List<RecipientInfoChoice> RecipientInfos = new List<RecipientInfoChoice>();
		internal EncryptedContentInfo2 EncryptedContent = new EncryptedContentInfo2();
		internal AttributeSet2 Attributes = null;
		/// <exception cref="T:SftpClient.EngineException"/>
		internal void Decode(BerStreamReader reader)
		{
			reader.dk();
			Version = reader.GG();
			int tag = reader.dl();
			if (tag == 160)
			{
				this.CertificateSet = new CertificateSet2();
				this.CertificateSet.Decode(reader, tag);
			}
			reader.dS();
			while (reader.dR())
			{
				RecipientInfoChoice recipient = new RecipientInfoChoice();
				recipient.Decode(reader);
				this.RecipientInfos.Add(recipient);
			}
			reader.du();
			EncryptedContent.Decode(reader);
			// The tag is stored on Attributes before Read.
			if (reader.dR())
			{
				tag = reader.dl();
				if (tag == 161)
				{
					Attributes = new AttributeSet2();
					Attributes.Tag = tag;
					Attributes.Read(reader);
				}
			}
			reader.dm();
		}
	}
}
