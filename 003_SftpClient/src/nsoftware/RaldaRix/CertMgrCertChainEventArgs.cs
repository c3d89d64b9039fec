namespace nsoftware.RaldaRix {
  using System;

  /// <summary>One certificate of a chain.</summary>
  public class CertMgrCertChainEventArgs : EventArgs {
    /// <summary>
    /// CertEncoded is worked out again from CertEncodedB and Charset on every read; CertEncodedB
    /// keeps the raw bytes.
    /// </summary>
    internal string Charset = null;
    internal byte[] _CertEncodedB = null;
    internal string _CertSubject = null;
    internal string _CertIssuer = null;
    internal string _CertSerialNumber = null;
    internal int _TrustStatus = 0;
    internal int _TrustInfo = 0;

    public byte[] CertEncodedB { get { return _CertEncodedB; } }
    public string CertEncoded { get { return SftpClient.TextDecoder2.e(_CertEncodedB, Charset); } }
    public string CertSubject { get { return _CertSubject; } }
    public string CertIssuer { get { return _CertIssuer; } }
    public string CertSerialNumber { get { return _CertSerialNumber; } }
    /// <summary>
    /// TrustStatus and TrustInfo stay 0 unless the raising component sets them.
    /// </summary>
    public int TrustStatus { get { return _TrustStatus; } }
    public int TrustInfo { get { return _TrustInfo; } }
  }
}
