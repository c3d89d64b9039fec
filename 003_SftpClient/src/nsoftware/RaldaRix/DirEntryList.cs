namespace nsoftware.RaldaRix {
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using SftpClient;

	/// <summary>
	/// One entry of the last directory listing, with the values the DirList event reports. It wraps
	/// the engine's entry (KeyEntryInfo).
	/// </summary>
	public sealed class DirEntry {
		private readonly KeyEntryInfo entry;
		internal DirEntry(KeyEntryInfo entry) { this.entry = entry; }
		internal KeyEntryInfo Unwrap() { return entry; }
		/// <summary>The raw directory listing line.</summary>
		public string Entry { get { return entry.GetName(); } }
		public string FileName { get { return entry.GetFormat(); } }
		public bool IsDir { get { return entry.GetIsHidden(); } }
		public long FileSize { get { return entry.GetLength(); } }
		public string FileTime { get { return entry.GetDescription(); } }
		public bool IsSymlink { get { return entry.GetIsReadOnly(); } }
	}

	/// <summary>
	/// The entries of the last directory listing. The engine's list is copied, so later listings do
	/// not change a list already read.
	/// </summary>
	public sealed class DirEntryList : ICollection<DirEntry> {
		private readonly List<DirEntry> items = new List<DirEntry>();
		private readonly bool readOnly;
		internal DirEntryList(ICollection list, bool readOnly) {
			foreach (object o in list) items.Add(o is DirEntry ? (DirEntry)o : new DirEntry((KeyEntryInfo)o));
			this.readOnly = readOnly;
		}
		public DirEntry this[int index] { get { return items[index]; } }
		public int Count { get { return items.Count; } }
		public bool IsReadOnly { get { return readOnly; } }
		private void CheckWritable() { if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only."); }
		public void Add(DirEntry value) { CheckWritable(); items.Add(value); }
		public bool Remove(DirEntry value) { CheckWritable(); return items.Remove(value); }
		public void Clear() { CheckWritable(); items.Clear(); }
		public bool Contains(DirEntry value) { return items.Contains(value); }
		public void CopyTo(DirEntry[] array, int index) { items.CopyTo(array, index); }
		public IEnumerator<DirEntry> GetEnumerator() { return items.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return items.GetEnumerator(); }
	}
}
