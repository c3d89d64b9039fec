/*
 * Callbacks an SFTP client owner implements. Two queries come first, IsAuthenticated and
 * GetCurrentPath, then a connection notice, per-request error and transfer events, directory
 * entries and one completion per operation kind. Every method after OnConnected takes a requestId
 * string first, so progress and completions can be matched by that id.
 */
namespace SftpClient {
  internal interface IClientCallbacks {
    bool IsAuthenticated();
    string GetCurrentPath();
    void OnConnected(int statusCode, string description);
    void OnError(string requestId, int errorCode, string description, string localFile, string remoteFile);
    /// <summary>
    /// cancel is the only way this void callback can hand an answer back. bytesTransferred is a
    /// long, so counts past 2,147,483,647 bytes still fit; percentDone stays an int.
    /// </summary>
    void OnTransferProgress(string requestId, int direction, string localFile, string remoteFile, string detail, long bytesTransferred, int percentDone, byte[] text, bool[] cancel);
    /// <summary>
    /// OnStartTransfer's string[] result likewise lets the handler return a string.
    /// </summary>
    void OnStartTransfer(string requestId, int direction, string localFile, string remoteFile, string detail, string[] result);
    void OnEndTransfer(string requestId, int direction, string localFile, string remoteFile, string detail);
    void OnDirEntry(string requestId, RemoteEntry entry);
    /// <summary>
    /// OnDownloadComplete lists remoteFile before localFile, while upload and append list localFile
    /// first. Because all of these are strings, swapped arguments compile without warning.
    /// </summary>
    void OnDownloadComplete(string requestId, int errorCode, string description, string remoteFile, string localFile, string detail);
    void OnUploadComplete(string requestId, int errorCode, string description, string localFile, string remoteFile, string detail);
    void OnAppendComplete(string requestId, int errorCode, string description, string localFile, string remoteFile, string detail);
    void OnCreateFileComplete(string requestId, int errorCode, string description, string fileName, string detail);
    void OnDeleteFileComplete(string requestId, int errorCode, string description, string fileName, string detail);
    void OnListDirectoryComplete(string requestId, int errorCode, string description, string remotePath);
    void OnMakeDirectoryComplete(string requestId, int errorCode, string description, string directoryName);
    void OnRemoveDirectoryComplete(string requestId, int errorCode, string description, string directoryName, string detail);
    void OnRenameFileComplete(string requestId, int errorCode, string description, string fileName, string newFileName, string detail);
    void OnUpdateFileAttributesComplete(string requestId, int errorCode, string description, string fileName, string detail);
  }
}
