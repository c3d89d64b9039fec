namespace nsoftware.RaldaRix {
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using SftpClient;

	/// <summary>
	/// One extension of the current certificate, as CertMgr.CertExtensions lists it. It wraps the
	/// engine's entry (NamedBlob: OID, DER value, critical flag).
	/// </summary>
	public sealed class CertExtension {
		private readonly NamedBlob entry;
		internal CertExtension(NamedBlob entry) { this.entry = entry; }
		internal NamedBlob Unwrap() { return entry; }
		/// <summary>Whether the extension is marked critical.</summary>
		public bool Critical { get { return entry.GetEnabled(); } }
		/// <summary>The extension's object identifier, such as 2.5.29.15.</summary>
		public string OID { get { return entry.GetName(); } }
		/// <summary>The extension's DER-encoded value.</summary>
		public byte[] Value { get { return entry.GetData(); } }
	}

	/// <summary>
	/// The extensions of the current certificate. The engine's list is copied, so a later
	/// certificate does not change a list already read.
	/// </summary>
	public sealed class CertExtensionList : ICollection<CertExtension> {
		private readonly List<CertExtension> items = new List<CertExtension>();
		private readonly bool readOnly;
		internal CertExtensionList(ICollection list, bool readOnly) {
			if (list != null) foreach (object o in list) items.Add(o is CertExtension ? (CertExtension)o : new CertExtension((NamedBlob)o));
			this.readOnly = readOnly;
		}
		public CertExtension this[int index] { get { return items[index]; } }
		public int Count { get { return items.Count; } }
		public bool IsReadOnly { get { return readOnly; } }
		private void CheckWritable() { if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only."); }
		public void Add(CertExtension value) { CheckWritable(); items.Add(value); }
		public bool Remove(CertExtension value) { CheckWritable(); return items.Remove(value); }
		public void Clear() { CheckWritable(); items.Clear(); }
		public bool Contains(CertExtension value) { return items.Contains(value); }
		public void CopyTo(CertExtension[] array, int index) { items.CopyTo(array, index); }
		public IEnumerator<CertExtension> GetEnumerator() { return items.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return items.GetEnumerator(); }
	}
}
