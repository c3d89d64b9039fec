/*
 * Extends IAuthEvents with connection-keyed lifecycle, incoming data, error and ready-to-send
 * events. OnConnectionRequest's bool[] accept lets the handler answer for an address and port.
 */
namespace SftpClient {
  internal interface IEventExt : IAuthEvents {
    void OnConnected(string connectionId, int statusCode, string description);
    void OnConnectionRequest(string address, int port, bool[] accept);
    void OnDataIn(string connectionId, byte[] text, bool endOfLine);
    void OnDisconnected(string connectionId, int statusCode, string description);
    void OnError(string connectionId, int errorCode, string description);
    void OnReadyToSend(string connectionId);
  }
}
