namespace nsoftware.RaldaRix {
	using System;

/// <summary>
/// Raised for log output. LogType and LogLevel let handlers filter messages without parsing
/// Message.
/// </summary>
public class SSHReverseTunnelLogEventArgs : EventArgs {
  internal String Charset = null;
  public SSHReverseTunnelLogEventArgs() { }
  internal int _LogLevel = (int) 0;
  internal String _Message = null;
  internal String _LogType = null;

  /// <summary>
  /// The level of the log message.
  /// </summary>
	public int LogLevel { get { return _LogLevel; } }

  /// <summary>
  /// The contents of the log message.
  /// </summary>
	public string Message { get { return _Message; } }

  /// <summary>
  /// The type of log message.
  /// </summary>
	public string LogType { get { return _LogType; } }

}
}
