/*
 * Secure channel engine driven through an IByteStream. Configure it with the setters, then start
 * it with StartSession. Received bytes go to ReceiveRecords, SendApplicationData sends,
 * HasPendingData and ReadPendingData drain what is buffered, and CloseSession ends the session.
 * GetSession and GetUnusedSession return object, so callers must cast.
 */
using System.Collections;

namespace SftpClient {
  internal interface IChannelOps {
    bool HasPendingData();
    int ReadPendingData(byte[] buffer, int offset, int count);
    void ReceiveRecords(byte[] buffer, int offset, int count);
    void SendApplicationData(byte[] buffer, int offset, int count, int flags);
    object GetSession();
    object GetUnusedSession();
    Hashtable GetSessionInfo();
    void StartSession(IByteStream stream);
    void SetCipherSpec(string cipherSpec);
    void SetServerName(string serverName);
    void SetRequireClientCert(bool require);
    void SetLocalCertificate(NativeCertificate certificate);
    void SetSession(object session);
    void SetProtocolFlags(int flags);
    void SetSessionCache(CertificateCache2 cache);
    void SetAllowResume(bool allow);
    void SetCertificateRequested(bool requested);
    void SetTrustedCertificatesPath(string path);
    void SetCallbacks(object callbacks);
    void CloseSession();
    void SetRenegotiationAllowed(bool allowed);
  }
}
