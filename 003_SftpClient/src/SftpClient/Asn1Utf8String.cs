/*
 * UTF8String value, tag 12, whose content bytes are written through WriteTaggedBytes.
 */
namespace SftpClient
{
	using nsoftware.RaldaRix;
	internal sealed class Asn1Utf8String : Asn1Object
	{
		public Asn1Utf8String()
		{
			this.tag = 12;
		}
		public override void WriteTo(Asn1Codec codec)
		{
			codec.WriteTaggedBytes(this.content, this.tag);
		}
	}
}
