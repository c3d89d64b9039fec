namespace nsoftware.RaldaRix {
  using System;

  /// <summary>One certificate of a store.</summary>
  public class CertMgrCertListEventArgs : EventArgs {
    /// <summary>
    /// Charset is read only by CertEncoded, which is worked out again from CertEncodedB on every
    /// read.
    /// </summary>
    internal string Charset = null;
    internal byte[] _CertEncodedB = null;
    internal string _CertSubject = null;
    internal string _CertIssuer = null;
    internal string _CertSerialNumber = null;
    /// <summary>
    /// HasPrivateKey stays false unless the raising component sets it.
    /// </summary>
    internal bool _HasPrivateKey = false;

    public byte[] CertEncodedB { get { return _CertEncodedB; } }
    public string CertEncoded { get { return SftpClient.TextDecoder2.e(_CertEncodedB, Charset); } }
    public string CertSubject { get { return _CertSubject; } }
    public string CertIssuer { get { return _CertIssuer; } }
    public string CertSerialNumber { get { return _CertSerialNumber; } }
    public bool HasPrivateKey { get { return _HasPrivateKey; } }
  }
}
