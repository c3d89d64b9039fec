namespace nsoftware.@async.RaldaRix {
  /// <summary>Authentication modes supported by the class.</summary>
  public enum SSHTunnelSSHAuthModes {
    /// <summary>
    /// Keep the values identical to the other SSHTunnelSSHAuthModes enum so a value means the same
    /// mode in both namespaces.
    /// </summary>
    amNone = 0, // none
    amMultiFactor = 1, // multi-factor
    amPassword = 2, // password authentication
    amPublicKey = 3, // public key authentication
    amKeyboardInteractive = 4, // keyboard interactive
    amGSSAPIWithMic = 5, // GSSAPI with MIC
    amGSSAPIKeyex = 6, // GSSAPI key exchange
    amCustom = 99, // User-defined
  }
}
