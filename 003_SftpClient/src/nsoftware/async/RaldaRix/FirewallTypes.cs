namespace nsoftware.@async.RaldaRix {
  /// <summary>The type of firewall to connect through.</summary>
  public enum FirewallTypes {
    /// <summary>
    /// A default value is 0, which is fwNone, so an unset firewall type means a direct connection.
    /// </summary>
    fwNone = 0, // No firewall (default)
    fwTunnel = 1, // Firewall using SSH port forwarding
    fwSOCKS4 = 2, // SOCKS 4 firewall
    fwSOCKS5 = 3, // SOCKS 5 firewall
    /// <summary>
    /// SOCKS4A is 10, not 4; the values are not consecutive, so do not derive a type from its
    /// position or renumber it.
    /// </summary>
    fwSOCKS4A = 10, // SOCKS 4A firewall
  }
}
