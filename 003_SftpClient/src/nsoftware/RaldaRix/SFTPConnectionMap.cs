namespace nsoftware.RaldaRix {
	using System.Collections;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using SftpClient;

	/// <summary>The SFTP server's client connections by connection id, as they were when the map was read.</summary>
	public sealed class SFTPConnectionMap : ReadOnlyDictionary<string, SSHConnection> {
		internal SFTPConnectionMap(IDictionary connections) : base(Wrap(connections)) {}
		private static IDictionary<string, SSHConnection> Wrap(IDictionary connections) {
			Dictionary<string, SSHConnection> map = new Dictionary<string, SSHConnection>();
			lock (connections.SyncRoot) {
				foreach (DictionaryEntry e in connections) map[(string)e.Key] = new SSHConnection((SshServerConnection)e.Value);
			}
			return map;
		}
	}
}
