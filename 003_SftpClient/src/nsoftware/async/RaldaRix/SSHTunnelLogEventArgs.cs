/*
 * Carries one log entry, with its numeric level, message text and log type, read-only for
 * handlers.
 */
using System;

namespace nsoftware.@async.RaldaRix {
public class SSHTunnelLogEventArgs : EventArgs {

  internal String Charset = null;
  public int LogLevel { get { return _LogLevel; } }
  internal int _LogLevel = 0;
  public String Message { get { return _Message; } }
  internal String _Message = null;
  public String LogType { get { return _LogType; } }
  internal String _LogType = null;
}}
