/*
 * Synchronous SFTP file and directory operations. Every operation except LogPacket reports its
 * outcome through an int[] statusCode the caller passes in. Extra results such as a handle, real
 * path, long name or file name come back through string[] parameters. Handles produced by OpenFile
 * and ListDirectory are strings that later read, write, close and directory-read calls take by
 * value.
 */
namespace SftpClient {
  internal interface IFileListOps {
    void OpenFileForRead(string path, int control, string[] realPath, string[] longName, int[] statusCode);
    void StatPath(string path, bool followLinks, int flags, SftpAttributes attributes, int[] statusCode);
    void SetFileAttributes(string path, bool isHandle, SftpAttributes attributes, int[] statusCode);
    void CreateDirectory(string path, SftpAttributes attributes, int[] statusCode);
    void DeleteFile(string path, int[] statusCode);
    void ListDirectory(string path, string[] handle, int[] statusCode);
    void ReadDirectoryEntries(string handle, string[] fileName, SftpAttributes attributes, int[] statusCode);
    void OpenFile(string path, int desiredAccess, int flags, SftpAttributes attributes, string[] handle, int[] statusCode);
    void CloseFile(string handle, int[] statusCode);
    /// <summary>
    /// ReadFile is the only member that also returns a value, an int, alongside its statusCode. It
    /// takes a long offset, so positions beyond 2 GB can be addressed.
    /// </summary>
    int ReadFile(string handle, long fileOffset, int length, byte[] buffer, int[] statusCode);
    void WriteFile(string handle, byte[] data, long fileOffset, int[] statusCode);
    void RenameFile(string path, string newPath, int flags, int[] statusCode);
    void RemoveDirectory(string path, int[] statusCode);
    /// <summary>
    /// LogPacket takes a ByteReader and an outgoing flag and reports no status.
    /// </summary>
    void LogPacket(ByteReader packet, bool outgoing);
  }
}
