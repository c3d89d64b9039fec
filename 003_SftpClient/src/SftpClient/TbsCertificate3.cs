/*
 * Reads a sequence that starts with an optional version (read only when the first tag is 2), then
 * a signature AlgorithmIdentifier4, an issuer name and a notBefore time. Optional fields follow: a
 * second time tagged 23 or 24, a SEQUENCE (48) of AlgorithmIdentifier5 entries, and extensions
 * under tag 160.
 */
namespace SftpClient
{
	using nsoftware.RaldaRix;
	internal sealed class TbsCertificate3
	{
		public void Read(BerStreamReader reader)
		{
			reader.dk();
			int tag = reader.dl();
			if (tag == 2)
			{
				this.version = reader.GG();
			}
			this.signature.Read(reader);
			this.issuer.Read(reader);
			this.notBefore = reader.Gm();
			// The later optional parts are checked only when something follows notBefore, and each
			// nested check needs reader.dR() to return true first.
			if (reader.dR())
			{
				tag = reader.dl();
				if (tag == 23 || tag == 24)
				{
					this.notAfter = reader.Gm();
				}
				if (reader.dR())
				{
					tag = reader.dl();
					if (tag == 48)
					{
						this.certificateEntries = new System.Collections.Generic.List<AlgorithmIdentifier5>();
						reader.dk();
						while (reader.dR())
						{
							AlgorithmIdentifier5 entry = new AlgorithmIdentifier5();
							entry.Read(reader);
							this.certificateEntries.Add(entry);
						}
						reader.dm();
					}
					if (reader.dR())
					{
						tag = reader.dl();
						if (tag == 160)
						{
							reader.Q(tag);
							this.extensions = new System.Collections.Generic.List<X509Extension2>();
							X509Extension2.ReadList(reader, this.extensions);
							reader.de();
						}
					}
				}
			}
			reader.dm();
		}
		/// <summary>
		/// Stays -1 when no INTEGER leads the sequence; certificateEntries and extensions likewise
		/// stay null when absent.
		/// </summary>
		public int version = -1;
		public AlgorithmIdentifier4 signature = new AlgorithmIdentifier4();
		public EmptyDistinguishedName issuer = new EmptyDistinguishedName();
		public ZonedDateTime notBefore = new ZonedDateTime();
		public ZonedDateTime notAfter = null;
		public System.Collections.Generic.List<AlgorithmIdentifier5> certificateEntries = null;
		public System.Collections.Generic.List<X509Extension2> extensions = null;
	}
}
