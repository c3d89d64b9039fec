/*
 * Makes the current thread run as another Windows account. ImpersonateUser logs on through
 * LogonUser and impersonates the returned token, while RevertImpersonation undoes the
 * impersonation and closes the token. Each new logon first reverts the previous one, so at most
 * one token is held, and the finalizer reverts if the caller did not.
 */
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Runtime;
using System;
namespace SftpClient
{
	internal sealed class UserAccountService
	{
		[DllImport("kernel32.dll", CharSet = CharSet.Auto)]
		internal extern static bool CloseHandle(IntPtr p0);

		[DllImport("advapi32.dll", SetLastError = true)]
		public static extern bool LogonUser(String p0, String p1, String p2, int p3, int p4, out IntPtr p5);

		~UserAccountService()
		{
			RevertImpersonation();
		}

		internal void ImpersonateUser(String _username, String _password)
		{
			RevertImpersonation();
			String text = "";
			// A name such as "HOST\svc" is split at the first backslash into domain "HOST" and
			// user "svc"; with no backslash the domain stays empty.
			int num = _username.IndexOf("\\");
			if (num > -1)
			{
				text = _username.Substring(0, num);
				_username = _username.Substring(num + 1);
			}
			LogonUser(_username, text, _password, 3, 0, out tokenHandle);
			// Failure is detected by a zero token handle, not by the boolean LogonUser returns.
			if (tokenHandle == IntPtr.Zero)
			{
				throw new nsoftware.Sys.Internal.Public.CSystemException();
			}
			impersonationContext = WindowsIdentity.Impersonate(tokenHandle);
		}

		internal void RevertImpersonation()
		{
			if (impersonationContext != null)
			{
				impersonationContext.Undo();
			}
			impersonationContext = null;
			if (tokenHandle != IntPtr.Zero)
			{
				CloseHandle(tokenHandle);
			}
			tokenHandle = IntPtr.Zero;
		}

		private IntPtr tokenHandle = IntPtr.Zero;

		private WindowsImpersonationContext impersonationContext;
	}
}
