/*
 * OCTET STRING value, tag 4, built empty or from given bytes; Asn1Ia5String changes only the tag.
 */
namespace SftpClient
{
	using nsoftware.RaldaRix;
	internal class Asn1OctetString : Asn1Object
	{
		public Asn1OctetString()
		{
			this.tag = 4;
		}
		public Asn1OctetString(byte[] content) : base()
		{
			this.tag = 4;
			this.content = content;
		}
		public override void WriteTo(Asn1Codec codec)
		{
			codec.WriteTaggedBytes(this.content, this.tag);
		}
	}
}
