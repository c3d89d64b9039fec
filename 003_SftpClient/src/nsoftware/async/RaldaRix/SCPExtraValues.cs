/*
 * Supplies licenses for the SCP component through the .NET LicenseManager. At runtime it reuses
 * the key saved in the context and copies it onto the instance. Otherwise it reads a key, saves it
 * into the context, and returns license data built from null.
 */
namespace nsoftware.@async.RaldaRix {
  using System;
  using System.ComponentModel;

  using SftpClient;

  internal sealed class SCPExtraValues : System.ComponentModel.LicenseProvider {
    internal static byte[] PublicKey;

    public override License GetLicense(LicenseContext context, System.Type type, object instance, bool allowExceptions) {
      LicenseData licFile = null;
      if (context == null) {
        return null;
      }
    
      // Runtime context means the application is running, and the saved license should be used
      if (context.UsageMode == LicenseUsageMode.Runtime) {
        // Load from LicenseManager 
        string licKey = null;
        try {
          licKey = context.GetSavedLicenseKey(type, null);
        } catch (System.Security.SecurityException) {
        }

        if (licKey != null) {
          // The key is encoded with the system default code page after a trailing NUL is appended.
          licFile = new LicenseData(System.Text.Encoding.Default.GetBytes(licKey + '\0'));
          // The instance must be an SCP, or this cast throws.
          SCP c = (SCP) instance;
          c.RuntimeLicense = licKey;
        }

        // If a license is found, return it
        if (licFile != null) return licFile;
      }
    
      if (licFile == null) {
          string licKey_ = null;
          int keyStatus = 0;
    
          try {
              licKey_ = LicenseKeyReader.T(18, type, ref keyStatus);
          } catch (Exception) {
          }
    
          if (licKey_ != null) {
              context.SetSavedLicenseKey(type, licKey_);
          }
      }
    
      return new LicenseData(null);
    } // GetLicense
  }
}
