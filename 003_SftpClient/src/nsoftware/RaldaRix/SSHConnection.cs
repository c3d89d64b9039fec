namespace nsoftware.RaldaRix {
  using System.ComponentModel;

  /// <summary>One client connection of the SFTP server. It wraps the engine's object.</summary>
  [TypeConverter(typeof(ExpandableObjectConverter))]
  public class SSHConnection {
    private readonly global::SftpClient.SshServerConnection obj;
    internal SSHConnection(global::SftpClient.SshServerConnection obj) { this.obj = obj; }
    internal global::SftpClient.SshServerConnection Unwrap() { return obj; }
  }
}
