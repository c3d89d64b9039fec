/*
 * Extends SshChannel2 with six plain settings, each held in a field with a getter and a setter and
 * starting as empty or zero. Cloning always throws SshException 702.
 */
namespace SftpClient {
	internal sealed class SshShellChannel : SshChannel2 {
		private string hostName = "";
		private int portNumber = 0;
		private string userName = "";
		private int timeout = 0;
		private string banner = "";
		private int retries = 0;

		internal SshShellChannel(SshSession bd, string be, string bf) : base(bd, be, bf) {
		}

		public override object Clone() {
			throw new SshException(702, "Clone is not supported by SSHRTChannel.");
		}

		/// <summary>
		/// Returns the value stored by SetHostName.
		/// </summary>
		public string GetRemoteChannelId() {
			return hostName;
		}

		public void SetHostName(string bd) {
			hostName = bd;
		}

		/// <summary>
		/// Returns the value stored by SetPortNumber.
		/// </summary>
		public int GetPendingCount() {
			return portNumber;
		}

		public void SetPortNumber(int bd) {
			portNumber = bd;
		}

		public string GetUserName() {
			return userName;
		}

		public void SetUserName(string bd) {
			userName = bd;
		}

		/// <summary>
		/// Returns the value stored by SetTimeout.
		/// </summary>
		public int GetDelimiter() {
			return timeout;
		}

		public void SetTimeout(int bd) {
			timeout = bd;
		}

		public string GetBanner() {
			return banner;
		}

		public void SetBanner(string bd) {
			banner = bd;
		}

		public int GetRetries() {
			return this.retries;
		}

		public void SetRetries(int bd) {
			this.retries = bd;
		}

	}
}
