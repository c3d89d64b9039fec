/*
 * INTEGER value, tag 2, that writes its raw content bytes through the codec's WriteUnsignedBytes.
 */
namespace SftpClient
{
	using nsoftware.RaldaRix;
	internal class Asn1BigInteger : Asn1Object
	{
		public Asn1BigInteger()
		{
			this.tag = 2;
		}
		public override void WriteTo(Asn1Codec codec)
		{
			codec.WriteUnsignedBytes(this.content, this.tag);
		}
	}
}
