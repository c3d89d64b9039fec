namespace nsoftware.RaldaRix {
  using System;

  /// <summary>Information about an error.</summary>
  public class CertMgrErrorEventArgs : EventArgs {
    /// <summary>
    /// No property of this class reads Charset.
    /// </summary>
    internal string Charset = null;
    internal int _ErrorCode = 0;
    internal string _Description = null;

    public int ErrorCode { get { return _ErrorCode; } }
    public string Description { get { return _Description; } }
  }
}
