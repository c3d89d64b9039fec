// MarkupParser names it AttributeInfo.
global using AttributeInfo = SftpClient.XmlAttribute;
using System;
namespace SftpClient {
  /// <summary>
  /// The parameterless constructor sets all four strings to "", so the members can use them without
  /// null checks.
  /// </summary>
  class XmlAttribute : SftpVersionInfo  {
    internal string LocalName;
    internal string NamespaceUri;
    internal string Prefix;
    internal string Value;

    public XmlAttribute(string localName, string namespaceUri, string prefix, string value) {
      LocalName = localName;
      NamespaceUri = namespaceUri;
      Prefix = prefix;
      Value = value;
    }

    public XmlAttribute() {
      LocalName = "";
      NamespaceUri = "";
      Prefix = "";
      Value = "";
    }

    public string GetLocalName() {
      return LocalName;
    }

    public string GetNamespaceUri() {
      return NamespaceUri;
    }

    public void SetNamespaceUri(string namespaceUri) {
      NamespaceUri = namespaceUri;
    }

    public string GetPrefix() {
      return Prefix;
    }
    /// <summary>
    /// Short aliases that forward to GetPrefix and SetNamespaceUri.
    /// </summary>
    public string e() { return GetPrefix(); }
    public void W(string namespaceUri) { SetNamespaceUri(namespaceUri); }

    public string GetValue() {
      return Value;
    }

    /// <summary>
    /// A name with a colon after its first character is compared with "Prefix:LocalName"; any other
    /// name, including one that starts with a colon, is compared with LocalName alone.
    /// </summary>
    public bool MatchesName(string name) {
      if (name.IndexOf(":", StringComparison.Ordinal) > 0) {
        return name.Equals(Prefix + ":" + LocalName);
      }
      return name.Equals(LocalName);
    }

    /// <summary>
    /// Attributes are equal when namespace URI and local name match; prefix and value are ignored.
    /// </summary>
    public override bool Equals(Object other) {
      if (other is string) {
        return MatchesName((string)other);
      }
      else if (other is XmlAttribute) {
        XmlAttribute attribute = (XmlAttribute)other;
        return NamespaceUri.Equals(attribute.NamespaceUri) && LocalName.Equals(attribute.LocalName);
      }
      return base.Equals(other);
    }

    public override int GetHashCode() {
      return base.GetHashCode();
    }

    public override string ToString() {
      DescriptionBuilder builder = new DescriptionBuilder();
      if (Prefix.Length > 0) {
        builder.Bi(Prefix + ":");
      }
      // Single quotes are used when a double quote appears after the first character, so the value
      // a"b with local name id prints as id='a"b'.
      char quote = Value.IndexOf("\"", StringComparison.Ordinal) > 0 ? '\'' : '"';
      builder.Bi(LocalName + "=" + quote + Value + quote);
      return builder.L();
    }

    public override Object Clone() {
      return this.MemberwiseClone();
    }
  }
}
