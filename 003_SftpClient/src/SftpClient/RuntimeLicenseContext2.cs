using System.ComponentModel;

namespace SftpClient {
  /// <summary>
  /// The context a component validates under when it is created at run time (no designer): it
  /// reports run-time usage and holds no saved keys.
  /// </summary>
  internal sealed class RuntimeLicenseContext2 : LicenseContext {
    public override LicenseUsageMode UsageMode {
      get { return LicenseUsageMode.Runtime; }
    }
  }
}
