using System.Collections;

namespace SftpClient {
  /// <summary>List helpers.</summary>
  internal static class ListUtil {
    /// <summary>The last element (the top of a list used as a stack).</summary>
    public static object r(IList list) { return list[list.Count - 1]; }
  }
}
