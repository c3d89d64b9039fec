namespace nsoftware.RaldaRix {
  using System.ComponentModel;

  /// <summary>The firewall (proxy) settings of a connection. It wraps the engine's object.</summary>
  [TypeConverter(typeof(ExpandableObjectConverter))]
  public class Firewall {
    private readonly global::SftpClient.FirewallSettings2 obj;
    internal Firewall(global::SftpClient.FirewallSettings2 obj) { this.obj = obj; }
    internal global::SftpClient.FirewallSettings2 Unwrap() { return obj; }
  }
}
