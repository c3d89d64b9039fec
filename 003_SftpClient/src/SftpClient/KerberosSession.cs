/*
 * Wraps one Kerberos object per session and forwards every instance call to it, while the static
 * members forward to static Kerberos settings for credential caching and expiration. A caller
 * builds a session, uses the instance methods, then calls Close.
 */
namespace SftpClient {
  using System;
  using nsoftware.Sys.Internal.Public;

  #region KerberosSession Class
  sealed class KerberosSession {
    /// <summary>
    /// Starts as null but the constructor always replaces it, so instance methods can use it
    /// without a null check.
    /// </summary>
    Kerberos kerberos = null;
    public KerberosSession() { 
      kerberos = new Kerberos();
    }
  
    /// <summary>
    /// Disposes the wrapped object, so call it only after this session's other instance methods are
    /// no longer needed.
    /// </summary>
    public void Close() {
      kerberos.Dispose();
    }

    /// <summary>
    /// The static members act on Kerberos class state rather than this session's object, so their
    /// effect is not tied to one session.
    /// </summary>
    public static void SetCacheCredentials(bool cache) {
      Kerberos.SetCacheCredentials(cache);
    }

    public static bool GetCacheCredentials() {
      return Kerberos.GetCacheCredentials();
    }

    public static void ReleaseCachedCredentials() {
      Kerberos.ReleaseCachedCredentials();
    }

    public static int GetCredentialExpiration() {
      return Kerberos.GetCredentialExpiration();
    }

    public static void SetCredentialExpiration(int expiration) {
      Kerberos.SetCredentialExpiration(expiration);
    }

    public bool IsKerberos() {
      return kerberos.IsKerberos();
    }

    public void SetProtocol(string protocol) {
      kerberos.SetProtocol(protocol);
    }

    public void SetCredentials(string user, string password, string domain) {
      kerberos.SetCredentials(user, password, domain);
    }

    public void AcquireCredentials(string principal, bool delegation) {
      kerberos.AcquireCredentials(principal, delegation);
    }

    public string GetUserName() { 
      return kerberos.GetUserName();
    }

    public IntPtr GetTokenHandle() {
      return kerberos.GetTokenHandle();
    }

    public void CloseTokenHandle(IntPtr handle) {
      kerberos.CloseTokenHandle(handle);
    }

    public bool Authenticate(string target, bool mutual, bool delegation, byte[] input, out byte[] output) {
      return kerberos.Authenticate(target, mutual, delegation, input, out output);
    }

    public byte[] Sign(byte[] data) {
      return kerberos.Sign(data);
    }

    public void VerifySignature(byte[] data, byte[] signature) {
      kerberos.VerifySignature(data, signature);
    }

    public string GetDefaultRealm(string host) {
      return kerberos.GetDefaultRealm(host);
    }
  }
  #endregion
}
