namespace nsoftware.RaldaRix {
  using System.ComponentModel;

  /// <summary>A certificate (with its key when the store holds one), as the components hand it out and take it in. It wraps the engine's object.</summary>
  [TypeConverter(typeof(ExpandableObjectConverter))]
  public class Certificate {
    private readonly global::SftpClient.NativeCertificate obj;
    internal Certificate(global::SftpClient.NativeCertificate obj) { this.obj = obj; }
    internal global::SftpClient.NativeCertificate Unwrap() { return obj; }
  }
}
