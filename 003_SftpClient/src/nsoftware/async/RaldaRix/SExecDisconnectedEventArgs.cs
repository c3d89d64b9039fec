namespace nsoftware.@async.RaldaRix
{
  using System;
  using System.Linq;
  using System.ComponentModel;

  using nsoftware.RaldaRix;

  /// <summary>
  ///   The SExecDisconnectedEventArgs type.
  /// </summary>
  public class SExecDisconnectedEventArgs : System.EventArgs
  {

  /// <summary>
  /// Status code from the server.
  /// </summary>
    public int StatusCode { 
      get {
        return _StatusCode;
      }
    }
    internal string Charset = null;

    /// <summary>
    /// Zero by default; meaningful only once assigned by the component.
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
    /// <summary>
    /// May be null when the connection closed without a status line.
    /// </summary>
    internal string _Description = null;
  }
}
