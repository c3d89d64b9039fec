/*
 * Wraps a TCP socket for the buffered connection base class: it stores connection settings (hosts,
 * ports, IP version, buffer sizes, linger, keep-alive, debug, blocking), resolves host names on
 * background threads and connects on a worker thread. Setters store values under SyncRoot and push
 * them onto a live socket where they can; ApplySocketOptions replays the stored values once
 * OnConnected sees the socket connected. BeginConnect picks or creates the socket, optionally
 * through the HappyEyeballsConnector cache, and ConnectThread runs ConnectWorker, which binds,
 * connects and hands off to OnConnected. NotifyReceived issues asynchronous receives finished by
 * OnReceiveCompleted, and SendRaw writes, falling back to WaitForWritable helpers when the socket
 * would block. The current ConnectedSocket doubles as a token: workers and callbacks holding an
 * older socket return without acting.
 */
using System;
using System.Text;
using System.IO;
using System.Resources;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Globalization;
using SftpClient;
namespace SftpClient 
{
	/// <summary>
	///  TCP client socket that resolves hosts, applies socket options and connects.
	/// </summary>
	internal sealed class TcpSocketClient : BufferedSocketConnection 
	{
		/// <summary>
		/// Passed to Socket.Poll in SendRaw's blocking wait, so it is in microseconds; 1000 means
		/// each poll waits at most one millisecond.
		/// </summary>
		public int pollTimeout = 1000;
		/// <summary>
		/// When positive, SendRaw sleeps this many milliseconds through the owner between failed
		/// write polls; the default -1 makes it use the owner's deadline wait instead.
		/// </summary>
		public int yieldDelay = -1;
    	/// <summary>
    	/// A fresh object is created for each remote lookup, and ResolveRemoteHost acts only when
    	/// handed the token still stored here. A resolver thread started for an earlier host
    	/// therefore returns without touching remoteAddress once the token has been cleared or
    	/// replaced.
    	/// </summary>
    	private object remoteResolveToken = null;
		private IPAddress remoteAddress = null;
    	/// <summary>
    	/// Same token scheme for local-host lookups, checked in ResolveLocalHost.
    	/// </summary>
    	private object localResolveToken = null;
		private IPAddress localAddress = null;
    	/// <summary>
    	/// Non-null only while the IP version is HappyEyeballs; SetIPVersion replaces it with a new
    	/// instance, which drops any cached outcome.
    	/// </summary>
    	private HappyEyeballsConnector happyEyeballs = null;
		private string remoteHost = "";
		private int remotePort = 0;
    	/// <summary>
    	/// Chooses the wildcard bind address and the preferred family among resolved addresses; in
    	/// Auto mode a literal or resolved remote address overwrites it.
    	/// </summary>
    	private bool useIPv6 = false;
		/// <summary>
		/// Holds one of the IPVersion constants declared at the end of the class; 0 (IPv4) by
		/// default.
		/// </summary>
		private int ipVersion = 0;
    	private string localHost = "";
		private int localPort = 0;
		/// <summary>
		/// Initial sizes depend on the major version reported by OsVersionInfo: below 6 both
		/// buffers start at 64 KiB, otherwise receive starts at 1 MiB and send at 256 KiB.
		/// </summary>
		private int receiveBufferSize = (OsVersionInfo.GetMajorVersion() < 6)? 65536 : 1048576;
		private int sendBufferSize = (OsVersionInfo.GetMajorVersion() < 6)? 65536 : 262144;
		/// <summary>
		/// With lingerEnabled true and lingerTimeout 0 the socket gets linger off; a nonzero
		/// timeout lingers that many seconds; lingerEnabled false sets linger on with zero time,
		/// which under standard socket rules resets the connection on close.
		/// </summary>
		private bool lingerEnabled = true;
    	private int lingerTimeout = 0;
    	private bool debugEnabled = false;
    	private bool keepAlive = false;
    	/// <summary>
    	/// Keep-alive time and interval in milliseconds for the Windows keep-alive ioctl; 0 means
    	/// SetKeepAlive's defaults are used.
    	/// </summary>
    	private int keepAliveTime = 0;
    	private int keepAliveInterval = 0;
    	/// <summary>
    	/// True from the start of ConnectWorker until OnConnected; ClearPending uses it to skip
    	/// shutdown calls on a socket whose connect is still running.
    	/// </summary>
    	private bool connecting = false;
    	/// <summary>
    	/// When true, SendRaw uses the Send overload that reports errors through a SocketError
    	/// instead of throwing, and WouldBlock is handled by a thread-pool waiter.
    	/// </summary>
    	private bool useNonBlockingSend = false;
    	private SocketError lastSendError = SocketError.Success;
    	/// <summary>
    	/// Created once in the constructor and reused for every BeginReceive.
    	/// </summary>
    	private AsyncCallback receiveCallback = null;
    	#region class HappyEyeballsConnector
    	/// <summary>
    	/// Caches, per local/remote host-name pair, whether an address family has already been
    	/// settled and which addresses a successful IPv6 attempt used. BeginConnect consults it
    	/// before connecting and ConnectWorker updates it afterwards.
    	/// </summary>
    	private sealed class HappyEyeballsConnector 
		{
    		#region accessors
    		public bool IsFound() {return found;}
    		public void SetFound(bool value) {found = value;}
    		public bool UsesIPv6() {return usesIPv6;}
    		public void SetUsesIPv6(bool value) {usesIPv6 = value;}
    		public IPAddress GetLocalAddress() {return selectedLocalAddress;}
    		public IPAddress GetRemoteAddress() {return selectedRemoteAddress;}
    		#endregion
    		#region methods
    		/// <summary>
    		/// Does nothing when both names are unchanged, so a settled result survives reconnects
    		/// to the same pair. On any change the selected addresses are cleared and found is
    		/// recomputed only from whether the strings are IP literals; names are never resolved
    		/// here.
    		/// </summary>
    		public void UpdateAddresses(string local, string remote) 
    		{
    			if (!localHost.Equals(local) || !remoteHost.Equals(remote)) 
    			{
    				localHost = local;
    				remoteHost = remote;
    				selectedLocalAddress = null;
    				selectedRemoteAddress = null;
    				bool localEmpty = local.Length == 0;
    				bool localIsIPv4 = IsIPv4Address(local);
    				bool localIsIPv6 = IsIPv6Address(local);
    				bool remoteIsIPv4 = IsIPv4Address(remote);
    				bool remoteIsIPv6 = IsIPv6Address(remote);
    				// For example, an empty local name with an IPv6 literal as remote gives found
    				// true and usesIPv6 true; two host names fall through to the last branch, so
    				// BeginConnect will call TryConnect.
    				if (localEmpty && (remoteIsIPv4 || remoteIsIPv6))
    				{
    					found = true;
    					usesIPv6 = remoteIsIPv6;
    				}
    				else if ((!localEmpty) && (localIsIPv4 || localIsIPv6 || remoteIsIPv4 || remoteIsIPv6))
    				{
    					found = true;
    					usesIPv6 = remoteIsIPv6;
    				}
    				else
    				{
    					found = false;
    					usesIPv6 = true;
    				}
    			}
    		}// UpdateAddresses
    		public void Reset()
    		{
    			found = false;
    			usesIPv6 = false;
    			localHost = "";
    			remoteHost = "";
    		}
    		/// <summary>
    		/// Resolves both names with ResolveAddress(…, true), binds to the local address
    		/// (IPv6Any when no local name is set) and port, then connects synchronously on the
    		/// calling thread. On success it records the chosen addresses and marks the pair found;
    		/// any exception in resolving, binding or connecting yields null with usesIPv6 false.
    		/// </summary>
    		public Socket TryConnect(int localPort, int remotePort, bool reuseAddress) 
    		{
    			IPAddress local = IPAddress.IPv6Any;
    			IPAddress remote = null;
    			try 
    			{
    				if (!StringHelper.IsNullOrEmpty(localHost)) 
    					local = ThreadHelper.ResolveAddress(localHost, true);
    				remote = ThreadHelper.ResolveAddress(remoteHost, true);
    				Socket socket = new Socket(remote.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
    				// reuseAddress comes from base.IsSuspended() in BeginConnect, the same
    				// condition under which the non-cached path sets ReuseAddress.
    				if (reuseAddress)
    					socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, 1);
    				socket.Bind(new IPEndPoint(local, localPort));
    				socket.Connect(new IPEndPoint(remote, remotePort));
    				usesIPv6 = true;
    				found = true;
    				selectedLocalAddress = local;
    				selectedRemoteAddress = remote;
    				return socket;
    			}
    			catch (Exception) 
    			{
    				usesIPv6 = false;
    				return null;
    			}
    		}
			#endregion
			#region utilities
			/// <summary>
			/// Both helpers return false for an empty string before parsing, and a host name fails
			/// TryParse, so only literals of the matching family give true.
			/// </summary>
			private bool IsIPv6Address(string a) 
			{
				if (a.Length == 0) return false;
				IPAddress b = null;
				if (!IPAddress.TryParse(a, out b)) return false;
				return b.AddressFamily == AddressFamily.InterNetworkV6;
			}
			private bool IsIPv4Address(string a) 
			{
				if (a.Length == 0) return false;
				IPAddress b = null;
				if (!IPAddress.TryParse(a, out b)) return false;
				return b.AddressFamily == AddressFamily.InterNetwork;
			}// IsIPv4Address
			#endregion
			string localHost = "", remoteHost = "";
			bool found = false, usesIPv6 = false;
			public IPAddress selectedLocalAddress = null, selectedRemoteAddress = null;
		}
    	#endregion
		#region class SocketState 
		/// <summary>
		/// Carries the socket a waiter belongs to, so it can detect replacement, and a blocking
		/// flag that SendRaw clears when its own wait throws, switching the waiter to its
		/// non-blocking ending in WaitForWritable.
		/// </summary>
		private sealed class SocketState 
		{ 
			public SocketState(object a, bool b) 
			{
				Socket = a; this.blocking = b;
			}// SocketState  
			public object Socket = null; public bool blocking = false; 
		}
		#endregion
		#region class ThreadPoolWaitState
		/// <summary>
		/// Runs WaitForWritable on a thread-pool thread; used by SendRaw when the
		/// SocketError-returning send reports WouldBlock.
		/// </summary>
		private sealed class ThreadPoolWaitState 
		{ 
			public SocketState state; public TcpSocketClient owner; 
			internal void Execute(object a) 
			{ 
				owner.WaitForWritable(state); 
			} 
		}
        #endregion
		#region class ThreadWaitState
		/// <summary>
		/// Runs WaitForWritable on a dedicated background thread, so it does not keep the process
		/// alive; used when a throwing send fails with Winsock code 10035 (would block).
		/// </summary>
		private sealed class ThreadWaitState { 
		public SocketState state; public TcpSocketClient owner; 
		internal void Run() { 
		Thread.CurrentThread.IsBackground = true; 
		owner.WaitForWritable(state); } }
        #endregion
		/// <summary>Constructor.</summary>
		internal TcpSocketClient(ClientConnection2 owner, Socket socket, object state) : base(owner, socket, state) 
		{
			#region eventsignals
    		// Kept in a field so each receive issued by NotifyReceived reuses one delegate
    		// instance.
    		receiveCallback = new AsyncCallback(OnReceiveCompleted);
			#endregion
		}
		/// <summary>Releases the connection.</summary>
		public override void Release(bool a) 
		{
			base.Release(a);
		}
		#region properties
		#region InternalProps
        /// <summary>Returns the remote host address.</summary>
		public string GetRemoteHost() 
		{ 
			// While a socket with a remote endpoint exists, reports the endpoint's actual address
			// rather than the configured name; otherwise returns the stored string, which may be a
			// host name.
			lock (SyncRoot)
			{
            	if (ConnectedSocket != null && ConnectedSocket.RemoteEndPoint != null)
            	{
                	try
                	{
                    	return ((IPEndPoint)ConnectedSocket.RemoteEndPoint).Address.ToString();
                	}
                	catch (Exception e)
                	{
                    	throw new EngineException(e);           
                	}   
            	}
            	return remoteHost;
			}
		}
        /// <summary>Sets the remote host address.</summary>
		public void SetRemoteHost(string a) 
		{ 
			lock (SyncRoot)
			{
            	if (ConnectedSocket != null)
            	{
                	// The check is on ConnectedSocket existing, so the change is refused from
                	// socket creation onward, even before the connect completes.
                	throw new EngineException(101, "Cannot change the RemoteHost at this time. A connection is in progress.");
            	}

				// Null is stored as an empty string, and remoteAddress is cleared first, so an
				// empty host leaves no address and BeginConnect later rejects it with code 102.
				this.remoteHost = ((object)a == null)? "" : a;

            	remoteAddress = null;

				if (this.remoteHost.Length == 0)
				{

					return;
				}

            	// A literal is used as is without a lookup; in Auto mode its family decides
            	// useIPv6, and a local address of the other family is dropped so BeginConnect
            	// re-derives a matching wildcard.
            	if (IPAddress.TryParse(this.remoteHost, out remoteAddress))
				{
                	if (ipVersion == IPVersionAuto)
					{
						useIPv6 = (remoteAddress.AddressFamily == AddressFamily.InterNetworkV6);
						if (localAddress != null && !localAddress.AddressFamily.Equals(remoteAddress.AddressFamily))
							localAddress = null;
    				}

					return;
				}
				remoteAddress = null;

    			// Host names are resolved on a background thread holding a new token; the caller
    			// blocks until the resolver fills remoteAddress or records an error.
    			remoteResolveToken = new Object();
				try
				{
	    			this.Owner.BeginBlockingCall();
	    			this.Owner.LastError = null;
    				new Thread(new ThreadStart(this.ResolveRemoteHostThread)).Start();
					// Waits for the resolver's NotifyAll. Also stops when the resolver records an
					// error, because remoteAddress then stays null; an earlier error is cleared
					// first so it does not end the wait.
					while (remoteAddress == null && this.Owner.LastError == null)
						this.Owner.WaitUntilDeadline();
				}
				finally
				{
					// Clearing the token here means a resolver that has not yet run, for instance
					// when the wait ended by exception, returns without writing anything.
					remoteResolveToken = null;
    			}
        	}
		}
        /// <summary>Returns the local host address.</summary>
		public string GetLocalHost() 
		{ 
			lock (SyncRoot)
			{
	            if (ConnectedSocket != null && ConnectedSocket.LocalEndPoint != null)
	            {
	                try
	                {
	                    return ((IPEndPoint)ConnectedSocket.LocalEndPoint).Address.ToString();
	                }
	                catch (Exception e)
	                {
	                    throw new EngineException(e);           
	                }   
	            }            	
				// Without a configured name and before connecting, the machine's own host name is
				// reported.
				if (localHost.Length > 0)
	                return localHost;
	            return System.Net.Dns.GetHostName();
        	}
		}
        /// <summary>Sets the local host address.</summary>
		public void SetLocalHost(string a) 
		{ 
			lock (SyncRoot)
			{
            	if (ConnectedSocket != null)
            	{
                	string aa = "Cannot change the LocalHost at this time. A connection is in progress.";
                    throw new EngineException(1119, aa);
            	}

				if (a == null)
					a = "";

				localHost = a;

            	localAddress = null;

				if (localHost.Length == 0)
					return;

            	// A literal local address is taken directly; unlike the remote setter, it does not
            	// change useIPv6.
            	if (IPAddress.TryParse(localHost, out localAddress))
					return;

    			// Host names go through ResolveLocalHostThread, which prefers an address of the
    			// family chosen by useIPv6 at lookup time.
    			localResolveToken = new Object();
				try
				{
	    			this.Owner.BeginBlockingCall();
    				new Thread(new ThreadStart(this.ResolveLocalHostThread)).Start();
					while (localAddress == null && this.Owner.LastError == null)
						this.Owner.WaitUntilDeadline();
				}
				finally
				{
					localResolveToken = null;
    			}
        	}
		}	
    	/// <summary>Returns The port used on the local host.</summary>
		public int GetLocalPort() 
		{ 
			lock (SyncRoot)
			{
 	           // Once a socket is bound this reports the actual port, for example one picked from
 	           // ConnectWorker's port range when localPort was 0.
 	           if (ConnectedSocket != null && ConnectedSocket.LocalEndPoint != null)
            	{
                	try
                	{
                    	return ((IPEndPoint)ConnectedSocket.LocalEndPoint).Port;
                	}
                	catch (Exception e)
                	{
                    	throw new EngineException(e);           
                	}   
            	}
            	return localPort;
        	}
		}

		public void SetRemotePort(int port)		
		{ 
			lock (SyncRoot)
			{
            	if (ConnectedSocket == null)
            	{
                	remotePort = port;
            	}
            	else
            	{
                	string message = "Cannot change the RemotePort at this time. A connection is in progress.";
                	throw new EngineException(100, message);			
				}   
			}
		}

		public void SetLocalPort(int port)		
		{ 
			lock (SyncRoot)
			{
            	if (ConnectedSocket != null)
            	{
                	string message = "Cannot change the LocalPort at this time. A connection is in progress.";
 	               throw new EngineException(106, message);    
            	}
            	localPort = port;
			}
		}

        /// <summary>Sets connect to IPv6 or IPv4.</summary>
        public void SetUseIPv6(bool a) 
        { 
            // Pins the family explicitly: ipVersion becomes IPv6 or IPv4, so later literals and
            // lookups no longer change useIPv6.
            useIPv6 = a;
            ipVersion = a? IPVersionIPv6 : IPVersionIPv4;
		}
        /// <summary>Whether the Tcp connection will use IP version IPv6 or IPv4.</summary>
        public bool GetUseIPv6() 
        { 
            return useIPv6;
		}
        /// <summary>Sets connect to IPvAuto, IPv4, IPv6 or HappyEyeballs.</summary>
        public void SetIPVersion(int a) 
        { 
            // Only the four IPVersion constants are accepted. Auto starts with useIPv6 true until
            // a remote literal or lookup decides; HappyEyeballs starts false and gets a fresh
            // connector.
            if (a != IPVersionAuto && a != IPVersionIPv4 && a != IPVersionIPv6 && a != IPVersionHappyEyeballs)
            	throw new Exception("Invalid IPVersion value.");
            ipVersion = a;
            useIPv6 = (a == IPVersionIPv6 || a == IPVersionAuto);
            happyEyeballs = (ipVersion == IPVersionHappyEyeballs)? new HappyEyeballsConnector() : null;
		}
        /// <summary>Whether the Tcp connection will use IP version IPvAuto, IPv4, IPv6 or HappyEyeballs.</summary>
        public int GetIPVersion() 
        { 
            return ipVersion;
		}

		public int GetBufferSize() 
		{ 
			lock (SyncRoot)
			{		
            	// Reports the length of the in-process ReceiveBuffer, not the OS receive-buffer
            	// option.
            	return ReceiveBuffer.Length;    
			}
		}
		
		/// <summary>
		/// Reallocates both the receive ring and the sink buffer to the new size, so it is refused
		/// on a connected socket; an unconnected socket still gets the OS option set.
		/// </summary>
		public void ResizeReceiveBuffer(int a) 
		{ 
			lock (SyncRoot)
			{		
 	           if (ConnectedSocket != null && ConnectedSocket.Connected)
	            	throw new EngineException(0, "Cannot change the RecvBufferSize at this time. A connection is in progress.");
	            if (ConnectedSocket != null)
	            	ConnectedSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer, a);
	            receiveBufferSize = a;
	            ReceiveBuffer = new byte [a];
            	SinkBuffer = new byte[a];
			}
		}

		public void SetReceiveBufferSize(int a) 
		{ 
			lock (SyncRoot)
			{
	            if (ConnectedSocket != null && ConnectedSocket.Connected)
    	        {
        	        try
            	    {
						// Sizes of 2048 or less are stored but never applied to the socket, here
						// or in ApplySocketOptions; failures are ignored and the stored value is
						// kept.
						if (a > 2048) ConnectedSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer, a);
	                }
    	            catch
        	        {
	                }
				}
				receiveBufferSize = a;
			}
		}
		
		public int GetReceiveBufferSize() 
		{ 
			lock (SyncRoot)
			{		
            	return receiveBufferSize;    
			}
		}

		public void SetSendBufferSize(int a) 
		{ 
			lock (SyncRoot)
			{
	            if (ConnectedSocket != null && ConnectedSocket.Connected)
    	        {
        	        try
            	    {
						if (a > 2048) ConnectedSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.SendBuffer, a);
	                }
    	            catch
        	        {
	                }
				}
				sendBufferSize = a;
			}
		}
		
		public int GetSendBufferSize() 
		{ 
			lock (SyncRoot)
			{		
            	return sendBufferSize;    
			}
		}

		/// <summary>
		/// On a connected socket the linger mapping described at the linger fields is applied right
		/// away, ignoring errors; otherwise it is only stored and applied by ApplySocketOptions.
		/// </summary>
		public void SetLingerEnabled(bool a) 
		{ 
			lock (SyncRoot)
			{
            	if (ConnectedSocket != null && ConnectedSocket.Connected)
            	{
                	try
                	{
                    	LingerOption v = null;

						if (a)
						{
							if (lingerTimeout == 0)
							{
								v = new LingerOption(false, 0);
							}
							else
							{
								v = new LingerOption(true, lingerTimeout);
							}
						}
						else
						{
							v = new LingerOption(true, 0);
						}

						ConnectedSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Linger, v);
                	}
                	catch
                	{
                	}
            	}
            
				this.lingerEnabled = a;
			}
		}
		
		public bool GetLingerEnabled() 
		{ 
			lock (SyncRoot)
			{		
            	return this.lingerEnabled;			
			}
		}

		public void SetLingerTimeout(int a) 
		{ 
			// Reapplies the current enabled state so the new timeout also reaches a live socket.
			lingerTimeout = a;
			this.SetLingerEnabled(this.lingerEnabled);
		}

		public int GetLingerTimeout() 
		{ 
			lock (SyncRoot)
			{		
            	return lingerTimeout;    
			}
		}

		/// <summary>
		/// Only a connected socket is changed; otherwise the flag is stored for ApplySocketOptions,
		/// which calls this method again after connecting.
		/// </summary>
		public void SetKeepAlive(bool a) 
		{ 
			lock (SyncRoot)
			{
	            if (ConnectedSocket != null && ConnectedSocket.Connected)
    	        {
        	        try
            	    {
						// On Windows, enabling with a custom time or interval uses the keep-alive
						// ioctl; all other cases, including disabling, use the plain KeepAlive
						// option and leave the OS timing.
						if (ICharsetProvider.IsWindows() && a &&	(keepAliveTime > 0 || keepAliveInterval > 0))
						{
							// ioctl
							byte[] bf = new byte[12];
							BitConverter.GetBytes((uint)(a?1:0)).CopyTo(bf, 0);
							BitConverter.GetBytes((uint)((keepAliveTime > 0)?keepAliveTime : 7200000)).CopyTo(bf, 4);
							BitConverter.GetBytes((uint)((keepAliveInterval > 0)?keepAliveInterval : 1000)).CopyTo(bf, 8);
							ConnectedSocket.IOControl(IOControlCode.KeepAliveValues, bf, null);
						}
						else
						{
							// setsockopt
							ConnectedSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive, a?1 : 0);
						}
					}
    	            catch
        	        {
	                }
				}
				
				this.keepAlive = a;
			}
		}
		
		public bool GetKeepAlive() 
		{ 
			lock (SyncRoot)
			{		
            	return this.keepAlive;				
			}
		}

		public void SetKeepAliveTime(int a) 
		{ 
			lock (SyncRoot)
			{
				this.keepAliveTime = a;
				// Setting a positive time turns keep-alive on. Setting 0 keeps it on only if the
				// interval is positive or it was already enabled: with keepAlive false and
				// interval 0, SetKeepAliveTime(0) calls SetKeepAlive(false).
				this.SetKeepAlive(((a > 0 || this.keepAliveInterval > 0) || this.keepAlive)? true : false);
			}
		}

		public int GetKeepAliveTime() 
		{ 
			lock (SyncRoot)
			{		
            	return keepAliveTime;    
			}
		}
		
		public void SetKeepAliveInterval(int a) 
		{ 
			lock (SyncRoot)
			{
            	this.keepAliveInterval = a;
            	// Same rule as SetKeepAliveTime, with the roles of time and interval swapped.
            	this.SetKeepAlive((keepAliveTime > 0 || a > 0) || this.keepAlive);
			}
		}
		
		public int GetKeepAliveInterval() 
		{ 
			lock (SyncRoot)
			{		
            	return this.keepAliveInterval;    
			}
		}
		
		public void SetDebugEnabled(bool a) 
		{ 
			lock (SyncRoot)
			{
				if ((ConnectedSocket != null) && ConnectedSocket.Connected)
				{
					try
					{
						ConnectedSocket.SetSocketOption(SocketOptionLevel.Tcp, SocketOptionName.Debug, a);
					}
					catch
					{
					}
				}
			    debugEnabled = a;
			}
		}

		public bool GetDebugEnabled() 
		{ 
			lock (SyncRoot)
			{		
            	return debugEnabled;				
			}
		}

		/// <summary>
		/// Changes a live socket only once the base reports the connection established;
		/// BlockOnWrite is always stored and ApplySocketOptions copies it to the next socket.
		/// </summary>
		public void SetBlocking2(bool a) 
		{ 
			lock (SyncRoot)
			{
				if (base.IsEstablished())
				{
					this.ConnectedSocket.Blocking = a;			
				}
            	BlockOnWrite = a;
			}
		}

		/// <summary>
		/// Reports the socket's own mode while one exists, else the stored preference.
		/// </summary>
		public bool GetBlocking() 
		{ 
			lock (SyncRoot)
			{		
 	           if (ConnectedSocket != null)
	            {
	            	return (ConnectedSocket.Blocking);
	            }

    	        return (BlockOnWrite);
			}
		}

		public bool HasPendingData() 
		{ 
			return (base.HasData());
		}
		#endregion
		#endregion
		#region AbstractMethods
		/// <summary>Sets up the socket to start an asynchronous read.</summary>
		public override void NotifyReceived() 
		{
			// HasReceived false means a receive is already outstanding, so this returns until
			// something sets it again.
			if (!HasReceived)
			{
				return;
			}

			// Only starts a read when the ring buffer has room; when it is full nothing is issued
			// and HasReceived stays true.
			int count = base.GetFreeSpace();

			if (count > 0)
			{
				HasReceived = false;
				byte[] buffer = ReceiveBuffer;
				int offset = WriteIndex;

				// With a sink attached, data it already holds is copied straight into the ring at
				// WriteIndex, recorded through the owner and processed, with no socket read;
				// otherwise the socket reads into SinkBuffer from offset 0 instead of the ring.
				if (Sink != null)
				{
					if (Sink.HasPendingData())
					{
						int read = Sink.ReadPendingData(buffer, offset, count);
						Owner.RecordScriptCommand(1, buffer, offset, read);
						WriteIndex = WrapIndex(WriteIndex, read);
						HasReceived = true;
						base.ProcessReceive();
						return;

					}

					buffer = SinkBuffer;
					offset = 0;
					count = SinkBuffer.Length;
				}

				try
				{
					// The socket itself is the async state, so OnReceiveCompleted can discard
					// completions from a socket that has since been replaced.
					ConnectedSocket.BeginReceive(buffer, offset, count, SocketFlags.None, receiveCallback, ConnectedSocket);
				}
				catch (Exception ex) 
				{
					// If data is still buffered and a stop is pending, only StopRequested is set
					// so that data can still be consumed; otherwise the connection is changed at
					// once. Errors from that handling are swallowed.
					this.ReportFailure(new EngineException(ex));

					try
					{
						if (PendingStop && this.HasPendingData())
						{
							StopRequested = true;
						}
						else
						{
							this.ChangeConnection(false, false);
						}
					}
					catch
					{
					}
				}
			}
		}
			
		/// <summary>Writes to the Socket.</summary>
		public override void SendRaw(byte[] data, int offset, int length, int mode, bool block)
		{
			// Loops until all bytes are written, or after one send when block is false. SavedCount
			// accumulates the bytes written by this call.
			SavedCount = 0;
			try 
			{
				// While CloseRequested is set, ClearPending on another thread waits for this send
				// to finish before shutting down the send side; ReaderThread lets ClearPending
				// skip that wait when called from this same thread.
				this.CloseRequested = true;
				ReaderThread = ThreadHelper.CurrentThread();
				Socket socket = ConnectedSocket;
				while (length > 0)
				{
					lock (SyncRoot)
					{
						// In blocking mode, polls for writability until the socket is writable, an
						// error is pending, or the socket is replaced or cleared.
						while (PendingError == null & block && ConnectedSocket != null && socket == ConnectedSocket)
						{
							if (ConnectedSocket.Poll(pollTimeout, SelectMode.SelectWrite))
								break;
							if(yieldDelay > 0) Owner.WaitMilliseconds(yieldDelay);
							else this.Owner.WaitUntilDeadline();
						}

						if (PendingError != null)
						{
							throw PendingError;
						}

						// The socket is compared with the one captured at entry, so a reconnect
						// during the call fails it with code 1117 instead of writing to the new
						// connection.
						ThrottleReceive();
						if (socket != ConnectedSocket || ConnectedSocket == null)
							throw new EngineException(1117, "Action impossible while not connected.");
					}
					try
					{
						int sent = 0;

						if (useNonBlockingSend)
						{
							lastSendError = SocketError.Success;
							sent = ConnectedSocket.Send(data, offset, length, SocketFlags.None, out lastSendError);
							// Any SocketError other than WouldBlock disconnects a still-connected
							// socket, reports it and is thrown with the error value as code.
							if (lastSendError != SocketError.Success)
							{
								if (!(lastSendError == SocketError.WouldBlock))
								{
									EngineException error = new EngineException((int)lastSendError, "Send error");
									lock (SyncRoot)
									{
										this.CloseRequested = false;
										
										if (ConnectedSocket != null && ConnectedSocket.Connected)
										{
											this.ClearPending();
											ReportDisconnect(error);
										}
									}
									throw error;
								}
								// On WouldBlock a thread-pool waiter polls for writability.
								// Non-blocking callers are notified and return; blocking callers
								// wait for WriteReady, then continue to retry the same unsent
								// range.
								lock(SyncRoot)
								{
									ThreadPoolWaitState waitState = new ThreadPoolWaitState();
									waitState.owner = this;
									waitState.state = new SocketState(ConnectedSocket, block);
									ThreadPool.QueueUserWorkItem(new WaitCallback(waitState.Execute), null);
									if (!block)
									{
										NotifyWouldBlock();
										return;
									}
									while (!WriteReady)
									{
										try
										{
											this.Owner.WaitMilliseconds(10);
										}
										catch (Exception ex)
										{
											// Clearing blocking tells the still-running waiter
											// that nobody is waiting on it any more.
											waitState.state.blocking = false;
											throw ex;
										}
									}
									WriteReady = false;
								}
								continue;
							}
						}
						else
						{
							sent = ConnectedSocket.Send(data, offset, length, SocketFlags.None);	
						}

						this.Owner.RefreshTimers(sent);
						

						// For mode 1 nothing is passed to WriteBlock; other modes pass the bytes
						// written.
						if (mode != 1)
						{
							
							byte[] written;
							// When sent equals data.Length the whole array was written from offset
							// 0, so the array itself is passed; otherwise a copy of the sent slice
							// from offset is made. For 100 bytes at offset 0 with 60 sent, bytes
							// 0–59 are copied.
							if (sent < data.Length)
							{
								written = StringHelper.CopyRange(data, offset, sent);
							}
							else
							{
								written = data;
							}
							this.WriteBlock(sent, written);

						}

						SavedCount += sent;
						offset += sent;
						length -= sent;

						lock (SyncRoot)
						{
							// Records the send time and adds the bytes to BytesInWindow for the
							// ThrottleReceive check on the next iteration.
							LastResetTick = StreamUtil.CurrentUnixMilliseconds();
							BytesInWindow += sent;
						}

						if (!block) break;
					}
					catch(Exception e)
					{
						// Only Winsock code 10035 (would block) is tolerated; every other failure
						// disconnects a still-connected socket, reports it and is rethrown as an
						// EngineException.
						if (!(e is SocketException && (EngineException.GetErrorCode(e) == 10035)))
						{
							EngineException error = new EngineException(e);
							lock (SyncRoot)
							{
								this.CloseRequested = false;
								if (ConnectedSocket != null && ConnectedSocket.Connected)
								{
									this.ClearPending();
									ReportDisconnect(error);
								}
							}
							throw error;
						}
						lock (SyncRoot)
						{
							// Same wait as the WouldBlock branch but on a dedicated thread; a
							// non-blocking caller gets code 135 instead of a normal return.
							ThreadWaitState waitState = new ThreadWaitState();
							waitState.owner = this;
							waitState.state = new SocketState(ConnectedSocket, block);
							new Thread(new ThreadStart(waitState.Run)).Start();
							if (!block)
							{
								NotifyWouldBlock();
								throw new EngineException(135, "Operation would block.");
							}
							while (!WriteReady)
							{
								try
								{
									this.Owner.WaitUntilDeadline();
								}
								catch (Exception ex)
								{
									waitState.state.blocking = false;
									throw ex;
								}
							}
							WriteReady = false;
						}
					}
				}
				// Set after the loop so a later blocking send is not held up by a WriteReady
				// consumed inside the loop.
				WriteReady = true;
			}
			finally
			{
				// Runs on every exit, including exceptions and the early non-blocking return, so
				// ClearPending never waits on a send that has ended.
				this.CloseRequested = false;
				this.ReaderThread = null;
			}
		}
		/// <summary>Creates the socket and starts connecting.</summary>
		protected override void BeginConnect() 
		{
			// Clears the owner's last error and resets the ring indices and connection state
			// before any socket is chosen.
			Owner.LastError = null;
			WriteIndex = ScanIndex = ReadIndex = 0;
			ConnectionState = 0;

			// remoteAddress is null when the remote host is empty or its lookup failed; the
			// message names the firewall host when the owner uses a firewall.
			if (remoteAddress == null)
			{
				if (Owner.UsesFirewall())
					throw new EngineException(102, "The FirewallHost address is invalid.");
				throw new EngineException(102, "The RemoteHost address is invalid.");
			}

			// Without a local address the wildcard of the current family is used; a wildcard of
			// the wrong family is then swapped so bind and connect use matching families.
			if (localAddress == null)
				localAddress = this.useIPv6? IPAddress.IPv6Any : IPAddress.Any;
			
			if (localAddress == IPAddress.IPv6Any && !this.useIPv6)
				localAddress = IPAddress.Any;
			else if (localAddress == IPAddress.Any && this.useIPv6)
				localAddress = IPAddress.IPv6Any;
			// A socket supplied at construction is adopted as is, skipping address selection and
			// socket creation.
			if (this.ClientSocket != null)
			{
				ConnectedSocket = this.ClientSocket;
				this.ClientSocket = null;
			}
			else
			{
				if (GetIPVersion() == IPVersionHappyEyeballs)
				{
					Owner.LogEvent(3, "HappyEyeballs: Local Address: " + localHost + ", Remote Address: " + remoteHost, "Info");
					this.happyEyeballs.UpdateAddresses(localHost, remoteHost);
					// A settled result reuses the addresses TryConnect picked, if any, and
					// otherwise connects normally with the addresses already resolved.
					if (this.happyEyeballs.IsFound())
					{
						if (this.happyEyeballs.GetRemoteAddress() != null)
						{
							remoteAddress = this.happyEyeballs.GetRemoteAddress();
							localAddress = this.happyEyeballs.GetLocalAddress();
						}
						Owner.LogEvent(3, "HappyEyeballs: Connect to remote host with " + (this.happyEyeballs.UsesIPv6()? "IPv6" : "IPv4"), "Info");
					}
					else
					{
						// Unsettled pairs first try a synchronous IPv6 connect; on failure both
						// names are re-resolved with ResolveAddress(…, false), and a failure there
						// leaves the earlier addresses.
						ConnectedSocket = this.happyEyeballs.TryConnect(localPort, remotePort, base.IsSuspended());
						if (ConnectedSocket == null)
						{
							Owner.LogEvent(3, "HappyEyeballs: Failed to connected to remote host with IPv6", "Info");
							try 
							{
								IPAddress local = (StringHelper.IsNullOrEmpty(localHost))? IPAddress.Any : ThreadHelper.ResolveAddress(localHost, false);
								IPAddress remote = ThreadHelper.ResolveAddress(remoteHost, false);
								remoteAddress = remote; localAddress = local;
							} 
							catch (Exception) {}
						} 
						else
						{
							Owner.LogEvent(3, "HappyEyeballs: Connected to remote host with IPv6 successfully", "Info");
						}
					}
				}
				// A socket is created from the remote family unless TryConnect already returned a
				// connected one.
				if (ConnectedSocket == null || !(ConnectedSocket.Connected))
				{
					ConnectedSocket = new System.Net.Sockets.Socket(this.remoteAddress.AddressFamily, System.Net.Sockets.SocketType.Stream, System.Net.Sockets.ProtocolType.Tcp);
				}

				if (base.IsSuspended())
				{
					ConnectedSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, 1);
				}
			}
			// An unconnected socket is connected on a background thread; an already connected one
			// goes straight to OnConnected on this thread.
			if (!ConnectedSocket.Connected)
			{
            	Thread thr = new Thread(new ThreadStart(this.ConnectThread));
            	thr.Start();
			}
			else
				this.OnConnected(ConnectedSocket);
		}
		/// <summary>Worker thread for BeginConnect.</summary>
		private void ConnectWorker(object a) 
		{
			// The socket handed in by ConnectThread must still be current, otherwise a later
			// connect or close has replaced it and this worker returns.
			lock (SyncRoot)
			{
				if (a != ConnectedSocket) return;
				connecting = true;
			}
            try
            {
				if (!ConnectedSocket.Connected)
				{											
    				// With no fixed local port and IsInitialized true, binds to the first free
    				// port in 512–999, starting from a point derived from the clock: at 1234 ms
    				// past a multiple of 300 it starts at 546. Exhausting the range sets error
    				// 5001.
    				if (localPort == 0 && base.IsInitialized())
    				{
    					bool success = false;
    					int port = 512 + (int)(StreamUtil.CurrentUnixMilliseconds() % 300);
    					while (!success && port < 1000)
    					{
    						try
    						{
	    						ConnectedSocket.Bind(new IPEndPoint(localAddress, port));
	    						success = true;
    						}
    						catch (SocketException)
	    					{
	    						// Could not bind to port. Try the next one.
	    						Owner.RefreshTimers(0);
	    					}
	    					port++;
    					}
    					if (!success)
    					{
    						PendingError = new EngineException(5001, "All addresses are in use at this moment.");
    					}
    				}
    				else
    				{
    					try
    					{
							ConnectedSocket.Bind(new IPEndPoint(localAddress, localPort));
    					}
    					catch (Exception e)
    					{
    						// On Unix a failed bind with port 0 is not an error here; the connect
    						// that follows still proceeds.
    						if (!ICharsetProvider.IsUnixPlatform() || localPort != 0)
						{
    						if (localPort == 0)
    						{
    							PendingError = new EngineException(e, 5001, string.Format("Could not bind to LocalAddress ({0}). Error: {1}", localAddress, e.Message));
    						}
    						else
    						{
    							PendingError = new EngineException(e, 5001, string.Format("Could not bind to LocalAddress or LocalPort ({0}:{1}). Error: {2}", localAddress, localPort, e.Message));
    						}
						}
    					}
    				}
    				// Connect runs only when no bind error was recorded; a failure is stored as
    				// code 700 for OnConnected to report.
    				if (PendingError == null)
    				{
						try
						{
							ConnectedSocket.Connect(new IPEndPoint(remoteAddress, remotePort));
    					}
    					catch (Exception e)
    					{
    						PendingError = new EngineException(e, 700, "Connection failed: " + e.Message);
    					}
					}
				}
				this.UserBuffer = Owner.RetainReceiveBuffer? new byte[ReceiveBuffer.Length] : null;
				// OnConnected is called whether or not the connect succeeded; it checks Connected
				// and routes failures to FailWith. Exceptions are swallowed so the worker always
				// reaches the HappyEyeballs bookkeeping.
				this.OnConnected(ConnectedSocket);
			}
			catch
			{

			}
			// Success marks the pair found with the family actually used, so the next BeginConnect
			// for the same names skips TryConnect; failure resets the cache so the next attempt
			// starts over.
			if (GetIPVersion() == IPVersionHappyEyeballs)
			{
				if (PendingError == null)
				{
					happyEyeballs.SetFound(true);
					happyEyeballs.SetUsesIPv6(remoteAddress.AddressFamily == AddressFamily.InterNetworkV6);
					Owner.LogEvent(3, "HappyEyeballs: Connected to remote host with " + (happyEyeballs.UsesIPv6()? "IPv6" : "IPv4") + " successfully", "Info");
				}
				else
				{
					Owner.LogEvent(3, "Failed to connect to the remote host", "Info");
					happyEyeballs.Reset();
				}
			}
		}// ConnectWorker
		/// <summary>Sets the options on the socket.</summary>
		private void ApplySocketOptions() 
		{
            // Applies every stored setting to the freshly connected socket. When an option cannot
            // be set, its stored value is replaced by what the socket reports where it can be
            // read, so the getters reflect the real socket state.
            ConnectedSocket.Blocking = BlockOnWrite;

			try
			{
				ConnectedSocket.SetSocketOption(SocketOptionLevel.Tcp, SocketOptionName.Debug, (debugEnabled)? 1 : 0);
			}
			catch
			{
				try
				{
					debugEnabled = ((int)ConnectedSocket.GetSocketOption(SocketOptionLevel.Tcp, SocketOptionName.Debug) == 1);
				}
				catch
				{
				}
			}

			try
			{
				this.SetKeepAlive(this.keepAlive);
			}
			catch
			{
				try
				{
					keepAlive = ((int)ConnectedSocket.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive) == 1);
				}
				catch
				{
				}
			}

			try
			{
				if (receiveBufferSize > 2048) 
					ConnectedSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer, receiveBufferSize);	
			}
			catch
			{
				try
				{
					receiveBufferSize = (int)ConnectedSocket.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer);
				}
				catch
				{
				}
			}

			try
			{	
				if (sendBufferSize > 2048) 
					ConnectedSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.SendBuffer, sendBufferSize);
			}
			catch
			{
				try
				{
					sendBufferSize = (int)ConnectedSocket.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.SendBuffer);
				}
				catch
				{
				}
			}

			// Same linger mapping as SetLingerEnabled; failure here is ignored and lingerEnabled
			// keeps its stored value.
			LingerOption opt = null;
			
			try
			{

				if (this.lingerEnabled)
				{
					if (lingerTimeout == 0)
					{
						opt = new LingerOption(false, 0);
					}
					else
					{
						opt = new LingerOption(true, lingerTimeout);
					}
				}
				else
				{
					opt = new LingerOption(true, 0);
				}
				ConnectedSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Linger, opt);			
            }
			catch
			{
			}
		}// ApplySocketOptions
		/// <summary>Closes the socket.</summary> 
		protected override void ClearPending() 
		{
			// Stops further receives, then shuts down receive, waits for any in-flight SendRaw,
			// shuts down send and closes. The socket and ring indices are reset even when these
			// steps fail; failures are reported through ReportFailure.
			HasReceived = ProcessingEnabled = false;
			if (ConnectedSocket != null)
			{		
				// A socket still in its connect is closed without shutdown calls.
				if (!connecting || ConnectedSocket.Connected)
				{
		            try
					{
						ConnectedSocket.Shutdown(System.Net.Sockets.SocketShutdown.Receive);
					}
					catch(Exception x)
					{
						this.ReportFailure(new EngineException(x));
					}
					// Waits while a send is in progress and the state is neither 0 nor 2, but
					// never when called from the sending thread, which would wait on itself.
					while (CloseRequested && ConnectionState != 0 && ConnectionState != 2)
					{
						if ((object)this.ReaderThread == (object)ThreadHelper.CurrentThread())
							break;
						Owner.WaitUntilDeadline();
					}		
		            try
					{
						ConnectedSocket.Shutdown(System.Net.Sockets.SocketShutdown.Send);
					}
					catch(Exception x)
					{
						this.ReportFailure(new EngineException(x));
					}
				}
	            try
				{
					ConnectedSocket.Close();
				}
				catch(Exception x)
				{
					this.ReportFailure(new EngineException(x));
				}   
				ConnectedSocket = null;
			}	
			WriteIndex = ScanIndex = ReadIndex = 0;
			ConnectionState = 0;	
		}

		/// <summary>
		/// Runs under SyncRoot and stops early if the token is stale. Takes the first address, then
		/// the first of the family chosen by useIPv6; an empty AddressList throws and is recorded
		/// as the owner's LastError. Either way the token is cleared and waiters are notified.
		/// </summary>
		private void ResolveLocalHost(object a) 
		{
			lock(SyncRoot)
			{
				if (a != localResolveToken)
					return;
				try
				{
					IPHostEntry fb = Dns.GetHostEntry(localHost);			
					localAddress = fb.AddressList[0];
					for (int i = 0; i < fb.AddressList.Length; i++)
					{
						if (fb.AddressList[i].AddressFamily == (useIPv6? AddressFamily.InterNetworkV6 : AddressFamily.InterNetwork))
						{
							localAddress = fb.AddressList[i];
							break;
						}
					}
				}					
				catch (Exception e)
				{
					Owner.LastError = new EngineException(e);
				}
				localResolveToken = null;
				ThreadHelper.NotifyAll(SyncRoot);
			}
		}

		/// <summary>
		/// Same lookup as ResolveLocalHost for the remote name. In Auto mode the chosen address
		/// then decides useIPv6 and drops a mismatched local address.
		/// </summary>
		private void ResolveRemoteHost(object a) 
		{
			lock(SyncRoot)
			{
				if (a != remoteResolveToken)
					return;
				try
				{
					IPHostEntry fb = Dns.GetHostEntry(remoteHost);			
					remoteAddress = fb.AddressList[0];
					for (int i = 0; i < fb.AddressList.Length; i++)
					{
						if (fb.AddressList[i].AddressFamily == (useIPv6? AddressFamily.InterNetworkV6 : AddressFamily.InterNetwork))
						{
							remoteAddress = fb.AddressList[i];
							break;
						}
					}
					if (ipVersion == IPVersionAuto)
					{
						useIPv6 = (remoteAddress.AddressFamily == AddressFamily.InterNetworkV6);
						if (localAddress != null && !localAddress.AddressFamily.Equals(remoteAddress.AddressFamily))
							localAddress = null;
					}
				}					
				catch (Exception e)
				{
					Owner.LastError = new EngineException(e);
				}
				ThreadHelper.NotifyAll(SyncRoot);
			}
		}

		/// <summary>
		/// Completion callback for BeginReceive, run under SyncRoot.
		/// </summary>
		private void OnReceiveCompleted(IAsyncResult a) 
		{
			lock (SyncRoot)
			{
				try
				{
					// Applies the owner's culture settings to the callback thread; failures, such
					// as an unknown culture name, are ignored.
					if (!StringHelper.IsNullOrEmpty(this.Owner.GetThreadUICulture()))
					{
						Thread.CurrentThread.CurrentUICulture = new CultureInfo(this.Owner.GetThreadUICulture());
					}
					if (!StringHelper.IsNullOrEmpty(this.Owner.GetThreadCulture()))
					{
						Thread.CurrentThread.CurrentCulture = new CultureInfo(this.Owner.GetThreadCulture());
					}
				}
				catch
				{
				}
				
				// A completion for a socket that is no longer current is dropped without calling
				// EndReceive.
				if (a.AsyncState != ConnectedSocket)
					return;
					
				int l = 0;
				
				try
				{
					l = ConnectedSocket.EndReceive(a);
				}
				catch (Exception ex)
				{
					if (base.GetAutoReceive())
					{
						if (ex is SocketException)
						{
							int code = EngineException.GetErrorCode(ex);

							// With auto-receive on and no close requested, Winsock codes 995 and
							// 10052–10054 (abort and reset) are not stored as errors; the count
							// stays 0 and is passed on as end of data.
							if ((code == 995 || (code >= 10052 && code <= 10054)) && !CloseRequested)
							{
								ex = null;
							}
						}
					}
					if (ex != null)
						PendingError = new EngineException(ex);
				}
            	// Called for every completion on the current socket, including failures, with 0
            	// bytes in that case.
            	this.OnBytesReceived(l);
			}			
		}

		/// <summary>
		/// Polls until WriteReady is set by this loop or by another thread, giving up if the socket
		/// is cleared or replaced; poll exceptions are ignored and retried. The SendRaw-side mode
		/// polls 100 µs, the other polls 1000 µs and then waits 10 ms on SyncRoot.
		/// </summary>
		private void WaitForWritable(object a) 
		{
			SocketState state = (SocketState)a;
			object socket = state.Socket;
			lock (SyncRoot)
			{
				while (!WriteReady)
				{
					if (ConnectedSocket == null || socket != ConnectedSocket)
						return;
					try
					{
						if (this.useNonBlockingSend)
						{
							WriteReady = ConnectedSocket.Poll(100, SelectMode.SelectWrite);
						}
						else
						{
							WriteReady = ConnectedSocket.Poll(1000, SelectMode.SelectWrite);
							ThreadHelper.Wait(SyncRoot, 10);
							if (!state.blocking) Owner.WaitMilliseconds(1);
						}
	            	}
    	        	catch (Exception)
        	    	{
        	    	}
				}
				// Setting WriteReady and notifying wakes the SendRaw caller waiting on it; a
				// waiter whose caller has stopped waiting calls NotifyDisconnected instead.
				if (socket != ConnectedSocket)
					return;
				WriteReady = true;
				if (!state.blocking)
					NotifyDisconnected();
				ThreadHelper.NotifyAll(SyncRoot);
			}
		}

		/// <summary>
		/// Runs under SyncRoot with all exceptions swallowed, reached from ConnectWorker or
		/// directly from BeginConnect.
		/// </summary>
		private void OnConnected(object a) 
		{
			try
			{
				lock (SyncRoot)
				{
					connecting = false;
					if (ConnectedSocket != null && ConnectedSocket.Connected)
					{
						this.ApplySocketOptions();
						// On a connected socket the stored options are applied, state becomes 1
						// and both send and receive are enabled before base.Shutdown runs.
						ConnectionState = 1;
						WriteReady = HasReceived = true;
						try
						{
							base.Shutdown();
						}
						catch (EngineException ex)
						{
							// Code 303 while a record-to-file path is set but that file does not
							// exist detaches the sink and fails the connection; any other error is
							// rethrown and lost in the outer catch.
							if (ex.GetCode() == 303 && Owner.GetRecordToFile().Length > 0 && !System.IO.File.Exists(Owner.GetRecordToFile()))
							{
								try
								{
									base.DetachSink();
								}
								catch
								{
								}
								this.FailWith(ex);
								return;
							}
							throw ex;
						}
           	
						// The lock may be released inside base.Shutdown, so the socket is checked
						// again before the first receive is started.
						if (a != ConnectedSocket)
							return;
						base.ProcessReceive();
             
					}
					else
					{
						// A connect that did not complete detaches the sink and reports the error
						// stored by ConnectWorker, then clears it for the next attempt.
						base.DetachSink();
						FailWith(PendingError);
						PendingError = null;
					}	 
					 
					ThreadHelper.NotifyAll(SyncRoot);  
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Thread entry points: each marks itself background and passes the current token or
		/// socket, read when the thread runs, to the worker it starts.
		/// </summary>
		private void ResolveRemoteHostThread() 
		{
   			System.Threading.Thread.CurrentThread.IsBackground = true;

			this.ResolveRemoteHost(this.remoteResolveToken);
		}
		private void ResolveLocalHostThread() 
		{
   			System.Threading.Thread.CurrentThread.IsBackground = true;

			this.ResolveLocalHost(this.localResolveToken);
		}
		private void ConnectThread() 
		{
   			System.Threading.Thread.CurrentThread.IsBackground = true;

			this.ConnectWorker(this.ConnectedSocket);
		}
		#endregion
		#region consts
		/// <summary>
		/// Values accepted by SetIPVersion and stored in ipVersion.
		/// </summary>
		private const int IPVersionIPv4 = 0;
		private const int IPVersionIPv6 = 1;
		private const int IPVersionAuto = 2;
		private const int IPVersionHappyEyeballs = 3;
		#endregion
	}// TcpSocketClient
}// SftpClient
