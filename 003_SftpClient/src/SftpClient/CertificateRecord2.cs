/*
 * Holds the inputs for one certificate and builds two CertificateContext objects from them on
 * first request, caching each. The primary context uses the stored type, data, password and public
 * key. The masked context is built from the public key alone, and every masked getter goes through
 * GetMasked, so whichever is called first creates it.
 */
using System;
using System.Windows.Forms;
using System.Runtime;
using System.Security;
using System.Security.Principal;
using System.ComponentModel.Design;
using System.Drawing.Imaging;
using System.Resources;

namespace SftpClient
{
	internal sealed class CertificateRecord2
	{
		private int certificateType;
		private byte[] data;
		private String password;
		private byte[] publicKey;

		private CertificateContext primary;
		private CertificateContext masked;

		public CertificateRecord2(int _tunnelType, byte[] _data, String _password, byte[] _publicKey)
		{
			certificateType = _tunnelType;
			data = _data;
			password = _password;
			publicKey = _publicKey;
			primary = null;
			masked = null;
		}

		public CertificateContext GetPrimary()
		{
			if (primary == null)
			{
				primary = new CertificateContext(certificateType, data, password, publicKey);
			}
			return primary;
		}

		public CertificateContext GetMasked()
		{
			// Built once with the fixed type 9, the public key in the data position, an empty
			// password and "*" as the last argument; later calls reuse it.
			if (masked == null)
			{
				masked = new CertificateContext(9, publicKey, "", "*");
			}
			return masked;
		}

		public String GetMaskedKey()
		{
			return GetMasked().RK();
		}

		/// <summary>
		/// Returns the same value as GetMaskedKey, since both call RK on the masked context.
		/// </summary>
		public String GetMaskedValue()
		{
			return GetMasked().RK();
		}

		public String GetMaskedLabel()
		{
			return GetMasked().Rl();
		}

		public String GetMaskedData()
		{
			return GetMasked().Sb();
		}
	}
}
