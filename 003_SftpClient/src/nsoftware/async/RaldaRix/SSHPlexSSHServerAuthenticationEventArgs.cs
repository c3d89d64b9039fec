/*
 * Shows the server's host key, fingerprint, key algorithm, certificate subject and issuer, and a
 * status to handlers, and gives them a writable Accept flag for their decision.
 */
using System;
using nsoftware.@async.RaldaRix;

#pragma warning disable 1591

namespace nsoftware.@async.RaldaRix {
  public class SSHPlexSSHServerAuthenticationEventArgs : EventArgs {

    /// <summary>
    /// Returns the field's array itself, not a copy, so changes made through it also show up in
    /// HostKey.
    /// </summary>
    public byte[] HostKeyB {
      get { return _HostKeyB; }
    }
    internal byte[] _HostKeyB;
    /// <summary>
    /// Computed on every read by passing the raw key bytes and Charset to Td; nothing is cached,
    /// and Charset stays null unless the containing component sets it.
    /// </summary>
    public string HostKey {
      get { return global::SftpClient.TextDecoder.Td(_HostKeyB, Charset); }
    }

    public string Fingerprint {
      get { return _Fingerprint; }
    }
    internal string _Fingerprint;
    
    public string KeyAlgorithm {
      get { return _KeyAlgorithm; }
    }
    internal string _KeyAlgorithm;
    
    public string CertSubject {
      get { return _CertSubject; }
    }
    internal string _CertSubject;
    
    public string CertIssuer {
      get { return _CertIssuer; }
    }
    internal string _CertIssuer;
    
    public string Status {
      get { return _Status; }
    }
    internal string _Status;
    
    /// <summary>
    /// Writable, so a handler records its decision about the host key on this args object.
    /// </summary>
    public bool Accept {
      get { return _Accept; }
      set { _Accept = value; }
    }
    internal bool _Accept;
    

    internal String Charset = null; //sent from containing component
    }
}
