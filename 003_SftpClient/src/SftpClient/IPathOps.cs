/*
 * Push-style parser callbacks for a markup response: document start and end, element start,
 * attributes, text, comments, processing instructions, whitespace, ignorable content and errors.
 * EndObject and ParseResponse share one shape: namespace, name, qualified name and an isEmpty
 * flag.
 */
namespace SftpClient {
  internal interface IPathOps {
    void OnStartDocument(string name);
    void OnEndDocument(string name);
    void EndObject(string ns, string name, string qualifiedName, bool isEmpty);
    void OnStartElement(string name);
    void OnErrorReceived(int errorCode, string description);
    void OnAttributes(string name, string[] attributes);
    void OnComment(string text);
    void OnProcessingInstruction(string text);
    void OnWhitespace(string text);
    void OnText(string name, string text);
    void ParseResponse(string ns, string name, string qualifiedName, bool isEmpty);
    void OnIgnorable(string name, string text);
  }
}
