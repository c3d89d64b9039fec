using System;
using System.ComponentModel;
using System.Text;
using SftpClient;

namespace nsoftware.RaldaRix {
  /// <summary>
  /// License provider for SSHTunnel, as for the other components: at run time a saved key becomes
  /// the component's RuntimeLicense; otherwise the licence layer is asked for a key (it has none),
  /// and the key check the component runs before its work refuses whatever it holds.
  /// </summary>
  internal sealed class SSHTunnelExtraValues : LicenseProvider {
    public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
      if (context == null) return null;
      string key = null;
      if (context.UsageMode == LicenseUsageMode.Runtime) {
        try {
          key = context.GetSavedLicenseKey(type, null);
        } catch (System.Security.SecurityException) {
        }
        if (key != null) {
          ((SSHTunnel)instance).RuntimeLicense = key;
          return new ComponentLicense(Encoding.Default.GetBytes(key + "\0"));
        }
      }
      int status = 0;
      try {
        key = LicenseHelper.GetLicenseKey(81, type, ref status);
      } catch (Exception) {
      }
      if (key != null && context.UsageMode == LicenseUsageMode.Designtime) context.SetSavedLicenseKey(type, key);
      return new ComponentLicense(key == null ? null : Encoding.Default.GetBytes(key + "\0"));
    }
  }
}
