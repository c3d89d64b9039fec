namespace nsoftware.@async.RaldaRix
{
  using System;

  using nsoftware.RaldaRix;

  /// <summary>
  ///   The SExecSSHServerAuthenticationEventArgs type.
  /// </summary>
  public class SExecSSHServerAuthenticationEventArgs : System.EventArgs
  {
    internal string Charset = null;
  /// <summary>
  /// The SSH host key.
  /// </summary>
    internal byte[] _HostKeyB = null;
    /// <summary>
    /// Raw key bytes; HostKey decodes them again on every read.
    /// </summary>
    public byte[] HostKeyB { 
      get {
        return _HostKeyB;
      }
    }
    /// <summary>
    /// Decoded with Charset each time it is read, so a null TextB reaches the decoder as is.
    /// </summary>
    public string HostKey { 
      get {
        return SftpClient.TextDecoder.Td(HostKeyB, Charset);
      }
    }
  /// <summary>
  /// The fingerprint of the host key.
  /// </summary>
    internal string _Fingerprint = null;
    public string Fingerprint { 
      get {
        return _Fingerprint;
      }
    }
  /// <summary>
  /// A string indicating the type of the key used by the server for HostKey.
  /// </summary>
    internal string _KeyAlgorithm = null;
    public string KeyAlgorithm { 
      get {
        return _KeyAlgorithm;
      }
    }
  /// <summary>
  /// Subject field of the host key certificate.
  /// </summary>
    internal string _CertSubject = null;
    public string CertSubject { 
      get {
        return _CertSubject;
      }
    }
  /// <summary>
  /// Issuer field of the host key certificate.
  /// </summary>
    internal string _CertIssuer = null;
    public string CertIssuer { 
      get {
        return _CertIssuer;
      }
    }
  /// <summary>
  /// Indicates status of host certificate (if any).
  /// </summary>
    internal string _Status = null;
    /// <summary>
    /// Null when the host presented no certificate.
    /// </summary>
    public string Status { 
      get {
        return _Status;
      }
    }
  /// <summary>
  /// Whether the host is to be accepted.
  /// </summary>
    internal bool _Accept = false;
    /// <summary>
    /// Starts false, so the host is rejected unless a handler sets this to true.
    /// </summary>
    public bool Accept { 
      get {
        return _Accept;
      }
      set {
        _Accept = value;
      }
    }
  }
}
