/*
 * Adds to IAttributeEvents the same six connection events that IEventExt adds to IAuthEvents.
 * Since the two base interfaces also match, one class can satisfy both.
 */
namespace SftpClient {
  internal interface IFileNotifications : IAttributeEvents {
    void OnConnected(string connectionId, int statusCode, string description);
    void OnConnectionRequest(string address, int port, bool[] accept);
    void OnDataIn(string connectionId, byte[] text, bool endOfLine);
    void OnDisconnected(string connectionId, int statusCode, string description);
    void OnError(string connectionId, int errorCode, string description);
    void OnReadyToSend(string connectionId);
  }
}
