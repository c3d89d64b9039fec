/*
 * Exposes an INativeConnection engine object through the public Connection wrapper, and supplies
 * dictionary, list and enumerator types that store engine objects but hand out wrappers. Every
 * Connection member forwards to the one engine object it holds. Each one turns EngineException
 * into RaldaRixException and leaves other exceptions untouched. ConnectionMap and ConnectionList
 * unwrap on the way in and wrap on the way out, so reading an engine object builds a new
 * Connection around it. Once Dispose clears the engine reference, nothing that dereferences it can
 * be used.
 */
#pragma warning disable CS0618
namespace nsoftware.RaldaRix {
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using SftpClient;
	/// <summary>
	/// ExpandableObjectConverter lets a property grid expand a Connection into its individual
	/// properties.
	/// </summary>
	[System.ComponentModel.TypeConverterAttribute (typeof(System.ComponentModel.ExpandableObjectConverter))]
	public class Connection : ICloneable, IDisposable, IPropertyInfoProvider {
		/// <summary>
		/// The engine object every member forwards to. It is set by the internal constructor and
		/// cleared by Dispose.
		/// </summary>
		private global::SftpClient.INativeConnection obj = null;
		internal Connection(global::SftpClient.INativeConnection obj) { this.obj = obj; }
		/// <summary>
		/// Lets the collection types store the engine object itself instead of the wrapper.
		/// </summary>
		internal global::SftpClient.INativeConnection Unwrap() { return obj; }
	
		[System.ComponentModel.DefaultValue(true)]
		public Boolean AcceptData {
			get {
				// Same pattern in every member: an engine failure surfaces as a RaldaRixException
				// built from the original, and any other exception passes through unchanged.
				try {
					return obj.GetAcceptData();
				} catch (global::SftpClient.EngineException e) {
					throw new RaldaRixException(e);
				}
			}
		}
		[System.ComponentModel.DefaultValue(0)]
		public Int32 BytesSent {
			get {
				try {
					return obj.GetBytesSent();
				} catch (global::SftpClient.EngineException e) {
					throw new RaldaRixException(e);
				}
			}
		}
		[System.ComponentModel.DefaultValue(false)]
		public Boolean Connected {
			get {
				try {
					return obj.IsConnected();
				} catch (global::SftpClient.EngineException e) {
					throw new RaldaRixException(e);
				}
			}
		}
		[System.ComponentModel.DefaultValue("")]
		public String ConnectionId {
			get {
				try {
					return obj.GetConnectionId();
				} catch (global::SftpClient.EngineException e) {
					throw new RaldaRixException(e);
				}
			}
		}
		/// <summary>
		/// The byte and string forms of the line terminator both read and write the engine's Eol
		/// value, so setting one changes what the other returns.
		/// </summary>
		public Byte[] EolBytes {
			get {
				try {
					return obj.GetEol();
				} catch (global::SftpClient.EngineException e) {
					throw new RaldaRixException(e);
				}
			}
			set {
				try {
					// The array is cloned, so later edits to the caller's array don't reach the
					// engine; null is passed through as null.
					obj.SetEol((byte[])(value==null ? null : ((byte[])value.Clone())));
				} catch (global::SftpClient.EngineException e) {
					throw new RaldaRixException(e);
				}
			}
		}
		public string Eol {
			get {
				try {
					// Decodes with the charset the engine reports at call time, so changing the
					// charset changes how the same stored bytes read back.
					return global::SftpClient.TextDecoder2.GetString(obj.GetEol(), obj.GetCharset());
				} catch (global::SftpClient.EngineException e) {
					throw new RaldaRixException(e);
				}
			}
			set {
				try {
					obj.SetEol(TextDecoder2.GetBytes(value, obj.GetCharset()));
				} catch (global::SftpClient.EngineException e) {
					throw new RaldaRixException(e);
				}
			}
		}

		public void SetEOL(Byte[] EOL, Int32 offset, Int32 length) {
			try {
				// Passes the caller's array and range straight through without the clone the
				// EolBytes setter makes.
				obj.SetEol(EOL, offset, length);
			
			} catch (global::SftpClient.EngineException e) {
				throw new RaldaRixException(e);
			}
		}

		[System.ComponentModel.DefaultValue(0)]
		public Int32 IdleTimeout {
			get {
				try {
					// IdleTimeout is read and written through the engine's PollInterval accessors.
					return obj.GetPollInterval();
				} catch (global::SftpClient.EngineException e) {
					throw new RaldaRixException(e);
				}
			}
			set {
				try {
					obj.SetPollInterval((int)value);
				} catch (global::SftpClient.EngineException e) {
					throw new RaldaRixException(e);
				}
			}
		}
		[System.ComponentModel.DefaultValue("")]
		public String LocalAddress {
			get {
				try {
					return obj.GetLocalHost();
				} catch (global::SftpClient.EngineException e) {
					throw new RaldaRixException(e);
				}
			}
		}
		[System.ComponentModel.DefaultValue(2048)]
		public Int32 MaxLineLength {
			get {
				try {
					return obj.GetMaxLineLength();
				} catch (global::SftpClient.EngineException e) {
					throw new RaldaRixException(e);
				}
			}
			set {
				try {
					obj.SetMaxLineLength((int)value);
				} catch (global::SftpClient.EngineException e) {
					throw new RaldaRixException(e);
				}
			}
		}
		[System.ComponentModel.DefaultValue(false)]
		public Boolean ReadyToSend {
			get {
				try {
					return obj.GetReadyToSend();
				} catch (global::SftpClient.EngineException e) {
					throw new RaldaRixException(e);
				}
			}
		}
		[System.ComponentModel.DefaultValue(0)]
		public Int32 RecordLength {
			get {
				try {
					return obj.GetRecordLength();
				} catch (global::SftpClient.EngineException e) {
					throw new RaldaRixException(e);
				}
			}
		}
		[System.ComponentModel.DefaultValue("")]
		public String RemoteHost {
			get {
				try {
					return obj.GetRemoteHostName();
				} catch (global::SftpClient.EngineException e) {
					throw new RaldaRixException(e);
				}
			}
		}
		[System.ComponentModel.DefaultValue(0)]
		public Int32 RemotePort {
			get {
				try {
					return obj.GetRemotePortNumber();
				} catch (global::SftpClient.EngineException e) {
					throw new RaldaRixException(e);
				}
			}
		}
		[System.ComponentModel.DefaultValue(false)]
		public Boolean SingleLineMode {
			get {
				try {
					return obj.IsSingleLineMode();
				} catch (global::SftpClient.EngineException e) {
					throw new RaldaRixException(e);
				}
			}
			set {
				try {
					obj.SetSingleLineMode((bool)value);
				} catch (global::SftpClient.EngineException e) {
					throw new RaldaRixException(e);
				}
			}
		}
		[System.ComponentModel.DefaultValue(0)]
		public Int32 Timeout {
			get {
				try {
					// Timeout is read and written through the engine's TimeoutUnits accessors; any
					// unit handling happens on the engine side.
					return obj.GetTimeoutUnits();
				} catch (global::SftpClient.EngineException e) {
					throw new RaldaRixException(e);
				}
			}
			set {
				try {
					obj.SetTimeoutUnits((int)value);
				} catch (global::SftpClient.EngineException e) {
					throw new RaldaRixException(e);
				}
			}
		}
		/// <summary>
		/// Byte form of the user data, cloned on set like EolBytes; UserData below reads the same
		/// bytes through the engine charset.
		/// </summary>
		public Byte[] UserDataB {
			get {
				try {
					return obj.GetUserData();
				} catch (global::SftpClient.EngineException e) {
					throw new RaldaRixException(e);
				}
			}
			set {
				try {
					obj.SetUserData((byte[])(value==null ? null : ((byte[])value.Clone())));
				} catch (global::SftpClient.EngineException e) {
					throw new RaldaRixException(e);
				}
			}
		}
		public string UserData {
			get {
				try {
					return global::SftpClient.TextDecoder2.GetString(obj.GetUserData(), obj.GetCharset());
				} catch (global::SftpClient.EngineException e) {
					throw new RaldaRixException(e);
				}
			}
			set {
				try {
					obj.SetUserData(TextDecoder2.GetBytes(value, obj.GetCharset()));
				} catch (global::SftpClient.EngineException e) {
					throw new RaldaRixException(e);
				}
			}
		}

		public void SetUserData(Byte[] userData, Int32 offset, Int32 length) {
			try {
				// Unlike the UserDataB setter, the caller's array goes to the engine without being
				// cloned.
				obj.SetUserData(userData, offset, length);
			
			} catch (global::SftpClient.EngineException e) {
				throw new RaldaRixException(e);
			}
		}


		/// <summary>
		/// After Dispose the engine reference is null, so any later property access throws a
		/// NullReferenceException instead of an RaldaRixException.
		/// </summary>
		public void Dispose() { if (obj != null && obj != null) { ((IDisposable)obj).Dispose(); } obj = null; }
		/// <summary>
		/// Wraps whatever the engine object's own Clone returns, so the depth of the copy is
		/// decided there. This dereferences obj and cannot run after Dispose.
		/// </summary>
		public Object Clone() { return new Connection((INativeConnection)(obj.Clone())); }

	
		/// <summary>
		/// Delegates only when the engine object also implements IPropertyInfoProvider; otherwise
		/// the fallback is an empty array rather than null.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public string[] GetDescriptiveProps() { if(this.obj is IPropertyInfoProvider) { return ((IPropertyInfoProvider)(object)this.obj).GetDescriptiveProps(); } return new string[0]; }
		/// <summary>
		/// Same delegation rule, with false as the fallback.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public bool GetShouldSerialize() { if(this.obj is IPropertyInfoProvider) { return ((IPropertyInfoProvider)(object)this.obj).GetShouldSerialize(); } return false; }
	}
	/// <summary>
	/// Generic dictionary view over a non-generic IDictionary whose values are stored unwrapped;
	/// keys pass through unchanged.
	/// </summary>
	public sealed class ConnectionMap : ICloneable, IDictionary<object, Connection> {
		public void Add(object key, Connection value) { _map.Add(key, UnwrapHelper(value)); }
		public void Add(KeyValuePair<object, Connection> item) { Add(item.Key, item.Value); }
		public bool ContainsKey(object key) { return _map.Contains(key); }
		/// <summary>
		/// Checks only the key and ignores item.Value, so any pair whose key is present counts as
		/// contained.
		/// </summary>
		public bool Contains(KeyValuePair<object, Connection> item) { return _map.Contains(item.Key); }

		public ICollection<object> Keys { get { return new KeyCollection(_map.Keys, true); } }
		/// <summary>
		/// Presence is checked first because IDictionary.Remove returns nothing; the result says
		/// whether the key existed before removal.
		/// </summary>
		public bool Remove(object key) { bool result = ContainsKey(key); _map.Remove(key); return result; }
		/// <summary>
		/// The indexer is read even when the key is missing. The value is then whatever the backing
		/// map returns for a missing key: a Hashtable returns null, which WrapHelper keeps as null.
		/// </summary>
		public bool TryGetValue(object key, out Connection value) { bool result = ContainsKey(key); value = this[key]; return result; }
		/// <summary>
		/// Pairs are written from index onward with Array.SetValue and no capacity check here, so
		/// an array that is too short fails inside SetValue.
		/// </summary>
		public void CopyTo(KeyValuePair<object, Connection>[] array, int index) { foreach (KeyValuePair<object, Connection> item in this) { array.SetValue(item, index++); } }
		public bool Remove(KeyValuePair<object, Connection> item) { bool result = ContainsKey(item.Key); _map.Remove(item.Key); return result; }
		/// <summary>
		/// The generic path yields KeyValuePair items through ConnectionMapEnumerator, while the
		/// public non-generic GetEnumerator below uses MapEnumerator.
		/// </summary>
		IEnumerator<KeyValuePair<object, Connection>> IEnumerable<KeyValuePair<object, Connection>>.GetEnumerator() { return new ConnectionMapEnumerator(_map.GetEnumerator(), new ValueConverter(Wrap)); }

		/// <summary>
		/// A read-only ConnectionList over a copy of the current values. It won't reflect later map
		/// changes and rejects Add, Remove and Clear.
		/// </summary>
		public ICollection<Connection> Values { get { return new ConnectionList(_map.Values, true); } }
		public IEnumerator GetEnumerator() { return new MapEnumerator(_map.GetEnumerator(), new ValueConverter(Wrap)); }

		private IDictionary _map = null;
		internal ConnectionMap(IDictionary map) { _map = map; }
		/// <summary>
		/// An existing Connection is returned as is; an engine object gets a new wrapper, so two
		/// reads of one entry give two different Connection instances.
		/// </summary>
		private static object Wrap(object o) { if (o is Connection) return o; else return new Connection((INativeConnection)o); }
		/// <summary>
		/// An object that is neither an INativeConnection nor a Connection fails the cast with
		/// InvalidCastException.
		/// </summary>
		private static object Unwrap(object o) { if (o is INativeConnection) return o; else return ((Connection)o).Unwrap(); }
		private object WrapHelper(object o) { return (o == null ? null : Wrap(o)); }
		private object UnwrapHelper(object o) { return (o == null ? null : Unwrap(o)); }

		public void Clear() { _map.Clear(); }
		public bool IsReadOnly { get { return _map.IsReadOnly; } }

		/// <summary>
		/// Null stays null in both directions; anything else is stored as its engine object and
		/// returned freshly wrapped.
		/// </summary>
		public Connection this[object key] { get { return (Connection)WrapHelper(_map[key]); } set { _map[key] = UnwrapHelper(value); } }
		public int Count { get { return _map.Count; } }

		/// <summary>
		/// Fills a new Hashtable, cloning each value through Connection.Clone. The keys are added
		/// as the same references, not copied.
		/// </summary>
		public object Clone() { Hashtable map = new Hashtable(); ICollection<object> keys = ((IDictionary<object, Connection>)(this)).Keys; System.Collections.IEnumerator keysEnum = keys.GetEnumerator(); while (keysEnum.MoveNext()) { Object key = keysEnum.Current; map.Add(key, (((IDictionary<object, Connection>)this)[key]).Clone()); } return new ConnectionMap(map); }
	}
	/// <summary>
	/// The constructor copies the given collection into a new ArrayList, so changes never reach the
	/// source collection. When readOnly is set, Add, Remove and Clear throw NotSupportedException,
	/// while reads still work.
	/// </summary>
	public sealed class ConnectionList : ICollection<Connection> {
		private IList m_List = null;
		private bool readOnly = false; //are we readonly, can't add/delete items!
		internal ConnectionList(System.Collections.ICollection list, bool readOnly) { this.m_List = new System.Collections.ArrayList(list); this.readOnly = readOnly; }
		public void Add(Connection value) { if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only."); m_List.Add(UnwrapHelper(value)); }
		/// <summary>
		/// Compares unwrapped engine objects with ArrayList's Equals check, so a different
		/// Connection wrapping an equal engine object still matches.
		/// </summary>
		public bool Contains(Connection value) { return m_List.Contains(UnwrapHelper(value)); }
		/// <summary>
		/// Removes the first matching engine object; the result reports whether one was present
		/// before the call.
		/// </summary>
		public bool Remove(Connection value) { if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only."); bool result = m_List.Contains(UnwrapHelper(value)); m_List.Remove(UnwrapHelper(value)); return result; }
		/// <summary>
		/// Stops quietly once the array is full, so any remaining items are not copied. Items from
		/// this enumerator are already Connections, so WrapHelper returns them unchanged.
		/// </summary>
		public void CopyTo(Connection[] array, int index) { IEnumerator e = (IEnumerator)this.GetEnumerator(); while (e.MoveNext() && index < array.Length) array.SetValue(WrapHelper(((object)((IEnumerator)e).Current)), index++); }
		public IEnumerator<Connection> GetEnumerator() { return new ConnectionEnumerator(m_List.GetEnumerator(), new ValueConverter(Wrap)); }
		private static object Wrap(object o) { if (o is Connection) return o; else return new Connection((INativeConnection)o); }
		private static object Unwrap(object o) { if (o is INativeConnection) return o; else return ((Connection)o).Unwrap(); }
		private object WrapHelper(Object o) { return (o == null ? null : Wrap(o)); }
		private object UnwrapHelper(Object o) { return (o == null ? null : Unwrap(o)); }
		public Int32 Count { get { return m_List.Count; } }
		public void Clear() { if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only."); m_List.Clear(); }
		public Boolean IsReadOnly { get { return readOnly; } }
		/// <summary>
		/// The non-generic path uses WrappingEnumerator with the same Wrap converter.
		/// </summary>
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return new WrappingEnumerator(m_List.GetEnumerator(), new ValueConverter(Wrap)); }
	}

	/// <summary>
	/// Wraps lazily: each read of Current runs the converter, which with the Wrap methods above
	/// builds a new Connection every time.
	/// </summary>
	public class ConnectionEnumerator : IEnumerator<Connection> {
		IEnumerator m_Enumerator = null;
		ValueConverter Wrap;
		internal ConnectionEnumerator(IEnumerator enumerator, ValueConverter wrap) { m_Enumerator = enumerator; Wrap = wrap; }
		protected object WrapHelper(Object o) { return (o == null ? null : Wrap(o)); }
		public Connection Current { get { return (Connection)WrapHelper(m_Enumerator.Current); } }
		Object System.Collections.IEnumerator.Current { get { return WrapHelper(m_Enumerator.Current); } }
		public Boolean MoveNext() { return m_Enumerator.MoveNext(); }
		public void Reset() { m_Enumerator.Reset(); }
		/// <summary>
		/// Only drops the inner enumerator without disposing it; after this, MoveNext, Reset or
		/// Current throw NullReferenceException.
		/// </summary>
		public void Dispose() { m_Enumerator = null; }
	}

	/// <summary>
	/// Expects the inner enumerator to yield DictionaryEntry items, as IDictionary enumerators do,
	/// and wraps only the value.
	/// </summary>
	public class ConnectionMapEnumerator : IEnumerator<KeyValuePair<object, Connection>> {
		IEnumerator m_Enumerator = null;
		ValueConverter Wrap;
		internal ConnectionMapEnumerator(IEnumerator enumerator, ValueConverter wrap) { m_Enumerator = enumerator; Wrap = wrap; }
		protected object WrapHelper(Object o) { return (o == null ? null : Wrap(o)); }
		public KeyValuePair<object, Connection> Current {
			get {
				DictionaryEntry t = (DictionaryEntry)m_Enumerator.Current;
				return new KeyValuePair<object, Connection>(t.Key, (Connection)WrapHelper(t.Value));
			}
		}
		/// <summary>
		/// Through the non-generic interface Current returns only the wrapped value, not a pair, so
		/// the key is not available on that path.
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
