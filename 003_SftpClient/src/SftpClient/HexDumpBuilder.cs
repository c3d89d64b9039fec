using System;
using System.Globalization;
using System.Text;

namespace SftpClient {
  /// <summary>
  /// Text builder for the engines' logs: plain appends, printf-style formats (%s, %d, %x, %%),
  /// and hex dumps of byte ranges, 16 bytes a line with the offset and the printable characters.
  /// Some pieces call the short names kept at the end of this file.
  /// </summary>
  internal sealed class HexDumpBuilder {
    private readonly StringBuilder text = new StringBuilder();
    private string lineBreak = "\r\n";

    public void SetLineBreak(string value) { lineBreak = value ?? ""; }

    public HexDumpBuilder Append(char c) { text.Append(c); return this; }
    public HexDumpBuilder Append(string s) { text.Append(s); return this; }
    public HexDumpBuilder Append(byte[] data) { return AppendHex(data, 0, data == null ? 0 : data.Length); }

    public HexDumpBuilder AppendHex(byte[] data, int offset, int count) {
      for (int line = 0; line < count; line += 16) {
        int n = Math.Min(16, count - line);
        text.Append(line.ToString("X4", CultureInfo.InvariantCulture)).Append(": ");
        for (int i = 0; i < 16; i++) text.Append(i < n ? data[offset + line + i].ToString("X2", CultureInfo.InvariantCulture) + " " : "   ");
        text.Append(' ');
        for (int i = 0; i < n; i++) {
          byte b = data[offset + line + i];
          text.Append(b >= 0x20 && b < 0x7f ? (char)b : '.');
        }
        text.Append(lineBreak);
      }
      return this;
    }

    /// <summary>C-style format: %s and %d take the next argument, %x prints it in hex, %% is a percent sign.</summary>
    public HexDumpBuilder AppendFormat(string format, object[] args) {
      int next = 0;
      for (int i = 0; i < format.Length; i++) {
        char c = format[i];
        if (c != '%' || i + 1 == format.Length) { text.Append(c); continue; }
        char spec = format[++i];
        if (spec == '%') { text.Append('%'); continue; }
        object arg = args != null && next < args.Length ? args[next++] : null;
        if (spec == 'x' && arg != null) text.Append(Convert.ToInt64(arg, CultureInfo.InvariantCulture).ToString("x", CultureInfo.InvariantCulture));
        else text.Append(Convert.ToString(arg, CultureInfo.InvariantCulture));
      }
      return this;
    }

    public void Clear() { text.Length = 0; }

    public void TrimStart() {
      int i = 0;
      while (i < text.Length && char.IsWhiteSpace(text[i])) i++;
      text.Remove(0, i);
    }

    public void TrimEnd() {
      int i = text.Length;
      while (i > 0 && char.IsWhiteSpace(text[i - 1])) i--;
      text.Length = i;
    }

    public bool TextEquals(string value) { return string.Equals(text.ToString(), value, StringComparison.OrdinalIgnoreCase); }

    public string GetText() { return text.ToString(); }
    public string ToText() { return text.ToString(); }
    public override string ToString() { return text.ToString(); }

    // The names the pieces call.
    public HexDumpBuilder S(string s) { return Append(s); }
    public HexDumpBuilder Kx(byte[] data) { return Append(data); }
    public HexDumpBuilder o(string format, object[] args) { return AppendFormat(format, args); }
    public HexDumpBuilder W(string format, object[] args) { return AppendFormat(format, args); }
    public string h() { return GetText(); }
  }
}
