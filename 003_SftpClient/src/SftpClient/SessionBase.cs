/*
 * Holds process-wide security and crypto switches, along with each session's error, cancellation,
 * charset and disposal state, for derived session types. Static fields set by the static
 * constructor and by ProcessConfigAsync apply to every session, while instance fields belong to
 * one session. SetError records errors, and the first non-null one wins until ThrowPendingErrors
 * throws and clears it; cancellation is checked after both stored errors. The constructor needs a
 * non-null sync object and picks a charset mode from the default code page before any config call
 * reads or changes it.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;

namespace SftpClient
{
  internal class SessionBase : IDisposable
{
  /// <summary>
  /// Set only by the static constructor when the Mono runtime type can be loaded, and read through
  /// IsMono.
  /// </summary>
  protected static bool isMonoRuntime = false;
  /// <summary>
  /// Shared zero-length buffers for callers that need an empty array without allocating one.
  /// </summary>
  public static byte[] emptyBytes = new byte[0];
  public static char[] emptyChars = new char[0];
  /// <summary>
  /// UTC start of Unix time, for converting Unix timestamps to DateTime.
  /// </summary>
  public static readonly DateTime unixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

  /// <summary>
  /// Replaces the token checked by ThrowIfCancelled, CancelIfRequested and ThrowPendingErrors.
  /// Until this is called, the token is None and never reports cancellation.
  /// </summary>
  public void SetCancellationToken(CancellationToken token)
  {
    cancellationToken = token;
  }
  public void ThrowIfCancelled()
  {
    if (cancellationToken.IsCancellationRequested)
    {
      throw new TaskCanceledException("Task canceled.");
    }
  }
  /// <summary>
  /// Unlike ThrowIfCancelled, this records the cancellation as the pending error and returns true
  /// instead of throwing, so the caller can unwind and let ThrowPendingErrors raise it later.
  /// </summary>
  public bool CancelIfRequested()
  {
    if (cancellationToken.IsCancellationRequested)
    {
      SetError(new TaskCanceledException("Task canceled."));
      return true;
    }
    return false;
  }

  /// <summary>
  /// Guards pendingError against concurrent SetError, GetError and ThrowPendingErrors calls.
  /// </summary>
  private object errorLock = new object();
  /// <summary>
  /// Null clears the pending error. Otherwise only the first error is kept, so later errors do not
  /// hide the original cause. An error that is not an SshException is wrapped, e.g. an IOException
  /// becomes new SshException(io).
  /// </summary>
  public virtual void SetError(System.Exception error)
  {
    lock (errorLock)
    {
      if (error == null)
        pendingError = null;
      else if (pendingError == null)
        pendingError = error is SshException ? (SshException)error : new SshException(error);
    }
  }

  protected internal SshException GetError()
  {
    lock (errorLock)
    {
      return pendingError;
    }
  }

  /// <summary>
  /// Throws at most one error per call: pendingError first, else pendingErrorNext, else a
  /// cancellation. Each finally block clears its field as the throw leaves, so the next call moves
  /// on to the following source instead of rethrowing the same error.
  /// </summary>
  protected internal void ThrowPendingErrors()
  {
    lock (errorLock)
    {
      if (pendingError != null) {
        try {
          throw pendingError;
        } finally {
          pendingError = null;
        }
      }
      if (pendingErrorNext != null) {
        try {
          throw pendingErrorNext;
        } finally {
          pendingErrorNext = null;
        }
      }
      ThrowIfCancelled();
    }
  }

  internal CancellationToken cancellationToken = CancellationToken.None;

  /// <summary>
  /// Only yields once, so awaiting it completes asynchronously. It is virtual, so a derived session
  /// can replace it.
  /// </summary>
  public virtual async Task RunAsync()
  {
    await Task.Yield();
  }

  public static bool IsMono()
  {
    return SessionBase.isMonoRuntime;
  }

  /// <summary>
  /// Casting the platform to 0 matches PlatformID.Win32S, so Win32S also counts as Windows along
  /// with Win32NT, Win32Windows and WinCE.
  /// </summary>
  public static bool IsWindows()
  {
    return (Environment.OSVersion.Platform == PlatformID.Win32NT) ||
           ((int)Environment.OSVersion.Platform == 0) ||
           (Environment.OSVersion.Platform == PlatformID.Win32Windows) ||
          (Environment.OSVersion.Platform == PlatformID.WinCE);
  }

  public static bool IsMacOS()
  {
    return Environment.OSVersion.Platform == PlatformID.MacOSX;
  }

  /// <summary>
  /// Enabling the platform security API is refused under Mono on non-Windows systems, and disabling
  /// is always accepted. The setting is static, so it changes every session in the process.
  /// </summary>
  public static void SetUsePlatformSecurityApi(bool value)
  {
    if (value)
    {
      string ExceptionString = "The 'UsePlatformSecurityAPI' functionality is unavailable in current platform.";
      if (SessionBase.IsMono() && !SessionBase.IsWindows()) throw new SshException(702, ExceptionString);
    }
    SessionBase.usePlatformSecurityApi = value;
  }

  /// <summary>
  /// Sets or clears only bit 0. Since -2 has every bit set except bit 0, the other bits in flags
  /// are kept.
  /// </summary>
  public void SetFlag(bool value)
  {
    if (value) flags |= 1; else flags &= -2;
  }

  /// <summary>
  /// Overwrites every bit, including bit 0 set by SetFlag.
  /// </summary>
  public void SetFlags(int value)
  {
    flags = value;
  }

  /// <summary>
  /// True when any flag bit is set or the platform security API is switched off.
  /// </summary>
  public bool RequiresSecureFallback()
  {
    return flags != 0 || !usePlatformSecurityApi;
  }

  /// <summary>
  /// Stores the value in charsetValue only. GetCharset reads from settings, which SetCharsetOption
  /// changes.
  /// </summary>
  public virtual void SetCharset(string value)
  {
    charsetValue = value;
  }

  public virtual void SetEncoding(string value)
  {
    encodingValue = value;
  }

  public bool isClosed = false;
  /// <summary>
  /// Holds the charset and charset mode read by GetCharset and GetCharsetMode.
  /// </summary>
  protected internal ParameterStore settings = new ParameterStore(false);

  protected internal SshException pendingError = null;
  /// <summary>
  /// Secondary pending error, thrown by ThrowPendingErrors only when pendingError is null.
  /// </summary>
  protected internal SshException pendingErrorNext = null;
  protected internal string charsetValue = "";
  protected internal string encodingValue = "";
  protected internal bool isDisposed = false;
  /// <summary>
  /// Set through SetSyncObject, which rejects null.
  /// </summary>
  protected internal object syncObject = null;
  protected internal int flags = 0;

  /// <summary>
  /// The sync object is set before the charset mode, and a null object throws, so a session cannot
  /// be built without one. Both calls are virtual, so a derived override runs before the derived
  /// constructor body.
  /// </summary>
  protected internal SessionBase(object obj)
  {
    SetSyncObject(obj);
    SetCharsetMode(ResolveCodePage());
  }

  /// <summary>
  /// Runs only when Dispose was never called, because Dispose suppresses finalization. Any
  /// exception is swallowed so it cannot escape the finalizer thread.
  /// </summary>
  ~SessionBase()
  {
    try
    {
      Dispose();
    }
    catch
    {
      // This should be wrapped in a try/ignore, as you run the very
      // real risk of having an exception thrown from within the Dispose.
    }
  }

  /// <summary>
  /// DisposeManaged gets true on the first call and false on later ones, so overrides can release
  /// resources once. isDisposed is set and finalization is suppressed even if DisposeManaged
  /// throws.
  /// </summary>
  public void Dispose()
  {
    try
    {
      DisposeManaged(!isDisposed);
    }
    finally
    {
      isDisposed = true;
      // this ensures that we suppress finialization on our object even when
      // the subclass doesn't explicitly call this routine.
      GC.SuppressFinalize(this);
    }
  }

  public virtual void DisposeManaged(bool disposing)
  {
  }

  public object GetSyncObject()
  {
    return syncObject;
  }

  public virtual void SetSyncObject(object lock_object)
  {
    if (lock_object == null)
    {
      throw new SshException(202, "Synchronization object cannot be null.");
    }
    syncObject = lock_object;
  }

  /// <summary>
  /// Returns 1 when the default encoding's code page is 932 and 0 otherwise; the constructor passes
  /// the result to SetCharsetMode.
  /// </summary>
  protected internal virtual int ResolveCodePage()
  {

    if (StringUtil.DefaultEncoding().CodePage == 932) // shift_jis
      return 1; //ASCII;
    else
      return 0; //Unicode;
  }

  public virtual void SetLegacyFlag(bool value)
  {
  }

  public virtual bool IsLegacy()
  {
    return false;
  }

  public virtual void SetCharsetMode(int value)
  {
    settings.SetMode(value);
  }

  public virtual int GetCharsetMode()
  {
    return settings.GetMode();
  }

  public virtual void SetCharsetOption(String value)
  {
    settings.SetCharset(value);
  }

  public virtual String GetCharset()
  {
    return settings.GetCharset();
  }

  /// <summary>
  /// Each branch reads the value when the request is a query and writes it otherwise, and writes
  /// return an empty string. Most properties are static, so a write through one session affects all
  /// sessions, while charset and charsetmode go to this session's settings. Names are matched in
  /// order, and an unmatched name throws code 202.
  /// </summary>
  protected internal virtual async Task<string> ProcessConfigAsync(ConfigurationRequest request)
  {
    if (request.IsProperty("UsePlatformSecurityAPI"))
    {
      if (request.IsQuery())
      {
        return SessionBase.usePlatformSecurityApi.ToString() ?? "";
      }
      else
      {
        SessionBase.SetUsePlatformSecurityApi(request.GetBool());
      }
    }
    else if (request.IsProperty("UseInternalSecurityAPI") || request.IsProperty("UseManagedSecurityAPI"))
    {
      // Both names are the inverse of UsePlatformSecurityAPI: a query returns the negated flag,
      // and setting true turns the platform API off.
      if (request.IsQuery())
      {
        return (!SessionBase.usePlatformSecurityApi).ToString() ?? "";
      }
      else
      {
        SessionBase.SetUsePlatformSecurityApi(!request.GetBool());
      }
    }
    else if (request.IsProperty("UsePlatformCryptoAPI"))
    {
      // cryptoApiMode is one value shared with UseInternalCryptoAPI. Setting either property to
      // true selects 1 or 2, and setting either to false resets it to 0, which also clears the
      // other property's choice.
      if (request.IsQuery())
      {
        return SessionBase.cryptoApiMode == 1 ? "True" : "False";
      }
      else
      {
        SessionBase.cryptoApiMode = request.GetBool() ? 1 : 0;
      }
    }
    else if (request.IsProperty("UseInternalCryptoAPI"))
    {
      if (request.IsQuery())
      {
        return SessionBase.cryptoApiMode == 2 ? "True" : "False";
      }
      else
      {
        SessionBase.cryptoApiMode = request.GetBool() ? 2 : 0;
      }
    }
    else if (request.IsProperty("Allow3DESInFIPS"))
    {
      if (request.IsQuery())
      {
        return SessionBase.allow3Des.ToString() ?? "";
      }
      else
      {
        SessionBase.allow3Des = request.GetBool();
      }
    }
    else if (request.IsProperty("UseFIPSCompliantAPI"))
    {
      if (request.IsQuery())
      {
        return SessionBase.useFipsMode.ToString() ?? "";
      }
      else
      {
        // Besides storing the flag, this pushes it into the registry; the query above reads only
        // the static flag.
        SessionBase.useFipsMode = request.GetBool();
        CryptoProviderRegistry.SetFipsMode(SessionBase.useFipsMode);
      }
    }
    else if (request.IsProperty("CryptoProvider"))
    {
      if (request.IsQuery())
      {
        return CryptoProviderRegistry.GetCurrent().GetName();
      }
      else
      {
        CryptoProviderRegistry.Select(request.GetValue());
      }
    }
    else if (request.IsProperty("charset") || request.IsProperty("encoding"))
    {
      // Both charset and encoding map to settings, not to charsetValue or encodingValue.
      if (request.IsQuery())
      {
        return this.GetCharset();
      }
      else
      {
        this.SetCharsetOption(request.GetString());
      }
    }
    else if (request.IsProperty("charsetmode"))
    {
      if (request.IsQuery())
      {
        return this.GetCharsetMode().ToString() ?? "";
      }
      else
      {
        this.SetCharsetMode(request.GetInt());
      }
    }
    else if (request.IsProperty("AllowWeakAlgorithms"))
    {
      if (request.IsQuery())
      {
        return SessionBase.allowWeakAlgorithms.ToString() ?? "";
      }
      else
      {
        SessionBase.allowWeakAlgorithms = request.GetBool();
      }
    }
    else if (request.IsProperty(""))
    {
      if (request.IsQuery())
      {
        return SessionBase.useManagedRng.ToString() ?? "";
      }
      else
      {
        SessionBase.useManagedRng = request.GetBool();
      }
    }
    else if (request.IsProperty("RNGAlgorithm"))
    {
      if (request.IsQuery())
      {
        return SessionBase.rngAlgorithm.ToString() ?? "";
      }
      else
      {
        SessionBase.rngAlgorithm = request.GetInt();
      }
    }
    else
    {
      throw new SshException(202, "Unknown config property name \"" + request.GetName() + "\".");
    }
    return "";
  }

  /// <summary>
  /// Builds a request from the key alone and passes it through ProcessConfigAsync.
  /// </summary>
  public virtual async Task<string> GetConfigAsync(string key)
  {
    return await ProcessConfigAsync(new ConfigurationRequest(key));
  }

  /// <summary>
  /// A null error means success and is reported as code 0 with OK.
  /// </summary>
  public virtual void ReportError(SshException error)
  {
    if (error != null)
    {
      OnStatus(error.GetCode(), error.GetDescription());
    }
    else
    {
      OnStatus(0, "OK");
    }
  }

  public virtual void OnStatus(int code, string description)
  {
  }

  public virtual int GetLength(string value)
  {
    return value.Length;
  }

  public virtual int CompareOrdinal(string first, string second)
  {
    return string.Compare(first, second, StringComparison.Ordinal);
  }

  /// <summary>
  /// Lowercases both strings with the invariant culture and compares them ordinally, so the result
  /// does not depend on the current culture. For example, "ABC" against "abd" compares "abc" with
  /// "abd" and gives a negative value.
  /// </summary>
  public virtual int CompareIgnoreCase(string first, string second)
  {
    return CompareOrdinal(first.ToLower(CultureInfo.InvariantCulture), second.ToLower(CultureInfo.InvariantCulture));
  }

  /// <summary>
  /// Compares at most length characters of each lowercased string. With length 3, "FileA" and
  /// "fileB" both cut to "fil" and compare equal. The Math.Min clamps keep the cut within shorter
  /// strings.
  /// </summary>
  public virtual int CompareIgnoreCaseLength(string first, string second, int length)
  {
    int firstLength = Math.Min(first.Length, length);
    int secondLength = Math.Min(second.Length, length);
    return CompareOrdinal(StringUtil.Substring(first.ToLower(CultureInfo.InvariantCulture), 0, firstLength), StringUtil.Substring(second.ToLower(CultureInfo.InvariantCulture), 0, secondLength));
  }

  /// <summary>
  /// Case-sensitive form of CompareIgnoreCaseLength. A string shorter than length is compared
  /// whole, so "ab" against "abc" with length 5 still sorts "ab" first.
  /// </summary>
  public virtual int CompareOrdinalLength(string first, string second, int length)
  {
    int firstLength = Math.Min(first.Length, length);
    int secondLength = Math.Min(second.Length, length);
    return CompareOrdinal(StringUtil.Substring(first, 0, firstLength), StringUtil.Substring(second, 0, secondLength));
  }

  /// <summary>
  /// Process-wide. The static constructor turns it off under Mono on non-Windows systems.
  /// </summary>
  public static bool usePlatformSecurityApi = true;
  public static int cryptoApiMode = 0; // Indicates which cryptographic API (Platform or Internal) to use
  // 0 (Unknown), 1 (Platform), 2 (Internal)

  public static bool useFipsMode = false;
  public static bool allow3Des = false;
  protected internal static bool allowWeakAlgorithms = true;
  protected internal static bool useManagedRng = true;

  /// <summary>
  /// Read and written only through the RNGAlgorithm config property.
  /// </summary>
  protected internal static int rngAlgorithm = 1;

  public static byte[] carriageReturnByte = new byte[1] { 13 }; // '\r'
  public static byte[] lineFeedByte = new byte[1] { 10 }; // '\n'
  public static byte[] crlfBytes = new byte[2] { 13, 10 }; // "\r\n";
  public static byte[] doubleCrlfBytes = new byte[4] { 13, 10, 13, 10 };
  public static string newLine = "\r\n";
  /// <summary>
  /// Static field initializers run in textual order, so newLine is already set when StringUtil
  /// encodes it here.
  /// </summary>
  public static byte[] newLineBytes = StringUtil.GetBytes(newLine);

  public static string backslash = "\\";

  /// <summary>
  /// Field initializers run before this body, so the Mono check here can override
  /// usePlatformSecurityApi's default of true. Any exception from the configuration lookup is
  /// ignored.
  /// </summary>
  static SessionBase()
  {
    try
    {
      System.Configuration.ConfigurationSettings.GetConfig("");
    }
    catch (Exception)
    {
    }

    // Check for Mono Runtime environment
    try {
      // Type.GetType returns null when the type does not exist, so only Mono sets the flag. On
      // Mono, the platform security API stays on only under Windows.
      Type monoRuntimeType = Type.GetType("Mono.Runtime");
      if (monoRuntimeType != null) {
        isMonoRuntime = true;
        usePlatformSecurityApi = SessionBase.IsWindows();
      }
    } catch (TypeLoadException) {
      /* ignore */
    }
  }
}
}
