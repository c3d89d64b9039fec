/*
 * Passes one log entry to handlers as a numeric level, a message and a log type string, all
 * read-only to handlers.
 */
using System;
using nsoftware.@async.RaldaRix;

#pragma warning disable 1591

namespace nsoftware.@async.RaldaRix {
  public class SSHPlexLogEventArgs : EventArgs {

    public int LogLevel {
      get { return _LogLevel; }
    }
    internal int _LogLevel;
    
    public string Message {
      get { return _Message; }
    }
    internal string _Message;
    
    public string LogType {
      get { return _LogType; }
    }
    internal string _LogType;
    

    internal String Charset = null; //sent from containing component
    }
}
