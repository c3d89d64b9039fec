/*
 * Decodes a PKCS #7 ContentInfo: a content-type identifier, then an explicit [0] (tag 160) wrapper
 * whose body is read by that type. Data (…7.1) fills Content, signedData (…7.2) SignedContent,
 * envelopedData (…7.3) EnvelopedContent and encryptedData (…7.6) EncryptedContent; any other type
 * raises error 446.
 */
using System;

namespace SftpClient
{
	internal sealed class ContentInfo3
	{
		internal string ContentType = "";
		internal byte[] Content = null;
		internal SignedData2 SignedContent = null;
		internal EnvelopedData EnvelopedContent = null;
		internal VersionedWrapper EncryptedContent = null;
		/// <exception cref="T:SftpClient.EngineException"/>
		internal void Decode(BerStreamReader reader)
		{
			reader.dk();
			ContentType = reader.GY();
			reader.Q(160);
			if (ContentType.Equals("1.2.840.113549.1.7.1"))
			{
				// Tag 36 (0x24) is a constructed OCTET STRING, whose segments are read one by one
				// while reader.dR() is true and gathered in buffer; a primitive one is read in a
				// single call.
				if (reader.dl() == 36)
				{
					BufferUtil buffer = new BufferUtil();
					reader.Q(36);
					while (reader.dR())
					{
						buffer.Q(reader.GF());
					}
					reader.de();
					Content = buffer.f();
				}
				else
				{
					Content = reader.GF();
				}
			}
			else if (ContentType.Equals("1.2.840.113549.1.7.2"))
			{
				SignedContent = new SignedData2();
				SignedContent.Read(reader);
			}
			else if (ContentType.Equals("1.2.840.113549.1.7.3"))
			{
				this.EnvelopedContent = new EnvelopedData();
				this.EnvelopedContent.Decode(reader);
			}
			else if (ContentType.Equals("1.2.840.113549.1.7.6"))
			{
				this.EncryptedContent = new VersionedWrapper();
				this.EncryptedContent.Read(reader);
			}
			else
			{
				throw new EngineException(446, "Unsupported ContentInfo.contentType " + ContentType);
			}
			reader.de();
			reader.dm();
		}
	}
}
