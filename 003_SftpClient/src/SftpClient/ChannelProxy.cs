/*
 * Routes a buffered sender's output into an SSH channel, gated by a policy. The constructor
 * attaches both and sets a zero timeout override. Sends and enable changes stop once the channel
 * has sent close, and draining runs only off the server side while IsActive holds.
 */
using System;
using System.Threading.Tasks;

namespace SftpClient {
	internal sealed class ChannelProxy : BufferedSender {
		private SshChannel2 channel = null;
		private ChannelPolicy policy = null;

		public ChannelProxy(object bd, object be, SshChannel2 bf, ChannelPolicy bg) : base(bd, be) {
			Attach(bf, bg);
			SetTimeoutOverride(0);
		}

		public void Attach(SshChannel2 bd, ChannelPolicy be) {
			this.channel = bd;
			policy = be;
		}

		public SshChannel2 IsOutgoingEmpty() {
			return this.channel;
		}

		/// <summary>
		/// True only when a policy is set, reports auth complete and does not report key exchange
		/// done.
		/// </summary>
		protected internal bool IsActive() {
			return policy != null && policy.IsAuthComplete() && !policy.IsKeyExchangeDone();
		}

		protected internal async override Task NotifyWindowAsync(bool bd) {
			if (channel != null && !channel.IsCloseSent() && channel.IsEnabled() != bd) {
				await channel.SetEnabledAsync(bd);
			}
		}

		protected internal async override Task DrainPendingAsync() {
			if (policy == null || !policy.IsServerSide()) {
				if (channel != null && !channel.IsCloseSent() && IsActive()) {
					await base.DrainPendingAsync();
				}
			}
		}

		protected internal async override Task SendPayloadAsync(byte[] bd) {
			if (channel != null && !channel.IsCloseSent()) {
				await channel.WriteBufferAsync(bd);
			}
		}

		public async override Task SendErrorAsync(int bd, string be) {
			await base.SendErrorAsync(bd, be);
			// Code zero is not forwarded; other codes reach the policy, after the base handling,
			// only when not connected.
			if (bd != 0) {
				if (!IsConnected() && policy != null) {
					policy.OnError(bd, be);
				}
			}
		}
	}
}
