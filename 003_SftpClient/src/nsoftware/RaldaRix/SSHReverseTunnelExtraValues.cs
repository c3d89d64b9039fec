using System;
using System.Text;
using System.ComponentModel;

namespace nsoftware.RaldaRix
{
	/// <summary>
	/// License provider for SSHReverseTunnel. It hands back a saved key at runtime and stores a key
	/// in the license context at design time.
	/// </summary>
	internal sealed class SSHReverseTunnelExtraValues : System.ComponentModel.LicenseProvider
	{
	    /// <summary>
	    /// Returns null only when context is null. Every other path returns a license object, even
	    /// when no key was found.
	    /// </summary>
	    public override System.ComponentModel.License GetLicense(System.ComponentModel.LicenseContext/* context */context, System.Type/* type */type, object/* object */instance, System.Boolean/* allowExceptions */allowExceptions)
	    {
	    	
	    	// Stays null unless a saved key was read at runtime. The later design-time branch
	    	// depends on this.
	    	SftpClient.ProductLicense/* licRT */licRT = null;

	        // In design mode serialize a key into the localized resource.
	        // At runtime pass back the key from the resource.
	        if (context == null)
	            return null;

	        // Reading the saved key is attempted only in runtime mode. Design-time usage goes
	        // straight to storing a key.
	        if (context.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime)
	        {
	            /* At runtime GetSavedLicenseKey may not be permitted and throw a security error. Guard against this. */
	            string/* key */key = null;
	            try
	            {
		            // A null return means no key was saved for this type. Execution then falls
		            // through to the key-storing branch below.
		            key = context.GetSavedLicenseKey(type, null);
	            }
	            // if the code can't access the key because of security, ignore as though runtime license
	            catch (System.Security.SecurityException e)
	            {}
	            
	            if (key != null)
	            {
					// The key is passed as bytes with a trailing NUL terminator, using the
					// platform default encoding.
					licRT = new SftpClient.ProductLicense(System.Text.Encoding.Default.GetBytes(key+"\0"));
					// This cast assumes instance is an SSHReverseTunnel. Any other non-null type
					// throws InvalidCastException here.
					SSHReverseTunnel/* target */target = (SSHReverseTunnel)instance;
					target.RuntimeLicense = key;
	            }

	            if (licRT != null)
	            	return licRT;
	        }

			// This branch runs at design time, and at runtime when no saved key could be read.
			if (licRT == null)
			{
		        string/* key */key = null;
		        int/* pos */pos = 0;
		        try 
		        {
					// Any exception from the lookup leaves key null, so nothing is saved.
					key = SftpClient.LicenseKeyProvider.f(19, type, ref pos);
		        }
		        catch (System.Exception e) {}

				if (key != null)
		        	context.SetSavedLicenseKey(type, key);
		    }
	        
			// The license returned here carries no key bytes.
			return new SftpClient.ProductLicense(null);
	    }
	}
}
