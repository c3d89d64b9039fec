// A growing piece of text (the XML parser's buffers). The async parser names it DescriptionBuilder,
// the certificate-name parser TextBuilder2.
global using DescriptionBuilder = SftpClient.StringAccumulator;
global using TextBuilder2 = SftpClient.StringAccumulator;
using System.Text;

namespace SftpClient {
  /// <summary>
  /// Every alias reads or writes the same StringBuilder, so callers may mix names on one instance.
  /// </summary>
  internal sealed class StringAccumulator {
    private readonly StringBuilder text;

    public StringAccumulator() { text = new StringBuilder(); }
    public StringAccumulator(int capacity) { text = new StringBuilder(capacity); }
    public StringAccumulator(string initial) { text = new StringBuilder(initial); }

    /// <summary>
    /// Each append returns this so calls can chain; a null string appends nothing.
    /// </summary>
    public StringAccumulator Append(string s) { text.Append(s); return this; }
    public StringAccumulator Append(char c) { text.Append(c); return this; }
    public StringAccumulator ci(string s) { return Append(s); }
    public StringAccumulator ci(char c) { return Append(c); }
    /// <summary>
    /// A null value appends nothing instead of throwing, so the length stays the same.
    /// </summary>
    public StringAccumulator ci(object value) { return Append(value == null ? "" : value.ToString()); }
    public StringAccumulator Bi(string s) { return Append(s); }

    /// <summary>
    /// Length, h and P all report the same character count.
    /// </summary>
    public int Length() { return text.Length; }
    public int h() { return text.Length; }
    public int P() { return text.Length; }
    /// <summary>Cuts the text to length characters (0 empties it).</summary>
    public void e(int length) { text.Length = length; }

    public string GetText() { return text.ToString(); }
    public string ToText() { return text.ToString(); }
    public string U() { return text.ToString(); }
    public string L() { return text.ToString(); }
    public override string ToString() { return text.ToString(); }
  }
}
