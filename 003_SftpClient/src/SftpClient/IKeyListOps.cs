/*
 * Sends a text message and handles a certificate handshake, answered through bool[] accept.
 */
namespace SftpClient {
  internal interface IKeyListOps {
    void SendMessage(string message);
    void ProcessHandshake(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept);
  }
}
