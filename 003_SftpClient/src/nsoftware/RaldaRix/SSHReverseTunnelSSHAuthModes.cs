using System.Security;

namespace nsoftware.RaldaRix {
  /// <summary>Authentication modes supported by the class.</summary>
  public enum SSHReverseTunnelSSHAuthModes {
    /// <summary>
    /// Numbering matches the other SSH auth mode enums; keep them in step so a value means the same
    /// mode in every class.
    /// </summary>
    amNone = 0, // (default) none
    amMultiFactor = 1, // multi-factor
    amPassword = 2, // password authentication
    amPublicKey = 3, // public key authentication
    amKeyboardInteractive = 4, // keyboard interactive
    amGSSAPIWithMic = 5, // GSSAPI with MIC
    amGSSAPIKeyex = 6, // GSSAPI key exchange
    amCustom = 99, // User-defined
  }
}
