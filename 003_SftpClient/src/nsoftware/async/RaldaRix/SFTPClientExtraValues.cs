/*
 * Supplies license data to the .NET component licensing system: at runtime an embedded saved key
 * becomes the license and is copied onto the component, and otherwise a key is read and stored in
 * the context, returning license data built from null.
 */
using System;
using System.ComponentModel;

namespace nsoftware.async.RaldaRix {
internal sealed class SFTPClientExtraValues : LicenseProvider {
	public override License GetLicense(LicenseContext context,Type type, object instance, bool allowExceptions)
	{
		SftpClient.LicenseData license = null;

		if (context == null) return null;

		//runtime: get embedded key, if set
		if(context.UsageMode == LicenseUsageMode.Runtime) {
			string key = null;

			try {
				key = context.GetSavedLicenseKey(type, null);
			} catch (System.Security.SecurityException) {}

			if(key != null) {
				// The key gets a trailing zero byte before encoding, and instance must be an
				// SFTPClient or the cast fails.
				license = new SftpClient.LicenseData(System.Text.Encoding.Default.GetBytes(key + "\0"));
				SFTPClient ctl = (SFTPClient)instance;
				ctl.RuntimeLicense = key;
			}

			if(license != null) return license;
		}

		//design-time: get stored key
		if(license == null) {
			string getkey = null; int checksum = 0;

			try {
				getkey = SftpClient.LicenseKeyReader.T(17, type, ref checksum);
			} catch (Exception) {}

			if(getkey != null) context.SetSavedLicenseKey(type, getkey);
		}

		return new SftpClient.LicenseData(null);
	}
}
}
