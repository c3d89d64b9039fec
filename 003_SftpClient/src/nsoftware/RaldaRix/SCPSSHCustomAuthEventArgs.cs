namespace nsoftware.RaldaRix {
  using System;

  /// <summary>A custom SSH authentication request; set Packet to answer.</summary>
  public class SCPSSHCustomAuthEventArgs : EventArgs {
    internal string Charset = null;
    internal string _Packet = null;

    public string Packet { get { return _Packet; } set { _Packet = value; } }
  }
}
