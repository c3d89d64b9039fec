using System.Security;

namespace nsoftware.RaldaRix {
  /// <summary>Authentication modes supported by the class.</summary>
  public enum SSHPlexSSHAuthModes {
    /// <summary>
    /// Values are explicit and amCustom sits apart at 99, so new modes can be added at 7 and above
    /// without shifting any existing number.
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
