/*
 * Accepts incoming TCP sockets, lets each one through only if the blocked and allowed client lists
 * and the connection request event agree, then builds a connection object per socket from the
 * listener's own settings. It stores that object in the connections table under a generated id and
 * activates it on its own background thread. Connections report back through the Handle methods,
 * which keep connections and connectedIds in step under syncRoot and raise events on the
 * IFileNotifications handler or the IAttributeEvents handler. ShutdownConnections stops listening,
 * waits for pending connections, deactivates each one and then waits until the table is empty.
 * Named options are read and written as strings through ProcessOption.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using nsoftware.RaldaRix;
namespace SftpClient
{
/// <summary>
/// The connections table and connectedIds are shared between the accept path, the worker threads
/// and the Handle callbacks, and they are guarded by the syncRoot object from the base class.
/// </summary>
internal class ConnectionListener : TcpServer {
/// <summary>
/// HasFreeSlot compares connections.Count with this value, so new sockets are refused once the
/// table holds this many entries.
/// </summary>
protected internal int maxConnections = 100000; // max connections
/// <summary>
/// Stops a second ShutdownConnections call from starting while one is running. It is set under
/// syncRoot and cleared in that method's finally block.
/// </summary>
private bool stopping = false;
/// <summary>
/// Only stored here. AcceptSocket copies it to each new connection, so a later change does not
/// reach connections that already exist.
/// </summary>
protected internal bool accepting = false;
/// <summary>
/// Set only when the calling object implements IAttributeEvents. The Forward methods do nothing
/// while it is null.
/// </summary>
protected internal IAttributeEvents eventHandler = null; // the parent itemhandling to this item.
/// <summary>
/// One instance is handed to every connection made by CreateConnection. ResetDefaults replaces it,
/// so connections created before a reset keep the old instance.
/// </summary>
protected internal CertificateCache2 protocolSettings = new CertificateCache2();
/// <summary>
/// Copied to each new connection as PreferredDHGroupBits. The PreferredDHGroupBits option sets it
/// with no range check.
/// </summary>
private int dhGroupBits = 2048; // dh group to use, in bits
/// <summary>
/// Maps each connection id to its ClientConnection2. Entries are added in AcceptSocket and removed
/// by HandleConnected on a non-zero status or by HandleClosed.
/// </summary>
public System.Collections.Hashtable connections = new System.Collections.Hashtable(); //The table of clients.
/// <summary>
/// ShutdownConnections compares the size of this list with the size of the connections table.
/// </summary>
public CertificateList connectedIds = new CertificateList(); // ids of the connections that reported Connected, until they close.
private byte[] defaultEol = ICharsetProvider.EmptyBytes;
private bool defaultSingleLineMode = false;
private int defaultTimeout = 0;
private int defaultConnectionTimeout = 0;
/// <summary>
/// Copied to each new connection. The MaxLineLength and DefaultMaxLineLength options both read and
/// write it.
/// </summary>
private int maxLineLength = 2048; // line buffer size
private int defaultIdleTimeout = 0;
/// <summary>
/// "*", null or a blank string allows every address. Any other value is a comma-separated list
/// checked by IsClientAllowed.
/// </summary>
private string allowedClients = "*"; // AllowedClients
/// <summary>
/// Null or empty blocks no address. Unlike allowedClients, it is read and written under syncRoot.
/// </summary>
private string blockedClients = ""; // BlockedClients
// events
private IFileNotifications events = null; // events item handling
/// <summary>
/// Both objects are passed to the base class. The first one is also checked separately for each of
/// the two event interfaces.
/// </summary>
public ConnectionListener(object callingObject, object callingObject2)

    : base(callingObject, callingObject2)
{
        if(callingObject is IFileNotifications)
            events = (IFileNotifications)callingObject;
    ResetDefaults();
    if(callingObject is IAttributeEvents) {
        eventHandler = (IAttributeEvents)callingObject;
        // Server-side SSL mode and auth mode are set only when the caller implements
        // IAttributeEvents.
        this.SetSslClientMode(false);
        // An EngineException from SetSslAuthMode is swallowed, so construction still completes.
        try {
            this.SetSslAuthMode(3);
        }
        catch(EngineException e) {
            // Ignore.
        }
    } //end if(callingObject)

}//End of Constructor

// Reset everything to initial/default values
public override void Reset()
{
    // Only ResetDefaults runs here. The base Reset is not called.
    ResetDefaults();
}//End of Reset()

// Reset only some things to initial/default values
private void ResetDefaults()
{
        // New empty connections and connectedIds collections replace the old ones without
        // deactivating any existing connection. defaultIdleTimeout, allowedClients and
        // blockedClients are not reset here.
        maxConnections = 100000;
        this.stopping = false;
        accepting = false;
                protocolSettings = new CertificateCache2();
        this.SetSslRenegotiation(false);
        this.SetSslEnabledProtocols(0x00000c00);
        dhGroupBits = 2048;
        this.connections = new System.Collections.Hashtable();
        connectedIds = new CertificateList();
        defaultEol = ICharsetProvider.EmptyBytes;
        defaultSingleLineMode = false;
                defaultTimeout = 0;
                defaultConnectionTimeout = 0;
                maxLineLength = 2048;
                this.SetTimeoutUnits(0);
                // The 64 KiB input and 16 KiB output buffer sizes are applied only when the major
                // OS version is 6 or higher. Otherwise the base class values remain.
                if(OsVersionInfo.GetMajorVersion() >= 6)
                {
                this.SetInBufferSize(0x00010000);
                this.SetOutBufferSize(16384);
                }
                this.useDefaultHost = false;
        base.useFallbackAddress = true;
}


/// <summary>
/// This is Dispose(disposing): disposing a component that has not been disposed yet first
/// closes every existing connection. Otherwise it only passes the value to the base class.
/// </summary>
public override void DisposeCore(bool value)
{
        if(value && !disposed)
        {
                // ShutdownConnections blocks until the connections table is empty, so disposing
                // waits for every connection to close.
                ShutdownConnections();
        }

        base.DisposeCore(value);

}

/// <summary>
/// GetConnection throws EngineException 126 when the id is not in the table. This applies to every
/// send and close method here.
/// </summary>
public virtual void SendText(Object sender, String data)
{
                    this.GetConnection(sender).SendText(data);

}

public void SendBytes(Object sender, byte[] data)
{
                this.GetConnection(sender).SendBytes(data);
}

public virtual void SendString(Object sender, String data)
{
                // The text is encoded with the listener's charset and then goes through SendBytes,
                // so an unknown id fails the same way.
                this.SendBytes(sender, StringHelper.GetBytes(data, ((ICharsetProvider)this).GetCharset()));
}

public virtual void CloseConnection(object sender)
{
                GetConnection(sender).Disconnect(false);
}

/**
*  Stop the SSH server and close all connections.
**/
public void Shutdown()
{

                // Returns only after ShutdownConnections has finished waiting, or at once if a
                // shutdown is already in progress.
                this.ShutdownConnections();
    return;
}




/**
*  Start the SSH server listening for connections on the binding(s) specified.
**/
public void Activate()
{
        // Goes through the overridden SetListening, so the SSL certificate and protocol checks run
        // before listening starts.
        SetListening(true);
}


/**
*  Stop the SSH server listening for connections on the specified binding(s).
**/
public void Deactivate()
{
    SetListening(false);
}


public virtual void ShutdownConnections()
{
// The stopping flag is tested and set under the lock. A concurrent second call returns at once
// without waiting for the connections to close.
lock(this.syncRoot) {
    if (stopping) {
        return;
    }

    stopping = true;

    try {
                        // Listening stops first so that no new sockets are added while the table
                        // drains. An EngineException here is ignored and the shutdown continues.
                        SetListening(false);
    }
    catch (EngineException e) {
    // ignore.
    }


}
// The finally block clears stopping even if a wait throws, so a later shutdown can run.
try {
        // This blocks until the number of ids in connectedIds reaches the number of open
        // connections. Ids are added there when a connection reports Connected with status 0
        // (SshServer.FireConnected calls HandleConnected), so no connection is still connecting.
        while (connectedIds.Count < ThreadHelper.Count(this.connections))
            WaitUntilDeadline();

        // The iteration uses a clone because HandleClosed removes entries from other threads. Each
        // id is read again from the live table under the lock, and ids already removed are
        // skipped.
        System.Collections.Hashtable hashtable = (System.Collections.Hashtable)this.connections.Clone();
        System.Collections.IEnumerator key = ThreadHelper.GetKeyEnumerator(hashtable);
        while(key.MoveNext()) {
            Object id = key.Current;
            Object conn = null;
                        lock(this.syncRoot) {
                conn = ThreadHelper.Get(this.connections, id);
            }
            // Deactivating each connection is what leads it to report closed, which lets the
            // following wait loop end.
            if (conn != null && conn is ClientConnection2) {
                        ((ClientConnection2)conn).SetActive(false, false);
            }
        }

        // This waits until HandleClosed or HandleConnected has removed every entry. Only then is
        // the shutdown treated as complete.
        while (ThreadHelper.Count(this.connections) > 0) {
            WaitUntilDeadline();
        }

        // Cleared only after the table is empty, so the two collections are both empty when the
        // method returns.
        connectedIds.Clear();
}
finally
{
        stopping = false;
}
}//End of ShutdownConnections()


#region The listen property

/// <summary>
/// The value reaches only connections accepted after this call, through AcceptSocket.
/// </summary>
public override void SetAccepting(bool value)
{
    accepting = value;
               }


public override bool IsAccepting()
{
    return accepting;
               }


#endregion

              


#region method dispatch

/// <summary>
/// Dispatches on the option name. For a get it returns the current value as a string. For a set it
/// applies the value and falls through to return an empty string. Names not listed go to the base
/// class.
/// </summary>
protected internal override System.String ProcessOption(ChannelRequest parms)  // dispatch method for HelperUtilities
{
    if(parms.Is("MaxConnections")) {
                if (parms.IsGet()) {
                     return this.GetMaxConnections().ToString();
                }
         SetMaxConnections(parms.GetIntValue());
    } else if(parms.Is("MaxLineLength") || parms.Is("DefaultMaxLineLength")) {
                if (parms.IsGet()) {
                     return this.GetMaxLineLength().ToString();
                }
         SetMaxLineLength(parms.GetIntValue());
    } else if(parms.Is("PreferredDHGroupBits")) {
                if (parms.IsGet()) {
                     return dhGroupBits.ToString();
                }
         dhGroupBits = parms.GetIntValue();
    } else if(parms.Is("SSLProvider")) {
                if (parms.IsGet()) {
                     return this.GetSslProvider();
                }
         SetSslProvider(parms.GetValue());
    } else if(parms.Is("SSLCipherStrength")) {
                if (parms.IsGet()) {
                     return this.GetSslCipherStrength().ToString();
                }
         SetSslCipherStrength(parms.GetIntValue());
    } else if(parms.Is("SSLEnabledProtocols")) {
                if (parms.IsGet()) {
                     return this.GetSslEnabledProtocols().ToString();
                }
         SetSslEnabledProtocols(parms.GetIntValue());
    } else if(parms.Is("SSLEnabledCipherSuites") || parms.Is("DefaultSSLEnabledCipherSuites")) {
        // With a connection id, the cipher spec of that single connection is read or written, and
        // an unknown id throws 126. Without an id, the listener default is used and is set from
        // the raw value.
        if(!StringHelper.IsNullOrEmpty(parms.GetConnectionId())) {
            INativeConnection connObj = (INativeConnection)this.GetConnection(parms.GetConnectionId());
            if (parms.IsGet()) return connObj.GetCipherSpec();
            connObj.SetCipherSpec(parms.GetValue());
        } else {
                        if (parms.IsGet()) return GetSslEnabledCipherSuites();
            SetSslEnabledCipherSuites(parms.GetRawValue());
        }
    } else if(parms.Is("SSLSecurityFlags")) {
                if (parms.IsGet()) {
                     return this.GetSslSecurityFlags().ToString();
                }
         SetSslSecurityFlags(parms.GetIntValue());
    } else if(parms.Is("SSLClientMode")) {
                if (parms.IsGet()) {
                     return this.GetSslClientMode().ToString();
                }
         SetSslClientMode(parms.GetBoolValue());
    } else if(parms.Is("KeepAlive")) {
                if (parms.IsGet()) {
                     return this.GetKeepAlive().ToString();
                }
         SetKeepAlive(parms.GetBoolValue());
    } else if(parms.Is("Linger")) {
                if (parms.IsGet()) {
                     return this.GetLinger().ToString();
                }
         SetLinger(parms.GetBoolValue());
    } else if(parms.Is("DefaultConnectionTimeout")) {
                if (parms.IsGet()) {
                     return this.GetDefaultConnectionTimeout().ToString();
                }
         SetDefaultConnectionTimeout(parms.GetIntValue());
    } else if(parms.Is("AllowedClients")) {
                if (parms.IsGet()) return this.GetAllowedClients();
         SetAllowedClients(parms.GetValue());
    } else if(parms.Is("BlockedClients")) {
                if (parms.IsGet()) return this.GetBlockedClients();
         SetBlockedClients(parms.GetValue());
    } else if(parms.Is("DefaultIdleTimeout")) {
                if (parms.IsGet()) return this.GetDefaultIdleTimeout().ToString();
         this.SetDefaultIdleTimeout(parms.GetIntValue());
    } else if(parms.Is("IdleTimeout")) {
        // IdleTimeout applies only to one connection. Without a connection id it does nothing and
        // returns an empty string.
        if(!StringHelper.IsNullOrEmpty(parms.GetConnectionId())) {
            ClientConnection2 connObj = this.GetConnection(parms.GetConnectionId());
            if (parms.IsGet()) return connObj.GetIdleTimeout().ToString();
            connObj.SetIdleTimeout(parms.GetIntValue());
        }
    } else if((parms.Is("SSLNegotiatedVersion") ||
                       parms.Is("SSLNegotiatedCipherEncAlg") ||
                       parms.Is("SSLNegotiatedCipher") ||
                       parms.Is("SSLNegotiatedCipherSuite") ||
                       parms.Is("SSLNegotiatedKeySize") ||
                       parms.Is("SSLNegotiatedKeyExchange") ||
                       parms.Is("SSLNegotiatedKeyExchangeSize")) && parms.IsGet()) {
        // These negotiated SSL names are matched only for gets. A set with one of these names does
        // not match and falls to base.ProcessOption. A get is forwarded to the connection in its
        // own per-connection form.
        if(!StringHelper.IsNullOrEmpty(parms.GetConnectionId())) {
            ClientConnection2 connObj = (this.GetConnection(parms.GetConnectionId()));
            return connObj.ProcessOption(parms.ForConnection());
        }
    } else {
        return base.ProcessOption(parms);
    }
    // Reached after every set, and after a per-connection get that was given no connection id.
    return "";
}
#endregion
public byte[] GetDefaultEol()
{
           return defaultEol;
}

public void SetDefaultEol(byte[] value)
{
    defaultEol = value;
}

public bool IsDefaultSingleLineMode()
{
    return defaultSingleLineMode;
}

public void SetDefaultSingleLineMode(bool value)
{
    defaultSingleLineMode = value;
}


public String GetAllowedClients()
{
    return this.allowedClients;
}


public void SetAllowedClients(String value)
{
        this.allowedClients = value;
}


public String GetBlockedClients()
{
        // Read under the lock because IsClientBlocked calls this on the accept path while another
        // thread may set the value.
        lock(this.syncRoot) {
        return this.blockedClients;
    }
}


public void SetBlockedClients(String value)
{
    lock(this.syncRoot) {
        this.blockedClients = value;
    }
}
public int GetDefaultTimeout()
{
        return defaultTimeout;
}


public virtual void SetDefaultTimeout(int value)
{
        defaultTimeout = value;
        // The base timer runs only while the value is positive, so setting 0 stops it.
        // AcceptSocket passes this value to SetTimeoutUnits on each new connection.
        base.timer.SetActive(value > 0);
}


public int GetDefaultConnectionTimeout()
{
    return defaultConnectionTimeout;
}


public void SetDefaultConnectionTimeout(int value)
{
        defaultConnectionTimeout = value;
}


public virtual int GetDefaultIdleTimeout()
{
        return defaultIdleTimeout;
}


public virtual void SetDefaultIdleTimeout(int value)
{
            defaultIdleTimeout = value;
}


public int GetMaxLineLength()
{
        return maxLineLength;
}


public void SetMaxLineLength(int value)
{
        maxLineLength = value;
}


#region CheckHandle

protected internal override bool HasFreeSlot()
{
    // For example, with maxConnections 100000 and 99999 entries this returns true, and at 100000
    // entries it returns false.
    return (connections.Count < maxConnections);
}  // end: override bool checkHandle();


public override void SetListening(bool value)
{
    // The checks run only when listening is turned on with SSL enabled. Turning listening off
    // always goes straight to the base class.
    if (value && IsSslEnabled()) {
        if (GetSslCert() == null) {

            String message = "A valid certificate is required before the server can be activated.";
            // Activating SSL without a certificate fails with error 282 before the base class
            // starts listening.
            throw new EngineException(282, message);
        }

        // When sslStartMode is 1 and both bits of the mask 12288 are set in the enabled protocols,
        // TLS 1.3 support is required, or error 202 is thrown.
        if (this.sslStartMode == 1 && ((GetSslEnabledProtocols() & (int)12288) == 12288))
        {
        if (!IsTls13Supported())
        {
                        throw new EngineException(202, "TLS1.3 is not supported on the current version of Windows.");
        }
        }
        // The configured cipher suites are checked against the provider name, so a bad list fails
        // at activation and not at the first handshake.
        ClientConnection2.ValidateCipherSuites(((ICharsetProvider)this).GetProviderName(), GetSslEnabledCipherSuites());

    }

    base.SetListening(value);
}


protected internal override bool AcceptSocket(Socket socket) {

            // An array is used so that the connection request handler can overwrite the decision
            // in place. For example, with an empty blocked list and allowed "*" it starts as true,
            // and the handler can set it to false.
            bool[] accept = {
                !IsClientBlocked(ThreadHelper.GetRemoteAddress(socket)) && IsClientAllowed(ThreadHelper.GetRemoteAddress(socket))
                };

            OnConnecting(ThreadHelper.GetRemoteAddress(socket), ThreadHelper.GetRemotePort(socket), accept);

            if(accept[0])
            {
            // The id joins the socket hash code and the current Unix time in milliseconds as text.
            // For example, hash 42 at 1000 ms gives "421000".
            string id = socket.GetHashCode().ToString() + StreamUtil.CurrentUnixMilliseconds();
        ConnectionWorker arg = new ConnectionWorker();
                    arg.Owner = this;
        // Every setting below is copied once at accept time. Later changes to the listener do not
        // reach this connection.
        arg.Connection = CreateConnection(socket, id);
        arg.Connection.SetClientSide(false);
        arg.Connection.SetTimeoutUnits(this.GetDefaultTimeout());
        arg.Connection.SetConnectionTimeout(this.GetDefaultConnectionTimeout());
        arg.Connection.SetHostKey(this.GetDefaultEol());
        arg.Connection.SetExplicitTls(this.IsDefaultSingleLineMode());
        arg.Connection.SetMaxLineLength(this.GetMaxLineLength());
        arg.Connection.SetLinger(this.GetLinger());
        arg.Connection.SetTcpNoDelay(this.GetTcpNoDelay());
        arg.Connection.SetKeepAliveInterval(this.GetKeepAliveInterval());
        arg.Connection.SetKeepAlive(this.GetKeepAlive());
        arg.Connection.SetOutBufferSize(this.GetOutBufferSize());
        arg.Connection.SetInBufferSize(this.GetInBufferSize());
        arg.Connection.SetFirewallSettings(this.GetFirewallSettings());
        arg.Connection.SetKeepAliveTime(this.GetKeepAliveTime());
        arg.Connection.SetEndOfLine(this.GetEndOfLine());
        arg.Connection.SetEncodingName(((ICharsetProvider)this).GetCharset());
        ((RecordingSession)arg.Connection).SetThreadCulture(((RecordingSession)this).GetThreadCulture());
        arg.Connection.SetThreadUICulture(((RecordingSession)this).GetThreadUICulture());
        arg.Connection.SetKeepAliveRetryCount(this.GetKeepAliveRetryCount());
        arg.Connection.SetLocalPort(base.GetLocalPort());
        ((ICharsetProvider)arg.Connection).SetCharset(charset);
        arg.Connection.SetSslCertStoreType(GetSslCertStoreType());
        arg.Connection.SetSslCipherStrength(GetSslCipherStrength());
        arg.Connection.SetSslEnabledCipherSuites(GetSslEnabledCipherSuites());
        arg.Connection.SetSslEnabledProtocols(GetSslEnabledProtocols());
        arg.Connection.SetReadTimeout(((ClientConnection2)this).GetReadTimeout());
        arg.Connection.SetServerName(this.GetServerName());
        arg.Connection.SetLocalAddress(this.GetLocalAddress());
        arg.Connection.SetEventSynchronization(base.GetSynchronizeEvents());
        arg.Connection.SetSslSecurityFlags(GetSslSecurityFlags());
        arg.Connection.SetSslCertStore(GetSslCertStore());
        arg.Connection.SetSslAuthMode(GetSslAuthMode());
        arg.Connection.SetSslCertStoreType(GetSslCertStoreType());
        arg.Connection.SetSslClientMode(false);
        arg.Connection.SetSslCert(GetSslCert());
        arg.Connection.SetConnectionFlags(GetConnectionFlags());
        arg.Connection.SetDefaultCulture(base.GetThreadCulture());
        arg.Connection.SetAccepting(IsAccepting());
        arg.Connection.SetOwner(this);
        arg.Connection.SetSslRenegotiation(GetSslRenegotiation());
        arg.Connection.PreferredDHGroupBits = dhGroupBits;
        arg.Connection.SetIdleTimeout(this.GetDefaultIdleTimeout());
                    arg.Connection.SetSslCipherOrder(this.GetSslCipherOrder());
        arg.Connection.SetWriteTimeout(((ClientConnection2)this).GetWriteTimeout());
                    arg.Connection.SetSslAlpnProtocols(GetSslAlpnProtocols());
        arg.Connection.SetSslCurves(GetSslCurves());
                    arg.Connection.SetSslSignatureAlgorithms(GetSslSignatureAlgorithms());
                    arg.Connection.SetSslSessionCache(GetSslSessionCache());
        // The entry is added before the thread starts, so the ContainsKey checks in
        // HandleConnected and HandleClosed find it.
        ThreadHelper.Put(connections, id, arg.Connection);

                    // Each accepted socket gets its own thread, which runs ActivateSession through
                    // ConnectionWorker.
                    new Thread(new ThreadStart(arg.RunInBackground)).Start();

        // the thread will dispose the connection

            }
            // Tells the base class whether the socket was taken.
            return accept[0];
} // end: override bool checkHandle(Socket);


/// <summary>
/// Runs on the worker thread and first applies the listener's culture names to that thread. An
/// invalid culture name is swallowed, and activation still happens.
/// </summary>
protected internal virtual void ActivateSession(Object connection) {


                    try
{
if(!StringHelper.IsNullOrEmpty(((RecordingSession)this).GetThreadUICulture()))
{
Thread.CurrentThread.CurrentUICulture = new CultureInfo(((RecordingSession)this).GetThreadUICulture());
}
if(!StringHelper.IsNullOrEmpty(((RecordingSession)this).GetThreadCulture()))
{
Thread.CurrentThread.CurrentCulture = new CultureInfo(((RecordingSession)this).GetThreadCulture());
}
}
catch
{
}
        INativeConnection conn = (INativeConnection) connection;

                Object sync = ((ICharsetProvider)conn).GetSyncRoot();
        // Activation runs under the connection's sync root. CreateConnection gives the connection
        // the listener's syncRoot.
        lock(sync)
        {
                            conn.SetActive(true, false);
        }

}


#endregion




    /// <summary>
    /// The listener's syncRoot and the shared protocolSettings instance are passed to every
    /// connection this method creates.
    /// </summary>
    protected internal virtual ClientConnection2 CreateConnection(Socket socket, String connectionId) {
        INativeConnection conn = new INativeConnection(this, socket, syncRoot, connectionId);
        conn.SetCertificateCache(protocolSettings);
        return conn;
        }


    public void SetMaxConnections(int value) {
        // Guarded by the same lock as the connections table.
        lock(this.syncRoot) {
            maxConnections = value;
        }
    }

    public int GetMaxConnections() {
        lock(this.syncRoot) {
            return maxConnections;
        }
    }

    public System.Collections.Hashtable GetConnections()
    {
        // Returns the live table, not a copy. Callers iterating it race with the Handle methods.
        return this.connections;
    }


    /// <summary>
    /// The lookup runs under the lock, but the cast and the use of the result happen outside it.
    /// </summary>
    protected internal ClientConnection2 GetConnection(Object id) {
    Object conn = null;
    lock (syncRoot) {
    conn = ThreadHelper.Get(this.connections, id);
    }
    if (conn == null) {
        throw new EngineException(126, "Invalid connectionID.");
    }
        return (ClientConnection2)conn;
    }

    // Returns true if the value contains a letter or a hyphen and so looks like a host name rather than an IP address.
    public bool IsHostName(string hostname) {

            // For example, "::1" returns false here before the character scan.
            if (hostname.Contains(":"))
                return false; // Colons can only occur in IP address.
            
            for (int i = 0; i < hostname.Length; i++) {
                       
                if (!((hostname[i] < 'a' || hostname[i] > 'z')  &&  (hostname[i] < 'A' || hostname[i] >'Z')) || hostname[i] == '-' )
                    return true;
                
            }

            return false;
        }

    /// <summary>
    /// Each trimmed list item is first tried as a wildcard pattern against the address. If the item
    /// looks like a host name, it is resolved on every call, and each resolved address is compared
    /// exactly. The first match returns true.
    /// </summary>
    public bool IsClientAllowed(string a) {

        if (allowedClients == null || allowedClients.Equals("*") || allowedClients.Trim().Equals(""))
            return true;
        else {
            // break the allowed clients up by commas, check each item
        String[] strArray = StringHelper.Split(allowedClients, ",");
        for (int i = 0; i < strArray.Length; i++) {
            String item = strArray[i].Trim();
            if (WildcardMatcher.Match(a, item))
                return true;
            else if (IsHostName(item))
            {
            // try resolving hostname.
                string[] hList = ThreadHelper.ResolveHost(item);
// multiple IP addresses, check each against client address.
for (int j = 0; j < hList.Length; j++) {
if (hList[j].ToString().Equals(a))
{
    return true;
}
}
}
}
            return false;
        }// end else
    }



    /// <summary>
    /// Uses the same matching as IsClientAllowed on the blocked list, which is read under the lock.
    /// A null or empty list blocks nothing.
    /// </summary>
    public bool IsClientBlocked(string a)

        {
            string str = GetBlockedClients();
            if (StringHelper.IsNullOrEmpty(str))
                return false;
            else
            {
                string[] strArray = StringHelper.Split(str, ",");

            for (int i = 0; i < strArray.Length; i++) {
                String item = strArray[i].Trim();
                if (WildcardMatcher.Match(a, item))
                    return true;
                 else if (IsHostName(item)) {
                    string[] hList = ThreadHelper.ResolveHost(item);
                

                for (int j = 0; j < hList.Length; j++) {
                if (hList[j].ToString().Equals(a)) {
                    return true;
                }
        }   // end for j

                }
            }
            return false;
        }// end else

                    }

	protected internal virtual void OnConnecting(String clientID, int clientPort, bool[] accept) {
		if (events != null) {
			// The handler receives the same accept array that AcceptSocket reads afterwards.
			this.events.OnConnectionRequest(clientID, clientPort, accept);
		}
	}

    /// <summary>
    /// Ids already gone from the table are ignored. Status 0 adds the id to connectedIds before the
    /// event is raised. Any other status removes the id from the table after the event, so the
    /// first wait in ShutdownConnections stops counting that connection.
    /// </summary>
    public void HandleConnected(object id, int status, string statusCode) {
        if(connections.ContainsKey(id)) {
        if(status == 0) {
            lock(syncRoot) {
                connectedIds.Add(id);
            }
        }
        NotifyConnected((string)id, status, statusCode);
        lock(syncRoot) {
        if(status != 0 && connections.ContainsKey(id)) {
        connections.Remove(id);
        }
        }
        }
    }

	protected internal virtual void NotifyConnected(String connectionID, int status, String statusCode) {
		if (events != null) {
			this.events.OnConnected(connectionID, status, statusCode);
		}
	}


    public void HandleDataIn(object id, byte[] data, bool EOF) {
    // Unlike the connected and closed handlers, this does not check whether the id is in the
    // table.
    OnDataIn((string)id, data, EOF);
    }

	protected internal virtual void OnDataIn(String connectionID, byte[] data, bool EOF) {
		if (events != null) {
			this.events.OnDataIn(connectionID, data, EOF);
		}
	}
    /// <summary>
    /// The id is removed from both connectedIds and the connection table under the same lock.
    /// This keeps the counts compared in ShutdownConnections consistent.
    /// </summary>
    public void HandleClosed(object id, int status, string statusCode) {
        // The event is raised before the removal. A second close for the same id finds no entry
        // and raises nothing.
        if(connections.ContainsKey(id)) {
            OnClosed((string)id, status, statusCode);
            lock(syncRoot) {
                if(connectedIds.Contains(id))
                    connectedIds.Remove(id);
            connections.Remove(id);
            }

        }
    }

	protected internal virtual void OnClosed(String connectionID, int status, String statusCode) {
		if (events != null) {
			this.events.OnDisconnected(connectionID, status, statusCode);
		}
	}

    public void HandleReadyToSend(object id) {
    // The ready-to-send notification goes through OnError, which calls events.OnReadyToSend.
    OnError((string)id);
    }

	public virtual void OnError(String connectionID) {
		if (events != null) {
			this.events.OnReadyToSend(connectionID);
		}
	}

    public void HandleMessage(object id, int errCode, string description) {
            OnMessage((string)id, errCode, description);
    }

	protected internal virtual void OnMessage(String connectionID, int errCode, String description) {
		if (events != null) {
			// The description is prefixed with the id. For example, id "7" and "timeout" give "7:
			// timeout".
			this.events.OnError(connectionID, errCode, connectionID + ": " + description);
		}
	}


	public override void LogServerMessage(int error, string description) {
		// Messages that belong to no connection use the id "0".
		OnMessage("0", error, description);
	}

    /// <summary>
    /// This and the next two methods pass their arguments on to eventHandler and do nothing while
    /// it is null.
    /// </summary>
    public virtual void ForwardEvent(object id, string username) {

            if (eventHandler != null) {
                this.eventHandler.SendText((string)id, username);
            }
    }

    /// <summary>
    /// The accept array lets the handler return its decision to the caller.
    /// </summary>
    public virtual void ForwardDataEvent(object id, byte[] pubKeyBlob, string algorithm, string challenge, string response, bool[] accept) {
    if (eventHandler != null) {
        this.eventHandler.SendFileRecord((string)id, pubKeyBlob, algorithm, challenge, response, accept);
    }
    }

    /// <summary>
    /// The handler fills the array arguments as output slots.
    /// </summary>
    public virtual void ForwardRequestEvent(object id, string username, string oldPassword, int[] userAuthResult, 
                                string[] message, string[] msgLanguage, string[] newPassword) {
    if (eventHandler != null) {
        this.eventHandler.SendExtendedCommand((string)id, username, oldPassword, userAuthResult,
                        message, msgLanguage, newPassword);
        }
    }


    internal override void ApplyTimeoutToAll(int a)
        {

            // The base class is updated first. Then only the connections with a positive idle
            // timeout receive the call, taken from a clone so that concurrent removals do not
            // disturb the loop.
            base.ApplyTimeoutToAll(a);
            Hashtable hashtable = (Hashtable)connections.Clone();
            System.Collections.IEnumerator key = ThreadHelper.GetKeyEnumerator(hashtable);
            while(key.MoveNext()) {
                Object id = key.Current;
                ClientConnection2 conn = (ClientConnection2)ThreadHelper.Get(hashtable, id);
                if(conn != null && conn.GetIdleTimeout() > 0)
                {
                    conn.ApplyTimeoutToAll(a);
                }
            }
        }
       /// <summary>
       /// Carries the connection and its owner into the thread, because ThreadStart takes no
       /// arguments.
       /// </summary>
       private sealed class ConnectionWorker {
                    public ClientConnection2 Connection;
                    public ConnectionListener Owner;

                    public ConnectionWorker()
                    {
                    }

                    internal void RunInBackground() {
                        // A background thread does not keep the process alive after the foreground
                        // threads end.
                        Thread.CurrentThread.IsBackground = true;
                        Owner.ActivateSession(Connection);
                    }
            }

}
}
