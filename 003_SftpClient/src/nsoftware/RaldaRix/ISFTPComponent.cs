namespace nsoftware.RaldaRix {
  /// <summary>Marks a component that drives the SFTP engine (SFTPClient).</summary>
  public interface ISFTPComponent {}
}
