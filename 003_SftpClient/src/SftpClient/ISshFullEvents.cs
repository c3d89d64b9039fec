/*
 * Server-side SSH event contract keyed by connection id. It covers admission, connection, errors,
 * channel open, data, requests, EOF and close, service and user-auth requests, status and log
 * output, and tunnel requests and closures. Void handlers answer through arrays: accept for
 * admission, channel opens, services, auth and tunnels; success for channel requests;
 * partialSuccess and availableMethods for auth; and certificate store details on connect.
 */
namespace SftpClient {
  internal interface ISshFullEvents {
    void FireConnectionRequest(string address, int port, bool[] accept);
    void FireConnected(string connectionId, int statusCode, string description, int[] certStoreType, string[] certStore, string[] certPassword, string[] certSubject);
    void FireDisconnected(string connectionId, int statusCode, string description);
    void FireError(string connectionId, int errorCode, string description);
    void FireSSHChannelClosed(string connectionId, string channelId);
    void FireSSHChannelDataIn(string connectionId, string channelId, byte[] channelData);
    void FireSSHChannelOpened(string connectionId, string channelId);
    void FireSSHChannelOpenRequest(string connectionId, string channelId, string service, byte[] parameters, bool[] accept);
    void FireSSHChannelRequest(string connectionId, string channelId, string requestType, byte[] packet, bool[] success);
    void FireSSHChannelRequested(string connectionId, string channelId, string requestType, byte[] packet);
    void FireSSHChannelReadyToSend(string connectionId, string channelId);
    void FireSSHChannelEOF(string connectionId, string channelId);
    void FireSSHServiceRequest(string connectionId, string service, bool[] accept);
    void FireSSHStatus(string connectionId, string message);
    void FireLog(string connectionId, int logLevel, string message, string logType);
    /// <summary>
    /// Unlike the IFileOps version of this event, there is no homeDir array here.
    /// </summary>
    void FireSSHUserAuthRequest(string connectionId, string user, string service, string authMethod, string authParam, bool[] accept, bool[] partialSuccess, string[] availableMethods, string keyAlgorithm);
    /// <summary>
    /// port is an int[] so the handler can write a port back; FireSSHTunnelClosed later reports a
    /// port as a plain int.
    /// </summary>
    void FireSSHTunnelRequested(string connectionId, int direction, string address, int[] port, bool[] accept);
    void FireSSHTunnelClosed(string connectionId, string address, int port);
  }
}
