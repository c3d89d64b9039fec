/*
 * Supplies licenses for the SCP component through the .NET LicenseProvider mechanism.
 */
namespace nsoftware.RaldaRix {
using System;
using System.ComponentModel;

internal sealed class SCPExtraValues : LicenseProvider {
  /// <summary>
  /// Returns null for a null context. At runtime it returns a license built from a saved key.
  /// Otherwise it saves a key from SftpClient.LicenseHelper.f and returns a license with null data.
  /// </summary>
  public override License GetLicense(LicenseContext context, Type type, Object instance, bool allowExceptions) {
    SftpClient.ComponentLicense license = null;
    if (context == null) return null;
    if (context.UsageMode == LicenseUsageMode.Runtime) {
      string key = null;
      try {
        key = context.GetSavedLicenseKey(type, null); } catch (System.Security.SecurityException) {}
      if (key != null) {
        // The key is encoded with Encoding.Default plus a trailing NUL. The instance must be an
        // SCP, or the cast throws.
        license = new SftpClient.ComponentLicense(System.Text.Encoding.Default.GetBytes(key + "\u0000"));
        SCP c = (SCP)instance;
        c.RuntimeLicense = key;
      }
      if (license != null) return license;
    }
    if (license == null) {
      string key = null;
      int ret_code = 0;
      try {
        key = SftpClient.LicenseHelper.f(18, type, ref ret_code);
      } catch (System.Exception) {}
      if (key != null) context.SetSavedLicenseKey(type, key);
    }
    return new SftpClient.ComponentLicense(null);
  }
}

}
