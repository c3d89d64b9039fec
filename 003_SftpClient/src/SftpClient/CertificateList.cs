using System.Collections;

namespace SftpClient {
  /// <summary>The engine's growable list (Vector-like) under the names its callers use.</summary>
  internal sealed class CertificateList : ArrayList {
    public int W() { return Count; }
    public int GetSize() { return Count; }
    public bool L() { return Count == 0; }
    public object P(int index) { return this[index]; }
    public object k(int index) { return this[index]; }
    public void D(int index) { RemoveAt(index); }
    public void a(object item, int index) { Insert(index, item); }
    public void U(CertificateList items) { AddRange(items); }
    // A copy of the same type, as the callers cast it back.
    public override object Clone() { CertificateList copy = new CertificateList(); copy.AddRange(this); return copy; }
  }
}
