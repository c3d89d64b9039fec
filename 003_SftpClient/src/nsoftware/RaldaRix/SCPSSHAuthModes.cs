/*
 * Values run from 0 for amNone to 6 for amGSSAPIKeyex in declaration order, with amCustom set to
 * 99.
 */
namespace nsoftware.RaldaRix {
  public enum SCPSSHAuthModes {
    amNone,
    amMultiFactor,
    amPassword,
    amPublicKey,
    amKeyboardInteractive,
    amGSSAPIWithMic,
    amGSSAPIKeyex,
    amCustom=99
  }

}
