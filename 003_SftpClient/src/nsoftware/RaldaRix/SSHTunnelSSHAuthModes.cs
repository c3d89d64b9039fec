using System.Security;

namespace nsoftware.RaldaRix {
  /// <summary>Authentication modes supported by the class.</summary>
  public enum SSHTunnelSSHAuthModes {
    /// <summary>
    /// Numbering matches the other SSH auth mode enums; a default-initialized field is 0, which is
    /// amNone.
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
