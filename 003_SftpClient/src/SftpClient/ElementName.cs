// The resolved name of an element or attribute in MarkupParser: prefix, local name, namespace URI and the name as written.
namespace SftpClient {
  internal sealed class ElementName {
    /// <summary>The prefix ("" for none).</summary>
    internal string p;
    /// <summary>The local name.</summary>
    internal string G;
    /// <summary>The namespace URI ("" until known).</summary>
    internal string y;
    /// <summary>The name as written, prefix included.</summary>
    internal string u;

    /// <summary>A name taken as it stands, with no prefix or namespace.</summary>
    public ElementName(string name) : this("", name, "", name) {}

    public ElementName(string prefix, string localName, string namespaceUri, string qualifiedName) {
      p = prefix;
      G = localName;
      y = namespaceUri;
      u = qualifiedName;
    }

    /// <summary>True for the name as written, the local name, or "uri/local" (a path step whose prefix was resolved).</summary>
    public bool Matches(string name) {
      if (name.Equals(u) || name.Equals(G)) return true;
      return y.Length > 0 && name.Equals((y.EndsWith("/") ? y : y + "/") + G);
    }
  }
}
