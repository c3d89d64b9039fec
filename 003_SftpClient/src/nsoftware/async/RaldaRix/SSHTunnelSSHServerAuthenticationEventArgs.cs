/*
 * Presents a server host key for a decision: the raw key bytes, fingerprint, key algorithm,
 * certificate subject and issuer, and a status. Accept starts false and is the only value a
 * handler can set.
 */
using System;

namespace nsoftware.@async.RaldaRix {
public class SSHTunnelSSHServerAuthenticationEventArgs : EventArgs {

  internal String Charset = null;
  public byte[] HostKeyB { get { return _HostKeyB; } }
  internal byte[] _HostKeyB = null;
  /// <summary>
  /// Decodes HostKeyB with Charset on each read; HostKeyB keeps the undecoded bytes.
  /// </summary>
  public String HostKey { get { return SftpClient.TextDecoder.Decode(HostKeyB, Charset); } }
  public String Fingerprint { get { return _Fingerprint; } }
  internal String _Fingerprint = null;
  public String KeyAlgorithm { get { return _KeyAlgorithm; } }
  internal String _KeyAlgorithm = null;
  public String CertSubject { get { return _CertSubject; } }
  internal String _CertSubject = null;
  public String CertIssuer { get { return _CertIssuer; } }
  internal String _CertIssuer = null;
  public String Status { get { return _Status; } }
  internal String _Status = null;
  public bool Accept {
    get { return _Accept; }
    set { _Accept = value; }
  }
  internal bool _Accept = false;
}}
