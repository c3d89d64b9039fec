/*
 * Decodes an element under the caller's tag that may hold a [0] (tag 160) list of
 * CertificateChoice4 entries followed by a [1] (tag 161) list of RevocationInfoChoice entries.
 * Each list stays null when its tagged element is absent, so a missing list differs from an empty
 * one.
 */
using System.Collections.Generic;

namespace SftpClient
{
	internal sealed class CertificateSet2
	{
		internal List<CertificateChoice4> CertificateList = null;
		internal List<RevocationInfoChoice> CrlList = null;
		internal CertificateSet2()
		{
		}
		/// <exception cref="T:SftpClient.EngineException"/>
		internal void Decode(BerStreamReader reader, int tag)
		{
			reader.Q(tag);
			if (reader.dR())
			{
				if (reader.dl() == 160)
				{
					reader.Q(160);
					CertificateList = new List<CertificateChoice4>();
					while (reader.dR())
					{
						CertificateChoice4 certificate = new CertificateChoice4();
						certificate.Read(reader);
						CertificateList.Add(certificate);
					}
					reader.de();
				}
				// The [1] list is looked for only after any [0] list, so order matters.
				if (reader.dR())
				{
					if (reader.dl() == 161)
					{
						reader.Q(161);
						CrlList = new List<RevocationInfoChoice>();
						while (reader.dR())
						{
							RevocationInfoChoice revocation = new RevocationInfoChoice();
							revocation.Read(reader);
							CrlList.Add(revocation);
						}
						reader.de();
					}
				}
			}
			reader.de();
		}
	}
}
