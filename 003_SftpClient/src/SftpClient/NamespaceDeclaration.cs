// MarkupParser names it NamespaceBinding.
global using NamespaceBinding = SftpClient.NamespaceDeclaration;
using System;

namespace SftpClient {
/// <summary>
/// Holds one namespace prefix and its URI; an empty prefix stands for a default declaration, which
/// ToString writes without the ':prefix' part.
/// </summary>
internal sealed class NamespaceDeclaration : SftpVersionInfo
{
  private string qname, prefix;

  public NamespaceDeclaration() : this("","") {}

  public NamespaceDeclaration(string uri, string namespacePrefix)
  {
    qname = uri;
    prefix = namespacePrefix;
  }

  public string GetUri() {
    return qname;
  }
  public string GetPrefix() {
    return prefix;
  }
  public string Q() { return GetUri(); }

  public override bool Equals(object obj)
  {
    // A string is compared with the URI alone; in the colon branch the same prefix is put before
    // both sides, which leaves the result unchanged.
    if (obj is String) {
      String text = (String) obj;
      if (text.IndexOf(":", StringComparison.Ordinal) > 0)
        return (prefix + ":" + text).Equals(prefix + ":" + qname);
      else
        return text.Equals(qname);
    }
    else
      return base.Equals(obj);
  }

  public override int GetHashCode() {
    return base.GetHashCode();
  }

  public override string ToString()
  {
    DescriptionBuilder sb = new DescriptionBuilder();
    sb.Bi("xmlns");
    if (!prefix.Equals("")) {
      sb.Bi(":" + prefix);
    }
    sb.Bi("=\"" + qname + "\"");
    return sb.L();
  }

  /// <summary>
  /// Both fields are immutable strings, so the shallow copy behaves as an independent one.
  /// </summary>
  public override object Clone() {
    return MemberwiseClone();
  }
}
}
