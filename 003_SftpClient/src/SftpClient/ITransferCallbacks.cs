namespace SftpClient {
  /// <summary>
  /// Callbacks a transfer uses to report progress and messages to its owner.
  /// </summary>
  internal interface ITransferCallbacks {
    bool IsOpen();
    string GetStatusText();
    void OnError(int errorCode, string description);
    void ForwardError(string requestId, int errorCode, string description, string localFile, string remoteFile);
    /// <summary>
    /// The Forward methods pass events on with the request id unchanged. The cancel array lets the
    /// receiver send a stop request back.
    /// </summary>
    void ForwardTransfer(string requestId, int direction, string localFile, string remoteFile, string detail, long bytesTransferred, int percentDone, byte[] text, bool[] cancel);
    void ForwardStartTransfer(string requestId, int direction, string localFile, string remoteFile, string detail, string[] result);
    void ForwardEndTransfer(string requestId, int direction, string localFile, string remoteFile, string detail);
    void ForwardDirEntry(string requestId, KeyEntryInfo entry);
    /// <summary>
    /// The remote file comes before the local file here, unlike the trace and warning methods.
    /// </summary>
    void OnDebugMessage(string requestId, int errorCode, string description, string remoteFile, string localFile, string detail);
    void OnTraceMessage(string requestId, int errorCode, string description, string localFile, string remoteFile, string detail);
    void OnWarningMessage(string requestId, int errorCode, string description, string localFile, string remoteFile, string detail);
    /// <summary>
    /// These message methods differ only in which file or path arguments they carry, so match the
    /// arguments when routing a message.
    /// </summary>
    void OnInfoMessage(string requestId, int errorCode, string description, string fileName, string detail);
    void OnVerboseMessage(string requestId, int errorCode, string description, string fileName, string detail);
    void OnPromptMessage(string requestId, int errorCode, string description, string remotePath);
    void OnSecretMessage(string requestId, int errorCode, string description, string directoryName);
    void OnDiagnosticMessage(string requestId, int errorCode, string description, string directoryName, string detail);
    /// <summary>
    /// Carries both the old and the new file name, as a rename does.
    /// </summary>
    void OnAlertMessage(string requestId, int errorCode, string description, string fileName, string newFileName, string detail);
    void OnNoticeMessage(string requestId, int errorCode, string description, string fileName, string detail);
  }
}
