namespace nsoftware.RaldaRix {
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using SftpClient;

  /// <summary>Walks engine objects, handing out each one wrapped for the public API.</summary>
  internal sealed class WrappingEnumerator : IEnumerator {
    private readonly IEnumerator inner;
    private readonly ValueConverter wrap;
    internal WrappingEnumerator(IEnumerator inner, ValueConverter wrap) { this.inner = inner; this.wrap = wrap; }
    /// <summary>
    /// A null inner item comes back as null without calling wrap. Every other item is wrapped again
    /// on each read of Current.
    /// </summary>
    public object Current { get { object o = inner.Current; return o == null ? null : wrap(o); } }
    public bool MoveNext() { return inner.MoveNext(); }
    public void Reset() { inner.Reset(); }
  }

  /// <summary>Walks a map's entries, with each value wrapped for the public API.</summary>
  internal sealed class MapEnumerator : IEnumerator {
    private readonly IEnumerator inner;
    private readonly ValueConverter wrap;
    internal MapEnumerator(IEnumerator inner, ValueConverter wrap) { this.inner = inner; this.wrap = wrap; }
    public object Current {
      get {
        // The inner enumerator must yield DictionaryEntry values. Anything else throws
        // InvalidCastException.
        DictionaryEntry e = (DictionaryEntry)inner.Current;
        // Only the value is wrapped, and the key passes through as it is. A null value stays null.
        return new DictionaryEntry(e.Key, e.Value == null ? null : wrap(e.Value));
      }
    }
    public bool MoveNext() { return inner.MoveNext(); }
    public void Reset() { inner.Reset(); }
  }

  /// <summary>A map's keys as a collection: a copy taken when it is made.</summary>
  internal sealed class KeyCollection : ICollection<object> {
    private readonly ArrayList keys;
    private readonly bool readOnly;
    /// <summary>
    /// The keys are copied here. Later changes to the map are not seen, and Add, Remove and Clear
    /// change only this copy.
    /// </summary>
    internal KeyCollection(ICollection keys, bool readOnly) { this.keys = new ArrayList(keys); this.readOnly = readOnly; }
    public int Count { get { return keys.Count; } }
    public bool IsReadOnly { get { return readOnly; } }
    public void Add(object item) { Writable(); keys.Add(item); }
    /// <summary>
    /// Only the first equal key is removed. The result tells whether the key was present before the
    /// call.
    /// </summary>
    public bool Remove(object item) { Writable(); bool had = keys.Contains(item); keys.Remove(item); return had; }
    public void Clear() { Writable(); keys.Clear(); }
    public bool Contains(object item) { return keys.Contains(item); }
    public void CopyTo(object[] array, int index) { keys.CopyTo(array, index); }
    public IEnumerator<object> GetEnumerator() { foreach (object k in keys) yield return k; }
    IEnumerator IEnumerable.GetEnumerator() { return keys.GetEnumerator(); }
    private void Writable() { if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only."); }
  }
}
