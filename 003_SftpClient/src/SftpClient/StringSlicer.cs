// Cuts names out of MarkupParser's input buffer.
using System.Text;

namespace SftpClient {
  internal sealed class StringSlicer {
    /// <summary>The characters of buffer from start up to end.</summary>
    public string a(StringBuilder buffer, int start, int end) {
      return end <= start ? "" : buffer.ToString(start, end - start);
    }
  }
}
