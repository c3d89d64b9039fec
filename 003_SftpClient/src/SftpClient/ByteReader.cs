// The sync engine's packet buffer: PacketBuffer under the names the sync pieces call. The SFTP
// pieces name it SftpPacket.
global using SftpPacket = SftpClient.ByteReader;

namespace SftpClient {
  /// <summary>
  /// Each member forwards to one PacketBuffer call and adds no state or checks, so the behaviour
  /// lives in PacketBuffer. Overloads that share a letter often reach different calls.
  /// </summary>
  internal class ByteReader : PacketBuffer {
    internal ByteReader() {}
    internal ByteReader(byte[] buffer) : base(buffer) {}
    internal ByteReader(byte[] buffer, int offset, int length) : base(buffer, offset, length) {}
    internal ByteReader(int capacity) : base(capacity) {}

    // --- position and size ---
    public int L() { return GetPosition(); }
    public int Position() { return GetPosition(); }
    public void f(int position) { SetPosition(position); }
    public void Seek(int position) { SetPosition(position); }
    /// <summary>
    /// L(int) skips count bytes, while L() returns the position. The two differ only by argument.
    /// </summary>
    public void L(int count) { Skip(count); }
    /// <summary>
    /// S() calls ResetPosition and o() calls Reset, so they are not interchangeable.
    /// </summary>
    public void S() { ResetPosition(); }
    public void o() { Reset(); }
    /// <summary>
    /// W() is the length, while W(int) returns the bytes from an offset.
    /// </summary>
    public int W() { return GetLength(); }
    public int Length() { return GetLength(); }
    /// <summary>
    /// V() is the count remaining, while V(int) is the byte at an index.
    /// </summary>
    public int V() { return GetRemaining(); }
    public int Remaining() { return GetRemaining(); }

    // --- whole contents ---
    public byte[] I() { return ToArray(); }
    public byte[] GetBytes() { return ToArray(); }
    /// <summary>The backing array itself; the first W() bytes are valid.</summary>
    public byte[] f() { return GetData(); }
    /// <summary>
    /// This reaches the same call as f(), so its comment applies here too.
    /// </summary>
    public byte[] GetBuffer() { return GetData(); }
    public void a(byte[] buffer) { SetData(buffer); }
    public byte[] W(int offset) { return GetTail(offset); }
    public byte[] ToArrayFrom(int offset) { return GetTail(offset); }
    public byte[] X(int offset, int length) { return GetSegment(offset, length); }
    public byte[] GetBytes(int offset, int length) { return GetSegment(offset, length); }
    public byte[] Slice(int offset, int length) { return GetSegment(offset, length); }

    // --- values at an index ---
    public byte V(int index) { return GetByteAt(index); }
    public byte GetByte(int index) { return GetByteAt(index); }
    /// <summary>
    /// These take an index and reach the At calls, unlike the same letters with no argument below:
    /// J(int) reads 24 bits at an index, and k(int) reads 32.
    /// </summary>
    public int Q(int index) { return ReadShortAt(index); }
    public int J(int index) { return ReadInt24At(index); }
    public int k(int index) { return ReadIntAt(index); }
    public int GetInt32(int index) { return ReadIntAt(index); }
    public int PeekIntAt(int index) { return ReadIntAt(index); }
    public void S(int index, int value) { WriteShortAt(index, value); }
    public void M(int index, int value) { WriteInt24At(index, value); }
    /// <summary>
    /// J with two arguments writes 32 bits at an index. J with one argument reads 24 bits.
    /// </summary>
    public void J(int index, int value) { WriteIntAt(index, value); }
    public void SetInt32(int index, int value) { WriteIntAt(index, value); }
    public void WriteUInt32At(int index, int value) { WriteIntAt(index, value); }

    // --- reading ---
    public byte t() { return ReadByte(); }
    public bool y() { return ReadBool(); }
    public bool ReadBoolean() { return ReadBool(); }
    public short C() { return ReadInt16(); }
    /// <summary>
    /// k() reads unsigned 16 bits, while C() reads signed 16 bits.
    /// </summary>
    public int k() { return ReadUInt16(); }
    public int h() { return ReadInt24(); }
    public int N() { return ReadInt32(); }
    public int ReadInt() { return ReadInt32(); }
    /// <summary>
    /// Returns long through ReadUnsigned(4), unlike N() and ReadInt, which return int from
    /// ReadInt32.
    /// </summary>
    public long ReadUInt32() { return ReadUnsigned(4); }
    public long VJ(int size) { return ReadUnsigned(size); }
    public long z() { return ReadInt64(); }
    public long ReadLong() { return ReadInt64(); }
    public byte[] VR(int count) { return ReadBytes(count); }
    public byte[] AA() { return ReadBlock(); }
    public byte[] ReadBlob() { return ReadBlock(); }
    public byte[] ReadBytes() { return ReadBlock(); }
    /// <summary>
    /// Takes every byte from the current position to the end.
    /// </summary>
    public byte[] ReadAll() { return ReadBytes(GetRemaining()); }
    public void P(byte[] target, int offset, int length) { ReadInto(target, offset, length); }
    public string AW() { return ReadDecoded(); }
    public string ReadString() { return ReadDecoded(); }
    public string Vf(string encoding) { return ReadEncoded(encoding); }
    public string ReadString(string encoding) { return ReadEncoded(encoding); }
    public string ReadEncodedString(string encoding) { return ReadEncoded(encoding); }
    public string ReadAsciiString() { return ReadEncoded("US-ASCII"); }

    // --- writing ---
    public void e(byte[] buffer) { AppendBytes(buffer); }
    public void e(byte[] buffer, int offset, int length) { AppendRange(buffer, offset, length); }
    public void WriteRaw(byte[] buffer) { AppendBytes(buffer); }
    public void WriteRaw(byte[] buffer, int offset, int length) { AppendRange(buffer, offset, length); }
    public void X(bool value) { WriteBool(value); }
    public void WriteBoolean(bool value) { WriteBool(value); }
    /// <summary>
    /// The argument type picks the writer: a byte reaches WriteRawByte, and an int reaches
    /// WriteByte.
    /// </summary>
    public void VV(byte value) { WriteRawByte(value); }
    public void VV(int value) { WriteByte(value); }
    public void WriteByte(byte value) { WriteRawByte(value); }
    public void Va(int value) { WriteByte(value); }
    public void AppendByte(int value) { WriteByte(value); }
    public void WriteByteValue(int value) { WriteByte(value); }
    public void WriteOpcode(int value) { WriteByte(value); }
    /// <summary>
    /// VB goes through WriteInt16 and Vi through WriteShort, which are two different calls.
    /// </summary>
    public void VB(int value) { WriteInt16(value); }
    public void Vi(short value) { WriteShort(value); }
    public void Vs(int value) { WriteInt24(value); }
    public void Vp(int value) { WriteInt32(value); }
    public void WriteInt(int value) { WriteInt32(value); }
    public void WriteUInt32(long value) { WriteLong32(value); }
    public void Vm(long value) { WriteLong32(value); }
    public void Vu(long value) { WriteInt64(value); }
    public void VT(int count) { WriteRandom(count); }
    public void WriteRandomBytes(int count) { WriteRandom(count); }
    /// <summary>
    /// These go through WriteBlock, while e and WriteRaw go through AppendBytes. The two families
    /// are not interchangeable.
    /// </summary>
    public void VQ(byte[] buffer) { WriteBlock(buffer); }
    public void WriteBlob(byte[] buffer) { WriteBlock(buffer); }
    public void WriteBytes(byte[] buffer) { WriteBlock(buffer); }
    public void WriteData(byte[] buffer) { WriteBlock(buffer); }
    public void U(byte[] buffer, int offset, int length) { WriteBlockRange(buffer, offset, length); }
    public void WriteBlob(byte[] buffer, int offset, int length) { WriteBlockRange(buffer, offset, length); }
    public void WriteBytes(byte[] buffer, int offset, int length) { WriteBlockRange(buffer, offset, length); }
    public void WriteData(byte[] buffer, int offset, int length) { WriteBlockRange(buffer, offset, length); }
    public void Vc(string value) { WriteString(value); }
    public void Q(string value, string encoding) { WriteEncodedString(value, encoding); }
    public void WriteString(string value, string encoding) { WriteEncodedString(value, encoding); }
  }
}
