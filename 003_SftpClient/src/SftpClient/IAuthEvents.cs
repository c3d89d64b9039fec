/*
 * Same three connection-scoped callbacks as IAttributeEvents; the bool[] and store arrays are how
 * a void handler writes values back for the caller.
 */
namespace SftpClient {
  internal interface IAuthEvents {
    void SendFileRecord(string connectionId, byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept);
    void SendText(string connectionId, string message);
    void SendExtendedCommand(string connectionId, string authType, string authParam, int[] certStoreType, string[] certStore, string[] certPassword, string[] certSubject);
  }
}
