using System;
using System.ComponentModel;
using System.Security;
using System.Text;
using nsoftware.RaldaRix;

namespace nsoftware.RaldaRix {
// **********************************************************************
// This class is used to provide specific license provider functionality
internal sealed class SSHServerExtraValues : LicenseProvider
{
    public override System.ComponentModel.License GetLicense(System.ComponentModel.LicenseContext context, Type type, object instance, bool allowExceptions) {
      
        SftpClient.ProductLicense theLicense = null;

        // A null context returns null without throwing, whatever allowExceptions says.
        if (context == null)
            return null;

        if (context.UsageMode == LicenseUsageMode.Runtime)
        {
            string licenseKey = null;

            try 
            {
                // A SecurityException here counts the same as having no saved key.
                licenseKey = context.GetSavedLicenseKey(type, null);
            }
            catch (SecurityException )
            {
                licenseKey = null;
            }
            if (licenseKey != null)
            {
              // The key goes in as bytes in the system default code page, with a trailing '\0'
              // added, so the bytes end in a zero.
              theLicense = new SftpClient.ProductLicense(System.Text.Encoding.Default.GetBytes(licenseKey + '\0'));

              // store the unlock key on the component
              SSHServer myComp = (SSHServer) instance;
              // This cast assumes instance is an SSHServer; any other object type throws
              // InvalidCastException here.
              myComp.RuntimeLicense = licenseKey;                   

            }

            if (theLicense != null)
                return theLicense;
        }

        // if we are here then there is no runtime key        
        // check for design time key  specific to this component 
        if (theLicense == null)
        {
            string licenseKey = null;
            int status = 0;

            try
            {
                // Any exception from this lookup is swallowed, so licenseKey stays null and
                // nothing is saved into the context.
                licenseKey = SftpClient.LicenseKeyProvider.f(73, type, ref status);
            }
            catch (Exception)
            {
            }

            if (licenseKey != null)
                context.SetSavedLicenseKey(type, licenseKey);
        }
      
        // Reached whenever no runtime key was found, even after a design-time key was saved; it
        // returns a licence built from null rather than returning null.
        return new SftpClient.ProductLicense(null);
    }
}


}
