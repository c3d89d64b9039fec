/*
 * Flat event contract that combines connection-keyed lifecycle and data events with the five SSH
 * callbacks ISshEvents2 declares, repeated here rather than inherited, plus a reconnect attempt
 * event. Array parameters are how void handlers answer: accept for connection requests and host
 * keys, response for prompts and cancel for reconnects.
 */
namespace SftpClient {
  internal interface ISshEvents22 {
    void FireConnected(string connectionId, int statusCode, string description);
    void FireConnectionRequest(string address, int port, bool[] accept);
    void FireDataIn(string connectionId, byte[] text, bool endOfLine);
    void FireDisconnected(string connectionId, int statusCode, string description);
    void FireError(string connectionId, int errorCode, string description);
    void FireSSHKeyboardInteractive(string name, string instructions, string prompt, string[] response, bool echoResponse);
    void FireSSHStatus(string message);
    void FireLog(int logLevel, string message, string logType);
    void FireSSHServerAuthentication(byte[] hostKey, string fingerprint, string keyAlgorithm, string certSubject, string certIssuer, string status, bool[] accept);
    void FireSSHCustomAuth(string[] packet);
    void FireReconnectAttempt(string host, int port, int attemptCount, int maxAttempts, int retryDelay, int errorCode, int channelCount, int forwardCount, bool[] cancel);
  }
}
