/*
 * fwNone through fwSOCKS5 take 0 to 3 by position; fwSOCKS4A is set to 10, leaving 4 to 9 unnamed.
 */
namespace nsoftware.RaldaRix {
  public enum FirewallTypes {
    fwNone,
    fwTunnel,
    fwSOCKS4,
    fwSOCKS5,
    fwSOCKS4A=10
  }

}
