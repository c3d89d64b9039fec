/*
 * Owns a native SecHandle for security credentials and frees it through
 * WinSSL.FreeCredentialsHandle, either on Dispose or from the finalizer when Dispose was never
 * called. It also keeps the settings passed to Configure, so a later request can test them with
 * Matches and reuse the handle.
 */
using nsoftware.Sys.Internal.Public;
using System;

namespace SftpClient
{
	internal sealed class CredentialsHandle : IDisposable
	{
		private int protocols;
		private bool optionA;
		private bool optionB;
		private bool optionC;
		private int level;
		private string storeName;
		private string subjectName;
		private IntPtr certificatePointer;
		private SecHandle handle = null;
		private bool disposed = false;
		public CredentialsHandle(SecHandle value)
		{
			handle = value;
		}
		~CredentialsHandle()
		{
			Release(false);
		}
		public SecHandle GetHandle()
		{
			return handle;
		}
		public void Dispose()
		{
			Release(true);
			GC.SuppressFinalize(this);
		}
		private void Release(bool disposing)
		{
			// Release takes effect only once: disposed is set even when handle was already null,
			// any error from the free call is swallowed so the finalizer cannot throw, and handle
			// is cleared in finally.
			if (!disposed && handle != null)
			{
				try
				{
					WinSSL.FreeCredentialsHandle(handle);
				}
				catch
				{
				}
				finally
				{
					handle = null;
				}
			}
			disposed = true;
		}
		public override bool Equals(object obj)
		{
			if (obj == null || !(obj is CredentialsHandle))
				return false;
			CredentialsHandle other = obj as CredentialsHandle;
			if (handle == null || other.GetHandle() == null)
				return false;
			// Equality needs both sides to hold a handle with the same dwLower and dwUpper, so a
			// released wrapper is unequal even to itself.
			return (handle.dwLower == other.GetHandle().dwLower && handle.dwUpper == other.GetHandle().dwUpper);
		}
		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
		public void Configure(int protocols, bool optionA, bool optionB, bool optionC, int level, string storeName, string subjectName, IntPtr certificatePointer)
		{
			this.protocols = protocols;
			this.optionA = optionA;
			this.optionB = optionB;
			this.optionC = optionC;
			this.level = level;
			this.storeName = storeName;
			this.subjectName = subjectName;
			this.certificatePointer = certificatePointer;
		}
		public bool Matches(int protocols, bool optionA, bool optionB, bool optionC, int level, string storeName, string subjectName, IntPtr certificatePointer)
		{
			// Strings compare by value and null matches only null; the certificate pointer
			// compares by address.
			return this.protocols == protocols && this.optionA == optionA && this.optionB == optionB && this.optionC == optionC && this.level == level && (this.storeName == null && storeName == null || (this.storeName != null && this.storeName.Equals(storeName))) && (this.subjectName == null && subjectName == null || (this.subjectName != null && this.subjectName.Equals(subjectName))) && this.certificatePointer == certificatePointer;
		}
	}
}
