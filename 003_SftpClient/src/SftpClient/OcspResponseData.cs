/*
 * Reads OCSP response data in a fixed order: an optional version under tag 160, a responder ID by
 * name (161) or by key (162), the produced-at time, the list of single responses, and optional
 * extensions under 161.
 */
namespace SftpClient
{
	using nsoftware.RaldaRix;
	internal sealed class OcspResponseData
	{
		public void Read(BerStreamReader reader)
		{
			reader.dk();
			int tag = reader.dl();
			if (tag == 160)
			{
				reader.Q(tag);
				this.version = reader.GG();
				reader.de();
				tag = reader.dl();
			}
			else
			{
				// Without the 160 wrapper the version is 0, and the tag already read is reused for
				// the responder ID check.
				this.version = 0;
			}
			if (tag == 161)
			{
				reader.Q(tag);
				this.responderIdByName = new EmptyDistinguishedName();
				this.responderIdByName.Read(reader);
				reader.de();
			}
			else
			{
				// Any responder ID tag other than 161 or 162 throws EngineException 446, so
				// exactly one of responderIdByName and responderIdByKey is set.
				if (tag != 162)
				{
					throw new EngineException(446, "Unsupported ResponderID type: " + tag.ToString());
				}
				reader.Q(tag);
				this.responderIdByKey = reader.dz();
				reader.de();
			}
			this.producedAt = reader.GO();
			reader.dk();
			// An empty response list leaves responses as an empty list, not null.
			while (reader.dR())
			{
				OcspSingleResponse singleResponse = new OcspSingleResponse();
				singleResponse.Read(reader);
				this.responses.Add(singleResponse);
			}
			reader.dm();
			// responseExtensions stays null unless the trailing element is tagged 161.
			if (reader.dR())
			{
				tag = reader.dl();
				if (tag == 161)
				{
					this.responseExtensions = new System.Collections.Generic.List<X509Extension2>();
					reader.Q(tag);
					X509Extension2.ReadList(reader, this.responseExtensions);
					reader.de();
				}
			}
			reader.dm();
		}
		public int version = 0;
		public EmptyDistinguishedName responderIdByName = null;
		public byte[] responderIdByKey = null;
		public string producedAt = "";
		public System.Collections.Generic.List<OcspSingleResponse> responses = new System.Collections.Generic.List<OcspSingleResponse>();
		public System.Collections.Generic.List<X509Extension2> responseExtensions = null;
	}
}
