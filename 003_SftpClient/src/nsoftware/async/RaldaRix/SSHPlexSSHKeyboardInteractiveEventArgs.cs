using System;
using nsoftware.@async.RaldaRix;

#pragma warning disable 1591

namespace nsoftware.@async.RaldaRix {
  /// <summary>
  /// Presents one keyboard-interactive prompt to handlers with its name, instructions, prompt text
  /// and echo flag, and lets the handler supply an answer.
  /// </summary>
  public class SSHPlexSSHKeyboardInteractiveEventArgs : EventArgs {

    public string Name {
      get { return _Name; }
    }
    internal string _Name;
    
    public string Instructions {
      get { return _Instructions; }
    }
    internal string _Instructions;
    
    public string Prompt {
      get { return _Prompt; }
    }
    internal string _Prompt;
    
    /// <summary>
    /// The only writable property here: the handler sets its reply on this args object.
    /// </summary>
    public string Response {
      get { return _Response; }
      set { _Response = value; }
    }
    internal string _Response;
    
    /// <summary>
    /// A read-only flag telling the handler whether the prompt asked for the response to be echoed.
    /// </summary>
    public bool EchoResponse {
      get { return _EchoResponse; }
    }
    internal bool _EchoResponse;
    

    internal String Charset = null; //sent from containing component
    }
}
