/*
 * Represents one element of an in-memory XML tree and answers single path steps against it.
 * Children form a doubly linked list between firstChild and lastChild, and each insertion updates
 * childCount and clears the lazily built ChildCache. Select takes one step, resolves a prefix
 * through ResolvePrefix up the parent chain, applies an optional index, attribute or last()
 * predicate, and can repeat the step from its result. Name tests go through MatchesName and
 * attribute tests through HasAttribute.
 */
using System;
using System.Text;

namespace SftpClient {
internal sealed class XmlNode : SftpVersionInfo
//entity of DOM tree
{

  // tree reference
  private XmlNode parent = null;
  private XmlNode previousSibling = null;
  private XmlNode nextSibling = null;
  private XmlNode firstChild = null;
  private XmlNode lastChild = null; // last child

  internal ItemList Namespaces = null; // Namespace declarations
  internal ItemList Attributes = null; // Attribute List
  /// <summary>
  /// Reset to null by every insertion, so GetChildList rebuilds it with the new children.
  /// </summary>
  internal ItemList ChildCache = null; // child elements in 'node-set' wrapper. supposed to be used by XPath only
  internal int LineNumber, Offset, ColumnNumber, Index; // Token position and line num for the element
  private System.Text.StringBuilder text = null; // text node
  private int childCount = 0; // children count
  private bool isDocument; // true if there is no explicit Document element
  private ElementInfo name;

  //methods
  public XmlNode() {
    Namespaces = new ItemList();
    Attributes = new ItemList();
    name = new ElementInfo();
    isDocument = true;
  }
  /// <summary>
  /// The lists are stored by reference, and the node is not linked into parentNode's children;
  /// AppendChild on the parent does that.
  /// </summary>
  internal XmlNode(XmlNode parentNode, ElementInfo elementName, ItemList attributes, ItemList namespaces, int lineNumber, int columnNumber) {
    parent = parentNode;
    name = elementName;

    isDocument = false;
    Attributes = attributes;
    Namespaces = namespaces;
    LineNumber = lineNumber;
    ColumnNumber = columnNumber;
  }

  ///<summary>Returns element qname.</summary>
  public string GetLocalName() {
    return name.B;
  }

  ///<summary>Returns element uri.</summary>
  public string GetNamespaceUri() {
    return name.k;
  }

  /// <summary>
  /// Recurses to the root, so each ancestor, the root included, adds '/' and its local name before
  /// this one.
  /// </summary>
  public string GetPath() {
    string path = "";
    if (parent != null)
      path = parent.GetPath();
    return path + "/" + GetLocalName();
  }

  ///<summary>Returns first child element.</summary>
  public XmlNode GetFirstChild() {
    return firstChild;
  }
  ///<summary>Returns next sibling element.</summary>
  public XmlNode GetNextSibling() {
    return nextSibling;
  }
  public XmlNode GetParent() {
    return parent;
  }

  ///<summary>Returns children count</summary>
  public int GetChildCount() {
    return childCount;
  }

  public ItemList GetChildList() {
    // 'node-set' holder
    if (ChildCache == null) {
      ChildCache = new ItemList(childCount);
      for (XmlNode child = firstChild; child != null; child = child.nextSibling)
        ChildCache.Add(child);
    }
    return ChildCache;
  }

  ///<summary>Returns the namespace uri declared for the specified prefix.</summary>
  public string ResolvePrefix(string prefix) {
    // A declaration matches by prefix or by URI; the nearest node declaring it wins, and a miss at
    // the root gives the empty string, which Select treats as unresolved.
    for (int index = 0; index < Namespaces.Count; index++) {
      NamespaceDeclaration declaration = (NamespaceDeclaration)Namespaces[index];
      if (declaration.GetPrefix().Equals(prefix) || declaration.GetUri().Equals(prefix))
        return declaration.GetUri();
    }

    return parent != null ? parent.ResolvePrefix(prefix) : "";
  }

  public XmlNode Select(XPathExpression step, bool matchSelf) {
    XmlNode result = null;

    string stepName = step.X();

    if (stepName.Equals(".")) {
      result = this;

    } else if (stepName.Equals("..")) {
      result = parent;
    } else {
      int start = 0, end = 0;
      string predicate = "";
      // For "item[2]", start is 4 and end is 6; P is given 5..6 for the predicate and 0..4 for the
      // name, both trimmed.
      if ((start = stepName.IndexOf("[", StringComparison.Ordinal)) > -1) {
        end = stepName.IndexOf("]", start, StringComparison.Ordinal);
        predicate = StringUtil.P(stepName, start + 1, end).Trim();
        stepName = StringUtil.P(stepName, 0, start).Trim();
      }

      if ((start = stepName.IndexOf(":", StringComparison.Ordinal)) != -1) {
        // An unknown prefix ends the step with null; otherwise stepName becomes the URI, given a
        // trailing '/' if missing, plus the trimmed Au part from just past the colon, and that is
        // what MatchesName receives.
        string uri = ResolvePrefix(StringUtil.P(stepName, 0, start).Trim());
        if (uri.Length == 0) {
          return null;
        }
        if (!uri.EndsWith("/", StringComparison.Ordinal))
          uri += "/";
        stepName = uri + StringUtil.Au(stepName, start + 1).Trim();
      }

      // With matchSelf the node tests its own name first; an empty name skips the test.
      if (matchSelf && stepName.Length > 0)
        if (!MatchesName(stepName))
          return null;

      if (predicate.Length > 0 && (firstChild != null || matchSelf)) {
        // has index
        if (IsNumber(predicate)) {
          // indexed node

          start = ParseNumber(predicate);
          // A childless node tested against itself passes only [1].
          if (firstChild == null && matchSelf) {
            if (1 != start)
              return null;
          } else {
            // The bound is childCount, which counts all children, not only those whose names
            // match.
            if (start < 1 || start > childCount)
              return null;

            // When the node tests itself, only [1] passes. Otherwise the nth matching child is
            // found by counting down: for "item[2]" over children a, item, b, item, start falls to
            // 1 at the first item and to 0 at the second; too few matches leave result null.
            if (!matchSelf) {
              if (stepName.Length == 0) {
                result = (XmlNode)GetChildList()[start - 1];
              } else {
                result = firstChild;
                for (; result != null; result = result.nextSibling) {
                  if (result.MatchesName(stepName))
                    start--;
                  if (start == 0)
                    break;
                }
              }
            } else if (1 != start)
              return null;
          }

        } else if (predicate.StartsWith("@", StringComparison.Ordinal)) {
          // has [@(att_name)=(att_value)] clause
          string attributeName = "";
          string attributeValue = "";
          // The '=' must follow at least one name character. For "@id='7'", start is 3, the first
          // loop moves start from 4 to 5 past the quote, the second moves end from 6 to 5, and the
          // value comes from 5..6. Without '=', the value stays empty, so HasAttribute then needs
          // an empty value.
          if ((start = predicate.IndexOf("=", 1, StringComparison.Ordinal)) > 1) {
            attributeName = StringUtil.P(predicate, 1, start).Trim();
            start++;
            end = predicate.Length - 1;
            char quote = predicate[end];
            if (quote == '\"' || quote == '\'') {
              while (start < end && predicate[start] == quote)
                start++;
            }

            quote = predicate[end];
            if (quote == '\"' || quote == '\'') {
              while (end >= start && predicate[end] == quote)
                end--;
            }

            attributeValue = StringUtil.P(predicate, start, end + 1).Trim();

          } else {
            attributeName = StringUtil.Au(predicate, 1).Trim();
          }

          // Takes the first child matching both name and attribute; a node testing itself checks
          // only its own attributes.
          if (!matchSelf) {
            result = firstChild;
            for (; result != null; result = result.nextSibling) {
              if (result.MatchesName(stepName) && result.HasAttribute(attributeName, attributeValue))
                break;
            }
          } else if (!HasAttribute(attributeName, attributeValue)) {
            return null;
          }


        } else if (predicate.StartsWith("last()", StringComparison.Ordinal)) {
          // 'last()' or 'last()-(integer)

          end = 0;

          // end counts matches to skip from the back: "item[last()-1]" passes the last matching
          // child and stops on the one before. A bare "-" parses as 0, the same as last().
          if ((start = predicate.IndexOf("-", StringComparison.Ordinal)) > -1) {
            // has index (integer) value

            string offsetText = StringUtil.Au(predicate, start + 1).Trim();
            if (IsNumber(offsetText)) {
              end = ParseNumber(offsetText);
            } else {
              return null;
            }

          }

          result = lastChild;

          for (; result != null; result = result.previousSibling) {
            if (result.MatchesName(stepName)) {

              if (end == 0)
                break;
              end--;
            }
          }

        } else {
          return null;
        }
      } else if (!matchSelf) {
        result = firstChild;
        for (; result != null; result = result.nextSibling) {
          if (result.MatchesName(stepName))
            break;
        }
      }
    }

    // Every test has passed here, so a self match returns this node whatever the branches above
    // set.
    if (matchSelf)
      result = this;

    // When step.M() is true the same step runs again from the result, this time over its children.
    if (step.M() && result != null)
      return result.Select(step, false);
    return result;
  }

  
  public bool MatchesName(string qualifiedName) {
    if (qualifiedName.Length == 0 || qualifiedName.Equals("*"))
      return true;

    return name.a(qualifiedName);
  }

  /// <summary>
  /// An empty string counts as a number, and ParseNumber gives 0 for it.
  /// </summary>
  private static bool IsNumber(string value) {
    for (int index = 0; index < value.Length; index++) {
      if (!char.IsDigit(value[index])) {
        return false;
      }
    }
    return true;
  }

  /// <summary>
  /// Digits accumulate left to right: "307" goes 3, 30, 307.
  /// </summary>
  private static int ParseNumber(string value) {
    int number = 0;
    for (int index = 0; index < value.Length; index++) {
      number = number * 10 + (value[index] - '0');
    }
    return number;
  }

  public bool HasAttribute(string attributeName, string attributeValue) {
    string prefix = "";
    // For "x:id", only attributes with prefix x are checked against local name id; name and value
    // must both match exactly.
    int colon = attributeName.IndexOf(":", StringComparison.Ordinal);
    if (colon >= 0) {
      prefix = StringUtil.P(attributeName, 0, colon);
      attributeName = StringUtil.Au(attributeName, colon + 1);
    }

    for (int index = 0; index < Attributes.Count; index++) {
      XmlAttribute attribute = (XmlAttribute) Attributes[index];
      if (prefix.Length > 0 && !attribute.GetPrefix().Equals(prefix))
        continue;
      if (attribute.GetLocalName().Equals(attributeName) && attribute.GetValue().Equals(attributeValue))
        return true;
    }

    return false;

  }

  //add... methods always add at last position
  ///<summary>Adds new child.</summary>
  public void AppendChild(XmlNode child) {
    // The parent is set before linking, and the new child always lands after the current last
    // child.
    child.parent = this;

    InsertAfter(lastChild, child);
  }

  ///<summary>Insert child without validity check.</summary>
  private void InsertAfter(XmlNode node, XmlNode newChild) {
    // The count rises before either branch. An empty list or a null anchor goes through
    // InsertFirst; otherwise newChild is spliced in and becomes lastChild when nothing follows it.
    childCount++;
    if (firstChild == null || lastChild == null || node == null)
      InsertFirst(newChild);
    else {
      XmlNode following = node.nextSibling;
      node.nextSibling = newChild;
      newChild.previousSibling = node;

      newChild.nextSibling = following;
      if (following == null)
        lastChild = newChild;
      ChildCache = null;
    }
  }

  ///<summary>Add first child without validity check.</summary>
  private void InsertFirst(XmlNode newChild) {
    // In an empty list the child becomes both ends with cleared sibling links; otherwise it goes
    // before the old first child.
    XmlNode first = firstChild;

    if (first == null) {
      lastChild = firstChild = newChild;
      newChild.nextSibling = newChild.previousSibling = null;
    } else {
      newChild.nextSibling = firstChild;
      firstChild.previousSibling = newChild;
      firstChild = newChild;
    }

    ChildCache = null;
  }

  ///<summary>Returns first child matching the specified name.</summary>
  public XmlNode FindChild(string qualifiedName) {
    for (XmlNode child = firstChild; child != null; child = child.nextSibling)
      if (child.MatchesName(qualifiedName))
        return child;
    return null;
  }

  ///<summary>Returns the child at the specified position.</summary>
  public XmlNode GetChildAt(int position) {
    // Position is zero-based, so 2 returns the third child; a position past the end gives null,
    // and zero or a negative position gives the first child.
    XmlNode child = firstChild;
    while (position-- > 0 && child != null)
      child = child.nextSibling;
    return child;
  }

  /// <summary>Returns text data.</summary>
  public string GetText() {
    return text == null ? "" : text.ToString();
  }

  public void SetText(string value) {
    // Null or empty drops the buffer so GetText returns an empty string; other text reuses the
    // buffer after clearing it.
    if (value == null || value.Length == 0) {
      text = null;
    } else {
      if (text == null)
        text = new StringBuilder();
      else
        text.Length = 0;
      text.Append(value);
    }
  }

  public void AppendText(string value) {
    if (text == null) {
      text = new StringBuilder();
    }

    text.Append(value);
  }

  /// <summary>
  /// MemberwiseClone is shallow: the copy shares the parent, sibling and child links, the lists and
  /// the text buffer with this node.
  /// </summary>
  public override object Clone() {
    return MemberwiseClone();
  }


}
}
