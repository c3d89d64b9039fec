namespace nsoftware.@async.RaldaRix
{
  using System;
  using System.Linq;
  using System.ComponentModel;

  using nsoftware.RaldaRix;

  /// <summary>
  ///   The SExecConnectionStatusEventArgs type.
  /// </summary>
  public class SExecConnectionStatusEventArgs : System.EventArgs
  {
  /// <summary>
  /// A description of the event.
  /// </summary>
    public string ConnectionEvent { 
      get {
        return _ConnectionEvent;
      }
    }
    /// <summary>
    /// Kept on every event-args type so decoded text properties share a single encoding choice.
    /// </summary>
    internal string Charset = null;

    /// <summary>
    /// Stays null unless the component sets it before raising the event.
    /// </summary>
    internal string _ConnectionEvent = null;
  /// <summary>
  /// Status code from the server.
  /// </summary>
    public int StatusCode { 
      get {
        return _StatusCode;
      }
    }
    /// <summary>
    /// Read-only to handlers; set internally before the event fires.
    /// </summary>
    internal int _StatusCode = 0;
  /// <summary>
  /// Status line from the server.
  /// </summary>
    public string Description { 
      get {
        return _Description;
      }
    }
    internal string _Description = null;
  }
}
