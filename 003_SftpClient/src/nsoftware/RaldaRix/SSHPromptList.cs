namespace nsoftware.RaldaRix {
	using System.Collections;
	using System.Collections.Generic;
	using SftpClient;

	/// <summary>One keyboard-interactive prompt: its text and whether the client echoes the answer.</summary>
	public sealed class SSHPrompt {
		private string prompt;
		private bool echo;
		public SSHPrompt() : this("", false) {}
		/// <summary>
		/// A null prompt text is stored as an empty string, so Prompt never returns null.
		/// </summary>
		public SSHPrompt(string prompt, bool echo) { this.prompt = prompt ?? ""; this.echo = echo; }
		public string Prompt { get { return prompt; } set { prompt = value ?? ""; } }
		public bool Echo { get { return echo; } set { echo = value; } }
	}

	/// <summary>
	/// The engine's prompt list (PermissionEntry items) seen as SSHPrompt objects; unless read-only,
	/// what is added or removed here changes the engine's list.
	/// </summary>
	public sealed class SSHPromptList : ICollection<SSHPrompt> {
		private readonly IList list;
		private readonly bool readOnly;
		internal SSHPromptList(IList list, bool readOnly) { this.list = list; this.readOnly = readOnly; }
		private void CheckWritable() { if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only."); }
		private int IndexOf(SSHPrompt value) {
			for (int i = 0; i < list.Count; i++) {
				// Each item is cast to PermissionEntry. Any other item type in the engine list
				// throws InvalidCastException.
				PermissionEntry entry = (PermissionEntry)list[i];
				// Prompts match by value: the first entry with the same text and echo flag wins. A
				// null value never matches, so Contains(null) is false and Remove(null) removes
				// nothing.
				if (value != null && entry.GetPrompt() == value.Prompt && entry.GetEcho() == value.Echo) return i;
			}
			return -1;
		}
		/// <summary>
		/// A new entry is built from the prompt's current text and echo flag. Later edits to that
		/// SSHPrompt do not reach the list.
		/// </summary>
		public void Add(SSHPrompt value) { CheckWritable(); list.Add(new PermissionEntry(value.Prompt, value.Echo)); }
		public bool Contains(SSHPrompt value) { return IndexOf(value) >= 0; }
		public bool Remove(SSHPrompt value) { CheckWritable(); int i = IndexOf(value); if (i >= 0) list.RemoveAt(i); return i >= 0; }
		public void Clear() { CheckWritable(); list.Clear(); }
		/// <summary>
		/// Copying stops once the array is full. Prompts beyond that point are not written.
		/// </summary>
		public void CopyTo(SSHPrompt[] array, int index) { foreach (SSHPrompt p in this) { if (index >= array.Length) break; array[index++] = p; } }
		public int Count { get { return list.Count; } }
		public bool IsReadOnly { get { return readOnly; } }
		public IEnumerator<SSHPrompt> GetEnumerator() {
			// Each pass yields new SSHPrompt copies. Setting Prompt or Echo on them leaves the
			// engine list unchanged.
			foreach (PermissionEntry entry in list) yield return new SSHPrompt(entry.GetPrompt(), entry.GetEcho());
		}
		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}
}
