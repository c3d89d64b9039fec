// One setting handed to Config: "Name" or "Name[Index]" asks for a value, "Name=Value" or
// "Name[Index]=Value" sets one. The async engine names it ConfigurationRequest.
global using ConfigurationRequest = SftpClient.ChannelRequest;
using System;
using System.Globalization;

namespace SftpClient {
  internal sealed class ChannelRequest {
    private readonly string name;
    private readonly string index;
    private readonly string rawValue;

    public ChannelRequest(string setting) {
      // A null setting reads as a get of the empty name.
      if (setting == null) setting = "";
      // Only the first '=' splits, so "Name[2]=a=b" gives the name "Name", the index "2" and the
      // value "a=b".
      int eq = setting.IndexOf('=');
      string left = eq < 0 ? setting : setting.Substring(0, eq);
      // "Name=" is a set with an empty value, not a get; the value stays untrimmed until GetValue.
      rawValue = eq < 0 ? null : setting.Substring(eq + 1);
      left = left.Trim();
      int open = left.IndexOf('[');
      // An index needs a closing ']' at the very end; "Name[2" stays a plain name.
      if (open >= 0 && left.EndsWith("]", StringComparison.Ordinal)) {
        index = left.Substring(open + 1, left.Length - open - 2).Trim();
        left = left.Substring(0, open).Trim();
      }
      name = left;
    }

    /// <summary>
    /// Index stays null here, so GetIndex returns "".
    /// </summary>
    private ChannelRequest(string name, string rawValue) {
      this.name = name;
      this.rawValue = rawValue;
    }

    /// <summary>True when the setting asks for a value instead of setting one.</summary>
    public bool IsGet() { return rawValue == null; }
    public bool IsQuery() { return IsGet(); }
    public bool U() { return IsGet(); }

    public bool Is(string propertyName) { return string.Equals(name, propertyName, StringComparison.OrdinalIgnoreCase); }
    public bool IsName(string propertyName) { return Is(propertyName); }
    public bool IsProperty(string propertyName) { return Is(propertyName); }
    public bool Matches(string propertyName) { return Is(propertyName); }
    public bool a(string propertyName) { return Is(propertyName); }
    public bool W(string propertyName) { return Is(propertyName); }

    public string GetName() { return name; }
    public string k() { return name; }

    /// <summary>The text in brackets after the name, or "" when there is none.</summary>
    public string GetIndex() { return index ?? ""; }
    public string GetConnectionId() { return GetIndex(); }
    public string e() { return GetIndex(); }
    /// <summary>
    /// An empty index does not parse and throws 202.
    /// </summary>
    public int h() { return ParseInt(GetIndex()); }

    /// <summary>The same setting without its index, as the connection it names takes it.</summary>
    public ChannelRequest ForConnection() { return new ChannelRequest(name, rawValue); }

    public string GetRawValue() { return rawValue ?? ""; }
    public string GetValue() { return GetRawValue().Trim(); }
    public string GetString() { return GetValue(); }
    public string GetText() { return GetValue(); }
    public string I() { return GetValue(); }
    public string P() { return GetValue(); }

    public bool GetBool() {
      string v = GetValue();
      if (v.Equals("true", StringComparison.OrdinalIgnoreCase)) return true;
      if (v.Equals("false", StringComparison.OrdinalIgnoreCase)) return false;
      // Any other text must be an integer, non-zero meaning true: "2" is true, "yes" throws 202.
      return ParseLong(v) != 0;
    }
    public bool GetBoolValue() { return GetBool(); }
    public bool D() { return GetBool(); }

    public int GetInt() { return ParseInt(GetValue()); }
    public int GetIntValue() { return GetInt(); }
    public int V() { return GetInt(); }

    public long GetLong() { return ParseLong(GetValue()); }
    public long GetLongValue() { return GetLong(); }
    public long N() { return GetLong(); }

    /// <summary>
    /// A value outside the int range throws OverflowException from the checked cast, not
    /// EngineException.
    /// </summary>
    private int ParseInt(string v) { return checked((int)ParseLong(v)); }

    private long ParseLong(string v) {
      long r;
      if (long.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out r)) return r;
      throw new EngineException(202, "Invalid value \"" + v + "\" for config property \"" + name + "\".");
    }
  }
}
