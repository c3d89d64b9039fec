/*
 * Disposable certificate and key store session. It loads or imports store data, selects
 * certificates by thumbprint, issuer or raw data, exports raw bytes, PEM text, key passwords and
 * certificate chains, signs new certificates and exposes a raw native handle. Lookups and exports
 * are keyed by a store name string, while Load takes only an integer store type, data and
 * password. SelectByThumbprint is the one selector that needs no store name.
 */
using System;
using System.Collections;
using System.Security.Authentication;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace SftpClient {
  internal interface IAsyncSession : IDisposable {
    /// <summary>
    /// This Sign overload ends with a provider string; the overload below takes the same first
    /// twelve parameters without it.
    /// </summary>
    void Sign(string storeName, int storeType, int keyUsage, int flags, CertificateContext certificate, FileHandleInfo handle, ItemList extensions, string subject, int validity, string serialNumber, string password, string algorithm, string provider);
    void WriteCertificates(CertificateSession session);
    void Remove(string storeName);
    FileHandleInfo SelectByThumbprint(string thumbprint);
    FileHandleInfo SelectCertificate(string storeName, byte[] data);
    FileHandleInfo SelectByIssuer(string storeName, string issuer);
    byte[] ExportRaw(string storeName);
    CertificateContext[] GetCertificateChain(string storeName);
    /// <summary>
    /// GetHandle and SetHandle pass a bare IntPtr, which carries no type or lifetime information of
    /// its own.
    /// </summary>
    IntPtr GetHandle();
    int GetKeyType();
    string ExportPrivateKeyPem(string storeName);
    bool HasPrivateKey(string storeName);
    string GetKeyPassword(string storeName);
    IStreamHolder GetPrivateKey(string storeName);
    string GetPublicKeyPem(string storeName, byte[] data);
    IPropertyHolder GetPublicKey(string storeName, byte[] data);
    void Import(byte[] data, string storeName, string password, int storeType);
    void Sign(string storeName, int storeType, int keyUsage, int flags, CertificateContext certificate, FileHandleInfo handle, ItemList extensions, string subject, int validity, string serialNumber, string password, string algorithm);
    void Load(int storeType, byte[] data, string password);
    void ResetState();
    void SetHandle(IntPtr handle);
    string Transform(byte[] data, int offset, int count, int mode, string algorithm);
    Hashtable GetProperties();
  }
}
