/*
 * Connection-scoped callbacks keyed by a connection id: a file record whose bool[] accept lets a
 * void handler answer, a text message, and an extended command carrying certificate store arrays.
 */
namespace SftpClient {
  internal interface IAttributeEvents {
    void SendFileRecord(string connectionId, byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept);
    void SendText(string connectionId, string message);
    void SendExtendedCommand(string connectionId, string authType, string authParam, int[] certStoreType, string[] certStore, string[] certPassword, string[] certSubject);
  }
}
