using System;
using System.ComponentModel;
using System.Windows.Forms;
using nsoftware;
using nsoftware.RaldaRix;


namespace nsoftware.RaldaRix {
	/// <summary>
	///  The SExec component lets the user execute shell commands on a Secure Shell (SSH) server.
	/// </summary>
	/// <remarks>
	///  <para><b>Remarks</b></para> 
	///  <para> SExec supports key-based authentication, in addition to password authentication. To authenticate with an SSH key, set the SSHUser , SSHHost , SSHPort , and SSHCert properties, then call the SSHLogon method.</para> 
	/// </remarks>
	[DefaultEvent("OnStdout")]
	[LicenseProviderAttribute(typeof(SExecExtraValues))]
	public class SExec : System.ComponentModel.Component, SftpClient.ITunnelEvents2, SftpClient.ISshEvents2
	{
		static readonly private object licenseManagerLock = new object();
		private SftpClient.CommandChannel obj;
	    private object syncObj;
		string rtk;
		System.ComponentModel.License lob;

		/// <summary>
		/// The licence check runs at most once per instance. After the first pass, rtk_pass
		/// short-circuits every later public call.
		/// </summary>
		private void RTKCheck()
		{
			if(!rtk_pass)
			{
				SftpClient.LicenseHelper.y(83, typeof(SExec), rtk);
				rtk_pass = true;
			}
		}

		private static object httpCtx = null;

		private static object GetHttpContext()
		{
			try {
				return httpCtx??GetHttpContextBase();
			}
			catch {
				return null;
			}
		}

		private static object GetHttpContextBase()
		{
			return null;
		}

		/// <summary>
		/// Creates an instance of this class.
		/// </summary>
		public SExec()
		: this(null,null)
		{ }

		/// <summary>
		/// Creates an instance of this class. The <font color=blue>RuntimeLicense</font> is set.
		/// </summary>
		public SExec(string rtk)
		: this(null, rtk)
		{ }

		/// <summary>
		/// Creates an instance of this class. The <font color=blue>Container</font> is set to the supplied container.
		/// </summary>
		public SExec(System.ComponentModel.IContainer container)
		: this(container, null)
		{ }

		private bool rtk_pass;

		/// <summary>
		/// Creates an instance of this class. The <font color=blue>Container</font> property is set to the 
		/// supplied container, and the <font color=blue>RuntimeLicense</font> is set.
		/// </summary>
		public SExec(System.ComponentModel.IContainer container, string rtk)
		{
			// Adding the component to the container first lets the container dispose it, even if
			// the setup below fails partway.
			if (container != null)
				container.Add(this);

			// The engine defaults are applied here. They match the DefaultValue attributes on the
			// properties: port 22, timeout 60, password auth mode 2, and the compression and
			// encryption lists. An EngineException during setup is swallowed, so construction
			// still succeeds with whatever was set before the failure.
			try
			{
				syncObj = new object();
				obj = new SftpClient.CommandChannel(this, syncObj);
				obj.D("RaldaRix");
				obj.o("9045");
				obj.SetLocalPort(0);
				obj.SetUserAuthMode(2);
				obj.SetCompressionAlgorithms("none,zlib");
				obj.SetEncryptionAlgorithms("aes256-ctr,aes192-ctr,aes128-ctr,3des-ctr,arcfour256,arcfour128,arcfour,aes256-gcm@openssh.com,aes128-gcm@openssh.com,chacha20-poly1305@openssh.com");
				obj.SetSshHost("");
				obj.SetPassword("");
				obj.SetSshPort(22);
				obj.SetUser("");
				obj.SetTimeoutUnits(60);
			}
			catch(SftpClient.EngineException) {}

			// If an explicit runtime key is given, it is checked at once and LicenseManager is not
			// consulted.
			if (rtk != null)
			{
				this.rtk = rtk;
				RTKCheck();
			}
			else if (GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime)
			{
				// LicenseManager.CurrentContext is process-wide state, so it is swapped under a
				// global lock. The finally block restores the previous context even if Validate
				// throws, and the exception itself is discarded.
				lock (typeof(System.ComponentModel.LicenseManager))
				{
					System.ComponentModel.LicenseContext prevCtx = System.ComponentModel.LicenseManager.CurrentContext;

					try
					{
						System.ComponentModel.LicenseManager.CurrentContext = new SftpClient.RuntimeLicenseContext2();
						System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
						System.ComponentModel.LicenseManager.Validate(typeof(SExec), this);
					}
					catch (System.Exception)
					{
					}
					finally
					{
						System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
						System.ComponentModel.LicenseManager.CurrentContext = prevCtx;
					}
				}
			}
			else
			{
				// The licence returned here is kept so it can be disposed together with the
				// component.
				this.lob = System.ComponentModel.LicenseManager.Validate(typeof(SExec), this);
			}
		}

		/// <summary>
		/// Information about the component. Click to visit the product web page.
		/// </summary>
		[DefaultValue("RaldaRix 2024 - www.nsoftware.com")]
		[ParenthesizePropertyName(true)]
		[Editor(typeof(AboutSExecTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[Description("Information about the component. Click to visit the product web page.")]


		public string About
		{
			get { return "RaldaRix 2024 [Build 9045]"; }
			set { }
		}

		/// <summary>
		/// Runtime license key (derived automatically from the development license).
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("Runtime license key (derived automatically from the development license).")]
		[Category("SExec")]
		[DefaultValue("")]
		[Browsable(false)]
		public string RuntimeLicense
		{
			// The derived key is cached in rtk after the first successful lookup. If the lookup
			// fails, an empty string is returned and later reads try again.
			get
			{
				if(rtk != null && rtk.Length > 0) return rtk;
				try {
					int ickey = 0;
					rtk = SftpClient.LicenseHelper.f(83, typeof(SExec), ref ickey);
				} catch (System.Exception) {}
				return rtk ?? "";
			}
			set
			{
				// Null or empty values are ignored, so an assigned key cannot be cleared with "".
				// Only "-" clears it.
				if(value != null && value.Length > 0) {
					rtk = value;
				}

				if (value == "-") rtk = null;
			}
		}

		/// <summary>
		/// lob is set to null so a second Dispose does not dispose it again. obj is disposed but
		/// keeps its reference.
		/// </summary>
		private void MyDispose()
		{
			if (lob != null) {
				lob.Dispose();
				lob = null;
			}
			if (obj != null)
				obj.Dispose();
		}

		protected override void Dispose(bool disposing)
		{
			// The finally block makes sure base.Dispose still runs when disposing the engine
			// throws.
			try
			{
				MyDispose();
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		
		// Events
		 // Connected // fires after a connection completes (or fails)
		public delegate void OnConnectedHandler(object sender, SExecConnectedEventArgs e);
		/// <summary>
		/// Fired immediately after a connection completes (or fails).
		/// </summary>
		[Description("Fired immediately after a connection completes (or fails).")]
		public event OnConnectedHandler OnConnected;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireConnected(int statusCode, string description)
		{
			if (OnConnected != null) {
					SExecConnectedEventArgs e = new SExecConnectedEventArgs();
				
					// The Charset is taken from the engine each time an event fires, so a later
					// change to the charset applies to the next event.
					e.Charset= obj.D();
					e._StatusCode = statusCode;
					e._Description = description;

				try {
					// Marshalling is skipped when the caller is already on the invoker's context.
					// Posting there and then spinning would keep that thread waiting for a
					// callback it can never run.
					if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
						InvokeEvent(OnConnected, e);
					}
					else OnConnected(this, e);
				}
				catch (System.Exception ex) {
					SftpClient.EngineException ce = new SftpClient.EngineException(ex, -1, "An unhandled error occurred in the Connected event handler: " + ex.Message);
					// The handler's failure is reported to OnError first and then handed to the
					// engine with code -1. The exception is not rethrown to the code that raised
					// the event.
					ReportEventError(ce);
					obj.I(ce);
				}
	
			}
		}


		 // ConnectionStatus // Fires to indicate changes in the connection state.
		public delegate void OnConnectionStatusHandler(object sender, SExecConnectionStatusEventArgs e);
		/// <summary>
		/// Fired to indicate changes in the connection state.
		/// </summary>
		[Description("Fired to indicate changes in the connection state.")]
		public event OnConnectionStatusHandler OnConnectionStatus;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireConnectionStatus(string connectionEvent, int statusCode, string description)
		{
			if (OnConnectionStatus != null) {
					SExecConnectionStatusEventArgs e = new SExecConnectionStatusEventArgs();
				
					e.Charset= obj.D();
					e._ConnectionEvent = connectionEvent;
					e._StatusCode = statusCode;
					e._Description = description;

				try {
					if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
						InvokeEvent(OnConnectionStatus, e);
					}
					else OnConnectionStatus(this, e);
				}
				catch (System.Exception ex) {
					SftpClient.EngineException ce = new SftpClient.EngineException(ex, -1, "An unhandled error occurred in the ConnectionStatus event handler: " + ex.Message);
					ReportEventError(ce);
					obj.I(ce);
				}
	
			}
		}


		 // Disconnected // fires when a connection is closed
		public delegate void OnDisconnectedHandler(object sender, SExecDisconnectedEventArgs e);
		/// <summary>
		/// Fired when a connection is closed.
		/// </summary>
		[Description("Fired when a connection is closed.")]
		public event OnDisconnectedHandler OnDisconnected;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireDisconnected(int statusCode, string description)
		{
			if (OnDisconnected != null) {
					SExecDisconnectedEventArgs e = new SExecDisconnectedEventArgs();
				
					e.Charset= obj.D();
					e._StatusCode = statusCode;
					e._Description = description;

				try {
					if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
						InvokeEvent(OnDisconnected, e);
					}
					else OnDisconnected(this, e);
				}
				catch (System.Exception ex) {
					SftpClient.EngineException ce = new SftpClient.EngineException(ex, -1, "An unhandled error occurred in the Disconnected event handler: " + ex.Message);
					ReportEventError(ce);
					obj.I(ce);
				}
	
			}
		}


		 // Error // Information about errors during data delivery.
		public delegate void OnErrorHandler(object sender, SExecErrorEventArgs e);
		/// <summary>
		/// Fired when information is available about errors during data delivery.
		/// </summary>
		[Description("Fired when information is available about errors during data delivery.")]
		public event OnErrorHandler OnError;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description)
		{
			if (OnError != null) {
					SExecErrorEventArgs e = new SExecErrorEventArgs();
				
					e.Charset= obj.D();
					e._ErrorCode = errorCode;
					e._Description = description;

				try {
					if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
						InvokeEvent(OnError, e);
					}
					else OnError(this, e);
				}
				catch (System.Exception ex) {
					// ReportEventError is not called here, because it would raise OnError again
					// for a failure inside OnError itself.
					SftpClient.EngineException ce = new SftpClient.EngineException(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
					obj.I(ce);
				}
	
			}
		}

		 // Log // Log of the execution. Verbosity controlled by LogLevel setting.
		public delegate void OnLogHandler(object sender, SExecLogEventArgs e);
		/// <summary>
		/// Fired once for each log message.
		/// </summary>
		[Description("Fired once for each log message.")]
		public event OnLogHandler OnLog;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireLog(int logLevel, string message, string logType)
		{
			if (OnLog != null) {
					SExecLogEventArgs e = new SExecLogEventArgs();
				
					e.Charset= obj.D();
					e._LogLevel = logLevel;
					e._Message = message;
					e._LogType = logType;

				try {
					if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
						InvokeEvent(OnLog, e);
					}
					else OnLog(this, e);
				}
				catch (System.Exception ex) {
					SftpClient.EngineException ce = new SftpClient.EngineException(ex, -1, "An unhandled error occurred in the Log event handler: " + ex.Message);
					ReportEventError(ce);
					obj.I(ce);
				}
	
			}
		}


		 // SSHCustomAuth // This event is fired during a custom authentication attempt.
		public delegate void OnSSHCustomAuthHandler(object sender, SExecSSHCustomAuthEventArgs e);
		/// <summary>
		/// Fired when the component is doing a custom authentication.
		/// </summary>
		[Description("Fired when the component is doing a custom authentication.")]
		public event OnSSHCustomAuthHandler OnSSHCustomAuth;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSHCustomAuth(string[] packet)
		{
			if (OnSSHCustomAuth != null) {
					SExecSSHCustomAuthEventArgs e = new SExecSSHCustomAuthEventArgs();
				
					e.Charset= obj.D();
					// Only element 0 is read and written. The caller must pass an array with at
					// least one element.
					e._Packet = packet[0];

				try {
					if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
						InvokeEvent(OnSSHCustomAuth, e);
					}
					else OnSSHCustomAuth(this, e);
				}
				catch (System.Exception ex) {
					SftpClient.EngineException ce = new SftpClient.EngineException(ex, -1, "An unhandled error occurred in the SSHCustomAuth event handler: " + ex.Message);
					ReportEventError(ce);
					obj.I(ce);
				}
				// The handler's value is copied back into the caller's one-element array, which
				// acts as an out parameter. The copy happens even when the handler threw, so any
				// partial change made before the throw is kept.
				packet[0] = e._Packet;
	
			}
		}


		 // SSHKeyboardInteractive // This event is fired when the component receives an authentication challenge from the server.
		public delegate void OnSSHKeyboardInteractiveHandler(object sender, SExecSSHKeyboardInteractiveEventArgs e);
		/// <summary>
		/// Fired when the component receives a request for user input from the server.
		/// </summary>
		[Description("Fired when the component receives a request for user input from the server.")]
		public event OnSSHKeyboardInteractiveHandler OnSSHKeyboardInteractive;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSHKeyboardInteractive(string name, string instructions, string prompt, string[] response, bool echoResponse)
		{
			if (OnSSHKeyboardInteractive != null) {
					SExecSSHKeyboardInteractiveEventArgs e = new SExecSSHKeyboardInteractiveEventArgs();
				
					e.Charset= obj.D();
					e._Name = name;
					e._Instructions = instructions;
					e._Prompt = prompt;
					e._Response = response[0];
					e._EchoResponse = echoResponse;

				try {
					if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
						InvokeEvent(OnSSHKeyboardInteractive, e);
					}
					else OnSSHKeyboardInteractive(this, e);
				}
				catch (System.Exception ex) {
					SftpClient.EngineException ce = new SftpClient.EngineException(ex, -1, "An unhandled error occurred in the SSHKeyboardInteractive event handler: " + ex.Message);
					ReportEventError(ce);
					obj.I(ce);
				}
				// The response goes back through response[0]. If the handler did not touch it, the
				// value passed in is returned unchanged.
				response[0] = e._Response;
	
			}
		}


		 // SSHServerAuthentication // Fires after the server presents its public key to the client.
		public delegate void OnSSHServerAuthenticationHandler(object sender, SExecSSHServerAuthenticationEventArgs e);
		/// <summary>
		/// Fired after the server presents its public key to the client.
		/// </summary>
		[Description("Fired after the server presents its public key to the client.")]
		public event OnSSHServerAuthenticationHandler OnSSHServerAuthentication;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSHServerAuthentication(byte[] hostKey, string fingerprint, string keyAlgorithm, string certSubject, string certIssuer, string status, bool[] accept)
		{
			if (OnSSHServerAuthentication != null) {
					SExecSSHServerAuthenticationEventArgs e = new SExecSSHServerAuthenticationEventArgs();
				
					e.Charset= obj.D();
					e._HostKeyB = hostKey;
					e._Fingerprint = fingerprint;
					e._KeyAlgorithm = keyAlgorithm;
					e._CertSubject = certSubject;
					e._CertIssuer = certIssuer;
					e._Status = status;
					e._Accept = accept[0];

				try {
					if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
						InvokeEvent(OnSSHServerAuthentication, e);
					}
					else OnSSHServerAuthentication(this, e);
				}
				catch (System.Exception ex) {
					SftpClient.EngineException ce = new SftpClient.EngineException(ex, -1, "An unhandled error occurred in the SSHServerAuthentication event handler: " + ex.Message);
					ReportEventError(ce);
					obj.I(ce);
				}
				// The accept decision goes back through accept[0] and starts from the value the
				// engine supplied. If no handler is attached, the array is never touched.
				accept[0] = e._Accept;
	
			}
		}


		 // SSHStatus // Shows the progress of the secure connection.
		public delegate void OnSSHStatusHandler(object sender, SExecSSHStatusEventArgs e);
		/// <summary>
		/// Fired to track the progress of the secure connection.
		/// </summary>
		[Description("Fired to track the progress of the secure connection.")]
		public event OnSSHStatusHandler OnSSHStatus;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSHStatus(string message)
		{
			if (OnSSHStatus != null) {
					SExecSSHStatusEventArgs e = new SExecSSHStatusEventArgs();
				
					e.Charset= obj.D();
					e._Message = message;

				try {
					if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
						InvokeEvent(OnSSHStatus, e);
					}
					else OnSSHStatus(this, e);
				}
				catch (System.Exception ex) {
					SftpClient.EngineException ce = new SftpClient.EngineException(ex, -1, "An unhandled error occurred in the SSHStatus event handler: " + ex.Message);
					ReportEventError(ce);
					obj.I(ce);
				}
	
			}
		}


		 // Stderr // Fired when data (complete lines) come in through stderr.
		public delegate void OnStderrHandler(object sender, SExecStderrEventArgs e);
		/// <summary>
		/// Fired when data (complete lines) come in through stderr.
		/// </summary>
		[Description("Fired when data (complete lines) come in through stderr.")]
		public event OnStderrHandler OnStderr;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStderr(byte[] text)
		{
			if (OnStderr != null) {
					SExecStderrEventArgs e = new SExecStderrEventArgs();
				
					e.Charset= obj.D();
					e._TextB = text;

				try {
					if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
						InvokeEvent(OnStderr, e);
					}
					else OnStderr(this, e);
				}
				catch (System.Exception ex) {
					SftpClient.EngineException ce = new SftpClient.EngineException(ex, -1, "An unhandled error occurred in the Stderr event handler: " + ex.Message);
					ReportEventError(ce);
					obj.I(ce);
				}
	
			}
		}


		 // Stdout // Fired when data (complete lines) come in through stdout.
		public delegate void OnStdoutHandler(object sender, SExecStdoutEventArgs e);
		/// <summary>
		/// Fired when data (complete lines) come in through stdout.
		/// </summary>
		[Description("Fired when data (complete lines) come in through stdout.")]
		public event OnStdoutHandler OnStdout;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStdout(byte[] text)
		{
			if (OnStdout != null) {
					SExecStdoutEventArgs e = new SExecStdoutEventArgs();
				
					e.Charset= obj.D();
					e._TextB = text;

				try {
					if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
						InvokeEvent(OnStdout, e);
					}
					else OnStdout(this, e);
				}
				catch (System.Exception ex) {
					SftpClient.EngineException ce = new SftpClient.EngineException(ex, -1, "An unhandled error occurred in the Stdout event handler: " + ex.Message);
					ReportEventError(ce);
					obj.I(ce);
				}
	
			}
		}

		void ReportEventError(SftpClient.EngineException ce)
		{
			// ReportEventError calls OnError directly on the current thread, without going through
			// InvokeThrough. Its args carry no Charset.
			if (OnError != null) {
				SExecErrorEventArgs e = new SExecErrorEventArgs();
				e._ErrorCode = ce.S();
				e._Description = ce.J();
				OnError(this, e);
			}
		}

		

		System.Threading.SynchronizationContext invoker;

		/// <summary>
		/// If set to a valid Control, all event calls are synchronized through it.
		/// </summary>
		[Browsable(true)]
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		[DefaultValue((string)null)]
		public System.Threading.SynchronizationContext InvokeThrough 
	    {
			get 
	        {
				return invoker;
			}
			// A null value makes every event fire on whatever thread raises it.
			set 
	        {
				invoker = value;
			}
	    }

		//just calls the event in the right context (if specified)
		void InvokeEvent(System.Delegate onEventDelegate, object onEventArgs){			
            // The lock on syncObj is held for the whole round trip, so only one marshalled event
            // from this component can be in flight at a time. Other threads raising events wait
            // here until the current handler has run on the target context.
            lock (syncObj) {
				bool finished = false;
				System.Exception error = null;
                System.Threading.SendOrPostCallback callback = new System.Threading.SendOrPostCallback(((object obj) => 
                    {
                        try
                        {
                            onEventDelegate.DynamicInvoke(new object[] { this, onEventArgs });
                        }
						catch (System.Exception ex)
						{
							error = (ex is System.Reflection.TargetInvocationException && ex.InnerException != null) ? ex.InnerException : ex;
						}
						finally
						{
							// This is set in a finally block so the waiting thread is released
							// even if the handler throws. The exception itself is kept and thrown
							// again on the waiting thread, where the Fire methods catch it.
							finished = true;
						}
                    }
                ));
                // Post only queues the callback and returns at once. The loop below is what makes
                // the event synchronous, so that values the handler writes into the event args are
                // ready for the caller once InvokeEvent returns.
                invoker.Post(callback, null);
				
				// Wait for the event to finish before returning.
				while (!finished)
				{
					// The wait polls in 10 ms steps instead of waiting on a single signal, so
					// completion is noticed within about 10 ms of the handler returning.
					SftpClient.ThreadHelper.W(syncObj, 10);
				}
				if (error != null)
					throw error;
			}
		}

		/// <summary>
		/// Gets or sets an object that can be used to synchronize access to this component.
		/// </summary>
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
	    [Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	    public object SyncRoot
	    {
		    get
		    {
			    // SyncRoot is stored in the engine and is a separate object from the private
			    // syncObj used for marshalling events.
			    return obj.o();
		    }

		    set
		    {
				obj.dY(value);
		    }
	    }

		
		/// <summary>
		/// This property shows whether the component is connected.
		/// </summary>
		[Browsable(false)]
		[Description("This property shows whether the component is connected.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("SExec")]
		[DefaultValue(false)]
		[ReadOnly(true)]
		public bool Connected
		{
		 	get
			{
				try
				{
				return obj.IsConnected();
				}
				catch(SftpClient.EngineException e)
				{	throw new RaldaRixException(e, "SExec");}
			}
		}
		/// <summary>
		/// The error message returned by the server along with the <font color=blue>ExitStatus</font> .
		/// </summary>
		[Browsable(true)]
		[Description("The error message returned by the server along with the ExitStatus .")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("SExec")]
		[DefaultValue("")]
		[ReadOnly(true)]
		public string ErrorMessage
		{
		 	get
			{
				try
				{
				return obj.GetErrorMessage();
				}
				catch(SftpClient.EngineException e)
				{	throw new RaldaRixException(e, "SExec");}
			}
		}
		/// <summary>
		/// The exit code for the last executed command.
		/// </summary>
		[Browsable(true)]
		[Description("The exit code for the last executed command.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("SExec")]
		[DefaultValue(0)]
		[ReadOnly(true)]
		public int ExitStatus
		{
		 	get
			{
				try
				{
				return obj.GetExitStatus();
				}
				catch(SftpClient.EngineException e)
				{	throw new RaldaRixException(e, "SExec");}
			}
		}
		/// <summary>
		/// A set of properties related to firewall access.
		/// </summary>
		[Browsable(true)]
		[Description("A set of properties related to firewall access.")]
		[Category("SExec")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public Firewall Firewall
		{
		 	get
			{
				try
				{
					// Each read wraps the engine's settings in a new Firewall object. Change the
					// settings and assign them back to apply them.
					SftpClient.FirewallSettings2 val = obj.GetFirewall();
					return val == null ? null : new Firewall(val);
				}
				catch(SftpClient.EngineException e)
				{	throw new RaldaRixException(e, "SExec");}
			}
		 	set
			{
				try
				{
				obj.SetFirewall(value==null?(SftpClient.FirewallSettings2)null:value.Unwrap());
				}
				catch(SftpClient.EngineException e)
				{	throw new RaldaRixException(e, "SExec");}
			}
		}
		/// <summary>
		/// Designer serialization convention: the value is written only when the getter returns
		/// non-null.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeFirewall()
		{	return (this.Firewall != null);	}

		/// <summary>
		/// The name of the local host or user-assigned IP interface through which connections are initiated or accepted.
		/// </summary>
		[Browsable(true)]
		[Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("SExec")]
		[DefaultValue("")]
		public string LocalHost
		{
		 	get
			{
				try
				{
				return obj.GetLocalHost();
				}
				catch(SftpClient.EngineException e)
				{	throw new RaldaRixException(e, "SExec");}
			}
		 	set
			{
				try
				{
				obj.SetLocalHost(value);
				}
				catch(SftpClient.EngineException e)
				{	throw new RaldaRixException(e, "SExec");}
			}
		}
		/// <summary>
		/// The TCP port in the local host where the component binds.
		/// </summary>
		[Browsable(true)]
		[Description("The TCP port in the local host where the component binds.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("SExec")]
		[DefaultValue(0)]
		public int LocalPort
		{
		 	get
			{
				try
				{
				return obj.GetLocalPort();
				}
				catch(SftpClient.EngineException e)
				{	throw new RaldaRixException(e, "SExec");}
			}
		 	set
			{
				try
				{
				obj.SetLocalPort(value);
				}
				catch(SftpClient.EngineException e)
				{	throw new RaldaRixException(e, "SExec");}
			}
		}
		/// <summary>
		/// Instructs the component to accept the server host key that matches the supplied key.
		/// </summary>
		[Browsable(true)]
		[Description("Instructs the component to accept the server host key that matches the supplied key.")]
		[Category("SExec")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Editor(typeof(CertificateUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public Certificate SSHAcceptServerHostKey
		{
		 	get
			{
				try
				{
					SftpClient.NativeCertificate val = obj.GetAcceptServerHostKey();
					return val == null ? null : new Certificate(val);
				}
				catch(SftpClient.EngineException e)
				{	throw new RaldaRixException(e, "SExec");}
			}
		 	// Assigning null passes null to the engine.
		 	set
			{
				try
				{
				obj.SetAcceptServerHostKey(value==null?(SftpClient.NativeCertificate)null:value.Unwrap());
				}
				catch(SftpClient.EngineException e)
				{	throw new RaldaRixException(e, "SExec");}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSHAcceptServerHostKey()
		{	return (SSHAcceptServerHostKey!=null); }
		/// <summary>
		/// The authentication method to be used with the component when calling <font color=blue>SSHLogon</font> .
		/// </summary>
		[Browsable(true)]
		[Description("The authentication method to be used with the component when calling SSHLogon .")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("SExec")]
		[DefaultValue(SExecSSHAuthModes.amPassword)]
		public SExecSSHAuthModes SSHAuthMode
		{
		 	get
			{
				try
				{
				// The engine's integer is cast directly to the enum. Values outside the defined
				// members pass through without a check.
				return (SExecSSHAuthModes)(obj.GetUserAuthMode());
				}
				catch(SftpClient.EngineException e)
				{	throw new RaldaRixException(e, "SExec");}
			}
		 	set
			{
				try
				{
				obj.SetUserAuthMode((int)value);
				}
				catch(SftpClient.EngineException e)
				{	throw new RaldaRixException(e, "SExec");}
			}
		}
		/// <summary>
		/// A certificate to be used for authenticating the <font color=blue>SSHUser</font> .
		/// </summary>
		[Browsable(true)]
		[Description("A certificate to be used for authenticating the SSHUser .")]
		[Category("SExec")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Editor(typeof(CertificateUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public Certificate SSHCert
		{
		 	get
			{
				try
				{
					SftpClient.NativeCertificate val = obj.GetSshCert();
					return val == null ? null : new Certificate(val);
				}
				catch(SftpClient.EngineException e)
				{	throw new RaldaRixException(e, "SExec");}
			}
		 	set
			{
				try
				{
				obj.SetSshCert(value==null?(SftpClient.NativeCertificate)null:value.Unwrap());
				}
				catch(SftpClient.EngineException e)
				{	throw new RaldaRixException(e, "SExec");}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSHCert()
		{	return (SSHCert!=null); }
		/// <summary>
		/// The comma-separated list containing all allowable compression algorithms.
		/// </summary>
		[Browsable(true)]
		[Description("The comma-separated list containing all allowable compression algorithms.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("SExec")]
		[DefaultValue("none,zlib")]
		public string SSHCompressionAlgorithms
		{
		 	get
			{
				try
				{
				return obj.GetCompressionAlgorithms();
				}
				catch(SftpClient.EngineException e)
				{	throw new RaldaRixException(e, "SExec");}
			}
		 	set
			{
				try
				{
				obj.SetCompressionAlgorithms(value);
				}
				catch(SftpClient.EngineException e)
				{	throw new RaldaRixException(e, "SExec");}
			}
		}
		/// <summary>
		/// The comma-separated list containing all allowable encryption algorithms.
		/// </summary>
		[Browsable(true)]
		[Description("The comma-separated list containing all allowable encryption algorithms.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("SExec")]
		[DefaultValue("aes256-ctr,aes192-ctr,aes128-ctr,3des-ctr,arcfour256,arcfour128,arcfour,aes256-gcm@openssh.com,aes128-gcm@openssh.com,chacha20-poly1305@openssh.com")]
		public string SSHEncryptionAlgorithms
		{
		 	get
			{
				try
				{
				return obj.GetEncryptionAlgorithms();
				}
				catch(SftpClient.EngineException e)
				{	throw new RaldaRixException(e, "SExec");}
			}
		 	set
			{
				try
				{
				obj.SetEncryptionAlgorithms(value);
				}
				catch(SftpClient.EngineException e)
				{	throw new RaldaRixException(e, "SExec");}
			}
		}
		/// <summary>
		/// The address of the Secure Shell (SSH) host.
		/// </summary>
		[Browsable(true)]
		[Description("The address of the Secure Shell (SSH) host.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("SExec")]
		[DefaultValue("")]
		public string SSHHost
		{
		 	get
			{
				try
				{
				return obj.GetSshHost();
				}
				catch(SftpClient.EngineException e)
				{	throw new RaldaRixException(e, "SExec");}
			}
		 	set
			{
				try
				{
				obj.SetSshHost(value);
				}
				catch(SftpClient.EngineException e)
				{	throw new RaldaRixException(e, "SExec");}
			}
		}
		/// <summary>
		/// The password for Secure Shell (SSH) password-based authentication.
		/// </summary>
		[Browsable(true)]
		[Description("The password for Secure Shell (SSH) password-based authentication.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("SExec")]
		[DefaultValue("")]
		public string SSHPassword
		{
		 	get
			{
				try
				{
				return obj.GetPassword();
				}
				catch(SftpClient.EngineException e)
				{	throw new RaldaRixException(e, "SExec");}
			}
		 	set
			{
				try
				{
				obj.SetPassword(value);
				}
				catch(SftpClient.EngineException e)
				{	throw new RaldaRixException(e, "SExec");}
			}
		}
		/// <summary>
		/// The port on the Secure Shell (SSH) server where the SSH service is running; by default, 22.
		/// </summary>
		[Browsable(true)]
		[Description("The port on the Secure Shell (SSH) server where the SSH service is running; by default, 22.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("SExec")]
		[DefaultValue(22)]
		public int SSHPort
		{
		 	get
			{
				try
				{
				return obj.GetSshPort();
				}
				catch(SftpClient.EngineException e)
				{	throw new RaldaRixException(e, "SExec");}
			}
		 	set
			{
				try
				{
				obj.SetSshPort(value);
				}
				catch(SftpClient.EngineException e)
				{	throw new RaldaRixException(e, "SExec");}
			}
		}
		/// <summary>
		/// The username for Secure Shell (SSH) authentication.
		/// </summary>
		[Browsable(true)]
		[Description("The username for Secure Shell (SSH) authentication.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("SExec")]
		[DefaultValue("")]
		public string SSHUser
		{
		 	get
			{
				try
				{
				return obj.GetUser();
				}
				catch(SftpClient.EngineException e)
				{	throw new RaldaRixException(e, "SExec");}
			}
		 	set
			{
				try
				{
				obj.SetUser(value);
				}
				catch(SftpClient.EngineException e)
				{	throw new RaldaRixException(e, "SExec");}
			}
		}
		/// <summary>
		/// This property includes the timeout for the component.
		/// </summary>
		[Browsable(true)]
		[Description("This property includes the timeout for the component.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("SExec")]
		[DefaultValue(60)]
		public int Timeout
		{
		 	get
			{
				try
				{
				return obj.GetTimeoutUnits();
				}
				catch(SftpClient.EngineException e)
				{	throw new RaldaRixException(e, "SExec");}
			}
		 	set
			{
				try
				{
				obj.SetTimeoutUnits(value);
				}
				catch(SftpClient.EngineException e)
				{	throw new RaldaRixException(e, "SExec");}
			}
		}
		
			public string Config(string configurationString)
		{
				// These keys are answered locally, without RTKCheck and without the engine.
				// "SetEditionAndPlat=" takes everything after the equals sign.
				if(configurationString == "NodeID") return SftpClient.NodeIdentity.y();
		else if(configurationString == "BuildInfo") return "24.0.9045";
		else if(configurationString == "MajorVersion") return "24";
		else if(configurationString == "LicenseInfo") return SftpClient.LicenseHelper.Q(83, typeof(SExec), rtk, "");
		else if(configurationString.StartsWith("SetEditionAndPlat=", System.StringComparison.InvariantCulture)) {
			SftpClient.LicenseHelper.a(configurationString.Substring("SetEditionAndPlat=".Length));
			return "";
		}
				// The current runtime key is passed on only for an assignment such as
				// "UseFIPSCompliantAPI=true", where the '=' comes after the first character. A
				// plain query of that name is not treated this way.
				if((configurationString != null) && (configurationString.Trim().StartsWith("UseFIPSCompliantAPI", System.StringComparison.CurrentCultureIgnoreCase)) && (configurationString.IndexOf('=') > 0)) {
					SftpClient.LicenseHelper.J(rtk);
				}
			// Every other configuration string goes through the licence check and then to the
			// engine, which both reads and sets values.
			RTKCheck();
			try
			{
				// Engine errors are wrapped as RaldaRixException tagged "SExec". Every public
				// method and property below follows the same rule.
				return obj.GetOrSetConfig(configurationString);
			}
			catch(SftpClient.EngineException e)
			{	throw new RaldaRixException(e, "SExec");}
		}
		/// <summary>
		/// Decodes the supplied encoded packet.
		/// </summary>
		public byte[] DecodePacket(string encodedPacket)
		{
			RTKCheck();
			try
			{
				return obj.DecodePacket(encodedPacket);
			}
			catch(SftpClient.EngineException e)
			{	throw new RaldaRixException(e, "SExec");}
		}
		/// <summary>
		/// Used to process events.
		/// </summary>
		public void DoEvents()
		{
			RTKCheck();
			try
			{
				obj.WaitBriefly();
			}
			catch(SftpClient.EngineException e)
			{	throw new RaldaRixException(e, "SExec");}
		}
		/// <summary>
		/// Encodes the supplied packet as a string.
		/// </summary>
		public string EncodePacket(byte[] packet)
		{
			RTKCheck();
			try
			{
				return obj.EncodePacket(packet);
			}
			catch(SftpClient.EngineException e)
			{	throw new RaldaRixException(e, "SExec");}
		}
		/// <summary>
		/// Executes the specified command on the SSH server (plus optional arguments).
		/// </summary>
		public void Execute(string command)
		{
			RTKCheck();
			try
			{
				// The command runs on the channel of the current session. Output arrives through
				// OnStdout and OnStderr as complete lines, and ExitStatus and ErrorMessage are
				// read afterwards.
				obj.RunCommand(command);
			}
			catch(SftpClient.EngineException e)
			{	throw new RaldaRixException(e, "SExec");}
		}
		/// <summary>
		/// Returns the value of the requested field from within the supplied payload, if a value exists.
		/// </summary>
		public string GetSSHParam(byte[] payload, string field)
		{
			RTKCheck();
			try
			{
				return obj.ReadRequestFieldText(payload, field);
			}
			catch(SftpClient.EngineException e)
			{	throw new RaldaRixException(e, "SExec");}
		}
		/// <summary>
		/// Returns the value of the requested field from within the supplied payload, if a value exists.
		/// </summary>
		public byte[] GetSSHParamBytes(byte[] payload, string field)
		{
			RTKCheck();
			try
			{
				return obj.ReadRequestField(payload, field);
			}
			catch(SftpClient.EngineException e)
			{	throw new RaldaRixException(e, "SExec");}
		}
		/// <summary>
		/// Interrupts any operation in progress.
		/// </summary>
		public void Interrupt()
		{
			RTKCheck();
			try
			{
				// Interrupt closes the command channel through the engine.
				obj.CloseChannel();
			}
			catch(SftpClient.EngineException e)
			{	throw new RaldaRixException(e, "SExec");}
		}
		/// <summary>
		/// Closes all connections and resets the component.
		/// </summary>
		public void Reset()
		{
			RTKCheck();
			try
			{
				// Reset goes through the engine and is subject to the same licence check as the
				// other operations.
				obj.ResetOnReset();
			}
			catch(SftpClient.EngineException e)
			{	throw new RaldaRixException(e, "SExec");}
		}
		/// <summary>
		/// Sends an arbitrary number of bytes to server through the stdin pipe without processing them.
		/// </summary>
		public void Send(byte[] text)
		{
			RTKCheck();
			try
			{
				// The bytes are passed to the engine without processing. SendStdinBytes and
				// SendStdinText use their own separate engine calls.
				obj.WriteBytes(text);
			}
			catch(SftpClient.EngineException e)
			{	throw new RaldaRixException(e, "SExec");}
		}
		/// <summary>
		/// Sends stdin to the remote process as a stream of bytes.
		/// </summary>
		public void SendStdinBytes(byte[] data)
		{
			RTKCheck();
			try
			{
				obj.WriteStdIn(data);
			}
			catch(SftpClient.EngineException e)
			{	throw new RaldaRixException(e, "SExec");}
		}
		/// <summary>
		/// Sends stdin text to the remote process.
		/// </summary>
		public void SendStdinText(string text)
		{
			RTKCheck();
			try
			{
				obj.WriteStdInText(text);
			}
			catch(SftpClient.EngineException e)
			{	throw new RaldaRixException(e, "SExec");}
		}
		/// <summary>
		/// Sets the field value in the specified payload to the provided value.
		/// </summary>
		public byte[] SetSSHParam(byte[] payload, string fieldType, string fieldValue)
		{
			RTKCheck();
			try
			{
				return obj.WriteRequestField(payload, fieldType, fieldValue);
			}
			catch(SftpClient.EngineException e)
			{	throw new RaldaRixException(e, "SExec");}
		}
		/// <summary>
		/// Terminates the connection to the Secure Shell (SSH) server.
		/// </summary>
		public void SSHLogoff()
		{
			RTKCheck();
			try
			{
				obj.Disconnect();
			}
			catch(SftpClient.EngineException e)
			{	throw new RaldaRixException(e, "SExec");}
		}
		/// <summary>
		/// Connects and authenticates the user to an SSH server.
		/// </summary>
		public void SSHLogon(string SSHHost, int SSHPort)
		{
			RTKCheck();
			try
			{
				// The host and port given here are passed straight to the engine. The SSHHost and
				// SSHPort properties are not read here.
				obj.Connect(SSHHost, SSHPort);
			}
			catch(SftpClient.EngineException e)
			{	throw new RaldaRixException(e, "SExec");}
		}
	}
	
}
