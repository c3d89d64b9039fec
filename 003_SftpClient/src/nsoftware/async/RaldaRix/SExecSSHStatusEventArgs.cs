namespace nsoftware.@async.RaldaRix
{
  using System;

  using nsoftware.RaldaRix;

  /// <summary>
  ///   The SExecSSHStatusEventArgs type.
  /// </summary>
  public class SExecSSHStatusEventArgs : System.EventArgs
  {

    internal string Charset = null;

    /// <summary>
    /// Null unless the component sets a message.
    /// </summary>
    internal string _Message = null;
  /// <summary>
  /// A status message describing progress in the SSH exchange.
  /// </summary>
    public string Message { 
      get {
        return _Message;
      }
    }
  }
}
