/*
 * Generic ASN.1 value that keeps every Asn1Object default, including tag 5.
 */
namespace SftpClient
{
	using nsoftware.RaldaRix;
	internal class Asn1Any : Asn1Object
	{
		public Asn1Any()
		{
		}
	}
}
