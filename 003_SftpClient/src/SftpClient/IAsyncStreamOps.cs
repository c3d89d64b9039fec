/*
 * Async secure-stream engine: configure it through the setters, start it over an IAsyncBuffer
 * transport with ConnectAsync, and move application data with WriteAsync and SendDataAsync.
 * Buffered incoming data is drained with HasBufferedData and ReadBuffered, and the session ends
 * with ShutdownAsync.
 */
using System.Collections;
using System.Security.Authentication;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;

namespace SftpClient {
  internal interface IAsyncStreamOps {
    bool HasBufferedData();
    int ReadBuffered(byte[] buffer, int offset, int count);
    Task WriteAsync(byte[] buffer, int offset, int count);
    Task SendDataAsync(byte[] buffer, int offset, int count, int flags);
    /// <summary>
    /// GetCredentials and GetSecurityContext return object, so callers must cast to whatever type
    /// the implementation stores.
    /// </summary>
    object GetCredentials();
    object GetSecurityContext();
    Hashtable GetSslProperties();
    Task ConnectAsync(IAsyncBuffer transport);
    void SetTargetHost(string host);
    void SetServerName(string serverName);
    void SetVerifyCertificate(bool verify);
    void SetClientCertificateSource(CertificateContext certificate);
    void SetCredentials(object credentials);
    void SetCertStoreFlags(int flags);
    void SetStatusCallback(CertificateCache cache);
    void SetReuseSession(bool reuse);
    void SetIncludeChainInfo(bool include);
    void SetRevocationUrl(string url);
    void SetLogSink(object sink);
    Task ShutdownAsync();
    void SetAllowRenegotiation(bool allow);
  }
}
