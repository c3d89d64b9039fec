namespace nsoftware.RaldaRix {
  using System.Drawing.Design;

  /// <summary>The designer's editor for Certificate properties; the base editor (no dialog) serves.</summary>
  public class CertificateUITypeEditor : UITypeEditor {}

  /// <summary>The designers' editors for the components' About property; the base editor serves.</summary>
  public class AboutSFTPClientTypeEditor : UITypeEditor {}
  public class AboutSCPTypeEditor : UITypeEditor {}
  public class AboutSExecTypeEditor : UITypeEditor {}
  public class AboutSFTPServerTypeEditor : UITypeEditor {}
  public class AboutSSHPlexTypeEditor : UITypeEditor {}
  public class AboutSSHTunnelTypeEditor : UITypeEditor {}
  public class AboutSSHReverseTunnelTypeEditor : UITypeEditor {}
  public class AboutCertMgrTypeEditor : UITypeEditor {}
  public class AboutSSHClientTypeEditor : UITypeEditor {}
  public class AboutSShellTypeEditor : UITypeEditor {}
}
