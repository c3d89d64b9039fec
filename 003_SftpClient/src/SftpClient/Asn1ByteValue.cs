namespace SftpClient
{
	/// <summary>
	/// Element whose tag is whatever the encoding holds (a CHOICE, or an implicit [0] value): it
	/// keeps its raw content and the tag it was read with, and writes both back.
	/// </summary>
	internal sealed class Asn1ByteValue : Asn1Object
	{
		public Asn1ByteValue()
		{
			this.tag = 128;
			this.checkTag = false;
		}
		protected internal override void AfterDecode()
		{
			this.SetTagFromHeader();
		}
	}
}
