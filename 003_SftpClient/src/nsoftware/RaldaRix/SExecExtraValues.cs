using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Design;
using SftpClient;
namespace nsoftware.RaldaRix {
	#region ExtraValues
	/// <summary>
	/// License provider for SExec. At design time it only saves a developer key into the context;
	/// at runtime it prefers a saved runtime key and otherwise falls back to the developer key.
	/// </summary>
	internal sealed class SExecExtraValues : LicenseProvider {

		public override License GetLicense(LicenseContext context, Type type, Object instance, bool allowExceptions) {
			if (context == null) {
				return null;
			}
			// check for design time use
			if (context.UsageMode == LicenseUsageMode.Designtime) {

				// check for existing developer license (and add, if not already there)
				string licenseKey = null;
				int mode = 0;
				try {
					// Any failure here is swallowed so design-time use never throws; a null key
					// simply means nothing gets saved.
					licenseKey = LicenseHelper.GetLicenseKey(83, type, ref mode);
				} catch (Exception) {
				}
				if (licenseKey != null) {
					context.SetSavedLicenseKey(type, licenseKey);
				}
			}
			else {
				string licenseKey = null;

				// first try to get runtime license
				try {
					// A SecurityException is ignored so that the developer-key lookup below still
					// runs.
					licenseKey = context.GetSavedLicenseKey(type, null);
				}
				catch (System.Security.SecurityException) {
				} // when accessing LicFileLicenseProvider if no permission to read .lic file, we'll try again below

				if (licenseKey != null) {
					// The key is passed on as bytes with a trailing NUL terminator added.
					ComponentLicense licObj = new ComponentLicense(System.Text.Encoding.Default.GetBytes(licenseKey + "\0"));
					// This cast assumes the instance being licensed is an SExec; any other type
					// throws InvalidCastException.
					SExec p = (SExec)instance;
					p.RuntimeLicense = licenseKey;
					return licObj;
				}
				
				// check for existing developer license (and add, if not already there)
				licenseKey = null;
				int mode = 0;
				try {
					licenseKey = LicenseHelper.GetLicenseKey(83, type, ref mode);
				}
				catch (Exception) {
				}
				if (licenseKey != null) {
					context.SetSavedLicenseKey(type, licenseKey);
				}
			}
			// return just the standard "nothing"
			return new ComponentLicense(null);
		}
	}
	#endregion // ExtraValues
} // namespace
