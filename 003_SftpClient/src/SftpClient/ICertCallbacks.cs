/*
 * Certificate store reports: chain entries with trust status and info, listed certificates with a
 * private-key flag, key containers with type, algorithm and length, store names, errors and log
 * lines.
 */
namespace SftpClient {
  internal interface ICertCallbacks {
    void FireCertChain(byte[] certEncoded, string certSubject, string certIssuer, string certSerialNumber, int trustStatus, int trustInfo);
    void FireCertList(byte[] certEncoded, string certSubject, string certIssuer, string certSerialNumber, bool hasPrivateKey);
    void FireKeyList(string keyContainer, int keyType, string algId, int keyLength);
    void FireError(int errorCode, string description);
    void FireStoreList(string certStore);
    void FireLog(int logLevel, string message, string logType);
  }
}
