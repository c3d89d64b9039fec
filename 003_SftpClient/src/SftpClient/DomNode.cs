// An element of the tree MarkupParser builds (BuildDOM): its name, attributes, namespaces, text, buffer offsets and children.
using System;
using System.Text;

namespace SftpClient {
  /// <summary>
  /// Children form a doubly linked list with both ends kept, so appends are constant time and
  /// last() scans can start from the end.
  /// </summary>
  internal sealed class DomNode {
    private readonly DomNode parent;
    private readonly ElementName name;
    private DomNode firstChild, lastChild, previousSibling, nextSibling;
    private int childCount;
    private StringBuilder text;
    /// <summary>The attributes (AttributeInfo) and namespace declarations (NamespaceBinding) of the element.</summary>
    internal CertificateList T, m;
    /// <summary>Buffer offsets: of the '&lt;' of the start tag, of the content (joq) up to its end (B), and past the end tag (jop).</summary>
    internal int start, joq, B, jop;

    public DomNode(DomNode parent, ElementName name, CertificateList attributes, CertificateList namespaces, int start, int contentStart) {
      this.parent = parent;
      this.name = name;
      T = attributes;
      m = namespaces;
      this.start = start;
      joq = contentStart;
    }

    /// <summary>The parent; null for the root.</summary>
    public DomNode U() { return parent; }

    /// <summary>Appends a child.</summary>
    public void V(DomNode child) {
      childCount++;
      if (lastChild == null) {
        firstChild = lastChild = child;
      } else {
        lastChild.nextSibling = child;
        child.previousSibling = lastChild;
        lastChild = child;
      }
    }

    public string I() { return text == null ? "" : text.ToString(); }

    public void y(string value) { text = new StringBuilder(value ?? ""); }

    public void t(string value) {
      if (text == null) text = new StringBuilder();
      text.Append(value);
    }

    /// <summary>The node's own path from the root, with the position among same-named siblings where there are several.</summary>
    public string e() {
      if (parent == null) return "/" + name.u;
      int index = 0, count = 0;
      for (DomNode child = parent.firstChild; child != null; child = child.nextSibling) {
        if (!child.name.u.Equals(name.u)) continue;
        count++;
        if (child == this) index = count;
      }
      // For example, the third of three "item" children under root "a" gives "/a/item[3]". An only
      // child of its name gets no index.
      return parent.e() + "/" + name.u + (count > 1 ? "[" + index + "]" : "");
    }

    private bool MatchesName(string qualifiedName) {
      // An empty name and "*" both match any element.
      return qualifiedName.Length == 0 || qualifiedName.Equals("*") || name.Matches(qualifiedName);
    }

    private string ResolvePrefix(string prefix) {
      for (int i = 0; i < m.Count; i++) {
        NamespaceBinding binding = (NamespaceBinding)m[i];
        if (binding.GetPrefix().Equals(prefix)) return binding.GetUri();
      }
      // The lookup walks up through the ancestors and returns "" when none binds the prefix.
      return parent != null ? parent.ResolvePrefix(prefix) : "";
    }

    private bool HasAttribute(string attributeName, string value) {
      string prefix = "";
      int colon = attributeName.IndexOf(':');
      if (colon >= 0) {
        prefix = attributeName.Substring(0, colon);
        attributeName = attributeName.Substring(colon + 1);
      }
      for (int i = 0; i < T.Count; i++) {
        AttributeInfo attribute = (AttributeInfo)T[i];
        // A test without a prefix matches an attribute whatever its prefix.
        if (prefix.Length > 0 && !attribute.GetPrefix().Equals(prefix)) continue;
        // An empty value tests only that the attribute exists, so [@a=''] and [@a] behave alike.
        if (attribute.GetLocalName().Equals(attributeName) && (value.Length == 0 || attribute.GetValue().Equals(value))) return true;
      }
      return false;
    }

    private static bool IsNumber(string value) {
      if (value.Length == 0) return false;
      foreach (char c in value) if (!char.IsDigit(c)) return false;
      return true;
    }

    /// <summary>
    /// Follows the path steps left in steps: name, prefix:name, * or "" (any), each with an optional
    /// [n], [last()], [last()-n] or [@attr] / [@attr='value']; "." and ".." stay or go up. With matchSelf
    /// the first step names this node. Null when a step finds nothing.
    /// </summary>
    public DomNode Q(StringTokenizer steps, bool matchSelf) {
      string step = steps.NextToken().Trim();
      DomNode result = null;
      if (step.Equals(".")) {
        result = this;
      } else if (step.Equals("..")) {
        result = parent;
      } else {
        string predicate = "";
        int open = step.IndexOf('[');
        if (open > -1) {
          int close = step.IndexOf(']', open);
          // Without a closing ']' the rest of the step becomes the predicate.
          predicate = step.Substring(open + 1, (close < 0 ? step.Length : close) - open - 1).Trim();
          step = step.Substring(0, open).Trim();
        }
        int colon = step.IndexOf(':');
        if (colon != -1) {
          string uri = ResolvePrefix(step.Substring(0, colon).Trim());
          // An unbound prefix makes the step fail instead of falling back to the local name.
          if (uri.Length == 0) return null;
          // The prefix is replaced by its namespace URI, with exactly one '/' before the local
          // name.
          step = (uri.EndsWith("/") ? uri : uri + "/") + step.Substring(colon + 1).Trim();
        }
        if (matchSelf) {
          if (!MatchesName(step)) return null;
          if (predicate.Length > 0 && !SelfMatchesPredicate(predicate)) return null;
          result = this;
        } else if (IsNumber(predicate)) {
          // Positions are 1-based. [0] steps position to -1, never reaches zero, and so yields
          // null.
          int position = int.Parse(predicate);
          for (result = firstChild; result != null; result = result.nextSibling) {
            if (result.MatchesName(step) && --position == 0) break;
          }
        } else if (predicate.StartsWith("@", StringComparison.Ordinal)) {
          string attributeName, value;
          SplitAttributeTest(predicate, out attributeName, out value);
          for (result = firstChild; result != null; result = result.nextSibling) {
            if (result.MatchesName(step) && result.HasAttribute(attributeName, value)) break;
          }
        } else if (predicate.StartsWith("last()", StringComparison.Ordinal)) {
          int back = 0;
          // Any text after last() that has no '-' is ignored and treated as plain last().
          int minus = predicate.IndexOf('-');
          if (minus > -1) {
            string offset = predicate.Substring(minus + 1).Trim();
            if (!IsNumber(offset)) return null;
            back = int.Parse(offset);
          }
          for (result = lastChild; result != null; result = result.previousSibling) {
            // last() is back 0 and last()-1 the one before it; only children whose name matches
            // are counted.
            if (result.MatchesName(step) && back-- == 0) break;
          }
        } else if (predicate.Length == 0) {
          for (result = firstChild; result != null; result = result.nextSibling) {
            if (result.MatchesName(step)) break;
          }
        }
      }
      // Later steps search the children and never match the node itself.
      if (result != null && steps.HasMoreTokens()) return result.Q(steps, false);
      return result;
    }

    private bool SelfMatchesPredicate(string predicate) {
      // Against itself a node counts as the only match, so [1] holds and any last() form holds.
      if (IsNumber(predicate)) return int.Parse(predicate) == 1;
      if (predicate.StartsWith("@", StringComparison.Ordinal)) {
        string attributeName, value;
        SplitAttributeTest(predicate, out attributeName, out value);
        return HasAttribute(attributeName, value);
      }
      return predicate.StartsWith("last()", StringComparison.Ordinal);
    }

    /// <summary>Splits "@name='value'" (quotes optional) or "@name".</summary>
    private static void SplitAttributeTest(string predicate, out string attributeName, out string value) {
      int equals = predicate.IndexOf('=');
      // This needs a non-empty name before '='; "@=x" goes to the else branch.
      if (equals > 1) {
        attributeName = predicate.Substring(1, equals - 1).Trim();
        value = predicate.Substring(equals + 1).Trim().Trim('"', '\'');
      } else {
        attributeName = predicate.Substring(1).Trim();
        value = "";
      }
    }
  }
}
