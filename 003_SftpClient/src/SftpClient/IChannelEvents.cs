/*
 * Channel-level SSH client events built on the ISshEvents2 authentication and status callbacks.
 * They cover connection lifecycle, errors, and per-channel open, data, request, EOF, ready-to-send
 * and close notices, each keyed by a channel id string. The bool[] parameters of the open request,
 * channel request and reconnect events give void handlers a way to return accept, success or
 * cancel to the caller.
 */
namespace SftpClient {
  internal interface IChannelEvents : ISshEvents2 {
    void FireConnected(int statusCode, string description);
    void FireConnectionStatus(string connectionEvent, int statusCode, string description);
    void FireDisconnected(int statusCode, string description);
    void FireError(int errorCode, string description);
    void FireSSHChannelClosed(string channelId);
    void FireSSHChannelData(string channelId, byte[] channelData, bool extended);
    void FireSSHChannelOpened(string channelId);
    /// <summary>
    /// The open request arrives with the requested host and port and the originator's address and
    /// port as separate values.
    /// </summary>
    void FireSSHChannelOpenRequest(string channelId, string service, string requestedHost, int requestedPort, string originatorAddress, int originatorPort, bool[] accept);
    void FireSSHChannelRequest(string channelId, string requestType, byte[] packet, bool[] success);
    void FireSSHChannelRequested(string channelId, string requestType, byte[] packet);
    void FireSSHChannelEOF(string channelId);
    /// <summary>
    /// Reports the attempt count against maxAttempts, with the retry delay, error code and counts
    /// of channels and forwards; the handler answers through cancel.
    /// </summary>
    void FireReconnectAttempt(string host, int port, int attemptCount, int maxAttempts, int retryDelay, int errorCode, int channelCount, int forwardCount, bool[] cancel);
    void FireSSHChannelReadyToSend(string channelId);
  }
}
