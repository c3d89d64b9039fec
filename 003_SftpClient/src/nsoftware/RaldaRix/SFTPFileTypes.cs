/*
 * Values start at 1, so default(SFTPFileTypes), which is 0, matches no named member.
 */
namespace nsoftware.RaldaRix {
  public enum SFTPFileTypes {
    sftRegular=1,
    sftDirectory=2,
    sftSymLink=3,
    sftSpecial=4,
    sftUnknown=5,
    sftSocket=6,
    sftCharDevice=7,
    sftBlockDevice=8,
    sftFIFO=9
  }

}
