/*
 * Wraps SftpClient.ProtocolEngine in a designer-friendly Component that runs commands on an SSH
 * server and raises typed events. The constructor builds the engine with this instance as its
 * event target and a shared syncObj, loads property defaults into it, then validates the license
 * along one of three paths. Properties and action methods forward to the engine and rethrow each
 * EngineException as RaldaRixException; every action method runs RTKCheck first. The Fire methods
 * build event-args objects and run subscribers either directly or through InvokeThrough, then copy
 * values that handlers may change back into single-element arrays for the caller. Dispose releases
 * the kept License and the engine.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

using System.Threading;
using SftpClient;

namespace nsoftware.RaldaRix {
    /// <summary>
    ///   The SShell component issues single commands on remote servers.
    /// </summary>
    /// <remarks>
    /// <para>The component implements the functionality of an SSH client. The Execute method connects to the SSH server, sends the command and receives any responses. If an error occurs, the ErrorMessage property is populated with the error message that was returned. Output of the command is delivered through the Stdout and Stderr events.</para>
    ///
    /// <para>The component may be used to send commands one at a time to an SSH server through the following steps:</para>
    ///
    /// <para>1. Set connection properties (SSHHost, SSHUser, etc.) <br/>
    /// 2. Connect to the server by invoking SSHLogon<br/>
    /// 3. Send data and commands as needed by using one of the SendCommand, SendStdinText or SendStdinBytes methods<br/>
    /// 4. Disconnect from the server using SSHLogoff.</para>
    /// </remarks>
    [LicenseProviderAttribute(typeof(RaldaRix.SShellExtraValues))]
    [DefaultEvent("OnStdout")]
    public class SShell : System.ComponentModel.Component, SftpClient.IStderrEvents, SftpClient.ISshEvents2 {
		/// <summary>
		/// Each delegate pairs the sender, which the Fire methods always pass as this component,
		/// with its own args type. The Fire methods fill the args' underscore fields before
		/// invoking, so handlers see ready values and can change the ones that are copied back
		/// afterwards.
		/// </summary>
		public delegate void OnConnectedHandler(object sender, SShellConnectedEventArgs e);
		public delegate void OnConnectionStatusHandler(object sender, SShellConnectionStatusEventArgs e);
		public delegate void OnDisconnectedHandler(object sender, SShellDisconnectedEventArgs e);
		public delegate void OnErrorHandler(object sender, SShellErrorEventArgs e);
		public delegate void OnLogHandler(object sender, SShellLogEventArgs e);
		public delegate void OnSSHCustomAuthHandler(object sender, SShellSSHCustomAuthEventArgs e);
		public delegate void OnSSHKeyboardInteractiveHandler(object sender, SShellSSHKeyboardInteractiveEventArgs e);
		public delegate void OnSSHServerAuthenticationHandler(object sender, SShellSSHServerAuthenticationEventArgs e);
		public delegate void OnSSHStatusHandler(object sender, SShellSSHStatusEventArgs e);
		public delegate void OnStderrHandler(object sender, SShellStderrEventArgs e);
		public delegate void OnStdoutHandler(object sender, SShellStdoutEventArgs e);
	
		
		
		/// <summary>
		/// Shared token for LicenseManager.LockContext and UnlockContext. UnlockContext must
		/// receive the same object that locked the context, so there is one static instance for all
		/// components.
		/// </summary>
		private static readonly object licenseManagerLock = new object();
		private static object httpCtx = null;
		/// <summary>
		/// Returns httpCtx when it is set, otherwise the result of GetHttpContextBase, which as
		/// shown is null; any exception also yields null. A null result steers the constructor past
		/// the context-swapping license branch.
		/// </summary>
		private static object GetHttpContext()
		{
			try{
				return httpCtx != null? httpCtx : GetHttpContextBase();
			}catch (Exception exc) {return null;}
		}
		private static object GetHttpContextBase()
		{
			return null;
		}
		/// <summary>
		/// Creates an instance of SShell with the default runtime license key.
		/// </summary>
		public SShell() : this(null, null)
		{
		}

		/// <summary>
		/// Creates an instance of SShell with the specified runtime license key.
		/// </summary>
		public SShell(string rtk) : this(null, rtk)
		{
		}

		/// <summary>
		/// Creates an instance of SShell with the specified container and the default runtime license key.
		/// </summary>
		public SShell(IContainer container) : this(container, null)
		{
		}
	
		/// <summary>
		/// Set after RTKCheck's runtime-key check returns, so later calls on this instance skip it.
		/// </summary>
		private bool rtk_pass = false;


		/// <summary>
		/// Creates an instance of SShell with the specified container and the specified runtime license key.
		/// </summary>
		public SShell(IContainer container, string rtk)
		{
			// Registering with the container lets the container's Dispose reach this component's
			// Dispose and so release the engine and the license.
			if (container != null) container.Add(this);

			try {
				// syncObj must exist before the engine is built because the engine receives it,
				// and InvokeEvent later locks the same object.
				syncObj = new object();
				// The engine receives this instance, which implements IStderrEvents and
				// ISshEvents2, as its event target.
				obj = new SftpClient.ProtocolEngine(this, syncObj);

				obj.D("RaldaRix");
				obj.o("9045");
// These calls set the engine to the values declared by the DefaultValue attributes on LocalPort,
// SSHCompressionAlgorithms, SSHEncryptionAlgorithms, SSHHost, SSHPassword, SSHPort, SSHUser and
// Timeout, so a designer sees the properties as unchanged and does not write them into generated
// code.
obj.SetLocalPort(0);
obj.SetUserAuthMode(2);
obj.SetCompressionAlgorithms("none,zlib");
obj.SetEncryptionAlgorithms("aes256-ctr,aes192-ctr,aes128-ctr,3des-ctr,arcfour256,arcfour128,arcfour,aes256-gcm@openssh.com,aes128-gcm@openssh.com,chacha20-poly1305@openssh.com");
obj.SetSshHost("");
obj.SetPassword("");
obj.SetSshPort(22);
obj.SetUser("");
obj.SetTimeoutUnits(0);


} catch (SftpClient.EngineException e) {
}

			// License validation takes one of three paths. An explicit runtime key is stored and
			// checked at once through RTKCheck, which also marks the check as done for later
			// method calls.
			if (rtk != null) {
				this.rtk = rtk;
				RTKCheck();
			} else if ((GetHttpContext() != null) && (LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime)) {
				// Reached only when an HTTP context exists and LicenseManager reports runtime
				// usage. Locking on the LicenseManager type keeps instances from swapping the
				// process-wide CurrentContext at the same time. The finally block unlocks and
				// restores the previous context even when validation throws, and the License
				// returned here is not kept in lob.
				lock (typeof(LicenseManager)) {
					LicenseContext otherContext = LicenseManager.CurrentContext;
					try {
						// RuntimeLicenseContext2 replaces the current context only for this one
						// Validate call; LockContext blocks other changes to CurrentContext until
						// UnlockContext runs with the same token.
						LicenseManager.CurrentContext = new SftpClient.RuntimeLicenseContext2();
						LicenseManager.LockContext(licenseManagerLock);
					    LicenseManager.Validate(typeof(SShell), this);
					}
					catch (System.Exception e) {
						// pass
					}
					finally {
						LicenseManager.UnlockContext(licenseManagerLock);
						LicenseManager.CurrentContext = otherContext;
					}
				}
			} else {
				// Default path: LicenseManager.Validate throws LicenseException when it finds no
				// valid license, so construction fails; on success the License is held in lob
				// until MyDispose.
				lob = LicenseManager.Validate(typeof(SShell), this);
			}
		}

		[DefaultValue("RaldaRix 2024 - www.vendor.example")]
		[Editor(typeof(RaldaRix.AboutSShellTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[ParenthesizePropertyName(true)]
		[Description("Information about the component. Click to visit the product web page.")]
		public string About
		{
			// The getter returns a fixed string and the setter discards its value, so the property
			// grid and designer serialization can assign to About without effect.
			get { return "RaldaRix 2024 [Build 9045]"; }
			set { /* do nothing */ }	
		}


		/// <summary>
		/// Holds the runtime key from the constructor, the RuntimeLicense setter or the getter's
		/// computation; RTKCheck, Config and the license helpers read it.
		/// </summary>
		string rtk;
	 	[DefaultValue("")]
		[Category("SShell")]
		[Description("Runtime license key (derived automatically from the development license).")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public string RuntimeLicense {
			get {
				// A cached non-empty key wins. Otherwise the key is computed through
				// LicenseHelper.f and cached. If that throws, rtk stays as it was, the getter
				// returns an empty string when rtk is null, and the next read tries again.
				if (rtk != null && rtk.Length > 0) return rtk;
	
				try {
		int piIndex = 0;
		rtk = SftpClient.LicenseHelper.f(63, typeof(RaldaRix.SShell), ref piIndex);
				} catch (Exception e) { }
				return (rtk != null ? rtk : "");
			}
			set {
				// Null and empty values are ignored. The value "-" first lands in rtk through this
				// test and is then set to null by the next one, so the following get computes the
				// key again. Example: setting ABC stores ABC, setting an empty string keeps ABC,
				// and setting "-" clears it.
				if (value != null && value.Length > 0) {
					rtk = value;
				}
				if (value == "-") rtk = null;
			}
		}

		/// <summary>
		/// Runs LicenseHelper.y once per instance. The flag is set only after y returns, so if y
		/// throws, the exception reaches the caller and the next call repeats the check.
		/// </summary>
		private void RTKCheck() {
				
					if (!rtk_pass) {
		SftpClient.LicenseHelper.y(63, typeof(RaldaRix.SShell), rtk);
						rtk_pass = true;
					}
				}
		/// <summary>
		/// Disposes the License kept by the default constructor path only once, because lob is
		/// nulled afterwards, and then disposes the engine.
		/// </summary>
		void MyDispose()
		{
			if (lob != null) {
				lob.Dispose();
				lob = null;
			}
			if (obj != null) obj.Dispose();
		}
	
		/// <summary>
		/// MyDispose runs whether or not disposing is true. The finally block makes sure
		/// Component.Dispose still runs if releasing the license or the engine throws.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			try
			{
				MyDispose();
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		/// <summary>
		/// The License from the default validation path; it stays null when a runtime key was given
		/// or when the HTTP-context path ran.
		/// </summary>
		private License lob = null;
		/// <summary>
		/// One backing field per event, eleven in all, in declaration order from Connected to
		/// Stdout. Each Fire method tests its field for null first, so no args object is built when
		/// nobody has subscribed.
		/// </summary>
		private OnConnectedHandler kwi;
		private OnConnectionStatusHandler kwj;
		private OnDisconnectedHandler kwk;
		private OnErrorHandler kwl;
		private OnLogHandler kwm;
		private OnSSHCustomAuthHandler kwn;
		private OnSSHKeyboardInteractiveHandler kwo;
		private OnSSHServerAuthenticationHandler kwp;
		private OnSSHStatusHandler kwq;
		private OnStderrHandler kwr;
		private OnStdoutHandler kws;

		#region Events

		[Description("Fired immediately after a connection completes (or fails).")]
		public event OnConnectedHandler OnConnected {
			// Lock-free subscription: read the current delegate, combine, and publish with
			// CompareExchange only if the field still holds what was read. If another thread
			// subscribed in between, CompareExchange returns that newer delegate and the loop
			// retries with it, so no subscription is lost. Example: threads A and B both read
			// null; A publishes its handler; B's exchange fails, so B rereads A's handler and
			// publishes A plus B. Every remove accessor uses the same loop with Delegate.Remove.
			add { OnConnectedHandler handler = kwi; OnConnectedHandler wrappedHandler; do { wrappedHandler = handler; OnConnectedHandler newHandler = (OnConnectedHandler) Delegate.Combine(wrappedHandler, value); handler = Interlocked.CompareExchange(ref kwi, newHandler, wrappedHandler); } while (handler != wrappedHandler); }
			remove {
				OnConnectedHandler handler = kwi; OnConnectedHandler wrappedHandler; do { wrappedHandler = handler; OnConnectedHandler newHandler = (OnConnectedHandler) Delegate.Remove(wrappedHandler, value); handler = Interlocked.CompareExchange(ref kwi, newHandler, wrappedHandler); } while (handler != wrappedHandler);
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireConnected(int statusCode, string description)
		{
			// Every Fire method follows this pattern. Args are built only when there are
			// subscribers and take their Charset from the engine. If InvokeThrough is set and the
			// calling thread's SynchronizationContext is a different one, the handler runs on that
			// context through InvokeEvent while this thread waits; otherwise it runs here
			// directly.
			if (kwi != null) {
				SShellConnectedEventArgs e = new SShellConnectedEventArgs();
				e.Charset = obj.D();
				{
					e._StatusCode = statusCode;
					e._Description = description;
				}

				try {
					if ((invoker != null) && (invoker != SynchronizationContext.Current)) {
													InvokeEvent(kwi, e);
					} else kwi(this, e);
				} catch(System.Exception exception) {
					// A handler exception is wrapped in an EngineException with code -1 and the
					// handler's message. The wrapped exception goes to Error subscribers through
					// ReportEventError and is then passed to obj.I.
					SftpClient.EngineException ce = new SftpClient.EngineException(exception, -1, "An unhandled error occurred in the Connected event handler: " + exception.Message);
										ReportEventError(ce);
					obj.I(ce);
				}
			}
		}

		[Description("Fired to indicate changes in the connection state.")]
		public event OnConnectionStatusHandler OnConnectionStatus {
			add { OnConnectionStatusHandler handler = kwj; OnConnectionStatusHandler wrappedHandler; do { wrappedHandler = handler; OnConnectionStatusHandler newHandler = (OnConnectionStatusHandler) Delegate.Combine(wrappedHandler, value); handler = Interlocked.CompareExchange(ref kwj, newHandler, wrappedHandler); } while (handler != wrappedHandler); }
			remove {
				OnConnectionStatusHandler handler = kwj; OnConnectionStatusHandler wrappedHandler; do { wrappedHandler = handler; OnConnectionStatusHandler newHandler = (OnConnectionStatusHandler) Delegate.Remove(wrappedHandler, value); handler = Interlocked.CompareExchange(ref kwj, newHandler, wrappedHandler); } while (handler != wrappedHandler);
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireConnectionStatus(string connectionEvent, int statusCode, string description)
		{
			if (kwj != null) {
				SShellConnectionStatusEventArgs e = new SShellConnectionStatusEventArgs();
				e.Charset = obj.D();
				{
					e._ConnectionEvent = connectionEvent;
					e._StatusCode = statusCode;
					e._Description = description;
				}

				try {
					// The direct and the marshalled call reach the same catch block, because
					// InvokeEvent rethrows the handler's exception on this thread.
					if ((invoker != null) && (invoker != SynchronizationContext.Current)) {
													InvokeEvent(kwj, e);
					} else kwj(this, e);
				} catch(System.Exception exception) {
					SftpClient.EngineException ce = new SftpClient.EngineException(exception, -1, "An unhandled error occurred in the ConnectionStatus event handler: " + exception.Message);
										ReportEventError(ce);
					obj.I(ce);
				}
			}
		}

		[Description("Fired when a connection is closed.")]
		public event OnDisconnectedHandler OnDisconnected {
			add { OnDisconnectedHandler handler = kwk; OnDisconnectedHandler wrappedHandler; do { wrappedHandler = handler; OnDisconnectedHandler newHandler = (OnDisconnectedHandler) Delegate.Combine(wrappedHandler, value); handler = Interlocked.CompareExchange(ref kwk, newHandler, wrappedHandler); } while (handler != wrappedHandler); }
			remove {
				OnDisconnectedHandler handler = kwk; OnDisconnectedHandler wrappedHandler; do { wrappedHandler = handler; OnDisconnectedHandler newHandler = (OnDisconnectedHandler) Delegate.Remove(wrappedHandler, value); handler = Interlocked.CompareExchange(ref kwk, newHandler, wrappedHandler); } while (handler != wrappedHandler);
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireDisconnected(int statusCode, string description)
		{
			if (kwk != null) {
				// A new args object is built for each call, so a handler that keeps a reference to
				// it does not see its values overwritten by a later Disconnected event.
				SShellDisconnectedEventArgs e = new SShellDisconnectedEventArgs();
				e.Charset = obj.D();
				{
					e._StatusCode = statusCode;
					e._Description = description;
				}

				try {
					if ((invoker != null) && (invoker != SynchronizationContext.Current)) {
													InvokeEvent(kwk, e);
					} else kwk(this, e);
				} catch(System.Exception exception) {
					SftpClient.EngineException ce = new SftpClient.EngineException(exception, -1, "An unhandled error occurred in the Disconnected event handler: " + exception.Message);
										ReportEventError(ce);
					obj.I(ce);
				}
			}
		}

		[Description("Fired when information is available about errors during data delivery.")]
		public event OnErrorHandler OnError {
			add { OnErrorHandler handler = kwl; OnErrorHandler wrappedHandler; do { wrappedHandler = handler; OnErrorHandler newHandler = (OnErrorHandler) Delegate.Combine(wrappedHandler, value); handler = Interlocked.CompareExchange(ref kwl, newHandler, wrappedHandler); } while (handler != wrappedHandler); }
			remove {
				OnErrorHandler handler = kwl; OnErrorHandler wrappedHandler; do { wrappedHandler = handler; OnErrorHandler newHandler = (OnErrorHandler) Delegate.Remove(wrappedHandler, value); handler = Interlocked.CompareExchange(ref kwl, newHandler, wrappedHandler); } while (handler != wrappedHandler);
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description)
		{
			// Unlike the other Fire methods, a failing Error handler is not passed to
			// ReportEventError, because that would call the same Error subscribers that just
			// threw. The wrapped exception goes only to obj.I.
			if (kwl != null) {
				SShellErrorEventArgs e = new SShellErrorEventArgs();
				e.Charset = obj.D();
				{
					e._ErrorCode = errorCode;
					e._Description = description;
				}

				try {
					if ((invoker != null) && (invoker != SynchronizationContext.Current)) {
												InvokeEvent(kwl, e);
					} else kwl(this, e);
				} catch(System.Exception exception) {
					SftpClient.EngineException ce = new SftpClient.EngineException(exception, -1, "An unhandled error occurred in the Error event handler: " + exception.Message);
					obj.I(ce);
				}
			}
		}
		 			
		[Description("Fired once for each log message.")]
		public event OnLogHandler OnLog {
			add { OnLogHandler handler = kwm; OnLogHandler wrappedHandler; do { wrappedHandler = handler; OnLogHandler newHandler = (OnLogHandler) Delegate.Combine(wrappedHandler, value); handler = Interlocked.CompareExchange(ref kwm, newHandler, wrappedHandler); } while (handler != wrappedHandler); }
			remove {
				OnLogHandler handler = kwm; OnLogHandler wrappedHandler; do { wrappedHandler = handler; OnLogHandler newHandler = (OnLogHandler) Delegate.Remove(wrappedHandler, value); handler = Interlocked.CompareExchange(ref kwm, newHandler, wrappedHandler); } while (handler != wrappedHandler);
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireLog(int logLevel, string message, string logType)
		{
			if (kwm != null) {
				SShellLogEventArgs e = new SShellLogEventArgs();
				e.Charset = obj.D();
				{
					e._LogLevel = logLevel;
					e._Message = message;
					e._LogType = logType;
				}

				try {
					if ((invoker != null) && (invoker != SynchronizationContext.Current)) {
													// When InvokeThrough is set and the caller is on a
													// different context, each log message blocks this
													// thread until the context's thread has run the
													// handler.
													InvokeEvent(kwm, e);
					} else kwm(this, e);
				} catch(System.Exception exception) {
					SftpClient.EngineException ce = new SftpClient.EngineException(exception, -1, "An unhandled error occurred in the Log event handler: " + exception.Message);
										ReportEventError(ce);
					obj.I(ce);

				}
			}
		}

		[Description("Fired when the component is doing a custom authentication.")]
		public event OnSSHCustomAuthHandler OnSSHCustomAuth {
			add { OnSSHCustomAuthHandler handler = kwn; OnSSHCustomAuthHandler wrappedHandler; do { wrappedHandler = handler; OnSSHCustomAuthHandler newHandler = (OnSSHCustomAuthHandler) Delegate.Combine(wrappedHandler, value); handler = Interlocked.CompareExchange(ref kwn, newHandler, wrappedHandler); } while (handler != wrappedHandler); }
			remove {
				OnSSHCustomAuthHandler handler = kwn; OnSSHCustomAuthHandler wrappedHandler; do { wrappedHandler = handler; OnSSHCustomAuthHandler newHandler = (OnSSHCustomAuthHandler) Delegate.Remove(wrappedHandler, value); handler = Interlocked.CompareExchange(ref kwn, newHandler, wrappedHandler); } while (handler != wrappedHandler);
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		
		public void FireSSHCustomAuth(string[] packet)
		{
			// packet is an in/out parameter: element 0 goes into the args, and whatever the
			// handler leaves in e._Packet is written back. The array needs at least one element
			// when a handler is subscribed; with no subscriber it is not touched.
			if (kwn != null) {
				SShellSSHCustomAuthEventArgs e = new SShellSSHCustomAuthEventArgs();
				e.Charset = obj.D();
				{
					e._Packet = packet[0];
				}

				try {
					if ((invoker != null) && (invoker != SynchronizationContext.Current)) {
													InvokeEvent(kwn, e);
					} else kwn(this, e);
				} catch(System.Exception exception) {
					SftpClient.EngineException ce = new SftpClient.EngineException(exception, -1, "An unhandled error occurred in the SSHCustomAuth event handler: " + exception.Message);
										ReportEventError(ce);
					obj.I(ce);
				}
				// The write-back comes after the catch, so it also happens when the handler threw,
				// and it carries any value the handler set before failing.
				packet[0] = e._Packet;
			}
		}
		

		[Description("Fired when the component receives a request for user input from the server.")]
		public event OnSSHKeyboardInteractiveHandler OnSSHKeyboardInteractive {
			add { OnSSHKeyboardInteractiveHandler handler = kwo; OnSSHKeyboardInteractiveHandler wrappedHandler; do { wrappedHandler = handler; OnSSHKeyboardInteractiveHandler newHandler = (OnSSHKeyboardInteractiveHandler) Delegate.Combine(wrappedHandler, value); handler = Interlocked.CompareExchange(ref kwo, newHandler, wrappedHandler); } while (handler != wrappedHandler); }
			remove {
				OnSSHKeyboardInteractiveHandler handler = kwo; OnSSHKeyboardInteractiveHandler wrappedHandler; do { wrappedHandler = handler; OnSSHKeyboardInteractiveHandler newHandler = (OnSSHKeyboardInteractiveHandler) Delegate.Remove(wrappedHandler, value); handler = Interlocked.CompareExchange(ref kwo, newHandler, wrappedHandler); } while (handler != wrappedHandler);
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSHKeyboardInteractive(string name, string instructions, string prompt, string[] response, bool echoResponse)
		{
			// response is read and written only at index 0, in the same in/out manner as the
			// custom-auth packet, so it needs at least one element whenever a handler is
			// subscribed.
			if (kwo != null) {
				SShellSSHKeyboardInteractiveEventArgs e = new SShellSSHKeyboardInteractiveEventArgs();
				e.Charset = obj.D();
				{
					e._Name = name;
					e._Instructions = instructions;
					e._Prompt = prompt;
					e._Response = response[0];
					e._EchoResponse = echoResponse;
				}

				try {
					if ((invoker != null) && (invoker != SynchronizationContext.Current)) {
													InvokeEvent(kwo, e);
					} else kwo(this, e);
				} catch(System.Exception exception) {
					SftpClient.EngineException ce = new SftpClient.EngineException(exception, -1, "An unhandled error occurred in the SSHKeyboardInteractive event handler: " + exception.Message);
										ReportEventError(ce);
					obj.I(ce);
				}
				// Copied back even if the handler threw; with no subscriber, response[0] keeps the
				// caller's value.
				response[0] = e._Response;
			}
		}

		[Description("Fired after the server presents its public key to the client.")]
		public event OnSSHServerAuthenticationHandler OnSSHServerAuthentication {
			add { OnSSHServerAuthenticationHandler handler = kwp; OnSSHServerAuthenticationHandler wrappedHandler; do { wrappedHandler = handler; OnSSHServerAuthenticationHandler newHandler = (OnSSHServerAuthenticationHandler) Delegate.Combine(wrappedHandler, value); handler = Interlocked.CompareExchange(ref kwp, newHandler, wrappedHandler); } while (handler != wrappedHandler); }
			remove {
				OnSSHServerAuthenticationHandler handler = kwp; OnSSHServerAuthenticationHandler wrappedHandler; do { wrappedHandler = handler; OnSSHServerAuthenticationHandler newHandler = (OnSSHServerAuthenticationHandler) Delegate.Remove(wrappedHandler, value); handler = Interlocked.CompareExchange(ref kwp, newHandler, wrappedHandler); } while (handler != wrappedHandler);
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSHServerAuthentication(byte[] hostKey, string fingerprint, string keyAlgorithm, string certSubject, string certIssuer, string status, bool[] accept)
		{
			// accept[0] carries the accept decision in and out. Handlers start from the caller's
			// value, and with no subscriber the array is returned untouched. Example: a caller
			// passing an array holding false gets false back when nobody handles the event.
			if (kwp != null) {
				SShellSSHServerAuthenticationEventArgs e = new SShellSSHServerAuthenticationEventArgs();
				e.Charset = obj.D();
				{
					e._HostKeyB = hostKey;
					e._Fingerprint = fingerprint;
					e._KeyAlgorithm = keyAlgorithm;
					e._CertSubject = certSubject;
					e._CertIssuer = certIssuer;
					e._Status = status;
					e._Accept = accept[0];
				}

				try {
					if ((invoker != null) && (invoker != SynchronizationContext.Current)) {
													InvokeEvent(kwp, e);
					} else kwp(this, e);
				} catch(System.Exception exception) {
					SftpClient.EngineException ce = new SftpClient.EngineException(exception, -1, "An unhandled error occurred in the SSHServerAuthentication event handler: " + exception.Message);
										ReportEventError(ce);
					obj.I(ce);
				}
				// After the handler runs, including a handler that threw, accept[0] holds the last
				// value of e._Accept.
				accept[0] = e._Accept;
			}
		}

		[Description("Fired to track the progress of the secure connection.")]
		public event OnSSHStatusHandler OnSSHStatus {
			add { OnSSHStatusHandler handler = kwq; OnSSHStatusHandler wrappedHandler; do { wrappedHandler = handler; OnSSHStatusHandler newHandler = (OnSSHStatusHandler) Delegate.Combine(wrappedHandler, value); handler = Interlocked.CompareExchange(ref kwq, newHandler, wrappedHandler); } while (handler != wrappedHandler); }
			remove {
				OnSSHStatusHandler handler = kwq; OnSSHStatusHandler wrappedHandler; do { wrappedHandler = handler; OnSSHStatusHandler newHandler = (OnSSHStatusHandler) Delegate.Remove(wrappedHandler, value); handler = Interlocked.CompareExchange(ref kwq, newHandler, wrappedHandler); } while (handler != wrappedHandler);
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSHStatus(string message)
		{
			if (kwq != null) {
				SShellSSHStatusEventArgs e = new SShellSSHStatusEventArgs();
				e.Charset = obj.D();
				{
					e._Message = message;
				}

				try {
					if ((invoker != null) && (invoker != SynchronizationContext.Current)) {
													InvokeEvent(kwq, e);
					} else kwq(this, e);
				} catch(System.Exception exception) {
					SftpClient.EngineException ce = new SftpClient.EngineException(exception, -1, "An unhandled error occurred in the SSHStatus event handler: " + exception.Message);
										ReportEventError(ce);
					obj.I(ce);
				}
			}
		}

		[Description("Fired when data (complete lines) come in through stderr.")]
		public event OnStderrHandler OnStderr {
			add { OnStderrHandler handler = kwr; OnStderrHandler wrappedHandler; do { wrappedHandler = handler; OnStderrHandler newHandler = (OnStderrHandler) Delegate.Combine(wrappedHandler, value); handler = Interlocked.CompareExchange(ref kwr, newHandler, wrappedHandler); } while (handler != wrappedHandler); }
			remove {
				OnStderrHandler handler = kwr; OnStderrHandler wrappedHandler; do { wrappedHandler = handler; OnStderrHandler newHandler = (OnStderrHandler) Delegate.Remove(wrappedHandler, value); handler = Interlocked.CompareExchange(ref kwr, newHandler, wrappedHandler); } while (handler != wrappedHandler);
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStderr(byte[] text)
		{
			// The bytes go into the args as they arrive, with the engine's Charset alongside; no
			// text conversion takes place in this method.
			if (kwr != null) {
				SShellStderrEventArgs e = new SShellStderrEventArgs();
				e.Charset = obj.D();
				{
					e._TextB = text;
				}

				try {
					if ((invoker != null) && (invoker != SynchronizationContext.Current)) {
													InvokeEvent(kwr, e);
					} else kwr(this, e);
				} catch(System.Exception exception) {
					SftpClient.EngineException ce = new SftpClient.EngineException(exception, -1, "An unhandled error occurred in the Stderr event handler: " + exception.Message);
										ReportEventError(ce);
					obj.I(ce);
				}
			}
		}

		[Description("Fired when data (complete lines) come in through stdout.")]
		public event OnStdoutHandler OnStdout {
			add { OnStdoutHandler handler = kws; OnStdoutHandler wrappedHandler; do { wrappedHandler = handler; OnStdoutHandler newHandler = (OnStdoutHandler) Delegate.Combine(wrappedHandler, value); handler = Interlocked.CompareExchange(ref kws, newHandler, wrappedHandler); } while (handler != wrappedHandler); }
			remove {
				OnStdoutHandler handler = kws; OnStdoutHandler wrappedHandler; do { wrappedHandler = handler; OnStdoutHandler newHandler = (OnStdoutHandler) Delegate.Remove(wrappedHandler, value); handler = Interlocked.CompareExchange(ref kws, newHandler, wrappedHandler); } while (handler != wrappedHandler);
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStdout(byte[] text)
		{
			if (kws != null) {
				SShellStdoutEventArgs e = new SShellStdoutEventArgs();
				e.Charset = obj.D();
				{
					e._TextB = text;
				}

				try {
					if ((invoker != null) && (invoker != SynchronizationContext.Current)) {
													InvokeEvent(kws, e);
					} else kws(this, e);
				} catch(System.Exception exception) {
					SftpClient.EngineException ce = new SftpClient.EngineException(exception, -1, "An unhandled error occurred in the Stdout event handler: " + exception.Message);
										ReportEventError(ce);
					obj.I(ce);
				}
			}
		}


		/// <summary>
		/// Reports a handler failure to Error subscribers. It calls kwl directly on the current
		/// thread without going through InvokeThrough, sets no Charset, and has no try/catch of its
		/// own, so an exception from an Error handler here leaves the calling Fire method before
		/// obj.I is reached.
		/// </summary>
		private void ReportEventError(SftpClient.EngineException ce) {
			if (kwl != null) {
				SShellErrorEventArgs e = new SShellErrorEventArgs();
				e._ErrorCode = (int) ce.S();
				e._Description = ce.J();
				kwl(this, e);
			}
		}
		#endregion

		/// <summary>
		/// Null by default, and then every event runs on the thread that calls its Fire method.
		/// </summary>
		private SynchronizationContext invoker;

		/// <summary>If set to a valid Control, all event calls are synchronized through it.</summary>
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		[Browsable(true)]
		[DefaultValue(null)]
		public SynchronizationContext InvokeThrough {
			get {
				return invoker; 
			}
			set {
				invoker = value;
			}
		}

		/// <summary>
		/// Runs a handler on the InvokeThrough context and blocks until it has finished. Post is
		/// asynchronous, so the wait loop is what makes delivery synchronous: the Fire method can
		/// copy values such as Accept, Response or Packet back from the args only after the handler
		/// has run.
		/// </summary>
		private void InvokeEvent(Delegate onEventDelegate, object onEventArgs)
		{
			// Holding syncObj, which the engine also received, means only one marshalled event
			// from this component is in flight at a time.
			lock (syncObj)
			{
				bool finished = false;
				System.Exception error = null;
				invoker.Post(new SendOrPostCallback(delegate(object obj) {
					try
					{
						// The handler runs on the context's thread. An exception it throws is
						// kept and thrown again below, so it reaches the catch block in the Fire
						// method that called this one.
						onEventDelegate.DynamicInvoke(new [] {this, onEventArgs});
					}
					catch (System.Exception ex)
					{
						// DynamicInvoke wraps a handler's exception in TargetInvocationException;
						// unwrapping it lets the Fire method's message quote the handler's own
						// exception.
						error = (ex is System.Reflection.TargetInvocationException && ex.InnerException != null) ? ex.InnerException : ex;
					}
					finally 
					{
							// Set in finally so the waiting loop ends whether the handler returned
							// or threw.
							finished = true;
					}
				}), null);

				// Polls the flag and calls ThreadHelper.W with syncObj and 10 between checks until
				// the posted callback has finished.
				while (!finished) {
					ThreadHelper.W(syncObj, 10);
				}
				if (error != null)
					throw error;
                            }
		}

		/// <summary>
		/// Holds all connection state; every property and action method of this class forwards to
		/// it.
		/// </summary>
		internal SftpClient.ProtocolEngine obj;
		private object syncObj;

		/// <summary>Gets or sets an object that can be used to synchronize access to this component.</summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		[Browsable(false)]

		public object SyncRoot
		{
			// Unlike the other properties, SyncRoot has no try/catch, so an engine exception
			// passes through without being wrapped in RaldaRixException.
			get {
				return obj.o();
			}
			set {
				obj.dY(value);
			}
		}

		/// <summary>Whether the component is connected.</summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Whether the component is connected.")]
		[Browsable(false)]
		[ReadOnly(true)]
		[DefaultValue(false)]
		[Category("SShell")]
		public bool Connected {
			get {
				try {
					// Every property here is a thin pass-through to the engine. An engine failure
					// surfaces as RaldaRixException tagged "SShell", never as the engine's own
					// exception type.
					return (bool) obj.IsConnected();
				} catch(SftpClient.EngineException ce) {
					throw new RaldaRixException(ce, "SShell");
				}
			}
		}

		/// <summary>This property includes the error message that is returned when any of the steps before command execution fail.</summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("This property includes the error message that is returned when any of the steps before command execution fail.")]
		[Browsable(true)]
		[ReadOnly(true)]
		[DefaultValue("")]
		[Category("SShell")]
		public string ErrorMessage {
			get {
				try {
					return (string) obj.GetErrorMessage();
				} catch(SftpClient.EngineException ce) {
					throw new RaldaRixException(ce, "SShell");
				}
			}
		}

		/// <summary>A set of properties related to firewall access.</summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("A set of properties related to firewall access.")]
		[Browsable(true)]
		[Category("SShell")]
		public Firewall Firewall {
			get {
				try {
				// Each read builds a new Firewall wrapper around the engine's settings, or returns
				// null when the engine has none; writing null passes null to the engine.
				SftpClient.FirewallSettings2 pp = obj.GetFirewall();
				return pp == null ? null : new RaldaRix.Firewall(pp);
				} catch(SftpClient.EngineException ce) {
					throw new RaldaRixException(ce, "SShell");
				}
			}
			set {
				try {
					obj.SetFirewall(value == null ? null : value.Unwrap());
				} catch (SftpClient.EngineException ce) {
					throw new RaldaRixException(ce, "SShell");
				}
			}
		}

		/// <summary>
		/// Designers find ShouldSerializeFirewall by naming convention. It reads the property, and
		/// so the engine, to decide whether Firewall is written out.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeFirewall() {
			return Firewall != null;
		}

		/// <summary>The name of the local host or user-assigned IP interface through which connections are initiated or accepted.</summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
		[Browsable(true)]
		[DefaultValue("")]
		[Category("SShell")]
		public string LocalHost {
			get {
				try {
					return (string) obj.GetLocalHost();
				} catch(SftpClient.EngineException ce) {
					throw new RaldaRixException(ce, "SShell");
				}
			}
			set {
				try {
					obj.SetLocalHost((string) value);
				} catch(SftpClient.EngineException ce) {
					throw new RaldaRixException(ce, "SShell");
				}
			}
		}

		/// <summary>The TCP port in the local host where the component binds.</summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("The TCP port in the local host where the component binds.")]
		[Browsable(true)]
		[DefaultValue(0)]
		[Category("SShell")]
		public int LocalPort {
			get {
				try {
					return (int) obj.GetLocalPort();
				} catch(SftpClient.EngineException ce) {
					throw new RaldaRixException(ce, "SShell");
				}
			}
			set {
				try {
					obj.SetLocalPort((int) value);
				} catch(SftpClient.EngineException ce) {
					throw new RaldaRixException(ce, "SShell");
				}
			}
		}

		/// <summary>Instructs the component to accept the server host key that matches the supplied key.</summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Editor(typeof(RaldaRix.CertificateUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[Description("Instructs the component to accept the server host key that matches the supplied key.")]
		[Browsable(true)]
		[Category("SShell")]
		public Certificate SSHAcceptServerHostKey {
			get {
				try {
				// Each get wraps the engine's NativeCertificate in a new Certificate, so two reads
				// return two distinct objects that wrap the same engine value.
				SftpClient.NativeCertificate pp = obj.GetAcceptServerHostKey();
				return pp == null ? null : new RaldaRix.Certificate(pp);
				} catch(SftpClient.EngineException ce) {
					throw new RaldaRixException(ce, "SShell");
				}
			}
			set {
				try {
					obj.SetAcceptServerHostKey(value == null ? null : value.Unwrap());
				} catch (SftpClient.EngineException ce) {
					throw new RaldaRixException(ce, "SShell");
				}
			}
		}

		/// <summary>
		/// The designer writes this key only when the getter finds one in the engine.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSHAcceptServerHostKey() {
			return SSHAcceptServerHostKey != null;
		}

		/// <summary>The authentication method to be used with the component when calling SSHLogon .</summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("The authentication method to be used with the component when calling SSHLogon .")]
		[Browsable(true)]
		[DefaultValue(SShellSSHAuthModes.amPassword)]
		[Category("SShell")]
		public SShellSSHAuthModes SSHAuthMode {
			get {
				try {
					// The engine's int is cast straight to SShellSSHAuthModes. The cast is
					// unchecked, so a value with no matching member still comes back as that
					// number.
					return (SShellSSHAuthModes) obj.GetUserAuthMode();
				} catch(SftpClient.EngineException ce) {
					throw new RaldaRixException(ce, "SShell");
				}
			}
			set {
				try {
					obj.SetUserAuthMode((int) value);
				} catch(SftpClient.EngineException ce) {
					throw new RaldaRixException(ce, "SShell");
				}
			}
		}

		/// <summary>A certificate to be used for authenticating the SSHUser .</summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Editor(typeof(RaldaRix.CertificateUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[Description("A certificate to be used for authenticating the SSHUser .")]
		[Browsable(true)]
		[Category("SShell")]
		public Certificate SSHCert {
			get {
				try {
				SftpClient.NativeCertificate pp = obj.GetSshCert();
				return pp == null ? null : new RaldaRix.Certificate(pp);
				} catch(SftpClient.EngineException ce) {
					throw new RaldaRixException(ce, "SShell");
				}
			}
			set {
				try {
					// A null Certificate reaches the engine as null; otherwise Unwrap supplies the
					// engine-side certificate object.
					obj.SetSshCert(value == null ? null : value.Unwrap());
				} catch (SftpClient.EngineException ce) {
					throw new RaldaRixException(ce, "SShell");
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSHCert() {
			return SSHCert != null;
		}

		/// <summary>The comma-separated list containing all allowable compression algorithms.</summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("The comma-separated list containing all allowable compression algorithms.")]
		[Browsable(true)]
		[DefaultValue("none,zlib")]
		[Category("SShell")]
		public string SSHCompressionAlgorithms {
			get {
				try {
					return (string) obj.GetCompressionAlgorithms();
				} catch(SftpClient.EngineException ce) {
					throw new RaldaRixException(ce, "SShell");
				}
			}
			set {
				try {
					// The list goes to the engine as a single comma-separated string; nothing here
					// splits, trims or validates it.
					obj.SetCompressionAlgorithms((string) value);
				} catch(SftpClient.EngineException ce) {
					throw new RaldaRixException(ce, "SShell");
				}
			}
		}

		/// <summary>The comma-separated list containing all allowable encryption algorithms.</summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("The comma-separated list containing all allowable encryption algorithms.")]
		[Browsable(true)]
		[DefaultValue("aes256-ctr,aes192-ctr,aes128-ctr,3des-ctr,arcfour256,arcfour128,arcfour,aes256-gcm@openssh.com,aes128-gcm@openssh.com,chacha20-poly1305@openssh.com")]
		[Category("SShell")]
		public string SSHEncryptionAlgorithms {
			get {
				try {
					return (string) obj.GetEncryptionAlgorithms();
				} catch(SftpClient.EngineException ce) {
					throw new RaldaRixException(ce, "SShell");
				}
			}
			set {
				try {
					obj.SetEncryptionAlgorithms((string) value);
				} catch(SftpClient.EngineException ce) {
					throw new RaldaRixException(ce, "SShell");
				}
			}
		}

		/// <summary>The address of the Secure Shell (SSH) host.</summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("The address of the Secure Shell (SSH) host.")]
		[Browsable(true)]
		[DefaultValue("")]
		[Category("SShell")]
		public string SSHHost {
			get {
				try {
					return (string) obj.GetSshHost();
				} catch(SftpClient.EngineException ce) {
					throw new RaldaRixException(ce, "SShell");
				}
			}
			set {
				try {
					// SSHLogon does not read this property; it passes its own host and port
					// arguments to the engine.
					obj.SetSshHost((string) value);
				} catch(SftpClient.EngineException ce) {
					throw new RaldaRixException(ce, "SShell");
				}
			}
		}

		/// <summary>The password for Secure Shell (SSH) password-based authentication.</summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("The password for Secure Shell (SSH) password-based authentication.")]
		[Browsable(true)]
		[DefaultValue("")]
		[Category("SShell")]
		public string SSHPassword {
			get {
				try {
					return (string) obj.GetPassword();
				} catch(SftpClient.EngineException ce) {
					throw new RaldaRixException(ce, "SShell");
				}
			}
			set {
				try {
					obj.SetPassword((string) value);
				} catch(SftpClient.EngineException ce) {
					throw new RaldaRixException(ce, "SShell");
				}
			}
		}

		/// <summary>The port on the Secure Shell (SSH) server where the SSH service is running; by default, 22.</summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("The port on the Secure Shell (SSH) server where the SSH service is running; by default, 22.")]
		[Browsable(true)]
		[DefaultValue(22)]
		[Category("SShell")]
		public int SSHPort {
			get {
				try {
					return (int) obj.GetSshPort();
				} catch(SftpClient.EngineException ce) {
					throw new RaldaRixException(ce, "SShell");
				}
			}
			set {
				try {
					obj.SetSshPort((int) value);
				} catch(SftpClient.EngineException ce) {
					throw new RaldaRixException(ce, "SShell");
				}
			}
		}

		/// <summary>The username for Secure Shell (SSH) authentication.</summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("The username for Secure Shell (SSH) authentication.")]
		[Browsable(true)]
		[DefaultValue("")]
		[Category("SShell")]
		public string SSHUser {
			get {
				try {
					return (string) obj.GetUser();
				} catch(SftpClient.EngineException ce) {
					throw new RaldaRixException(ce, "SShell");
				}
			}
			set {
				try {
					obj.SetUser((string) value);
				} catch(SftpClient.EngineException ce) {
					throw new RaldaRixException(ce, "SShell");
				}
			}
		}

		/// <summary>This property specifies the timeout for the component.</summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("This property specifies the timeout for the component.")]
		[Browsable(true)]
		[DefaultValue(0)]
		[Category("SShell")]
		public int Timeout {
			get {
				try {
					return (int) obj.GetTimeoutUnits();
				} catch(SftpClient.EngineException ce) {
					throw new RaldaRixException(ce, "SShell");
				}
			}
			set {
				try {
					// Passed to the engine's timeout units as it stands; the constructor starts it
					// at 0.
					obj.SetTimeoutUnits((int) value);
				} catch(SftpClient.EngineException ce) {
					throw new RaldaRixException(ce, "SShell");
				}
			}
		}


		/// <summary>
		///   Sets or retrieves a configuration setting.
		/// </summary>
		public string Config(string configurationString) {
			// The keys in this chain are matched exactly and case-sensitively and return before
			// RTKCheck runs and before the engine sees them. Example: Config("BuildInfo") returns
			// the fixed build string without calling the engine.
			if (configurationString == "NodeID") return NodeIdentity.y();
			else if (configurationString == "BuildInfo") return "24.0.9045";
			else if (configurationString == "MajorVersion") return "24";
			else if (configurationString == "LicenseInfo") return SftpClient.LicenseHelper.Q(63, typeof(RaldaRix.SShell), rtk, "");
			else if (configurationString.StartsWith("SetEditionAndPlat=", StringComparison.InvariantCulture)) {
					// The text after the prefix goes to LicenseHelper.a. Example:
					// SetEditionAndPlat=X passes X, and Config returns an empty string.
					SftpClient.LicenseHelper.a(configurationString.Substring("SetEditionAndPlat=".Length));
					return "";
			}
			else if ((configurationString != null) && configurationString.Trim().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && (configurationString.IndexOf('=') > 0)) {
				// This key is matched after trimming, without regard to case, and needs an '='
				// after its first character. LicenseHelper.J is called with rtk, and the full
				// string then goes on to the engine like any other key.
				SftpClient.LicenseHelper.J(rtk);
			}
			// Every other key reaches the engine only after the runtime-key check; the engine both
			// reads and sets settings through this one string.
			RTKCheck();
				try {
					return (string) obj.GetOrSetConfig(configurationString);
				} catch (SftpClient.EngineException ce) {
					throw new RaldaRixException(ce, "SShell");
				}
		}

		/// <summary>
		///   Creates an SSH connection.
		/// </summary>
		/// <remarks>
		///   Creates an SSH connection with the server specified in SSHHost.
		/// </remarks>
		public void Connect() {
			// Connecting sets the engine's connected state to true rather than calling
			// obj.Connect, which SSHLogon uses.
			RTKCheck();
			try {
				obj.SetConnected(true);
			} catch (SftpClient.EngineException ce) {
				throw new RaldaRixException(ce, "SShell");
			}
		}

		/// <summary>
		///   Decodes a base64-encoded SSH packet.
		/// </summary>
		public byte[] DecodePacket(string encodedPacket) {
			RTKCheck();
			try {
				return (byte[]) obj.DecodePacket(encodedPacket);
			} catch (SftpClient.EngineException ce) {
				throw new RaldaRixException(ce, "SShell");
			}
		}

		/// <summary>
		///   Terminates the SSH connection.
		/// </summary>
		/// <remarks>
		///   Either Reset or Disconnect may be invoked to terminate an SSH connection.
		/// </remarks>
		public void Disconnect() {
			// Disconnect and SSHLogoff both end in obj.Disconnect, so the two methods behave the
			// same.
			RTKCheck();
			try {
				obj.Disconnect();
			} catch (SftpClient.EngineException ce) {
				throw new RaldaRixException(ce, "SShell");
			}
		}

		/// <summary>
		///   Processes events from the internal message queue.
		/// </summary>
		/// <remarks>
		///   DoEvents processes events from the internal message queue. This method will also process messages that can cause ConnectionStatus events to fire.
		/// </remarks>
		public void DoEvents() {
			// Any Fire method reached during this call follows the InvokeThrough rules like every
			// other event.
			RTKCheck();
			try {
				obj.WaitBriefly();
			} catch (SftpClient.EngineException ce) {
				throw new RaldaRixException(ce, "SShell");
			}
		}

		/// <summary>
		///   Encodes an SSH packet as a base64 string.
		/// </summary>
		public string EncodePacket(byte[] packet) {
			// Works only on the packet passed in; apart from the runtime-key check, no state of
			// this class is involved. DecodePacket is the reverse call.
			RTKCheck();
			try {
				return (string) obj.EncodePacket(packet);
			} catch (SftpClient.EngineException ce) {
				throw new RaldaRixException(ce, "SShell");
			}
		}

		/// <summary>
		///   Issues a command or process to be executed on the SSH server.
		/// </summary>
		/// <remarks>
		///   This method performs several steps: connecting to the SSH server, sending the command/shell, and receiving any responses.
		/// </remarks>
		public void Execute(string command) {
			// RTKCheck sits outside the try, so an exception from the runtime-key check reaches
			// the caller as it is, not as RaldaRixException.
			RTKCheck();
			try {
				// The command is passed to the engine unchanged, and any engine failure is
				// rethrown as RaldaRixException.
				obj.Execute(command);
			} catch (SftpClient.EngineException ce) {
				throw new RaldaRixException(ce, "SShell");
			}
		}

		/// <summary>
		///   Used to retrieve any field in payload.
		/// </summary>
		public string GetSSHParam(byte[] payload, string field) {
			RTKCheck();
			try {
				// GetSSHParam returns the named field as text and GetSSHParamBytes returns it as
				// bytes; both read from the payload passed in, not from any stored packet.
				return (string) obj.ReadRequestFieldText(payload, field);
			} catch (SftpClient.EngineException ce) {
				throw new RaldaRixException(ce, "SShell");
			}
		}

		/// <summary>
		///   Returns the specified field from the packet in an array of bytes.
		/// </summary>
		public byte[] GetSSHParamBytes(byte[] payload, string field) {
			RTKCheck();
			try {
				return (byte[]) obj.ReadRequestField(payload, field);
			} catch (SftpClient.EngineException ce) {
				throw new RaldaRixException(ce, "SShell");
			}
		}

		/// <summary>
		///   Sends an Interrupt to the SSH server.
		/// </summary>
		public void Interrupt() {
			RTKCheck();
			try {
				obj.Interrupt();
			} catch (SftpClient.EngineException ce) {
				throw new RaldaRixException(ce, "SShell");
			}
		}
		
		/// <summary>
		///   Resets any component properties and closes all socket connections.
		/// </summary>
		/// <remarks>
		///   Reset may be invoked to terminate an SSH connection. Either Reset or Disconnect can be used to terminate the connection.
		/// </remarks>
		public void Reset() {
			RTKCheck();
			try {
				// Unlike Disconnect, this goes through obj.ResetOnReset.
				obj.ResetOnReset();
			} catch (SftpClient.EngineException ce) {
				throw new RaldaRixException(ce, "SShell");
			}
		}

		/// <summary>
		///   Sends SSH data to the server.
		/// </summary>
		public void Send(byte[] text) {
			RTKCheck();
			try {
				// Send writes through obj.WriteBytes, while SendStdinBytes uses obj.WriteStdIn;
				// the two are separate engine calls.
				obj.WriteBytes(text);
			} catch (SftpClient.EngineException ce) {
				throw new RaldaRixException(ce, "SShell");
			}
		}

		/// <summary>
		///   Sends a command to the SSH server.
		/// </summary>
		/// <remarks>
		///   Use this method to send single commands to the SSH server. Data can be passed using SendStdinText or SendStdinBytes.
		/// </remarks>
		public void SendCommand(string command) {
			RTKCheck();
			try {
				obj.SendCommand(command);
			} catch (SftpClient.EngineException ce) {
				throw new RaldaRixException(ce, "SShell");
			}
		}

		/// <summary>
		///   Sends the specified data to the SSH server.
		/// </summary>
		public void SendStdinBytes(byte[] data) {
			RTKCheck();
			try {
				obj.WriteStdIn(data);
			} catch (SftpClient.EngineException ce) {
				throw new RaldaRixException(ce, "SShell");
			}
		}

		/// <summary>
		///   Sends the specified data to the SSH server.
		/// </summary>
		public void SendStdinText(string text) {
			RTKCheck();
			try {
				// The text goes to the engine as a string; this class does no conversion to bytes.
				obj.WriteStdInText(text);
			} catch (SftpClient.EngineException ce) {
				throw new RaldaRixException(ce, "SShell");
			}
		}

		/// <summary>
		///   Sets an SSH packet field with the specified value.
		/// </summary>
		/// <remarks>
		///   Use this method to modify custom SSH packets.
		/// </remarks>
		public byte[] SetSSHParam(byte[] payload, string fieldType, string fieldValue) {
			RTKCheck();
			try {
				// The updated payload comes back as the return value, and callers use that array
				// for a further SetSSHParam or for sending.
				return (byte[]) obj.WriteRequestField(payload, fieldType, fieldValue);
			} catch (SftpClient.EngineException ce) {
				throw new RaldaRixException(ce, "SShell");
			}
		}

		/// <summary>
		///   Disconnects from the SSH server.
		/// </summary>
		public void SSHLogoff() {
			RTKCheck();
			try {
				obj.Disconnect();
			} catch (SftpClient.EngineException ce) {
				throw new RaldaRixException(ce, "SShell");
			}
		}

		/// <summary>
		///   Opens a new connection to the SSH server.
		/// </summary>
		/// <remarks>
		///   SSHLogon connects to the server specified by the SSHHost and SSHPort parameters.
		/// </remarks>
		public void SSHLogon(string SSHHost, int SSHPort) {
			RTKCheck();
			try {
				// The parameters hide the SSHHost and SSHPort properties, so inside this method
				// those names refer to the arguments, and it is the argument values, not the
				// stored properties, that go to obj.Connect.
				obj.Connect(SSHHost, SSHPort);
			} catch (SftpClient.EngineException ce) {
				throw new RaldaRixException(ce, "SShell");
			}
		}

    }
}
