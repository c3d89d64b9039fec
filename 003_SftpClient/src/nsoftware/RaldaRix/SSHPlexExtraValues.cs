/*
 * Supplies licenses for SSHPlex components through the .NET LicenseProvider mechanism. At runtime
 * it turns a key saved in the license context into a license and hands that key to the component.
 * Otherwise it fetches a design-time key, saves it into the context and returns an empty license.
 */
using System;
using System.ComponentModel;
using SftpClient;

namespace nsoftware.RaldaRix {
   /// <summary>
   /// Provides the licensing for <see cref="SSHPlex"/>.
   /// </summary>
   internal sealed class SSHPlexExtraValues : LicenseProvider
   {
      #region Internal Methods
      public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
      {
         ComponentLicense lic = null;
         // A null context yields no license, while every later path returns one.
         if (context == null) return null;
         if (context.UsageMode == LicenseUsageMode.Runtime) {
            String licenseKey = null;
            try {
               licenseKey = context.GetSavedLicenseKey(type, null);
            }
            catch (System.Security.SecurityException) {}
            if (licenseKey != null && lic == null) {
               byte[] keyData;
               // The key bytes carry a trailing NUL character and use the system default encoding.
               keyData = System.Text.Encoding.Default.GetBytes(licenseKey + "\0");
               lic = new ComponentLicense(keyData);
               SSHPlex control = (SSHPlex) instance;
               control.RuntimeLicense = licenseKey;
            }
            if (lic != null) return lic;
         }

         /* Use the design-time license if no runtime license was available
          * or obtainable.
          */
         if (lic == null) {
            String licenseKey = null;
            int wrapConf = 0;
            try {
               licenseKey = LicenseHelper.GetDesignTimeLicense(20, type, ref wrapConf);
            }
            catch (Exception) {}

            // A failed design-time lookup leaves the context unchanged, but an empty license is
            // still returned below.
            if (licenseKey != null)
               context.SetSavedLicenseKey(type, licenseKey);
         }
         return new ComponentLicense(null);
      }
      #endregion Internal Methods
   }
}
