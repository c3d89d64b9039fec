/*
 * OBJECT IDENTIFIER value, tag 6: AfterDecode turns the content bytes into a dotted string in oid,
 * and WriteTo passes that string back to the codec.
 */
namespace SftpClient
{
	using nsoftware.RaldaRix;
	internal class Asn1ObjectIdentifier : Asn1Object
	{
		internal string oid;
		public Asn1ObjectIdentifier()
		{
			this.tag = 6;
		}
		public override void WriteTo(Asn1Codec codec)
		{
			codec.WriteObjectIdTagged(this.oid, this.tag);
		}
		protected internal override void AfterDecode()
		{
			this.oid = FormatComponents(ReadComponents());
		}
		/// <summary>
		/// Each subidentifier is base-128, with the high bit meaning that more bytes follow. Slot 0
		/// is left free so the first value, which packs two arcs, can be split. Example: 2A 86 48
		/// gives 42 and 840 (6*128+72), and 42 becomes 1 and 2, so the result is 1.2.840.
		/// </summary>
		private int[] ReadComponents()
		{
			if (length == 0)
			{
				throw new EngineException(446, "Error decoding.");
			}
			int[] parts = new int[255];
			int offset = 0;
			int count = 1;
			int remaining = length;
			while (remaining > 0)
			{
				int value = 0;
				int current;
				do
				{
					current = (int)(content[offset++] & 255);
					// 4261412864 is 0xFE000000: if any of the top seven bits is set, the next
					// seven-bit shift would overflow the int.
					if ((value & 4261412864L) != 0L)
					{
						throw new EngineException(446, "Error decoding: subidentifier too loong.");
					}
					value = (value << 7) + (current & 127);
					remaining--;
				}
				while ((current & 128) != 0);
				// At most 254 subidentifiers fit, because slot 0 is reserved for the split.
				if (count == 255)
				{
					throw new EngineException(446, "Error decoding: MaxObjID value (" + 255 + ") has been reached.");
				}
				parts[count++] = value;
			}
			int[] components = new int[count];
			StreamUtil.CopyArray(parts, 0, components, 0, count);
			int first = components[1];
			components[0] = first / 40;
			components[1] = first % 40;
			return components;
		}
		private static string FormatComponents(int[] components)
		{
			System.Text.StringBuilder builder = new System.Text.StringBuilder();
			int count = components.Length;
			for (int i = 0; i < count; i++)
			{
				// The mask prints each component as an unsigned number.
				builder.Append(4294967295L & components[i]);
				if (i < count - 1)
				{
					builder.Append('.');
				}
			}
			return builder.ToString();
		}
	}
}
