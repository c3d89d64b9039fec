/*
 * Same members as IStderrEvents: connection lifecycle, errors and raw stdout and stderr bytes,
 * built on ISshEvents2.
 */
namespace SftpClient {
  internal interface ITunnelEvents2 : ISshEvents2 {
    void FireConnected(int statusCode, string description);
    void FireConnectionStatus(string connectionEvent, int statusCode, string description);
    void FireDisconnected(int statusCode, string description);
    void FireError(int errorCode, string description);
    void FireStderr(byte[] text);
    void FireStdout(byte[] text);
  }
}
