namespace nsoftware.RaldaRix {
	using System;
	using SftpClient;

/// <summary>
/// Raised to check the server's host key. The connection uses the key only if a handler sets Accept
/// to true.
/// </summary>
public class SSHReverseTunnelSSHServerAuthenticationEventArgs : EventArgs {
  internal String Charset = null;
  public SSHReverseTunnelSSHServerAuthenticationEventArgs() { }
  /// <summary>
  /// These are the raw host key bytes. HostKey decodes them using Charset each time it is read.
  /// </summary>
  internal byte[] _HostKeyB = null;
  internal String _Fingerprint = null;
  internal String _KeyAlgorithm = null;
  /// <summary>
  /// CertSubject and CertIssuer stay null unless the server presents a certificate.
  /// </summary>
  internal String _CertSubject = null;
  internal String _CertIssuer = null;
  internal String _Status = null;
  /// <summary>
  /// Starts false, so an unhandled event leaves the key rejected.
  /// </summary>
  internal Boolean _Accept = (Boolean) false;

  /// <summary>
  /// The host key sent by the server.
  /// </summary>
  public string HostKey { get { return TextDecoder2.Decode(HostKeyB, Charset); } }

  public byte[] HostKeyB { get { return _HostKeyB; } }

  /// <summary>
  /// A string representation of the fingerprint.
  /// </summary>
	public string Fingerprint { get { return _Fingerprint; } }

  /// <summary>
  /// The key algorithm of the host key received from the server.
  /// </summary>
	public string KeyAlgorithm { get { return _KeyAlgorithm; } }

  /// <summary>
  /// The subject of the certificate, when the server provides one.
  /// </summary>
	public string CertSubject { get { return _CertSubject; } }

  /// <summary>
  /// The issuer of the certificate, when the server provides one.
  /// </summary>
	public string CertIssuer { get { return _CertIssuer; } }

  /// <summary>
  /// Contains information about the host key when it can not be automatically validated.
  /// </summary>
	public string Status { get { return _Status; } }

  /// <summary>
  /// This property indicates whether or not the host key should be accepted.
  /// </summary>
	public bool Accept { get { return _Accept; } set { _Accept = value; } }

}
}
