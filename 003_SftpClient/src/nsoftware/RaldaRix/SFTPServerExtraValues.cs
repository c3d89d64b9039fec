/*
 * Supplies licenses for the SFTPServer component through the .NET LicenseProvider mechanism. At
 * runtime a saved key, if found, becomes the license and is also assigned to the component;
 * otherwise a key from LicenseHelper is saved into the context.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;
using SftpClient;

namespace nsoftware.RaldaRix {
   /// <summary>
   /// Not meant to be instantiated by user code, used with RaldaRix classes.
   /// </summary>
   internal sealed class SFTPServerExtraValues : LicenseProvider {
      public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
         ComponentLicense license = null;
         if (context == null) return null;

         if (context.UsageMode == LicenseUsageMode.Runtime) {
            String key = null;
            try {
               key = context.GetSavedLicenseKey(type, null);
            }
            catch(System.Security.SecurityException) {};

            if (key != null) {
               // The key gets a trailing NUL before being encoded with the default encoding.
               license = new ComponentLicense(Encoding.Default.GetBytes(key + "\0"));
               // The cast throws if instance is not an SFTPServer.
               SFTPServer c = ((SFTPServer)instance);
               c.RuntimeLicense = key;
            }

            if (license != null) return license;
         }

         if (license == null) {
            string key = null;
            int l = 0;
            try {
               key = LicenseHelper.f(74, type, ref l);
            }
            catch(Exception) {
            }
            // LicenseHelper failures are swallowed, so nothing is saved then.
            if (key != null) context.SetSavedLicenseKey(type, key);
         }

         // This license carries no key bytes, whether or not a key was saved.
         return new ComponentLicense(null);
      }
   }
}
