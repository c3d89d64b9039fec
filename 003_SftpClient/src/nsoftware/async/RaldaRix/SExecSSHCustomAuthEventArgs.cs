namespace nsoftware.@async.RaldaRix
{
  using System;

  using nsoftware.RaldaRix;

  /// <summary>
  ///   The SExecSSHCustomAuthEventArgs type.
  /// </summary>
  public class SExecSSHCustomAuthEventArgs : System.EventArgs
  {
    internal string Charset = null;
  /// <summary>
  /// The next SSH auth packet.
  /// </summary>
    internal string _Packet = null;
    /// <summary>
    /// Writable, so a handler can replace the packet that will be sent next.
    /// </summary>
    public string Packet { 
      get {
        return _Packet;
      }
      set {
        _Packet = value;
      }
    }
  }
}
