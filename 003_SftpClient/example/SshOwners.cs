// The owners of 003's SSH engines: each stands where its component stands (the component passes itself to the
// engine it creates and receives the engine's events through these interfaces). Engines creates each engine with
// the arguments and default settings its component's constructor writes. SshJobs.cs and tests/Ssh drive them.
using System;
using System.Collections.Generic;
using System.Text;
using SftpClient;

/// <summary>
/// The events every SSH client engine raises: the host key (accepted unless AcceptHostKey is off), keyboard-interactive
/// prompts (answered with Password), status and errors. Print shows each event as it comes.
/// </summary>
internal class SshOwner : ISshEvents2
{
    /// <summary>
    /// Read on every host-key event, so a change takes effect at the next connection's host key.
    /// </summary>
    public bool AcceptHostKey = true;
    /// <summary>
    /// Only the keyboard-interactive handler reads this. Engines.Client writes the engine's own
    /// password as empty.
    /// </summary>
    public string Password = "";
    public string HostKeyFingerprint = "";
    /// <summary>
    /// A no-op by default, so handlers can call Print without checking for null.
    /// </summary>
    public Action<string> Print = delegate { };
    public readonly List<string> Errors = new List<string>();
    /// <summary>
    /// Each builder is its own lock, so Stdout and Stderr can be read while events append to them.
    /// </summary>
    readonly StringBuilder stdout = new StringBuilder(), stderr = new StringBuilder();

    public string Stdout { get { lock (stdout) return stdout.ToString(); } }
    public string Stderr { get { lock (stderr) return stderr.ToString(); } }

    /// <summary>
    /// Each chunk is decoded on its own, so text comes out whole only where a chunk ends on a
    /// character boundary.
    /// </summary>
    protected void Out(byte[] text, bool error)
    {
        StringBuilder to = error ? stderr : stdout;
        lock (to) to.Append(Encoding.UTF8.GetString(text));
    }

    public void FireSSHKeyboardInteractive(string name, string instructions, string prompt, string[] response, bool echoResponse)
    {
        Print("keyboard-interactive prompt: " + prompt);
        // Only slot 0 is filled, with the same Password for every prompt. The answer goes back
        // through the array the engine passed in.
        response[0] = Password;
    }

    public void FireSSHStatus(string message) { }
    public void FireLog(int logLevel, string message, string logType) { }

    public void FireSSHServerAuthentication(byte[] hostKey, string fingerprint, string keyAlgorithm, string certSubject, string certIssuer, string status, bool[] accept)
    {
        // Kept even when the key is refused, so a test can read the fingerprint it turned down.
        HostKeyFingerprint = fingerprint;
        Print("host key " + keyAlgorithm + " " + fingerprint + (AcceptHostKey ? " accepted" : " refused"));
        accept[0] = AcceptHostKey;
    }

    public void FireSSHCustomAuth(string[] packet) { }
    public void FireConnected(int statusCode, string description) { Print("connected: " + statusCode + " " + description); }
    public void FireConnectionStatus(string connectionEvent, int statusCode, string description) { }

    public void FireDisconnected(int statusCode, string description) { Print("disconnected: " + statusCode + " " + description); }

    /// <summary>
    /// Every FireError overload of the subclasses ends here, so Errors holds an engine's errors in
    /// arrival order. Print runs outside the lock.
    /// </summary>
    public void FireError(int errorCode, string description)
    {
        lock (Errors) Errors.Add(errorCode + " " + description);
        Print("error: " + errorCode + " " + description);
    }
}

/// <summary>SFTPClient's events (TransferSession2): the entries of a listing and the transfers.</summary>
internal class SftpOwner : SshOwner, IDirectoryEvents
{
    public readonly List<string> Listing = new List<string>();

    public void FireDirList(string dirEntry, string fileName, bool isDir, long fileSize, string fileTime, bool isSymlink)
    {
        // Only the file name is kept and the full entry line goes to Print. The list grows across
        // listings until the owner clears it.
        Listing.Add(fileName);
        Print(dirEntry);
    }

    /// <summary>
    /// Forwards to the two-argument FireError so that file errors land in Errors too. The file
    /// names are dropped.
    /// </summary>
    public void FireError(int errorCode, string description, string localFile, string remoteFile) { FireError(errorCode, description); }
    public void FireStartTransfer(int direction, string localFile, string remoteFile) { }
    /// <summary>
    /// Direction 0 prints as an upload, and any other value as a download.
    /// </summary>
    public void FireEndTransfer(int direction, string localFile, string remoteFile) { Print((direction == 0 ? "uploaded " : "downloaded ") + remoteFile); }
    public void FireTransfer(int direction, string localFile, string remoteFile, long bytesTransferred, int percentDone, byte[] text, bool[] cancel) { }
}

/// <summary>SCP's events (ScpClient).</summary>
internal class ScpOwner : SshOwner, ITransferEvents2
{
    public void FireError(int errorCode, string description, string localFile, string remoteFile, string detail) { FireError(errorCode, description); }
    public void FireStartTransfer(int direction, string localFile, string remoteFile, string detail, string[] result) { }
    public void FireTransfer(int direction, string localFile, string remoteFile, string detail, long bytesTransferred, int percentDone, byte[] text) { }
    public void FireEndTransfer(int direction, string localFile, string remoteFile, string detail) { Print((direction == 0 ? "uploaded " : "downloaded ") + remoteFile); }
}

/// <summary>SExec's (CommandChannel) and SShell's (ProtocolEngine) events: the command's stdout and stderr.</summary>
internal class ExecOwner : SshOwner, ITunnelEvents2, IStderrEvents
{
    public void FireStdout(byte[] text) { Out(text, false); }
    public void FireStderr(byte[] text) { Out(text, true); }
}

/// <summary>The channel events of SSHClient and SSHReverseTunnel: each channel's data, EOF and close.</summary>
internal class ChannelOwner : SshOwner
{
    /// <summary>
    /// Channel ids in arrival order. One id can appear in both lists.
    /// </summary>
    public readonly List<string> Eof = new List<string>(), Closed = new List<string>();

    /// <summary>
    /// Data of every channel goes into the same two builders. Extended data counts as stderr.
    /// </summary>
    public void FireSSHChannelData(string channelId, byte[] channelData, bool extended) { Out(channelData, extended); }
    public void FireSSHChannelEOF(string channelId) { lock (Eof) Eof.Add(channelId); Print("channel " + channelId + " EOF"); }
    public void FireSSHChannelClosed(string channelId) { lock (Closed) Closed.Add(channelId); Print("channel " + channelId + " closed"); }
    public void FireSSHChannelOpened(string channelId) { Print("channel " + channelId + " opened"); }
    /// <summary>
    /// success is left as the engine passed it.
    /// </summary>
    public void FireSSHChannelRequest(string channelId, string requestType, byte[] packet, bool[] success) { }
    public void FireSSHChannelRequested(string channelId, string requestType, byte[] packet) { }
    public void FireSSHChannelReadyToSend(string channelId) { }
}

/// <summary>SSHPlex's events (SecureTransferSession): each operation ends in its ...Complete event.</summary>
internal class PlexOwner : SshOwner, IFtpFileEvents
{
    public readonly Dictionary<string, string> Completed = new Dictionary<string, string>();
    public readonly List<string> Listing = new List<string>();

    void Complete(string requestId, string what, int errorCode, string description)
    {
        // An empty value marks success. A later completion with the same requestId overwrites the
        // earlier one: errorCode 7 with "failed" stores "7 failed".
        lock (Completed) Completed[requestId] = errorCode == 0 ? "" : errorCode + " " + description;
        Print(what + " complete: " + errorCode + " " + description);
    }

    public void FireError(string requestId, int errorCode, string description, string localFile, string remoteFile) { FireError(errorCode, description); }
    public void FireStderr(string requestId, byte[] text) { Out(text, true); }
    public void FireStdout(string requestId, byte[] text) { Out(text, false); }
    /// <summary>
    /// Listing collects the names of every request together.
    /// </summary>
    public void FireDirList(string requestId, string dirEntry, string fileName, bool isDir, long fileSize, string fileTime, bool isSymlink) { lock (Listing) Listing.Add(fileName); Print(dirEntry); }
    public void FireEndTransfer(string requestId, int direction, string localFile, string remoteFile, string detail) { }
    public void FireStartTransfer(string requestId, int direction, string localFile, string remoteFile, string detail, string[] result) { }
    public void FireTransfer(string requestId, int direction, string localFile, string remoteFile, string detail, long bytesTransferred, int percentDone, byte[] text, bool[] cancel) { }
    /// <summary>
    /// The exit status reaches only Print. Completed stores "" for errorCode 0 even when the
    /// command exited nonzero.
    /// </summary>
    public void FireExecuteComplete(string requestId, int errorCode, string description, int exitStatus) { Complete(requestId, "execute (exit " + exitStatus + ")", errorCode, description); }
    public void FireDownloadComplete(string requestId, int errorCode, string description, string remoteFile, string localFile, string detail) { Complete(requestId, "download", errorCode, description); }
    public void FireUploadComplete(string requestId, int errorCode, string description, string localFile, string remoteFile, string detail) { Complete(requestId, "upload", errorCode, description); }
    public void FireAppendComplete(string requestId, int errorCode, string description, string localFile, string remoteFile, string detail) { Complete(requestId, "append", errorCode, description); }
    public void FireCreateFileComplete(string requestId, int errorCode, string description, string fileName, string detail) { Complete(requestId, "create file", errorCode, description); }
    public void FireDeleteFileComplete(string requestId, int errorCode, string description, string fileName, string detail) { Complete(requestId, "delete file", errorCode, description); }
    public void FireListDirectoryComplete(string requestId, int errorCode, string description, string remotePath) { Complete(requestId, "list directory", errorCode, description); }
    public void FireMakeDirectoryComplete(string requestId, int errorCode, string description, string directoryName) { Complete(requestId, "make directory", errorCode, description); }
    public void FireRemoveDirectoryComplete(string requestId, int errorCode, string description, string directoryName, string detail) { Complete(requestId, "remove directory", errorCode, description); }
    public void FireRenameFileComplete(string requestId, int errorCode, string description, string fileName, string newFileName, string detail) { Complete(requestId, "rename file", errorCode, description); }
    public void FireUpdateFileAttributesComplete(string requestId, int errorCode, string description, string fileName, string detail) { Complete(requestId, "update attributes", errorCode, description); }
}

/// <summary>SSHClient's events (SshClient): one session's channels.</summary>
internal class SshClientOwner : ChannelOwner, ISshChannelEvents
{
    /// <summary>
    /// accept is left as the engine passed it.
    /// </summary>
    public void FireSSHChannelOpenRequest(string channelId, string service, byte[] parameters, bool[] accept) { }
}

/// <summary>SSHReverseTunnel's events (SSHEngine): the channels the server opens for a forwarding.</summary>
internal class ReverseOwner : ChannelOwner, IChannelEvents
{
    public void FireSSHChannelOpenRequest(string channelId, string service, string requestedHost, int requestedPort, string originatorAddress, int originatorPort, bool[] accept)
    {
        // accept[0] is read, not written, so the line shows the value the engine passed in.
        Print("server opens " + service + " for " + requestedHost + ":" + requestedPort + " from " + originatorAddress + (accept[0] ? ", accepted" : ", refused"));
    }

    public void FireReconnectAttempt(string host, int port, int attemptCount, int maxAttempts, int retryDelay, int errorCode, int channelCount, int forwardCount, bool[] cancel) { }
}

/// <summary>SSHTunnel's events (SshEngine2): the local connections it accepts and carries through the SSH session.</summary>
internal class TunnelOwner : SshOwner, ISshEvents22
{
    public void FireConnected(string connectionId, int statusCode, string description) { Print("local connection " + connectionId + " through the tunnel: " + statusCode + " " + description); }
    /// <summary>
    /// accept is left as the engine passed it.
    /// </summary>
    public void FireConnectionRequest(string address, int port, bool[] accept) { }
    public void FireDataIn(string connectionId, byte[] text, bool endOfLine) { }
    public void FireDisconnected(string connectionId, int statusCode, string description) { Print("local connection " + connectionId + " closed"); }
    public void FireError(string connectionId, int errorCode, string description) { FireError(errorCode, description); }
    public void FireReconnectAttempt(string host, int port, int attemptCount, int maxAttempts, int retryDelay, int errorCode, int channelCount, int forwardCount, bool[] cancel) { }
}

/// <summary>
/// SFTPServer's events (SftpServer). The user-auth event decides: User logs in with Password or with the public key
/// whose base64 blob is PublicKey; the served folder is the server's root directory.
/// </summary>
internal class ServerOwner : IFileOps
{
    public string User = "", Password = "", PublicKey = "";
    public Action<string> Print = delegate { };
    public readonly List<string> Operations = new List<string>();

    /// <summary>
    /// Every noted event goes to both Operations and Print.
    /// </summary>
    void Note(string what) { lock (Operations) Operations.Add(what); Print(what); }

    public void FireSSHUserAuthRequest(string connectionId, string user, string service, string authMethod, string authParam, bool[] accept, bool[] partialSuccess, string[] availableMethods, string[] homeDir, string keyAlgorithm)
    {
        // For "none", accept stays as passed in and nothing is noted.
        if (authMethod == "none") return;
        // Line breaks are removed so that a blob wrapped over several lines still contains
        // PublicKey.
        string key = authMethod == "publickey" ? authParam.Replace("\r", "").Replace("\n", "") : "";
        // && binds tighter than ||, so User must match for both methods. The Length check keeps an
        // empty PublicKey from matching every key, since any string contains the empty string.
        accept[0] = user == User && (authMethod == "password" && authParam == Password || PublicKey.Length > 0 && key.Contains(PublicKey));
        Note("user " + user + " by " + authMethod + (accept[0] ? ": accepted" : ": refused"));
    }

    public void FireConnectionRequest(string address, int port, bool[] accept) { }
    public void FireConnected(string connectionId, int statusCode, string description, int[] certStoreType, string[] certStore, string[] certPassword, string[] certSubject) { Note("connection " + connectionId + ": " + statusCode + " " + description); }
    public void FireDisconnected(string connectionId, int statusCode, string description) { Note("connection " + connectionId + " closed"); }
    public void FireError(string connectionId, int errorCode, string description) { Note("error: " + errorCode + " " + description); }
    public void FireSSHStatus(string connectionId, string message) { }
    public void FireLog(string connectionId, int logLevel, string message, string logType) { }
    public void FireResolvePath(string connectionId, string user, string originalPath, int control, string[] realPath, int[] statusCode) { }
    public void FireGetAttributes(string connectionId, string user, string path, int flags, int[] fileType, long[] size, string[] owner, string[] ownerGroup, int[] permissions, long[] accessTime, long[] createTime, long[] modifiedTime, int[] fileFlags, int[] flagMask, string[] extra, int[] statusCode) { }
    public void FireSetAttributes(string connectionId, string user, string path, int fileType, long size, string owner, string ownerGroup, int permissions, long accessTime, long createTime, long modifiedTime, int fileFlags, int flagMask, string extra, bool beforeExec, int[] statusCode) { }
    /// <summary>
    /// Only the call with beforeExec set is noted, so each listing appears once.
    /// </summary>
    public void FireDirList(string connectionId, string user, string path, bool beforeExec, int[] statusCode) { if (beforeExec) Note("list " + path); }
    public void FireDirCreate(string connectionId, string user, string path, int fileType, long size, string owner, string ownerGroup, int permissions, long accessTime, long createTime, long modifiedTime, int fileFlags, int flagMask, string extra, bool beforeExec, int[] statusCode) { }
    public void FireDirRemove(string connectionId, string user, string path, bool beforeExec, int[] statusCode) { }
    public void FireFileOpen(string connectionId, string user, string path, int desiredAccess, int flags, int fileType, long size, string owner, string ownerGroup, int permissions, long accessTime, long createTime, long modifiedTime, int fileFlags, int flagMask, string extra, string[] handle, bool beforeExec, int[] statusCode) { if (beforeExec) Note("open " + path); }
    public void FireFileRead(string connectionId, string user, string handle, long fileOffset, int length, int[] statusCode) { }
    public void FireFileWrite(string connectionId, string user, string handle, long fileOffset, bool beforeExec, int[] statusCode) { }
    public void FireFileRename(string connectionId, string user, string path, string newPath, int flags, bool beforeExec, int[] statusCode) { }
    public void FireFileRemove(string connectionId, string user, string path, bool beforeExec, int[] statusCode) { }
    public void FireFileClose(string connectionId, string user, string path, string handle, int[] statusCode) { }
}

/// <summary>Each engine as its component's constructor creates it: the same arguments, the same default settings.</summary>
internal static class Engines
{
    /// <summary>
    /// Shared by the client engines, the tunnel and the server. SSH negotiation takes the first
    /// entry of the client's list that the server also offers, so the order sets the preference.
    /// </summary>
    const string Ciphers = "aes256-ctr,aes192-ctr,aes128-ctr,3des-ctr,arcfour256,arcfour128,arcfour,aes256-gcm@openssh.com,aes128-gcm@openssh.com,chacha20-poly1305@openssh.com";

    // The settings the SSH client components write alike (port 22, password login).
    static void Client(SshClient obj, int timeout)
    {
        obj.SetLocalPort(0);
        obj.SetUserAuthMode(2);
        obj.SetCompressionAlgorithms("none,zlib");
        obj.SetEncryptionAlgorithms(Ciphers);
        obj.SetSshHost("");
        obj.SetPassword("");
        obj.SetSshPort(22);
        obj.SetUser("");
        // The one setting that varies: Shell passes 0, the other components 60.
        obj.SetTimeoutUnits(timeout);
    }

    /// <summary>SFTPClient.</summary>
    public static TransferSession2 Sftp(SftpOwner owner)
    {
        var obj = new TransferSession2(owner, new object());
        ((ICharsetProvider)obj).D("RaldaRix");
        obj.o("9045");
        obj.SetLocalFile("");
        obj.SetOverwrite(false);
        obj.SetRemoteFile2("");
        obj.SetStartByte(0L);
        Client(obj, 60);
        return obj;
    }

    /// <summary>SCP.</summary>
    public static ScpClient Scp(ScpOwner owner)
    {
        var obj = new ScpClient(owner, new object());
        ((ICharsetProvider)obj).SetProductName("RaldaRix");
        obj.SetBuildNumber("9045");
        obj.SetFilePermissions("0600");
        obj.SetLocalFile("");
        obj.SetOverwriteEnabled(false);
        obj.SetRemoteFile("");
        obj.SetRemotePath("");
        Client(obj, 60);
        return obj;
    }

    /// <summary>SExec.</summary>
    public static CommandChannel Exec(ExecOwner owner)
    {
        var obj = new CommandChannel(owner, new object());
        obj.D("RaldaRix");
        obj.o("9045");
        Client(obj, 60);
        return obj;
    }

    /// <summary>SShell (its timeout defaults to 0).</summary>
    public static ProtocolEngine Shell(ExecOwner owner)
    {
        var obj = new ProtocolEngine(owner, new object());
        obj.D("RaldaRix");
        obj.o("9045");
        Client(obj, 0);
        return obj;
    }

    /// <summary>SSHClient (it also writes its algorithm lists).</summary>
    public static SshClient Channels(SshClientOwner owner)
    {
        var obj = new SshClient(owner, new object());
        obj.SetProductName("RaldaRix");
        obj.SetBuildNumber("9045");
        Client(obj, 60);
        obj.SetKexAlgorithms("curve25519-sha256,curve25519-sha256@libssh.org,diffie-hellman-group-exchange-sha256,diffie-hellman-group14-sha256,diffie-hellman-group16-sha512,diffie-hellman-group18-sha512,ecdh-sha2-nistp256,ecdh-sha2-nistp384,ecdh-sha2-nistp521,diffie-hellman-group-exchange-sha1,diffie-hellman-group14-sha1,diffie-hellman-group1-sha1,gss-group14-sha256-toWM5Slw5Ew8Mqkay+al2g==,gss-group16-sha512-toWM5Slw5Ew8Mqkay+al2g==,gss-nistp256-sha256-toWM5Slw5Ew8Mqkay+al2g==,gss-curve25519-sha256-toWM5Slw5Ew8Mqkay+al2g==,gss-group14-sha1-toWM5Slw5Ew8Mqkay+al2g==,gss-gex-sha1-toWM5Slw5Ew8Mqkay+al2g==");
        obj.SetMacAlgorithms("hmac-sha2-256,hmac-sha2-512,hmac-sha1,hmac-md5,hmac-ripemd160,hmac-sha1-96,hmac-md5-96,hmac-sha2-256-96,hmac-sha2-512-96,hmac-ripemd160-96,hmac-sha2-256-etm@openssh.com,hmac-sha2-512-etm@openssh.com,hmac-sha2-256-96-etm@openssh.com,hmac-sha2-512-96-etm@openssh.com,umac-64@openssh.com,umac-64-etm@openssh.com,umac-128@openssh.com,umac-128-etm@openssh.com");
        obj.SetPublicKeyAlgorithms("ssh-ed25519,ecdsa-sha2-nistp256,ecdsa-sha2-nistp384,ecdsa-sha2-nistp521,rsa-sha2-256,rsa-sha2-512,ssh-rsa,ssh-ed448,ssh-dss,x509v3-sign-rsa,x509v3-sign-dss");
        return obj;
    }

    /// <summary>SSHPlex (channel type 0, the shell, until the owner sets another).</summary>
    public static SecureTransferSession Plex(PlexOwner owner)
    {
        var obj = new SecureTransferSession(owner, new object());
        obj.SetProductName("RaldaRix");
        obj.SetBuildNumber("9045");
        obj.SetChannelType(0);
        obj.SetScpFilePermissions("0600");
        obj.SetLocalFile("");
        obj.SetOverwrite(false);
        obj.SetRemoteFileName("");
        obj.SetStartByte(0L);
        Client(obj, 60);
        return obj;
    }

    /// <summary>SSHTunnel.</summary>
    public static SshEngine2 Tunnel(TunnelOwner owner)
    {
        var obj = new SshEngine2(owner, new object());
        ((ICharsetProvider)obj).SetProductName("RaldaRix");
        obj.SetBuildNumber("9045");
        obj.SetDefaultEol(new byte[0]);
        obj.SetDefaultSingleLineMode(false);
        obj.SetDefaultTimeout(0);
        obj.SetKeepAlive(false);
        obj.SetLinger(true);
        // From here the values repeat those of Client through SshEngine2's own setters. The
        // timeout above is 0, as with Shell.
        obj.SetLocalPort(0);
        obj.SetSshAuthMode(2);
        obj.SetSshCompressionAlgorithms("none,zlib");
        obj.SetSshEncryptionAlgorithms(Ciphers);
        obj.SetSshForwardHost("");
        obj.SetSshForwardPort(0);
        obj.SetSshHost("");
        obj.SetSshPassword("");
        obj.SetSshPort(22);
        obj.SetSshUser("");
        return obj;
    }

    /// <summary>SSHReverseTunnel.</summary>
    public static SSHEngine Reverse(ReverseOwner owner)
    {
        var obj = new SSHEngine(owner, new object());
        obj.SetProductName("RaldaRix");
        obj.SetBuildNumber("9045");
        Client(obj, 60);
        return obj;
    }

    /// <summary>SFTPServer (it listens on port 22 until the owner sets another).</summary>
    public static SftpServer Server(ServerOwner owner)
    {
        var obj = new SftpServer(owner, new object());
        ((ICharsetProvider)obj).D("RaldaRix");
        ((ICharsetProvider)obj).o("9045");
        // These are the methods that ServerOwner.FireSSHUserAuthRequest judges.
        // Keyboard-interactive is not in the list.
        obj.SetAuthMethods("password,publickey");
        obj.SetDefaultTimeout(60);
        obj.SetKeyboardInteractiveMessage("");
        obj.SetLocalPort(22);
        obj.SetRootDirectory("");
        obj.SetSshCompressionAlgorithms("none,zlib");
        obj.SetSshEncryptionAlgorithms(Ciphers);
        return obj;
    }

    /// <summary>A private key file in PEM form as the engine reads it (what SSHCert takes; type 6, PEM key file).</summary>
    public static NativeCertificate Key(string pemFile)
    {
        return new NativeCertificate(6, pemFile, "", "*");
    }
}
