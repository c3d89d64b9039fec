namespace nsoftware.RaldaRix {
  using System.ComponentModel;

  /// <summary>The attributes of a remote file or directory. It wraps the engine's object.</summary>
  [TypeConverter(typeof(ExpandableObjectConverter))]
  public class SFTPFileAttributes {
    private readonly global::SftpClient.SftpAttributes obj;
    internal SFTPFileAttributes(global::SftpClient.SftpAttributes obj) { this.obj = obj; }
    internal global::SftpClient.SftpAttributes Unwrap() { return obj; }
  }
}
