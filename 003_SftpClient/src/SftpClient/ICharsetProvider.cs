// Some pieces read the shared constants through the names ByteConstants and PlatformInfo.
global using ByteConstants = SftpClient.ICharsetProvider;
global using PlatformInfo = SftpClient.ICharsetProvider;
using System;

namespace SftpClient {
  /// <summary>
  /// The root of the sync engine's objects: SessionBase (charset, lock object, pending error,
  /// process-wide security settings) under the names the sync pieces call, and the Config pipeline
  /// they override: GetOrSetConfig, GetConfigValue, ReadProperty and dR, each passing on what it
  /// does not know to the next; the last one answers the shared settings.
  /// </summary>
  internal class ICharsetProvider : SessionBase {
    private string productName = "";
    private string buildNumber = "";

    protected internal ICharsetProvider() : this(null) {}

    protected internal ICharsetProvider(object syncObject) : base(syncObject ?? new object()) {}

    // Shared settings and constants under their sync names.
    public static byte[] izg { get { return emptyBytes; } }
    public static byte[] EmptyBytes { get { return emptyBytes; } }
    public static byte[] Empty { get { return emptyBytes; } }
    public static bool izj { get { return useFipsMode; } }
    public static bool FipsMode { get { return useFipsMode; } }
    public static bool FipsModeEnabled { get { return useFipsMode; } }
    public static int CryptoApiMode { get { return cryptoApiMode; } }
    public static int RngAlgorithm { get { return rngAlgorithm; } }
    public static bool AllowWeakAlgorithms { get { return allowWeakAlgorithms; } }
    public static bool Allow3Des { get { return allow3Des; } }
    public static bool UsePlatformSecurityApi { get { return usePlatformSecurityApi; } }
    public static byte[] LineFeed { get { return lineFeedByte; } }
    public static byte[] s { get { return lineFeedByte; } }
    public static byte[] CrLf { get { return crlfBytes; } }
    /// <summary>Text files on this machine end lines with CR LF, on the server with LF.</summary>
    public static byte[] DefaultLocalEol { get { return crlfBytes; } }
    public static byte[] DefaultServerEol { get { return lineFeedByte; } }
    public static string PathSeparator { get { return backslash; } }
    /// <summary>Kerberos (GSSAPI) goes through SSPI, which only Windows has.</summary>
    public static bool GssapiEnabled { get { return IsGssapiSupported(); } }
    public static bool LimitDhGroupSize = false;

    public static bool W() { return IsWindows(); }
    public static bool y() { return IsMono(); }
    public static bool IsUnixPlatform() { return !IsWindows(); }
    public static bool IsGssapiSupported() { return IsWindows(); }

    // The lock object, the pending error and the disposed flag under their sync names.
    protected internal object izr { get { return syncObject; } }
    protected internal object SyncRoot { get { return syncObject; } }
    protected internal object _syncRoot { get { return syncObject; } }
    protected internal object syncRoot { get { return syncObject; } }
    protected internal object protocolLock { get { return syncObject; } }
    protected internal SshException PendingSessionError { get { return pendingError; } set { pendingError = value; } }
    protected internal bool IsDisposed { get { return isDisposed; } }

    public object GetSyncRoot() { return syncObject; }
    public void SetSyncRoot(object lockObject) { SetSyncObject(lockObject); }
    public object o() { return syncObject; }
    public virtual void dY(object lockObject) { SetSyncObject(lockObject); }

    public string D() { return GetCharset(); }
    public void D(string name) { SetProductName(name); }
    public void SetProductName(string name) { productName = name ?? ""; }
    public string GetProviderName() { return productName; }
    public string b() { return productName; }
    public void SetBuildNumber(string number) { buildNumber = number ?? ""; }
    public void o(string number) { SetBuildNumber(number); }

    public void I(Exception error) { SetError(error); }
    public void CheckPendingErrorsAndEvents() { ThrowPendingErrors(); ProcessEvents(); }
    /// <summary>Handles input that waits for this thread (a wait's CheckPendingErrorsAndEvents()); ClientConnection2 hands on its socket's.</summary>
    protected internal virtual void ProcessEvents() {}
    public int h(string first, string second) { return CompareIgnoreCase(first, second); }

    /// <summary>Reports an error to whoever listens; nothing does here.</summary>
    public virtual void RaiseError(int code, string message) {}
    /// <summary>MarkupParser's report of a parse error it goes on past (SessionBase's OnStatus).</summary>
    public virtual void ReportError(int code, string message) { OnStatus(code, message); }
    /// <summary>Sets the charset (SessionBase's SetCharsetOption).</summary>
    public void g(string charset) { SetCharsetOption(charset); }

    public virtual void Reset(bool all) {}
    public virtual void Release(bool all) {}
    public virtual void SetGuiAvailable(bool value) {}
    public virtual bool IsGuiAvailable() { return false; }

    public virtual void Dispose(bool disposing) {}
    public override void DisposeManaged(bool disposing) { Dispose(disposing); }

    /// <summary>The components' Config(string).</summary>
    public string GetOrSetConfig(string setting) { return GetOrSetConfig(new ChannelRequest(setting)); }

    protected internal virtual string GetOrSetConfig(ChannelRequest request) { return GetConfigValue(request); }
    protected internal virtual string GetConfigValue(ChannelRequest request) { return ReadProperty(request); }
    protected internal virtual string ReadProperty(ChannelRequest request) { return dR(request); }

    /// <summary>The settings every engine object shares (SessionBase's ProcessConfigAsync, run in line).</summary>
    protected internal virtual string dR(ChannelRequest request) {
      return ProcessConfigAsync(request).GetAwaiter().GetResult();
    }
  }
}
