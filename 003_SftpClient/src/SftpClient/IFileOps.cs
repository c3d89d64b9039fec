/*
 * Server-side SFTP event contract keyed by connection id and, for requests, by user. It covers
 * connection admission, authentication, path resolution and one event per file-system request.
 * Each request event carries an int[] statusCode the handler can set, and most carry a beforeExec
 * flag. Attribute setters and creators pass file type, size, owner, group, permissions, three
 * times, flags and extra data by value, while FireGetAttributes hands the same fields back through
 * arrays.
 */
namespace SftpClient {
  internal interface IFileOps {
    void FireConnectionRequest(string address, int port, bool[] accept);
    /// <summary>
    /// FireConnected lets the handler supply certificate store type, store, password and subject
    /// through the arrays.
    /// </summary>
    void FireConnected(string connectionId, int statusCode, string description, int[] certStoreType, string[] certStore, string[] certPassword, string[] certSubject);
    void FireDisconnected(string connectionId, int statusCode, string description);
    void FireError(string connectionId, int errorCode, string description);
    void FireSSHStatus(string connectionId, string message);
    void FireLog(string connectionId, int logLevel, string message, string logType);
    /// <summary>
    /// The handler answers through accept, partialSuccess, availableMethods and homeDir;
    /// keyAlgorithm is a plain string, so it is input only.
    /// </summary>
    void FireSSHUserAuthRequest(string connectionId, string user, string service, string authMethod, string authParam, bool[] accept, bool[] partialSuccess, string[] availableMethods, string[] homeDir, string keyAlgorithm);
    void FireResolvePath(string connectionId, string user, string originalPath, int control, string[] realPath, int[] statusCode);
    /// <summary>
    /// Read-side twin of FireSetAttributes: the same fields as arrays for the handler to fill, plus
    /// an input flags value, without beforeExec.
    /// </summary>
    void FireGetAttributes(string connectionId, string user, string path, int flags, int[] fileType, long[] size, string[] owner, string[] ownerGroup, int[] permissions, long[] accessTime, long[] createTime, long[] modifiedTime, int[] fileFlags, int[] flagMask, string[] extra, int[] statusCode);
    void FireSetAttributes(string connectionId, string user, string path, int fileType, long size, string owner, string ownerGroup, int permissions, long accessTime, long createTime, long modifiedTime, int fileFlags, int flagMask, string extra, bool beforeExec, int[] statusCode);
    void FireDirList(string connectionId, string user, string path, bool beforeExec, int[] statusCode);
    void FireDirCreate(string connectionId, string user, string path, int fileType, long size, string owner, string ownerGroup, int permissions, long accessTime, long createTime, long modifiedTime, int fileFlags, int flagMask, string extra, bool beforeExec, int[] statusCode);
    void FireDirRemove(string connectionId, string user, string path, bool beforeExec, int[] statusCode);
    /// <summary>
    /// The handler returns the new handle through string[] handle; the read, write and close events
    /// later receive it as a plain string.
    /// </summary>
    void FireFileOpen(string connectionId, string user, string path, int desiredAccess, int flags, int fileType, long size, string owner, string ownerGroup, int permissions, long accessTime, long createTime, long modifiedTime, int fileFlags, int flagMask, string extra, string[] handle, bool beforeExec, int[] statusCode);
    void FireFileRead(string connectionId, string user, string handle, long fileOffset, int length, int[] statusCode);
    void FireFileWrite(string connectionId, string user, string handle, long fileOffset, bool beforeExec, int[] statusCode);
    void FireFileRename(string connectionId, string user, string path, string newPath, int flags, bool beforeExec, int[] statusCode);
    void FireFileRemove(string connectionId, string user, string path, bool beforeExec, int[] statusCode);
    /// <summary>
    /// FireFileClose receives both the path and the handle being closed.
    /// </summary>
    void FireFileClose(string connectionId, string user, string path, string handle, int[] statusCode);
  }
}
