/*
 * Adds connection, status, incoming data, error and ready-to-send callbacks to IChunkReceiver;
 * ISessionOps adds the same set to IKeyListOps.
 */
namespace SftpClient {
  internal interface IStreamReceiver : IChunkReceiver {
    void OnConnected(int statusCode, string description);
    void OnConnectionStatus(string connectionEvent, int statusCode, string description);
    void OnDataIn(byte[] text, bool endOfLine);
    void OnDisconnected(int statusCode, string description);
    void OnError(int errorCode, string description);
    void OnReadyToSend();
  }
}
