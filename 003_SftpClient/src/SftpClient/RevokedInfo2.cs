/*
 * Reads a revocation time and, when an element tagged 160 follows, the reason; otherwise
 * revocationReason stays -1.
 */
namespace SftpClient
{
	using nsoftware.RaldaRix;
	internal sealed class RevokedInfo2
	{
		public void Read(BerStreamReader reader, int tag)
		{
			reader.Q(tag);
			this.revocationTime = reader.GO();
			if (reader.dR())
			{
				reader.Q(160);
				this.revocationReason = reader.Gj();
				reader.de();
			}
			reader.de();
		}
		public string revocationTime = "";
		public int revocationReason = -1;
	}
}
