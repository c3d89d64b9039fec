/*
 * Core of a small BER decoder and encoder: each object holds a tag and content bytes and decodes
 * itself from a byte array in steps. DecodeFrom parses the header with ReadHeader, checks the tag
 * when checkTag is on, calls the virtual DecodeContent and, once the value is complete, calls the
 * AfterDecode hook that subclasses use to turn content into typed values. When data runs short,
 * methods return the offset reached so far, and headerParsed and isComplete carry the state to the
 * next call. Encoding runs the other way through WriteTo on an Asn1Codec. LookupSymbol queries the
 * static OidSymbols Hashtable by OID string, and the static constructor pairs name-attribute OIDs
 * with short symbols such as CN and O in it.
 */
namespace SftpClient
{
	using nsoftware.RaldaRix;
	internal partial class Asn1Object
	{
		public static System.Collections.Hashtable OidSymbols;
		static Asn1Object()
		{
			OidSymbols = new System.Collections.Hashtable();
			ThreadHelper.e(Asn1Object.OidSymbols, "1.2.840.113549.1.9.1", "E");
			ThreadHelper.e(Asn1Object.OidSymbols, "2.5.4.3", "CN");
			ThreadHelper.e(Asn1Object.OidSymbols, "2.5.4.6", "C");
			ThreadHelper.e(Asn1Object.OidSymbols, "2.5.4.7", "L");
			ThreadHelper.e(Asn1Object.OidSymbols, "2.5.4.8", "S");
			ThreadHelper.e(Asn1Object.OidSymbols, "2.5.4.9", "STREET");
			ThreadHelper.e(Asn1Object.OidSymbols, "2.5.4.10", "O");
			ThreadHelper.e(Asn1Object.OidSymbols, "2.5.4.11", "OU");
			ThreadHelper.e(Asn1Object.OidSymbols, "2.5.4.12", "T");
			ThreadHelper.e(Asn1Object.OidSymbols, "2.5.4.17", "PostalCode");
			ThreadHelper.e(Asn1Object.OidSymbols, "2.5.4.20", "Phone");
			ThreadHelper.e(Asn1Object.OidSymbols, "2.5.4.4", "SN");
			ThreadHelper.e(Asn1Object.OidSymbols, "2.5.4.42", "G");
			ThreadHelper.e(Asn1Object.OidSymbols, "2.5.4.43", "I");
			ThreadHelper.e(Asn1Object.OidSymbols, "0.9.2342.19200300.100.1.25", "DC");
			ThreadHelper.e(Asn1Object.OidSymbols, "0.9.2342.19200300.100.1.1", "UID");
			ThreadHelper.e(Asn1Object.OidSymbols, "2.5.4.5", "SERIALNUMBER");
		}
		public static string LookupSymbol(string oid)
		{
			return (string)ThreadHelper.f(Asn1Object.OidSymbols, oid);
		}
		/// <summary>
		/// Takes a complete encoding and keeps only what follows the header. A first length byte
		/// below 128 is the length itself, so TR starts at index 2; otherwise its low seven bits
		/// count the length bytes that follow. Example: 04 81 C8 gives lengthCount 1, and TR starts
		/// at index 3 and runs to the end of encoded, because the length value itself is not read.
		/// </summary>
		public void DecodeValue(byte[] encoded)
		{
			this.SetTopLevel(true);
			this.SetTag(encoded[0] & 255);
			int lengthByte = encoded[1] & 255;
			if (lengthByte < 128)
			{
				this.content = StringHelper.TR(encoded, 2, encoded.Length - 2);
				return;
			}
			int lengthCount = lengthByte & 127;
			this.content = StringHelper.TR(encoded, 2 + lengthCount, encoded.Length - 2 - lengthCount);
		}
		public void SetTag(int value)
		{
			this.tag = value;
		}
		public void SetCheckTag(bool value)
		{
			this.checkTag = value;
		}
		public void SetTopLevel(bool value)
		{
			this.isTopLevel = value;
		}
		public bool IsTopLevel()
		{
			return this.isTopLevel;
		}
		public virtual void WriteTo(Asn1Codec codec)
		{
			codec.WriteTaggedBytes(this.content, this.tag);
		}
		/// <summary>
		/// Decodes a whole buffer at once; a value left incomplete becomes EngineException 447.
		/// </summary>
		public void Decode(byte[] data)
		{
			this.DecodeFrom(data, 0);
			if (!this.isComplete)
			{
				throw new EngineException(447, "No more data.");
			}
		}
		public virtual int DecodeFrom(byte[] data, int offset)
		{
			if (this.isComplete)
			{
				return offset;
			}
			if (!this.headerParsed)
			{
				// startOffset is recorded before the header, so GetDecodedBytes covers the header
				// too.
				this.startOffset = offset;
				offset = this.ReadHeader(data, offset);
				// Too few bytes for the header: return, and the caller can retry with more data.
				if (!this.headerParsed)
				{
					return offset;
				}
				// A definite zero length completes at once, and AfterDecode is then never called,
				// so subclass fields keep their defaults.
				if (!this.isIndefinite && this.length == 0)
				{
					this.isComplete = true;
					return offset;
				}
				if (this.checkTag)
				{
					this.CheckTagMatches();
				}
			}
			offset = this.DecodeContent(data, offset);
			if (this.isComplete)
			{
				this.AfterDecode();
			}
			return offset;
		}
		/// <summary>
		/// Base handling for primitive values: it takes length bytes once they are all present and
		/// otherwise leaves the offset unchanged; indefinite lengths need an override such as
		/// Asn1Collection's.
		/// </summary>
		protected internal virtual int DecodeContent(byte[] data, int offset)
		{
			if (this.isIndefinite)
			{
				throw new EngineException(702, "Not implemented.");
			}
			if (this.headerParsed && offset + this.length <= data.Length)
			{
				this.content = StringHelper.TR(data, offset, this.length);
				offset += this.length;
				this.isComplete = true;
			}
			else
			{
				return offset;
			}
			offset = this.MarkEnd(data, offset);
			return offset;
		}
		protected internal virtual void AfterDecode()
		{
		}
		public byte[] GetDecodedBytes(byte[] data)
		{
			return StringHelper.TR(data, this.startOffset, this.endOffset - this.startOffset);
		}
		public int ReadHeader(byte[] data, int offset)
		{
			if (data.Length - offset < 2)
			{
				return offset;
			}
			this.rawTag = this.ReadByte(data, offset++);
			int headerSize = 1;
			// The high-tag-number form (low five bits all set) is rejected.
			if ((this.rawTag & 31) == 31)
			{
				throw new EngineException(305, "Unsupported version.");
			}
			int lengthByte = this.ReadByte(data, offset++);
			headerSize++;
			// -33 clears bit 0x20, the constructed flag. A header such as 00 00, the
			// end-of-contents pair, completes the value at once without setting headerParsed or
			// headerLength.
			this.isComplete = ((this.rawTag & -33) == 0 && (lengthByte & -33) == 0);
			if (this.isComplete)
			{
				return offset;
			}
			// Long form: the low seven bits count the length bytes that follow, at most four.
			// Example: 82 01 F4 gives length 500 and headerLength 4.
			if ((lengthByte & 128) > 0)
			{
				lengthByte = (byte)(lengthByte & -129);
				// A lone 0x80 means indefinite length; headerLength is not set on this path.
				this.isIndefinite = (lengthByte == 0);
				if (this.isIndefinite)
				{
					this.headerParsed = true;
					return offset;
				}
				if (lengthByte > 4)
				{
					throw new EngineException(446, "Error decoding.");
				}
				this.length = 0;
				if (offset + lengthByte > data.Length)
				{
					// Not all length bytes are present: backing up two bytes returns the tag
					// position, so the whole header is read again later.
					return offset - 2;
				}
				int index = 0;
				while (index < lengthByte)
				{
					this.length = (this.length << 8 | this.ReadByte(data, offset++));
					headerSize++;
					index++;
				}
			}
			else
			{
				this.length = lengthByte;
			}
			this.headerParsed = true;
			this.headerLength = headerSize;
			return offset;
		}
		protected internal int ReadByte(byte[] data, int offset)
		{
			return (int)(data[offset] & 255);
		}
		public virtual byte[] GetEncoded()
		{
			return this.EncodeToBuffer().Data;
		}
		public EncodedBlock EncodeToBuffer()
		{
			Asn1Codec codec = new Asn1Codec();
			this.WriteTo(codec);
			return codec.EncodeBlock();
		}
		/// <summary>
		/// Both sides have bit 0x20 cleared, so primitive and constructed forms of the same tag
		/// match.
		/// </summary>
		protected internal void CheckTagMatches()
		{
			int found = this.rawTag & -33;
			if (found != (this.tag & -33))
			{
				throw new EngineException(222, "ASN type mismatch. Expected: " + this.tag.ToString() + " Found: " + this.rawTag.ToString());
			}
		}
		public void SetTagFromHeader()
		{
			this.tag = this.rawTag;
		}
		/// <summary>
		/// An indefinite value needs two zero bytes at offset; with fewer than two bytes left, it
		/// returns without completing.
		/// </summary>
		public int MarkEnd(byte[] data, int offset)
		{
			if (this.isIndefinite)
			{
				if (offset + 1 >= data.Length)
				{
					return offset;
				}
				if (this.ReadByte(data, offset) != 0 || this.ReadByte(data, offset + 1) != 0)
				{
					throw new EngineException(446, "Error decoding.");
				}
				offset += 2;
			}
			this.isComplete = true;
			this.endOffset = offset;
			return offset;
		}
		/// <summary>
		/// For indefinite values, it returns true when the two zero end bytes sit at offset; for
		/// definite ones, it tests whether offset is still inside the span from startOffset through
		/// header and content.
		/// </summary>
		public bool HasMoreData(byte[] data, int offset)
		{
			return this.isIndefinite ? (offset + 1 < data.Length && (data[offset] & 255) == 0 && (data[offset + 1] & 255) == 0) : offset < this.startOffset + this.headerLength + this.length;
		}
		/// <summary>
		/// tag is the expected tag, or the one used when writing; rawTag is the byte actually read.
		/// </summary>
		internal int tag = 5;
		internal byte[] content = new byte[0];
		internal bool checkTag = true;
		internal bool isTopLevel = true;
		internal int headerLength = 0;
		internal int rawTag = 0;
		/// <summary>
		/// length counts content bytes only, and headerLength counts the tag and length bytes.
		/// </summary>
		internal int length = 0;
		internal bool isIndefinite = false;
		internal bool headerParsed = false;
		internal bool isComplete = false;
		private int startOffset = 0;
		private int endOffset = 0;
	}
}
