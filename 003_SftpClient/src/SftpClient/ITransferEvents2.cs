/*
 * Single-transfer events built on ISshEvents2, with no request id: connection lifecycle, errors
 * with file names and detail, and transfer start, progress and end. FireTransfer has no cancel
 * array, unlike the progress events of IDirectoryEvents and IFtpFileEvents, and FireStartTransfer
 * answers through string[] result.
 */
namespace SftpClient {
  internal interface ITransferEvents2 : ISshEvents2 {
    void FireConnected(int statusCode, string description);
    void FireConnectionStatus(string connectionEvent, int statusCode, string description);
    void FireDisconnected(int statusCode, string description);
    void FireError(int errorCode, string description, string localFile, string remoteFile, string detail);
    void FireStartTransfer(int direction, string localFile, string remoteFile, string detail, string[] result);
    void FireTransfer(int direction, string localFile, string remoteFile, string detail, long bytesTransferred, int percentDone, byte[] text);
    void FireEndTransfer(int direction, string localFile, string remoteFile, string detail);
  }
}
