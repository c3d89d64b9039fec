namespace nsoftware.RaldaRix {
  using System;

  /// <summary>The server's host key; set Accept to trust it.</summary>
  public class SCPSSHServerAuthenticationEventArgs : EventArgs {
    internal string Charset = null;
    internal byte[] _HostKeyB = null;
    internal string _Fingerprint = null;
    internal string _KeyAlgorithm = null;
    internal string _CertSubject = null;
    internal string _CertIssuer = null;
    internal string _Status = null;
    internal bool _Accept = false;

    public byte[] HostKeyB { get { return _HostKeyB; } }
    /// <summary>
    /// HostKey is worked out again from HostKeyB and Charset on every read; HostKeyB holds the raw
    /// key bytes.
    /// </summary>
    public string HostKey { get { return SftpClient.TextDecoder2.e(_HostKeyB, Charset); } }
    public string Fingerprint { get { return _Fingerprint; } }
    public string KeyAlgorithm { get { return _KeyAlgorithm; } }
    public string CertSubject { get { return _CertSubject; } }
    public string CertIssuer { get { return _CertIssuer; } }
    public string Status { get { return _Status; } }
    /// <summary>
    /// Accept starts false and is the only value a handler can change.
    /// </summary>
    public bool Accept { get { return _Accept; } set { _Accept = value; } }
  }
}
