/*
 * Directory-listing and transfer events built on ISshEvents2. FireDirList carries one entry with
 * its name, directory and symlink flags, size and time string. The transfer events take an int
 * direction and both file names, and FireTransfer's bool[] cancel lets the handler answer.
 */
namespace SftpClient {
  internal interface IDirectoryEvents : ISshEvents2 {
    void FireConnected(int statusCode, string description);
    void FireConnectionStatus(string connectionEvent, int statusCode, string description);
    void FireDirList(string dirEntry, string fileName, bool isDir, long fileSize, string fileTime, bool isSymlink);
    void FireDisconnected(int statusCode, string description);
    void FireEndTransfer(int direction, string localFile, string remoteFile);
    void FireError(int errorCode, string description, string localFile, string remoteFile);
    void FireStartTransfer(int direction, string localFile, string remoteFile);
    void FireTransfer(int direction, string localFile, string remoteFile, long bytesTransferred, int percentDone, byte[] text, bool[] cancel);
  }
}
