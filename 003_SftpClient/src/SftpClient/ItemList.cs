// Some pieces name it ObjectList2.
global using ObjectList2 = SftpClient.ItemList;
using System.Collections;

namespace SftpClient {
  /// <summary>The engine's untyped list (certificate chains, queued packets, store entries).</summary>
  internal sealed class ItemList : ArrayList {
    public ItemList() {}
    public ItemList(int capacity) : base(capacity) {}

    /// <summary>Inserts item at index (0 puts it first).</summary>
    public void a(object item, int index) { Insert(index, item); }

    /// <summary>Removes item (the first occurrence).</summary>
    public void I(object item) { Remove(item); }
  }
}
