namespace nsoftware.RaldaRix {
  using System;

  /// <summary>A log message.</summary>
  public class CertMgrLogEventArgs : EventArgs {
    /// <summary>
    /// No property reads Charset; all three values are read-only to handlers.
    /// </summary>
    internal string Charset = null;
    internal int _LogLevel = 0;
    internal string _Message = null;
    internal string _LogType = null;

    public int LogLevel { get { return _LogLevel; } }
    public string Message { get { return _Message; } }
    public string LogType { get { return _LogType; } }
  }
}
