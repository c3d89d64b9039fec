/*
 * Same members as IFtpFileEvents, both built on ISshEvents2, so one implementation can serve both.
 * After FireDisconnected, every event carries a requestId that ties its errors, output, listings,
 * transfer progress or completion to one request.
 */
namespace SftpClient {
  internal interface ISftpEventSink : ISshEvents2 {
    void FireConnected(int statusCode, string description);
    void FireConnectionStatus(string connectionEvent, int statusCode, string description);
    void FireDisconnected(int statusCode, string description);
    void FireError(string requestId, int errorCode, string description, string localFile, string remoteFile);
    /// <summary>
    /// FireStderr and FireStdout deliver raw bytes, not strings, so decoding is left to the
    /// handler.
    /// </summary>
    void FireStderr(string requestId, byte[] text);
    void FireStdout(string requestId, byte[] text);
    /// <summary>
    /// Each entry arrives both as a dirEntry string and as separate fileName, isDir, fileSize,
    /// fileTime and isSymlink values.
    /// </summary>
    void FireDirList(string requestId, string dirEntry, string fileName, bool isDir, long fileSize, string fileTime, bool isSymlink);
    void FireEndTransfer(string requestId, int direction, string localFile, string remoteFile, string detail);
    void FireStartTransfer(string requestId, int direction, string localFile, string remoteFile, string detail, string[] result);
    /// <summary>
    /// A long byte count is paired with an int percentDone; cancel lets the void handler answer
    /// back.
    /// </summary>
    void FireTransfer(string requestId, int direction, string localFile, string remoteFile, string detail, long bytesTransferred, int percentDone, byte[] text, bool[] cancel);
    void FireExecuteComplete(string requestId, int errorCode, string description, int exitStatus);
    /// <summary>
    /// Download completion lists remoteFile before localFile, unlike upload and append.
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
    /// <summary>
    /// Each completion carries the error code and description for its requestId.
    /// </summary>
    void FireUpdateFileAttributesComplete(string requestId, int errorCode, string description, string fileName, string detail);
  }
}
