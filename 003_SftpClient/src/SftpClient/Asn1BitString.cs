/*
 * BIT STRING value with tag 3, built empty or from given content bytes, and written through the
 * codec's WriteBitStringPayload.
 */
namespace SftpClient
{
	using nsoftware.RaldaRix;
	internal sealed class Asn1BitString : Asn1Object
	{
		public Asn1BitString()
		{
			this.tag = 3;
		}
		public Asn1BitString(byte[] content) : base()
		{
			this.tag = 3;
			this.content = content;
		}
		public override void WriteTo(Asn1Codec codec)
		{
			codec.WriteBitStringPayload(this.content, this.tag);
		}
	}
}
