using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using SftpClient;
namespace nsoftware.async.RaldaRix{
	/// <summary>
    ///   The SSHPlex component is capable of opening a number of uploads and downloads within one session.
	/// </summary>
	/// <remarks>
	/// <para>This component is capable of opening a number of uploads and downloads within one SSH session. This allows for high volume file transfers.</para>

	/// <para><b>Overview</b></para>
	/// <para>The SSHPlex component is composed of the following protocols: </para>
	/// <para><img src="bribenex.ssh_sshplex.png"/></para>
	/// <para>The component consists of four classes: an SSH class for performing setup and establishing a connection, an SFTP class for performing file operations, an SCP class for performing file copying operations, and a Shell protocol class for performing remote executions. To access features of these classes, simply set some properties on the base SSHPlex class.</para>
	/// <para>The SSHPlex component is an easy way to manage large volumes of uploads and downloads within a single SSH connection. The individual connection to perform each transaction is taken care of by the component, thus increasing the efficiency of the overall file transfer process. In addition to performing secure file transfers to and from remote file systems, the component also allows you to list directories of the remote files.</para>
	
	/// <para>The SSHPlex component is very easy to use.  Simple set the remote host information in the <see cref="RaldaRix.SSHPlex.Username">Username</see>, <see cref="RaldaRix.SSHPlex.Password">Password</see>, and <see cref="RaldaRix.SSHPlex.CurrentHost">CurrentHost</see> properties and call the <see cref="RaldaRix.SSHPlex.SSHLogon">SSHLogon</see> method.  This to performs the authentication and sets up the SSH secure session.  Using the <see cref="RaldaRix.SSHPlex.Download">Download</see> and <see cref="RaldaRix.SSHPlex.Upload">Upload</see> transfers data between a remote and a local file system.  Additionally, using the <see cref="RaldaRix.SSHPlex.ListDirectory">ListDirectory</see> you can list the remote files. </para>
	/// <para>The sshplex component also supports OpenSSH key format.  OpenSSH keys can be imported using the <see cref="RaldaRix.SSHPlex.OpenSSHCertificate">OpenSSHCertificate</see> config setting and the <see cref="RaldaRix.SSHPlex.OpenSSHPrivateKey">OpenSSHPrivateKey</see> config setting.</para>
	/// </remarks>
	[Obsolete("Please use the async namespace in the .NET 6 assembly instead.")]
	[LicenseProviderAttribute(typeof(SSHPlexExtraValues))]
	[DefaultEvent("OnUploadComplete")]
	public partial class SSHPlex : Component, SftpClient.ISftpEventSink, SftpClient.ISshEvents {
		private SftpClient.SshEngine obj;
		private Object syncObj;
		private bool disposed = false;
		
		private string runtimeKey;
		private bool rtk_pass = false;
		private License license;

		private EventHandler<SSHPlexAppendCompleteEventArgs> appendCompleteHandler;
		private EventHandler<SSHPlexConnectedEventArgs> connectedHandler;
		private EventHandler<SSHPlexConnectionStatusEventArgs> connectionStatusHandler;
		private EventHandler<SSHPlexCreateFileCompleteEventArgs> createFileCompleteHandler;
		private EventHandler<SSHPlexDeleteFileCompleteEventArgs> deleteFileCompleteHandler;
		private EventHandler<SSHPlexDirListEventArgs> dirListHandler;
		private EventHandler<SSHPlexDisconnectedEventArgs> disconnectedHandler;
		private EventHandler<SSHPlexDownloadCompleteEventArgs> downloadCompleteHandler;
		private EventHandler<SSHPlexEndTransferEventArgs> endTransferHandler;
		private EventHandler<SSHPlexErrorEventArgs> errorHandler;
		private EventHandler<SSHPlexExecuteCompleteEventArgs> executeCompleteHandler;
		private EventHandler<SSHPlexListDirectoryCompleteEventArgs> listDirectoryCompleteHandler;
		private EventHandler<SSHPlexLogEventArgs> logHandler;
		private EventHandler<SSHPlexMakeDirectoryCompleteEventArgs> makeDirectoryCompleteHandler;
		private EventHandler<SSHPlexRemoveDirectoryCompleteEventArgs> removeDirectoryCompleteHandler;
		private EventHandler<SSHPlexRenameFileCompleteEventArgs> renameFileCompleteHandler;
		private EventHandler<SSHPlexSSHCustomAuthEventArgs> sshCustomAuthHandler;
		private EventHandler<SSHPlexSSHKeyboardInteractiveEventArgs> sshKeyboardInteractiveHandler;
		private EventHandler<SSHPlexSSHServerAuthenticationEventArgs> sshServerAuthenticationHandler;
		private EventHandler<SSHPlexSSHStatusEventArgs> sshStatusHandler;
		private EventHandler<SSHPlexStartTransferEventArgs> startTransferHandler;
		private EventHandler<SSHPlexStderrEventArgs> stderrHandler;
		private EventHandler<SSHPlexStdoutEventArgs> stdoutHandler;
		private EventHandler<SSHPlexTransferEventArgs> transferHandler;
		private EventHandler<SSHPlexUpdateFileAttributesCompleteEventArgs> updateFileAttributesCompleteHandler;
		private EventHandler<SSHPlexUploadCompleteEventArgs> uploadCompleteHandler;

		private SynchronizationContext invoker;

		/// <summary>
		/// Returns the cached context when one is set. Any exception while reading it yields null,
		/// which sends the constructor down the plain validation path.
		/// </summary>
		private static object GetHttpContext() {
			try { return httpCtx == null ? GetHttpContextBase() : httpCtx; } catch { return null; }
		}

		/// <summary>
		/// Always returns null, so GetHttpContext is non-null only when httpCtx is already set.
		/// </summary>
		private static object GetHttpContextBase() {
			return null;
		}
		/// <summary>
		/// Walks the whole InnerException chain and rethrows the first TaskCanceledException it
		/// finds, so a cancellation surfaces as itself even when wrapped. Any other exception, and
		/// null, returns without throwing, and the caller decides what to do with it.
		/// </summary>
		private void CheckCancelException(Exception e) {
			for (;e != null;e = e.InnerException) {
				if (e is System.Threading.Tasks.TaskCanceledException)
					throw e;
			}
		}

		/// <summary>
		/// Lock-free subscribe. Delegate.Combine builds a new delegate and never mutates the old
		/// one. CompareExchange stores it only if the field still holds the snapshot it was built
		/// from. If another thread changed the field in between, the loop rebuilds from the fresh
		/// value, so no concurrent add or remove is lost.
		/// </summary>
		private static void AddEventHandler<T>(ref T handler, T value) where T : class {
			T current = handler;
			T previous;
			do {
				previous = current;
				// Combine with a null previous gives just value, so the first subscriber needs no
				// special case.
				T combined = (T)(object)Delegate.Combine((Delegate)(object)previous, (Delegate)(object)value);
				// Returns what was in the field. Equality with previous means the swap took
				// effect.
				current = Interlocked.CompareExchange(ref handler, combined, previous);
			} while (current != previous);
		}

		/// <summary>
		/// Lock-free unsubscribe, mirroring AddEventHandler. Delegate.Remove drops the last
		/// matching occurrence. It returns the list unchanged when value is not subscribed, and
		/// null when the last handler goes.
		/// </summary>
		private static void RemoveEventHandler<T>(ref T handler, T value) where T : class {
			T current = handler;
			T previous;
			do {
				previous = current;
				T reduced = (T)(object)Delegate.Remove((Delegate)(object)previous, (Delegate)(object)value);
				current = Interlocked.CompareExchange(ref handler, reduced, previous);
			} while (current != previous);
		}
			
		public SSHPlex()
			: this(null, null)
		{}

		public SSHPlex(string rtk) : this(null, rtk) {}

		public SSHPlex(IContainer container) : this(container, null) {}

		/// <summary>
		/// All other constructors funnel here. Engine defaults are set first and the licence check
		/// comes after, so the engine exists even if licensing throws.
		/// </summary>
		public SSHPlex(IContainer container, string rtk)
		{
			// Registered with the container before anything else, so the container disposes the
			// component even if a later step throws.
			if (container != null) container.Add(this);
			// An SshException from any setter is swallowed. Settings after the failing one keep
			// whatever defaults the engine itself has.
			try {
				syncObj = new Object();
				// The engine receives this instance as its event sink and shares syncObj, so the
				// Fire methods below are called back by the engine.
				obj = new SftpClient.SshEngine(this, syncObj);
				((SftpClient.SessionBase)obj).SetCharset("RaldaRix");
				obj.SetEncoding("9045");
				obj.SetChannelType(0);
				obj.SetFileMode("0600");
				obj.SetLocalHost("");
				obj.SetLocalPort(0);
				obj.SetOverwrite(false);
				obj.SetRemotePath("");
				// Engine defaults as the component starts: SSH port 22, a 60 timeout, transfers
				// from byte 0, no overwriting, file mode "0600", and empty host, user and password
				// until the caller sets them.
				obj.SetAuthMode(2);
				obj.SetCompressionAlgorithms("none,zlib");
				obj.SetEncryptionAlgorithms("aes256-ctr,aes192-ctr,aes128-ctr,3des-ctr,arcfour256,arcfour128,arcfour,aes256-gcm@openssh.com,aes128-gcm@openssh.com,chacha20-poly1305@openssh.com");
				obj.SetHost("");
				obj.SetPassword("");
				obj.SetPort(22);
				((SftpClient.IEngineOptions)obj).SetUser("");
				obj.SetStartByte(0L);
				obj.SetTimeout(60);
			}
			catch (SftpClient.SshException) {}

			// On Mono, the runtime key is marked passed and no licence validation runs in this
			// constructor.
			if (SftpClient.SessionBase.IsMono()) {
				rtk_pass = true;
				return;
			}
			// An explicit runtime key is checked at once. RTKCheck throws on failure, which makes
			// construction fail.
			if (rtk != null) {
				this.runtimeKey = rtk;
				RTKCheck();
				return;
			}
			// Only when a hosting context exists at runtime, the current LicenseContext is swapped
			// for a runtime one. The swap happens under a lock on the LicenseManager type so other
			// threads validating at the same time do not see it.
			if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
				lock(typeof(LicenseManager)) {
					LicenseContext old = LicenseManager.CurrentContext; 
					try { 
						// Validation errors on this path are ignored. The finally block always
						// unlocks and restores the previous context, even if Validate throws.
						LicenseManager.CurrentContext = new SftpClient.RuntimeLicenseContext();
						LicenseManager.LockContext(licenseManagerLock);
						LicenseManager.Validate(typeof(SSHPlex), this);
					} catch(Exception) { 
					} finally { 
						LicenseManager.UnlockContext(licenseManagerLock);
						LicenseManager.CurrentContext = old;
					}
				}
			} else {
				// Without a hosting context, a failed validation throws out of the constructor.
				// The returned License is kept so MyDispose can release it.
				license = LicenseManager.Validate(typeof(SSHPlex), this);
			}
		}
		
		[Browsable(false)]
		[DefaultValue("")]
		[Category("SSHPlex")]
		[Description("Runtime license key (derived automatically from the development license).")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public string RuntimeLicense {
			// A non-empty key is cached and returned as is. Otherwise the key is derived once, any
			// failure leaves it null, and the getter then returns "" rather than null.
			get {
				if (runtimeKey != null && runtimeKey.Length > 0) return runtimeKey;
				try {
					int c = 0;
					runtimeKey = SftpClient.LicenseKeyReader.GetRuntimeKey(20, typeof(SSHPlex), ref c);

				} catch (Exception) {
				}
				return runtimeKey == null ? "" : runtimeKey;
			}
			// Null or empty assignments are ignored. "-" clears the key: it is first stored, then
			// the second test resets it to null, so the next get derives it again.
			set {
				if (value != null && value.Length > 0) runtimeKey = value;
				if (value == "-") runtimeKey = null;
			}
		}
		
		/// <summary>
		/// Checks the key at most once per instance. rtk_pass is set only after CheckRuntimeKey
		/// returns, so a check that throws leaves it false and the next call runs the check again.
		/// </summary>
		void RTKCheck() {
			if (!rtk_pass) {
				SftpClient.LicenseKeyReader.CheckRuntimeKey(20, typeof(SSHPlex), runtimeKey);
				rtk_pass = true;
			}
		}
		
		/// <summary>
		/// Runs on every Dispose call. The licence is nulled after release so it is disposed once,
		/// but the engine's Dispose is reached on each call.
		/// </summary>
		void MyDispose() {
			if (license != null) {
				license.Dispose();
				license = null;
			}
			if (obj != null) obj.Dispose();
		}

		/// <summary>
        /// Releases resources. Invoked by the consumer.
		/// </summary>
		protected override void Dispose(bool disposing) {
			// MyDispose comes first, so the engine is released before the guards. The disposed
			// flag makes the semaphores be disposed only once. base.Dispose runs in finally even
			// if a release throws.
			try {
				MyDispose();
				if (!disposed) {
					disposed = true;
					AppendGuard.Dispose();
					CancelOperationGuard.Dispose();
					ChangeRemotePathGuard.Dispose();
					CheckFileExistsGuard.Dispose();
					ConfigGuard.Dispose();
					ConnectGuard.Dispose();
					CreateFileGuard.Dispose();
					DeleteFileGuard.Dispose();
					DisconnectGuard.Dispose();
					DoEventsGuard.Dispose();
					DownloadGuard.Dispose();
					ExecuteGuard.Dispose();
					InterruptGuard.Dispose();
					ListDirectoryGuard.Dispose();
					MakeDirectoryGuard.Dispose();
					QueryFileAttributesGuard.Dispose();
					QueryRemotePathGuard.Dispose();
					RemoveDirectoryGuard.Dispose();
					RenameFileGuard.Dispose();
					SendCommandGuard.Dispose();
					SendStdinBytesGuard.Dispose();
					SendStdinTextGuard.Dispose();
					SetDownloadStreamGuard.Dispose();
					SetUploadStreamGuard.Dispose();
					SSHLogoffGuard.Dispose();
					SSHLogonGuard.Dispose();
					UpdateFileAttributesGuard.Dispose();
					UploadGuard.Dispose();
				}
			} finally {
				base.Dispose(disposing);
			}
        }
        /// <summary>
        /// One single-slot semaphore per operation lets only one caller into each operation at a
        /// time. Because each operation has its own semaphore, different operations are not blocked
        /// by one another. All of them are disposed once in Dispose.
        /// </summary>
        System.Threading.SemaphoreSlim AppendGuard = new SemaphoreSlim(1, 1);
        System.Threading.SemaphoreSlim CancelOperationGuard = new SemaphoreSlim(1, 1);
        System.Threading.SemaphoreSlim ChangeRemotePathGuard = new SemaphoreSlim(1, 1);
        System.Threading.SemaphoreSlim CheckFileExistsGuard = new SemaphoreSlim(1, 1);
        System.Threading.SemaphoreSlim ConfigGuard = new SemaphoreSlim(1, 1);
        System.Threading.SemaphoreSlim ConnectGuard = new SemaphoreSlim(1, 1);
        System.Threading.SemaphoreSlim CreateFileGuard = new SemaphoreSlim(1, 1);
        System.Threading.SemaphoreSlim DeleteFileGuard = new SemaphoreSlim(1, 1);
        System.Threading.SemaphoreSlim DisconnectGuard = new SemaphoreSlim(1, 1);
        System.Threading.SemaphoreSlim DoEventsGuard = new SemaphoreSlim(1, 1);
        System.Threading.SemaphoreSlim DownloadGuard = new SemaphoreSlim(1, 1);
        System.Threading.SemaphoreSlim ExecuteGuard = new SemaphoreSlim(1, 1);
        System.Threading.SemaphoreSlim InterruptGuard = new SemaphoreSlim(1, 1);
        System.Threading.SemaphoreSlim ListDirectoryGuard = new SemaphoreSlim(1, 1);
        System.Threading.SemaphoreSlim MakeDirectoryGuard = new SemaphoreSlim(1, 1);
        System.Threading.SemaphoreSlim QueryFileAttributesGuard = new SemaphoreSlim(1, 1);
        System.Threading.SemaphoreSlim QueryRemotePathGuard = new SemaphoreSlim(1, 1);
        System.Threading.SemaphoreSlim RemoveDirectoryGuard = new SemaphoreSlim(1, 1);
        System.Threading.SemaphoreSlim RenameFileGuard = new SemaphoreSlim(1, 1);
        System.Threading.SemaphoreSlim SendCommandGuard = new SemaphoreSlim(1, 1);
        System.Threading.SemaphoreSlim SendStdinBytesGuard = new SemaphoreSlim(1, 1);
        System.Threading.SemaphoreSlim SendStdinTextGuard = new SemaphoreSlim(1, 1);
        System.Threading.SemaphoreSlim SetDownloadStreamGuard = new SemaphoreSlim(1, 1);
        System.Threading.SemaphoreSlim SetUploadStreamGuard = new SemaphoreSlim(1, 1);
        System.Threading.SemaphoreSlim SSHLogoffGuard = new SemaphoreSlim(1, 1);
        System.Threading.SemaphoreSlim SSHLogonGuard = new SemaphoreSlim(1, 1);
        System.Threading.SemaphoreSlim UpdateFileAttributesGuard = new SemaphoreSlim(1, 1);
        System.Threading.SemaphoreSlim UploadGuard = new SemaphoreSlim(1, 1);


        [System.ComponentModel.ParenthesizePropertyName(true)]
        [System.ComponentModel.Editor(typeof(AboutTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [System.ComponentModel.DefaultValue("RaldaRix 2024 - www.vendor.example")]
        [System.ComponentModel.Description("Information about the component. Click to visit the product web page.")]
		public string About
		{
			// Returns a fixed string. Assignments are accepted and ignored.
			get
			{
				return "RaldaRix 2024 [Build 9045]";
			}
			set { }
		}

		/// <summary>
        ///   Fired when an Append operation completes.
		/// </summary>
		/// <remarks>
		///   The SSHPlex component will fire the AppendComplete event when an Append operation has finished (or failed).
		///   Check the ErrorCode parameter to determine whether the operation was successful. See the QueueAppend method
		///   for more information about Append operations.
		/// </remarks>
		/// <param name="operationId"> The OperationID corresponding to this transfer.</param>
		/// <param name="errorCode"> A code indicating the status of the upload operation.</param>
		/// <param name="errorDescription"> A text description of the upload operation status.</param>
		/// <param name="localFile"> The full path to the local file that was sent.</param>
		/// <param name="remoteFile"> The path to the remote file that was uploaded.</param>
		/// <param name="remotePath"> The path to the file on the server that was used in the upload.</param>
		/// <example>SSHPlex1.QueueAppend(tbLocalFile.Text, tbRemoteFile.Text, "") </example>
		/// <example>SSHPlex1.Append("C:\\temp\\test.txt", "test.txt", "/home/myself/") </example>
		/// <include file='AppendDescription.xml' path='SSHPlexDocs/SetTransferStream/*'/>
        [Description("Fired when an Append operation completes.")]
        public event EventHandler<SSHPlexAppendCompleteEventArgs> OnAppendComplete {
            add { AddEventHandler(ref appendCompleteHandler, value); }
            remove { RemoveEventHandler(ref appendCompleteHandler, value); }
        }
		/// <summary>
		/// Called by the engine when an Append finishes. Hidden from the editor because the engine
		/// raises it, not the user.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public void FireAppendComplete(string operationId, int errorCode, string errorDescription, string localFile, string remoteFile, string remotePath) {
            if(appendCompleteHandler != null) {
                SSHPlexAppendCompleteEventArgs e = new SSHPlexAppendCompleteEventArgs();
                // The event args charset defaults to "utf-8" and is replaced here by the engine's
                // current charset.
                e.Charset = ((SftpClient.SessionBase)obj).GetCharset();
                e._OperationId = operationId;
                e._ErrorCode = errorCode;
                e._ErrorDescription = errorDescription;
                e._LocalFile = localFile;
                e._RemoteFile = remoteFile;
                e._RemotePath = remotePath;
                try {
                // When a SynchronizationContext was captured and this call arrives on another
                // context, the handler is marshalled to it through InvokeEvent. Otherwise it runs
                // inline on the engine's thread.
                if(invoker != null && invoker != SynchronizationContext.Current) InvokeEvent(appendCompleteHandler, e); else appendCompleteHandler(this, e);
                } catch (Exception ex) {
                    // A throwing handler does not propagate into the engine. It is wrapped with
                    // code -1, reported, and stored on the engine as its error. The same pattern
                    // is used in every Fire method below.
                    SshException iee = new SftpClient.SshException(ex, -1, "An unhandled error occurred in the AppendComplete event handler: " + ex.Message);
                    ReportEventError(iee);
                    obj.SetError(iee);
                }
            }
        }

		/// <summary>
        ///   Fired immediately after a connection completes (or fails).
		/// </summary>
		/// <remarks>
		///   This event applies only to log in to a secure shell server.
		/// </remarks>
		/// <param name="statusCode"> 0 indicates success; nonzero indicates failure.</param>
		/// <param name="description"> A description of the status.</param>
        [Description("Fired immediately after a connection completes (or fails).")]
        public event EventHandler<SSHPlexConnectedEventArgs> OnConnected {
            add { AddEventHandler(ref connectedHandler, value); }
            remove { RemoveEventHandler(ref connectedHandler, value); }
        }
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public void FireConnected(int statusCode, string description) {
            if(connectedHandler != null) {
                SSHPlexConnectedEventArgs e = new SSHPlexConnectedEventArgs();
                e.Charset = ((SftpClient.SessionBase)obj).GetCharset();
                e._StatusCode = statusCode;
                e._Description = description;
                try {
                if(invoker != null && invoker != SynchronizationContext.Current) InvokeEvent(connectedHandler, e); else connectedHandler(this, e);
                } catch (Exception ex) {
                    SshException iee = new SftpClient.SshException(ex, -1, "An unhandled error occurred in the Connected event handler: " + ex.Message);
                    ReportEventError(iee);
                    obj.SetError(iee);
                }
            }
        }

		/// <summary>
        ///   Fired to indicate changes in the connection state.
		/// </summary>
		/// <remarks>
		///   The SSHPlex component fires this event to indicate changes in the connection state.
		///   The ConnectionEvent parameter describes the event that occurred;  statusCode is the associated
		///   status code, and description is a human-readable description of the event.
		///   The following ConnectionEvents are defined:
		///   <list type="table">
		///     <listheader>
		///       <term>Value</term>
		///       <description>Description</description>
		///     </listheader>
		///     <item>
		///       <term>0 (Disconnected)</term>
		///       <description>Not connected to a secure shell server.</description>
		///     </item>
		///     <item>
		///       <term>1 (Host resolved)</term>
		///       <description>The host has been resolved.</description>
		///     </item>
		///     <item>
		///       <term>2 (Connected)</term>
		///       <description>Connected to a secure shell server.</description>
		///     </item>
		///     <item>
		///       <term>3 (Connection established)</term>
		///       <description>Connection has been established.</description>
		///     </item>
		///     <item>
		///       <term>4 (Redirected)</term>
		///       <description>Redirected to another server.</description>
		///     </item>
		///     <item>
		///       <term>5 (Receiving banner)</term>
		///       <description>Receiving the banner.</description>
		///     </item>
		///     <item>
		///       <term>6 (Key exchange)</term>
		///       <description>Performing key exchange.</description>
		///     </item>
		///     <item>
		///       <term>7 (Key negotiation)</term>
		///       <description>Negotiating the cryptographic keys.</description>
		///     </item>
		///     <item>
		///       <term>8 (Authenticating)</term>
		///       <description>Attempting to authenticate.</description>
		///     </item>
		///     <item>
		///       <term>9 (Verifying server)</term>
		///       <description>Verifying the server.</description>
		///     </item>
		///     <item>
		///       <term>10 (Authenticated)</term>
		///       <description>Successfully authenticated.</description>
		///     </item>
		///     <item>
		///       <term>13 (Authentication succeeded)</term>
		///       <description>Successfully entered the password or key passphrase.</description>
		///     </item>
		///     <item>
		///       <term>14 (Encrypting channel)</term>
		///       <description>Setting up encrypted channel.</description>
		///     </item>
		///     <item>
		///       <term>15 (Encrypted channel open)</term>
		///       <description>The encrypted channel has been established.</description>
		///     </item>
		///     <item>
		///       <term>16 (User authentication succeeded)</term>
		///       <description>The user has been successfully authenticated.</description>
		///     </item>
		///     <item>
		///       <term>20 (Proxy host resolved)</term>
		///       <description>The proxy host has been resolved.</description>
		///     </item>
		///     <item>
		///       <term>21 (Connected to proxy server)</term>
		///       <description>Connected to the proxy server.</description>
		///     </item>
		///     <item>
		///       <term>22 (Authentication succeeded)</term>
		///       <description>Successfully authenticated to the proxy server.</description>
		///     </item>
		///     <item>
		///       <term>23 (Established connection through proxy)</term>
		///       <description>Connection has been established through proxy server.  Since this means that the connection with the end host can be established, an FEstablished (200,'Connection established') event will normally follow this event.</description>
		///     </item>
		///     <item>
		///       <term>24 (Port Open)</term>
		///       <description>.</description>
		///     </item>
		///     <item>
		///       <term>30 (Channel open)</term>
		///       <description>The tunnel channel was successfully opened. Traffic is forwarded.</description>
		///     </item>
		///     <item>
		///       <term>100 (Connecting)</term>
		///       <description>Connecting to a secure shell server. (Where supported, this state indicates that the method is opening a non-blocking socket to the remote host. In the first phase of connection, you can type CAST_CTRL_C to cancel the connection process before it has completed.)</description>
		///     </item>
		///     <item>
		///       <term>101 (Configure proxy settings)</term>
		///       <description>Configure proxy settings</description>
		///     </item>
		///     <item>
		///       <term>102 (Proxy connect)</term>
		///       <description>Attempting to connect to proxy server...</description>
		///     </item>
		///     <item>
		///       <term>103 (Resolving proxy host)</term>
		///       <description>Resolving proxy host...</description>
		///     </item>
		///     <item>
		///       <term>104 (Authenticating to proxy)</term>
		///       <description>Authenticating to proxy...</description>
		///     </item>
		///     <item>
		///       <term>105 (Tunnel active)</term>
		///       <description>SSH Tunnel Active...</description>
		///     </item>
		///   </list>
		/// </remarks>
		/// <param name="connectionEvent"> The connection event that occurred.</param>
		/// <param name="statusCode"> An indication of what happened.</param>
		/// <param name="description"> Text describing the condition.</param>
		/// <include file='ConnectionStatusDescription.xml' path='sshplex/OnConnectionStatus/*'/>
        [Description("Fired to indicate changes in the connection state.")]
        public event EventHandler<SSHPlexConnectionStatusEventArgs> OnConnectionStatus {
            add { AddEventHandler(ref connectionStatusHandler, value); }
            remove { RemoveEventHandler(ref connectionStatusHandler, value); }
        }
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public void FireConnectionStatus(string connectionEvent, int statusCode, string description) {
            if(connectionStatusHandler != null) {
                SSHPlexConnectionStatusEventArgs e = new SSHPlexConnectionStatusEventArgs();
                e.Charset = ((SftpClient.SessionBase)obj).GetCharset();
                e._ConnectionEvent = connectionEvent;
                e._StatusCode = statusCode;
                e._Description = description;
                try {
                if(invoker != null && invoker != SynchronizationContext.Current) InvokeEvent(connectionStatusHandler, e); else connectionStatusHandler(this, e);
                } catch (Exception ex) {
                    SshException iee = new SftpClient.SshException(ex, -1, "An unhandled error occurred in the ConnectionStatus event handler: " + ex.Message);
                    ReportEventError(iee);
                    obj.SetError(iee);
                }
            }
        }

		/// <summary>
        ///   Fired when a CreateFile operation completes (or fails).
		/// </summary>
		/// <remarks>
		///   The SSHPlex component will fire the CreateFileComplete event when a CreateFile operation has finished (or failed). 
		///   Check the ErrorCode parameter to determine whether the operation was successful. See the CreateFile
		///   method for more information about CreateFile operations.
		/// </remarks>
		/// <param name="operationId"> The OperationID corresponding to this transfer.</param>
		/// <param name="errorCode"> A code indicating the status of the CreateFile operation.</param>
		/// <param name="errorDescription"> A text description of the CreateFile operation status.</param>
		/// <param name="remoteFile"> The path to the remote file that has been created.</param>
		/// <param name="remotePath"> The path to the remote file that was used in the CreateFile.</param>
		/// <example>SSHPlex1.CreateFile("example.txt", ""); </example>
		/// <example>SSHPlex1.CreateFile("example.txt"); </example>
        [Description("Fired when a CreateFile operation completes (or fails).")]
        public event EventHandler<SSHPlexCreateFileCompleteEventArgs> OnCreateFileComplete {
            add { AddEventHandler(ref createFileCompleteHandler, value); }
            remove { RemoveEventHandler(ref createFileCompleteHandler, value); }
        }
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public void FireCreateFileComplete(string operationId, int errorCode, string errorDescription, string remoteFile, string remotePath) {
            if(createFileCompleteHandler != null) {
                SSHPlexCreateFileCompleteEventArgs e = new SSHPlexCreateFileCompleteEventArgs();
                e.Charset = ((SftpClient.SessionBase)obj).GetCharset();
                e._OperationId = operationId;
                e._ErrorCode = errorCode;
                e._ErrorDescription = errorDescription;
                e._RemoteFile = remoteFile;
                e._RemotePath = remotePath;
                try {
                if(invoker != null && invoker != SynchronizationContext.Current) InvokeEvent(createFileCompleteHandler, e); else createFileCompleteHandler(this, e);
                } catch (Exception ex) {
                    SshException iee = new SftpClient.SshException(ex, -1, "An unhandled error occurred in the CreateFileComplete event handler: " + ex.Message);
                    ReportEventError(iee);
                    obj.SetError(iee);
                }
            }
        }

		/// <summary>
        ///   Fired when a DeleteFile operation completes (or fails).
		/// </summary>
		/// <remarks>
		///   The SSHPlex component will fire the DeleteFileComplete event when a DeleteFile operation has finished (or failed). 
		///   Check the ErrorCode parameter to determine whether the operation was successful. See the DeleteFile
		///   method for more information about DeleteFile operations.
		/// </remarks>
		/// <param name="operationId"> The OperationID corresponding to this transfer.</param>
		/// <param name="errorCode"> A code indicating the status of the DeleteFile operation.</param>
		/// <param name="errorDescription"> A text description of the DeleteFile operation status.</param>
		/// <param name="remoteFile"> The name of the file in the local directory that was specified for deletion.</param>
		/// <param name="remotePath"> The remote path on the server.</param>
		/// <example>SSHPlex1.QueueDelete("target.txt", ""); </example>
        [Description("Fired when a DeleteFile operation completes (or fails).")]
        public event EventHandler<SSHPlexDeleteFileCompleteEventArgs> OnDeleteFileComplete {
            add { AddEventHandler(ref deleteFileCompleteHandler, value); }
            remove { RemoveEventHandler(ref deleteFileCompleteHandler, value); }
        }
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public void FireDeleteFileComplete(string operationId, int errorCode, string errorDescription, string remoteFile, string remotePath) {
            if(deleteFileCompleteHandler != null) {
                SSHPlexDeleteFileCompleteEventArgs e = new SSHPlexDeleteFileCompleteEventArgs();
                e.Charset = ((SftpClient.SessionBase)obj).GetCharset();
                e._OperationId = operationId;
                e._ErrorCode = errorCode;
                e._ErrorDescription = errorDescription;
                e._RemoteFile = remoteFile;
                e._RemotePath = remotePath;
                try {
                if(invoker != null && invoker != SynchronizationContext.Current) InvokeEvent(deleteFileCompleteHandler, e); else deleteFileCompleteHandler(this, e);
                } catch (Exception ex) {
                    SshException iee = new SftpClient.SshException(ex, -1, "An unhandled error occurred in the DeleteFileComplete event handler: " + ex.Message);
                    ReportEventError(iee);
                    obj.SetError(iee);
                }
            }
        }

		/// <summary>
        ///   Fired when a directory entry is received.
		/// </summary>
		/// <remarks>
		///   This event is fired when the directory information is received. One DirList event is
		///   fired for each item in the directory. The dirEntry parameter contains the entire
		///   directory entry information. This information is broken into separate, more usable
		///   pieces containing the file name, size, timestamp, etc. The items fired in the DirList event
		///   can usually be displayed directly to the end user in a list box.
		///   For a description of the dirEntry parameter, see the ListDirectory method.
		/// </remarks>
		/// <param name="operationId"> The OperationID corresponding to this transfer.</param>
		/// <param name="dirEntry"> The complete listing of a remote file or directory.</param>
		/// <param name="fileName"> The name of the listed remote file.</param>
		/// <param name="isDir"> True if the entry represents a directory, False otherwise.</param>
		/// <param name="fileSize"> The size of the remote file, in bytes.</param>
		/// <param name="fileTime"> A string representation of a timestamp for the remote file.</param>
		/// <param name="isSymlink"> True if the entry is a symbolic link, False otherwise.</param>
		/// <example>SSHPlex1.ListDirectory(tbRemotePath.Text, "", 0); </example>
		/// <include file='new_event.xml' path='SSHPlex/*'/>
        [Description("Fired when a directory entry is received.")]
        public event EventHandler<SSHPlexDirListEventArgs> OnDirList {
            add { AddEventHandler(ref dirListHandler, value); }
            remove { RemoveEventHandler(ref dirListHandler, value); }
        }
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public void FireDirList(string operationId, string dirEntry, string fileName, bool isDir, long fileSize, string fileTime, bool isSymlink) {
            if(dirListHandler != null) {
                SSHPlexDirListEventArgs e = new SSHPlexDirListEventArgs();
                e.Charset = ((SftpClient.SessionBase)obj).GetCharset();
                e._OperationId = operationId;
                e._DirEntry = dirEntry;
                e._FileName = fileName;
                e._IsDir = isDir;
                e._FileSize = fileSize;
                e._FileTime = fileTime;
                e._IsSymlink = isSymlink;
                try {
                if(invoker != null && invoker != SynchronizationContext.Current) InvokeEvent(dirListHandler, e); else dirListHandler(this, e);
                } catch (Exception ex) {
                    SshException iee = new SftpClient.SshException(ex, -1, "An unhandled error occurred in the DirList event handler: " + ex.Message);
                    ReportEventError(iee);
                    obj.SetError(iee);
                }
            }
        }

		/// <summary>
        ///   Fired when a connection is closed.
		/// </summary>
		/// <remarks>
		///   The SSHPlex component fires this event when a connection has been closed. StatusCode indicates whether the connection closed normally (0) or abnormally (nonzero).
		/// </remarks>
		/// <param name="statusCode"> A specific status or error code.</param>
		/// <param name="description"> A description corresponding to the status code.</param>
		/// <include file='Connecting.xml' path='sshplex/OnDisconnected/*'/>
		/// <include file='Connecting.xml' path='sshplex/Disconnect/*'/>
        [Description("Fired when a connection is closed.")]
        public event EventHandler<SSHPlexDisconnectedEventArgs> OnDisconnected {
            add { AddEventHandler(ref disconnectedHandler, value); }
            remove { RemoveEventHandler(ref disconnectedHandler, value); }
        }
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public void FireDisconnected(int statusCode, string description) {
            if(disconnectedHandler != null) {
                SSHPlexDisconnectedEventArgs e = new SSHPlexDisconnectedEventArgs();
                e.Charset = ((SftpClient.SessionBase)obj).GetCharset();
                e._StatusCode = statusCode;
                e._Description = description;
                try {
                if(invoker != null && invoker != SynchronizationContext.Current) InvokeEvent(disconnectedHandler, e); else disconnectedHandler(this, e);
                } catch (Exception ex) {
                    SshException iee = new SftpClient.SshException(ex, -1, "An unhandled error occurred in the Disconnected event handler: " + ex.Message);
                    ReportEventError(iee);
                    obj.SetError(iee);
                }
            }
        }

		/// <summary>
        ///   Fired when a Download operation completes (or fails).
		/// </summary>
		/// <remarks>
		///   The SSHPlex component will fire the DownloadComplete event when a Download operation has finished (or failed). 
		///   Check the ErrorCode parameter to determine whether the operation was successful. See the QueueDownload
		///   method for more information about Download operations.
		/// </remarks>
		/// <param name="operationId"> The OperationID corresponding to this transfer.</param>
		/// <param name="errorCode"> A code indicating the status of the download operation.</param>
		/// <param name="errorDescription"> A text description of the download operation status.</param>
		/// <param name="localFile"> The full path to the local file that was downloaded.</param>
		/// <param name="remoteFile"> The name of the file in the local directory that was specified for deletion.</param>
		/// <param name="remotePath"> The name of the remote file that was downloaded.</param>
		/// <example>SSHPlex1.QueueDownload(tbLocalFile.Text, tbRemoteFile.Text, "") </example>
		/// <example>SSHPlex1.Download("c:\local.file", "remotefile.txt", "/remote/path") </example>
		/// <include file='AppendDescription.xml' path='SSHPlexDocs/SetTransferStream/*'/>
        [Description("Fired when a Download operation completes (or fails).")]
        public event EventHandler<SSHPlexDownloadCompleteEventArgs> OnDownloadComplete {
            add { AddEventHandler(ref downloadCompleteHandler, value); }
            remove { RemoveEventHandler(ref downloadCompleteHandler, value); }
        }
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public void FireDownloadComplete(string operationId, int errorCode, string errorDescription, string localFile, string remoteFile, string remotePath) {
            if(downloadCompleteHandler != null) {
                SSHPlexDownloadCompleteEventArgs e = new SSHPlexDownloadCompleteEventArgs();
                e.Charset = ((SftpClient.SessionBase)obj).GetCharset();
                e._OperationId = operationId;
                e._ErrorCode = errorCode;
                e._ErrorDescription = errorDescription;
                e._LocalFile = localFile;
                e._RemoteFile = remoteFile;
                e._RemotePath = remotePath;
                try {
                if(invoker != null && invoker != SynchronizationContext.Current) InvokeEvent(downloadCompleteHandler, e); else downloadCompleteHandler(this, e);
                } catch (Exception ex) {
                    SshException iee = new SftpClient.SshException(ex, -1, "An unhandled error occurred in the DownloadComplete event handler: " + ex.Message);
                    ReportEventError(iee);
                    obj.SetError(iee);
                }
            }
        }
	}

	// event arg classes

	/// <summary>
    ///   Used to send information to the AppendComplete event handler of the SSHPlex component.
	/// </summary>
	/// <remarks>
	/// </remarks>
	public class SSHPlexAppendCompleteEventArgs : EventArgs {
		/// <summary>
		/// The internal backing fields are filled by SSHPlex before the event fires. Handlers see
		/// them only through read-only properties.
		/// </summary>
		internal string _OperationId;
		/// <summary>
        ///   The OperationID corresponding to this transfer.
		/// </summary>
		public string OperationId {
			get { return _OperationId; }
		}

		internal int _ErrorCode;
		/// <summary>
        ///   A code indicating the status of the upload operation.
		/// </summary>
		public int ErrorCode {
			get { return _ErrorCode; }
		}

		internal string _ErrorDescription;
		/// <summary>
        ///   A text description of the upload operation status.
		/// </summary>
		public string ErrorDescription {
			get { return _ErrorDescription; }
		}

		internal string _LocalFile;
		/// <summary>
        ///   The full path to the local file that was sent.
		/// </summary>
		public string LocalFile {
			get { return _LocalFile; }
		}

		internal string _RemoteFile;
		/// <summary>
        ///   The path to the remote file that was uploaded.
		/// </summary>
		public string RemoteFile {
			get { return _RemoteFile; }
		}

		internal string _RemotePath;
		/// <summary>
        ///   The path to the file on the server that was used in the upload.
		/// </summary>
		public string RemotePath {
			get { return _RemotePath; }
		}

		/// <summary>
		/// "utf-8" applies only until the Fire method replaces it with the engine charset. The
		/// setter is public, so a handler can change it too.
		/// </summary>
		private string _charset_ = "utf-8";
		public string Charset {
			get {
				return _charset_;
			}
			set {
				_charset_ = value;
			}
		}
	}

	/// <summary>
    ///   Used to send information to the Connected event handler of the SSHPlex component.
	/// </summary>
	/// <remarks>
	/// </remarks>
	public class SSHPlexConnectedEventArgs : EventArgs {
		/// <summary>
		/// 0 is success and any nonzero value is a failure.
		/// </summary>
		internal int _StatusCode;
		/// <summary>
        ///   0 indicates success; nonzero indicates failure.
		/// </summary>
		public int StatusCode {
			get { return _StatusCode; }
		}

		internal string _Description;
		/// <summary>
        ///   A description of the status.
		/// </summary>
		public string Description {
			get { return _Description; }
		}

		private string _charset_ = "utf-8";
		public string Charset {
			get {
				return _charset_;
			}
			set {
				_charset_ = value;
			}
		}
	}

	/// <summary>
    ///   Used to send information to the ConnectionStatus event handler of the SSHPlex component.
	/// </summary>
	/// <remarks>
	/// </remarks>
	public class SSHPlexConnectionStatusEventArgs : EventArgs {
		/// <summary>
		/// Holds the connection event exactly as the engine passed it in, unparsed.
		/// </summary>
		internal string _ConnectionEvent;
		/// <summary>
        ///   The connection event that occurred.
		/// </summary>
		public string ConnectionEvent {
			get { return _ConnectionEvent; }
		}

		internal int _StatusCode;
		/// <summary>
        ///   An indication of what happened.
		/// </summary>
		public int StatusCode {
			get { return _StatusCode; }
		}

		internal string _Description;
		/// <summary>
        ///   Text describing the condition.
		/// </summary>
		public string Description {
			get { return _Description; }
		}

		private string _charset_ = "utf-8";
		public string Charset {
			get {
				return _charset_;
			}
			set {
				_charset_ = value;
			}
		}
	}

	/// <summary>
    ///   Used to send information to the CreateFileComplete event handler of the SSHPlex component.
	/// </summary>
	/// <remarks>
	/// </remarks>
	public class SSHPlexCreateFileCompleteEventArgs : EventArgs {
		internal string _OperationId;
		/// <summary>
        ///   The OperationID corresponding to this transfer.
		/// </summary>
		public string OperationId {
			get { return _OperationId; }
		}

		internal int _ErrorCode;
		/// <summary>
        ///   A code indicating the status of the CreateFile operation.
		/// </summary>
		public int ErrorCode {
			get { return _ErrorCode; }
		}

		internal string _ErrorDescription;
		/// <summary>
        ///   A text description of the CreateFile operation status.
		/// </summary>
		public string ErrorDescription {
			get { return _ErrorDescription; }
		}

		internal string _RemoteFile;
		/// <summary>
        ///   The path to the remote file that has been created.
		/// </summary>
		public string RemoteFile {
			get { return _RemoteFile; }
		}

		internal string _RemotePath;
		/// <summary>
        ///   The path to the remote file that was used in the CreateFile.
		/// </summary>
		public string RemotePath {
			get { return _RemotePath; }
		}

		private string _charset_ = "utf-8";
		public string Charset {
			get {
				return _charset_;
			}
			set {
				_charset_ = value;
			}
		}
	}

	/// <summary>
    ///   Used to send information to the DeleteFileComplete event handler of the SSHPlex component.
	/// </summary>
	/// <remarks>
	/// </remarks>
	public class SSHPlexDeleteFileCompleteEventArgs : EventArgs {
		internal string _OperationId;
		/// <summary>
        ///   The OperationID corresponding to this transfer.
		/// </summary>
		public string OperationId {
			get { return _OperationId; }
		}

		internal int _ErrorCode;
		/// <summary>
        ///   A code indicating the status of the DeleteFile operation.
		/// </summary>
		public int ErrorCode {
			get { return _ErrorCode; }
		}

		internal string _ErrorDescription;
		/// <summary>
        ///   A text description of the DeleteFile operation status.
		/// </summary>
		public string ErrorDescription {
			get { return _ErrorDescription; }
		}

		internal string _RemoteFile;
		/// <summary>
        ///   The name of the file in the local directory that was specified for deletion.
		/// </summary>
		public string RemoteFile {
			get { return _RemoteFile; }
		}

		internal string _RemotePath;
		/// <summary>
        ///   The remote path on the server.
		/// </summary>
		public string RemotePath {
			get { return _RemotePath; }
		}

		private string _charset_ = "utf-8";
		public string Charset {
			get {
				return _charset_;
			}
			set {
				_charset_ = value;
			}
		}
	}

	/// <summary>
    ///   Used to send information to the DirList event handler of the SSHPlex component.
	/// </summary>
	/// <remarks>
	/// </remarks>
	public class SSHPlexDirListEventArgs : EventArgs {
		internal string _OperationId;
		/// <summary>
        ///   The OperationID corresponding to this transfer.
		/// </summary>
		public string OperationId {
			get { return _OperationId; }
		}

		internal string _DirEntry;
		/// <summary>
        ///   The complete listing of a remote file or directory.
		/// </summary>
		public string DirEntry {
			get { return _DirEntry; }
		}

		internal string _FileName;
		/// <summary>
        ///   The name of the listed remote file.
		/// </summary>
		public string FileName {
			get { return _FileName; }
		}

		internal bool _IsDir;
		/// <summary>
        ///   True if the entry represents a directory, False otherwise.
		/// </summary>
		public bool IsDir {
			get { return _IsDir; }
		}

		/// <summary>
		/// long, so sizes above 2 GB are kept without overflow.
		/// </summary>
		internal long _FileSize;
		/// <summary>
        ///   The size of the remote file, in bytes.
		/// </summary>
		public long FileSize {
			get { return _FileSize; }
		}

		/// <summary>
		/// Kept as text as the engine formatted it. Nothing here parses it.
		/// </summary>
		internal string _FileTime;
		/// <summary>
        ///   A string representation of a timestamp for the remote file.
		/// </summary>
		public string FileTime {
			get { return _FileTime; }
		}

		internal bool _IsSymlink;
		/// <summary>
        ///   True if the entry is a symbolic link, False otherwise.
		/// </summary>
		public bool IsSymlink {
			get { return _IsSymlink; }
		}

		private string _charset_ = "utf-8";
		public string Charset {
			get {
				return _charset_;
			}
			set {
				_charset_ = value;
			}
		}
	}

	/// <summary>
    ///   Used to send information to the Disconnected event handler of the SSHPlex component.
	/// </summary>
	/// <remarks>
	///   The StatusCode indicates whether the disconnection was normal (zero), or forced by the client or server (non-zero). Refer to these two termination methods for more information:
	///   <list type="bullet">
	///   <item><see cref="RaldaRix.SSHPlex.SSHLogoff">SSHLogoff</see></item>
	///   <item><see cref="RaldaRix.SSHPlex.Interrupt">Interrupt</see></item>
	///   </list>
	///   
	/// </remarks>
	public class SSHPlexDisconnectedEventArgs : EventArgs {
		/// <summary>
		/// Zero is a normal close. Nonzero means the close was forced by the client or the server.
		/// </summary>
		internal int _StatusCode;
		/// <summary>
        ///   A specific status or error code.
		/// </summary>
		public int StatusCode {
			get { return _StatusCode; }
		}

		internal string _Description;
		/// <summary>
        ///   A description corresponding to the status code.
		/// </summary>
		public string Description {
			get { return _Description; }
		}

		private string _charset_ = "utf-8";
		public string Charset {
			get {
				return _charset_;
			}
			set {
				_charset_ = value;
			}
		}
	}

	/// <summary>
    ///   Used to send information to the DownloadComplete event handler of the SSHPlex component.
	/// </summary>
	/// <remarks>
	/// </remarks>
	public class SSHPlexDownloadCompleteEventArgs : EventArgs {
		internal string _OperationId;
		/// <summary>
        ///   The OperationID corresponding to this transfer.
		/// </summary>
		public string OperationId {
			get { return _OperationId; }
		}

		internal int _ErrorCode;
		/// <summary>
        ///   A code indicating the status of the download operation.
		/// </summary>
		public int ErrorCode {
			get { return _ErrorCode; }
		}

		internal string _ErrorDescription;
		/// <summary>
        ///   A text description of the download operation status.
		/// </summary>
		public string ErrorDescription {
			get { return _ErrorDescription; }
		}

		internal string _LocalFile;
		/// <summary>
        ///   The full path to the local file that was downloaded.
		/// </summary>
		public string LocalFile {
			get { return _LocalFile; }
		}

		internal string _RemoteFile;
		/// <summary>
        ///   The name of the file in the local directory that was specified for deletion.
		/// </summary>
		public string RemoteFile {
			get { return _RemoteFile; }
		}

		internal string _RemotePath;
		/// <summary>
        ///   The name of the remote file that was downloaded.
		/// </summary>
		public string RemotePath {
			get { return _RemotePath; }
		}

		private string _charset_ = "utf-8";
		public string Charset {
			get {
				return _charset_;
			}
			set {
				_charset_ = value;
			}
		}
	}
}
