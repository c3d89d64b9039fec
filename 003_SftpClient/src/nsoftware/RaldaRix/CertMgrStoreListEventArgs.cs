namespace nsoftware.RaldaRix {
  using System;

  /// <summary>One certificate store.</summary>
  public class CertMgrStoreListEventArgs : EventArgs {
    /// <summary>
    /// No property reads Charset; CertStore is read-only to handlers.
    /// </summary>
    internal string Charset = null;
    internal string _CertStore = null;

    public string CertStore { get { return _CertStore; } }
  }
}
