/*
 * IA5String value: an octet string whose tag is set to 22.
 */
namespace SftpClient
{
	using nsoftware.RaldaRix;
	internal sealed class Asn1Ia5String : Asn1OctetString
	{
		public Asn1Ia5String() : base()
		{
			this.tag = 22;
		}
	}
}
