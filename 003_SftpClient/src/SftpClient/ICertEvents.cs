/*
 * Same six members as ICertCallbacks, so one class can implement both with one set of methods.
 * FireCertChain carries trust status and info, while FireCertList carries a private-key flag.
 */
namespace SftpClient {
  internal interface ICertEvents {
    void FireCertChain(byte[] certEncoded, string certSubject, string certIssuer, string certSerialNumber, int trustStatus, int trustInfo);
    void FireCertList(byte[] certEncoded, string certSubject, string certIssuer, string certSerialNumber, bool hasPrivateKey);
    void FireKeyList(string keyContainer, int keyType, string algId, int keyLength);
    void FireError(int errorCode, string description);
    void FireStoreList(string certStore);
    void FireLog(int logLevel, string message, string logType);
  }
}
