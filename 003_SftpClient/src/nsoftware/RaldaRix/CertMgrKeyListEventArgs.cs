namespace nsoftware.RaldaRix {
  using System;

  /// <summary>One key of a key store.</summary>
  public class CertMgrKeyListEventArgs : EventArgs {
    /// <summary>
    /// No property reads Charset. KeyType and KeyLen stay 0 unless the raising component sets them.
    /// </summary>
    internal string Charset = null;
    internal string _KeyContainer = null;
    internal int _KeyType = 0;
    internal string _AlgId = null;
    internal int _KeyLen = 0;

    public string KeyContainer { get { return _KeyContainer; } }
    public int KeyType { get { return _KeyType; } }
    public string AlgId { get { return _AlgId; } }
    public int KeyLen { get { return _KeyLen; } }
  }
}
