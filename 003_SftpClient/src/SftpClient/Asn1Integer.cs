/*
 * INTEGER value, tag 2, kept as a 32-bit int in value and written with WriteIntTagged.
 */
namespace SftpClient
{
	using nsoftware.RaldaRix;
	internal class Asn1Integer : Asn1Object
	{
		internal int value;
		public Asn1Integer()
		{
			this.tag = 2;
		}
		public override void WriteTo(Asn1Codec codec)
		{
			codec.WriteIntTagged(this.value, this.tag);
		}
		protected internal override void AfterDecode()
		{
			if (this.length > 4)
			{
				throw new EngineException(446, "Error decoding.");
			}
			// Content longer than four bytes was rejected above. value starts at -1 when the top
			// bit is set, so shifting bytes in sign-extends. Example: FF 7F gives -129.
			this.value = ((((this.content[0] & 128) != 0) ? -1 : 0));
			int i = 0;
			while (i < this.length)
			{
				this.value = (this.value << 8 | (int)(this.content[i] & 255));
				i++;
			}
		}
	}
}
