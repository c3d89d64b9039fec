/*
 * Reads the outer OCSP response: a status integer and, when an element tagged 160 ([0]) follows,
 * the response bytes; GetStatusMessage turns the status into text.
 */
namespace SftpClient
{
	using nsoftware.RaldaRix;
	internal sealed class OcspResponse2
	{
		public void Read(BerStreamReader reader)
		{
			reader.dG();
			reader.dk();
			this.status = reader.Gj();
			// responseBytes stays null when nothing follows the status or the next tag is not 160.
			if (reader.dR())
			{
				int tag = reader.dl();
				if (tag == 160)
				{
					reader.Q(tag);
					this.responseBytes = new OcspResponseBytes();
					this.responseBytes.Read(reader);
					reader.de();
				}
			}
			reader.dm();
			this.signature = reader.dv();
		}
		/// <summary>
		/// Status 4 has no case and falls to the default text, as do negative values and values
		/// above 6.
		/// </summary>
		public string GetStatusMessage()
		{
			switch (this.status)
			{
			case 0:
				return "OK";
			case 1:
				return "Illegal confirmation request";
			case 2:
				return "Internal error in issuer";
			case 3:
				return "Try again later";
			case 5:
				return "Must sign the request";
			case 6:
				return "Request unauthorized";
			default:
				return "Unknown response status: " + this.status.ToString();
			}
		}
		public int status;
		public OcspResponseBytes responseBytes = null;
		public byte[] signature = ICharsetProvider.izg;
	}
}
