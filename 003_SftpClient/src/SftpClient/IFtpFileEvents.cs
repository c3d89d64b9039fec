/*
 * SFTP client event contract built on ISshEvents2. After the three connection lifecycle events,
 * every event starts with a requestId string. These cover errors, command output, directory
 * entries, transfer start, progress and end, command completion and one completion event per file
 * operation. Each completion carries an errorCode and description for its request.
 */
namespace SftpClient {
  internal interface IFtpFileEvents : ISshEvents2 {
    void FireConnected(int statusCode, string description);
    void FireConnectionStatus(string connectionEvent, int statusCode, string description);
    void FireDisconnected(int statusCode, string description);
    void FireError(string requestId, int errorCode, string description, string localFile, string remoteFile);
    /// <summary>
    /// FireStderr and FireStdout deliver raw bytes, so any text decoding is up to the handler.
    /// </summary>
    void FireStderr(string requestId, byte[] text);
    void FireStdout(string requestId, byte[] text);
    void FireDirList(string requestId, string dirEntry, string fileName, bool isDir, long fileSize, string fileTime, bool isSymlink);
    void FireEndTransfer(string requestId, int direction, string localFile, string remoteFile, string detail);
    /// <summary>
    /// The string[] result here and the bool[] cancel of FireTransfer let void handlers return a
    /// value.
    /// </summary>
    void FireStartTransfer(string requestId, int direction, string localFile, string remoteFile, string detail, string[] result);
    void FireTransfer(string requestId, int direction, string localFile, string remoteFile, string detail, long bytesTransferred, int percentDone, byte[] text, bool[] cancel);
    /// <summary>
    /// FireExecuteComplete adds an int exitStatus to the usual error code and description.
    /// </summary>
    void FireExecuteComplete(string requestId, int errorCode, string description, int exitStatus);
    /// <summary>
    /// FireDownloadComplete takes remoteFile before localFile, while upload and append take
    /// localFile first, so swapped string arguments compile silently.
    /// </summary>
    void FireDownloadComplete(string requestId, int errorCode, string description, string remoteFile, string localFile, string detail);
    void FireUploadComplete(string requestId, int errorCode, string description, string localFile, string remoteFile, string detail);
    void FireAppendComplete(string requestId, int errorCode, string description, string localFile, string remoteFile, string detail);
    void FireCreateFileComplete(string requestId, int errorCode, string description, string fileName, string detail);
    void FireDeleteFileComplete(string requestId, int errorCode, string description, string fileName, string detail);
    void FireListDirectoryComplete(string requestId, int errorCode, string description, string remotePath);
    void FireMakeDirectoryComplete(string requestId, int errorCode, string description, string directoryName);
    void FireRemoveDirectoryComplete(string requestId, int errorCode, string description, string directoryName, string detail);
    void FireRenameFileComplete(string requestId, int errorCode, string description, string fileName, string newFileName, string detail);
    void FireUpdateFileAttributesComplete(string requestId, int errorCode, string description, string fileName, string detail);
  }
}
