/*
 * Accepts any tag when decoding, then adopts the tag it read and keeps the raw content.
 */
namespace SftpClient
{
	using nsoftware.RaldaRix;
	internal sealed class Asn1Wrapper : Asn1Object
	{
		public Asn1Wrapper()
		{
			this.checkTag = false;
		}
		protected internal override void AfterDecode()
		{
			this.SetTagFromHeader();
		}
	}
}
