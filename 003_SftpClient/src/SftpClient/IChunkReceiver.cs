/*
 * Receives a text message and a certificate handshake, whose bool[] accept carries the handler's
 * answer.
 */
namespace SftpClient {
  internal interface IChunkReceiver {
    void ReceiveMessage(string message);
    void ProcessHandshake(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept);
  }
}
