/*
 * Reads and writes BER/DER-encoded ASN.1 with single-byte tags and lengths of up to four octets.
 * Decoding walks Buffer with a Position cursor bounded by Limit: ReadTagHeader leaves the tag in
 * LastTag and the length in ContentLength, typed readers then consume the content, and child
 * readers share Buffer and hand their end position back through Parent. A second decoding path,
 * DecodeChildren and DecodeRecursive, splits an element into a tree of child codecs. Encoding
 * needs the parameterless constructor, which creates output. Elements are appended behind
 * tag-and-length headers, other codecs are merged with AppendStream or WriteEncoded, and open
 * indefinite headers are kept on a stack so CloseLength can patch or end them.
 */
using System;
using System.Text;

namespace SftpClient
{
	/// <exclude/>
	internal sealed class Asn1Codec
	{
		/// <summary>
		/// Bytes being decoded; TrimToContent swaps in a new array, and readers made by
		/// CreateChildReader share this same array.
		/// </summary>
		protected internal byte[] Buffer = ICharsetProvider.izg;

		protected internal int Position = 0;

		/// <summary>
		/// seekPosition and seekIndex cache where SeekElement last stopped: the element index
		/// reached and its byte offset, so a later seek to the same or a higher index resumes there
		/// instead of rescanning from 0.
		/// </summary>
		private int seekPosition = 0;

		private int seekIndex = 0;

		/// <summary>
		/// Reads stop here; constructors set it to the array length, and a definite-length child
		/// reader narrows it to the end of its element's content.
		/// </summary>
		protected internal int Limit = 0;

		protected internal int LastTag = 0;

		/// <summary>
		/// Length from the last header read; an indefinite or end-of-contents header leaves it
		/// unchanged.
		/// </summary>
		protected internal int ContentLength = 0;

		/// <summary>
		/// Set by ReadLengthHeader only for long-form length bytes: true for 0x80, false for any
		/// other long-form byte; short-form lengths leave it as it was.
		/// </summary>
		protected internal bool IsIndefinite = false;

		/// <summary>
		/// Copied from the parent's IsIndefinite when a child reader is made; it makes CanReadMore
		/// skip its bounds check and SkipEndOfContents step over the two end-of-contents bytes.
		/// </summary>
		protected internal bool InheritsIndefinite = false;

		/// <summary>
		/// True when the last tag and length bytes, each with bit 0x20 cleared, were both zero,
		/// that is, an end-of-contents marker.
		/// </summary>
		protected internal bool IsEndOfContents = false;

		/// <summary>
		/// Tag that EncodeBlock and AppendStream wrap around output; 0 means no wrapper. For a
		/// sub-stream made while decoding it holds the tag of the element the data came from.
		/// </summary>
		private int explicitTag = 0;

		/// <summary>
		/// Encoding target, created only by the parameterless constructor; every writing member
		/// dereferences it.
		/// </summary>
		private ByteSink output = null;

		/// <summary>
		/// Reader that created this one through CreateChildReader; SkipEndOfContents moves its
		/// Position past this child's element.
		/// </summary>
		protected internal Asn1Codec Parent = null;

		/// <summary>
		/// When false, EncodeBlock gives an explicit tag the indefinite form even if PrefixLength
		/// is 0.
		/// </summary>
		internal bool AllowDefiniteLength = true;

		/// <summary>
		/// Set by WriteEncoded from a block's ReservedLength; once positive, EncodeBlock takes the
		/// indefinite header and reports PrefixLength + 2 reserved, so the indefinite form spreads
		/// to each enclosing codec that receives the block through WriteEncoded.
		/// </summary>
		internal int PrefixLength = 0;

		/// <summary>
		/// Stack of values of output.EF() saved by WriteIndefiniteStart, one per open header,
		/// consumed by CloseLength in reverse order.
		/// </summary>
		private CertificateList lengthPositions = new CertificateList();

		/// <summary>
		/// Filled by DecodeChildren for a constructed element; stays null for primitive elements
		/// and before decoding.
		/// </summary>
		private CertificateList children = null;

		/// <summary>
		/// Child-reader constructor: shares the parent's array and records whether the parent's
		/// header was indefinite.
		/// </summary>
		internal Asn1Codec(byte[] data, int tag, Asn1Codec parent)
		{
			this.Buffer = data;
			this.explicitTag = tag;
			InheritsIndefinite = parent.IsIndefinite;
			Limit = data.Length;
			Parent = parent;
		}

		/// <summary>
		/// explicitTag keeps the tag of the element whose content is data, as ReadSubStream passes
		/// it.
		/// </summary>
		internal Asn1Codec(byte[] data, int tag)
		{
			this.Buffer = data;
			this.explicitTag = tag;
			Limit = data.Length;
		}

		internal Asn1Codec(byte[] data)
		{
			this.Buffer = data;
			Limit = data.Length;
		}

		internal int GetExplicitTag()
		{
			return this.explicitTag;
		}

		internal int GetLastTag()
		{
			return LastTag;
		}

		internal byte[] GetBuffer()
		{
			return this.Buffer;
		}

		/// <summary>
		/// Returns true when CanReadMore finds no further element, so loops written as while
		/// (!child.HasMore()) run while elements remain.
		/// </summary>
		internal bool HasMore()
		{
			return !this.CanReadMore();
		}

		/// <summary>
		/// Reads the next header on trial and then restores Position, ContentLength and LastTag, so
		/// no input is consumed, though IsIndefinite and IsEndOfContents may change. Example: at
		/// Position 0 of a ten-byte buffer starting 04 03, the header ends at 2 and 2 + 3 - 1 = 4
		/// is below 10, so the result is true.
		/// </summary>
		protected internal bool CanReadMore()
		{
			int savedPosition = this.Position;
			int savedLength = ContentLength;
			int savedTag = LastTag;
			bool result;
			try
			{
				if (this.Position < Limit)
				{
					this.ReadTagHeader();
					if (IsEndOfContents)
					{
						result = false;
					}
					else if (InheritsIndefinite)
					{
						// Inside an indefinite parent the content end can't be checked ahead, so
						// any header that isn't a marker counts as another element.
						result = true;
					}
					else
					{
						// True only when the content's last byte, at Position + ContentLength - 1,
						// is a valid index into Buffer.
						result = this.Position + ContentLength - 1 < this.Buffer.Length;
					}
				}
				else
				{
					result = false;
				}
			}
			catch (EngineException ex)
			{
				// Error 447 comes from ReadByte or PeekByte running past Limit, so a truncated
				// header means no element rather than an error; other codes propagate.
				if (ex.S() == 447)
				{
					result = false;
				}
				else
				{
					throw ex;
				}
			}
			this.Position = savedPosition;
			ContentLength = savedLength;
			LastTag = savedTag;
			return result;
		}

		/// <summary>
		/// Replaces Buffer with the content of the next element and resets the cursor and the
		/// SeekElement cache, so indexes then count that content's elements. Example: 30 03 02 01
		/// 05 becomes 02 01 05 with Limit 3.
		/// </summary>
		internal void TrimToContent()
		{
			this.ReadTagHeader();
			if (this.Position + ContentLength > this.Buffer.Length)
			{
				throw new EngineException(447, "No more data.");
			}
			byte[] content = new byte[ContentLength];
			StreamUtil.CopyArray(this.Buffer, this.Position, content, 0, ContentLength);
			this.Buffer = content;
			Limit = ContentLength;
			seekIndex = seekPosition = this.Position = 0;
		}

		/// <summary>
		/// Each component is widened under a 0xFFFFFFFF mask so negative ints print unsigned, e.g.
		/// -1 prints as 4294967295.
		/// </summary>
		internal static string FormatObjectId(int[] components)
		{
			StringBuilder builder = new StringBuilder();
			for (int count = components.Length, index = 0; index < count; index++)
			{
				builder.Append(4294967295L & components[index]);
				if (index < count - 1)
				{
					builder.Append('.');
				}
			}
			return builder.ToString();
		}

		/// <summary>
		/// Reads the next element's content into a new codec whose explicit tag is that element's
		/// tag.
		/// </summary>
		internal Asn1Codec ReadSubStream()
		{
			return new Asn1Codec(this.ReadContent(), LastTag);
		}

		internal Asn1Codec ReadSubStreamAt(int index)
		{
			return new Asn1Codec(ReadBytesAt(index), LastTag);
		}

		internal int ReadIntegerAt(int index)
		{
			SeekElement(index);
			return ReadInteger();
		}

		/// <summary>
		/// Decodes the next element as a big-endian two's-complement value. Bytes ahead of the last
		/// four must be zero or error 446 follows, and the top bit of the first remaining byte
		/// seeds the value with all ones. Examples: 02 01 FF gives -1; 02 02 00 80 gives 128.
		/// </summary>
		internal int ReadInteger()
		{
			this.ReadTagHeader();
			int value;
			if (ContentLength > 4)
			{
				for (int i = 0; i < ContentLength - 4; i++)
				{
					if (ReadByte() != 0)
					{
						throw new EngineException(446, "Error decoding.");
					}
				}
			}
			value = ((this.PeekByte() & 128) != 0) ? -1 : 0;
			for (int i = 0; i < Math.Min(ContentLength, 4); i++)
			{
				value = value << 8 | ReadByte();
			}
			return value;
		}

		internal byte[] ReadBytesAt(int index)
		{
			SeekElement(index);
			return this.ReadContent();
		}

		/// <exception cref="T:SftpClient.EngineException"/>
		protected internal Asn1Codec CreateChildReader()
		{
			// Returns a reader over the same array that starts at the next element's content; for
			// an indefinite header Limit stays at the array length, so the child has to stop at
			// the end-of-contents marker itself.
			this.ReadTagHeader();
			Asn1Codec child = null;
			child = new Asn1Codec(this.Buffer, LastTag, this);
			child.Position = this.Position;
			if (!IsIndefinite)
			{
				child.Limit = this.Position + ContentLength;
			}
			return child;
		}

		/// <exception cref="T:SftpClient.EngineException"/>
		protected internal void SkipEndOfContents()
		{
			// Called once a child reader is done: error 446 unless no further element is found;
			// the two end-of-contents bytes are stepped over when the parent was indefinite, and
			// the parent's Position moves here so it resumes after the child's element.
			if (!HasMore())
			{
				throw new EngineException(446, "Error decoding.");
			}
			if (InheritsIndefinite)
			{
				this.Position += 2;
			}
			if (Parent != null)
			{
				Parent.Position = this.Position;
			}
		}

		/// <exception cref="T:SftpClient.EngineException"/>
		internal byte[] ReadContent()
		{
			// Returns the next element's content and leaves Position after it; a definite length
			// is sliced out directly, an indefinite one is read as nested segments.
			this.ReadTagHeader();
			if (!IsIndefinite)
			{
				if (this.Position + ContentLength > this.Buffer.Length)
				{
					throw new EngineException(447, "No more data.");
				}
				byte[] content = new byte[ContentLength];
				StreamUtil.CopyArray(this.Buffer, this.Position, content, 0, ContentLength);
				this.Position += ContentLength;
				return content;
			}
			else
			{
				if ((LastTag | 32) == 0)
				{
					throw new EngineException(446, "Error decoding.");
				}
				// Steps back over the two header bytes (tag and 0x80) so CreateChildReader reads
				// the same header again and starts the child at the content.
				this.Position -= 2;
				Asn1Codec child = this.CreateChildReader();
				BufferUtil collected = new BufferUtil();
				// Each nested segment's content is read in turn, recursively when a segment is
				// itself indefinite, until the marker, and handed to collected.
				while (!child.HasMore())
				{
					collected.Q(child.ReadContent());
				}
				// Moves this reader past the marker so the next read starts after the whole
				// element.
				child.SkipEndOfContents();
				return collected.f();
			}
		}

		/// <exception cref="T:SftpClient.EngineException"/>
		internal byte[] ReadBitStringPayload()
		{
			// A BIT STRING's first content byte counts its unused bits, so it must exist and be 0
			// to 7; only the bytes after it are returned, e.g. 03 02 00 AB yields { 0xAB }.
			byte[] content = this.ReadContent();
			if (ContentLength == 0 || content[0] > 7)
			{
				throw new EngineException(446, "Error decoding.");
			}
			if (content.Length == 1)
			{
				return ICharsetProvider.izg;
			}
			else
			{
				byte[] payload = new byte[content.Length - 1];
				StreamUtil.CopyArray(content, 1, payload, 0, payload.Length);
				return payload;
			}
		}

		/// <exception cref="T:SftpClient.EngineException"/>
		internal int[] ReadObjectIdParts(int index)
		{
			SeekElement(index);
			return this.ReadObjectIdComponents();
		}

		/// <exception cref="T:SftpClient.EngineException"/>
		internal string ReadObjectIdText()
		{
			// Dotted form, e.g. content 2A 86 48 gives "1.2.840".
			return FormatObjectId(this.ReadObjectIdComponents());
		}

		/// <exception cref="T:SftpClient.EngineException"/>
		internal int[] ReadObjectIdComponents()
		{
			// Decodes base-128 subidentifiers, each ending at a byte without bit 0x80, into parts
			// from index 1; slot 0 is kept for splitting the first one as 40 × X + Y. Example: 2A
			// 86 48 yields 42 and 6 × 128 + 72 = 840, then 42 splits into 1 and 2, giving { 1, 2,
			// 840 }.
			int value;
			int count = 1;
			int[] parts = new int[255];
			this.ReadTagHeader();
			if (ContentLength == 0)
			{
				// Empty content decodes to the single component 0.
				return new int[1];
			}
			else
			{
				int remaining = ContentLength;
				int[] result;
				while (remaining > 0)
				{
					value = 0;
					int octet;
					do
					{
						octet = ReadByte();
						// If any of the top seven bits is set, shifting left by seven would
						// overflow 32 bits, so the value is rejected first.
						if ((value & 4261412864L) != 0L)
						{
							throw new EngineException(446, "Error decoding: subidentifier too long.");
						}
						value = (value << 7) + (octet & -129);
						remaining--;
					}
					while ((octet & 128) != 0);
					// parts has 255 slots and slot 0 is reserved, so at most 254 subidentifiers
					// fit.
					if (count == 255)
					{
						throw new EngineException(446, "Error decoding: MaxObjID value (" + 255.ToString() + ") has been reached.");
					}
					parts[count++] = value;
				}
				result = new int[count];
				StreamUtil.CopyArray(parts, 0, result, 0, count);
				value = result[1];
				result[0] = value / 40;
				result[1] = value % 40;
				return result;
			}
		}

		/// <exception cref="T:SftpClient.EngineException"/>
		internal string ReadObjectIdTextAt(int index)
		{
			return FormatObjectId(ReadObjectIdParts(index));
		}

		/// <exception cref="T:SftpClient.EngineException"/>
		internal void ReadTagHeader()
		{
			// Only single-byte tags are accepted: low five bits all set (0x1F) announce a
			// multi-byte tag number and raise error 305.
			LastTag = ReadByte();
			if ((LastTag & 31) == 31)
			{
				throw new EngineException(305, "Unsupported version.");
			}
			this.ReadLengthHeader();
		}

		/// <exception cref="T:SftpClient.EngineException"/>
		internal void ReadLengthHeader()
		{
			// Short form: a byte below 0x80 is the length. Long form: the low seven bits count the
			// following big-endian length bytes, at most four, and 0x80 alone means indefinite.
			// Example: 82 01 00 gives 256.
			int lengthByte = ReadByte();
			IsEndOfContents = (LastTag & -33) == 0 && (lengthByte & -33) == 0;
			if (IsEndOfContents)
			{
				return;
			}
			if ((lengthByte & 128) > 0)
			{
				lengthByte = (byte)(lengthByte & -129);
				IsIndefinite = lengthByte == 0;
				if (IsIndefinite)
				{
					return;
				}
				if (lengthByte > 4)
				{
					throw new EngineException(446, "Error decoding.");
				}
				ContentLength = 0;
				for (int i = 0; i < lengthByte; i++)
				{
					ContentLength = ContentLength << 8 | ReadByte();
				}
			}
			else
			{
				ContentLength = lengthByte;
			}
			// A four-byte length with its top bit set wraps negative, e.g. 84 80 00 00 00, and is
			// rejected.
			if (ContentLength < 0)
			{
				throw new EngineException(446, "Error decoding.");
			}
		}

		/// <exception cref="T:SftpClient.EngineException"/>
		protected internal int PeekByte()
		{
			// Returns the byte at Position as 0 to 255 without advancing; past Limit it raises
			// 447, which CanReadMore treats as end of data.
			if (this.Position < Limit)
			{
				return this.Buffer[this.Position] & 255;
			}
			else
			{
				throw new EngineException(447, "No more data.");
			}
		}

		internal int GetPosition()
		{
			return this.Position;
		}

		/// <exception cref="T:SftpClient.EngineException"/>
		internal int ReadByte()
		{
			// Same bound and error as PeekByte, but advances Position.
			if (this.Position < Limit)
			{
				return this.Buffer[this.Position++] & 255;
			}
			else
			{
				throw new EngineException(447, "No more data.");
			}
		}

		/// <exception cref="T:SftpClient.EngineException"/>
		internal void SeekElement(int index)
		{
			// Moves Position to the start of the index-th element (0-based) of this buffer,
			// skipping earlier elements by their definite lengths. Example: after SeekElement(2),
			// SeekElement(3) resumes at the cache and skips one element, while SeekElement(1)
			// restarts from offset 0.
			if (index < seekIndex)
			{
				seekIndex = seekPosition = 0;
			}
			this.Position = seekPosition;
			while (seekIndex < index)
			{
				this.ReadTagHeader();
				this.Position += ContentLength;
				seekIndex++;
			}
			seekPosition = this.Position;
		}

		/// <summary>
		/// Encoding constructor: creates output and leaves the decoding fields at their defaults.
		/// </summary>
		internal Asn1Codec()
		{
			output = new ByteSink();
		}

		/// <summary>
		/// Splits text into runs of digits, with any other characters in any number separating
		/// them, so "1.2.840" and "1 2 840" both give { 1, 2, 840 }. Each run's value of
		/// StringHelper.TZ is parsed as long and narrowed to int, so 4294967295 becomes -1, which
		/// FormatObjectId prints back unsigned; more than 255 runs throw IndexOutOfRangeException.
		/// </summary>
		internal static int[] ParseObjectId(string text)
		{
			int[] parts = new int[255];
			int count = 0;
			int start = 0;
			int end = 0;
			int length = text.Length;
			while (end < length)
			{
				start = end;
				while (start < length && !char.IsDigit(text[start]))
				{
					start++;
				}
				end = start;
				while (end < length && char.IsDigit(text[end]))
				{
					end++;
				}
				if (!(start == end))
				{
					parts[count++] = (int)long.Parse(StringHelper.TZ(text, start, end));
				}
			}
			int[] result = new int[count];
			StreamUtil.CopyArray(parts, 0, result, 0, count);
			return result;
		}

		internal void SetExplicitTag(int tag)
		{
			this.explicitTag = tag;
		}

		/// <exception cref="T:SftpClient.EngineException"/>
		internal void WriteEncoded(EncodedBlock block)
		{
			// Appends a block from another codec's EncodeBlock; a positive ReservedLength is
			// carried into PrefixLength, offset by output.EF() at this point, which switches this
			// codec's own EncodeBlock to an indefinite header.
			if (block.ReservedLength > 0)
			{
				this.PrefixLength = block.ReservedLength + (int)output.EF();
			}
			try
			{
				output.Hc(block.Data);
			}
			catch (System.IO.IOException ex)
			{
				throw new EngineException((Exception)ex);
			}
		}

		/// <exception cref="T:SftpClient.EngineException"/>
		internal void WriteRaw(byte[] data)
		{
			try
			{
				output.Hc(data);
			}
			catch (System.IO.IOException ex)
			{
				throw new EngineException((Exception)ex);
			}
		}

		/// <exception cref="T:SftpClient.EngineException"/>
		internal void WriteOctetString(byte[] data)
		{
			WriteTaggedBytes(data, 4);
		}

		/// <exception cref="T:SftpClient.EngineException"/>
		internal void WriteIntValue(int value)
		{
			WriteIntTagged(value, 2);
		}

		/// <exception cref="T:SftpClient.EngineException"/>
		internal void Decode(byte[] data, int tag)
		{
			// Despite its name this writes: data goes out as a primitive element under the given
			// tag, as WriteTaggedBytes does.
			WriteTaggedBytes(data, tag);
		}

		/// <exception cref="T:SftpClient.EngineException"/>
		internal void WriteNull()
		{
			// NULL is tag 5 with length 0, 05 00.
			this.WriteEmptyElement(5);
		}

		/// <exception cref="T:SftpClient.EngineException"/>
		internal void WriteObjectIdTagged(string oid, int tag)
		{
			WriteObjectIdEncoded(ParseObjectId(oid), tag);
		}

		/// <exception cref="T:SftpClient.EngineException"/>
		internal void WriteObjectId(string oid)
		{
			// Tag 6 is OBJECT IDENTIFIER.
			WriteObjectIdEncoded(ParseObjectId(oid), 6);
		}

		internal void SetSequenceTag()
		{
			// 48 (0x30) is the constructed SEQUENCE tag, so EncodeBlock wraps output as a
			// SEQUENCE.
			this.explicitTag = 48;
		}

		/// <exception cref="T:SftpClient.EngineException"/>
		internal void WriteIntTagged(int value, int tag)
		{
			// Sends value in the fewest two's-complement bytes: while the top nine bits are all 0
			// or all 1 and more than one byte is left, the leading byte is redundant and shifted
			// out. Examples: 5 gives 05, 128 gives 00 80 because the top nine bits of 0x00800000
			// are mixed, -1 gives FF.
			uint mask = 4286578688u;
			int byteCount = 4;
			while (((value & (long)(ulong)mask) == 0L || (value & (long)(ulong)mask) == (long)(ulong)mask) && byteCount > 1)
			{
				byteCount--;
				value <<= 8;
			}
			try
			{
				WriteHeader(output, tag, byteCount);
			}
			catch (System.IO.IOException ex)
			{
				throw new EngineException((Exception)ex);
			}
			// Sends the remaining bytes from the top, one per shift.
			mask = 4278190080u;
			while (byteCount > 0)
			{
				output.Hc((int)(byte)((uint)(value & (int)mask) >> 24));
				value <<= 8;
				byteCount--;
			}
		}

		/// <exception cref="T:SftpClient.EngineException"/>
		internal void WriteTaggedBytes(byte[] data, int tag)
		{
			// null is rejected with 445; otherwise the sink receives tag, data.Length as length,
			// then data.
			if (data == null)
			{
				throw new EngineException(445, "Error encoding.");
			}
			try
			{
				WriteHeader(output, tag, data.Length);
				output.Hc(data);
			}
			catch (System.IO.IOException ex)
			{
				throw new EngineException((Exception)ex);
			}
		}

		/// <exception cref="T:SftpClient.EngineException"/>
		internal void WriteIntegerBytes(byte[] data)
		{
			WriteUnsignedBytes(data, 2);
		}

		/// <exception cref="T:SftpClient.EngineException"/>
		internal void WriteUnsignedBytes(byte[] data, int tag)
		{
			if (data == null)
			{
				throw new EngineException(445, "Error encoding.");
			}
			// A leading byte of 0x80 or more, in a single-byte value too, would read as negative, so a
			// zero byte is prefixed.
			bool needsPadding = data.Length > 0 && !((data[0] & 255) < 128);
			try
			{
				// The header length counts the pad: data { 0x80 } under tag 2 passes length 2,
				// then 00, then 80.
				WriteHeader(output, tag, data.Length + (needsPadding ? 1 : 0));
				if (needsPadding)
				{
					output.Hc(0);
				}
				output.Hc(data);
			}
			catch (System.IO.IOException ex)
			{
				throw new EngineException((Exception)ex);
			}
		}

		/// <exception cref="T:SftpClient.EngineException"/>
		internal void WriteBitString(byte[] data, int tag)
		{
			// Prefixes the unused-bits byte 0, so data is taken as whole bytes: { 0xAB } goes out
			// as content 00 AB; null or empty data is rejected with 445.
			if (data == null || data.Length == 0)
			{
				throw new EngineException(445, "Error encoding.");
			}
			byte[] payload = new byte[data.Length + 1];
			payload[0] = 0;
			StreamUtil.CopyArray(data, 0, payload, 1, data.Length);
			WriteTaggedBytes(payload, tag);
		}

		/// <exception cref="T:SftpClient.EngineException"/>
		internal void WriteBitStringPayload(byte[] data, int tag)
		{
			// For content that already starts with its unused-bits count, which must be 0 to 7.
			if (!(data != null && data.Length != 0) || data[0] > 7)
			{
				throw new EngineException(445, "Error encoding.");
			}
			WriteTaggedBytes(data, tag);
		}

		/// <exception cref="T:SftpClient.EngineException"/>
		internal void WriteEmptyElement(int tag)
		{
			try
			{
				WriteHeader(output, tag, 0);
			}
			catch (System.IO.IOException ex)
			{
				throw new EngineException((Exception)ex);
			}
		}

		/// <exception cref="T:SftpClient.EngineException"/>
		private void WriteObjectIdEncoded(int[] components, int tag)
		{
			// Encodes 40 × X + Y for the first two components as one value, then each further
			// component in base 128 with bit 0x80 on every group but the last; fewer than two
			// components produce just the value 0. Example: 1.2.840 gives 42, then 0x86, 0x48.
			int count = components.Length;
			int index = 0;
			uint component, topMask, mask;
			int topShift, shift;
			ByteSink encoded = new ByteSink();
			if (count < 2)
			{
				encoded.Hc(0);
				index++;
			}
			else
			{
				encoded.Hc(40 * components[0] + components[1]);
				index += 2;
			}
			while (index < count)
			{
				component = (uint)components[index++];
				// Values below 127 fit one group; 127 itself takes the general path, which gives
				// the same single value.
				if (0u <= component && component < 127u)
				{
					encoded.Hc((long)component);
				}
				else
				{
					topMask = 127u;
					topShift = 0;
					mask = 127u;
					shift = 0;
					// Finds the highest seven-bit group holding a set bit; masks run 0x7F, 0x3F80
					// and so on up to 0xF0000000 for bits 28 to 31, then shift out to zero.
					for (; mask != 0u; mask <<= 7, shift += 7)
					{
						if ((component & mask) != 0u)
						{
							topMask = mask;
							topShift = shift;
						}
					}
					for (; !(topMask == 127u); topMask >>= 7, topShift -= 7)
					{
						// 0xF0000000 shifted right by seven is 0x01E00000, which misses the lowest
						// bit of the group for bits 21 to 27, so it is widened to 0x0FE00000.
						if (topMask == 31457280u)
						{
							topMask = 266338304u;
						}
						encoded.Hc((long)((component & topMask) >> topShift | 128u));
					}
					encoded.Hc((long)(component & topMask));
				}
			}
			byte[] body = encoded.EO();
			try
			{
				WriteHeader(output, tag, body.Length);
				output.Hc(body);
			}
			catch (System.IO.IOException ex)
			{
				throw new EngineException((Exception)ex);
			}
		}

		/// <exception cref="T:SftpClient.EngineException"/>
		internal void AppendStream(Asn1Codec other)
		{
			// Merges another encoding codec's output into this one; when other has a nonzero
			// explicit tag, a definite header with that tag and other.output.EF() as length goes
			// first.
			try
			{
				if (other.explicitTag != 0)
				{
					WriteHeader(output, other.explicitTag, (int)other.output.EF());
				}
				output.Hc(other.output.EO());
			}
			catch (System.IO.IOException ex)
			{
				throw new EngineException((Exception)ex);
			}
		}

		/// <exception cref="T:SftpClient.EngineException"/>
		private static void WriteHeader(ByteSink sink, int tag, int length)
		{
			// Tags are passed as single values, matching the single-byte tags ReadTagHeader
			// accepts.
			sink.Hc(tag);
			WriteLength(sink, length);
		}

		/// <exception cref="T:SftpClient.EngineException"/>
		private static void WriteIndefiniteHeader(ByteSink sink, int tag)
		{
			// The matching two end-of-contents bytes are appended by the caller, as EncodeBlock
			// does.
			sink.Hc(tag);
			sink.Hc(128);
		}

		/// <exception cref="T:SftpClient.EngineException"/>
		private static void WriteLength(ByteSink sink, int length)
		{
			// Below 128 the length goes as one value; otherwise 0x80 ORed with the count of
			// significant bytes, then those bytes high first. Example: 300 passes 0x82, 0x01,
			// 0x2C. A negative length counts as four bytes because >> keeps the sign.
			if (length < 128)
			{
				sink.Hc(length);
			}
			else
			{
				int byteCount = 0;
				for (int i = 0; i < 4; i++)
				{
					if (length >> 8 * i != 0)
					{
						byteCount = i + 1;
					}
				}
				sink.Hc(byteCount | 128);
				for (int i = byteCount; i > 0; i--)
				{
					sink.Hc((long)(((uint)length >> 8 * i - 8) & 255u));
				}
			}
		}

		internal void SetAllowDefiniteLength(bool allow)
		{
			AllowDefiniteLength = allow;
		}

		/// <exception cref="T:SftpClient.EngineException"/>
		internal byte[] EncodeToBytes()
		{
			// Drops ReservedLength; nesting through WriteEncoded needs the block from EncodeBlock,
			// which carries it.
			EncodedBlock block = EncodeBlock();
			return block.Data;
		}

		/// <exception cref="T:SftpClient.EngineException"/>
		internal EncodedBlock EncodeBlock()
		{
			// With an explicit tag output is wrapped: indefinite when PrefixLength is positive or
			// AllowDefiniteLength is false, closed by two zero bytes and reporting PrefixLength +
			// 2, otherwise definite with output.EF() as length. Without one, output is returned as
			// is and PrefixLength passes through.
			EncodedBlock block = new EncodedBlock();
			if (this.explicitTag != 0)
			{
				ByteSink sink = new ByteSink();
				try
				{
					if (this.PrefixLength > 0 || !AllowDefiniteLength)
					{
						WriteIndefiniteHeader(sink, this.explicitTag);
						block.ReservedLength = this.PrefixLength + 2;
					}
					else
					{
						WriteHeader(sink, this.explicitTag, (int)output.EF());
					}
					sink.Hc(output.EO());
					// The two zero bytes close the indefinite header chosen above.
					if (block.ReservedLength != 0)
					{
						sink.Hc(new byte[2]);
					}
					block.Data = sink.EO();
				}
				catch (System.IO.IOException ex)
				{
					throw new EngineException((Exception)ex);
				}
			}
			else
			{
				block.Data = output.EO();
				block.ReservedLength = this.PrefixLength;
			}
			return block;
		}

		/// <summary>
		/// True when data holds one element with nothing after it; CheckEncoding(data, true) also
		/// accepts trailing bytes.
		/// </summary>
		public static bool IsWellFormed(byte[] data)
		{
			return CheckEncoding(data, false);
		}

		/// <summary>
		/// Checks structure only: tag and length forms and that lengths fit. Data shorter than two
		/// bytes makes ParseElement index past the array, which throws IndexOutOfRangeException
		/// instead of returning false.
		/// </summary>
		public static bool CheckEncoding(byte[] data, bool allowTrailing)
		{
			int start = 0;
			int end = data.Length;
			int[] tag = new int[1];
			int[] contentStart = new int[1];
			int[] contentEnd = new int[1];
			int[] elementStart = new int[1];
			int[] elementEnd = new int[1];
			if (!ParseElement(data, start, end, tag, contentStart, contentEnd, elementStart, elementEnd))
			{
				return false;
			}
			else if (allowTrailing)
			{
				return elementStart[0] == start && !(elementEnd[0] > end);
			}
			else
			{
				return elementStart[0] == start && elementEnd[0] == end;
			}
		}

		/// <summary>
		/// Results come back through one-slot arrays: tag, content bounds and element bounds; a bad
		/// length form or content past limit returns false. Example: 04 02 AB CD at offset 0 gives
		/// content 2 to 4 and element 0 to 4.
		/// </summary>
		private static bool ParseElement(byte[] data, int offset, int limit, int[] tag, int[] contentStart, int[] contentEnd, int[] elementStart, int[] elementEnd)
		{
			int position = offset;
			int length = 0;
			bool indefinite = false;
			elementStart[0] = position;
			tag[0] = data[position++] & 255;
			int lengthByte = data[position++] & 255;
			// 00 00 is an end-of-contents marker: a two-byte element with empty content.
			if (tag[0] == 0 && lengthByte == 0)
			{
				contentStart[0] = position;
				contentEnd[0] = position;
				elementEnd[0] = position;
				return true;
			}
			else
			{
				if ((lengthByte & 128) > 0)
				{
					lengthByte = (ushort)(lengthByte & -129);
					if (lengthByte > 4)
					{
						return false;
					}
					if (lengthByte == 0)
					{
						indefinite = true;
					}
					else
					{
						for (int i = 0; i < lengthByte; i++)
						{
							length = length << 8 | data[position++] & 255;
						}
					}
				}
				else
				{
					length = lengthByte;
				}
				if (length < 0)
				{
					return false;
				}
				else
				{
					contentStart[0] = position;
					if (indefinite)
					{
						// Constructed indefinite content is walked child by child, each parsed
						// recursively, until a child with tag 0 spanning two bytes; the content
						// ends before that marker and the element after it.
						if ((tag[0] & 32) == 32)
						{
							int[] childTag = new int[1];
							int[] childContentStart = new int[1];
							int[] childContentEnd = new int[1];
							int[] childStart = new int[1];
							int[] childEnd = new int[1];
							for (int next = position, stop = limit; next < stop && ParseElement(data, next, stop, childTag, childContentStart, childContentEnd, childStart, childEnd); next = childEnd[0])
							{
								if (childTag[0] == 0 && childEnd[0] - childStart[0] == 2)
								{
									contentEnd[0] = childEnd[0] - 2;
									elementEnd[0] = childEnd[0];
									return true;
								}
							}
							return false;
						}
						else
						{
							// Primitive indefinite content is scanned for the first pair of bytes
							// that are both zero with bit 0x20 cleared.
							for (int i = position; i < limit - 1; i++)
							{
								byte first = data[i];
								byte second = data[i + 1];
								if ((first & -33) == 0 && (second & -33) == 0)
								{
									contentEnd[0] = i;
									elementEnd[0] = i + 2;
									return true;
								}
							}
							return false;
						}
					}
					else
					{
						if (!(position + length > limit))
						{
							contentEnd[0] = position + length;
							elementEnd[0] = position + length;
							return true;
						}
						else
						{
							return false;
						}
					}
				}
			}
		}

		/// <exception cref="T:SftpClient.EngineException"/>
		public void DecodeChildren()
		{
			// Parses the element at Position with ScanElement; it must end exactly at Limit, and
			// its tag goes to LastTag. For a constructed tag each direct child becomes its own
			// codec over StringHelper.TR's result for that child's span, with LastTag preset;
			// children are not parsed further here.
			int[] tag = new int[1];
			int[] contentStart = new int[1];
			int[] contentEnd = new int[1];
			int[] elementStart = new int[1];
			int[] elementEnd = new int[1];
			if (!ScanElement(this.Position, Limit, tag, contentStart, contentEnd, elementStart, elementEnd))
			{
				throw new EngineException(446, "No more data.");
			}
			if (!(elementEnd[0] == Limit))
			{
				throw new EngineException(446, "Too much data.");
			}
			LastTag = tag[0];
			if ((LastTag & 32) == 32)
			{
				children = new CertificateList();
				int next = contentStart[0];
				int stop = contentEnd[0];
				while (next < stop)
				{
					if (!ScanElement(next, stop, tag, contentStart, contentEnd, elementStart, elementEnd))
					{
						throw new EngineException(446, "No more data.");
					}
					Asn1Codec child = new Asn1Codec(StringHelper.TR(this.Buffer, elementStart[0], elementEnd[0] - elementStart[0]));
					child.LastTag = tag[0];
					children.Add((object)child);
					next = elementEnd[0];
				}
			}
		}

		/// <exception cref="T:SftpClient.EngineException"/>
		public void DecodeRecursive()
		{
			// Depth-first; each child codec starts at Position 0 with Limit set to its array
			// length, so its own DecodeChildren end check applies.
			DecodeChildren();
			for (int i = 0; i < GetChildCount(); i++)
			{
				this.GetChild(i).DecodeRecursive();
			}
		}

		/// <summary>
		/// 0 before DecodeChildren and for primitive elements.
		/// </summary>
		public int GetChildCount()
		{
			return children == null ? 0 : children.Count;
		}

		public Asn1Codec GetChild(int index)
		{
			return (Asn1Codec)children[index];
		}

		/// <exception cref="T:SftpClient.EngineException"/>
		private bool ScanElement(int offset, int limit, int[] tag, int[] contentStart, int[] contentEnd, int[] elementStart, int[] elementEnd)
		{
			// Same parse as ParseElement but over Buffer, raising 446 for a length of more than
			// four bytes or a negative length instead of returning false; content past limit still
			// returns false.
			int position = offset;
			int length = 0;
			bool indefinite = false;
			elementStart[0] = position;
			tag[0] = this.Buffer[position++] & 255;
			int lengthByte = this.Buffer[position++] & 255;
			if (tag[0] == 0 && lengthByte == 0)
			{
				contentStart[0] = position;
				contentEnd[0] = position;
				elementEnd[0] = position;
				return true;
			}
			else
			{
				if ((lengthByte & 128) > 0)
				{
					lengthByte = (byte)(lengthByte & -129);
					if (lengthByte > 4)
					{
						throw new EngineException(446, "Error decoding.");
					}
					if (lengthByte == 0)
					{
						indefinite = true;
					}
					else
					{
						for (int i = 0; i < lengthByte; i++)
						{
							length = length << 8 | this.Buffer[position++] & 255;
						}
					}
				}
				else
				{
					length = lengthByte;
				}
				if (length < 0)
				{
					throw new EngineException(446, "Error decoding.");
				}
				contentStart[0] = position;
				if (indefinite)
				{
					if ((tag[0] & 32) == 32)
					{
						int[] childTag = new int[1];
						int[] childContentStart = new int[1];
						int[] childContentEnd = new int[1];
						int[] childStart = new int[1];
						int[] childEnd = new int[1];
						for (int next = position, stop = limit; next < stop && ScanElement(next, stop, childTag, childContentStart, childContentEnd, childStart, childEnd); next = childEnd[0])
						{
							if (childTag[0] == 0 && childEnd[0] - childStart[0] == 2)
							{
								contentEnd[0] = childEnd[0] - 2;
								elementEnd[0] = childEnd[0];
								return true;
							}
						}
						return false;
					}
					else
					{
						for (int i = position; i < limit - 1; i++)
						{
							byte first = this.Buffer[i];
							byte second = this.Buffer[i + 1];
							if ((first & -33) == 0 && (second & -33) == 0)
							{
								contentEnd[0] = i;
								elementEnd[0] = i + 2;
								return true;
							}
						}
						return false;
					}
				}
				else
				{
					if (!(position + length > limit))
					{
						contentEnd[0] = position + length;
						elementEnd[0] = position + length;
						return true;
					}
					else
					{
						return false;
					}
				}
			}
		}

		/// <exception cref="T:SftpClient.EngineException"/>
		public void WriteIndefiniteStart(int tag)
		{
			// Saves output.EF() as the header's start, then writes tag and 0x80; CloseLength later
			// keeps it indefinite or replaces the 0x80 with the real length.
			PushLengthPosition((int)output.EF());
			try
			{
				output.Hc(new byte[]
				{
					(byte)tag,
					128
				});
			}
			catch (Exception ex)
			{
				throw new EngineException(ex);
			}
		}

		/// <exception cref="T:SftpClient.EngineException"/>
		public void EndDefiniteLength()
		{
			CloseLength(false);
		}

		/// <exception cref="T:SftpClient.EngineException"/>
		public void CloseLength(bool indefinite)
		{
			// Opens and closes must nest: each close pops the latest start, and growth from a long
			// form only shifts bytes after that start, so earlier offsets still on the stack stay
			// valid.
			int start = this.PopLengthPosition();
			if (indefinite)
			{
				try
				{
					output.Hc(new byte[2]);
				}
				catch (Exception ex)
				{
					throw new EngineException(ex);
				}
			}
			else
			{
				// The header from WriteIndefiniteStart is always two bytes, so content starts two
				// past start. Example: 200 bytes of content turn 30 80 into 30 81 C8.
				int contentStart = start + 2;
				int total = (int)output.EF();
				int length = total - contentStart;
				byte[] encoded = output.EO();
				if (length < 128)
				{
					encoded[start + 1] = (byte)length;
				}
				else
				{
					byte[] lengthBytes = new byte[4];
					int byteCount = 0;
					int remaining = length;
					while (remaining > 0)
					{
						// Length bytes fill lengthBytes from the end, so its last byteCount
						// entries hold them high first.
						lengthBytes[3 - byteCount] = (byte)(remaining & 255);
						remaining >>= 8;
						byteCount++;
					}
					encoded[start + 1] = (byte)(byteCount | 128);
					byte[] expanded = new byte[encoded.Length + byteCount];
					StreamUtil.CopyArray(encoded, 0, expanded, 0, start + 2);
					StreamUtil.CopyArray(lengthBytes, 4 - byteCount, expanded, start + 2, byteCount);
					StreamUtil.CopyArray(encoded, start + 2, expanded, start + 2 + byteCount, encoded.Length - start - 2);
					encoded = expanded;
				}
				output.ET();
				try
				{
					output.Hc(encoded);
				}
				catch (Exception ex)
				{
					throw new EngineException(ex);
				}
			}
		}

		/// <exception cref="T:SftpClient.EngineException"/>
		public void BeginSequence()
		{
			// Opens a SEQUENCE (0x30); EndSequence closes it with a definite length,
			// CloseSequence(true) with end-of-contents bytes.
			this.WriteIndefiniteStart(48);
		}

		/// <exception cref="T:SftpClient.EngineException"/>
		public void EndSequence()
		{
			CloseSequence(false);
		}

		/// <exception cref="T:SftpClient.EngineException"/>
		public void CloseSequence(bool indefinite)
		{
			CloseLength(indefinite);
		}

		private void PushLengthPosition(int position)
		{
			lengthPositions.Add((object)position);
		}

		/// <summary>
		/// A close without a matching open finds the stack empty and raises 445.
		/// </summary>
		private int PopLengthPosition()
		{
			if (!(lengthPositions.Count > 0))
			{
				throw new EngineException(445, "Asn encoding error.");
			}
			int position = (int)ListUtil.r(lengthPositions);
			lengthPositions.RemoveAt(lengthPositions.Count - 1);
			return position;
		}
	}
}
