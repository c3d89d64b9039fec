/*
 * Supplies a license for an SSHServer component through the .NET LicenseProvider mechanism. At
 * runtime it first looks for a key saved in the license context; if one is found it builds license
 * data from it and copies it onto the component. Otherwise it reads a key, saves any key it gets
 * into the context, and returns license data built from null.
 */
using System;
using System.ComponentModel;
using System.Text;

namespace nsoftware.@async.RaldaRix {

  internal sealed class SSHServerExtraValues : LicenseProvider {
    public override License GetLicense(
        LicenseContext context,
        Type type,
        object instance,
        bool allowExceptions) {
      SftpClient.LicenseData licfile = null;
      if (context == null) return null;

      if (context.UsageMode == LicenseUsageMode.Runtime) {
        String runtimeKey = null;
        try {
          // A SecurityException leaves runtimeKey null, so control falls through to reading a key
          // instead.
          runtimeKey = context.GetSavedLicenseKey(type, null);
        } catch (System.Security.SecurityException) {}
        if (runtimeKey != null) {
          // The key gets a trailing null character before being encoded with the system default
          // code page.
          licfile = new SftpClient.LicenseData(Encoding.Default.GetBytes(runtimeKey + "\0"));
          // The cast throws unless instance is an SSHServer.
          SSHServer ctrl = (SSHServer) instance;
          ctrl.RuntimeLicense = runtimeKey;
        }
        if (licfile != null) return licfile;
      }

      if (licfile == null) {
        String licensekey = null;
        int size = 0;
        try {
          licensekey = SftpClient.LicenseKeyReader.ReadKey(73, type, ref size);
        } catch (Exception) {
        }
        // Any exception while reading is swallowed, so a failed read only skips saving.
        if (licensekey != null) context.SetSavedLicenseKey(type, licensekey);
      }

      return new SftpClient.LicenseData(null);
    }
  }
}
