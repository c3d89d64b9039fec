/*
 * Base for constructed ASN.1 values whose children are decoded one at a time into elements; the
 * default tag is 49 (SET). Subclasses supply CreateElement for each new child and WriteTo for
 * encoding. DecodeContent can be called again after more data arrives, and consumed carries the
 * byte count between calls.
 */
namespace SftpClient
{
	using nsoftware.RaldaRix;
	internal abstract class Asn1Collection : Asn1Object
	{
		public abstract override void WriteTo(Asn1Codec codec);
		protected internal abstract Asn1Object CreateElement();
		public Asn1Collection()
		{
			this.tag = 49;
		}
		public void Add(Asn1Object element)
		{
			this.elements.Add(element);
		}
		public int GetCount()
		{
			return this.elements.Count;
		}
		public Asn1Object GetElement(int index)
		{
			return (Asn1Object)this.elements[index];
		}
		protected internal override int DecodeContent(byte[] data, int offset)
		{
			while (!this.isComplete)
			{
				Asn1Object element;
				int count = this.elements.Count;
				// An unfinished last element is resumed rather than replaced, so a child split
				// across two buffers is completed on the next call.
				if (count > 0 && !this.GetElement(count - 1).isComplete)
				{
					element = this.GetElement(count - 1);
				}
				else
				{
					if (this.isIndefinite)
					{
						// The end marker may follow the last element, or stand alone in an empty collection.
						offset = this.AdvanceConsumed(0, data, offset);
						if (this.isComplete || offset + 1 >= data.Length)
						{
							break;
						}
					}
					element = this.CreateElement();
					this.elements.Add(element);
				}
				// Children are decoded with tag checking off and then adopt their header tag, so
				// any child type is accepted.
				element.SetCheckTag(false);
				offset = element.DecodeFrom(data, offset);
				// A partial child stops the loop; the returned offset lets the caller retry once
				// more bytes are available.
				if (!element.isComplete)
				{
					break;
				}
				element.SetTagFromHeader();
				offset = this.AdvanceConsumed(element.headerLength + element.length, data, offset);
			}
			return offset;
		}
		/// <summary>
		/// Adds size to consumed, then checks for the end. An indefinite collection ends on two
		/// zero bytes at offset and skips them; a definite one ends once consumed reaches length.
		/// Example: length 10 with children of 4 and 6 bytes ends after the second child.
		/// </summary>
		protected internal int AdvanceConsumed(int size, byte[] data, int offset)
		{
			this.consumed += size;
			if (this.isIndefinite)
			{
				if (data.Length > offset + 1 && this.ReadByte(data, offset) == 0 && this.ReadByte(data, offset + 1) == 0)
				{
					this.isComplete = true;
					offset += 2;
				}
			}
			else if (this.consumed >= this.length)
			{
				this.isComplete = true;
			}
			return offset;
		}
		private int consumed = 0;
		internal CertificateList elements = new CertificateList();
	}
}
