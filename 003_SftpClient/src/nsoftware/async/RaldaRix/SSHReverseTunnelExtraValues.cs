/*
 * Supplies licenses for SSHReverseTunnel through the .NET license framework. At runtime, a key
 * already saved in the context is wrapped in LicenseData, copied into the control's RuntimeLicense
 * and returned. Otherwise a key is read through LicenseKeyReader, saved into the context when
 * found, and an empty LicenseData is returned.
 */
using System;
using System.Text;
using System.ComponentModel;
using SftpClient;

namespace nsoftware.@async.RaldaRix {
	internal sealed class SSHReverseTunnelExtraValues : LicenseProvider {

		public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
			LicenseData obj = null;
			if (context == null) return null;

			if(context.UsageMode == LicenseUsageMode.Runtime) {
				String value = null;
				try { value = context.GetSavedLicenseKey(type, null); }
				catch (System.Security.SecurityException) { }
				if (value != null){
					// The appended NUL gives LicenseData the key as zero-terminated bytes in the
					// default encoding.
					obj = new LicenseData(Encoding.Default.GetBytes(value + "\x00"));
					SSHReverseTunnel control = (SSHReverseTunnel) instance;
					control.RuntimeLicense = value;
				}
				if (obj != null) return obj;
			}

			if (obj == null) {
				String key = null;
				int licenseStatus = 0;
				try { key = LicenseKeyReader.T(19, type, ref licenseStatus); }
				catch (Exception) { }
				if (key != null) context.SetSavedLicenseKey(type, key);
			}
			return new LicenseData(null);
		}
	}
}
