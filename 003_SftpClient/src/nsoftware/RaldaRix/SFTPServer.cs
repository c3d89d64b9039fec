/*
 * Wraps an SFTP server engine (obj) in a designer-friendly Component. The constructor builds the
 * engine around a shared lock object, applies default settings and validates a license. Properties
 * and action methods then forward to the engine and rethrow its EngineException as
 * RaldaRixException. Each Fire method copies plain values and one-element arrays into an
 * event-args object, runs the matching event directly or through the InvokeThrough
 * SynchronizationContext, and copies the handler's edits back into the arrays. Handler exceptions
 * are wrapped and passed to obj.I instead of escaping, and outside FireError they are also
 * reported through OnError.
 */
using System;
using System.IO;
using System.Drawing.Design;
using System.Security.Permissions;
using System.ComponentModel;
using System.Threading;

namespace nsoftware.RaldaRix
{
	/// <summary>
	///   Represents a Secure File Transfer Protocol (SFTP) server instance.
	/// </summary>
	[DefaultEvent("OnSSHUserAuthRequest")]
	[LicenseProvider(typeof(nsoftware.RaldaRix.SFTPServerExtraValues))]
	public class SFTPServer : Component, SftpClient.IFileOps
	{
		/// <summary>
		/// The wrapped engine. Most properties and every action method forward to it, and each Fire
		/// method reads the args' Charset from it. It is created in the constructor and disposed in
		/// MyDispose.
		/// </summary>
		private SftpClient.SftpServer obj;
		/// <summary>
		/// The lock object is handed to the engine's constructor. InvokeEvent also locks it while
		/// it waits for a posted handler, so both sides share one monitor.
		/// </summary>
		private object syncObj;
		/// <summary>
		/// Runtime license key. It comes from the constructor argument or the RuntimeLicense
		/// property, and is passed to RTKCheck and the LicenseHelper calls in Config. Null means no
		/// key has been supplied.
		/// </summary>
		private string rtk;

		/// <summary>
		/// Static, so every instance uses the same key object. The constructor passes it to
		/// LicenseManager.LockContext and UnlockContext around its temporary context swap.
		/// </summary>
		static readonly object licenseManagerLock = new object();

		/// <summary>
		/// Holds the License returned by LicenseManager.Validate in the constructor's last branch.
		/// It stays null in the other two branches, and MyDispose disposes and clears it.
		/// </summary>
		private License license;

		/// <summary>
		/// Returns httpCtx when it is set, otherwise GetHttpContextBase's result, and null if
		/// either throws. The constructor takes the runtime license-context branch only when this
		/// is non-null.
		/// </summary>
		private object GetHttpContext()
		{
			try
			{
				return httpCtx ?? GetHttpContextBase();
			}
			catch 
			{
				return null;
			}
		}

		/// <summary>
		/// Static and starts null. While it stays null, GetHttpContext falls through to
		/// GetHttpContextBase.
		/// </summary>
		private static System.Object httpCtx = null;
		
		/// <summary>
		/// Returns null as written, so with httpCtx unset GetHttpContext yields null.
		/// </summary>
		private object GetHttpContextBase()
		{
			return null;
		}

		/// <summary>Create an SFTPServer.</summary>
		public SFTPServer() : this(null, null) 
		{}

		/// <summary>Create an SFTPServer.</summary>
		public SFTPServer(string rtk) : this(null, rtk)
		{}

		/// <summary>Create an SFTPServer.</summary>
		public SFTPServer(IContainer container) : this(container, null)
		{}
		/// <summary>
		/// Set once RTKCheck's call to LicenseHelper.y has returned without throwing. This limits
		/// that call to one successful run per instance.
		/// </summary>
		bool rtk_pass;
		/// <summary>Create an SFTPServer.</summary>
		public SFTPServer(IContainer container, string rtk)
		{
			// A component added to a container is disposed when the container is disposed, so
			// Dispose below then runs without user code calling it.
			if(container != null)
				container.Add(this);
			
			// Engine construction and all defaults sit in one try, and an EngineException is
			// swallowed. If one default call throws, the defaults after it are skipped and
			// construction still goes on to licensing.
			try
			{
				// Must exist before the engine is built, because the engine receives it and
				// InvokeEvent locks the same object.
				syncObj = new object();
				// The engine is given this component, so it keeps a reference back to the wrapper.
				obj = new SftpClient.SftpServer(this, syncObj);

((SftpClient.ICharsetProvider)obj).D("RaldaRix");
((SftpClient.ICharsetProvider)obj).o("9045");
// The values set here equal the DefaultValue attributes on DefaultAuthMethods, DefaultTimeout,
// KeyboardInteractiveMessage, LocalPort, RootDirectory and the two SSH algorithm properties. The
// designer therefore treats an unchanged property as matching the engine's real starting state and
// leaves it out of generated code.
obj.SetAuthMethods("password,publickey");
obj.SetDefaultTimeout(60);
obj.SetKeyboardInteractiveMessage("");
obj.SetLocalPort(22);
obj.SetRootDirectory("");
obj.SetSshCompressionAlgorithms("none,zlib");
obj.SetSshEncryptionAlgorithms("aes256-ctr,aes192-ctr,aes128-ctr,3des-ctr,arcfour256,arcfour128,arcfour,aes256-gcm@openssh.com,aes128-gcm@openssh.com,chacha20-poly1305@openssh.com");
			}
			catch (SftpClient.EngineException)
			{
			}
// First license path: an explicit key is stored and RTKCheck runs at once, so the check happens in
// the constructor. Later method calls skip it once it has passed.
if (rtk != null) {
	this.rtk = rtk;
	RTKCheck();
} else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
	// Second path, taken at runtime when GetHttpContext returns non-null.
	// LicenseManager.CurrentContext is process-wide, so the swap-validate-restore sequence is
	// serialized by locking the LicenseManager type.
	lock (typeof(LicenseManager)) {
		// Saved so the finally block can put back the host's context whether validation succeeds
		// or throws.
		LicenseContext old = LicenseManager.CurrentContext;
		try {
			// Validation runs under RuntimeLicenseContext2 instead of whatever context the host
			// had installed.
			LicenseManager.CurrentContext = new SftpClient.RuntimeLicenseContext2();
			// LockContext stops other code from replacing CurrentContext until UnlockContext is
			// called with the same static key.
			LicenseManager.LockContext(licenseManagerLock);
			// The returned license is not stored, and the empty catch swallows any failure. This
			// branch therefore never fails construction and leaves the license field null.
			LicenseManager.Validate(typeof (SFTPServer), this);
		} catch (Exception) {
		} finally {
			// Unlock must come before the restore, because setting CurrentContext while the
			// context is locked throws InvalidOperationException.
			LicenseManager.UnlockContext(licenseManagerLock);
			LicenseManager.CurrentContext = old;
		}
	}
} else {
	// Default path: LicenseManager.Validate throws LicenseException when no valid license is
	// found, which fails the constructor. A successful License is kept so MyDispose can release
	// it.
	license = LicenseManager.Validate(typeof (SFTPServer), this);
}

}

		/// <summary>
		/// Effectively read-only. The getter returns a fixed string and the empty setter discards
		/// whatever the designer assigns.
		/// </summary>
		[Description("Information about the component. Click to visit the product web page.")]
		[Editor(typeof(AboutSFTPServerTypeEditor), typeof(UITypeEditor))]
		[DefaultValue("RaldaRix 2024 - www.nsoftware.com")]
		[ParenthesizePropertyName(true)]
		public string About
		{
			get { return "RaldaRix 2024 [Build 9045]"; }
			set {}
		}

		[Category("SFTPServer")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		[Description("Runtime license key (derived automatically from the development license).")]
		[DefaultValue("")]
		public string RuntimeLicense
		{
			get
			{
				// A non-empty key already held is returned as is, without asking LicenseHelper
				// again.
				if (rtk != null && rtk.Length > 0)
					return rtk;
				// Otherwise LicenseHelper.f is asked for a key. The code value it fills by
				// reference is not used here, and an exception leaves rtk as it was.
				try
				{
					int code = 0;
					rtk = SftpClient.LicenseHelper.f(74, typeof(SFTPServer), ref code);
				}
				catch (Exception)
				{
				}
				// Never returns null; with no key found the result is the empty string.
				return rtk ?? "";
			}
			set
			{
				// Null and empty assignments are ignored, so neither one can clear a stored key.
				if (value != null && value.Length > 0)
					rtk = value;
				// "-" clears the key. It first passes the non-empty test and is stored, then is
				// replaced by null. For example, setting "-" after "abc" leaves rtk null, so the
				// next get asks LicenseHelper.f again.
				if (value == "-")
					rtk = null;
			}
		}

		/// <summary>
		/// Calls LicenseHelper.y with the current key the first time it runs on an instance.
		/// rtk_pass is set only after that call returns, so if it throws the flag stays false and
		/// the next call repeats the check.
		/// </summary>
		private void RTKCheck()
		{
			if (!rtk_pass)
			{
				SftpClient.LicenseHelper.y(74, typeof(SFTPServer), rtk);
				rtk_pass = true;
			}
		}

		/// <summary>
		/// Disposes the held License and nulls it, so a second Dispose does not dispose it twice,
		/// then disposes the engine.
		/// </summary>
		private void MyDispose()
		{
			if (license != null) 
			{
				license.Dispose();
				license = null;
			}
			if (obj != null) obj.Dispose();
		}

		/// <summary>Clean up resources.</summary>
		protected override void Dispose(bool disposing)
		{
			// The finally ensures Component's own disposal, which removes the component from its
			// container and raises Disposed, runs even if MyDispose throws.
			try
			{
				MyDispose();
			}
			finally
			{
				base.Dispose(disposing);
			}
		}
		
#region Events

		/// <summary>
		///   Fired immediately after a connection completes (or fails).
		/// </summary>
		[Description("Fired immediately after a connection completes (or fails).")]
		public event OnConnectedHandler OnConnected;
		/// <summary>
		/// Every event follows the same shape: a delegate taking the sender and a typed args
		/// object, raised only through its Fire method.
		/// </summary>
		public delegate void OnConnectedHandler(object sender, SFTPServerConnectedEventArgs e);

		/// <summary>
		/// The Fire methods are public but hidden from editor listings. Their array parameters are
		/// one-element in/out slots: element 0 seeds the args, and after the handler runs the args'
		/// value is written back so the caller sees the handler's choice.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireConnected(string connectionId, int statusCode, string description, int[] certStoreType, string[] certStore, string[] certPassword, string[] certSubject)
		{
			// With no subscriber nothing runs and the arrays keep the caller's values, which then
			// stand as the outcome.
			if (OnConnected != null)
			{
				SFTPServerConnectedEventArgs args = new SFTPServerConnectedEventArgs();
				// Charset is taken from the engine for every args object before the event-specific
				// fields are filled.
				args.Charset = obj.D();
				args._ConnectionId = connectionId;
				args._StatusCode = statusCode;
				args._Description = description;
				// Only element 0 of each certificate array is read. Each array must be non-null
				// and have at least one element, or this line throws.
				args._CertStoreType = certStoreType[0];
				args._CertStore = certStore[0];
				args._CertPassword = certPassword[0];
				args._CertSubject = certSubject[0];
				try
				{
					// The handler is posted to InvokeThrough only when one is set and the current
					// thread is not already running under it. Posting to the current thread's own
					// context and then waiting could keep the posted call from ever running, so
					// the direct call covers that case.
					if (invoker != null && invoker != SynchronizationContext.Current)
						InvokeEvent(OnConnected, args);
					else
						OnConnected(this, args);
				}
				catch (Exception ex)
				{
					// Handler failures are not rethrown. They are wrapped with error code -1 and a
					// message naming the event, reported through OnError, then passed to obj.I.
					SftpClient.EngineException ce = new SftpClient.EngineException(ex, -1, "An unhandled error occurred in the Connected event handler: " + ex.Message);
					ReportEventError(ce);
					obj.I(ce);
				}
				// The write-back runs after the try/catch, so certificate values a handler set
				// before throwing still reach the caller.
				certStoreType[0] = args._CertStoreType;
				certStore[0] = args._CertStore;
				certPassword[0] = args._CertPassword;
				certSubject[0] = args._CertSubject;
			}
		}

		/// <summary>
		///   This event is fired when a request for connection comes from a remote host.
		/// </summary>
		[Description("This event is fired when a request for connection comes from a remote host.")]
		public event OnConnectionRequestHandler OnConnectionRequest;
		public delegate void OnConnectionRequestHandler(object sender, SFTPServerConnectionRequestEventArgs e);

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireConnectionRequest(string address, int port, bool[] accept)
		{
			if (OnConnectionRequest != null)
			{
				SFTPServerConnectionRequestEventArgs args = new SFTPServerConnectionRequestEventArgs();
				args.Charset = obj.D();
				args._Address = address;
				args._Port = port;
				// accept[0] seeds Accept, so the caller's starting value stands as the answer when
				// the handler leaves Accept alone.
				args._Accept = accept[0];
				try
				{
					if (invoker != null && invoker != SynchronizationContext.Current)
						InvokeEvent(OnConnectionRequest, args);
					else
						OnConnectionRequest(this, args);
				}
				catch (Exception ex)
				{
					SftpClient.EngineException ce = new SftpClient.EngineException(ex, -1, "An unhandled error occurred in the ConnectionRequest event handler: " + ex.Message);
					ReportEventError(ce);
					obj.I(ce);
				}
				// Accept is the only value this event returns.
				accept[0] = args._Accept;
			}
		}

		/// <summary>
		///   Fired when a client wants to create a new directory.
		/// </summary>
		[Description("Fired when a client wants to create a new directory.")]
		public event OnDirCreateHandler OnDirCreate;
		public delegate void OnDirCreateHandler(object sender, SFTPServerDirCreateEventArgs e);

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireDirCreate(string connectionId, string user, string path, int fileType, long fileSize, string fileOwner, string fileGroup, int filePermissions, long fileATime, long fileCreateTime, long fileMTime, int fileAttribBits, int fileAttribBitsValid, string otherAttributes, bool beforeExec, int[] statusCode)
		{
			if (OnDirCreate != null)
			{
				SFTPServerDirCreateEventArgs args = new SFTPServerDirCreateEventArgs();
				args.Charset = obj.D();
				args._ConnectionId = connectionId;
				args._User = user;
				args._Path = path;
				args._FileType = fileType;
				args._FileSize = fileSize;
				args._FileOwner = fileOwner;
				args._FileGroup = fileGroup;
				args._FilePermissions = filePermissions;
				args._FileATime = fileATime;
				args._FileCreateTime = fileCreateTime;
				args._FileMTime = fileMTime;
				args._FileAttribBits = fileAttribBits;
				args._FileAttribBitsValid = fileAttribBitsValid;
				args._OtherAttributes = otherAttributes;
				args._BeforeExec = beforeExec;
				// Only StatusCode is two-way here. The attribute values are input-only, and
				// handler changes to them are not copied back.
				args._StatusCode = statusCode[0];
				try
				{
					if (invoker != null && invoker != SynchronizationContext.Current)
						InvokeEvent(OnDirCreate, args);
					else
						OnDirCreate(this, args);
				}
				catch (Exception ex)
				{
					SftpClient.EngineException ce = new SftpClient.EngineException(ex, -1, "An unhandled error occurred in the DirCreate event handler: " + ex.Message);
					ReportEventError(ce);
					obj.I(ce);
				}
				// A handler that never touches StatusCode returns the caller's starting value
				// unchanged.
				statusCode[0] = args._StatusCode;
			}
		}

		/// <summary>
		///   Fired when a client attempts to open a directory for listing.
		/// </summary>
		[Description("Fired when a client attempts to open a directory for listing.")]
		public event OnDirListHandler OnDirList;
		public delegate void OnDirListHandler(object sender, SFTPServerDirListEventArgs e);

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireDirList(string connectionId, string user, string path, bool beforeExec, int[] statusCode)
		{
			if (OnDirList != null)
			{
				SFTPServerDirListEventArgs args = new SFTPServerDirListEventArgs();
				args.Charset = obj.D();
				args._ConnectionId = connectionId;
				args._User = user;
				args._Path = path;
				args._BeforeExec = beforeExec;
				// Same pattern as FireDirCreate: path details in, and only StatusCode flows back
				// through statusCode[0].
				args._StatusCode = statusCode[0];
				try
				{
					if (invoker != null && invoker != SynchronizationContext.Current)
						InvokeEvent(OnDirList, args);
					else
						OnDirList(this, args);
				}
				catch (Exception ex)
				{
					SftpClient.EngineException ce = new SftpClient.EngineException(ex, -1, "An unhandled error occurred in the DirList event handler: " + ex.Message);
					ReportEventError(ce);
					obj.I(ce);
				}
				statusCode[0] = args._StatusCode;
			}
		}

		/// <summary>
		///   Fired when a client wants to delete a directory.
		/// </summary>
		[Description("Fired when a client wants to delete a directory.")]
		public event OnDirRemoveHandler OnDirRemove;
		public delegate void OnDirRemoveHandler(object sender, SFTPServerDirRemoveEventArgs e);

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireDirRemove(string connectionId, string user, string path, bool beforeExec, int[] statusCode)
		{
			if (OnDirRemove != null)
			{
				SFTPServerDirRemoveEventArgs args = new SFTPServerDirRemoveEventArgs();
				args.Charset = obj.D();
				args._ConnectionId = connectionId;
				args._User = user;
				args._Path = path;
				args._BeforeExec = beforeExec;
				// Only StatusCode is two-way; the path and user are input-only.
				args._StatusCode = statusCode[0];
				try
				{
					if (invoker != null && invoker != SynchronizationContext.Current)
						InvokeEvent(OnDirRemove, args);
					else
						OnDirRemove(this, args);
				}
				catch (Exception ex)
				{
					SftpClient.EngineException ce = new SftpClient.EngineException(ex, -1, "An unhandled error occurred in the DirRemove event handler: " + ex.Message);
					ReportEventError(ce);
					obj.I(ce);
				}
				statusCode[0] = args._StatusCode;
			}
		}

		/// <summary>
		///   This event is fired when a connection is closed.
		/// </summary>
		[Description("This event is fired when a connection is closed.")]
		public event OnDisconnectedHandler OnDisconnected;
		public delegate void OnDisconnectedHandler(object sender, SFTPServerDisconnectedEventArgs e);

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireDisconnected(string connectionId, int statusCode, string description)
		{
			if (OnDisconnected != null)
			{
				// Disconnected has no output slots, so the handler can only observe the closed
				// connection.
				SFTPServerDisconnectedEventArgs args = new SFTPServerDisconnectedEventArgs();
				args.Charset = obj.D();
				args._ConnectionId = connectionId;
				args._StatusCode = statusCode;
				args._Description = description;
				try
				{
					if (invoker != null && invoker != SynchronizationContext.Current)
						InvokeEvent(OnDisconnected, args);
					else
						OnDisconnected(this, args);
				}
				catch (Exception ex)
				{
					SftpClient.EngineException ce = new SftpClient.EngineException(ex, -1, "An unhandled error occurred in the Disconnected event handler: " + ex.Message);
					ReportEventError(ce);
					obj.I(ce);
				}
			}
		}

		/// <summary>
		///   Fired when errors occur during data delivery.
		/// </summary>
		[Description("Fired when errors occur during data delivery.")]
		public event OnErrorHandler OnError;
		public delegate void OnErrorHandler(object sender, SFTPServerErrorEventArgs e);

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(string connectionId, int errorCode, string description)
		{
			if (OnError != null)
			{
				// Receives the connection id, error code and description as plain values; nothing
				// is written back.
				SFTPServerErrorEventArgs args = new SFTPServerErrorEventArgs();
				args.Charset = obj.D();
				args._ConnectionId = connectionId;
				args._ErrorCode = errorCode;
				args._Description = description;
				try
				{
					if (invoker != null && invoker != SynchronizationContext.Current)
						InvokeEvent(OnError, args);
					else
						OnError(this, args);
				}
				catch (Exception ex)
				{
					// Unlike the other Fire methods, this catch does not call ReportEventError,
					// which would raise OnError again from inside a failed OnError handler.
					SftpClient.EngineException ce = new SftpClient.EngineException(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
					obj.I(ce);
				}
			}
		}

		/// <summary>
		///   Fired when a client attempts to close an open file or directory handle.
		/// </summary>
		[Description("Fired when a client attempts to close an open file or directory handle.")]
		public event OnFileCloseHandler OnFileClose;
		public delegate void OnFileCloseHandler(object sender, SFTPServerFileCloseEventArgs e);

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireFileClose(string connectionId, string user, string path, string handle, int[] statusCode)
		{
			if (OnFileClose != null)
			{
				SFTPServerFileCloseEventArgs args = new SFTPServerFileCloseEventArgs();
				args.Charset = obj.D();
				args._ConnectionId = connectionId;
				args._User = user;
				args._Path = path;
				args._Handle = handle;
				// Handle is input-only here; only StatusCode is copied back.
				args._StatusCode = statusCode[0];
				try
				{
					if (invoker != null && invoker != SynchronizationContext.Current)
						InvokeEvent(OnFileClose, args);
					else
						OnFileClose(this, args);
				}
				catch (Exception ex)
				{
					SftpClient.EngineException ce = new SftpClient.EngineException(ex, -1, "An unhandled error occurred in the FileClose event handler: " + ex.Message);
					ReportEventError(ce);
					obj.I(ce);
				}
				statusCode[0] = args._StatusCode;
			}
		}

		/// <summary>
		///   Fired when a client wants to open or create a file.
		/// </summary>
		[Description("Fired when a client wants to open or create a file.")]
		public event OnFileOpenHandler OnFileOpen;
		public delegate void OnFileOpenHandler(object sender, SFTPServerFileOpenEventArgs e);

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireFileOpen(string connectionId, string user, string path, int desiredAccess, int flags, int fileType, long fileSize, string fileOwner, string fileGroup, int filePermissions, long fileATime, long fileCreateTime, long fileMTime, int fileAttribBits, int fileAttribBitsValid, string otherAttributes, string[] handle, bool beforeExec, int[] statusCode)
		{
			if (OnFileOpen != null)
			{
				SFTPServerFileOpenEventArgs args = new SFTPServerFileOpenEventArgs();
				args.Charset = obj.D();
				args._ConnectionId = connectionId;
				args._User = user;
				args._Path = path;
				args._DesiredAccess = desiredAccess;
				args._Flags = flags;
				args._FileType = fileType;
				args._FileSize = fileSize;
				args._FileOwner = fileOwner;
				args._FileGroup = fileGroup;
				args._FilePermissions = filePermissions;
				args._FileATime = fileATime;
				args._FileCreateTime = fileCreateTime;
				args._FileMTime = fileMTime;
				args._FileAttribBits = fileAttribBits;
				args._FileAttribBitsValid = fileAttribBitsValid;
				args._OtherAttributes = otherAttributes;
				// handle[0] seeds Handle, so the handler can supply its own handle string. That
				// string goes back through handle[0] together with the status code.
				args._Handle = handle[0];
				args._BeforeExec = beforeExec;
				args._StatusCode = statusCode[0];
				try
				{
					if (invoker != null && invoker != SynchronizationContext.Current)
						InvokeEvent(OnFileOpen, args);
					else
						OnFileOpen(this, args);
				}
				catch (Exception ex)
				{
					SftpClient.EngineException ce = new SftpClient.EngineException(ex, -1, "An unhandled error occurred in the FileOpen event handler: " + ex.Message);
					ReportEventError(ce);
					obj.I(ce);
				}
				// Written back even when the handler threw, so a handle set before the exception
				// is kept.
				handle[0] = args._Handle;
				statusCode[0] = args._StatusCode;
			}
		}

		/// <summary>
		///   Fired when a client wants to read from an open file.
		/// </summary>
		[Description("Fired when a client wants to read from an open file.")]
		public event OnFileReadHandler OnFileRead;
		public delegate void OnFileReadHandler(object sender, SFTPServerFileReadEventArgs e);

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireFileRead(string connectionId, string user, string handle, long fileOffset, int length, int[] statusCode)
		{
			if (OnFileRead != null)
			{
				SFTPServerFileReadEventArgs args = new SFTPServerFileReadEventArgs();
				args.Charset = obj.D();
				args._ConnectionId = connectionId;
				args._User = user;
				args._Handle = handle;
				args._FileOffset = fileOffset;
				// FileOffset and Length are input-only, and no data buffer passes through this
				// method; only StatusCode comes back.
				args._Length = length;
				args._StatusCode = statusCode[0];
				try
				{
					if (invoker != null && invoker != SynchronizationContext.Current)
						InvokeEvent(OnFileRead, args);
					else
						OnFileRead(this, args);
				}
				catch (Exception ex)
				{
					SftpClient.EngineException ce = new SftpClient.EngineException(ex, -1, "An unhandled error occurred in the FileRead event handler: " + ex.Message);
					ReportEventError(ce);
					obj.I(ce);
				}
				statusCode[0] = args._StatusCode;
			}
		}

		/// <summary>
		///   Fired when a client wants to delete a file.
		/// </summary>
		[Description("Fired when a client wants to delete a file.")]
		public event OnFileRemoveHandler OnFileRemove;
		public delegate void OnFileRemoveHandler(object sender, SFTPServerFileRemoveEventArgs e);

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireFileRemove(string connectionId, string user, string path, bool beforeExec, int[] statusCode)
		{
			if (OnFileRemove != null)
			{
				SFTPServerFileRemoveEventArgs args = new SFTPServerFileRemoveEventArgs();
				args.Charset = obj.D();
				args._ConnectionId = connectionId;
				args._User = user;
				args._Path = path;
				args._BeforeExec = beforeExec;
				// Only StatusCode is two-way; the path is input-only.
				args._StatusCode = statusCode[0];
				try
				{
					if (invoker != null && invoker != SynchronizationContext.Current)
						InvokeEvent(OnFileRemove, args);
					else
						OnFileRemove(this, args);
				}
				catch (Exception ex)
				{
					SftpClient.EngineException ce = new SftpClient.EngineException(ex, -1, "An unhandled error occurred in the FileRemove event handler: " + ex.Message);
					ReportEventError(ce);
					obj.I(ce);
				}
				statusCode[0] = args._StatusCode;
			}
		}

		/// <summary>
		///   Fired when a client wants to rename a file.
		/// </summary>
		[Description("Fired when a client wants to rename a file.")]
		public event OnFileRenameHandler OnFileRename;
		public delegate void OnFileRenameHandler(object sender, SFTPServerFileRenameEventArgs e);

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireFileRename(string connectionId, string user, string path, string newPath, int flags, bool beforeExec, int[] statusCode)
		{
			if (OnFileRename != null)
			{
				SFTPServerFileRenameEventArgs args = new SFTPServerFileRenameEventArgs();
				args.Charset = obj.D();
				args._ConnectionId = connectionId;
				args._User = user;
				args._Path = path;
				// Both the old and new paths are input-only, as is Flags; the handler answers only
				// through StatusCode.
				args._NewPath = newPath;
				args._Flags = flags;
				args._BeforeExec = beforeExec;
				args._StatusCode = statusCode[0];
				try
				{
					if (invoker != null && invoker != SynchronizationContext.Current)
						InvokeEvent(OnFileRename, args);
					else
						OnFileRename(this, args);
				}
				catch (Exception ex)
				{
					SftpClient.EngineException ce = new SftpClient.EngineException(ex, -1, "An unhandled error occurred in the FileRename event handler: " + ex.Message);
					ReportEventError(ce);
					obj.I(ce);
				}
				statusCode[0] = args._StatusCode;
			}
		}

		/// <summary>
		///   Fired when a client wants to write to an open file.
		/// </summary>
		[Description("Fired when a client wants to write to an open file.")]
		public event OnFileWriteHandler OnFileWrite;
		public delegate void OnFileWriteHandler(object sender, SFTPServerFileWriteEventArgs e);

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireFileWrite(string connectionId, string user, string handle, long fileOffset, bool beforeExec, int[] statusCode)
		{
			if (OnFileWrite != null)
			{
				SFTPServerFileWriteEventArgs args = new SFTPServerFileWriteEventArgs();
				args.Charset = obj.D();
				args._ConnectionId = connectionId;
				args._User = user;
				args._Handle = handle;
				// FileOffset is input-only and no data passes through here; the outcome is
				// StatusCode alone.
				args._FileOffset = fileOffset;
				args._BeforeExec = beforeExec;
				args._StatusCode = statusCode[0];
				try
				{
					if (invoker != null && invoker != SynchronizationContext.Current)
						InvokeEvent(OnFileWrite, args);
					else
						OnFileWrite(this, args);
				}
				catch (Exception ex)
				{
					SftpClient.EngineException ce = new SftpClient.EngineException(ex, -1, "An unhandled error occurred in the FileWrite event handler: " + ex.Message);
					ReportEventError(ce);
					obj.I(ce);
				}
				statusCode[0] = args._StatusCode;
			}
		}

		/// <summary>
		///   Fired when a client needs to get file information.
		/// </summary>
		[Description("Fired when a client needs to get file information.")]
		public event OnGetAttributesHandler OnGetAttributes;
		public delegate void OnGetAttributesHandler(object sender, SFTPServerGetAttributesEventArgs e);

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireGetAttributes(string connectionId, string user, string path, int flags, int[] fileType, long[] fileSize, string[] fileOwner, string[] fileGroup, int[] filePermissions, long[] fileATime, long[] fileCreateTime, long[] fileMTime, int[] fileAttribBits, int[] fileAttribBitsValid, string[] otherAttributes, int[] statusCode)
		{
			if (OnGetAttributes != null)
			{
				SFTPServerGetAttributesEventArgs args = new SFTPServerGetAttributesEventArgs();
				args.Charset = obj.D();
				args._ConnectionId = connectionId;
				args._User = user;
				args._Path = path;
				args._Flags = flags;
				// Unlike FireSetAttributes, every attribute here is a one-element array. Element 0
				// seeds the args and all of them are copied back, so the handler fills in the
				// attributes for the caller. Each array must have at least one element.
				args._FileType = fileType[0];
				args._FileSize = fileSize[0];
				args._FileOwner = fileOwner[0];
				args._FileGroup = fileGroup[0];
				args._FilePermissions = filePermissions[0];
				args._FileATime = fileATime[0];
				args._FileCreateTime = fileCreateTime[0];
				args._FileMTime = fileMTime[0];
				args._FileAttribBits = fileAttribBits[0];
				args._FileAttribBitsValid = fileAttribBitsValid[0];
				args._OtherAttributes = otherAttributes[0];
				args._StatusCode = statusCode[0];
				try
				{
					if (invoker != null && invoker != SynchronizationContext.Current)
						InvokeEvent(OnGetAttributes, args);
					else
						OnGetAttributes(this, args);
				}
				catch (Exception ex)
				{
					SftpClient.EngineException ce = new SftpClient.EngineException(ex, -1, "An unhandled error occurred in the GetAttributes event handler: " + ex.Message);
					ReportEventError(ce);
					obj.I(ce);
				}
				// Copied back after the try/catch, so attributes set before a handler exception
				// are still returned.
				fileType[0] = args._FileType;
				fileSize[0] = args._FileSize;
				fileOwner[0] = args._FileOwner;
				fileGroup[0] = args._FileGroup;
				filePermissions[0] = args._FilePermissions;
				fileATime[0] = args._FileATime;
				fileCreateTime[0] = args._FileCreateTime;
				fileMTime[0] = args._FileMTime;
				fileAttribBits[0] = args._FileAttribBits;
				fileAttribBitsValid[0] = args._FileAttribBitsValid;
				otherAttributes[0] = args._OtherAttributes;
				statusCode[0] = args._StatusCode;
			}
		}

		/// <summary>
		///   Fired once for each log message.
		/// </summary>
		[Description("Fired once for each log message.")]
		public event OnLogHandler OnLog;
		public delegate void OnLogHandler(object sender, SFTPServerLogEventArgs e);

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireLog(string connectionId, int logLevel, string message, string logType)
		{
			if (OnLog != null)
			{
				SFTPServerLogEventArgs args = new SFTPServerLogEventArgs();
				args.Charset = obj.D();
				// Log messages carry no output slots; the handler can only read the level, message
				// and type.
				args._ConnectionId = connectionId;
				args._LogLevel = logLevel;
				args._Message = message;
				args._LogType = logType;
				try
				{
					if (invoker != null && invoker != SynchronizationContext.Current)
						InvokeEvent(OnLog, args);
					else
						OnLog(this, args);
				}
				catch (Exception ex)
				{
					SftpClient.EngineException ce = new SftpClient.EngineException(ex, -1, "An unhandled error occurred in the Log event handler: " + ex.Message);
					ReportEventError(ce);
					obj.I(ce);
				}
			}
		}

		/// <summary>
		///   Fired when a client attempts to canonicalize a path.
		/// </summary>
		[Description("Fired when a client attempts to canonicalize a path.")]
		public event OnResolvePathHandler OnResolvePath;
		public delegate void OnResolvePathHandler(object sender, SFTPServerResolvePathEventArgs e);

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireResolvePath(string connectionId, string user, string originalPath, int controlFlags, string[] realPath, int[] statusCode)
		{
			if (OnResolvePath != null)
			{
				SFTPServerResolvePathEventArgs args = new SFTPServerResolvePathEventArgs();
				args.Charset = obj.D();
				args._ConnectionId = connectionId;
				args._User = user;
				args._OriginalPath = originalPath;
				args._ControlFlags = controlFlags;
				// realPath[0] seeds RealPath, so a handler that ignores it returns the caller's
				// starting value.
				args._RealPath = realPath[0];
				args._StatusCode = statusCode[0];
				try
				{
					if (invoker != null && invoker != SynchronizationContext.Current)
						InvokeEvent(OnResolvePath, args);
					else
						OnResolvePath(this, args);
				}
				catch (Exception ex)
				{
					SftpClient.EngineException ce = new SftpClient.EngineException(ex, -1, "An unhandled error occurred in the ResolvePath event handler: " + ex.Message);
					ReportEventError(ce);
					obj.I(ce);
				}
				// RealPath and StatusCode are the two values returned to the caller.
				realPath[0] = args._RealPath;
				statusCode[0] = args._StatusCode;
			}
		}

		/// <summary>
		///   Fired when a client attempts to set file or directory attributes.
		/// </summary>
		[Description("Fired when a client attempts to set file or directory attributes.")]
		public event OnSetAttributesHandler OnSetAttributes;
		public delegate void OnSetAttributesHandler(object sender, SFTPServerSetAttributesEventArgs e);

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSetAttributes(string connectionId, string user, string path, int fileType, long fileSize, string fileOwner, string fileGroup, int filePermissions, long fileATime, long fileCreateTime, long fileMTime, int fileAttribBits, int fileAttribBitsValid, string otherAttributes, bool beforeExec, int[] statusCode)
		{
			if (OnSetAttributes != null)
			{
				SFTPServerSetAttributesEventArgs args = new SFTPServerSetAttributesEventArgs();
				args.Charset = obj.D();
				args._ConnectionId = connectionId;
				args._User = user;
				args._Path = path;
				// The attribute values are input-only here; the handler accepts or rejects the
				// change through StatusCode alone.
				args._FileType = fileType;
				args._FileSize = fileSize;
				args._FileOwner = fileOwner;
				args._FileGroup = fileGroup;
				args._FilePermissions = filePermissions;
				args._FileATime = fileATime;
				args._FileCreateTime = fileCreateTime;
				args._FileMTime = fileMTime;
				args._FileAttribBits = fileAttribBits;
				args._FileAttribBitsValid = fileAttribBitsValid;
				args._OtherAttributes = otherAttributes;
				args._BeforeExec = beforeExec;
				args._StatusCode = statusCode[0];
				try
				{
					if (invoker != null && invoker != SynchronizationContext.Current)
						InvokeEvent(OnSetAttributes, args);
					else
						OnSetAttributes(this, args);
				}
				catch (Exception ex)
				{
					SftpClient.EngineException ce = new SftpClient.EngineException(ex, -1, "An unhandled error occurred in the SetAttributes event handler: " + ex.Message);
					ReportEventError(ce);
					obj.I(ce);
				}
				statusCode[0] = args._StatusCode;
			}
		}

		/// <summary>
		///   Fired to track the progress of the secure connection.
		/// </summary>
		[Description("Fired to track the progress of the secure connection.")]
		public event OnSSHStatusHandler OnSSHStatus;
		public delegate void OnSSHStatusHandler(object sender, SFTPServerSSHStatusEventArgs e);

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSHStatus(string connectionId, string message)
		{
			if (OnSSHStatus != null)
			{
				SFTPServerSSHStatusEventArgs args = new SFTPServerSSHStatusEventArgs();
				args.Charset = obj.D();
				// Status messages are one-way; nothing is written back.
				args._ConnectionId = connectionId;
				args._Message = message;
				try
				{
					if (invoker != null && invoker != SynchronizationContext.Current)
						InvokeEvent(OnSSHStatus, args);
					else
						OnSSHStatus(this, args);
				}
				catch (Exception ex)
				{
					SftpClient.EngineException ce = new SftpClient.EngineException(ex, -1, "An unhandled error occurred in the SSHStatus event handler: " + ex.Message);
					ReportEventError(ce);
					obj.I(ce);
				}
			}
		}

		/// <summary>
		///   Fired when a client attempts to authenticate a connection.
		/// </summary>
		[Description("Fired when a client attempts to authenticate a connection.")]
		public event OnSSHUserAuthRequestHandler OnSSHUserAuthRequest;
		public delegate void OnSSHUserAuthRequestHandler(object sender, SFTPServerSSHUserAuthRequestEventArgs e);

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSHUserAuthRequest(string connectionId, string user, string service, string authMethod, string authParam, bool[] accept, bool[] partialSuccess, string[] availableMethods, string[] homeDir, string keyAlgorithm)
		{
			if (OnSSHUserAuthRequest != null)
			{
				SFTPServerSSHUserAuthRequestEventArgs args = new SFTPServerSSHUserAuthRequestEventArgs();
				args.Charset = obj.D();
				args._ConnectionId = connectionId;
				args._User = user;
				args._Service = service;
				args._AuthMethod = authMethod;
				args._AuthParam = authParam;
				// Accept, PartialSuccess, AvailableMethods and HomeDir are two-way. User, Service,
				// AuthMethod, AuthParam and KeyAlgorithm are input-only.
				args._Accept = accept[0];
				args._PartialSuccess = partialSuccess[0];
				args._AvailableMethods = availableMethods[0];
				args._HomeDir = homeDir[0];
				args._KeyAlgorithm = keyAlgorithm;
				try
				{
					if (invoker != null && invoker != SynchronizationContext.Current)
						InvokeEvent(OnSSHUserAuthRequest, args);
					else
						OnSSHUserAuthRequest(this, args);
				}
				catch (Exception ex)
				{
					SftpClient.EngineException ce = new SftpClient.EngineException(ex, -1, "An unhandled error occurred in the SSHUserAuthRequest event handler: " + ex.Message);
					ReportEventError(ce);
					obj.I(ce);
				}
				// With no handler change, accept[0] keeps the caller's starting value. That value,
				// not a built-in default, decides the request.
				accept[0] = args._Accept;
				partialSuccess[0] = args._PartialSuccess;
				availableMethods[0] = args._AvailableMethods;
				homeDir[0] = args._HomeDir;
			}
		}

		/// <summary>
		/// Raises OnError directly on the calling thread, bypassing InvokeThrough. ErrorCode is
		/// taken from ce.S() and Description from ce.J(), and ConnectionId is not set.
		/// </summary>
		private void ReportEventError(SftpClient.EngineException ce)
		{
			if (OnError != null)
			{
				SFTPServerErrorEventArgs er = new SFTPServerErrorEventArgs();
				er._ErrorCode = ce.S();
				er._Description = ce.J();
				OnError(this, er);
			}
		}

		/// <summary>
		/// When null (the default), every event runs on the thread that calls its Fire method.
		/// </summary>
		[DefaultValue(null)]
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		[Browsable(true)]
		public SynchronizationContext InvokeThrough
		{
			get { return this.invoker; }
			set { this.invoker = value; }
		}
		SynchronizationContext invoker;

		/// <summary>
		/// Posts the delegate to invoker and blocks the caller until it has run. The Fire method
		/// can therefore read the handler's edits from the args as soon as this returns.
		/// </summary>
		void InvokeEvent(System.Delegate onEventDelegate, object onEventArgs)
		{
			// syncObj stays locked for the whole wait; it is the same object the engine was given.
			lock (syncObj)
			{
				bool _isDone = false;
				System.Exception error = null;
				// DynamicInvoke wraps handler exceptions in TargetInvocationException. The inner
				// exception is kept so the Fire method's catch sees the handler's own exception.
				invoker.Post(delegate(object state) { try { onEventDelegate.DynamicInvoke(this, onEventArgs); } catch (System.Exception ex) { error = (ex is System.Reflection.TargetInvocationException && ex.InnerException != null) ? ex.InnerException : ex; } finally { _isDone = true; } }, null);
				// Loops on ThreadHelper.W with syncObj and 10 until the posted delegate's finally
				// sets _isDone, which happens on success and failure alike.
				while (!_isDone)
					global::SftpClient.ThreadHelper.W(syncObj, 10);
				// Rethrown on the calling thread, where the Fire method's catch wraps it with code
				// -1 and reports it.
				if (error != null)
					throw error;
			}
		}
#endregion

		/// <summary>
		/// Get and set go straight to obj.o and obj.dY, and unlike the properties below, engine
		/// exceptions are not converted here.
		/// </summary>
		[Browsable(false)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public object SyncRoot
		{
			get { return obj.o(); }
			set { obj.dY(value); }
		}

		/// <summary>
		///   This property includes the maximum number of pending connections maintained by the Transmission Control Protocol (TCP)/IP subsystem.
		/// </summary>
		[Category("SFTPServer")]
		[Description("This property includes the maximum number of pending connections maintained by the Transmission Control Protocol (TCP)/IP subsystem.")]
		[DefaultValue(5)]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int ConnectionBacklog {
			// Engine exceptions are rethrown as RaldaRixException tagged "SFTPServer". The
			// properties below and the action methods follow the same pattern.
			get {
				try {
					return obj.GetBacklog();
				}
				catch(SftpClient.EngineException e) {
					throw new RaldaRixException(e, "SFTPServer");
				} 
			}
			set {
				try { obj.SetBacklog(value); }
				catch(SftpClient.EngineException e) { throw new RaldaRixException(e, "SFTPServer"); }
			}
		}
		/// <summary>
		///   The collection of currently connected secure file transfer protocol (SFTP) clients.
		/// </summary>
		[Category("SFTPServer")]
		[Description("The collection of currently connected secure file transfer protocol (SFTP) clients.")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public SFTPConnectionMap Connections {
			// Builds a new SFTPConnectionMap around the engine's current connections on every
			// read.
			get {
				try {
					return new SFTPConnectionMap(obj.GetConnections());
				}
				catch(SftpClient.EngineException e) { throw new RaldaRixException(e, "SFTPServer"); }
				}
		}
		/// <summary>
		///   The supported authentication methods.
		/// </summary>
		[Category("SFTPServer")]
		[Description("The supported authentication methods.")]
		[DefaultValue("password,publickey")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string DefaultAuthMethods {
			// A comma-separated list, set to "password,publickey" by the constructor.
			get {
				try {
					return obj.GetAuthMethods();
				}
				catch(SftpClient.EngineException e) {
					throw new RaldaRixException(e, "SFTPServer");
				} 
			}
			set {
				try { obj.SetAuthMethods(value); }
				catch(SftpClient.EngineException e) { throw new RaldaRixException(e, "SFTPServer"); }
			}
		}
		/// <summary>
		///   An initial timeout value to be used by incoming connections.
		/// </summary>
		[Category("SFTPServer")]
		[Description("An initial timeout value to be used by incoming connections.")]
		[DefaultValue(60)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public int DefaultTimeout {
			// Starts at 60, the value the constructor gives the engine.
			get {
				try {
					return obj.GetDefaultTimeout();
				}
				catch(SftpClient.EngineException e) {
					throw new RaldaRixException(e, "SFTPServer");
				} 
			}
			set {
				try { obj.SetDefaultTimeout(value); }
				catch(SftpClient.EngineException e) { throw new RaldaRixException(e, "SFTPServer"); }
			}
		}
		/// <summary>
		///   The instructions to send to the client during keyboard-interactive authentication.
		/// </summary>
		[Category("SFTPServer")]
		[Description("The instructions to send to the client during keyboard-interactive authentication.")]
		[DefaultValue("")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string KeyboardInteractiveMessage {
			// Starts empty, matching the constructor's call and DefaultValue("").
			get {
				try {
					return obj.GetKeyboardInteractiveMessage();
				}
				catch(SftpClient.EngineException e) {
					throw new RaldaRixException(e, "SFTPServer");
				} 
			}
			set {
				try { obj.SetKeyboardInteractiveMessage(value); }
				catch(SftpClient.EngineException e) { throw new RaldaRixException(e, "SFTPServer"); }
			}
		}
		/// <summary>
		///   A collection of prompts to present to the user for keyboard-interactive authentication.
		/// </summary>
		[Category("SFTPServer")]
		[Description("A collection of prompts to present to the user for keyboard-interactive authentication.")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public SSHPromptList KeyboardInteractivePrompts {
			get {
				try {
					// Builds a new SSHPromptList over the engine's prompt list on each read.
					return new SSHPromptList(obj.GetKeyboardInteractivePrompts(), false);
				}
				catch(SftpClient.EngineException e) {
					throw new RaldaRixException(e, "SFTPServer");
				} 
			}
		}
		/// <summary>
		///   This property indicates whether the component is listening for incoming connections on LocalPort.
		/// </summary>
		[Category("SFTPServer")]
		[Description("This property indicates whether the component is listening for incoming connections on LocalPort.")]
		[DefaultValue(false)]
		[ReadOnly(true)]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool Listening {
			// Has no setter and simply reports the engine's IsListening result.
			get {
				try {
					return obj.IsListening();
				}
				catch(SftpClient.EngineException e) {
					throw new RaldaRixException(e, "SFTPServer");
				} 
			}
		}
		/// <summary>
		///   The name of the local host or user-assigned IP interface through which connections are initiated or accepted.
		/// </summary>
		[Category("SFTPServer")]
		[Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
		[DefaultValue("")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string LocalHost {
			// Has no constructor default, so it reports whatever the engine starts with.
			get {
				try {
					return obj.GetLocalHost();
				}
				catch(SftpClient.EngineException e) {
					throw new RaldaRixException(e, "SFTPServer");
				} 
			}
			set {
				try { obj.SetLocalHost(value); }
				catch(SftpClient.EngineException e) { throw new RaldaRixException(e, "SFTPServer"); }
			}
		}
		/// <summary>
		///   The Transmission Control Protocol (TCP) port in the local host where the component listens.
		/// </summary>
		[Category("SFTPServer")]
		[Description("The Transmission Control Protocol (TCP) port in the local host where the component listens.")]
		[DefaultValue(22)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public int LocalPort {
			// Starts at 22 from the constructor, matching DefaultValue(22).
			get {
				try {
					return obj.GetLocalPort();
				}
				catch(SftpClient.EngineException e) {
					throw new RaldaRixException(e, "SFTPServer");
				} 
			}
			set {
				try { obj.SetLocalPort(value); }
				catch(SftpClient.EngineException e) { throw new RaldaRixException(e, "SFTPServer"); }
			}
		}
		/// <summary>
		///   The root directory for the entire secure file transfer protocol (SFTP) server.
		/// </summary>
		[Category("SFTPServer")]
		[Description("The root directory for the entire secure file transfer protocol (SFTP) server.")]
		[DefaultValue("")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string RootDirectory {
			// Starts empty from the constructor.
			get {
				try {
					return obj.GetRootDirectory();
				}
				catch(SftpClient.EngineException e) {
					throw new RaldaRixException(e, "SFTPServer");
				} 
			}
			set {
				try { obj.SetRootDirectory(value); }
				catch(SftpClient.EngineException e) { throw new RaldaRixException(e, "SFTPServer"); }
			}
		}
		/// <summary>
		///   A certificate to be used during Secure Shell (SSH) negotiation.
		/// </summary>
		 [Category("SFTPServer")]
		 [Description("A certificate to be used during Secure Shell (SSH) negotiation.")]
		 [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		 [Editor(typeof(CertificateUITypeEditor), typeof(UITypeEditor))]
		[Browsable(true)]
		public Certificate SSHCert {
			get {
				try
				{
					SftpClient.NativeCertificate ret0 = this.obj.GetSshCert();
					// A null engine certificate maps to null rather than to an empty Certificate.
					return ret0==null ? null : new Certificate(ret0);
				}
				catch(SftpClient.EngineException e) { throw new RaldaRixException(e, "SFTPServer"); } 
			}
			set {
				try
				{
					// Null clears the engine's certificate; otherwise the wrapper's Unwrap result
					// is passed down.
					this.obj.SetSshCert(value == null ? null : value.Unwrap());
				}
				catch(SftpClient.EngineException e) { throw new RaldaRixException(e, "SFTPServer"); } 
			}
		}
		/// <summary>
		/// Designer serialization convention: SSHCert is written to generated code only when a
		/// certificate is set. Reading it goes through the engine getter each time.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSHCert() {
			return SSHCert != null;
		}
		/// <summary>
		///   The comma-separated list containing all allowable compression algorithms.
		/// </summary>
		[Category("SFTPServer")]
		[Description("The comma-separated list containing all allowable compression algorithms.")]
		[DefaultValue("none,zlib")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string SSHCompressionAlgorithms {
			// Starts as "none,zlib", matching the DefaultValue attribute.
			get {
				try {
					return obj.GetSshCompressionAlgorithms();
				}
				catch(SftpClient.EngineException e) {
					throw new RaldaRixException(e, "SFTPServer");
				} 
			}
			set {
				try { obj.SetSshCompressionAlgorithms(value); }
				catch(SftpClient.EngineException e) { throw new RaldaRixException(e, "SFTPServer"); }
			}
		}
		/// <summary>
		///   The comma-separated list containing all allowable encryption algorithms.
		/// </summary>
		[Category("SFTPServer")]
		[Description("The comma-separated list containing all allowable encryption algorithms.")]
		[DefaultValue("aes256-ctr,aes192-ctr,aes128-ctr,3des-ctr,arcfour256,arcfour128,arcfour,aes256-gcm@openssh.com,aes128-gcm@openssh.com,chacha20-poly1305@openssh.com")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string SSHEncryptionAlgorithms {
			// Starts with the constructor's list, which equals the DefaultValue attribute.
			get {
				try {
					return obj.GetSshEncryptionAlgorithms();
				}
				catch(SftpClient.EngineException e) {
					throw new RaldaRixException(e, "SFTPServer");
				} 
			}
			set {
				try { obj.SetSshEncryptionAlgorithms(value); }
				catch(SftpClient.EngineException e) { throw new RaldaRixException(e, "SFTPServer"); }
			}
		}

      /// <summary>
      ///  Queries or sets a configuration option.
      /// </summary>
			public string Config(string configurationString)
			{
				// A few keys are answered locally and return before RTKCheck or the engine are
				// reached. The matches are exact and case-sensitive, so "nodeid" goes on to the
				// engine.
				if (configurationString == "NodeID")
					return SftpClient.NodeIdentity.y();
				else if (configurationString == "BuildInfo")
					return "24.0.9045";
				else if (configurationString == "MajorVersion")
					return "24";
                else if (configurationString == "LicenseInfo")
					return SftpClient.LicenseHelper.Q(74, typeof(SFTPServer), rtk, "");
                else if (configurationString.StartsWith("SetEditionAndPlat=", StringComparison.InvariantCulture)) {
                    // Everything after the "SetEditionAndPlat=" prefix is passed to
                    // LicenseHelper.a and an empty string is returned. For "SetEditionAndPlat=X"
                    // the argument is "X".
                    SftpClient.LicenseHelper.a(configurationString.Substring("SetEditionAndPlat=".Length));
                    return "";
                }
				// The test trims, ignores case and needs an '=' after position 0. For example, "
				// usefipscompliantapi=true" matches and calls LicenseHelper.J with rtk, and the
				// string still goes on to the engine afterwards.
				if (configurationString != null && configurationString.Trim().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0)
					SftpClient.LicenseHelper.J(rtk);
// RTKCheck runs only for strings that reach the engine.
RTKCheck();
				try {
					// Every string not answered above, including the UseFIPSCompliantAPI setting,
					// is handled by the engine.
					return obj.Config(configurationString);
				}
				catch(SftpClient.EngineException e) {
					throw new RaldaRixException(e, "SFTPServer");
				}
			}

			/// <summary>
			/// Closes the connection with the given connection id.
			/// </summary>
			public void Disconnect(string connectionId)
			{RTKCheck();
				try {
					// The connection id is passed to CloseConnection as an object.
					obj.CloseConnection((object)connectionId);
				}
				catch(SftpClient.EngineException e) {
					throw new RaldaRixException(e, "SFTPServer");
				}
			}

			/// <summary>
			/// Processes events from the internal message queue.
			/// </summary>
			public void DoEvents()
			{RTKCheck();
				try {
					// Runs after the license check like every action method below.
					obj.DoEvents();
				}
				catch(SftpClient.EngineException e) {
					throw new RaldaRixException(e, "SFTPServer");
				}
			}

			/// <summary>
			/// Runs the license check, then asks the engine for a key exchange on the given
			/// connection.
			/// </summary>
			public void ExchangeKeys(string connectionId)
			{RTKCheck();
				try {
					obj.ExchangeKeys(connectionId);
				}
				catch(SftpClient.EngineException e) {
					throw new RaldaRixException(e, "SFTPServer");
				}
			}


			/// <summary>
			/// Resets the component.
			/// </summary>
			public void Reset()
			{RTKCheck();
				try {
					// Goes straight to the engine's Reset after the license check.
					obj.Reset();
				}
				catch(SftpClient.EngineException e) {
					throw new RaldaRixException(e, "SFTPServer");
				}
			}
			/// <summary>
			/// Sets the file list for this connection.
			/// </summary>
			public void SetFileList(string connectionId, string[] list)
			{RTKCheck();
				try {
					// The list array is passed to the engine as given.
					obj.SetFileList(connectionId, list);
				}
				catch(SftpClient.EngineException e) {
					throw new RaldaRixException(e, "SFTPServer");
				}
			}

			/// <summary>
			/// Releases all resources and references.
			/// </summary>
			public void Shutdown()
			{RTKCheck();
				try {
					// After the license check, the engine's Shutdown does the work.
					obj.Shutdown();
				}
				catch(SftpClient.EngineException e) {
					throw new RaldaRixException(e, "SFTPServer");
				}
			}

			/// <summary>
			/// Prepares the server component to accept incoming connection requests.
			/// </summary>
			public void StartListening()
			{RTKCheck();
				try {
					// Listening is started through the engine's Activate.
					obj.Activate();
				}
				catch(SftpClient.EngineException e) {
					throw new RaldaRixException(e, "SFTPServer");
				}
			}

			/// <summary>
			/// Stops listening for connections.
			/// </summary>
			public void StopListening()
			{RTKCheck();
				try {
					// Listening is stopped through the engine's Deactivate.
					obj.Deactivate();
				}
				catch(SftpClient.EngineException e) {
					throw new RaldaRixException(e, "SFTPServer");
				}
			}
	}
}
