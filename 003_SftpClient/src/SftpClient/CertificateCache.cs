/*
 * Keeps CertificateEntry objects in a hashtable keyed by each entry's thumbprint, with Add and
 * Find both working under one lock. Add stores an entry and prunes once the count passes
 * maxEntries; Find clears an entry and returns null once IsValid fails.
 */
namespace SftpClient {
internal sealed class CertificateCache {
  public void Add(CertificateEntry entry) {
    lock (this.syncRoot) {
      Utilities.SyncSet(this.entries, entry.GetThumbprint(), entry);
      if (Utilities.SyncCount(this.entries)>maxEntries) {
        Prune();
      }
    }
  }
  public CertificateEntry Find(byte[] certificate) {
    lock (this.syncRoot) {
      var thumbprint=CertificateEntry.ToThumbprint(certificate);
      var entry=((CertificateEntry)Utilities.SyncGet(this.entries, thumbprint));
      if (entry!=null) {
        if (!entry.IsValid()) {
          Utilities.SyncSet(this.entries, thumbprint, null);
          entry=null;
        }
      }
      return entry;
    }
  }
  /// <summary>
  /// Called only from Add, so the lock is already held. Clears the entry with the smallest
  /// createdAt and also every expired entry, by setting their keys to null after the snapshot walk.
  /// IsOlderThan(null) is true, so the first non-null entry seeds the search for the oldest.
  /// </summary>
  private void Prune() {
    CertificateEntry oldest=null;
    var keys=Utilities.GetSnapshotEnumerator(this.entries);
    var expired=new ItemList();
    while (keys.MoveNext()) {
      string thumbprint=((string)keys.Current);
      var entry=((CertificateEntry)Utilities.SyncGet(this.entries, thumbprint));
      if (entry!=null) {
        if (!entry.IsValid()) {
          expired.Add(thumbprint);
        }
        if (entry.IsOlderThan(oldest)) oldest= entry;
      }
    }
    if (oldest!=null) {
      Utilities.SyncSet(this.entries, oldest.GetThumbprint(), null);
    }
    for (int i=0; i<expired.Count; i++) {
      Utilities.SyncSet(this.entries, ((string)expired[i]), null);
    }
  }
  private System.Collections.Hashtable entries = new System.Collections.Hashtable();
  private object syncRoot = new object();
  private int maxEntries = 200;
}
}
