/*
 * Adds connection, status, incoming data, error and ready-to-send callbacks to IKeyListOps; unlike
 * IEventExt, these carry no connection id.
 */
namespace SftpClient {
  internal interface ISessionOps : IKeyListOps {
    void OnConnected(int statusCode, string description);
    void OnConnectionStatus(string connectionEvent, int statusCode, string description);
    void OnDataIn(byte[] text, bool endOfLine);
    void OnDisconnected(int statusCode, string description);
    void OnError(int errorCode, string description);
    void OnReadyToSend();
  }
}
