/*
 * Reads a response type OID and, only for 1.3.6.1.5.5.7.48.1.1, reads a BasicOcspResponse2 inside
 * a tag-4 (OCTET STRING) wrapper; any other type throws EngineException 446.
 */
namespace SftpClient
{
	using System;
	using nsoftware.RaldaRix;
	internal sealed class OcspResponseBytes
	{
		public void Read(BerStreamReader reader)
		{
			reader.dk();
			this.responseType = reader.GY();
			if (this.responseType.Equals("1.3.6.1.5.5.7.48.1.1"))
			{
				reader.Q(4);
				this.response.Read(reader);
				reader.de();
			}
			else
			{
				throw new EngineException(446, "Unsupported OCSP response type: " + this.responseType);
			}
			reader.dm();
		}
		public string responseType = "";
		public BasicOcspResponse2 response = new BasicOcspResponse2();
	}
}
