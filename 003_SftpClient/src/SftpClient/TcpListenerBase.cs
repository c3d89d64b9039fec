/*
 * Opens a TCP server socket from the configured host, port or port range, then runs an accept loop
 * as a thread-pool task that hands each incoming socket to the subclass. StartListeningAsync
 * creates, configures and binds the socket, then polls until AcceptConnectionsAsync sets
 * isListening. ShutdownAsync clears isListening and closes the socket, which ends the loop; the
 * loop then clears serverSocket. Reads and writes of isListening and serverSocket are guarded by
 * locking aii in several places, and settings that affect binding are refused while listening.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace SftpClient
{

	internal abstract class TcpListenerBase:ConnectionSettings
	{
		
		/// <summary>
		/// Checked before admission; when it returns false the accepted socket is shut down and
		/// closed without calling AdmitSocketAsync.
		/// </summary>
		protected internal abstract bool HasFreeSlot();
		/// <summary>
		/// A false result makes the loop shut down and close the socket itself, so the subclass
		/// takes ownership only when it returns true.
		/// </summary>
		protected internal abstract System.Threading.Tasks.Task<bool> AdmitSocketAsync(System.Net.Sockets.Socket socket);

		public System.Threading.Thread ListenerThread = null;
		private System.Net.Sockets.Socket serverSocket = null;
		protected internal bool bindExclusively = true;
		protected internal int backlog = 0;
		protected internal bool isListening = false;
		protected internal bool allowDefaultHost = false;
		protected internal bool useFallbackAddress = false;
		private string portRange = "";
		private int currentPort = -1;
		private bool useBackgroundThread = false;

		/// <summary>
		/// One SocketAsyncEventArgs is reused for every accept, so its AcceptSocket is reset before
		/// each call.
		/// </summary>
		protected System.Net.Sockets.SocketAsyncEventArgs acceptArgs = new System.Net.Sockets.SocketAsyncEventArgs();
		protected SocketAwaiter acceptAwaitable = null;
		internal TcpListenerBase(object owner, object context):base(owner,context)
		{
			acceptAwaitable = new SocketAwaiter(acceptArgs);
			return;
		}

		/// <summary>
		/// Handles four listener keys and passes anything else to the base handler. When
		/// request.U() is true the current value is returned as text; otherwise the value from
		/// request.D() is applied and an empty string is returned.
		/// </summary>
		protected internal async override System.Threading.Tasks.Task<string> ProcessRecordAsync(ConfigurationRequest request)
		{
			if (request.W("BindExclusively"))
			{
				if (request.U())
				{
					return this.bindExclusively.ToString() != null?this.bindExclusively.ToString() : "";
				}
				this.SetBindExclusively(request.D());
				return "";
			}
			if (request.W("ShareLocalPort"))
			{
				if (request.U())
				{
					// ShareLocalPort is the inverse view of bindExclusively, so both keys read and
					// write the same field.
					return this.bindExclusively?"false":"true";
				}
				this.SetBindExclusively(!request.D());
				return "";
			}
			if (request.W("ServerSocketHandle"))
			{
				// This key has no setter, so when U() is false control falls through to the later
				// checks and finally to the base handler.
				if (request.U())
				{
					return this.serverSocket != null && this.serverSocket.Handle != (System.IntPtr)(0)?this.serverSocket.Handle.ToString() : "";
				}
			}
			if (request.W("UseBackgroundThread"))
			{
				if (request.U())
				{
					return this.useBackgroundThread.ToString() != null?this.useBackgroundThread.ToString() : "";
				}
				this.useBackgroundThread = request.D();
				return "";
			}
			string result = await this.BaseProcessRecordAsync(request);
			return result;
		}
		
		public override void SetLocalPort(int port)
		{
			// Changes are refused while listening because the socket is already bound to the old
			// endpoint.
			lock(this.aii)
			{
				if (this.isListening)
				{
					throw new SshException(106, "Cannot change LocalPort when Listening is true.");
				}
				base.SetLocalPort(port);
			}
		}

		public override void SetLocalHost(string host)
		{
			lock(this.aii)
			{
				if (this.isListening)
				{
					throw new SshException(107, "Cannot change LocalHost when Listening is true.");
				}
				base.LocalHostName = host;
				this.Transport.L(StringUtil.y(host));
			}
		}

		public override int GetLocalPort()
		{
			lock(this.aii)
			{
				// While listening, the port actually bound is reported, which can differ from the
				// configured one when a port range is in use.
				if (this.isListening)
				{
					return Utilities.GetLocalPort(this.serverSocket);
				}
				return base.GetLocalPort();
			}
		}

		public override string GetLocalHost()
		{
			// Order of precedence: the bound address while listening, then the configured name,
			// then the default host if allowed, else "".
			lock(this.aii)
			{
				if (this.isListening)
				{
					return Utilities.GetLocalAddress(this.serverSocket);
				}
				if (base.LocalHostName != null && base.LocalHostName.Length > 0)
				{
					return base.LocalHostName;
				}
				if (this.allowDefaultHost)
				{
					return this.GetDefaultHost();
				}
				return "";
			}
		}
		
		protected internal virtual string GetDefaultHost()
		{
			return Utilities.GetHostName();
		}

		public void SetBacklog(int value)
		{
			// Negative values clamp to 0, and 0 makes Listen use a backlog of 50.
			this.backlog = (value > 0)?value:0;
			return;
		}

		public int Backlog()
		{
			return this.backlog;
		}

		public void SetBindExclusively(bool value)
		{
			this.bindExclusively = value;
			return;
		}

		public bool IsBindExclusively()
		{
			return this.bindExclusively;
		}

		public bool IsListening()
		{
			return this.isListening;
		}

		public async virtual System.Threading.Tasks.Task StartListeningAsync(bool listen)
		{
			if (!listen)
			{
				if (this.isListening)
				{
					await this.StopListeningIfActiveAsync();
				}
				return;
			}
			// Any existing listener is stopped first, so calling with true restarts it on the
			// current settings.
			if (this.isListening)
			{
				await this.StopListeningIfActiveAsync();
			}
			this.UpdateEffectiveVerifyMode();
			// Verify modes 0 and 1 need a certificate and validated protocol and cipher settings
			// before the socket is opened.
			if (this.GetVerifyMode() == 1 || this.GetVerifyMode() == 0)
			{
				if (this.GetSslCertificate() == null)
				{
					string message = "A valid certificate is required before the server can be activated.";
					throw new SshException(282, message);
				}
				this.ValidateProtocols();
				ConnectionSettings.ValidateCipherSuites(this.InternalLevel(), this.GetHostFilter());
			}
			IPAddress address = null;
			string  host = this.GetLocalHost();
			int port = this.GetLocalPort();
			System.Exception createError = null;
			try
			{
				// With no host configured the socket binds to the wildcard address, IPv6 when
				// GetTransportConnected is true.
				address = (this.GetTransportConnected()?IPAddress.IPv6Any:IPAddress.Any);
				if (host.Length > 0)
				{
					bool mustResolve = !IPAddress.TryParse(host.Trim(),out address);
					IPHostEntry hostEntry = (mustResolve?System.Net.Dns.GetHostEntry(host) : null);
					if (hostEntry != null && hostEntry.AddressList.Length > 0)
					{
						address = hostEntry.AddressList[0];
						// Takes the first address of the preferred family, else the first address
						// returned; for example, with IPv4 preferred and a list of one IPv6 and
						// one IPv4 address, the IPv4 one wins.
						for (int index = 0;index < hostEntry.AddressList.Length;index ++)
						{
							AddressFamily preferredFamily = (this.GetTransportConnected()?AddressFamily.InterNetworkV6 : AddressFamily.InterNetwork);
							if (hostEntry.AddressList[index].AddressFamily == preferredFamily)
							{
								address = hostEntry.AddressList[index];
								break;
							}
						}
					}
					hostEntry = null;
				}
				this.serverSocket = new Socket(address.AddressFamily,SocketType.Stream,ProtocolType.Tcp);
			}
			catch (System.Exception ex)
			{
				this.serverSocket = null;
				createError = ex;
			}
			try
			{
				// The fallback address is tried only when no host was configured and the first
				// attempt left no socket.
				if (this.serverSocket == null && (host == null || host.Length == 0) && this.useFallbackAddress)
				{
					address = AddressSelector.e();
					this.serverSocket = new Socket(address.AddressFamily,SocketType.Stream,ProtocolType.Tcp);
				}
			}
			catch (System.Exception ex)
			{
				this.serverSocket = null;
				createError = ex;
			}
			if (this.serverSocket == null)
			{
				string  message = "Could not create server socket";
				if (createError != null)
				{
					message += ": " + SshException.P(createError);
				}
				else
				{
					message += ".";
				}
				// The error code comes from a SocketException; any other failure reports 0.
				throw new SshException((createError is System.Net.Sockets.SocketException?SshException.D(createError) : 0),message);
			}
			
			try
			{
				try
				{
					// With two transports an IPv6 socket is made dual-mode so it also accepts
					// IPv4; failures are ignored.
					if (address.AddressFamily == AddressFamily.InterNetworkV6 && this.GetTransportCount() == 2)
					{ 
						this.serverSocket.SetSocketOption(SocketOptionLevel.IPv6,SocketOptionName.IPv6Only,false);
					}
				}
				catch (System.Exception)
				{
				}
				try
				{
					// ExclusiveAddressUse is set only when the Mono runtime type is absent.
					if (System.Type.GetType("Mono.Runtime",false) == null)
					{
						this.serverSocket.SetSocketOption(SocketOptionLevel.Socket,SocketOptionName.ExclusiveAddressUse,(this.bindExclusively?1 : 0));
					}
				}
				catch (System.TypeLoadException)
				{
				}

				bool reuseEnabled = (int)this.serverSocket.GetSocketOption(SocketOptionLevel.Socket,SocketOptionName.ReuseAddress) == 1;
				// ReuseAddress must be the opposite of bindExclusively; equal values mean it is
				// wrong and is rewritten.
				if (reuseEnabled == this.bindExclusively)
				{
					this.serverSocket.SetSocketOption(SocketOptionLevel.Socket,SocketOptionName.ReuseAddress,(this.bindExclusively?0 : 1));
				}
			}
			catch (System.Exception ex)
			{
				this.serverSocket = null;
				string message = "Could not configure server socket: " + SshException.P(ex);
				throw new SshException((ex is System.Net.Sockets.SocketException?SshException.D(ex) : 0),message);
			}

			if (this.portRange != null && this.portRange.Length > 0)
			{
				// currentPort starts at -1, so for range "5000-5001" the first pick is 5000.
				this.currentPort = TcpListenerBase.FindAvailablePort(this.portRange,this.currentPort);
				port = this.currentPort;
			}
			
			// Bind failures step through the range. For "5000-5001" starting at 5000, a failure
			// moves to 5001; a second failure wraps back to 5000, which equals startPort, so the
			// loop throws. Without a range the first failure throws.
			int startPort = this.currentPort;
			while (true)
			{
				try
				{
					this.serverSocket.Bind(new IPEndPoint(address,port));
					this.serverSocket.Listen((this.backlog == 0?50 : this.backlog));
					this.currentPort = port;
					break;
				}
				catch (System.Exception ex)
				{
					int errorCode = SshException.D(ex);
					string message = "Could not bind server socket: " + SshException.P(ex);
					if ((this.portRange == null) || (this.portRange.Length == 0) || ((this.currentPort = TcpListenerBase.FindAvailablePort(this.portRange,this.currentPort)) == -1))
					{
						this.serverSocket = null;
						throw new SshException(errorCode,message);
					}
					if (this.currentPort == startPort)
					{
						this.serverSocket = null;
						throw new SshException(errorCode,message);
					}
					port = this.currentPort;
					// Each skipped port is reported, but the loop keeps trying.
					this.OnError(errorCode,message);
				}
			}

			try
			{
				// The accept loop sets isListening itself, so this method does not return until
				// the loop has started.
				System.Threading.Tasks.Task acceptTask = System.Threading.Tasks.Task.Run(new System.Func<System.Threading.Tasks.Task>(this.RunInBackgroundAsync));
				while (!this.isListening)
				{
					await this.ProcessAsync(1);
				}
			}
			catch (SshException ex)
			{
				await this.StopListeningIfActiveAsync();
				throw ex;
			}
		}

		protected internal async System.Threading.Tasks.Task StopListeningIfActiveAsync()
		{
			await this.ShutdownAsync(true);
		}

		/// <summary>
		/// Clearing isListening and closing the socket make a pending accept complete with an
		/// error, so the loop sees the flag and exits. With shouldWait, this waits until the loop
		/// has cleared ListenerThread and serverSocket.
		/// </summary>
		protected internal async virtual System.Threading.Tasks.Task ShutdownAsync(bool shouldWait)
		{
			if (!this.isListening && this.ListenerThread == null)
			{
				return;
			}
			this.isListening = false;
			if (this.serverSocket != null)
			{
				try
				{
					this.serverSocket.Close();
				}
				catch (System.IO.IOException)
				{
				}
			}
			Utilities.Ignore(this.aii);
			if (!shouldWait)
			{
				return;
			}
			while (this.ListenerThread != null)
			{
				await Utilities.Delay(this.aii, 20);
			}
			while (this.serverSocket != null)
			{
				await ((IConnectionBase)this).a();
			}
		}

		protected internal async virtual System.Threading.Tasks.Task AcceptConnectionsAsync() 
		{
			this.isListening = true;
			while (this.isListening)
			{
				// Rechecked under the lock so a shutdown that raced with the loop condition is
				// seen before another accept starts.
				lock(this.aii)
				{
					if (!this.isListening)
					{
						break;
					}
				}
				try
				{
					this.acceptArgs.AcceptSocket = null;
					await SocketExtensions.AcceptAsyncAwaitable(this.serverSocket,this.acceptAwaitable).GetAwaiter();
				
					System.Net.Sockets.Socket client = this.acceptArgs.AcceptSocket;
					if (!this.HasFreeSlot())
					{
						this.OnError(0,"Out of connection slots.");
						try
						{
							client.Shutdown(System.Net.Sockets.SocketShutdown.Both);
						}
						catch (System.Exception)
						{
						}
						try
						{
							client.Close();
						}
						catch (System.Exception)
						{
						}
						continue;
					}
					try
					{
						bool admitted = await this.AdmitSocketAsync(client);
						if (!admitted)
						{
							try
							{
								client.Shutdown(System.Net.Sockets.SocketShutdown.Both);
							}
							catch (System.Exception)
							{
							}
							try
							{
								client.Close();
							}
							catch (System.Exception)
							{
							}
						}
						// A shutdown during admission ends the loop at once, doing the same
						// cleanup as the normal exit.
						if (!this.isListening)
						{
							this.serverSocket = null;
							this.ListenerThread = null;
							Utilities.Ignore(this.aii);
							return;
						}
					}
					catch (System.Exception ex)
					{
						// If admission throws, the socket is closed here, the error is reported,
						// and it is passed to S before the loop continues.
						try
						{
							client.Shutdown(System.Net.Sockets.SocketShutdown.Both);
						}
						catch (System.Exception)
						{
						}
						try
						{
							client.Close();
						}
						catch (System.Exception)
						{
						}
						string message = "Listening error: " + SshException.P(ex);
						this.OnError(0,message);
						this.S(ex);
					}
				}
				catch (System.Net.Sockets.SocketException)
				{
				}
				catch (System.IO.IOException)
				{
				}
				catch (System.Exception ex)
				{
					this.OnError(0,SshException.P(ex));
				}
			}
			
			// Clearing serverSocket is what ShutdownAsync waits for when shouldWait is true.
			lock(this.aii)
			{
				this.serverSocket = null;
				Utilities.Ignore(this.aii);
			}
			this.ListenerThread = null;
			return;
		}
		
		private async System.Threading.Tasks.Task<string> BaseProcessRecordAsync(ConfigurationRequest request) 
		{
			string result = await base.ProcessRecordAsync(request);
			return result;
		}

		private async System.Threading.Tasks.Task RunInBackgroundAsync()
		{
			await this.AcceptConnectionsAsync();
		}

		/// <summary>
		/// Parses a comma-separated list of single ports, "a-b" spans and open "a-" spans up to
		/// 65535, and returns the next port after lastPort in list order. It wraps to the first
		/// entry's lower bound when none follows. For "100,200-202": lastPort 100 gives 200, 201
		/// gives 202, and 202 wraps to 100. Empty or unparsable entries are skipped. The result is
		/// -1 only when no entry yields a lower bound.
		/// </summary>
		public static int FindAvailablePort(string range, int lastPort)
		{
			string[] parts = StringUtil.V(range,",",true);
			int firstPort = -1;
			for (int index = 0;index < parts.Length;index ++)
			{
				if (parts[index].Length == 0)
				{
					continue;
				}
				if (parts[index].Trim().EndsWith("-",System.StringComparison.Ordinal))
				{
					parts[index] = parts[index] + "65535";
				}
				string[] bounds = StringUtil.V(parts[index],"-",true);
				try
				{
					int lower = 0;
					int upper = 0;

					if (bounds.Length > 0)
					{
						lower = Int32.Parse(bounds[0]);
						if (firstPort < 0)
							firstPort = lower;
						if (lower > lastPort)
						{
							return lower;
						}
					}
					if (bounds.Length > 1)
					{
						upper = Int32.Parse(bounds[1]);
						if (lastPort < upper)
						{
							return lastPort + 1;
						}
					}
					else if (lower == lastPort)
					{
						continue;
					}
				}
				catch (System.Exception)
				{
				}
			}
			return firstPort;
		}

	}

}
