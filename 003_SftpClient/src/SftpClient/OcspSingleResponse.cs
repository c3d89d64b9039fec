/*
 * Reads one SingleResponse: the CertID, a status chosen by its tag, thisUpdate, and then an
 * optional nextUpdate (160) and optional extensions (161).
 */
namespace SftpClient
{
	using nsoftware.RaldaRix;
	internal sealed class OcspSingleResponse
	{
		/// <summary>
		/// 0 for tag 128, 1 for tag 161 (with revokedInfo filled), 2 for tag 130; any other tag
		/// throws.
		/// </summary>
		public int certStatus;
		public void Read(BerStreamReader reader)
		{
			reader.dk();
			this.certId.Read(reader);
			int tag = reader.dl();
			if (tag == 128)
			{
				reader.Q(tag);
				reader.de();
				this.certStatus = 0;
			}
			else if (tag == 161)
			{
				this.certStatus = 1;
				this.revokedInfo = new RevokedInfo2();
				this.revokedInfo.Read(reader, tag);
			}
			else
			{
				if (tag != 130)
				{
					throw new EngineException(446, "Unsupported CertStatus type " + tag.ToString());
				}
				reader.Q(tag);
				reader.de();
				this.certStatus = 2;
			}
			this.thisUpdate = reader.GO();
			if (reader.dR())
			{
				tag = reader.dl();
				if (tag == 160)
				{
					reader.Q(tag);
					this.nextUpdate = reader.GO();
					reader.de();
				}
				// If nextUpdate is absent, tag still holds the value read above, so a 161 found
				// first is read as the extensions, and nextUpdate stays null.
				if (reader.dR())
				{
					tag = reader.dl();
				}
				if (tag == 161)
				{
					reader.Q(tag);
					this.singleExtensions = new System.Collections.Generic.List<X509Extension2>();
					X509Extension2.ReadList(reader, this.singleExtensions);
					reader.de();
				}
			}
			reader.dm();
		}
		public OcspCertId certId = new OcspCertId();
		public string thisUpdate = "";
		public string nextUpdate = null;
		public System.Collections.Generic.List<X509Extension2> singleExtensions = null;
		public RevokedInfo2 revokedInfo = null;
	}
}
