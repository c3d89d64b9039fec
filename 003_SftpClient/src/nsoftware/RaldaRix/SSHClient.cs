using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.ComponentModel.Design;
using System.Windows.Forms.Design;
using nsoftware.RaldaRix;
using SftpClient;

namespace nsoftware.RaldaRix {
	[DefaultEvent("OnSSHStatus")]
	[LicenseProvider(typeof(SSHClientExtraValues))]
	public class SSHClient : System.ComponentModel.Component, SftpClient.ISshChannelEvents, SftpClient.ISshEvents2
	{
		private SftpClient.SshClient obj;
		public delegate void OnConnectedHandler(object sender, SSHClientConnectedEventArgs e);
		public delegate void OnConnectionStatusHandler(object sender, SSHClientConnectionStatusEventArgs e);
		public delegate void OnDisconnectedHandler(object sender, SSHClientDisconnectedEventArgs e);
		public delegate void OnErrorHandler(object sender, SSHClientErrorEventArgs e);
		public delegate void OnLogHandler(object sender, SSHClientLogEventArgs e);
		public delegate void OnSSHChannelClosedHandler(object sender, SSHClientSSHChannelClosedEventArgs e);
		public delegate void OnSSHChannelDataHandler(object sender, SSHClientSSHChannelDataEventArgs e);
		public delegate void OnSSHChannelEOFHandler(object sender, SSHClientSSHChannelEOFEventArgs e);
		public delegate void OnSSHChannelOpenRequestHandler(object sender, SSHClientSSHChannelOpenRequestEventArgs e);
		public delegate void OnSSHChannelOpenedHandler(object sender, SSHClientSSHChannelOpenedEventArgs e);
		public delegate void OnSSHChannelReadyToSendHandler(object sender, SSHClientSSHChannelReadyToSendEventArgs e);
		public delegate void OnSSHChannelRequestHandler(object sender, SSHClientSSHChannelRequestEventArgs e);
		public delegate void OnSSHChannelRequestedHandler(object sender, SSHClientSSHChannelRequestedEventArgs e);
		public delegate void OnSSHCustomAuthHandler(object sender, SSHClientSSHCustomAuthEventArgs e);
		public delegate void OnSSHKeyboardInteractiveHandler(object sender, SSHClientSSHKeyboardInteractiveEventArgs e);
		public delegate void OnSSHServerAuthenticationHandler(object sender, SSHClientSSHServerAuthenticationEventArgs e);
		public delegate void OnSSHStatusHandler(object sender, SSHClientSSHStatusEventArgs e);
		private object syncObj;
		private string rtk;
		private static readonly object licenseManagerLock = new object();
		private static object httpCtx = null;

		/// <summary>
		/// Returns httpCtx when set, otherwise the result of GetHttpContextBase. Any exception
		/// yields null, so the constructor falls back to plain Validate.
		/// </summary>
		private static object GetHttpContext() {
			try {
				return (httpCtx != null) ? httpCtx : GetHttpContextBase();
			}
			catch {
				return null;
			}
		}

		private static object GetHttpContextBase() {
			return null;
		}

		/// <summary>
		/// Creates an instance of SSHClient.
		/// </summary>
		public SSHClient() : this(null, null) {
		}

		public SSHClient(string rtk) : this(null, rtk) {
		}

		public SSHClient(System.ComponentModel.IContainer container) : this(container, null) {
		}

		private bool rtk_pass = false;
		/// <summary>
		/// The container is joined first so that Dispose reaches this component even if a later
		/// step throws.
		/// </summary>
		public SSHClient(System.ComponentModel.IContainer container, string rtk) {
			if (container != null)
				container.Add(this);
			// Every engine default is set here. An EngineException is swallowed so construction
			// does not fail on a rejected default; any later property set or call then surfaces
			// such errors.
			try {
				syncObj = new object();
				obj = new SftpClient.SshClient(this, syncObj);
				obj.SetProductName("RaldaRix");
				obj.SetBuildNumber("9045");
				obj.SetLocalPort(0);
				// This mode value matches the amPassword default declared on SSHAuthMode.
				obj.SetUserAuthMode(2);
				obj.SetCompressionAlgorithms("none,zlib");
				obj.SetEncryptionAlgorithms("aes256-ctr,aes192-ctr,aes128-ctr,3des-ctr,arcfour256,arcfour128,arcfour,aes256-gcm@openssh.com,aes128-gcm@openssh.com,chacha20-poly1305@openssh.com");
				obj.SetSshHost("");
				obj.SetKexAlgorithms("curve25519-sha256,curve25519-sha256@libssh.org,diffie-hellman-group-exchange-sha256,diffie-hellman-group14-sha256,diffie-hellman-group16-sha512,diffie-hellman-group18-sha512,ecdh-sha2-nistp256,ecdh-sha2-nistp384,ecdh-sha2-nistp521,diffie-hellman-group-exchange-sha1,diffie-hellman-group14-sha1,diffie-hellman-group1-sha1,gss-group14-sha256-toWM5Slw5Ew8Mqkay+al2g==,gss-group16-sha512-toWM5Slw5Ew8Mqkay+al2g==,gss-nistp256-sha256-toWM5Slw5Ew8Mqkay+al2g==,gss-curve25519-sha256-toWM5Slw5Ew8Mqkay+al2g==,gss-group14-sha1-toWM5Slw5Ew8Mqkay+al2g==,gss-gex-sha1-toWM5Slw5Ew8Mqkay+al2g==");
				obj.SetMacAlgorithms("hmac-sha2-256,hmac-sha2-512,hmac-sha1,hmac-md5,hmac-ripemd160,hmac-sha1-96,hmac-md5-96,hmac-sha2-256-96,hmac-sha2-512-96,hmac-ripemd160-96,hmac-sha2-256-etm@openssh.com,hmac-sha2-512-etm@openssh.com,hmac-sha2-256-96-etm@openssh.com,hmac-sha2-512-96-etm@openssh.com,umac-64@openssh.com,umac-64-etm@openssh.com,umac-128@openssh.com,umac-128-etm@openssh.com");
				obj.SetPassword("");
				obj.SetSshPort(22);
				obj.SetPublicKeyAlgorithms("ssh-ed25519,ecdsa-sha2-nistp256,ecdsa-sha2-nistp384,ecdsa-sha2-nistp521,rsa-sha2-256,rsa-sha2-512,ssh-rsa,ssh-ed448,ssh-dss,x509v3-sign-rsa,x509v3-sign-dss");
				obj.SetUser("");
				// This stores 60 as the value read back by Timeout, matching its declared default.
				obj.SetTimeoutUnits(60);
			}
			catch (SftpClient.EngineException) {
			}
			// An explicit runtime key is validated immediately, so an invalid key fails at
			// construction rather than on first use.
			if (rtk != null) {
				this.rtk = rtk;
				RTKCheck();
			}
			else if (GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) {
				// The static LicenseManager context is swapped for a process-wide state, so the
				// swap, validation and restore must happen under one lock on the LicenseManager
				// type.
				lock (typeof(System.ComponentModel.LicenseManager)) {
					LicenseContext ctx = System.ComponentModel.LicenseManager.CurrentContext;
					try {
						System.ComponentModel.LicenseManager.CurrentContext = new RuntimeLicenseContext2();
						// The context is locked while Validate runs so that other code cannot
						// replace it mid-check. The finally below unlocks it with the same key
						// object.
						System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
						System.ComponentModel.LicenseManager.Validate(typeof(SSHClient), this);
					}
					catch (Exception) {
					}
					finally {
						System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
						// The caller's license context is restored even when validation throws,
						// because Validate failures here are swallowed.
						System.ComponentModel.LicenseManager.CurrentContext = ctx;
					}
				}
			}
			else
				lob = System.ComponentModel.LicenseManager.Validate(typeof(SSHClient), this);
		}

		/// <summary>
		/// Displays a dialog associated with the component
		/// </summary>
		[DefaultValue("RaldaRix 2024 - www.nsoftware.com")]
		[ParenthesizePropertyName(true)]
		[Editor(typeof(nsoftware.RaldaRix.AboutSSHClientTypeEditor), typeof(UITypeEditor))]
		[Description("Information about the component. Click to visit the product web page.")]
		public string About
		{
			// The setter ignores values so that designer serialization of this display-only text
			// has no effect.
			get { return "RaldaRix 2024 [Build 9045]"; }
			set {}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		[Category("SSHClient")]
		[DefaultValue("")]
		[Description("Runtime license key (derived automatically from the development license).")]
		public string RuntimeLicense {
			// A key that is set is returned as is. Otherwise the lookup result is cached in rtk,
			// so later reads and RTKCheck use the looked-up value.
			get {
				if (rtk != null && rtk.Length > 0)
					return rtk;

				try {
					int size = 0;
					this.rtk = LicenseHelper.LookupRuntimeLicense(92, typeof(SSHClient), ref size);
				}
				catch (Exception) {}

				// Callers always get a string, never null, even when the lookup threw or found
				// nothing.
				return this.rtk ?? "";
			}
			// Null and empty values are ignored, so an existing key cannot be cleared that way.
			// Only "-" resets rtk to null.
			set {
				if (value != null && value.Length > 0) {
					rtk = value;
				}
				if (value == "-")
					rtk = null;
			}
		}
		

		/// <summary>
		/// Validates the runtime key once per instance. If validation throws, rtk_pass stays false
		/// and every later call validates again.
		/// </summary>
		private void RTKCheck(){
			if(!rtk_pass){
				LicenseHelper.ValidateRuntimeLicense(92, typeof(SSHClient), this.rtk); 
				rtk_pass = true; 
			}
		}

		#region Destructors

		System.ComponentModel.License lob;
		/// <summary>
		/// The license is nulled after Dispose so that a second Dispose call does not dispose it
		/// twice.
		/// </summary>
		private void MyDispose() {
			if (lob != null) {
				lob.Dispose();
				lob = null;
			}
			if (obj != null)
				obj.Dispose();
		}

		/// <summary>
		/// MyDispose runs first. The finally ensures the base Component still removes itself from
		/// its container and raises Disposed if that throws.
		/// </summary>
		protected override void Dispose(bool disposing) {
			try
			{
				MyDispose();
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		#endregion Destructors

	#region Events

		#region OnConnected

		private OnConnectedHandler __OnConnected;

		/// <summary>
		/// Fired immediately after a connection completes (or fails).
		/// </summary>
		[Description("Fired immediately after a connection completes (or fails).")]
		public event OnConnectedHandler OnConnected {
			// This is a lock-free subscribe: combine against a snapshot, then publish only if the
			// field still holds that snapshot. It retries if another thread changed it in between,
			// so concurrent adds are never lost.
			add {
				OnConnectedHandler handler, prevHandler;
				do {
					prevHandler = this.__OnConnected;
					handler = (OnConnectedHandler) Delegate.Combine(prevHandler, value);
				}
				while (System.Threading.Interlocked.CompareExchange(ref this.__OnConnected, handler, prevHandler) != prevHandler);
			}
			// This uses the same compare-exchange retry as add. Removing a handler that is not
			// subscribed leaves the list unchanged.
			remove {
				OnConnectedHandler handler, prevHandler;
				do {
					prevHandler = this.__OnConnected;
					handler = (OnConnectedHandler) Delegate.Remove(prevHandler, value);
				}
				while (System.Threading.Interlocked.CompareExchange(ref this.__OnConnected, handler, prevHandler) != prevHandler);
			}
		}

		/// <summary>
		/// This internal method can be used to fire the event. Note: This method is intended for internal use only, and not for use in application code.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireConnected(int statusCode, string description) {
			// When nobody is subscribed, no event args are built and the engine sees no change.
			if (__OnConnected == null)
				return;

			SSHClientConnectedEventArgs e = new SSHClientConnectedEventArgs();
			e.Charset = this.obj.GetCharset();
			e._StatusCode = statusCode;
			e._Description = description;

			try {
				// Handlers are marshalled only when a context is set and the current thread is not
				// already on it. Otherwise they run inline, which avoids posting to the same
				// context and then waiting on it.
				if ((this.invoker != null) && (this.invoker != System.Threading.SynchronizationContext.Current)) {
					this.InvokeEvent(__OnConnected, e);
				} else {
					__OnConnected(this, e);
				}
			} catch (System.Exception ex) {
				// A handler exception is wrapped with code -1, reported through Error, then raised
				// into the engine. It never escapes to the engine's caller as a raw exception.
				EngineException ce = new EngineException(ex, -1, "An unhandled error occurred in the Connected event handler: " + ex.Message);
				this.ReportEventError(ce);
				obj.SetError(ce);
			}
		}

		#endregion OnConnected

		#region OnConnectionStatus

		private OnConnectionStatusHandler __OnConnectionStatus;

		/// <summary>
		/// Fired to indicate changes in the connection state.
		/// </summary>
		[Description("Fired to indicate changes in the connection state.")]
		public event OnConnectionStatusHandler OnConnectionStatus {
			add {
				OnConnectionStatusHandler handler, prevHandler;
				do {
					prevHandler = this.__OnConnectionStatus;
					handler = (OnConnectionStatusHandler) Delegate.Combine(prevHandler, value);
				}
				while (System.Threading.Interlocked.CompareExchange(ref this.__OnConnectionStatus, handler, prevHandler) != prevHandler);
			}
			remove {
				OnConnectionStatusHandler handler, prevHandler;
				do {
					prevHandler = this.__OnConnectionStatus;
					handler = (OnConnectionStatusHandler) Delegate.Remove(prevHandler, value);
				}
				while (System.Threading.Interlocked.CompareExchange(ref this.__OnConnectionStatus, handler, prevHandler) != prevHandler);
			}
		}

		/// <summary>
		/// This internal method can be used to fire the event. Note: This method is intended for internal use only, and not for use in application code.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireConnectionStatus(string connectionEvent, int statusCode, string description) {
			if (__OnConnectionStatus == null)
				return;

			SSHClientConnectionStatusEventArgs e = new SSHClientConnectionStatusEventArgs();
			e.Charset = this.obj.GetCharset();
			e._ConnectionEvent = connectionEvent;
			e._StatusCode = statusCode;
			e._Description = description;

			try {
				if ((this.invoker != null) && (this.invoker != System.Threading.SynchronizationContext.Current)) {
					this.InvokeEvent(__OnConnectionStatus, e);
				} else {
					__OnConnectionStatus(this, e);
				}
			} catch (System.Exception ex) {
				EngineException ce = new EngineException(ex, -1, "An unhandled error occurred in the ConnectionStatus event handler: " + ex.Message);
				this.ReportEventError(ce);
				obj.SetError(ce);
			}
		}

		#endregion OnConnectionStatus

		#region OnDisconnected

		private OnDisconnectedHandler __OnDisconnected;

		/// <summary>
		/// Fired when a connection is closed.
		/// </summary>
		[Description("Fired when a connection is closed.")]
		public event OnDisconnectedHandler OnDisconnected {
			add {
				OnDisconnectedHandler handler, prevHandler;
				do {
					prevHandler = this.__OnDisconnected;
					handler = (OnDisconnectedHandler) Delegate.Combine(prevHandler, value);
				}
				while (System.Threading.Interlocked.CompareExchange(ref this.__OnDisconnected, handler, prevHandler) != prevHandler);
			}
			remove {
				OnDisconnectedHandler handler, prevHandler;
				do {
					prevHandler = this.__OnDisconnected;
					handler = (OnDisconnectedHandler) Delegate.Remove(prevHandler, value);
				}
				while (System.Threading.Interlocked.CompareExchange(ref this.__OnDisconnected, handler, prevHandler) != prevHandler);
			}
		}

		/// <summary>
		/// This internal method can be used to fire the event. Note: This method is intended for internal use only, and not for use in application code.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireDisconnected(int statusCode, string description) {
			if (__OnDisconnected == null)
				return;

			SSHClientDisconnectedEventArgs e = new SSHClientDisconnectedEventArgs();
			e.Charset = this.obj.GetCharset();
			e._StatusCode = statusCode;
			e._Description = description;

			try {
				if ((this.invoker != null) && (this.invoker != System.Threading.SynchronizationContext.Current)) {
					this.InvokeEvent(__OnDisconnected, e);
				} else {
					__OnDisconnected(this, e);
				}
			} catch (System.Exception ex) {
				EngineException ce = new EngineException(ex, -1, "An unhandled error occurred in the Disconnected event handler: " + ex.Message);
				this.ReportEventError(ce);
				obj.SetError(ce);
			}
		}

		#endregion OnDisconnected

		#region OnError

		private OnErrorHandler __OnError;

		/// <summary>
		/// Fired when information is available about errors during data delivery.
		/// </summary>
		[Description("Fired when information is available about errors during data delivery.")]
		public event OnErrorHandler OnError {
			add {
				OnErrorHandler handler, prevHandler;
				do {
					prevHandler = this.__OnError;
					handler = (OnErrorHandler) Delegate.Combine(prevHandler, value);
				}
				while (System.Threading.Interlocked.CompareExchange(ref this.__OnError, handler, prevHandler) != prevHandler);
			}
			remove {
				OnErrorHandler handler, prevHandler;
				do {
					prevHandler = this.__OnError;
					handler = (OnErrorHandler) Delegate.Remove(prevHandler, value);
				}
				while (System.Threading.Interlocked.CompareExchange(ref this.__OnError, handler, prevHandler) != prevHandler);
			}
		}

		/// <summary>
		/// This internal method can be used to fire the event. Note: This method is intended for internal use only, and not for use in application code.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			if (__OnError == null)
				return;

			SSHClientErrorEventArgs e = new SSHClientErrorEventArgs();
			e.Charset = this.obj.GetCharset();
			e._ErrorCode = errorCode;
			e._Description = description;

			try {
				if ((this.invoker != null) && (this.invoker != System.Threading.SynchronizationContext.Current)) {
					this.InvokeEvent(__OnError, e);
				} else {
					__OnError(this, e);
				}
			} catch (System.Exception ex) {
				EngineException ce = new EngineException(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
				obj.SetError(ce);
			}
		}

		#endregion OnError

		#region OnLog

		private OnLogHandler __OnLog;

		/// <summary>
		/// Fired once for each log message.
		/// </summary>
		[Description("Fired once for each log message.")]
		public event OnLogHandler OnLog {
			add {
				OnLogHandler handler, prevHandler;
				do {
					prevHandler = this.__OnLog;
					handler = (OnLogHandler) Delegate.Combine(prevHandler, value);
				}
				while (System.Threading.Interlocked.CompareExchange(ref this.__OnLog, handler, prevHandler) != prevHandler);
			}
			remove {
				OnLogHandler handler, prevHandler;
				do {
					prevHandler = this.__OnLog;
					handler = (OnLogHandler) Delegate.Remove(prevHandler, value);
				}
				while (System.Threading.Interlocked.CompareExchange(ref this.__OnLog, handler, prevHandler) != prevHandler);
			}
		}

		/// <summary>
		/// This internal method can be used to fire the event. Note: This method is intended for internal use only, and not for use in application code.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireLog(int logLevel, string message, string logType) {
			if (__OnLog == null)
				return;

			SSHClientLogEventArgs e = new SSHClientLogEventArgs();
			e.Charset = this.obj.GetCharset();
			e._LogLevel = logLevel;
			e._Message = message;
			e._LogType = logType;

			try {
				if ((this.invoker != null) && (this.invoker != System.Threading.SynchronizationContext.Current)) {
					this.InvokeEvent(__OnLog, e);
				} else {
					__OnLog(this, e);
				}
			} catch (System.Exception ex) {
				EngineException ce = new EngineException(ex, -1, "An unhandled error occurred in the Log event handler: " + ex.Message);
				this.ReportEventError(ce);
				obj.SetError(ce);
			}
		}

		#endregion OnLog

		#region OnSSHChannelClosed

		private OnSSHChannelClosedHandler __OnSSHChannelClosed;

		/// <summary>
		/// Fired when a channel is closed.
		/// </summary>
		[Description("Fired when a channel is closed.")]
		public event OnSSHChannelClosedHandler OnSSHChannelClosed {
			add {
				OnSSHChannelClosedHandler handler, prevHandler;
				do {
					prevHandler = this.__OnSSHChannelClosed;
					handler = (OnSSHChannelClosedHandler) Delegate.Combine(prevHandler, value);
				}
				while (System.Threading.Interlocked.CompareExchange(ref this.__OnSSHChannelClosed, handler, prevHandler) != prevHandler);
			}
			remove {
				OnSSHChannelClosedHandler handler, prevHandler;
				do {
					prevHandler = this.__OnSSHChannelClosed;
					handler = (OnSSHChannelClosedHandler) Delegate.Remove(prevHandler, value);
				}
				while (System.Threading.Interlocked.CompareExchange(ref this.__OnSSHChannelClosed, handler, prevHandler) != prevHandler);
			}
		}

		/// <summary>
		/// This internal method can be used to fire the event. Note: This method is intended for internal use only, and not for use in application code.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSHChannelClosed(string channelId) {
			if (__OnSSHChannelClosed == null)
				return;

			SSHClientSSHChannelClosedEventArgs e = new SSHClientSSHChannelClosedEventArgs();
			e.Charset = this.obj.GetCharset();
			e._ChannelId = channelId;

			try {
				if ((this.invoker != null) && (this.invoker != System.Threading.SynchronizationContext.Current)) {
					this.InvokeEvent(__OnSSHChannelClosed, e);
				} else {
					__OnSSHChannelClosed(this, e);
				}
			} catch (System.Exception ex) {
				EngineException ce = new EngineException(ex, -1, "An unhandled error occurred in the SSHChannelClosed event handler: " + ex.Message);
				this.ReportEventError(ce);
				obj.SetError(ce);
			}
		}

		#endregion OnSSHChannelClosed

		#region OnSSHChannelData

		private OnSSHChannelDataHandler __OnSSHChannelData;

		/// <summary>
		/// Fired when the SSHHost sends channel data to the client.
		/// </summary>
		[Description("Fired when the SSHHost sends channel data to the client.")]
		public event OnSSHChannelDataHandler OnSSHChannelData {
			add {
				OnSSHChannelDataHandler handler, prevHandler;
				do {
					prevHandler = this.__OnSSHChannelData;
					handler = (OnSSHChannelDataHandler) Delegate.Combine(prevHandler, value);
				}
				while (System.Threading.Interlocked.CompareExchange(ref this.__OnSSHChannelData, handler, prevHandler) != prevHandler);
			}
			remove {
				OnSSHChannelDataHandler handler, prevHandler;
				do {
					prevHandler = this.__OnSSHChannelData;
					handler = (OnSSHChannelDataHandler) Delegate.Remove(prevHandler, value);
				}
				while (System.Threading.Interlocked.CompareExchange(ref this.__OnSSHChannelData, handler, prevHandler) != prevHandler);
			}
		}

		/// <summary>
		/// This internal method can be used to fire the event. Note: This method is intended for internal use only, and not for use in application code.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSHChannelData(string channelId, byte[] channelData, bool channelDataEOLFound) {
			if (__OnSSHChannelData == null)
				return;

			SSHClientSSHChannelDataEventArgs e = new SSHClientSSHChannelDataEventArgs();
			e.Charset = this.obj.GetCharset();
			e._ChannelId = channelId;
			e._ChannelDataB = channelData;
			e._ChannelDataEOLFound = channelDataEOLFound;

			try {
				if ((this.invoker != null) && (this.invoker != System.Threading.SynchronizationContext.Current)) {
					this.InvokeEvent(__OnSSHChannelData, e);
				} else {
					__OnSSHChannelData(this, e);
				}
			} catch (System.Exception ex) {
				EngineException ce = new EngineException(ex, -1, "An unhandled error occurred in the SSHChannelData event handler: " + ex.Message);
				this.ReportEventError(ce);
				obj.SetError(ce);
			}
		}

		#endregion OnSSHChannelData

		#region OnSSHChannelEOF

		private OnSSHChannelEOFHandler __OnSSHChannelEOF;

		/// <summary>
		/// Fired when the remote peer signals the end of the data stream for the channel.
		/// </summary>
		[Description("Fired when the remote peer signals the end of the data stream for the channel.")]
		public event OnSSHChannelEOFHandler OnSSHChannelEOF {
			add {
				OnSSHChannelEOFHandler handler, prevHandler;
				do {
					prevHandler = this.__OnSSHChannelEOF;
					handler = (OnSSHChannelEOFHandler) Delegate.Combine(prevHandler, value);
				}
				while (System.Threading.Interlocked.CompareExchange(ref this.__OnSSHChannelEOF, handler, prevHandler) != prevHandler);
			}
			remove {
				OnSSHChannelEOFHandler handler, prevHandler;
				do {
					prevHandler = this.__OnSSHChannelEOF;
					handler = (OnSSHChannelEOFHandler) Delegate.Remove(prevHandler, value);
				}
				while (System.Threading.Interlocked.CompareExchange(ref this.__OnSSHChannelEOF, handler, prevHandler) != prevHandler);
			}
		}

		/// <summary>
		/// This internal method can be used to fire the event. Note: This method is intended for internal use only, and not for use in application code.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSHChannelEOF(string channelId) {
			if (__OnSSHChannelEOF == null)
				return;

			SSHClientSSHChannelEOFEventArgs e = new SSHClientSSHChannelEOFEventArgs();
			e.Charset = this.obj.GetCharset();
			e._ChannelId = channelId;

			try {
				if ((this.invoker != null) && (this.invoker != System.Threading.SynchronizationContext.Current)) {
					this.InvokeEvent(__OnSSHChannelEOF, e);
				} else {
					__OnSSHChannelEOF(this, e);
				}
			} catch (System.Exception ex) {
				EngineException ce = new EngineException(ex, -1, "An unhandled error occurred in the SSHChannelEOF event handler: " + ex.Message);
				this.ReportEventError(ce);
				obj.SetError(ce);
			}
		}

		#endregion OnSSHChannelEOF

		#region OnSSHChannelOpened

		private OnSSHChannelOpenedHandler __OnSSHChannelOpened;

		/// <summary>
		/// Fired when a channel is successfully opened.
		/// </summary>
		[Description("Fired when a channel is successfully opened.")]
		public event OnSSHChannelOpenedHandler OnSSHChannelOpened {
			add {
				OnSSHChannelOpenedHandler handler, prevHandler;
				do {
					prevHandler = this.__OnSSHChannelOpened;
					handler = (OnSSHChannelOpenedHandler) Delegate.Combine(prevHandler, value);
				}
				while (System.Threading.Interlocked.CompareExchange(ref this.__OnSSHChannelOpened, handler, prevHandler) != prevHandler);
			}
			remove {
				OnSSHChannelOpenedHandler handler, prevHandler;
				do {
					prevHandler = this.__OnSSHChannelOpened;
					handler = (OnSSHChannelOpenedHandler) Delegate.Remove(prevHandler, value);
				}
				while (System.Threading.Interlocked.CompareExchange(ref this.__OnSSHChannelOpened, handler, prevHandler) != prevHandler);
			}
		}

		/// <summary>
		/// This internal method can be used to fire the event. Note: This method is intended for internal use only, and not for use in application code.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSHChannelOpened(string channelId) {
			if (__OnSSHChannelOpened == null)
				return;

			SSHClientSSHChannelOpenedEventArgs e = new SSHClientSSHChannelOpenedEventArgs();
			e.Charset = this.obj.GetCharset();
			e._ChannelId = channelId;

			try {
				if ((this.invoker != null) && (this.invoker != System.Threading.SynchronizationContext.Current)) {
					this.InvokeEvent(__OnSSHChannelOpened, e);
				} else {
					__OnSSHChannelOpened(this, e);
				}
			} catch (System.Exception ex) {
				EngineException ce = new EngineException(ex, -1, "An unhandled error occurred in the SSHChannelOpened event handler: " + ex.Message);
				this.ReportEventError(ce);
				obj.SetError(ce);
			}
		}

		#endregion OnSSHChannelOpened

		#region OnSSHChannelOpenRequest

		private OnSSHChannelOpenRequestHandler __OnSSHChannelOpenRequest;

		/// <summary>
		/// Fired when a host attempts to open a new channel.
		/// </summary>
		[Description("Fired when a host attempts to open a new channel.")]
		public event OnSSHChannelOpenRequestHandler OnSSHChannelOpenRequest {
			add {
				OnSSHChannelOpenRequestHandler handler, prevHandler;
				do {
					prevHandler = this.__OnSSHChannelOpenRequest;
					handler = (OnSSHChannelOpenRequestHandler) Delegate.Combine(prevHandler, value);
				}
				while (System.Threading.Interlocked.CompareExchange(ref this.__OnSSHChannelOpenRequest, handler, prevHandler) != prevHandler);
			}
			remove {
				OnSSHChannelOpenRequestHandler handler, prevHandler;
				do {
					prevHandler = this.__OnSSHChannelOpenRequest;
					handler = (OnSSHChannelOpenRequestHandler) Delegate.Remove(prevHandler, value);
				}
				while (System.Threading.Interlocked.CompareExchange(ref this.__OnSSHChannelOpenRequest, handler, prevHandler) != prevHandler);
			}
		}

		/// <summary>
		/// This internal method can be used to fire the event. Note: This method is intended for internal use only, and not for use in application code.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSHChannelOpenRequest(string channelId, string service, byte[] parameters, bool[] accept) {
			if (__OnSSHChannelOpenRequest == null)
				return;

			SSHClientSSHChannelOpenRequestEventArgs e = new SSHClientSSHChannelOpenRequestEventArgs();
			e.Charset = this.obj.GetCharset();
			e._ChannelId = channelId;
			e._Service = service;
			e._ParametersB = parameters;
			// The engine passes Accept as a one-element array so the handler's choice can flow
			// back. It is seeded with the engine's default here.
			e._Accept = accept[0];

			try {
				if ((this.invoker != null) && (this.invoker != System.Threading.SynchronizationContext.Current)) {
					this.InvokeEvent(__OnSSHChannelOpenRequest, e);
				} else {
					__OnSSHChannelOpenRequest(this, e);
				}
			} catch (System.Exception ex) {
				EngineException ce = new EngineException(ex, -1, "An unhandled error occurred in the SSHChannelOpenRequest event handler: " + ex.Message);
				this.ReportEventError(ce);
				obj.SetError(ce);
			}

			// This copy runs even if the handler threw, so Accept keeps whatever value was last
			// set on the args.
			accept[0] = e._Accept;
		}

		#endregion OnSSHChannelOpenRequest

		#region OnSSHChannelReadyToSend

		private OnSSHChannelReadyToSendHandler __OnSSHChannelReadyToSend;

		/// <summary>
		/// Fired when the component is ready to send data.
		/// </summary>
		[Description("Fired when the component is ready to send data.")]
		public event OnSSHChannelReadyToSendHandler OnSSHChannelReadyToSend {
			add {
				OnSSHChannelReadyToSendHandler handler, prevHandler;
				do {
					prevHandler = this.__OnSSHChannelReadyToSend;
					handler = (OnSSHChannelReadyToSendHandler) Delegate.Combine(prevHandler, value);
				}
				while (System.Threading.Interlocked.CompareExchange(ref this.__OnSSHChannelReadyToSend, handler, prevHandler) != prevHandler);
			}
			remove {
				OnSSHChannelReadyToSendHandler handler, prevHandler;
				do {
					prevHandler = this.__OnSSHChannelReadyToSend;
					handler = (OnSSHChannelReadyToSendHandler) Delegate.Remove(prevHandler, value);
				}
				while (System.Threading.Interlocked.CompareExchange(ref this.__OnSSHChannelReadyToSend, handler, prevHandler) != prevHandler);
			}
		}

		/// <summary>
		/// This internal method can be used to fire the event. Note: This method is intended for internal use only, and not for use in application code.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSHChannelReadyToSend(string channelId) {
			if (__OnSSHChannelReadyToSend == null)
				return;

			SSHClientSSHChannelReadyToSendEventArgs e = new SSHClientSSHChannelReadyToSendEventArgs();
			e.Charset = this.obj.GetCharset();
			e._ChannelId = channelId;

			try {
				if ((this.invoker != null) && (this.invoker != System.Threading.SynchronizationContext.Current)) {
					this.InvokeEvent(__OnSSHChannelReadyToSend, e);
				} else {
					__OnSSHChannelReadyToSend(this, e);
				}
			} catch (System.Exception ex) {
				EngineException ce = new EngineException(ex, -1, "An unhandled error occurred in the SSHChannelReadyToSend event handler: " + ex.Message);
				this.ReportEventError(ce);
				obj.SetError(ce);
			}
		}

		#endregion OnSSHChannelReadyToSend

		#region OnSSHChannelRequest

		private OnSSHChannelRequestHandler __OnSSHChannelRequest;

		/// <summary>
		/// Fired when the SSHHost sends a channel request to the client.
		/// </summary>
		[Description("Fired when the SSHHost sends a channel request to the client.")]
		public event OnSSHChannelRequestHandler OnSSHChannelRequest {
			add {
				OnSSHChannelRequestHandler handler, prevHandler;
				do {
					prevHandler = this.__OnSSHChannelRequest;
					handler = (OnSSHChannelRequestHandler) Delegate.Combine(prevHandler, value);
				}
				while (System.Threading.Interlocked.CompareExchange(ref this.__OnSSHChannelRequest, handler, prevHandler) != prevHandler);
			}
			remove {
				OnSSHChannelRequestHandler handler, prevHandler;
				do {
					prevHandler = this.__OnSSHChannelRequest;
					handler = (OnSSHChannelRequestHandler) Delegate.Remove(prevHandler, value);
				}
				while (System.Threading.Interlocked.CompareExchange(ref this.__OnSSHChannelRequest, handler, prevHandler) != prevHandler);
			}
		}

		/// <summary>
		/// This internal method can be used to fire the event. Note: This method is intended for internal use only, and not for use in application code.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSHChannelRequest(string channelId, string requestType, byte[] packet, bool[] success) {
			if (__OnSSHChannelRequest == null)
				return;

			SSHClientSSHChannelRequestEventArgs e = new SSHClientSSHChannelRequestEventArgs();
			e.Charset = this.obj.GetCharset();
			e._ChannelId = channelId;
			e._RequestType = requestType;
			e._PacketB = packet;
			// Success works like Accept: it is seeded from success[0] and written back after the
			// handler, including after a handler exception.
			e._Success = success[0];

			try {
				if ((this.invoker != null) && (this.invoker != System.Threading.SynchronizationContext.Current)) {
					this.InvokeEvent(__OnSSHChannelRequest, e);
				} else {
					__OnSSHChannelRequest(this, e);
				}
			} catch (System.Exception ex) {
				EngineException ce = new EngineException(ex, -1, "An unhandled error occurred in the SSHChannelRequest event handler: " + ex.Message);
				this.ReportEventError(ce);
				obj.SetError(ce);
			}

			success[0] = e._Success;
		}

		#endregion OnSSHChannelRequest

		#region OnSSHChannelRequested

		private OnSSHChannelRequestedHandler __OnSSHChannelRequested;

		/// <summary>
		/// Fired if the SSHChannelRequest was successful; any further processing for the channel request should be done here.
		/// </summary>
		[Description("Fired if the SSHChannelRequest was successful; any further processing for the channel request should be done here.")]
		public event OnSSHChannelRequestedHandler OnSSHChannelRequested {
			add {
				OnSSHChannelRequestedHandler handler, prevHandler;
				do {
					prevHandler = this.__OnSSHChannelRequested;
					handler = (OnSSHChannelRequestedHandler) Delegate.Combine(prevHandler, value);
				}
				while (System.Threading.Interlocked.CompareExchange(ref this.__OnSSHChannelRequested, handler, prevHandler) != prevHandler);
			}
			remove {
				OnSSHChannelRequestedHandler handler, prevHandler;
				do {
					prevHandler = this.__OnSSHChannelRequested;
					handler = (OnSSHChannelRequestedHandler) Delegate.Remove(prevHandler, value);
				}
				while (System.Threading.Interlocked.CompareExchange(ref this.__OnSSHChannelRequested, handler, prevHandler) != prevHandler);
			}
		}

		/// <summary>
		/// This internal method can be used to fire the event. Note: This method is intended for internal use only, and not for use in application code.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSHChannelRequested(string channelId, string requestType, byte[] packet) {
			if (__OnSSHChannelRequested == null)
				return;

			SSHClientSSHChannelRequestedEventArgs e = new SSHClientSSHChannelRequestedEventArgs();
			e.Charset = this.obj.GetCharset();
			e._ChannelId = channelId;
			e._RequestType = requestType;
			e._PacketB = packet;

			try {
				if ((this.invoker != null) && (this.invoker != System.Threading.SynchronizationContext.Current)) {
					this.InvokeEvent(__OnSSHChannelRequested, e);
				} else {
					__OnSSHChannelRequested(this, e);
				}
			} catch (System.Exception ex) {
				EngineException ce = new EngineException(ex, -1, "An unhandled error occurred in the SSHChannelRequested event handler: " + ex.Message);
				this.ReportEventError(ce);
				obj.SetError(ce);
			}
		}

		#endregion OnSSHChannelRequested

		#region OnSSHCustomAuth

		private OnSSHCustomAuthHandler __OnSSHCustomAuth;

		/// <summary>
		/// Fired when the component is doing a custom authentication.
		/// </summary>
		[Description("Fired when the component is doing a custom authentication.")]
		public event OnSSHCustomAuthHandler OnSSHCustomAuth {
			add {
				OnSSHCustomAuthHandler handler, prevHandler;
				do {
					prevHandler = this.__OnSSHCustomAuth;
					handler = (OnSSHCustomAuthHandler) Delegate.Combine(prevHandler, value);
				}
				while (System.Threading.Interlocked.CompareExchange(ref this.__OnSSHCustomAuth, handler, prevHandler) != prevHandler);
			}
			remove {
				OnSSHCustomAuthHandler handler, prevHandler;
				do {
					prevHandler = this.__OnSSHCustomAuth;
					handler = (OnSSHCustomAuthHandler) Delegate.Remove(prevHandler, value);
				}
				while (System.Threading.Interlocked.CompareExchange(ref this.__OnSSHCustomAuth, handler, prevHandler) != prevHandler);
			}
		}

		/// <summary>
		/// This internal method can be used to fire the event. Note: This method is intended for internal use only, and not for use in application code.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSHCustomAuth(string[] packet) {
			if (__OnSSHCustomAuth == null)
				return;

			SSHClientSSHCustomAuthEventArgs e = new SSHClientSSHCustomAuthEventArgs();
			e.Charset = this.obj.GetCharset();
			// The packet is exchanged by reference through packet[0], so a handler can replace the
			// custom auth data the engine sends.
			e._Packet = packet[0];

			try {
				if ((this.invoker != null) && (this.invoker != System.Threading.SynchronizationContext.Current)) {
					this.InvokeEvent(__OnSSHCustomAuth, e);
				} else {
					__OnSSHCustomAuth(this, e);
				}
			} catch (System.Exception ex) {
				EngineException ce = new EngineException(ex, -1, "An unhandled error occurred in the SSHCustomAuth event handler: " + ex.Message);
				this.ReportEventError(ce);
				obj.SetError(ce);
			}

			packet[0] = e._Packet;
		}

		#endregion OnSSHCustomAuth

		#region OnSSHKeyboardInteractive

		private OnSSHKeyboardInteractiveHandler __OnSSHKeyboardInteractive;

		/// <summary>
		/// Fired when the component receives a request for user input from the server.
		/// </summary>
		[Description("Fired when the component receives a request for user input from the server.")]
		public event OnSSHKeyboardInteractiveHandler OnSSHKeyboardInteractive {
			add {
				OnSSHKeyboardInteractiveHandler handler, prevHandler;
				do {
					prevHandler = this.__OnSSHKeyboardInteractive;
					handler = (OnSSHKeyboardInteractiveHandler) Delegate.Combine(prevHandler, value);
				}
				while (System.Threading.Interlocked.CompareExchange(ref this.__OnSSHKeyboardInteractive, handler, prevHandler) != prevHandler);
			}
			remove {
				OnSSHKeyboardInteractiveHandler handler, prevHandler;
				do {
					prevHandler = this.__OnSSHKeyboardInteractive;
					handler = (OnSSHKeyboardInteractiveHandler) Delegate.Remove(prevHandler, value);
				}
				while (System.Threading.Interlocked.CompareExchange(ref this.__OnSSHKeyboardInteractive, handler, prevHandler) != prevHandler);
			}
		}

		/// <summary>
		/// This internal method can be used to fire the event. Note: This method is intended for internal use only, and not for use in application code.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSHKeyboardInteractive(string name, string instructions, string prompt, string[] response, bool echoResponse) {
			if (__OnSSHKeyboardInteractive == null)
				return;

			SSHClientSSHKeyboardInteractiveEventArgs e = new SSHClientSSHKeyboardInteractiveEventArgs();
			e.Charset = this.obj.GetCharset();
			e._Name = name;
			e._Instructions = instructions;
			e._Prompt = prompt;
			// A keyboard-interactive reply flows back to the engine through response[0]. If no
			// handler is attached, the method returns early and response[0] is left unchanged.
			e._Response = response[0];
			e._EchoResponse = echoResponse;

			try {
				if ((this.invoker != null) && (this.invoker != System.Threading.SynchronizationContext.Current)) {
					this.InvokeEvent(__OnSSHKeyboardInteractive, e);
				} else {
					__OnSSHKeyboardInteractive(this, e);
				}
			} catch (System.Exception ex) {
				EngineException ce = new EngineException(ex, -1, "An unhandled error occurred in the SSHKeyboardInteractive event handler: " + ex.Message);
				this.ReportEventError(ce);
				obj.SetError(ce);
			}

			response[0] = e._Response;
		}

		#endregion OnSSHKeyboardInteractive

		#region OnSSHServerAuthentication

		private OnSSHServerAuthenticationHandler __OnSSHServerAuthentication;

		/// <summary>
		/// Fired after the server presents its public key to the client.
		/// </summary>
		[Description("Fired after the server presents its public key to the client.")]
		public event OnSSHServerAuthenticationHandler OnSSHServerAuthentication {
			add {
				OnSSHServerAuthenticationHandler handler, prevHandler;
				do {
					prevHandler = this.__OnSSHServerAuthentication;
					handler = (OnSSHServerAuthenticationHandler) Delegate.Combine(prevHandler, value);
				}
				while (System.Threading.Interlocked.CompareExchange(ref this.__OnSSHServerAuthentication, handler, prevHandler) != prevHandler);
			}
			remove {
				OnSSHServerAuthenticationHandler handler, prevHandler;
				do {
					prevHandler = this.__OnSSHServerAuthentication;
					handler = (OnSSHServerAuthenticationHandler) Delegate.Remove(prevHandler, value);
				}
				while (System.Threading.Interlocked.CompareExchange(ref this.__OnSSHServerAuthentication, handler, prevHandler) != prevHandler);
			}
		}

		/// <summary>
		/// This internal method can be used to fire the event. Note: This method is intended for internal use only, and not for use in application code.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSHServerAuthentication(byte[] hostKey, string fingerprint, string keyAlgorithm, string certSubject, string certIssuer, string status, bool[] accept) {
			if (__OnSSHServerAuthentication == null)
				return;

			SSHClientSSHServerAuthenticationEventArgs e = new SSHClientSSHServerAuthenticationEventArgs();
			e.Charset = this.obj.GetCharset();
			e._HostKeyB = hostKey;
			e._Fingerprint = fingerprint;
			e._KeyAlgorithm = keyAlgorithm;
			e._CertSubject = certSubject;
			e._CertIssuer = certIssuer;
			e._Status = status;
			// The host key is accepted or rejected through accept[0]. With no subscriber the
			// method returns early, so the engine's own default decides.
			e._Accept = accept[0];

			try {
				if ((this.invoker != null) && (this.invoker != System.Threading.SynchronizationContext.Current)) {
					this.InvokeEvent(__OnSSHServerAuthentication, e);
				} else {
					__OnSSHServerAuthentication(this, e);
				}
			} catch (System.Exception ex) {
				EngineException ce = new EngineException(ex, -1, "An unhandled error occurred in the SSHServerAuthentication event handler: " + ex.Message);
				this.ReportEventError(ce);
				obj.SetError(ce);
			}

			// This is written back even after a handler exception, so a handler that set Accept
			// before throwing still has its choice applied.
			accept[0] = e._Accept;
		}

		#endregion OnSSHServerAuthentication

		#region OnSSHStatus

		private OnSSHStatusHandler __OnSSHStatus;

		/// <summary>
		/// Fired to track the progress of the secure connection.
		/// </summary>
		[Description("Fired to track the progress of the secure connection.")]
		public event OnSSHStatusHandler OnSSHStatus {
			add {
				OnSSHStatusHandler handler, prevHandler;
				do {
					prevHandler = this.__OnSSHStatus;
					handler = (OnSSHStatusHandler) Delegate.Combine(prevHandler, value);
				}
				while (System.Threading.Interlocked.CompareExchange(ref this.__OnSSHStatus, handler, prevHandler) != prevHandler);
			}
			remove {
				OnSSHStatusHandler handler, prevHandler;
				do {
					prevHandler = this.__OnSSHStatus;
					handler = (OnSSHStatusHandler) Delegate.Remove(prevHandler, value);
				}
				while (System.Threading.Interlocked.CompareExchange(ref this.__OnSSHStatus, handler, prevHandler) != prevHandler);
			}
		}

		/// <summary>
		/// This internal method can be used to fire the event. Note: This method is intended for internal use only, and not for use in application code.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSHStatus(string message) {
			if (__OnSSHStatus == null)
				return;

			SSHClientSSHStatusEventArgs e = new SSHClientSSHStatusEventArgs();
			e.Charset = this.obj.GetCharset();
			e._Message = message;

			try {
				if ((this.invoker != null) && (this.invoker != System.Threading.SynchronizationContext.Current)) {
					this.InvokeEvent(__OnSSHStatus, e);
				} else {
					__OnSSHStatus(this, e);
				}
			} catch (System.Exception ex) {
				EngineException ce = new EngineException(ex, -1, "An unhandled error occurred in the SSHStatus event handler: " + ex.Message);
				this.ReportEventError(ce);
				obj.SetError(ce);
			}
		}

		#endregion OnSSHStatus

		/// <summary>
		/// Routes an exception from another event's handler to the Error subscribers. It calls
		/// __OnError directly on the current thread without going through InvokeThrough, and leaves
		/// Charset unset on the args.
		/// </summary>
		private void ReportEventError(EngineException ce) {
			if (this.__OnError == null)
				return;

			SSHClientErrorEventArgs e = new SSHClientErrorEventArgs();
			e._ErrorCode = ce.GetErrorCode();
			e._Description = ce.GetDescription();
			// If this Error handler throws, the exception propagates into the catch of the event
			// being fired, so RaiseError is then skipped for that failure.
			__OnError(this, e);
		}

		#endregion Events

		#region Properties

		/// <summary>
		/// If set to a valid Control, all event calls are synchronized through it.
		/// </summary>
		[DefaultValue(null)]
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		[Browsable(true)]
		public System.Threading.SynchronizationContext InvokeThrough
		{
			get { return this.invoker; }
			// Setting null makes all events fire inline on the engine's thread again.
			set { this.invoker = value; }
		}
		private System.Threading.SynchronizationContext invoker;

		/// <summary>
		/// Runs a handler on the InvokeThrough context and blocks the firing thread until it has
		/// finished. This keeps event order and lets out-values such as Accept or Response be read
		/// back straight after the call. The wait polls in 10 ms steps while holding syncObj, so a
		/// context that never runs posted work stalls the firing thread.
		/// </summary>
		private void InvokeEvent(Delegate onEventDelegate, object onEventArgs) {
			lock (syncObj) {
				bool finished = false;
				System.Exception error = null;

				// Post queues the work and returns at once, so the loop below does the waiting.
				// Post is used here rather than Send.
				invoker.Post(new System.Threading.SendOrPostCallback((object obj) => {
					try {
						onEventDelegate.DynamicInvoke(this, onEventArgs);
					} catch (System.Exception ex) {
						error = (ex is System.Reflection.TargetInvocationException && ex.InnerException != null) ? ex.InnerException : ex;
					} finally {
						// This is set in finally so that the wait loop ends even when the handler
						// throws.
						finished = true;
					}
				}), null);

				// The loop rechecks the flag every 10 ms rather than waiting for a pulse, because
				// nothing in the callback signals syncObj.
				while (!finished) {
					SftpClient.ThreadHelper.Wait(syncObj, 10);
				}
				if (error != null)
					throw error;
			}
		}

		/// <summary>
		/// Gets or sets an object that can be used to synchronize access to this component.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		public object SyncRoot
		{
			get { return obj.GetSyncRoot(); }
			// The engine stores the new root itself; the getter reads it back from the engine, not
			// from a field here.
			set { obj.SetSyncRoot(value); }
		}

		/// <summary>
		/// The collection of currently open channels.
		/// </summary>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("SSHClient")]
		[Description("The collection of currently open channels.")]
		public SSHChannelMap Channels
		{
			// Each read wraps the engine's current channels in a new SSHChannelMap, so callers get
			// a fresh wrapper each time rather than a shared cached instance.
			get {
				try {
					return new SSHChannelMap(obj.GetChannels());
				}
				catch(SftpClient.EngineException e) {
					// Engine errors are rethrown as RaldaRixException tagged with the component
					// name, so callers only need to catch one exception type.
					throw new RaldaRixException(e, "SSHClient");
				}
			}

		}

		/// <summary>
		/// Whether the component is connected.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("SSHClient")]
		[Description("Whether the component is connected.")]
		[ReadOnly(true)]
		[DefaultValue(false)]
		public bool Connected
		{
			get {
				try {
					return obj.IsConnected();
				}
				catch(SftpClient.EngineException e) {
					throw new RaldaRixException(e, "SSHClient");
				}
			}

		}

		/// <summary>
		/// A set of properties related to firewall access.
		/// </summary>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("SSHClient")]
		[Description("A set of properties related to firewall access.")]
		public Firewall Firewall
		{
			get {
				try {
					FirewallSettings2 ret = obj.GetFirewall();
					// A null engine firewall maps to a null property rather than an empty
					// Firewall. ShouldSerializeFirewall depends on this.
					return ret == null ? null : new Firewall(ret);
				}
				catch(SftpClient.EngineException e) {
					throw new RaldaRixException(e, "SSHClient");
				}
			}
			set {
				try {
					// Null is passed through, so assigning null clears the firewall settings in
					// the engine.
					obj.SetFirewall(value == null ? null : value.Unwrap());
				}
				catch(SftpClient.EngineException e) {
					throw new RaldaRixException(e, "SSHClient");
				}
			}
		}

		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeFirewall() { return Firewall != null; }

		/// <summary>
		/// The name of the local host or user-assigned IP interface through which connections are initiated or accepted.
		/// </summary>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("SSHClient")]
		[Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
		[DefaultValue("")]
		public string LocalHost
		{
			get {
				try {
					return obj.GetLocalHost();
				}
				catch(SftpClient.EngineException e) {
					throw new RaldaRixException(e, "SSHClient");
				}
			}
			set {
				try {
					obj.SetLocalHost(value);
				}
				catch(SftpClient.EngineException e) {
					throw new RaldaRixException(e, "SSHClient");
				}
			}
		}

		/// <summary>
		/// The TCP port in the local host where the component binds.
		/// </summary>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("SSHClient")]
		[Description("The TCP port in the local host where the component binds.")]
		[DefaultValue(0)]
		public int LocalPort
		{
			get {
				try {
					return obj.GetLocalPort();
				}
				catch(SftpClient.EngineException e) {
					throw new RaldaRixException(e, "SSHClient");
				}
			}
			set {
				try {
					obj.SetLocalPort(value);
				}
				catch(SftpClient.EngineException e) {
					throw new RaldaRixException(e, "SSHClient");
				}
			}
		}

		/// <summary>
		/// Instructs the component to accept the server host key that matches the supplied key.
		/// </summary>
		[Browsable(true)]
		[Editor(typeof(nsoftware.RaldaRix.CertificateUITypeEditor), typeof(UITypeEditor))]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("SSHClient")]
		[Description("Instructs the component to accept the server host key that matches the supplied key.")]
		public Certificate SSHAcceptServerHostKey
		{
			get {
				try {
					NativeCertificate ret = obj.GetAcceptServerHostKey();
					// Without an accepted host key this returns null. The designer then skips
					// serializing the property.
					return ret == null ? null : new Certificate(ret);
				}
				catch(SftpClient.EngineException e) {
					throw new RaldaRixException(e, "SSHClient");
				}
			}
			set {
				try {
					// Assigning null clears the accepted host key, leaving the decision to the
					// server authentication event.
					obj.SetAcceptServerHostKey(value == null ? null : value.Unwrap());
				}
				catch(SftpClient.EngineException e) {
					throw new RaldaRixException(e, "SSHClient");
				}
			}
		}

		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSHAcceptServerHostKey() { return SSHAcceptServerHostKey != null; }

		/// <summary>
		/// The authentication method to be used with the component when calling <see cref="nsoftware.RaldaRix.SSHClient.SSHLogon(string, int)">SSHLogon</see> .
		/// </summary>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("SSHClient")]
		[Description("The authentication method to be used with the component when calling SSHLogon .")]
		[DefaultValue(SSHClientSSHAuthModes.amPassword)]
		public SSHClientSSHAuthModes SSHAuthMode
		{
			get {
				try {
					// The engine's integer is cast straight to the enum, so a value outside the
					// defined members comes back as a bare number.
					return (SSHClientSSHAuthModes) obj.GetUserAuthMode();
				}
				catch(SftpClient.EngineException e) {
					throw new RaldaRixException(e, "SSHClient");
				}
			}
			set {
				try {
					obj.SetUserAuthMode((int) value);
				}
				catch(SftpClient.EngineException e) {
					throw new RaldaRixException(e, "SSHClient");
				}
			}
		}

		/// <summary>
		/// A certificate to be used for authenticating the <see cref="nsoftware.RaldaRix.SSHClient.SSHUser">SSHUser</see> .
		/// </summary>
		[Browsable(true)]
		[Editor(typeof(nsoftware.RaldaRix.CertificateUITypeEditor), typeof(UITypeEditor))]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("SSHClient")]
		[Description("A certificate to be used for authenticating the SSHUser .")]
		public Certificate SSHCert
		{
			get {
				try {
					NativeCertificate ret = obj.GetSshCert();
					return ret == null ? null : new Certificate(ret);
				}
				catch(SftpClient.EngineException e) {
					throw new RaldaRixException(e, "SSHClient");
				}
			}
			set {
				try {
					obj.SetSshCert(value == null ? null : value.Unwrap());
				}
				catch(SftpClient.EngineException e) {
					throw new RaldaRixException(e, "SSHClient");
				}
			}
		}

		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSHCert() { return SSHCert != null; }

		/// <summary>
		/// The comma-separated list containing all allowable compression algorithms.
		/// </summary>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("SSHClient")]
		[Description("The comma-separated list containing all allowable compression algorithms.")]
		[DefaultValue("none,zlib")]
		public string SSHCompressionAlgorithms
		{
			get {
				try {
					return obj.GetCompressionAlgorithms();
				}
				catch(SftpClient.EngineException e) {
					throw new RaldaRixException(e, "SSHClient");
				}
			}
			set {
				try {
					obj.SetCompressionAlgorithms(value);
				}
				catch(SftpClient.EngineException e) {
					throw new RaldaRixException(e, "SSHClient");
				}
			}
		}

		/// <summary>
		/// The comma-separated list containing all allowable encryption algorithms.
		/// </summary>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("SSHClient")]
		[Description("The comma-separated list containing all allowable encryption algorithms.")]
		[DefaultValue("aes256-ctr,aes192-ctr,aes128-ctr,3des-ctr,arcfour256,arcfour128,arcfour,aes256-gcm@openssh.com,aes128-gcm@openssh.com,chacha20-poly1305@openssh.com")]
		public string SSHEncryptionAlgorithms
		{
			get {
				try {
					return obj.GetEncryptionAlgorithms();
				}
				catch(SftpClient.EngineException e) {
					throw new RaldaRixException(e, "SSHClient");
				}
			}
			set {
				try {
					obj.SetEncryptionAlgorithms(value);
				}
				catch(SftpClient.EngineException e) {
					throw new RaldaRixException(e, "SSHClient");
				}
			}
		}

		/// <summary>
		/// The address of the Secure Shell (SSH) host.
		/// </summary>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("SSHClient")]
		[Description("The address of the Secure Shell (SSH) host.")]
		[DefaultValue("")]
		public string SSHHost
		{
			get {
				try {
					return obj.GetSshHost();
				}
				catch(SftpClient.EngineException e) {
					throw new RaldaRixException(e, "SSHClient");
				}
			}
			set {
				try {
					obj.SetSshHost(value);
				}
				catch(SftpClient.EngineException e) {
					throw new RaldaRixException(e, "SSHClient");
				}
			}
		}

		/// <summary>
		/// The comma-separated list containing all allowable key exchange algorithms.
		/// </summary>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("SSHClient")]
		[Description("The comma-separated list containing all allowable key exchange algorithms.")]
		[DefaultValue("curve25519-sha256,curve25519-sha256@libssh.org,diffie-hellman-group-exchange-sha256,diffie-hellman-group14-sha256,diffie-hellman-group16-sha512,diffie-hellman-group18-sha512,ecdh-sha2-nistp256,ecdh-sha2-nistp384,ecdh-sha2-nistp521,diffie-hellman-group-exchange-sha1,diffie-hellman-group14-sha1,diffie-hellman-group1-sha1,gss-group14-sha256-toWM5Slw5Ew8Mqkay+al2g==,gss-group16-sha512-toWM5Slw5Ew8Mqkay+al2g==,gss-nistp256-sha256-toWM5Slw5Ew8Mqkay+al2g==,gss-curve25519-sha256-toWM5Slw5Ew8Mqkay+al2g==,gss-group14-sha1-toWM5Slw5Ew8Mqkay+al2g==,gss-gex-sha1-toWM5Slw5Ew8Mqkay+al2g==")]
		public string SSHKeyExchangeAlgorithms
		{
			get {
				try {
					return obj.GetKexAlgorithms();
				}
				catch(SftpClient.EngineException e) {
					throw new RaldaRixException(e, "SSHClient");
				}
			}
			set {
				try {
					obj.SetKexAlgorithms(value);
				}
				catch(SftpClient.EngineException e) {
					throw new RaldaRixException(e, "SSHClient");
				}
			}
		}

		/// <summary>
		/// The comma-separated list containing all allowable message authentication algorithms.
		/// </summary>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("SSHClient")]
		[Description("The comma-separated list containing all allowable message authentication algorithms.")]
		[DefaultValue("hmac-sha2-256,hmac-sha2-512,hmac-sha1,hmac-md5,hmac-ripemd160,hmac-sha1-96,hmac-md5-96,hmac-sha2-256-96,hmac-sha2-512-96,hmac-ripemd160-96,hmac-sha2-256-etm@openssh.com,hmac-sha2-512-etm@openssh.com,hmac-sha2-256-96-etm@openssh.com,hmac-sha2-512-96-etm@openssh.com,umac-64@openssh.com,umac-64-etm@openssh.com,umac-128@openssh.com,umac-128-etm@openssh.com")]
		public string SSHMacAlgorithms
		{
			get {
				try {
					return obj.GetMacAlgorithms();
				}
				catch(SftpClient.EngineException e) {
					throw new RaldaRixException(e, "SSHClient");
				}
			}
			set {
				try {
					obj.SetMacAlgorithms(value);
				}
				catch(SftpClient.EngineException e) {
					throw new RaldaRixException(e, "SSHClient");
				}
			}
		}

		/// <summary>
		/// The password for Secure Shell (SSH) password-based authentication.
		/// </summary>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("SSHClient")]
		[Description("The password for Secure Shell (SSH) password-based authentication.")]
		[DefaultValue("")]
		public string SSHPassword
		{
			get {
				try {
					return obj.GetPassword();
				}
				catch(SftpClient.EngineException e) {
					throw new RaldaRixException(e, "SSHClient");
				}
			}
			set {
				try {
					obj.SetPassword(value);
				}
				catch(SftpClient.EngineException e) {
					throw new RaldaRixException(e, "SSHClient");
				}
			}
		}

		/// <summary>
		/// The port on the Secure Shell (SSH) server where the SSH service is running; by default, 22.
		/// </summary>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("SSHClient")]
		[Description("The port on the Secure Shell (SSH) server where the SSH service is running; by default, 22.")]
		[DefaultValue(22)]
		public int SSHPort
		{
			get {
				try {
					return obj.GetSshPort();
				}
				catch(SftpClient.EngineException e) {
					throw new RaldaRixException(e, "SSHClient");
				}
			}
			set {
				try {
					obj.SetSshPort(value);
				}
				catch(SftpClient.EngineException e) {
					throw new RaldaRixException(e, "SSHClient");
				}
			}
		}

		/// <summary>
		/// The comma-separated list containing all allowable public key algorithms for the Secure Shell (SSH) server's public key.
		/// </summary>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("SSHClient")]
		[Description("The comma-separated list containing all allowable public key algorithms for the Secure Shell (SSH) server's public key.")]
		[DefaultValue("ssh-ed25519,ecdsa-sha2-nistp256,ecdsa-sha2-nistp384,ecdsa-sha2-nistp521,rsa-sha2-256,rsa-sha2-512,ssh-rsa,ssh-ed448,ssh-dss,x509v3-sign-rsa,x509v3-sign-dss")]
		public string SSHPublicKeyAlgorithms
		{
			get {
				try {
					return obj.GetPublicKeyAlgorithms();
				}
				catch(SftpClient.EngineException e) {
					throw new RaldaRixException(e, "SSHClient");
				}
			}
			set {
				try {
					obj.SetPublicKeyAlgorithms(value);
				}
				catch(SftpClient.EngineException e) {
					throw new RaldaRixException(e, "SSHClient");
				}
			}
		}

		/// <summary>
		/// The username for Secure Shell (SSH) authentication.
		/// </summary>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("SSHClient")]
		[Description("The username for Secure Shell (SSH) authentication.")]
		[DefaultValue("")]
		public string SSHUser
		{
			get {
				try {
					return obj.GetUser();
				}
				catch(SftpClient.EngineException e) {
					throw new RaldaRixException(e, "SSHClient");
				}
			}
			set {
				try {
					obj.SetUser(value);
				}
				catch(SftpClient.EngineException e) {
					throw new RaldaRixException(e, "SSHClient");
				}
			}
		}

		/// <summary>
		/// This property includes the timeout for the component.
		/// </summary>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("SSHClient")]
		[Description("This property includes the timeout for the component.")]
		[DefaultValue(60)]
		public int Timeout
		{
			get {
				try {
					return obj.GetTimeoutUnits();
				}
				catch(SftpClient.EngineException e) {
					throw new RaldaRixException(e, "SSHClient");
				}
			}
			set {
				try {
					obj.SetTimeoutUnits(value);
				}
				catch(SftpClient.EngineException e) {
					throw new RaldaRixException(e, "SSHClient");
				}
			}
		}

		#endregion Properties

		#region Methods

		/// <summary>
		/// Like every public method below, this validates the runtime key first and then maps
		/// engine errors to RaldaRixException.
		/// </summary>
		public void ChangeRecordLength(string channelId, int recordLength){
			RTKCheck();
			try {
				obj.SetChannelReadThreshold(channelId, recordLength);
			}
			catch(SftpClient.EngineException e) {
				throw new RaldaRixException(e, "SSHClient");
			}
		}

		public void CloseChannel(string channelId){
			RTKCheck();
			try {
				obj.CloseChannelById(channelId);
			}
			catch(SftpClient.EngineException e) {
				throw new RaldaRixException(e, "SSHClient");
			}
		}

		/// <summary>
		/// These fixed keys are answered before RTKCheck and without the engine, so they work even
		/// when no runtime key has been validated.
		/// </summary>
		public string Config(string configurationString){
			if (configurationString == "NodeID")
				return SftpClient.NodeIdentity.GetNodeId();
			 else if (configurationString == "BuildInfo")
				return "24.0.9045";
			 else if (configurationString == "MajorVersion")
				return "24";
			else if (configurationString == "LicenseInfo")
				return LicenseHelper.GetLicenseInfo(92, typeof(SSHClient), rtk, "");
			else if (configurationString.StartsWith("SetEditionAndPlat=", StringComparison.InvariantCulture)) {
				LicenseHelper.SetEditionAndPlat(configurationString.Substring("SetEditionAndPlat=".Length));
				return "";
			}
			else if (configurationString != null && configurationString.Trim().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0) {
				LicenseHelper.ApplyFipsSetting(rtk);
			}
			// Every other key requires a validated runtime key before it reaches the engine.
			RTKCheck();
			try {
				return obj.GetOrSetConfig(configurationString);
			}
			catch(SftpClient.EngineException e) {
				throw new RaldaRixException(e, "SSHClient");
			}
		}

		/// <summary>
		/// Establishes a connection with the Secure Shell (SSH) host.
		/// </summary>
		public void Connect(){
			RTKCheck();
			try {
				obj.SetConnected(true);
			}
			catch(SftpClient.EngineException e) {
				throw new RaldaRixException(e, "SSHClient");
			}
		}

		/// <summary>
		/// Decodes an SSH packet into raw binary data.
		/// </summary>
		/// <param name="encodedPacket">The packet to decode.</param>
		public byte[] DecodePacket(string encodedPacket){
			RTKCheck();
			try {
				return obj.DecodePacket(encodedPacket);
			}
			catch(SftpClient.EngineException e) {
				throw new RaldaRixException(e, "SSHClient");
			}
		}

		/// <summary>
		/// Closes the SSH connection.
		/// </summary>
		public void Disconnect(){
			RTKCheck();
			try {
				obj.Disconnect();
			}
			catch(SftpClient.EngineException e) {
				throw new RaldaRixException(e, "SSHClient");
			}
		}

		/// <summary>
		/// This method processes events in the event queue of the component.
		/// </summary>
		public void DoEvents(){
			RTKCheck();
			try {
				// This processes pending engine events once and returns; callers that wait for
				// data call it in a loop.
				obj.WaitBriefly();
			}
			catch(SftpClient.EngineException e) {
				throw new RaldaRixException(e, "SSHClient");
			}
		}

		/// <summary>
		/// Encodes raw binary data into an SSH packet.
		/// </summary>
		/// <param name="packet">Contains the packet to encode.</param>
		public string EncodePacket(byte[] packet){
			RTKCheck();
			try {
				return obj.EncodePacket(packet);
			}
			catch(SftpClient.EngineException e) {
				throw new RaldaRixException(e, "SSHClient");
			}
		}

		/// <summary>
		/// Instructs the component to exchange keys with the host.
		/// </summary>
		public void ExchangeKeys(){
			RTKCheck();
			try {
				obj.Refresh();
			}
			catch(SftpClient.EngineException e) {
				throw new RaldaRixException(e, "SSHClient");
			}
		}

		/// <summary>
		/// Returns the value of the specified SSH parameter.
		/// </summary>
		/// <param name="payload">The payload from which the parameter should be extracted.</param>
		/// <param name="field">The field whose value is returned.</param>
		public string GetSSHParam(byte[] payload, string field){
			RTKCheck();
			try {
				return obj.ReadRequestFieldText(payload, field);
			}
			catch(SftpClient.EngineException e) {
				throw new RaldaRixException(e, "SSHClient");
			}
		}

		/// <summary>
		/// Returns the value of the specified SSH parameter.
		/// </summary>
		/// <param name="payload">The payload from which the parameter should be extracted.</param>
		/// <param name="field">The field whose value is returned.</param>
		public byte[] GetSSHParamBytes(byte[] payload, string field){
			RTKCheck();
			try {
				return obj.ReadRequestField(payload, field);
			}
			catch(SftpClient.EngineException e) {
				throw new RaldaRixException(e, "SSHClient");
			}
		}

		/// <summary>
		/// Sends a request to the SSH host to Open A SSH channel.
		/// </summary>
		/// <param name="channelType">The channel type to request.</param>
		public string OpenChannel(string channelType){
			RTKCheck();
			try {
				// Returns the id the engine assigned to the new channel. That string is what
				// CloseChannel, SendBytes and the channel events use.
				return obj.OpenChannelAndGetId(channelType);
			}
			catch(SftpClient.EngineException e) {
				throw new RaldaRixException(e, "SSHClient");
			}
		}

		/// <summary>
		/// Opens a TCP/IP port forwarding channel.
		/// </summary>
		/// <param name="destHost">The TCP/IP destination host address.</param>
		/// <param name="destPort">The TCP/IP destination port number.</param>
		/// <param name="srcHost">Address from where the connection originates.</param>
		/// <param name="srcPort">Port from where the connection originates.</param>
		public string OpenTcpIpChannel(string destHost, int destPort, string srcHost, int srcPort){
			RTKCheck();
			try {
				// The forwarded channel's id is returned the same way as OpenChannel's, for use
				// with the send and close methods.
				return obj.OpenChannelWithArgs(destHost, destPort, srcHost, srcPort);
			}
			catch(SftpClient.EngineException e) {
				throw new RaldaRixException(e, "SSHClient");
			}
		}

		/// <summary>
		/// Opens a terminal on the specified channel.
		/// </summary>
		/// <param name="channelId">The channel on which the terminal is opened.</param>
		/// <param name="terminalType">String that identifies the remote terminal type.</param>
		/// <param name="width">The width (in pixels) or (in characters) for the terminal.</param>
		/// <param name="height">The height (in pixels) or (in characters) for the terminal.</param>
		/// <param name="usePixels">
		/// <p>
		/// If this parameter is set to true, <i>Width</i> and <i>Height</i> are given in pixels.
		/// </p>
		/// <p>
		/// If this parameter is set to false, values for <i>Width</i> and <i>Height</i> will be sent to the Secure Shell (SSH) server as the terminal width and height in characters.
		/// </p>
		/// </param>
		/// <param name="modes">
		/// <p>Encoded terminal modes for the session. See <see href="https://www.rfc-editor.org/rfc/rfc4254#section-8">RFC4254</see> section 8 for more information.</p>
		/// </param>
		public void OpenTerminal(string channelId, string terminalType, int width, int height, bool usePixels, string modes){
			RTKCheck();
			try {
				obj.OpenTerminal(channelId, terminalType, width, height, usePixels, modes);
			}
			catch(SftpClient.EngineException e) {
				throw new RaldaRixException(e, "SSHClient");
			}
		}

		/// <summary>
		/// Resets the class to its initial state.
		/// </summary>
		public void Reset(){
			RTKCheck();
			try {
				obj.ResetOnReset();
			}
			catch(SftpClient.EngineException e) {
				throw new RaldaRixException(e, "SSHClient");
			}
		}

		/// <summary>
		/// Sends data as raw bytes to the specified channel.
		/// </summary>
		/// <param name="channelId">The channel number of the channel to send data in.</param>
		/// <param name="data">The data to send.</param>
		public void SendBytes(string channelId, byte[] data){
			RTKCheck();
			try {
				obj.SendChannelBytes(channelId, data);
			}
			catch(SftpClient.EngineException e) {
				throw new RaldaRixException(e, "SSHClient");
			}
		}

		/// <param name="channelId">The channel number of the channel to send data in.</param>
		/// <param name="data">The data to send.</param>
		/// <param name="offset">The index within the data at which to start sending.</param>
		/// <param name="lenData">The amount of data to send.</param>
		public void SendBytes(string channelId, byte[] data, int offset, int lenData){
			RTKCheck();
			try {
				// Only the requested slice is copied out before sending. For example, offset 4 and
				// lenData 10 on a 20-byte array sends bytes 4 through 13.
				obj.SendChannelBytes(channelId, SftpClient.StringHelper.CopyRange(data, offset, lenData));
			}
			catch(SftpClient.EngineException e) {
				throw new RaldaRixException(e, "SSHClient");
			}
		}

		/// <summary>
		/// Sends data as binary to the specified SSH channel data.
		/// </summary>
		/// <param name="channelId">The channel number of the channel to send data in.</param>
		/// <param name="data">The data to send.</param>
		public void SendChannelData(string channelId, byte[] data){
			RTKCheck();
			try {
				obj.SendChannelData(channelId, data);
			}
			catch(SftpClient.EngineException e) {
				throw new RaldaRixException(e, "SSHClient");
			}
		}

		/// <summary>
		/// Sends an SSH packet containing the type, size, and payload of an SSH payload.
		/// </summary>
		/// <param name="channelId">The channel number of the channel to send data in.</param>
		/// <param name="packetType">The type of packet to be sent.</param>
		/// <param name="payload">A payload containing an encoded SSH request.</param>
		public void SendSSHPacket(string channelId, int packetType, byte[] payload){
			RTKCheck();
			try {
				obj.SendRawMessage(channelId, packetType, payload);
			}
			catch(SftpClient.EngineException e) {
				throw new RaldaRixException(e, "SSHClient");
			}
		}

		/// <param name="channelId">The channel number of the channel to send data in.</param>
		/// <param name="text">The text to send.</param>
		public void SendText(string channelId, string text){
			RTKCheck();
			try {
				obj.SendChannelText(channelId, text);
			}
			catch(SftpClient.EngineException e) {
				throw new RaldaRixException(e, "SSHClient");
			}
		}

		/// <param name="payload">The payload to set the field's value.</param>
		/// <param name="fieldType">Specifies whether the field is a number, string, boolean, or byte string.</param>
		/// <param name="fieldValue">The value to set for the field.</param>
		/// <summary>
		/// Sets the value of the specified SSH parameter.
		/// </summary>
		public byte[] SetSSHParam(byte[] payload, string fieldType, string fieldValue){
			RTKCheck();
			try {
				// A new payload is returned rather than the input being changed in place, so
				// callers must keep the returned array.
				return obj.WriteRequestField(payload, fieldType, fieldValue);
			}
			catch(SftpClient.EngineException e) {
				throw new RaldaRixException(e, "SSHClient");
			}
		}

		/// <summary>
		/// Disconnects an established connection with a Secure Shell (SSH) host.
		/// </summary>
		public void SSHLogoff(){
			RTKCheck();
			try {
				obj.Disconnect();
			}
			catch(SftpClient.EngineException e) {
				throw new RaldaRixException(e, "SSHClient");
			}
		}

		/// <param name="SSHHost">A string identifying the SSH host.</param>
		/// <param name="SSHPort">The port number used by the SSH host.</param>
		/// <summary>
		/// Connects and logs on to a Secure Shell (SSH) host.
		/// </summary>
		public void SSHLogon(string SSHHost, int SSHPort){
			RTKCheck();
			try {
				obj.Connect(SSHHost, SSHPort);
			}
			catch(SftpClient.EngineException e) {
				throw new RaldaRixException(e, "SSHClient");
			}
		}

		/// <param name="channelId">The unique channel id of the channel used for the service being requested.</param>
		/// <param name="service">Name of the service requested.</param>
		/// <param name="parameter">Parameter required by the service.</param>
		/// <summary>
		/// Sends a request to the host to execute the specified service.
		/// </summary>
		public void StartService(string channelId, string service, string parameter){
			RTKCheck();
			try {
				obj.StartService(channelId, service, parameter);
			}
			catch(SftpClient.EngineException e) {
				throw new RaldaRixException(e, "SSHClient");
			}
		}

		#endregion Methods
	}
}
