namespace nsoftware.RaldaRix {
	using System.Collections;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using SftpClient;

	/// <summary>An open SSH channel: its id, service (channel type) and record length.</summary>
	public sealed class SSHChannel {
		private readonly SshChannel3 channel;
		internal SSHChannel(SshChannel3 channel) { this.channel = channel; }
		internal SshChannel3 Unwrap() { return channel; }
		public string ChannelId { get { return channel.GetChannelArgs(); } }
		public string Service { get { return channel.GetChannelType(); } }
		public int RecordLength { get { return channel.GetReadThreshold(); } }
	}

	/// <summary>The open channels by id, as they were when the map was read.</summary>
	public sealed class SSHChannelMap : ReadOnlyDictionary<string, SSHChannel> {
		internal SSHChannelMap(IDictionary channels) : base(Wrap(channels)) {}
		private static IDictionary<string, SSHChannel> Wrap(IDictionary channels) {
			Dictionary<string, SSHChannel> map = new Dictionary<string, SSHChannel>();
			lock (channels.SyncRoot) {
				foreach (DictionaryEntry e in channels) map[(string)e.Key] = new SSHChannel((SshChannel3)e.Value);
			}
			return map;
		}
	}

	/// <summary>The open channels of the reverse tunnel, by id.</summary>
	public sealed class SSHRTChannelMap : ReadOnlyDictionary<string, SSHChannel> {
		internal SSHRTChannelMap(IDictionary channels) : base(new SSHChannelMap(channels)) {}
	}

	/// <summary>A running SSHPlex operation: its id and the kind of channel it runs on.</summary>
	public sealed class SSHPlexOperation {
		private readonly string operationId;
		private readonly SSHPlexChannelTypes channelType;
		internal SSHPlexOperation(string operationId, SSHPlexChannelTypes channelType) { this.operationId = operationId; this.channelType = channelType; }
		public string OperationId { get { return operationId; } }
		public SSHPlexChannelTypes ChannelType { get { return channelType; } }
	}

	/// <summary>The running SSHPlex operations by id, as they were when the map was read.</summary>
	public sealed class SSHPlexOperationMap : ReadOnlyDictionary<string, SSHPlexOperation> {
		internal SSHPlexOperationMap(IDictionary operations) : base(Wrap(operations)) {}
		private static IDictionary<string, SSHPlexOperation> Wrap(IDictionary operations) {
			Dictionary<string, SSHPlexOperation> map = new Dictionary<string, SSHPlexOperation>();
			lock (operations.SyncRoot) {
				foreach (DictionaryEntry e in operations) {
					ChannelCore owner = ((CommandEntry)e.Value).Owner;
					SSHPlexChannelTypes type = owner is ExecChannel2 ? SSHPlexChannelTypes.cstSExec
						: owner is ScpCommand ? SSHPlexChannelTypes.cstScp
						: owner is SftpSession4 ? SSHPlexChannelTypes.cstSftp : SSHPlexChannelTypes.cstSShell;
					map[(string)e.Key] = new SSHPlexOperation((string)e.Key, type);
				}
			}
			return map;
		}
	}
}
