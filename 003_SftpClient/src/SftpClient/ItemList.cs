using System.Collections;

namespace SftpClient {
  /// <summary>The engine's untyped list (certificate chains, queued packets, store entries).</summary>
  internal sealed class ItemList : ArrayList {
    public ItemList() {}
    public ItemList(int capacity) : base(capacity) {}

    /// <summary>Inserts item at index (0 puts it first).</summary>
    public void a(object item, int index) { Insert(index, item); }
  }
}
