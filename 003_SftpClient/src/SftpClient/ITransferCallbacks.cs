/*
 * Two queries come first: whether to close the stream after a transfer, and the next operation id
 * as a string. A plain error report follows, then Forward methods that pass on per-request errors,
 * progress, transfer start and end, and directory entries. Last comes one completion per operation
 * kind. Every method after OnError takes a requestId as its first argument.
 */
namespace SftpClient {
  /// <summary>
  /// Callbacks a transfer uses to report progress and the end of each operation to its owner.
  /// </summary>
  internal interface ITransferCallbacks {
    bool GetCloseStreamAfterTransfer();
    string NextOperationId();
    /// <summary>
    /// OnError has no requestId, unlike ForwardError, so it is not tied to any one request.
    /// </summary>
    void OnError(int errorCode, string description);
    void ForwardError(string requestId, int errorCode, string description, string localFile, string remoteFile);
    /// <summary>
    /// ForwardTransfer keeps the progress event's bool[] cancel, so a handler's answer lands in the
    /// same array the caller holds.
    /// </summary>
    void ForwardTransfer(string requestId, int direction, string localFile, string remoteFile, string detail, long bytesTransferred, int percentDone, byte[] text, bool[] cancel);
    /// <summary>
    /// string[] result likewise carries a handler's answer back through the forward.
    /// </summary>
    void ForwardStartTransfer(string requestId, int direction, string localFile, string remoteFile, string detail, string[] result);
    void ForwardEndTransfer(string requestId, int direction, string localFile, string remoteFile, string detail);
    /// <summary>
    /// This method takes a KeyEntryInfo, while IClientCallbacks.OnDirEntry takes a RemoteEntry, so
    /// forwarding between them needs a conversion.
    /// </summary>
    void ForwardDirEntry(string requestId, KeyEntryInfo entry);
    /// <summary>
    /// Here localFile comes before remoteFile, as in upload and append.
    /// IClientCallbacks.OnDownloadComplete and the download event interfaces put remoteFile first,
    /// and swapped strings compile without warning.
    /// </summary>
    void OnDownloadComplete(string requestId, int errorCode, string description, string localFile, string remoteFile, string detail);
    void OnUploadComplete(string requestId, int errorCode, string description, string localFile, string remoteFile, string detail);
    void OnAppendComplete(string requestId, int errorCode, string description, string localFile, string remoteFile, string detail);
    /// <summary>
    /// These completion methods differ only in which file or path arguments they carry, so match the
    /// arguments when routing a completion.
    /// </summary>
    void OnCreateFileComplete(string requestId, int errorCode, string description, string fileName, string detail);
    void OnDeleteFileComplete(string requestId, int errorCode, string description, string fileName, string detail);
    void OnListDirectoryComplete(string requestId, int errorCode, string description, string remotePath);
    void OnMakeDirectoryComplete(string requestId, int errorCode, string description, string directoryName);
    void OnRemoveDirectoryComplete(string requestId, int errorCode, string description, string directoryName, string detail);
    void OnRenameFileComplete(string requestId, int errorCode, string description, string fileName, string newFileName, string detail);
    void OnUpdateFileAttributesComplete(string requestId, int errorCode, string description, string fileName, string detail);
  }
}
