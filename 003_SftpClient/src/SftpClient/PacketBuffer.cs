/*
 * Growable byte buffer for building and parsing packet fields. A single position is shared by
 * writes and reads. Writes place bytes at that position and advance both position and dataLength,
 * while reads consume from position up to dataLength. Multi-byte integers go through a
 * ByteOrderCodec chosen by the virtual CreateCodec, so subclasses change byte order without
 * touching the field logic. Variable-length fields carry a four-byte length before their bytes.
 * Reads throw SshException when fewer bytes remain than requested.
 */
using System;

namespace SftpClient
{
	class PacketBuffer
	{
		protected internal byte[] data = SessionBase.emptyBytes;
		/// <summary>
		/// Count of valid bytes in data. The array can be longer because of spare capacity.
		/// </summary>
		protected internal int dataLength = 0;
		protected internal ByteOrderCodec codec = null;
		/// <summary>
		/// Cursor shared by reads and writes. Writes always add to dataLength, so they extend the
		/// content correctly only when position equals dataLength.
		/// </summary>
		protected internal int position = 0;
		protected internal bool autoGrow = false;

		internal PacketBuffer()
		{
			// CreateCodec is virtual and runs in the base constructor, so a subclass override
			// executes before the subclass constructor body.
			codec = this.CreateCodec();
		}

		internal PacketBuffer(byte[] buffer, int offset, int length) : this()
		{
			SetSegment(buffer, offset, length);
		}

		internal PacketBuffer(byte[] buffer) : this(buffer, 0, buffer.Length)
		{
		}

		internal PacketBuffer(int capacity) : this(new byte[capacity])
		{
			// The base call counts the whole new array as content. Zeroing dataLength leaves it as
			// empty capacity.
			dataLength = 0;
		}

		protected internal virtual ByteOrderCodec CreateCodec()
		{
			return new NativeOrderCodec();
		}

		public void SetData(byte[] buffer)
		{
			data = buffer;
			dataLength = buffer.Length;
		}

		public void SetSegment(byte[] buffer, int offset, int length)
		{
			// A whole array is kept by reference, so later changes made by the caller show up in
			// the buffer.
			if ((offset == 0) && (length == buffer.Length))
				SetData(buffer);
			else
				SetData(StringUtil.S(buffer, offset, length));
		}

		public byte GetByteAt(int index)
		{
			return data[index];
		}

		public void WriteShortAt(int index, long value)
		{
			codec.Write(value, data, index, 2);
		}

		public int ReadShortAt(int index)
		{
			// The short cast sign-extends, so a codec result of 65535 becomes -1.
			return (short)codec.Read(data, index, 2);
		}

		public void WriteIntAt(int index, long value)
		{
			codec.Write(value, data, index, 4);
		}

		public int ReadIntAt(int index)
		{
			return (int)codec.Read(data, index, 4);
		}

		public void WriteInt24At(int index, int value)
		{
			codec.Write(value, data, index, 3);
		}

		public int ReadInt24At(int index)
		{
			return (int)codec.Read(data, index, 3);
		}

		public byte[] GetSegment(int offset, int length)
		{
			return StringUtil.S(data, offset, length);
		}

		public virtual int GetLength()
		{
			return dataLength;
		}

		public virtual void CopyTo(int offset, int length, byte[] target, int targetOffset)
		{
			// Length is clamped to what both sides hold. For example, with dataLength 10, offset
			// 6, length 8 and a five-byte target at offset 2, length becomes 4 and then 3.
			length = System.Math.Min(dataLength - offset, length);
			length = System.Math.Min(target.Length - targetOffset, length);
			System.Array.Copy(data, offset, target, targetOffset, length);
		}

		public int GetPosition()
		{
			return this.position;
		}
		
		public void SetPosition(int value)
		{
			this.position = value;
		}
		
		public void Skip(int count)
		{
			this.position += count;
		}
		
		public virtual void Reset()
		{
			data = SessionBase.emptyBytes;
			this.position = dataLength = 0;
		}

		public void ResetPosition()
		{
			this.position = 0;
		}

		public int GetRemaining()
		{
			// Uses the virtual GetLength, so subclasses that override it change the remaining
			// count too.
			return GetLength() - GetPosition();
		}

		public virtual byte[] ToArray()
		{
			// Returns the backing array itself when it holds exactly the content; otherwise only
			// its first dataLength bytes.
			if (dataLength == data.Length)
				return data;
			else
				return StringUtil.S(data, 0, dataLength);
		}

		/// <summary>
		/// This is the backing array, which includes any spare capacity past dataLength.
		/// </summary>
		public byte[] GetData()
		{
			return data;
		}

		public byte[] GetTail(int offset)
		{
			return StringUtil.S(data, offset, dataLength - offset);
		}

		protected internal void EnsureCapacity(int count)
		{
			int shortfall = this.position + count - data.Length;
			if (shortfall > 0)
			{
				if (this.autoGrow)
				{
					// Growth adds half again of the needed size. With length 10, position 8 and
					// count 6, the shortfall is 4 and the new array has 14 + 7 = 21 bytes; without
					// autoGrow it has exactly 14.
					byte[] grown = new byte[data.Length + shortfall + ((data.Length + shortfall) / 2)];
					// Only the bytes before position are carried into the new array.
					System.Array.Copy(data, 0, grown, 0, this.position);
					data = grown;
				}
				else
				{
					byte[] exact = new byte[data.Length + shortfall];
					System.Array.Copy(data, 0, exact, 0, this.position);
					data = exact;
				}
			}
		}

		public void AppendBytes(byte[] buffer)
		{
			AppendRange(buffer, 0, buffer.Length);
		}

		public void AppendRange(byte[] buffer, int offset, int length)
		{
			EnsureCapacity(length);
			System.Array.Copy(buffer, offset, data, this.position, length);
			this.position += length;
			dataLength += length;
		}

		public void WriteCString(string value)
		{
			byte[] bytes = StringUtil.yG(value);
			int length = 0;
			while ((length < bytes.Length) && (bytes[length] != 0))
				length++;
			AppendRange(bytes, 0, length);
			// If a zero was found in the bytes, nothing is appended after the cut; the
			// terminator is written in either case.
			WriteByte(0);
		}
		
		public void WriteBool(bool value)
		{
			WriteRawByte((byte)(value ? 1 : 0));
		}
		
		public void WriteByte(int value)
		{
			WriteRawByte((byte)value);
		}
		
		public void WriteRawByte(byte value)
		{
			EnsureCapacity(1);
			data[this.position++] = value;
			dataLength++;
		}

		public void WriteInt16(int value)
		{
			WriteValue(value, 2);
		}
		
		public void WriteShort(short value)
		{
			WriteValue(value, 2);
		}

		public void WriteInt24(int value)
		{
			WriteValue(value, 3);
		}

		public void WriteInt32(int value)
		{
			WriteValue(value, 4);
		}
		
		public void WriteLong32(long value)
		{
			WriteValue(value, 4);
		}
		
		public void WriteInt64(long value)
		{
			WriteValue(value, 8);
		}

		private void WriteValue(long value, int size)
		{
			EnsureCapacity(size);
			codec.Write(value, data, this.position, size);
			this.position += size;
			dataLength += size;
		}

		public void WriteEncodedString(string value, string encoding)
		{
			WriteBlock(StringUtil.Af(value, encoding));
		}

		public void WriteString(string value)
		{
			WriteBlock(StringUtil.yG(value));
		}

		public virtual void WriteBlock(byte[] buffer)
		{
			WriteBlockRange(buffer, 0, buffer.Length);
		}
		
		public void WriteBlockRange(byte[] buffer, int offset, int length)
		{
			// Reserves room for the four-byte length and the bytes in one step.
			EnsureCapacity(length + 4);
			WriteInt32(length);
			AppendRange(buffer, offset, length);
		}

		public void WriteRandom(int count)
		{
			EnsureCapacity(count);
			CryptoDispatcher.FillRandomBytes(data, this.position, count);
			this.position += count;
			dataLength += count;
		}

		public void WritePacketBytes(byte[] buffer, int offset, int length)
		{
			// If first byte of string has the high bit set, add a leading zero byte
			// to keep arbitrary length integers positive.
			if ((buffer[offset] & 0xff) < 128)
			{
				WriteBlockRange(buffer, offset, length);
			}
			else
			{
				EnsureCapacity(length + 1);
				WriteInt32(length + 1);
				WriteByte(0);
				AppendRange(buffer, offset, length);
			}
		}

		protected internal void EnsureReadable(int count)
		{
			if (this.position + count > dataLength)
				throw new SshException(0, "Packet too short.");
		}

		public int ReadInto(byte[] target, int offset, int length)
		{
			// Copies at most what remains before dataLength and returns that count instead of
			// throwing.
			length = System.Math.Min(dataLength - this.position, length);
			System.Array.Copy(data, this.position, target, offset, length);
			this.position += length;
			return length;
		}

		public byte[] ReadBytes(int count)
		{
			// The check comes first, so ReadInto below always copies the full count.
			EnsureReadable(count);
			byte[] result = new byte[count];
			this.ReadInto(result, 0, count);
			return result;
		}
		
		public string ReadCString()
		{
			int end = 0;
			end = this.position;
			// The scan stops at dataLength, so end never exceeds it. A missing terminator leaves
			// end at dataLength and is rejected.
			while ((end < dataLength) && (data[end] != 0))
				end++;
			if (end >= dataLength)
			{
				string message = "Could not find null terminator for string.";
				throw new SshException(0, message);
			}
			// The result excludes the terminator, but the next line moves position past it, onto
			// the following field.
			string result = StringUtil.z(data, this.position, end - this.position);
			this.position = end + 1;
			return result;
		}

		public bool ReadBool()
		{
			return ReadByte() != 0;
		}

		public byte ReadByte()
		{
			EnsureReadable(1);
			return data[this.position++];
		}

		public long ReadUnsigned(int size)
		{
			EnsureReadable(size);
			long value = codec.Read(data, this.position, size);
			this.position += size;
			return value;
		}
		
		public short ReadInt16()
		{
			return (short)ReadUnsigned(2);
		}

		public int ReadUInt16()
		{
			// The mask keeps the value unsigned: 0xFFFF reads as 65535 here but as -1 from
			// ReadInt16.
			return (int)(ReadUnsigned(2) & 0xFFFF);
		}

		public int ReadInt24()
		{
			return (int)ReadUnsigned(3);
		}

		public int ReadInt32()
		{
			return (int)ReadUnsigned(4);
		}

		public long ReadInt64()
		{
			return ReadUnsigned(8);
		}

		public string ReadEncoded(string encoding)
		{
			return StringUtil.AI(ReadBlock(), encoding);
		}

		public string ReadDecoded()
		{
			return StringUtil.pN(ReadBlock());
		}
		
		public virtual byte[] ReadBlock()
		{
			return ReadBytes(ReadInt32());
		}
		
		public virtual byte[] ReadBitmask()
		{
			// The length counts bits and is rounded up to whole bytes, so 9 bits read 2 bytes and
			// 0 bits read none.
			return ReadBytes((ReadInt32() + 7) / 8);
		}
	}
}
