// The nested namespace scopes of MarkupParser's strict mode: one list of bindings per open element, searched innermost first.
using System.Collections.Generic;

namespace SftpClient {
  internal sealed class NamespaceScope {
    private readonly List<List<NamespaceBinding>> scopes = new List<List<NamespaceBinding>>();

    public NamespaceScope() { W(); }

    /// <summary>Back to the document scope, where no prefix means no namespace and "xml" has its fixed URI.</summary>
    public void W() {
      scopes.Clear();
      U();
      Q(new NamespaceBinding("", ""));
      Q(new NamespaceBinding("http://www.w3.org/XML/1998/namespace", "xml"));
    }

    /// <summary>Opens the scope of a new element.</summary>
    public void U() { scopes.Add(new List<NamespaceBinding>()); }

    /// <summary>Binds a prefix in the innermost scope.</summary>
    public void Q(NamespaceBinding binding) { scopes[scopes.Count - 1].Add(binding); }

    /// <summary>The bindings the innermost scope declared.</summary>
    public IList<NamespaceBinding> C() { return scopes.Count == 0 ? null : scopes[scopes.Count - 1]; }

    /// <summary>Closes the innermost scope; the document scope stays.</summary>
    public void Q() {
      if (scopes.Count > 1) scopes.RemoveAt(scopes.Count - 1);
    }

    /// <summary>The binding of prefix, innermost and latest first; null when none.</summary>
    public NamespaceBinding D(string prefix) {
      for (int i = scopes.Count - 1; i >= 0; i--) {
        for (int k = scopes[i].Count - 1; k >= 0; k--) {
          if (scopes[i][k].GetPrefix().Equals(prefix)) return scopes[i][k];
        }
      }
      return null;
    }
  }
}
