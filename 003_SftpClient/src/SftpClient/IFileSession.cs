/*
 * Disposable certificate and key store session with the same member names and order as
 * IAsyncSession, over different types. Certificates are NativeCertificate, handles FileHandle2,
 * extension lists CertificateList and the writer a CertificateManager. Keys come back as
 * IValueReaderBase for the private key and IValueWriterBase for the public key.
 */
using System;
using System.Collections;

namespace SftpClient {
  internal interface IFileSession : IDisposable {
    /// <summary>
    /// The two Sign overloads differ only in the trailing provider string.
    /// </summary>
    void Sign(string storeName, int storeType, int keyUsage, int flags, NativeCertificate certificate, FileHandle2 handle, CertificateList extensions, string subject, int validity, string serialNumber, string password, string algorithm, string provider);
    void WriteCertificates(CertificateManager manager);
    void Remove(string storeName);
    FileHandle2 SelectByThumbprint(string thumbprint);
    FileHandle2 SelectCertificate(string storeName, byte[] data);
    FileHandle2 SelectByIssuer(string storeName, string issuer);
    byte[] ExportRaw(string storeName);
    NativeCertificate[] GetCertificateChain(string storeName);
    /// <summary>
    /// GetHandle and SetHandle pass a bare IntPtr, which carries no type or lifetime information of
    /// its own.
    /// </summary>
    IntPtr GetHandle();
    int GetKeyType();
    string ExportPrivateKeyPem(string storeName);
    bool HasPrivateKey(string storeName);
    string GetKeyPassword(string storeName);
    IValueReaderBase GetPrivateKey(string storeName);
    string GetPublicKeyPem(string storeName, byte[] data);
    IValueWriterBase GetPublicKey(string storeName, byte[] data);
    void Import(byte[] data, string storeName, string password, int storeType);
    void Sign(string storeName, int storeType, int keyUsage, int flags, NativeCertificate certificate, FileHandle2 handle, CertificateList extensions, string subject, int validity, string serialNumber, string password, string algorithm);
    void Load(int storeType, byte[] data, string password);
    void ResetState();
    void SetHandle(IntPtr handle);
    string Transform(byte[] data, int offset, int count, int mode, string algorithm);
    Hashtable GetProperties();
  }
}
