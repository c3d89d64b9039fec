/*
 * SSH channel events built on ISshEvents2, keyed by channel id: open, data with an extended flag,
 * requests, EOF, ready-to-send and close. Compared with IChannelEvents, the open request passes
 * raw parameter bytes instead of host and port fields, and there is no reconnect event.
 */
namespace SftpClient {
  internal interface ISshChannelEvents : ISshEvents2 {
    void FireConnected(int statusCode, string description);
    void FireConnectionStatus(string connectionEvent, int statusCode, string description);
    void FireDisconnected(int statusCode, string description);
    void FireError(int errorCode, string description);
    void FireSSHChannelClosed(string channelId);
    void FireSSHChannelData(string channelId, byte[] channelData, bool extended);
    void FireSSHChannelOpenRequest(string channelId, string service, byte[] parameters, bool[] accept);
    void FireSSHChannelOpened(string channelId);
    void FireSSHChannelRequest(string channelId, string requestType, byte[] packet, bool[] success);
    void FireSSHChannelRequested(string channelId, string requestType, byte[] packet);
    void FireSSHChannelReadyToSend(string channelId);
    void FireSSHChannelEOF(string channelId);
  }
}
