namespace nsoftware.@async.RaldaRix
{
  using System;

  using nsoftware.RaldaRix;

  /// <summary>
  ///   The SExecLogEventArgs type.
  /// </summary>
  public class SExecLogEventArgs : System.EventArgs
  {

    internal string Charset = null;

    /// <summary>
    /// Defaults to zero until the component assigns a level.
    /// </summary>
    internal int _LogLevel = 0;
  /// <summary>
  /// The log level for the current message.
  /// </summary>
    public int LogLevel { 
      get {
        return _LogLevel;
      }
    }
    /// <summary>
    /// Null when no message text was supplied.
    /// </summary>
    internal string _Message = null;
  /// <summary>
  /// The message being logged.
  /// </summary>
    public string Message { 
      get {
        return _Message;
      }
    }
    /// <summary>
    /// Null unless the component classifies the message.
    /// </summary>
    internal string _LogType = null;
  /// <summary>
  /// The type of message being logged
  /// </summary>
    public string LogType { 
      get {
        return _LogType;
      }
    }
  }
}
