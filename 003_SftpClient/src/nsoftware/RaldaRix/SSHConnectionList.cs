/*
 * Provides a collection of SSHConnection wrappers over SshServerConnection engine objects, using
 * the same store-unwrapped, hand-out-wrapped scheme as ConnectionList. The list copies its source
 * into an ArrayList and unwraps values on Add, Remove and Contains. It wraps them again when they
 * are enumerated or copied out. The enumerators build a wrapper whenever Current is read.
 */
#pragma warning disable CS0618
namespace nsoftware.RaldaRix {
	using System;
	using System.Collections.Generic;
	using System.Collections;
	using SftpClient;
	/// <summary>
	/// A read-only instance rejects Add, Remove and Clear with NotSupportedException, while
	/// Contains, Count, CopyTo and enumeration stay available.
	/// </summary>
	public sealed class SSHConnectionList : ICollection<SSHConnection> {
		internal static char[] ReservedChars;
		IList m_List = null;
		private bool readOnly = false; //are we readonly, can't add/delete items!
		/// <summary>
		/// Copies the source, so later changes to either collection don't affect the other.
		/// </summary>
		internal SSHConnectionList(System.Collections.ICollection list, bool readOnly) { this.m_List = new System.Collections.ArrayList(list); this.readOnly = readOnly; }
		public void Add(SSHConnection value) { if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only."); m_List.Add(UnwrapHelper(value)); }
		/// <summary>
		/// Matches by the stored SshServerConnection objects, so a different wrapper around an
		/// equal engine object is found.
		/// </summary>
		public bool Contains(SSHConnection value) { return m_List.Contains(UnwrapHelper(value)); }
		public bool Remove(SSHConnection value) { if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only."); bool result = m_List.Contains(UnwrapHelper(value)); m_List.Remove(UnwrapHelper(value)); return result; }
		/// <summary>
		/// Copies until either the items or the array run out; items beyond the array's length are
		/// dropped without an error.
		/// </summary>
		public void CopyTo(SSHConnection[] array, int index) { IEnumerator e = (IEnumerator)this.GetEnumerator(); while (e.MoveNext() && index < array.Length) array.SetValue(WrapHelper(((object)((IEnumerator)e).Current)), index++); }
		public IEnumerator<SSHConnection> GetEnumerator() { return new SSHConnectionEnumerator(m_List.GetEnumerator(), new ValueConverter(Wrap)); }
		/// <summary>
		/// An SshServerConnection gets a new SSHConnection each time it is read; an element of any
		/// other type fails the cast with InvalidCastException.
		/// </summary>
		private static object Wrap(object o) { if (o is SSHConnection) return o; else return new SSHConnection((SshServerConnection)o); }
		private static object Unwrap(object o) { if (o is SshServerConnection) return o; else return ((SSHConnection)o).Unwrap(); }
		private object WrapHelper(Object o) { return (o == null ? null : Wrap(o)); }
		private object UnwrapHelper(Object o) { return (o == null ? null : Unwrap(o)); }
		public Int32 Count { get { return m_List.Count; } }
		public void Clear() { if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only."); m_List.Clear(); }
		public Boolean IsReadOnly { get { return readOnly; } }
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return new WrappingEnumerator(m_List.GetEnumerator(), new ValueConverter(Wrap)); }
	}

	public class SSHConnectionEnumerator : IEnumerator<SSHConnection> {
		IEnumerator m_Enumerator = null;
		ValueConverter Wrap;
		internal SSHConnectionEnumerator(IEnumerator enumerator, ValueConverter wrap) { m_Enumerator = enumerator; Wrap = wrap; }
		protected object WrapHelper(Object o) { return (o == null ? null : Wrap(o)); }
		/// <summary>
		/// Each read of Current wraps the element again, producing a new SSHConnection for an
		/// engine object.
		/// </summary>
		public SSHConnection Current { get { return (SSHConnection)WrapHelper(m_Enumerator.Current); } }
		Object System.Collections.IEnumerator.Current { get { return WrapHelper(m_Enumerator.Current); } }
		public Boolean MoveNext() { return m_Enumerator.MoveNext(); }
		public void Reset() { m_Enumerator.Reset(); }
		/// <summary>
		/// Only drops the inner enumerator; any later MoveNext or Current throws
		/// NullReferenceException.
		/// </summary>
		public void Dispose() { m_Enumerator = null; }
	}

	/// <summary>
	/// Reads DictionaryEntry items and wraps only the value, keeping the key as is.
	/// </summary>
	public class SSHConnectionMapEnumerator : IEnumerator<KeyValuePair<object, SSHConnection>> {
		IEnumerator m_Enumerator = null;
		ValueConverter Wrap;
		internal SSHConnectionMapEnumerator(IEnumerator enumerator, ValueConverter wrap) { m_Enumerator = enumerator; Wrap = wrap; }
		protected object WrapHelper(Object o) { return (o == null ? null : Wrap(o)); }
		public KeyValuePair<object, SSHConnection> Current {
			get {
				DictionaryEntry t = (DictionaryEntry)m_Enumerator.Current;
				return new KeyValuePair<object, SSHConnection>(t.Key, (SSHConnection)WrapHelper(t.Value));
			}
		}
		/// <summary>
		/// On the non-generic path only the wrapped value is returned, so the key is lost there.
		/// </summary>
		Object System.Collections.IEnumerator.Current {
			get {
				DictionaryEntry t = (DictionaryEntry)m_Enumerator.Current;
				return WrapHelper(t.Value);
			}
		}
		public Boolean MoveNext() { return m_Enumerator.MoveNext(); }
		public void Reset() { m_Enumerator.Reset(); }
		public void Dispose() { m_Enumerator = null; }
	}
}
