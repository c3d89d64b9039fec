/*
 * Adds nothing to its base; the constructor only forwards both arguments.
 */
namespace SftpClient {
	internal sealed class SshClientHandler : SshServerBase {

		public SshClientHandler(object bd, object be)
			: base(bd, be) {
		}
	}
}
