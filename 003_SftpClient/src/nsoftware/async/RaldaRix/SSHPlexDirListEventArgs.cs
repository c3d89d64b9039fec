/*
 * Describes one directory entry to handlers, tagged with the id of the listing operation it
 * belongs to, giving the entry text, file name, size, time and directory or symlink flags.
 */
using System;
using nsoftware.@async.RaldaRix;

#pragma warning disable 1591

namespace nsoftware.@async.RaldaRix {
  public class SSHPlexDirListEventArgs : EventArgs {

    public string OperationId {
      get { return _OperationId; }
    }
    internal string _OperationId;
    
    public string DirEntry {
      get { return _DirEntry; }
    }
    internal string _DirEntry;
    
    public string FileName {
      get { return _FileName; }
    }
    internal string _FileName;
    
    public bool IsDir {
      get { return _IsDir; }
    }
    internal bool _IsDir;
    
    /// <summary>
    /// A long, so sizes above the 32-bit range fit.
    /// </summary>
    public long FileSize {
      get { return _FileSize; }
    }
    internal long _FileSize;
    
    /// <summary>
    /// Kept as text rather than a DateTime, so a handler that needs a date must convert it.
    /// </summary>
    public string FileTime {
      get { return _FileTime; }
    }
    internal string _FileTime;
    
    public bool IsSymlink {
      get { return _IsSymlink; }
    }
    internal bool _IsSymlink;
    

    internal String Charset = null; //sent from containing component
    }
}
