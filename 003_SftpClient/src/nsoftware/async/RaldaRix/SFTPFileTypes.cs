namespace nsoftware.@async.RaldaRix {
  /// <summary>File type constants intended for use within the class.</summary>
  public enum SFTPFileTypes {
    /// <summary>
    /// Numbering starts at 1, so a default-initialized value of 0 matches no named file type.
    /// </summary>
    sftRegular = 1, // a regular file
    sftDirectory = 2, // a directory
    sftSymLink = 3, // a symbolic link
    sftSpecial = 4, // a special file
    sftUnknown = 5, // an unknown file type
    sftSocket = 6, // a socket file
    sftCharDevice = 7, // a character device file
    sftBlockDevice = 8, // a block device file
    sftFIFO = 9, // a FIFO file
  }
}
