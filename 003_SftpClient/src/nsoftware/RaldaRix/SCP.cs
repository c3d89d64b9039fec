/*
 * Wraps an SCP file-transfer engine client in a designer-friendly .NET component. The constructor
 * builds the ScpClient, loads its default settings and runs one of three licence checks. Each
 * property and public method forwards to that client; public methods first call RTKCheck, and any
 * EngineException is rethrown wrapped and tagged "SCP". Going the other way, the engine calls the
 * Fire methods, which fill an event-args object, run the handler either directly or through
 * InvokeThrough, and copy any values the handler may change back into the caller's one-element
 * arrays. A failing handler is turned into an EngineException that is reported through OnError and
 * stored on the client, so it never propagates back into the engine.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.IO;
using System.Threading;
using SftpClient;

namespace nsoftware.RaldaRix
{
	/// <summary>
	/// The component is the engine's event sink through ITransferEvents2 and ISshEvents2, and
	/// OnTransfer is the event a designer opens by default.
	/// </summary>
	[LicenseProviderAttribute(typeof(SCPExtraValues))]
	[DefaultEvent("OnTransfer")]
	public class SCP : Component, ITransferEvents2, ISshEvents2
	{
		/// <summary>
		/// Engine client that does the actual work; it is created in the constructor with this
		/// component as its event target.
		/// </summary>
		private ScpClient obj;
		/// <summary>
		/// Lock object shared with the client; InvokeEvent holds it while it waits for a marshalled
		/// handler to finish.
		/// </summary>
		private object syncObj;
		/// <summary>
		/// Runtime licence key, taken from the constructor or RuntimeLicense; null until one is
		/// supplied or looked up.
		/// </summary>
		private string rtk;
		/// <summary>
		/// Only set by the plain LicenseManager.Validate path in the constructor; MyDispose
		/// releases it.
		/// </summary>
		private License license;
		/// <summary>
		/// When non-null, the Fire methods send handlers through this context instead of calling
		/// them directly.
		/// </summary>
		private SynchronizationContext invoker;
		/// <summary>
		/// Set once RTKCheck's licence check has returned without throwing, so later calls skip the
		/// check.
		/// </summary>
		private bool rtk_pass = false;

		/// <summary>
		/// Key that locks and unlocks LicenseManager.CurrentContext around the swapped-context
		/// validation in the constructor.
		/// </summary>
		private static readonly object licenseManagerLock = new object();
		private static object httpCtx = null;

		/// <summary>
		/// Returns null if the lookup throws, so the constructor then goes to the plain
		/// LicenseManager.Validate branch.
		/// </summary>
		private static object GetHttpContext() {
			try {
				return httpCtx ?? GetHttpContextBase();
			} catch {
				return null;
			}
		}

		private static object GetHttpContextBase() {
			return null;
		}

		/// <summary>
		/// The three shorter constructors all chain into the (container, rtk) constructor, passing
		/// null for whatever they omit.
		/// </summary>
		public SCP() : this((IContainer)null, (string)null) {
		}

		public SCP(string rtk) : this((IContainer)null, rtk) {
		}

		public SCP(IContainer container) : this(container, (string)null) {
		}

		/// <summary>
		/// Order matters here: the component joins the container first, then the client is built
		/// and given its defaults, and licensing comes last.
		/// </summary>
		public SCP(IContainer container, string rtk) {
			// Adding the component to a container makes the container dispose it, which reaches
			// MyDispose.
			if (container != null) container.Add(this);
			// Any EngineException from these setters is swallowed, so the first setter that fails
			// leaves every later default unset, while construction still goes on to licensing.
			try {
				syncObj = new object();
				// The client gets this component as its event target together with the shared
				// lock, so its callbacks come back into the Fire methods below.
				obj = new ScpClient(this, syncObj);
				((ICharsetProvider)obj).SetProductName("RaldaRix");
				obj.SetBuildNumber("9045");
				obj.SetFilePermissions("0600");
				obj.SetLocalFile("");
				obj.SetLocalPort(0);
				obj.SetOverwriteEnabled(false);
				obj.SetRemoteFile("");
				obj.SetRemotePath("");
				obj.SetUserAuthMode(2);
				obj.SetCompressionAlgorithms("none,zlib");
				obj.SetEncryptionAlgorithms("aes256-ctr,aes192-ctr,aes128-ctr,3des-ctr,arcfour256,arcfour128,arcfour,aes256-gcm@openssh.com,aes128-gcm@openssh.com,chacha20-poly1305@openssh.com");
				obj.SetSshHost("");
				obj.SetPassword("");
				obj.SetSshPort(22);
				obj.SetUser("");
				obj.SetTimeoutUnits(60);
			} catch (EngineException) {
			}
			// An explicit key is checked at once through RTKCheck and bypasses LicenseManager
			// completely.
			if (rtk != null) {
				this.rtk = rtk;
				RTKCheck();
			} else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
				// Locking on the LicenseManager type serializes this swap of the process-wide
				// CurrentContext across instances and threads.
				lock (typeof(LicenseManager)) {
					LicenseContext previousContext = LicenseManager.CurrentContext;
					try {
						try {
							// A validation failure in this branch is swallowed, and the resulting
							// licence is not stored in the license field.
							LicenseManager.CurrentContext = new RuntimeLicenseContext2();
							LicenseManager.LockContext(licenseManagerLock);
							LicenseManager.Validate(typeof(SCP), this);
						} catch (Exception) {
						}
					} finally {
						// The finally block unlocks and restores the previous context even when
						// validation throws, so other components see the original context again.
						LicenseManager.UnlockContext(licenseManagerLock);
						LicenseManager.CurrentContext = previousContext;
					}
				}
			} else {
				// With no key and no context object, a validation failure throws out of the
				// constructor; on success the licence is kept until MyDispose.
				license = LicenseManager.Validate(typeof(SCP), this);
			}
		}

		[Description("Information about the component. Click to visit the product web page.")]
		[DefaultValue("RaldaRix 2024 - www.vendor.example")]
		[Editor(typeof(AboutSCPTypeEditor), typeof(UITypeEditor))]
		[ParenthesizePropertyName(true)]
		public string About {
			// Returns a fixed build string no matter what was assigned.
			get {
				return "RaldaRix 2024 [Build 9045]";
			}
			// The empty setter discards any assigned value.
			set {
			}
		}

		[Description("Runtime license key (derived automatically from the development license).")]
		[Browsable(false)]
		[Category("SCP")]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content)]
		[DefaultValue("")]
		public string RuntimeLicense {
			// Returns a cached or explicitly set key as it is; otherwise asks LicenseHelper once,
			// swallows any failure, and returns "" rather than null.
			get {
				if (rtk != null && rtk.Length > 0) return rtk;
				try {
					int status = 0;
					// The status output of the lookup is ignored, and a successful result is
					// cached in rtk for later calls.
					rtk = LicenseHelper.GetRuntimeLicense(18, typeof(SCP), ref status);
				} catch (Exception) {
				}
				return rtk ?? "";
			}
			// A null or empty value leaves the current key unchanged; any other value replaces it.
			set {
				if (value != null && value.Length > 0) {
					rtk = value;
				}
				// "-" clears the key: it is stored by the previous step, then reset to null here,
				// so the next get looks the key up again.
				if (value == "-") rtk = null;
			}
		}

		/// <summary>
		/// Called at the start of every public method and of Config; the check runs with the
		/// current rtk until one call succeeds.
		/// </summary>
		private void RTKCheck() {
			if (!rtk_pass) {
				LicenseHelper.CheckRuntimeLicense(18, typeof(SCP), rtk);
				// Because this flag is set only after CheckRuntimeLicense returns, a check that
				// throws is simply repeated on the next call.
				rtk_pass = true;
			}
		}

		/// <summary>
		/// Nulling license after disposing it means a second Dispose call does not dispose it
		/// again; the client, however, is disposed on every call.
		/// </summary>
		private void MyDispose() {
			if (license != null) {
				license.Dispose();
				license = null;
			}
			if (obj != null) obj.Dispose();
		}

		protected override void Dispose(bool disposing) {
			try {
				MyDispose();
			} finally {
				// base.Dispose runs in a finally block, so the component's own disposal completes
				// even if MyDispose throws.
				base.Dispose(disposing);
			}
		}

		/// <summary>
		/// The Fire methods below share one pattern: nothing is built when no handler is attached,
		/// args carry the client's current charset, and a handler exception becomes an
		/// EngineException with code -1.
		/// </summary>
		[Description("Fired immediately after a connection completes (or fails).")]
		public event OnConnectedHandler OnConnected;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireConnected(int statusCode, string description) {
			if (OnConnected != null) {
				SCPConnectedEventArgs args = new SCPConnectedEventArgs();
				args.Charset = obj.GetCharset();
				args._StatusCode = statusCode;
				args._Description = description;
				try {
					// Marshals through InvokeThrough only when a context is set and the caller is
					// on a different context; otherwise the handler runs on the calling thread.
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnConnected, args);
					} else OnConnected(this, args);
				} catch (Exception ex) {
					EngineException error = new EngineException(ex, -1, "An unhandled error occurred in the Connected event handler: " + ex.Message);
					ReportEventError(error);
					// The error is both raised through OnError and stored on the client instead of
					// being thrown, so the engine thread sees it through SetError.
					obj.SetError(error);
				}
			}
		}

		[Description("Fired to indicate changes in the connection state.")]
		public event OnConnectionStatusHandler OnConnectionStatus;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireConnectionStatus(string connectionEvent, int statusCode, string description) {
			if (OnConnectionStatus != null) {
				SCPConnectionStatusEventArgs args = new SCPConnectionStatusEventArgs();
				args.Charset = obj.GetCharset();
				args._ConnectionEvent = connectionEvent;
				args._StatusCode = statusCode;
				args._Description = description;
				try {
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnConnectionStatus, args);
					} else OnConnectionStatus(this, args);
				} catch (Exception ex) {
					EngineException error = new EngineException(ex, -1, "An unhandled error occurred in the ConnectionStatus event handler: " + ex.Message);
					ReportEventError(error);
					obj.SetError(error);
				}
			}
		}

		[Description("Fired when a connection is closed.")]
		public event OnDisconnectedHandler OnDisconnected;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireDisconnected(int statusCode, string description) {
			if (OnDisconnected != null) {
				SCPDisconnectedEventArgs args = new SCPDisconnectedEventArgs();
				args.Charset = obj.GetCharset();
				args._StatusCode = statusCode;
				args._Description = description;
				try {
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnDisconnected, args);
					} else OnDisconnected(this, args);
				} catch (Exception ex) {
					EngineException error = new EngineException(ex, -1, "An unhandled error occurred in the Disconnected event handler: " + ex.Message);
					ReportEventError(error);
					obj.SetError(error);
				}
			}
		}

		[Description("Fired when a file completes downloading/uploading.")]
		public event OnEndTransferHandler OnEndTransfer;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireEndTransfer(int direction, string localFile, string remoteFile, string remotePath) {
			if (OnEndTransfer != null) {
				SCPEndTransferEventArgs args = new SCPEndTransferEventArgs();
				args.Charset = obj.GetCharset();
				args._Direction = direction;
				args._LocalFile = localFile;
				args._RemoteFile = remoteFile;
				args._RemotePath = remotePath;
				try {
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnEndTransfer, args);
					} else OnEndTransfer(this, args);
				} catch (Exception ex) {
					EngineException error = new EngineException(ex, -1, "An unhandled error occurred in the EndTransfer event handler: " + ex.Message);
					ReportEventError(error);
					obj.SetError(error);
				}
			}
		}

		[Description("Fired when errors occur during data delivery.")]
		public event OnErrorHandler OnError;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description, string localFile, string remoteFile, string remotePath) {
			if (OnError != null) {
				SCPErrorEventArgs args = new SCPErrorEventArgs();
				args.Charset = obj.GetCharset();
				args._ErrorCode = errorCode;
				args._Description = description;
				args._LocalFile = localFile;
				args._RemoteFile = remoteFile;
				args._RemotePath = remotePath;
				try {
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnError, args);
					} else OnError(this, args);
				} catch (Exception ex) {
					EngineException error = new EngineException(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
					obj.SetError(error);
				}
			}
		}

		[Description("Fired once for each log message.")]
		public event OnLogHandler OnLog;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireLog(int logLevel, string message, string logType) {
			if (OnLog != null) {
				SCPLogEventArgs args = new SCPLogEventArgs();
				args.Charset = obj.GetCharset();
				args._LogLevel = logLevel;
				args._Message = message;
				args._LogType = logType;
				try {
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnLog, args);
					} else OnLog(this, args);
				} catch (Exception ex) {
					EngineException error = new EngineException(ex, -1, "An unhandled error occurred in the Log event handler: " + ex.Message);
					ReportEventError(error);
					obj.SetError(error);
				}
			}
		}

		[Description("Fired when the component is doing a custom authentication.")]
		public event OnSSHCustomAuthHandler OnSSHCustomAuth;

		/// <summary>
		/// packet is a one-element in/out array: the handler sees packet[0] and may replace it, and
		/// the new value goes back to the engine.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSHCustomAuth(string[] packet) {
			if (OnSSHCustomAuth != null) {
				SCPSSHCustomAuthEventArgs args = new SCPSSHCustomAuthEventArgs();
				args.Charset = obj.GetCharset();
				args._Packet = packet[0];
				try {
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnSSHCustomAuth, args);
					} else OnSSHCustomAuth(this, args);
				} catch (Exception ex) {
					EngineException error = new EngineException(ex, -1, "An unhandled error occurred in the SSHCustomAuth event handler: " + ex.Message);
					ReportEventError(error);
					obj.SetError(error);
				}
				// The write-back sits outside the try, so whatever the handler assigned before it
				// threw is still returned.
				packet[0] = args._Packet;
			}
		}

		[Description("Fired when the component receives a request for user input from the server.")]
		public event OnSSHKeyboardInteractiveHandler OnSSHKeyboardInteractive;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSHKeyboardInteractive(string name, string instructions, string prompt, string[] response, bool echoResponse) {
			if (OnSSHKeyboardInteractive != null) {
				SCPSSHKeyboardInteractiveEventArgs args = new SCPSSHKeyboardInteractiveEventArgs();
				args.Charset = obj.GetCharset();
				args._Name = name;
				args._Instructions = instructions;
				args._Prompt = prompt;
				args._Response = response[0];
				args._EchoResponse = echoResponse;
				try {
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnSSHKeyboardInteractive, args);
					} else OnSSHKeyboardInteractive(this, args);
				} catch (Exception ex) {
					EngineException error = new EngineException(ex, -1, "An unhandled error occurred in the SSHKeyboardInteractive event handler: " + ex.Message);
					ReportEventError(error);
					obj.SetError(error);
				}
				response[0] = args._Response;
			}
		}

		[Description("Fired after the server presents its public key to the client.")]
		public event OnSSHServerAuthenticationHandler OnSSHServerAuthentication;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSHServerAuthentication(byte[] hostKey, string fingerprint, string keyAlgorithm, string certSubject, string certIssuer, string status, bool[] accept) {
			if (OnSSHServerAuthentication != null) {
				SCPSSHServerAuthenticationEventArgs args = new SCPSSHServerAuthenticationEventArgs();
				args.Charset = obj.GetCharset();
				args._HostKeyB = hostKey;
				args._Fingerprint = fingerprint;
				args._KeyAlgorithm = keyAlgorithm;
				args._CertSubject = certSubject;
				args._CertIssuer = certIssuer;
				args._Status = status;
				args._Accept = accept[0];
				try {
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnSSHServerAuthentication, args);
					} else OnSSHServerAuthentication(this, args);
				} catch (Exception ex) {
					EngineException error = new EngineException(ex, -1, "An unhandled error occurred in the SSHServerAuthentication event handler: " + ex.Message);
					ReportEventError(error);
					obj.SetError(error);
				}
				accept[0] = args._Accept;
			}
		}

		[Description("Fired to track the progress of the secure connection.")]
		public event OnSSHStatusHandler OnSSHStatus;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSHStatus(string message) {
			if (OnSSHStatus != null) {
				SCPSSHStatusEventArgs args = new SCPSSHStatusEventArgs();
				args.Charset = obj.GetCharset();
				args._Message = message;
				try {
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnSSHStatus, args);
					} else OnSSHStatus(this, args);
				} catch (Exception ex) {
					EngineException error = new EngineException(ex, -1, "An unhandled error occurred in the SSHStatus event handler: " + ex.Message);
					ReportEventError(error);
					obj.SetError(error);
				}
			}
		}

		[Description("Fired when a file starts downloading or uploading.")]
		public event OnStartTransferHandler OnStartTransfer;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStartTransfer(int direction, string localFile, string remoteFile, string remotePath, string[] filePermissions) {
			if (OnStartTransfer != null) {
				SCPStartTransferEventArgs args = new SCPStartTransferEventArgs();
				args.Charset = obj.GetCharset();
				args._Direction = direction;
				args._LocalFile = localFile;
				args._RemoteFile = remoteFile;
				args._RemotePath = remotePath;
				args._FilePermissions = filePermissions[0];
				try {
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnStartTransfer, args);
					} else OnStartTransfer(this, args);
				} catch (Exception ex) {
					EngineException error = new EngineException(ex, -1, "An unhandled error occurred in the StartTransfer event handler: " + ex.Message);
					ReportEventError(error);
					obj.SetError(error);
				}
				filePermissions[0] = args._FilePermissions;
			}
		}

		[Description("Fired during file download or upload.")]
		public event OnTransferHandler OnTransfer;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTransfer(int direction, string localFile, string remoteFile, string remotePath, long bytesTransferred, int percentDone, byte[] text) {
			if (OnTransfer != null) {
				SCPTransferEventArgs args = new SCPTransferEventArgs();
				args.Charset = obj.GetCharset();
				args._Direction = direction;
				args._LocalFile = localFile;
				args._RemoteFile = remoteFile;
				args._RemotePath = remotePath;
				args._BytesTransferred = bytesTransferred;
				args._PercentDone = percentDone;
				args._TextB = text;
				try {
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnTransfer, args);
					} else OnTransfer(this, args);
				} catch (Exception ex) {
					EngineException error = new EngineException(ex, -1, "An unhandled error occurred in the Transfer event handler: " + ex.Message);
					ReportEventError(error);
					obj.SetError(error);
				}
			}
		}

		/// <summary>
		/// Builds an error args object from the wrapped exception's code and message and calls
		/// OnError directly, without going through InvokeThrough and without setting Charset.
		/// </summary>
		private void ReportEventError(EngineException ce) {
			if (OnError != null) {
				SCPErrorEventArgs args = new SCPErrorEventArgs();
				args._ErrorCode = ce.GetCode();
				args._Description = ce.GetMessage();
				OnError(this, args);
			}
		}

		/// <summary>
		/// Null, the default, means every event runs on the thread that raised it.
		/// </summary>
		[DefaultValue((string)null)]
		[Browsable(true)]
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		public SynchronizationContext InvokeThrough {
			get {
				return invoker;
			}
			set {
				invoker = value;
			}
		}

		/// <summary>
		/// Posts the handler to the context and blocks until it has run, which turns an
		/// asynchronous Post into a synchronous call; the handler's exception is then rethrown on
		/// the engine thread.
		/// </summary>
		private void InvokeEvent(Delegate onEventDelegate, object onEventArgs) {
			// The lock is held on syncObj for the whole round trip, and the client holds the same
			// object.
			lock (syncObj) {
				bool finished = false;
				System.Exception error = null;
				invoker.Post(state => {
					try {
						onEventDelegate.DynamicInvoke(new object[] { this, onEventArgs });
					} catch (System.Exception ex) {
						// DynamicInvoke wraps handler exceptions in TargetInvocationException, so
						// the inner exception is kept; it carries the real error into the Fire
						// method's catch.
						error = (ex is System.Reflection.TargetInvocationException && ex.InnerException != null) ? ex.InnerException : ex;
					} finally {
						finished = true;
					}
				}, null);
				// Polls the finished flag, calling ThreadHelper.Wait with 10 on the shared lock
				// between checks, until the posted delegate has run.
				while (!finished) {
					ThreadHelper.Wait(syncObj, 10);
				}
				if (error != null)
					throw error;
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		public object SyncRoot {
			get {
				return obj.GetSyncRoot();
			}
			set {
				obj.SetSyncRoot(value);
			}
		}

		[ReadOnly(true)]
		[Browsable(false)]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(false)]
		[Category("SCP")]
		[Description("This property shows whether the component is connected.")]
		public bool Connected {
			// Read-only; every property from here on forwards to the client and rethrows
			// EngineException wrapped and tagged "SCP".
			get {
				try {
					return obj.IsConnected();
				} catch (EngineException ex) {
					throw new RaldaRixException(ex, "SCP");
				}
			}
		}

		[DefaultValue("0600")]
		[Browsable(true)]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Visible)]
		[Category("SCP")]
		[Description("The file permissions for the RemoteFile .")]
		public string FilePermissions {
			get {
				try {
					return obj.GetFilePermissions();
				} catch (EngineException ex) {
					throw new RaldaRixException(ex, "SCP");
				}
			}
			set {
				try {
					obj.SetFilePermissions(value);
				} catch (EngineException ex) {
					throw new RaldaRixException(ex, "SCP");
				}
			}
		}

		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		[Description("A set of properties related to firewall access.")]
		[Category("SCP")]
		public Firewall Firewall {
			// Each get wraps the client's settings in a new Firewall instance, and returns null
			// when the client has none; set unwraps the value, or passes null.
			get {
				try {
					FirewallSettings2 settings = obj.GetFirewall();
					return settings != null ? new Firewall(settings) : null;
				} catch (EngineException ex) {
					throw new RaldaRixException(ex, "SCP");
				}
			}
			set {
				try {
					obj.SetFirewall(value != null ? value.Unwrap() : null);
				} catch (EngineException ex) {
					throw new RaldaRixException(ex, "SCP");
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeFirewall() {
			return this.Firewall != null;
		}

		[DefaultValue("")]
		[Browsable(true)]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Visible)]
		[Category("SCP")]
		[Description("The path to a local file for upload or download.")]
		public string LocalFile {
			get {
				try {
					return obj.GetLocalFile();
				} catch (EngineException ex) {
					throw new RaldaRixException(ex, "SCP");
				}
			}
			set {
				try {
					obj.SetLocalFile(value);
				} catch (EngineException ex) {
					throw new RaldaRixException(ex, "SCP");
				}
			}
		}

		[DefaultValue("")]
		[Browsable(true)]
		[Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
		[Category("SCP")]
		public string LocalHost {
			get {
				try {
					return obj.GetLocalHost();
				} catch (EngineException ex) {
					throw new RaldaRixException(ex, "SCP");
				}
			}
			set {
				try {
					obj.SetLocalHost(value);
				} catch (EngineException ex) {
					throw new RaldaRixException(ex, "SCP");
				}
			}
		}

		[DefaultValue(0)]
		[Browsable(true)]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Visible)]
		[Category("SCP")]
		[Description("The TCP port in the local host where the component binds.")]
		public int LocalPort {
			get {
				try {
					return obj.GetLocalPort();
				} catch (EngineException ex) {
					throw new RaldaRixException(ex, "SCP");
				}
			}
			set {
				try {
					obj.SetLocalPort(value);
				} catch (EngineException ex) {
					throw new RaldaRixException(ex, "SCP");
				}
			}
		}

		[DefaultValue(false)]
		[Browsable(true)]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Visible)]
		[Category("SCP")]
		[Description("The value indicating whether or not the component should overwrite files during transfer.")]
		public bool Overwrite {
			get {
				try {
					return obj.IsOverwriteEnabled();
				} catch (EngineException ex) {
					throw new RaldaRixException(ex, "SCP");
				}
			}
			set {
				try {
					obj.SetOverwriteEnabled(value);
				} catch (EngineException ex) {
					throw new RaldaRixException(ex, "SCP");
				}
			}
		}

		[DefaultValue("")]
		[Browsable(true)]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Visible)]
		[Category("SCP")]
		[Description("The name of the remote file for uploading and downloading.")]
		public string RemoteFile {
			get {
				try {
					return obj.GetRemoteFile();
				} catch (EngineException ex) {
					throw new RaldaRixException(ex, "SCP");
				}
			}
			set {
				try {
					obj.SetRemoteFile(value);
				} catch (EngineException ex) {
					throw new RaldaRixException(ex, "SCP");
				}
			}
		}

		[DefaultValue("")]
		[Browsable(true)]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Visible)]
		[Category("SCP")]
		[Description("The remote path on the server.")]
		public string RemotePath {
			get {
				try {
					return obj.GetRemotePath();
				} catch (EngineException ex) {
					throw new RaldaRixException(ex, "SCP");
				}
			}
			set {
				try {
					obj.SetRemotePath(value);
				} catch (EngineException ex) {
					throw new RaldaRixException(ex, "SCP");
				}
			}
		}

		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		[Editor(typeof(CertificateUITypeEditor), typeof(UITypeEditor))]
		[Category("SCP")]
		[Description("Instructs the component to accept the server host key that matches the supplied key.")]
		public Certificate SSHAcceptServerHostKey {
			// Same wrapping scheme as Firewall: a null native certificate gives back a null
			// Certificate, and a null value clears the key on the client.
			get {
				try {
					NativeCertificate cert = obj.GetAcceptServerHostKey();
					return cert != null ? new Certificate(cert) : null;
				} catch (EngineException ex) {
					throw new RaldaRixException(ex, "SCP");
				}
			}
			set {
				try {
					obj.SetAcceptServerHostKey(value != null ? value.Unwrap() : null);
				} catch (EngineException ex) {
					throw new RaldaRixException(ex, "SCP");
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSHAcceptServerHostKey() {
			return SSHAcceptServerHostKey != null;
		}

		[DefaultValue(SCPSSHAuthModes.amPassword)]
		[Browsable(true)]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Visible)]
		[Category("SCP")]
		[Description("The authentication method to be used with the component when calling SSHLogon .")]
		public SCPSSHAuthModes SSHAuthMode {
			get {
				try {
					return (SCPSSHAuthModes)obj.GetUserAuthMode();
				} catch (EngineException ex) {
					throw new RaldaRixException(ex, "SCP");
				}
			}
			set {
				try {
					obj.SetUserAuthMode((int)value);
				} catch (EngineException ex) {
					throw new RaldaRixException(ex, "SCP");
				}
			}
		}

		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		[Editor(typeof(CertificateUITypeEditor), typeof(UITypeEditor))]
		[Category("SCP")]
		[Description("A certificate to be used for authenticating the SSHUser .")]
		public Certificate SSHCert {
			get {
				try {
					NativeCertificate cert = obj.GetSshCert();
					return cert != null ? new Certificate(cert) : null;
				} catch (EngineException ex) {
					throw new RaldaRixException(ex, "SCP");
				}
			}
			set {
				try {
					obj.SetSshCert(value != null ? value.Unwrap() : null);
				} catch (EngineException ex) {
					throw new RaldaRixException(ex, "SCP");
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSHCert() {
			return SSHCert != null;
		}

		[Category("SCP")]
		[Description("The comma-separated list containing all allowable compression algorithms.")]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Visible)]
		[DefaultValue("none,zlib")]
		[Browsable(true)]
		public string SSHCompressionAlgorithms {
			get {
				try {
					return obj.GetCompressionAlgorithms();
				} catch (EngineException ex) {
					throw new RaldaRixException(ex, "SCP");
				}
			}
			set {
				try {
					obj.SetCompressionAlgorithms(value);
				} catch (EngineException ex) {
					throw new RaldaRixException(ex, "SCP");
				}
			}
		}

		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Visible)]
		[Browsable(true)]
		[Category("SCP")]
		[Description("The comma-separated list containing all allowable encryption algorithms.")]
		[DefaultValue("aes256-ctr,aes192-ctr,aes128-ctr,3des-ctr,arcfour256,arcfour128,arcfour,aes256-gcm@openssh.com,aes128-gcm@openssh.com,chacha20-poly1305@openssh.com")]
		public string SSHEncryptionAlgorithms {
			get {
				try {
					return obj.GetEncryptionAlgorithms();
				} catch (EngineException ex) {
					throw new RaldaRixException(ex, "SCP");
				}
			}
			set {
				try {
					obj.SetEncryptionAlgorithms(value);
				} catch (EngineException ex) {
					throw new RaldaRixException(ex, "SCP");
				}
			}
		}

		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Visible)]
		[Browsable(true)]
		[Description("The address of the Secure Shell (SSH) host.")]
		[Category("SCP")]
		[DefaultValue("")]
		public string SSHHost {
			get {
				try {
					return obj.GetSshHost();
				} catch (EngineException ex) {
					throw new RaldaRixException(ex, "SCP");
				}
			}
			set {
				try {
					obj.SetSshHost(value);
				} catch (EngineException ex) {
					throw new RaldaRixException(ex, "SCP");
				}
			}
		}

		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Visible)]
		[Browsable(true)]
		[Category("SCP")]
		[Description("The password for Secure Shell (SSH) password-based authentication.")]
		[DefaultValue("")]
		public string SSHPassword {
			get {
				try {
					return obj.GetPassword();
				} catch (EngineException ex) {
					throw new RaldaRixException(ex, "SCP");
				}
			}
			set {
				try {
					obj.SetPassword(value);
				} catch (EngineException ex) {
					throw new RaldaRixException(ex, "SCP");
				}
			}
		}

		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Visible)]
		[Browsable(true)]
		[Category("SCP")]
		[Description("The port on the Secure Shell (SSH) server where the SSH service is running; by default, 22.")]
		[DefaultValue(22)]
		public int SSHPort {
			get {
				try {
					return obj.GetSshPort();
				} catch (EngineException ex) {
					throw new RaldaRixException(ex, "SCP");
				}
			}
			set {
				try {
					obj.SetSshPort(value);
				} catch (EngineException ex) {
					throw new RaldaRixException(ex, "SCP");
				}
			}
		}

		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Visible)]
		[Browsable(true)]
		[Category("SCP")]
		[Description("The username for Secure Shell (SSH) authentication.")]
		[DefaultValue("")]
		public string SSHUser {
			get {
				try {
					return obj.GetUser();
				} catch (EngineException ex) {
					throw new RaldaRixException(ex, "SCP");
				}
			}
			set {
				try {
					obj.SetUser(value);
				} catch (EngineException ex) {
					throw new RaldaRixException(ex, "SCP");
				}
			}
		}

		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Visible)]
		[Browsable(true)]
		[Category("SCP")]
		[Description("This property includes the timeout for the component.")]
		[DefaultValue(60)]
		public int Timeout {
			get {
				try {
					return obj.GetTimeoutUnits();
				} catch (EngineException ex) {
					throw new RaldaRixException(ex, "SCP");
				}
			}
			set {
				try {
					obj.SetTimeoutUnits(value);
				} catch (EngineException ex) {
					throw new RaldaRixException(ex, "SCP");
				}
			}
		}

		/// <summary>
		/// Handles a few keys locally and returns before the licence check; everything else, FIPS
		/// requests included, goes to the client after RTKCheck.
		/// </summary>
		public string Config(string configurationString) {
			// Exact, case-sensitive string comparisons, so "nodeid" does not match here and falls
			// through to the client.
			if (configurationString == "NodeID") return NodeIdentity.GetNodeId();
			else if (configurationString == "BuildInfo") return "24.0.9045";
			else if (configurationString == "MajorVersion") return "24";
			else if (configurationString == "LicenseInfo") return LicenseHelper.GetLicenseInfo(18, typeof(SCP), rtk, "");
			else if (configurationString.StartsWith("SetEditionAndPlat=", StringComparison.InvariantCulture)) {
				// Passes only the text after the prefix; for example "SetEditionAndPlat=AB" passes
				// "AB", and the method returns "" without reaching the client.
				LicenseHelper.SetEditionAndPlatform(configurationString.Substring("SetEditionAndPlat=".Length));
				return "";
			}
			// Leading whitespace and case are ignored, and '=' must come after the first
			// character; for example " usefipscompliantapi=true" turns on FIPS mode, whatever
			// follows the '=', and the string is still forwarded below.
			if (configurationString != null && configurationString.Trim().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0) {
				LicenseHelper.EnableFipsMode(rtk);
			}
			RTKCheck();
			// Client EngineExceptions are wrapped in RaldaRixException tagged "SCP", the same as
			// in every property and method.
			try {
				return obj.GetOrSetConfig(configurationString);
			} catch (EngineException ex) {
				throw new RaldaRixException(ex, "SCP");
			}
		}

		/// <summary>
		/// This and the following public methods all follow one order: RTKCheck first, so an
		/// unlicensed caller fails before the client is touched, and then a single forwarded call.
		/// </summary>
		public byte[] DecodePacket(string encodedPacket) {
			RTKCheck();
			try {
				return obj.DecodePacket(encodedPacket);
			} catch (EngineException ex) {
				throw new RaldaRixException(ex, "SCP");
			}
		}

		/// <summary>
		/// Forwards to the client's WaitBriefly, so pending work can proceed while the caller
		/// waits.
		/// </summary>
		public void DoEvents() {
			RTKCheck();
			try {
				obj.WaitBriefly();
			} catch (EngineException ex) {
				throw new RaldaRixException(ex, "SCP");
			}
		}

		/// <summary>
		/// Transfers using the current LocalFile, RemoteFile and RemotePath settings, or the stream
		/// passed to SetDownloadStream, and reports progress through the Start/Transfer/EndTransfer
		/// events.
		/// </summary>
		public void Download() {
			RTKCheck();
			try {
				obj.PerformDownload();
			} catch (EngineException ex) {
				throw new RaldaRixException(ex, "SCP");
			}
		}

		public string EncodePacket(byte[] packet) {
			RTKCheck();
			try {
				return obj.EncodePacket(packet);
			} catch (EngineException ex) {
				throw new RaldaRixException(ex, "SCP");
			}
		}

		public string GetSSHParam(byte[] payload, string @field) {
			RTKCheck();
			try {
				return obj.ReadRequestFieldText(payload, @field);
			} catch (EngineException ex) {
				throw new RaldaRixException(ex, "SCP");
			}
		}

		public byte[] GetSSHParamBytes(byte[] payload, string @field) {
			RTKCheck();
			try {
				return obj.ReadRequestField(payload, @field);
			} catch (EngineException ex) {
				throw new RaldaRixException(ex, "SCP");
			}
		}

		/// <summary>
		/// Forwards to the client's Cancel; any failure comes back wrapped like every other method.
		/// </summary>
		public void Interrupt() {
			RTKCheck();
			try {
				obj.Cancel();
			} catch (EngineException ex) {
				throw new RaldaRixException(ex, "SCP");
			}
		}

		/// <summary>
		/// Forwards to the client's ResetOnReset; the component's own fields (licence key, invoker,
		/// handlers) are left as they are.
		/// </summary>
		public void Reset() {
			RTKCheck();
			try {
				obj.ResetOnReset();
			} catch (EngineException ex) {
				throw new RaldaRixException(ex, "SCP");
			}
		}

		/// <summary>
		/// The Stream is cast to TransferStream; a stream of another type raises
		/// InvalidCastException, which the catch does not wrap, while null passes through as null.
		/// </summary>
		public void SetDownloadStream(Stream downloadStream) {
			RTKCheck();
			try {
				obj.SetDownloadStream((TransferStream)downloadStream);
			} catch (EngineException ex) {
				throw new RaldaRixException(ex, "SCP");
			}
		}

		/// <summary>
		/// Returns the payload the client builds by writing fieldValue as fieldType, the
		/// counterpart of GetSSHParam and GetSSHParamBytes.
		/// </summary>
		public byte[] SetSSHParam(byte[] payload, string fieldType, string fieldValue) {
			RTKCheck();
			try {
				return obj.WriteRequestField(payload, fieldType, fieldValue);
			} catch (EngineException ex) {
				throw new RaldaRixException(ex, "SCP");
			}
		}

		public void SetUploadStream(Stream uploadStream) {
			RTKCheck();
			try {
				obj.SetUploadStream((TransferStream)uploadStream);
			} catch (EngineException ex) {
				throw new RaldaRixException(ex, "SCP");
			}
		}

		public void SSHLogoff() {
			RTKCheck();
			try {
				obj.Disconnect();
			} catch (EngineException ex) {
				throw new RaldaRixException(ex, "SCP");
			}
		}

		/// <summary>
		/// The arguments hide the SSHHost and SSHPort properties, so the connection uses the values
		/// passed here, not the property values.
		/// </summary>
		public void SSHLogon(string SSHHost, int SSHPort) {
			RTKCheck();
			try {
				obj.Connect(SSHHost, SSHPort);
			} catch (EngineException ex) {
				throw new RaldaRixException(ex, "SCP");
			}
		}

		public void Upload() {
			RTKCheck();
			try {
				obj.PerformUpload();
			} catch (EngineException ex) {
				throw new RaldaRixException(ex, "SCP");
			}
		}

		/// <summary>
		/// One delegate per event; the Fire methods always pass this component as sender.
		/// </summary>
		public delegate void OnConnectedHandler(object sender, SCPConnectedEventArgs e);
		public delegate void OnConnectionStatusHandler(object sender, SCPConnectionStatusEventArgs e);
		public delegate void OnDisconnectedHandler(object sender, SCPDisconnectedEventArgs e);
		public delegate void OnEndTransferHandler(object sender, SCPEndTransferEventArgs e);
		public delegate void OnErrorHandler(object sender, SCPErrorEventArgs e);
		public delegate void OnLogHandler(object sender, SCPLogEventArgs e);
		public delegate void OnSSHCustomAuthHandler(object sender, SCPSSHCustomAuthEventArgs e);
		public delegate void OnSSHKeyboardInteractiveHandler(object sender, SCPSSHKeyboardInteractiveEventArgs e);
		public delegate void OnSSHServerAuthenticationHandler(object sender, SCPSSHServerAuthenticationEventArgs e);
		public delegate void OnSSHStatusHandler(object sender, SCPSSHStatusEventArgs e);
		public delegate void OnStartTransferHandler(object sender, SCPStartTransferEventArgs e);
		public delegate void OnTransferHandler(object sender, SCPTransferEventArgs e);
	}
}
