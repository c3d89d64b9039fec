/*
 * Supplies the license for an SSHClient control: at runtime it returns license data built from a
 * key saved in the license context, and otherwise it reads a key for the type, saves it into the
 * context and returns license data built from null.
 */
using System;
using System.Text;
using System.ComponentModel;

namespace nsoftware.@async.RaldaRix {

  using SftpClient;

    internal sealed class SSHClientExtraValues : LicenseProvider {

      public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
	      SftpClient.LicenseData lic = null;
	      if (context == null) return null;
	      if (context.UsageMode == LicenseUsageMode.Runtime) {
	        string key = null;

	        try {
	          key = context.GetSavedLicenseKey(type, null);
	        }
	        catch (System.Security.SecurityException) {
            // do nothing we had a permissions issue
          }

          if (key != null) {
	          // The key gets a terminating null character appended before being encoded to bytes.
	          lic = new SftpClient.LicenseData(Encoding.Default.GetBytes(key + "\0"));
	          // The instance must be an SSHClient; any other type throws InvalidCastException
	          // here.
	          SSHClient ctl = (SSHClient)instance;
	          ctl.RuntimeLicense = key;
	        }
	        if (lic != null) {	        	
	          return lic;
          }
	      }

        if (lic == null) {
          string key = null;
          int loc = 0;
          try {
            key = SftpClient.LicenseKeyReader.ReadKey(92, type, ref loc);
          }
          catch (Exception) {
          }
          if (key != null) {
            context.SetSavedLicenseKey(type, key);
          }
	      }
	      return new SftpClient.LicenseData(null);
	    }
  }
}
