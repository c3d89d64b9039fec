// ZonedDateTime replaces through the name RegexUtil.k.
global using RegexUtil = SftpClient.AttributeRegex;
using System.Text.RegularExpressions;

namespace SftpClient {
  /// <summary>A regular expression; option 2 makes it ignore case.</summary>
  internal sealed class AttributeRegex {
    private readonly Regex regex;

    public AttributeRegex(string pattern) : this(pattern, 0) {}

    public AttributeRegex(string pattern, int options) {
      regex = new Regex(pattern, (options & 2) != 0 ? RegexOptions.IgnoreCase : RegexOptions.None);
    }

    public bool IsMatch(string input) { return regex.IsMatch(input); }
    public bool e(string input) { return IsMatch(input); }
    /// <summary>The first match in input (MarkupParser reads the XML declaration's attributes with it).</summary>
    public PatternMatch L(string input) { return new PatternMatch(regex.Match(input)); }

    /// <summary>Replaces every match of pattern in input.</summary>
    public static string e(string input, string pattern, string replacement) { return Regex.Replace(input, pattern, replacement); }
    public static string k(string input, string pattern, string replacement) { return e(input, pattern, replacement); }
  }
}
