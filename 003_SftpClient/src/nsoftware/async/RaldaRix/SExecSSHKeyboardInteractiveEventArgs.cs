namespace nsoftware.@async.RaldaRix
{
  using System;
  using System.Linq;

  using nsoftware.RaldaRix;

  /// <summary>
  ///   The SExecSSHKeyboardInteractiveEventArgs type.
  /// </summary>
  public class SExecSSHKeyboardInteractiveEventArgs : System.EventArgs
  {
    /// <summary>
    /// Only Response can be written; the server-supplied fields are read-only.
    /// </summary>
    internal string Charset = null;
  /// <summary>
  /// The name string sent from the server.
  /// </summary>
    internal string _Name = null;
    public string Name { 
      get {
        return _Name;
      }
    }
  /// <summary>
  /// The instructions string sent from the server.
  /// </summary>
    internal string _Instructions = null;
    public string Instructions { 
      get {
        return _Instructions;
      }
    }
  /// <summary>
  /// The prompt string sent from the server.
  /// </summary>
    internal string _Prompt = null;
    public string Prompt { 
      get {
        return _Prompt;
      }
    }
  /// <summary>
  /// Response to the prompt from the user.
  /// </summary>
    internal string _Response = null;
    /// <summary>
    /// The handler sets this; it stays null if no handler answers the prompt.
    /// </summary>
    public string Response { 
      get {
        return _Response;
      }
      set {
        _Response = value;
      }
    }
  /// <summary>
  /// Setting for echoing the user response to the prompt
  /// </summary>
    internal bool _EchoResponse = false;
    /// <summary>
    /// Defaults to false unless the server requests echo.
    /// </summary>
    public bool EchoResponse { 
      get {
        return _EchoResponse;
      }
    }
  }
}
