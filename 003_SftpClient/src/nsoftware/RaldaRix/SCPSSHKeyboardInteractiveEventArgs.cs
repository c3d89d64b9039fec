namespace nsoftware.RaldaRix {
  using System;

  /// <summary>A keyboard-interactive prompt; set Response to answer.</summary>
  public class SCPSSHKeyboardInteractiveEventArgs : EventArgs {
    internal string Charset = null;
    internal string _Name = null;
    internal string _Instructions = null;
    internal string _Prompt = null;
    internal string _Response = null;
    internal bool _EchoResponse = false;

    public string Name { get { return _Name; } }
    public string Instructions { get { return _Instructions; } }
    public string Prompt { get { return _Prompt; } }
    /// <summary>
    /// Response is the only settable value, and a handler answers the prompt by assigning it.
    /// EchoResponse stays false unless the component sets it.
    /// </summary>
    public string Response { get { return _Response; } set { _Response = value; } }
    public bool EchoResponse { get { return _EchoResponse; } }
  }
}
