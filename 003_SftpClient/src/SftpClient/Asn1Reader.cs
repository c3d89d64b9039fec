// The DER/BER reader the ASN.1 structures decode from. Some pieces name it BerStreamReader, with
// the short member names kept at the end of this file.
global using BerStreamReader = SftpClient.Asn1Reader;
using System;
using System.Collections.Generic;
using System.Text;

namespace SftpClient {
  /// <summary>
  /// Reads forward through one byte array. Each Begin pushes the end offset of the element entered,
  /// and each End pops it, so Begin and End calls must pair up. End jumps to the element's end,
  /// skipping whatever content was left unread.
  /// </summary>
  internal sealed class Asn1Reader {
    private readonly byte[] data;
    private int pos;
    private int length;
    private int mark;
    private readonly Stack<int> ends = new Stack<int>();

    public Asn1Reader(byte[] data) : this(data, 0) {}

    public Asn1Reader(byte[] data, int offset) {
      // A null array reads as empty; the offset is taken as given, unchecked.
      this.data = data ?? new byte[0];
      this.pos = offset;
    }

    /// <summary>
    /// Outside any element the limit is the whole array.
    /// </summary>
    private int End { get { return ends.Count > 0 ? ends.Peek() : data.Length; } }

    public int GetPosition() { return pos; }

    /// <summary>The content length of the last header read; -1 for the indefinite form.</summary>
    public int GetLength() { return length; }

    /// <summary>True while the current element (or the data) has content left, up to an end-of-contents marker.</summary>
    public bool HasMore() { return pos < End && !(pos + 1 < End && data[pos] == 0 && data[pos + 1] == 0); }

    /// <summary>True at the end of the data or at an end-of-contents marker.</summary>
    public bool IsAtEnd() {
      return pos >= End || (pos + 1 < data.Length && data[pos] == 0 && data[pos + 1] == 0);
    }

    public int PeekTag() {
      if (pos >= End) throw new EngineException(447, "ASN.1 data ended unexpectedly.");
      return data[pos];
    }

    /// <summary>Reads a tag and length; returns the tag and leaves pos at the content.</summary>
    public int ReadHeader() {
      if (pos >= data.Length) throw new EngineException(447, "ASN.1 data ended unexpectedly.");
      int tag = data[pos++];
      if (pos >= data.Length) throw new EngineException(447, "ASN.1 data ended unexpectedly.");
      int first = data[pos++];
      // 0x80 alone is the indefinite form; its content runs up to an end-of-contents marker of two
      // zero bytes.
      if (first == 0x80) length = -1;
      else if (first < 0x80) length = first;
      else {
        // Long form: the low seven bits count the big-endian length bytes that follow; more than
        // four cannot fit an int. Example: 82 01 2C gives 300.
        int n = first & 0x7f;
        if (n > 4 || pos + n > data.Length) throw new EngineException(447, "ASN.1 data ended unexpectedly.");
        length = 0;
        for (int i = 0; i < n; i++) length = (length << 8) | data[pos++];
      }
      // The length is checked against the whole array, not the enclosing element.
      if (length > data.Length - pos) throw new EngineException(447, "ASN.1 data ended unexpectedly.");
      return tag;
    }

    private void Open(int tag) {
      int got = ReadHeader();
      if (got != tag) throw new EngineException(446, "Unexpected ASN.1 tag " + got + ", expected " + tag + ".");
      // An indefinite element gets the array end as its limit; Close finds its real end at the
      // marker.
      ends.Push(length < 0 ? data.Length : pos + length);
    }

    private void Close() {
      int end = ends.Pop();
      // Only when the limit is the array end and two zero bytes sit at pos is the marker consumed
      // as well.
      if (end == data.Length && pos + 1 < data.Length && data[pos] == 0 && data[pos + 1] == 0) end = pos + 2;
      pos = end;
    }

    public void BeginSequence() { Open(0x30); }
    public void EndSequence() { Close(); }
    public void BeginSet() { Open(0x31); }
    public void EndSet() { Close(); }
    /// <summary>Enters an explicitly tagged element, e.g. [0] as 160.</summary>
    public void BeginTag(int tag) { Open(tag); }
    public void EndTag() { Close(); }

    /// <summary>
    /// Mark and MarkPosition are the same. The mark starts at 0, so without a call GetMarkedBytes
    /// covers everything from the array start.
    /// </summary>
    public void Mark() { mark = pos; }
    public void MarkPosition() { mark = pos; }
    /// <summary>The bytes read since the last Mark.</summary>
    public byte[] GetMarkedBytes() { return Slice(mark, pos - mark); }

    private byte[] Slice(int start, int count) {
      byte[] r = new byte[count];
      Buffer.BlockCopy(data, start, r, 0, count);
      return r;
    }

    /// <summary>Reads the next element of any tag and returns its content.</summary>
    public byte[] ReadBytes() {
      ReadHeader();
      // Raw content needs a known length; indefinite elements go through ReadElement instead.
      if (length < 0) throw new EngineException(446, "Indefinite length is not allowed here.");
      byte[] r = Slice(pos, length);
      pos += length;
      return r;
    }

    /// <summary>Reads count raw bytes.</summary>
    public byte[] ReadBytes(int count) {
      // count is checked against the current element's end.
      if (count > End - pos) throw new EngineException(447, "ASN.1 data ended unexpectedly.");
      byte[] r = Slice(pos, count);
      pos += count;
      return r;
    }

    private byte[] ReadTagged(int tag) {
      int got = PeekTag();
      if (got != tag) throw new EngineException(446, "Unexpected ASN.1 tag " + got + ", expected " + tag + ".");
      return ReadBytes();
    }

    /// <summary>Reads the next element whole, header included.</summary>
    public byte[] ReadElement() {
      int start = pos;
      ReadHeader();
      if (length < 0) {
        // Children are read one by one so nested indefinite elements and their markers are passed
        // over; the returned slice includes the closing marker.
        ends.Push(data.Length);
        while (!IsAtEnd()) ReadElement();
        Close();
      } else pos += length;
      return Slice(start, pos - start);
    }

    public byte[] ReadIntegerBytes() { return ReadTagged(0x02); }

    public int ReadInteger() { return ToInt(ReadIntegerBytes()); }

    public int ReadEnumerated() { return ToInt(ReadTagged(0x0a)); }

    private static int ToInt(byte[] b) {
      if (b.Length > 4) throw new EngineException(446, "ASN.1 integer too large.");
      // Content is two's complement: a set top bit starts from -1 so the value sign-extends. FF 7F
      // gives -129, 00 80 gives 128, empty gives 0.
      int v = b.Length > 0 && (b[0] & 0x80) != 0 ? -1 : 0;
      foreach (byte x in b) v = (v << 8) | x;
      return v;
    }

    public bool ReadBoolean() {
      byte[] b = ReadTagged(0x01);
      return b.Length > 0 && b[0] != 0;
    }

    public void ReadNull() { ReadTagged(0x05); }

    /// <summary>BIT STRING content without its unused-bits byte.</summary>
    public byte[] ReadBitString() {
      byte[] b = ReadTagged(0x03);
      // The leading unused-bits count is dropped, not applied to the last byte.
      return b.Length == 0 ? b : Slice2(b, 1);
    }

    private static byte[] Slice2(byte[] b, int from) {
      byte[] r = new byte[b.Length - from];
      Buffer.BlockCopy(b, from, r, 0, r.Length);
      return r;
    }

    /// <summary>OCTET STRING content; the constructed (BER) form is joined.</summary>
    public byte[] ReadOctetString() {
      // The constructed form 0x24 holds segments, themselves possibly constructed, joined in
      // order.
      if (PeekTag() == 0x24) {
        Open(0x24);
        var all = new List<byte>();
        while (!IsAtEnd() && HasMore()) all.AddRange(ReadOctetString());
        Close();
        return all.ToArray();
      }
      return ReadTagged(0x04);
    }

    public byte[] ReadOctets() { return ReadOctetString(); }

    public string ReadOid() {
      byte[] b = ReadTagged(0x06);
      var sb = new StringBuilder();
      long v = 0;
      bool first = true;
      foreach (byte x in b) {
        v = (v << 7) | (uint)(x & 0x7f);
        if ((x & 0x80) != 0) continue;
        if (first) {
          // The first subidentifier packs two arcs as a*40+b, and from 80 up the first arc is 2.
          // 2A 86 48 gives 1.2.840; 88 37 gives 2.999.
          long a = v < 80 ? v / 40 : 2;
          sb.Append(a).Append('.').Append(v - a * 40);
          first = false;
        } else sb.Append('.').Append(v);
        v = 0;
      }
      return sb.ToString();
    }

    /// <summary>Any string type, decoded by its tag.</summary>
    public string ReadString() {
      int tag = PeekTag();
      byte[] b = ReadBytes();
      switch (tag) {
        case 0x0c: return Encoding.UTF8.GetString(b);
        case 0x1e: return Encoding.BigEndianUnicode.GetString(b);
        // UniversalString is big-endian UTF-32 while Encoding.UTF32 is little-endian, so each
        // four-byte group is reversed; a trailing partial group stays as it is.
        case 0x1c: return Encoding.UTF32.GetString(ReverseUtf32(b));
        // Other tags map each byte to the char with the same code.
        default: return Latin1(b);
      }
    }

    /// <summary>Any string type, its bytes decoded with the given charset.</summary>
    public string ReadString(string charset) { return Encoding.GetEncoding(charset).GetString(ReadBytes()); }

    private static byte[] ReverseUtf32(byte[] b) {
      byte[] r = (byte[])b.Clone();
      for (int i = 0; i + 3 < r.Length; i += 4) { Array.Reverse(r, i, 4); }
      return r;
    }

    private static string Latin1(byte[] b) {
      var c = new char[b.Length];
      for (int i = 0; i < b.Length; i++) c[i] = (char)b[i];
      return new string(c);
    }

    public string ReadIa5String() { return Latin1(ReadTagged(0x16)); }
    public string ReadUtf8String() { return Encoding.UTF8.GetString(ReadTagged(0x0c)); }
    public string ReadT61String() { return Latin1(ReadTagged(0x14)); }
    public string ReadBmpString() { return Encoding.BigEndianUnicode.GetString(ReadTagged(0x1e)); }

    /// <summary>A UTCTime or GeneralizedTime as its text, the form AsnBuilder.WriteTime takes.</summary>
    public string ReadTimeString() {
      int tag = PeekTag();
      if (tag != 0x17 && tag != 0x18) throw new EngineException(446, "Unexpected ASN.1 tag " + tag + ", expected a time.");
      return Latin1(ReadBytes());
    }

    public AsnTime ReadTime() {
      // The tag is peeked first because ReadTimeString consumes it; 0x17 selects the
      // two-digit-year UTCTime parse.
      bool utc = PeekTag() == 0x17;
      return AsnTime.ParseTime(ReadTimeString(), utc);
    }

    public string ReadGeneralizedTime() { return Latin1(ReadTagged(0x18)); }

    // The short names the BerStreamReader pieces call.
    public bool dR() { return HasMore(); }
    public int dl() { return PeekTag(); }
    public void Q(int tag) { BeginTag(tag); }
    public void de() { EndTag(); }
    public void dk() { BeginSequence(); }
    public void dm() { EndSequence(); }
    public void dS() { BeginSet(); }
    public void du() { EndSet(); }
    public void dG() { Mark(); }
    public byte[] dv() { return GetMarkedBytes(); }
    public int dj() { return GetPosition(); }
    public int dN() { return ReadHeader(); }
    public int dQ() { return GetLength(); }
    public bool dX() { return IsAtEnd(); }
    public byte[] dz() { return ReadBytes(); }
    public byte[] dw() { return ReadElement(); }
    public int GG() { return ReadInteger(); }
    public int Gj() { return ReadEnumerated(); }
    public void Gv() { ReadNull(); }
    public string GY() { return ReadOid(); }
    public byte[] Gd() { return ReadBitString(); }
    public byte[] GF() { return ReadOctetString(); }
    public string GX() { return ReadString(); }
    public string GN() { return ReadIa5String(); }
    public string Ge() { return ReadUtf8String(); }
    public string GQ() { return ReadT61String(); }
    public string Gk() { return ReadBmpString(); }
    public string GO() { return ReadGeneralizedTime(); }
    public bool Gc() { return ReadBoolean(); }
    public string Gi() { return ReadTimeString(); }
    public ZonedDateTime Gm() {
      bool utc = PeekTag() == 0x17;
      return ZonedDateTime.ParseAsnTime(ReadTimeString(), utc);
    }
    public byte[] Gl() { return ReadIntegerBytes(); }
  }
}
