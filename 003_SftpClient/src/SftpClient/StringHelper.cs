// String and byte helpers of the engine. The pieces call them as StringHelper or StringUtil, by
// readable or short names; one class serves both names and every name the callers use.
global using StringUtil = SftpClient.StringHelper;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SftpClient {
  internal static class StringHelper {
    // Text formats of Encode/Decode (k, e, L, U).
    private const int Base64Format = 1;
    private const int HexFormat = 8;

    /// <summary>
    /// This encoding writes no byte-order mark. Invalid byte sequences decode to U+FFFD instead of
    /// throwing.
    /// </summary>
    private static readonly Encoding Utf8 = new UTF8Encoding(false);

    // --- comparing and testing ---
    public static bool AreEqual(string a, string b) { return string.Equals(a, b, StringComparison.Ordinal); }
    /// <summary>
    /// The comparison is ordinal and case-sensitive. Two nulls are equal; null and "" are not.
    /// </summary>
    public static bool hF(string a, string b) { return AreEqual(a, b); }
    public static bool Ao(string a, string b) { return AreEqual(a, b); }
    public static bool EqualsIgnoreCase(string a, string b) { return string.Equals(a, b, StringComparison.OrdinalIgnoreCase); }
    public static bool IsNullOrEmpty(string s) { return string.IsNullOrEmpty(s); }
    public static bool IsEmpty(string s) { return string.IsNullOrEmpty(s); }
    public static bool AN(string s) { return string.IsNullOrEmpty(s); }
    public static bool yi(string s) { return string.IsNullOrEmpty(s); }
    public static bool Contains(string[] list, string s) { return list != null && Array.IndexOf(list, s) >= 0; }
    public static bool hx(string[] list, string s) { return Contains(list, s); }

    public static bool BytesEqual(byte[] a, byte[] b) {
      // Two null arrays are equal. One null array never equals a non-null one, even an empty one.
      if (a == null || b == null) return a == b;
      if (a.Length != b.Length) return false;
      for (int i = 0; i < a.Length; i++) if (a[i] != b[i]) return false;
      return true;
    }
    public static bool M(byte[] a, byte[] b) { return BytesEqual(a, b); }
    public static bool t(byte[] a, byte[] b) { return BytesEqual(a, b); }

    /// <summary>True when the data holds bytes other than printable ASCII and line breaks.</summary>
    public static bool z(byte[] data) {
      // Tab, LF and CR count as text. Control bytes, DEL (127) and every byte above it count as
      // binary. An empty array gives false.
      foreach (byte b in data) if ((b < 32 && b != 9 && b != 10 && b != 13) || b > 126) return true;
      return false;
    }
    public static bool pD(byte[] data) { return z(data); }
    public static bool yk(byte[] data) { return !z(data); }

    // --- substrings, splitting, joining ---
    public static string Substring(string s, int start) { return s.Substring(start); }
    public static string Substring(string s, int start, int length) { return s.Substring(start, length); }
    public static string SubstringFrom(string s, int start) { return s.Substring(start); }
    public static string hk(string s, int start) { return s.Substring(start); }
    public static string Au(string s, int start) { return s.Substring(start); }
    /// <summary>The characters from start up to (not including) end.</summary>
    public static string SubstringRange(string s, int start, int end) { return s.Substring(start, end - start); }
    /// <summary>
    /// The end index is exclusive: ("abcdef", 1, 4) gives "bcd". An end below start throws.
    /// </summary>
    public static string TZ(string s, int start, int end) { return SubstringRange(s, start, end); }
    public static string P(string s, int start, int end) { return SubstringRange(s, start, end); }
    /// <summary>
    /// Null stays null. Only trailing characters from the set are removed.
    /// </summary>
    public static string b(string s, char[] trim) { return s?.TrimEnd(trim); }
    /// <summary>A registry key name as listed.</summary>
    public static string AW(string name) { return name; }

    /// <summary>
    /// Splits at any of the separator characters. trim trims each piece; empty pieces are kept only
    /// when keepEmpty is set.
    /// </summary>
    public static string[] Split(string s, string separators, bool trim, bool keepEmpty) {
      var parts = new List<string>();
      // Null input gives an empty array, never null.
      if (s == null) return parts.ToArray();
      // Each character of separators is its own separator. Split("a,,b", ",") gives a, b, or a,
      // "", b when keepEmpty is set.
      foreach (string p in s.Split(separators.ToCharArray())) {
        string v = trim ? p.Trim() : p;
        // The piece is trimmed before the empty test, so a piece of only spaces is dropped when
        // trim is set.
        if (v.Length > 0 || keepEmpty) parts.Add(v);
      }
      return parts.ToArray();
    }
    public static string[] Split(string s, string separators, bool trim) { return Split(s, separators, trim, false); }
    public static string[] Split(string s, string separators) { return Split(s, separators, false, false); }
    public static string[] SplitSimple(string s, string separators) { return Split(s, separators); }
    public static string[] SplitPath(string s, string separators) { return Split(s, separators); }
    public static string[] hh(string s, string separators) { return Split(s, separators); }
    public static string[] N(string s, string separators) { return Split(s, separators); }
    public static string[] Tokenize(string s, string separators, bool trim) { return Split(s, separators, trim); }
    public static string[] Tu(string s, string separators, bool trim) { return Split(s, separators, trim); }
    public static string[] V(string s, string separators, bool trim) { return Split(s, separators, trim); }
    public static string[] SplitList(string s, string separators, bool trim, bool keepEmpty) { return Split(s, separators, trim, keepEmpty); }
    public static string[] f(string s, string separators, bool trim, bool keepEmpty) { return Split(s, separators, trim, keepEmpty); }
    public static string[] g(string s, string separators, bool trim, bool keepEmpty) { return Split(s, separators, trim, keepEmpty); }

    /// <summary>
    /// A null array joins to "" rather than throwing.
    /// </summary>
    public static string Join(string separator, string[] parts) { return parts == null ? "" : string.Join(separator, parts); }
    public static string Join(string[] parts, string separator) { return Join(separator, parts); }
    public static string JoinWith(string[] parts, string separator) { return Join(separator, parts); }
    public static string hs(string[] parts, string separator) { return Join(separator, parts); }
    public static string hw(string separator, string[] parts) { return Join(separator, parts); }
    public static string JoinRange(string separator, string[] parts, int start, int count) { return string.Join(separator, parts, start, count); }

    // --- numbers as text ---
    public static string AC(int value) { return value.ToString(CultureInfo.InvariantCulture); }
    /// <summary>
    /// PadLeft fills with spaces. A number wider than width is not cut.
    /// </summary>
    public static string hU(int value, int width) { return value.ToString(CultureInfo.InvariantCulture).PadLeft(width); }
    /// <summary>A number in hex, at least width digits, with "0x" ahead when prefix is set.</summary>
    public static string Tw(uint value, int width, bool prefix) { return (prefix ? "0x" : "") + value.ToString("X" + width, CultureInfo.InvariantCulture); }
    public static int AE(string s) { return int.Parse(s, CultureInfo.InvariantCulture); }
    public static long AR(string s) { return long.Parse(s.Trim(), CultureInfo.InvariantCulture); }
    public static long pQ(string s) { return AR(s); }
    /// <summary>
    /// For any radix but 10, the text is read as two's complement: radix 16 "FFFFFFFFFFFFFFFF"
    /// gives -1. Only 2, 8, 10 and 16 are accepted.
    /// </summary>
    public static long ParseLong(string s, int radix) { return radix == 10 ? AR(s) : Convert.ToInt64(s.Trim(), radix); }
    public static long hT(string s, int radix) { return ParseLong(s, radix); }
    /// <summary>
    /// Multiple must be positive. (10, 8) gives 16 and (16, 8) stays 16. value + multiple - 1 can
    /// overflow near int.MaxValue.
    /// </summary>
    public static int RoundUp(int value, int multiple) { return (value + multiple - 1) / multiple * multiple; }
    /// <summary>Seconds since 1970 (UTC).</summary>
    public static long e() { return (long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds; }
    /// <summary>A name part that differs on every call.</summary>
    public static string o() { return DateTime.UtcNow.Ticks.ToString(CultureInfo.InvariantCulture); }

    // --- text and bytes ---
    public static Encoding DefaultEncoding() { return Encoding.Default; }
    /// <summary>
    /// A null or empty name means UTF-8 without a byte-order mark. An unknown name throws.
    /// </summary>
    private static Encoding Charset(string name) { return string.IsNullOrEmpty(name) ? Utf8 : Encoding.GetEncoding(name); }

    /// <summary>
    /// Null gives an empty array, not null.
    /// </summary>
    public static byte[] GetBytes(string s) { return s == null ? new byte[0] : Utf8.GetBytes(s); }
    public static byte[] GetBytes(string s, string charset) { return Charset(charset).GetBytes(s ?? ""); }
    public static byte[] hD(string s, string charset) { return GetBytes(s, charset); }
    public static byte[] Af(string s, string charset) { return GetBytes(s, charset); }
    public static byte[] ToBytes(string s) { return GetBytes(s); }
    public static byte[] ToUtf8Bytes(string s) { return GetBytes(s); }
    public static byte[] StringToBytes(string s) { return GetBytes(s); }
    public static byte[] AP(string s) { return GetBytes(s); }
    public static byte[] Ay(string s) { return GetBytes(s); }
    public static byte[] At(string s) { return GetBytes(s); }
    /// <summary>
    /// Unlike the neighbouring string overloads, this one decodes hex rather than encoding UTF-8.
    /// </summary>
    public static byte[] Ao(string s) { return FromHex(s); }
    public static byte[] yp(string s) { return GetBytes(s); }
    public static byte[] yG(string s) { return GetBytes(s); }
    public static byte[] yy(string s) { return GetBytes(s); }
    public static byte[] GetAsciiBytes(string s) { return Encoding.ASCII.GetBytes(s ?? ""); }

    public static string GetString(byte[] b) { return b == null ? "" : Utf8.GetString(b); }
    /// <summary>
    /// Unlike GetString(byte[]), a null array throws here.
    /// </summary>
    public static string GetString(byte[] b, int offset, int count) { return Utf8.GetString(b, offset, count); }
    public static string AI(byte[] b, string charset) { return b == null ? "" : Charset(charset).GetString(b); }
    public static string hP(byte[] b, string charset) { return AI(b, charset); }
    public static string FromBytes(byte[] b) { return GetString(b); }
    public static string BytesToString(byte[] b) { return GetString(b); }
    public static string AI(byte[] b) { return GetString(b); }
    public static string AV(byte[] b) { return GetString(b); }
    public static string Af(byte[] b) { return GetString(b); }
    public static string pM(byte[] b) { return GetString(b); }
    public static string pN(byte[] b) { return GetString(b); }
    public static string pC(byte[] b) { return GetString(b); }
    public static string pz(byte[] b) { return GetString(b); }
    /// <summary>Like ToHex, but null stays null.</summary>
    public static string AL(byte[] b) { return b == null ? null : ToHex(b); }
    public static string pF(byte[] b, int offset, int count) { return GetString(b, offset, count); }
    public static string z(byte[] b, int offset, int count) { return GetString(b, offset, count); }
    public static string RF(byte[] b, int offset, int count) { return GetString(b, offset, count); }
    public static string DecodeAscii(byte[] b, int offset, int count) { return Encoding.ASCII.GetString(b, offset, count); }
    public static string GetAsciiString(byte[] b) { return b == null ? "" : Encoding.ASCII.GetString(b); }

    // --- byte arrays ---
    public static byte[] SubArray(byte[] b, int offset, int count) {
      // Copies count bytes from offset. A range past the end of b throws ArgumentException.
      byte[] r = new byte[count];
      Buffer.BlockCopy(b, offset, r, 0, count);
      return r;
    }
    public static byte[] TR(byte[] b, int offset, int count) { return SubArray(b, offset, count); }
    public static byte[] S(byte[] b, int offset, int count) { return SubArray(b, offset, count); }
    public static byte[] CopyRange(byte[] b, int offset, int count) { return SubArray(b, offset, count); }
    public static byte[] Slice(byte[] b, int offset, int count) { return SubArray(b, offset, count); }
    public static byte[] CopyOf(byte[] b, int offset, int count) { return SubArray(b, offset, count); }
    /// <summary>
    /// The clone is a new array, so later changes to either array do not reach the other.
    /// </summary>
    public static byte[] CopyOf(byte[] b) { return b == null ? null : (byte[])b.Clone(); }
    public static byte[] D(byte[] b) { return CopyOf(b); }
    public static byte[] o(byte[] b) { return CopyOf(b); }
    public static byte[] Ao(byte[] b) { return CopyOf(b); }
    public static byte[] ys(int size) { return new byte[size]; }
    public static byte[] hl(byte[] a, byte[] b) { return Concat(a, b); }
    public static byte[] Concat(byte[] a, byte[] b) {
      byte[] r = new byte[a.Length + b.Length];
      Buffer.BlockCopy(a, 0, r, 0, a.Length);
      Buffer.BlockCopy(b, 0, r, a.Length, b.Length);
      return r;
    }

    // --- numbers as bytes: C/RS big-endian (the packets' order), V/RG little-endian ---
    public static void C(long value, byte[] buffer, int offset, int length) {
      // Writes from the last byte back, so the lowest byte lands at the end. 0x0102 in 4 bytes
      // gives 00 00 01 02. Bytes above length are dropped: 0x12345678 in 2 bytes gives 56 78.
      for (int i = length - 1; i >= 0; i--) { buffer[offset + i] = (byte)value; value >>= 8; }
    }
    public static long RS(byte[] buffer, int offset, int length) {
      long v = 0;
      // The result is unsigned: FF FF FF FF gives 4294967295. With length over 8, the leading
      // bytes are shifted out.
      for (int i = 0; i < length; i++) v = (v << 8) | buffer[offset + i];
      return v;
    }
    public static void V(long value, byte[] buffer, int offset, int length) {
      // Lowest byte first: 0x0102 in 4 bytes gives 02 01 00 00.
      for (int i = 0; i < length; i++) { buffer[offset + i] = (byte)value; value >>= 8; }
    }
    public static long RG(byte[] buffer, int offset, int length) {
      long v = 0;
      for (int i = length - 1; i >= 0; i--) v = (v << 8) | buffer[offset + i];
      return v;
    }
    public static void WriteNumber(long value, byte[] buffer, int offset, int length) { C(value, buffer, offset, length); }
    public static long b(byte[] buffer, int offset, int length) { return RS(buffer, offset, length); }
    public static byte[] P(long value, int length) {
      byte[] r = new byte[length];
      C(value, r, 0, length);
      return r;
    }
    public static byte[] Ay(long value, int length) { return P(value, length); }
    /// <summary>
    /// The shift in C keeps the sign, so -1 gives FF FF FF FF.
    /// </summary>
    public static byte[] IntToBytes(int value) { return P(value, 4); }
    public static byte[] ToUInt32Bytes(long value) { return P(value, 4); }
    public static byte[] At(long value, int length) {
      byte[] r = new byte[length];
      V(value, r, 0, length);
      return r;
    }
    public static int ReadNumber(byte[] buffer, int offset, int length) { return (int)RS(buffer, offset, length); }
    /// <summary>
    /// The cast keeps the low 32 bits, so 80 00 00 00 reads as int.MinValue.
    /// </summary>
    public static int ReadInt32(byte[] buffer, int offset) { return (int)RS(buffer, offset, 4); }
    public static int ToInt32(byte[] buffer, int offset) { return (int)RS(buffer, offset, 4); }
    public static int hV(byte[] buffer, int offset) { return (int)RS(buffer, offset, 4); }
    /// <summary>A signed big-endian number (an ASN.1 INTEGER's content).</summary>
    public static int Tm(byte[] buffer, int offset, int length) {
      // Starting from -1 when the top bit is set keeps the high bits as ones. FF 7F gives -129, 00
      // 80 gives 128, and length 0 gives 0. Past 4 bytes, only the last 4 count.
      int v = length > 0 && (buffer[offset] & 0x80) != 0 ? -1 : 0;
      for (int i = 0; i < length; i++) v = (v << 8) | buffer[offset + i];
      return v;
    }

    // --- hex, base64 and PEM ---
    public static string ToHex(byte[] b) {
      // Lowercase digits, two per byte. A null array throws.
      var sb = new StringBuilder(b.Length * 2);
      foreach (byte x in b) sb.Append(x.ToString("x2", CultureInfo.InvariantCulture));
      return sb.ToString();
    }
    /// <summary>A number as 2 * bytes hex digits.</summary>
    public static string ToHex(long value, int bytes, bool upperCase) { return value.ToString((upperCase ? "X" : "x") + (2 * bytes), CultureInfo.InvariantCulture); }
    public static byte[] Au(byte[] b) { return Encoding.ASCII.GetBytes(ToHex(b)); }
    public static byte[] FromHex(string s) {
      // Only surrounding whitespace is removed. An odd length throws EngineException 1500. A pair
      // that is not hex throws FormatException, which Decode wraps.
      s = s.Trim();
      if (s.Length % 2 != 0) throw new EngineException(1500, "Invalid hex string.");
      byte[] r = new byte[s.Length / 2];
      for (int i = 0; i < r.Length; i++) r[i] = Convert.ToByte(s.Substring(2 * i, 2), 16);
      return r;
    }

    /// <summary>Encodes data as text in a format: 1 base64, 8 lowercase hex.</summary>
    public static byte[] Encode(int format, byte[] data) {
      // Formats 1 and 8 give ASCII text bytes. Any other format not listed below throws.
      if (format == HexFormat) return Au(data);
      if (format == Base64Format) return Encoding.ASCII.GetBytes(Convert.ToBase64String(data));
      // The digest formats: 6 MD5, 7 SHA-1, 15 SHA-256 (fingerprints, HTTP digest authentication).
      if (format == 6) return CryptoDispatcher.ComputeHash("MD5", data);
      if (format == 7) return CryptoDispatcher.ComputeHash("SHA1", data);
      if (format == 15) return CryptoDispatcher.ComputeHash("SHA256", data);
      throw new EngineException(1500, "Unsupported encoding format " + format + ".");
    }
    /// <summary>Decodes text written by Encode.</summary>
    public static byte[] Decode(int format, byte[] text) {
      // Only a FormatException is wrapped. A format other than 1 or 8 falls through to the
      // unsupported-format error.
      try {
        string s = Encoding.ASCII.GetString(text);
        if (format == HexFormat) return FromHex(s);
        if (format == Base64Format) return Convert.FromBase64String(s);
      } catch (FormatException ex) {
        throw new EngineException(ex, 1500, "Cannot decode data: " + ex.Message);
      }
      throw new EngineException(1500, "Unsupported encoding format " + format + ".");
    }
    public static byte[] k(int format, byte[] data) { return Encode(format, data); }
    public static byte[] e(int format, byte[] text) { return Decode(format, text); }
    public static byte[] L(int format, byte[] text) { return Decode(format, text); }
    /// <summary>
    /// The text is encoded as UTF-8 first. For digest formats the result is read as ASCII, so any
    /// hash byte above 127 becomes '?'.
    /// </summary>
    public static string U(int format, string text) { return GetAsciiString(Encode(format, GetBytes(text))); }

    /// <summary>
    /// No line breaks, unlike h with lineBreaks set.
    /// </summary>
    public static string f(byte[] data) { return Convert.ToBase64String(data); }
    /// <summary>Base64 text; lineBreaks wraps it at 64 columns.</summary>
    public static byte[] h(byte[] data, bool lineBreaks) { return W(data, 0, data.Length, lineBreaks, 64); }
    public static byte[] I(byte[] data) { return h(data, false); }
    /// <summary>
    /// lineLength must be positive. Lines are joined by CRLF with none after the last: 100 base64
    /// characters at 64 give 64, CRLF, then 36.
    /// </summary>
    public static byte[] W(byte[] data, int offset, int count, bool lineBreaks, int lineLength) {
      string s = Convert.ToBase64String(data, offset, count);
      if (lineBreaks) {
        var sb = new StringBuilder();
        for (int i = 0; i < s.Length; i += lineLength) {
          if (i > 0) sb.Append("\r\n");
          sb.Append(s, i, Math.Min(lineLength, s.Length - i));
        }
        s = sb.ToString();
      }
      return Encoding.ASCII.GetBytes(s);
    }
    /// <summary>Base64 text to bytes.</summary>
    public static byte[] W(string text) {
      try {
        // Only outer whitespace is trimmed before decoding. Bad base64 becomes EngineException
        // 1500.
        return Convert.FromBase64String(text.Trim());
      } catch (FormatException ex) {
        throw new EngineException(ex, 1500, "Cannot decode base64 data: " + ex.Message);
      }
    }
    public static byte[] V(string text) { return W(text); }
    public static byte[] k(byte[] text) { return W(Encoding.ASCII.GetString(text)); }

    /// <summary>PEM armour: the base64 body between BEGIN and END lines with the label.</summary>
    public static byte[] D(byte[] data, string label) {
      // The body is wrapped at 64 columns. Every line, the END line included, ends with CRLF.
      string s = "-----BEGIN " + label + "-----\r\n" + Encoding.ASCII.GetString(h(data, true)) + "\r\n-----END " + label + "-----\r\n";
      return Encoding.ASCII.GetBytes(s);
    }
    public static byte[] f(byte[] data, string label) { return D(data, label); }
    /// <summary>PEM armour; style 4 is the plain BEGIN/END form D writes.</summary>
    public static byte[] Armor(byte[] data, string label, int style) { return D(data, label); }
    /// <summary>Takes the body out of PEM armour with the label and decodes it.</summary>
    public static byte[] V(byte[] pem, string label) {
      string s = Encoding.ASCII.GetString(pem);
      string begin = "-----BEGIN " + label + "-----", end = "-----END " + label + "-----";
      int b = s.IndexOf(begin, StringComparison.Ordinal);
      // The END search starts at the BEGIN position, so an END line placed before it is not
      // matched. Only the first block is read.
      int e = b < 0 ? -1 : s.IndexOf(end, b, StringComparison.Ordinal);
      if (b < 0 || e < 0) throw new EngineException(1500, "Cannot find '" + begin + "' in the data.");
      string body = s.Substring(b + begin.Length, e - b - begin.Length);
      // Line breaks, spaces and tabs inside the body are removed before base64 decoding.
      return W(body.Replace("\r", "").Replace("\n", "").Replace(" ", "").Replace("\t", ""));
    }
  }
}
