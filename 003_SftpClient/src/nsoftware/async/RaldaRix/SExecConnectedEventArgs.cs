namespace nsoftware.@async.RaldaRix
{
  using System;
  using System.Linq;
  using System.ComponentModel;

  using nsoftware.RaldaRix;

  /// <summary>
  ///   The SExecConnectedEventArgs type.
  /// </summary>
  public class SExecConnectedEventArgs : System.EventArgs
  {

  /// <summary>
  /// Status code from the server.
  /// </summary>
    public int StatusCode { 
      get {
        return _StatusCode;
      }
    }
    /// <summary>
    /// Charset is the encoding name that byte fields are decoded with; null leaves the choice to
    /// the decoder.
    /// </summary>
    internal string Charset = null;

    /// <summary>
    /// Zero until the component fills it in; handlers only read it.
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
    /// Null if the server sent no status line.
    /// </summary>
    internal string _Description = null;
  }
}
