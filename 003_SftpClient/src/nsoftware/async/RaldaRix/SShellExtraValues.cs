/*
 * A license provider for SShell. At runtime it builds a license from the key saved in the license
 * context. Otherwise it fetches a key through LicenseKeyReader.T and saves it into the context.
 */
using System;
using System.ComponentModel;
using System.Security;
using System.Text;
using nsoftware.@async.RaldaRix;

namespace nsoftware.@async.RaldaRix {
	internal sealed class SShellExtraValues: LicenseProvider {	
		public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
			global::SftpClient.LicenseData tlic = null;
			
			if (context == null)
				return null;
			
			if (context.UsageMode == LicenseUsageMode.Runtime) {
				String ctx = null;
				try {
					// A SecurityException here is swallowed, leaving ctx null, so the code drops
					// through to the key-reading path.
					ctx = context.GetSavedLicenseKey(type, null);
				} catch (SecurityException) {;}

				if (ctx != null) {
					// The key has a NUL character appended before encoding, so the byte array ends
					// in a zero byte.
					tlic = new global::SftpClient.LicenseData(System.Text.Encoding.Default.GetBytes(ctx + "\0"));
					// This cast throws if instance is not an SShell.
					SShell target = (SShell) instance;
					target.RuntimeLicense = ctx;				
				}
				
				if (tlic != null)
					return tlic;	
			}
			
			if (tlic == null) {
				String key = null;
				int size = 0;
				try {
					// Any exception is swallowed and key stays null, so nothing is saved.
					key = global::SftpClient.LicenseKeyReader.T(63, type, ref size);
				} catch (Exception) {;}

				if (key != null)
					context.SetSavedLicenseKey(type, key);
			}

			// Reached at design time or when no saved key exists, and returns LicenseData built
			// from null.
			return new global::SftpClient.LicenseData(null);			
		}
	}
}
