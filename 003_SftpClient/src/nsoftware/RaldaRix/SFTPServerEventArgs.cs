using System;
using System.Security.Policy;
using System.Text;
using System.Net.Sockets;
using System.IO;
using System.ComponentModel;
using System.Security.Permissions;
using SftpClient;

namespace nsoftware.RaldaRix {
/// <summary>
/// Supplies licenses for SFTPClient. At runtime it restores the key saved in the license context,
/// and otherwise it asks LicenseHelper for a key and records it in the context. Apart from a null
/// context, it always returns a license and never throws from its own lookups.
/// </summary>
internal sealed class SFTPClientExtraValues : LicenseProvider {
  /// <summary>
  /// The instance must be an SFTPClient whenever a saved runtime key exists, because it is cast
  /// without a type check. With a null context the method returns null before touching the
  /// instance.
  /// </summary>
  public override License GetLicense(LicenseContext context, System.Type type, object instance, bool allowExceptions) {
    License license = null;
    // A null context gives no way to read or save a key, so no license is returned at all.
    if (context == null) {
      return null;
    }
    // Only runtime use reads a saved key. Design-time use skips straight to the lookup that
    // records a key.
    if (context.UsageMode == LicenseUsageMode.Runtime) {
      string key = null;
      // A SecurityException from reading the saved key is treated the same as having no saved key.
      // Control falls through to the lookup below instead of failing the component's construction.
      try {
        key = context.GetSavedLicenseKey(type, null);
      } catch (System.Security.SecurityException) {
      }
      if (key != null) {
        // The key is turned into bytes using the system's default ANSI code page, with a trailing
        // zero byte added as a terminator. For example, the key "AB" becomes three bytes: 0x41,
        // 0x42, 0x00.
        license = new global::SftpClient.ComponentLicense(Encoding.Default.GetBytes(key + "\0"));
        SFTPClient ctl = (SFTPClient)instance;
        // The restored key is also copied onto the control, so the control holds the same key that
        // produced this license.
        ctl.RuntimeLicense = key;
      }
      // A license built from a saved key ends the call here. Runtime use without a saved key
      // continues to the lookup below.
      if (license != null) return license;
    }
    if (license == null) {
      // isEval is passed by reference to LicenseHelper.f, and its result is not read afterwards in
      // this method.
      String key = null;
      int   isEval = 0;
      // Any exception from the lookup is swallowed and leaves key null, so nothing is saved and
      // the method still returns a license.
      try {
        key = global::SftpClient.LicenseHelper.f(17, type, ref isEval);
      } catch (System.Exception) {
      }
      // Saving the key lets a later runtime call find it through GetSavedLicenseKey. A null key
      // leaves the context unchanged.
      if (key != null) context.SetSavedLicenseKey(type, key);
    }
    // Every path that reaches this point returns a license built from null, whether or not a key
    // was found or saved.
    return new global::SftpClient.ComponentLicense(null);
  }
}
/// <summary>
///   The class that holds event data passed to the ServerConnected event of the SFTPServer class.
/// </summary>
/// <remarks>
///   The ServerConnected event is fired when a new connection is accepted by the server.
/// </remarks>
public class SFTPServerConnectedEventArgs : EventArgs {
  /// <summary>
  /// Charset is internal and has no public property, so handlers cannot see or change it.
  /// </summary>
  internal string Charset = null;
  internal string _ConnectionId = null;
  internal int _StatusCode = 0;
  internal string _Description = null;
  /// <summary>
  /// The certificate fields start empty. They are the only writable members of this class, so the
  /// handler sets them during the event and they are read back after it returns.
  /// </summary>
  internal int _CertStoreType = 0;
  internal string _CertStore = null;
  internal string _CertPassword = null;
  internal string _CertSubject = null;

  /// <summary>
  ///   A unique id for the connection.
  /// </summary>
  public string ConnectionId { 
    get { return _ConnectionId; }
  }
  /// <summary>
  ///   Status code.
  /// </summary>
  public int StatusCode { 
    get { return _StatusCode; }
  }
  /// <summary>
  ///   The description of StatusCode.
  /// </summary>
  public string Description { 
    get { return _Description; }
  }
  /// <summary>
  ///   Selects the type of key storage being used.
  /// </summary>
  public int CertStoreType {
    get { return _CertStoreType; }
    set { _CertStoreType = value; }
  }
  /// <summary>
  ///   Selects the key storage.
  /// </summary>
  public string CertStore {
    get { return _CertStore; }
    set { _CertStore = value; }
  }
  /// <summary>
  ///   Selects the password to the key storage.
  /// </summary>
  public string CertPassword {
    get { return _CertPassword; }
    set { _CertPassword = value; }
  }
  /// <summary>
  ///   Selects the certificate.
  /// </summary>
  public string CertSubject {
    get { return _CertSubject; }
    set { _CertSubject = value; }
  }

  
  
}


/// <summary>
///   The class that holds event data passed to the ConnectionRequest event of the SFTPServer class.
/// </summary>
/// <remarks>
///   The ConnectionRequest event is fired when a new connection is requested.
/// </remarks>
public class SFTPServerConnectionRequestEventArgs : EventArgs {
  /// <summary>
  /// Charset is internal and has no public property, so handlers cannot see or change it.
  /// </summary>
  internal string Charset = null;
  internal string _Address = null;
  internal int _Port = 0;
  /// <summary>
  /// Accept starts false, so a handler that does not set it leaves the value at false.
  /// </summary>
  internal bool _Accept = false;

  /// <summary>
  ///   The remote host.
  /// </summary>
  public string Address { 
    get { return _Address; }
  }
  /// <summary>
  ///   The remote port for a TCP connection.
  /// </summary>
  public int Port { 
    get { return _Port; }
  }
  /// <summary>
  ///   Indicates whether or not to accept the connection.
  /// </summary>
  public bool Accept {
    // Accept is the only writable member of this class, and a handler reports its decision by
    // setting it.
    get { return _Accept; }
    set { _Accept = value; }
  }

  
  
}


/// <summary>
///   The class that holds event data passed to the DirCreate event of the SFTPServer class.
/// </summary>
/// <remarks>
///   The DirCreate event is fired when the client sends a SSH_FXP_MKDIR request.
/// </remarks>
public class SFTPServerDirCreateEventArgs : EventArgs {
  internal string Charset = null;
  internal string _ConnectionId = null;
  internal string _User = null;
  internal string _Path = null;
  internal int _FileType = 0;
  internal long _FileSize = 0;
  internal string _FileOwner = null;
  internal string _FileGroup = null;
  internal int _FilePermissions = 0;
  internal long _FileATime = 0;
  internal long _FileCreateTime = 0;
  internal long _FileMTime = 0;
  internal int _FileAttribBits = 0;
  internal int _FileAttribBitsValid = 0;
  internal string _OtherAttributes = null;
  /// <summary>
  /// BeforeExec tells a handler whether it is seeing the request before or after the operation
  /// runs. StatusCode is the only value a handler can change here.
  /// </summary>
  internal bool _BeforeExec = false;
  /// <summary>
  /// StatusCode starts at 0. A handler that leaves it unchanged keeps the value at 0.
  /// </summary>
  internal int _StatusCode = 0;

  /// <summary>
  ///   A unique id for the connection.
  /// </summary>
  public string ConnectionId { 
    get { return _ConnectionId; }
  }
  /// <summary>
  ///   The user whose request triggered the event.
  /// </summary>
  public string User { 
    get { return _User; }
  }
  /// <summary>
  ///   The path to the directory to be created.
  /// </summary>
  public string Path { 
    get { return _Path; }
  }
  /// <summary>
  ///   The desired type of the new directory.
  /// </summary>
  public int FileType { 
    get { return _FileType; }
  }
  /// <summary>
  ///   The desired size of the new directory.
  /// </summary>
  public long FileSize { 
    get { return _FileSize; }
  }
  /// <summary>
  ///   The desired owner of the new directory.
  /// </summary>
  public string FileOwner { 
    get { return _FileOwner; }
  }
  /// <summary>
  ///   The desired group of the new directory.
  /// </summary>
  public string FileGroup { 
    get { return _FileGroup; }
  }
  /// <summary>
  ///   The desired permissions of the new directory.
  /// </summary>
  public int FilePermissions { 
    get { return _FilePermissions; }
  }
  /// <summary>
  ///   The desired access time of the new directory.
  /// </summary>
  public long FileATime { 
    get { return _FileATime; }
  }
  /// <summary>
  ///   The desired create time of the new directory.
  /// </summary>
  public long FileCreateTime { 
    get { return _FileCreateTime; }
  }
  /// <summary>
  ///   The desired modification time of the new directory.
  /// </summary>
  public long FileMTime { 
    get { return _FileMTime; }
  }
  /// <summary>
  ///   The desired attributes of the new directory.
  /// </summary>
  public int FileAttribBits { 
    get { return _FileAttribBits; }
  }
  /// <summary>
  ///   The desired attributes bits that are valid of the new directory.
  /// </summary>
  public int FileAttribBitsValid { 
    get { return _FileAttribBitsValid; }
  }
  /// <summary>
  ///   The desired extended attributes of the new directory.
  /// </summary>
  public string OtherAttributes { 
    get { return _OtherAttributes; }
  }
  /// <summary>
  ///   Indicates whether this event is fired before or after performing operation.
  /// </summary>
  public bool BeforeExec { 
    get { return _BeforeExec; }
  }
  /// <summary>
  ///   Indicates whether or not to deny the DirCreate operation.
  /// </summary>
  public int StatusCode {
    get { return _StatusCode; }
    set { _StatusCode = value; }
  }

  
  
}


/// <summary>
///   The class that holds event data passed to the DirList event of the SFTPServer class.
/// </summary>
/// <remarks>
///   The DirList event is fired when a client sends a SSH_FXP_READDIR request.
/// </remarks>
public class SFTPServerDirListEventArgs : EventArgs {
  internal string Charset = null;
  internal string _ConnectionId = null;
  internal string _User = null;
  internal string _Path = null;
  /// <summary>
  /// BeforeExec tells a handler whether it is seeing the request before or after the listing is
  /// performed.
  /// </summary>
  internal bool _BeforeExec = false;
  internal int _StatusCode = 0;

  /// <summary>
  ///   A unique id for the connection.
  /// </summary>
  public string ConnectionId { 
    get { return _ConnectionId; }
  }
  /// <summary>
  ///   The user whose request triggered the event.
  /// </summary>
  public string User { 
    get { return _User; }
  }
  /// <summary>
  ///   The path to the directory being listed.
  /// </summary>
  public string Path { 
    get { return _Path; }
  }
  /// <summary>
  ///   Indicates whether this event is fired before or after performing operation.
  /// </summary>
  public bool BeforeExec { 
    get { return _BeforeExec; }
  }
  /// <summary>
  ///   Indicates whether or not to deny the DirList operation.
  /// </summary>
  public int StatusCode {
    get { return _StatusCode; }
    set { _StatusCode = value; }
  }

  
  
}


/// <summary>
///   The class that holds event data passed to the DirRemove event of the SFTPServer class.
/// </summary>
/// <remarks>
///   The DirRemove event is fired when a client sends a SSH_FXP_RMDIR request.
/// </remarks>
public class SFTPServerDirRemoveEventArgs : EventArgs {
  internal string Charset = null;
  internal string _ConnectionId = null;
  internal string _User = null;
  internal string _Path = null;
  /// <summary>
  /// BeforeExec tells a handler whether it is seeing the request before or after the removal.
  /// </summary>
  internal bool _BeforeExec = false;
  internal int _StatusCode = 0;

  /// <summary>
  ///   A unique id for the connection.
  /// </summary>
  public string ConnectionId { 
    get { return _ConnectionId; }
  }
  /// <summary>
  ///   The user whose request triggered the event.
  /// </summary>
  public string User { 
    get { return _User; }
  }
  /// <summary>
  ///   The path to the directory to be removed.
  /// </summary>
  public string Path { 
    get { return _Path; }
  }
  /// <summary>
  ///   Indicates whether this event is fired before or after performing operation.
  /// </summary>
  public bool BeforeExec { 
    get { return _BeforeExec; }
  }
  /// <summary>
  ///   Indicates whether or not to deny the RemoveDir operation.
  /// </summary>
  public int StatusCode {
    get { return _StatusCode; }
    set { _StatusCode = value; }
  }

  
  
}


/// <summary>
///   The class that holds event data passed to the Disconnected event of the SFTPServer class.
/// </summary>
/// <remarks>
///   The Disconnected event is fired when a connection is terminated.
/// </remarks>
public class SFTPServerDisconnectedEventArgs : EventArgs {
  /// <summary>
  /// Every member of this class is read-only to handlers, so the event only reports why a
  /// connection ended.
  /// </summary>
  internal string Charset = null;
  internal string _ConnectionId = null;
  internal int _StatusCode = 0;
  internal string _Description = null;

  /// <summary>
  ///   A unique id for the connection.
  /// </summary>
  public string ConnectionId { 
    get { return _ConnectionId; }
  }
  /// <summary>
  ///   A status code that indicates why the client disconnected.
  /// </summary>
  public int StatusCode { 
    get { return _StatusCode; }
  }
  /// <summary>
  ///   A text description that indicates why the client disconnected.
  /// </summary>
  public string Description { 
    get { return _Description; }
  }
  
  
}


/// <summary>
///   The class that holds event data passed to the Error event of the SFTPServer class.
/// </summary>
/// <remarks>
///   The Error event is fired when information is available about errors during data delivery.
/// </remarks>
public class SFTPServerErrorEventArgs : EventArgs {
  /// <summary>
  /// Every member of this class is read-only to handlers, so the Error event cannot change how the
  /// server proceeds.
  /// </summary>
  internal string Charset = null;
  internal string _ConnectionId = null;
  internal int _ErrorCode = 0;
  internal string _Description = null;

  /// <summary>
  ///   A unique id for the connection.
  /// </summary>
  public string ConnectionId { 
    get { return _ConnectionId; }
  }
  /// <summary>
  ///   The error code associated with this error.
  /// </summary>
  public int ErrorCode { 
    get { return _ErrorCode; }
  }
  /// <summary>
  ///   The textual description associated with this error.
  /// </summary>
  public string Description { 
    get { return _Description; }
  }
  
  
}


/// <summary>
///   The class that holds event data passed to the FileClose event of the SFTPServer class.
/// </summary>
/// <remarks>
///   The FileClose event is fired when the client sends a SSH_FXP_CLOSE request.
/// </remarks>
public class SFTPServerFileCloseEventArgs : EventArgs {
  internal string Charset = null;
  internal string _ConnectionId = null;
  internal string _User = null;
  internal string _Path = null;
  /// <summary>
  /// Handle identifies which open file is closing, while Path gives the location tied to that
  /// handle.
  /// </summary>
  internal string _Handle = null;
  internal int _StatusCode = 0;

  /// <summary>
  ///   A unique id for the connection.
  /// </summary>
  public string ConnectionId { 
    get { return _ConnectionId; }
  }
  /// <summary>
  ///   The user whose request triggered the event.
  /// </summary>
  public string User { 
    get { return _User; }
  }
  /// <summary>
  ///   The path associated with the file handle being closed.
  /// </summary>
  public string Path { 
    get { return _Path; }
  }
  /// <summary>
  ///   The handle of the file to close.
  /// </summary>
  public string Handle { 
    get { return _Handle; }
  }
  /// <summary>
  ///   Indicates whether or not to deny the FileClose operation.
  /// </summary>
  public int StatusCode {
    get { return _StatusCode; }
    set { _StatusCode = value; }
  }

  
  
}


/// <summary>
///   The class that holds event data passed to the FileOpen event of the SFTPServer class.
/// </summary>
/// <remarks>
///   The FileOpen event is fired when the client sends a SSH_FXP_OPEN request.
/// </remarks>
public class SFTPServerFileOpenEventArgs : EventArgs {
  internal string Charset = null;
  internal string _ConnectionId = null;
  internal string _User = null;
  internal string _Path = null;
  internal int _DesiredAccess = 0;
  internal int _Flags = 0;
  internal int _FileType = 0;
  internal long _FileSize = 0;
  internal string _FileOwner = null;
  internal string _FileGroup = null;
  internal int _FilePermissions = 0;
  internal long _FileATime = 0;
  internal long _FileCreateTime = 0;
  internal long _FileMTime = 0;
  internal int _FileAttribBits = 0;
  internal int _FileAttribBitsValid = 0;
  internal string _OtherAttributes = null;
  /// <summary>
  /// Handle is writable, unlike the request fields above it. A handler can assign the id that later
  /// read, write and close events for this file will carry.
  /// </summary>
  internal string _Handle = null;
  /// <summary>
  /// BeforeExec tells a handler whether it is seeing the request before or after the open is
  /// performed.
  /// </summary>
  internal bool _BeforeExec = false;
  internal int _StatusCode = 0;

  /// <summary>
  ///   A unique id for the connection.
  /// </summary>
  public string ConnectionId { 
    get { return _ConnectionId; }
  }
  /// <summary>
  ///   The user whose request triggered the event.
  /// </summary>
  public string User { 
    get { return _User; }
  }
  /// <summary>
  ///   The path to the file to be opened.
  /// </summary>
  public string Path { 
    get { return _Path; }
  }
  /// <summary>
  ///   The desired access of the file to open, if protocol version supports it.
  /// </summary>
  public int DesiredAccess { 
    get { return _DesiredAccess; }
  }
  /// <summary>
  ///   The flags of the file to open.
  /// </summary>
  public int Flags { 
    get { return _Flags; }
  }
  /// <summary>
  ///   The desired type of the file to open, if protocol version supports it.
  /// </summary>
  public int FileType { 
    get { return _FileType; }
  }
  /// <summary>
  ///   The desired size of the file to open, if protocol version supports it.
  /// </summary>
  public long FileSize { 
    get { return _FileSize; }
  }
  /// <summary>
  ///   The desired owner of the file to open, if protocol version supports it.
  /// </summary>
  public string FileOwner { 
    get { return _FileOwner; }
  }
  /// <summary>
  ///   The desired group of the file to open, if protocol version supports it.
  /// </summary>
  public string FileGroup { 
    get { return _FileGroup; }
  }
  /// <summary>
  ///   The desired permissions of the file to open, if protocol version supports it.
  /// </summary>
  public int FilePermissions { 
    get { return _FilePermissions; }
  }
  /// <summary>
  ///   The desired access time of the file to open, if protocol version supports it.
  /// </summary>
  public long FileATime { 
    get { return _FileATime; }
  }
  /// <summary>
  ///   The desired create time of the file to open, if protocol version supports it.
  /// </summary>
  public long FileCreateTime { 
    get { return _FileCreateTime; }
  }
  /// <summary>
  ///   The desired modification time of the file to open, if protocol version supports it.
  /// </summary>
  public long FileMTime { 
    get { return _FileMTime; }
  }
  /// <summary>
  ///   The desired attributes of the file to open, if protocol version supports it.
  /// </summary>
  public int FileAttribBits { 
    get { return _FileAttribBits; }
  }
  /// <summary>
  ///   The desired attributes bits that are valid of the file to open, if protocol version supports it.
  /// </summary>
  public int FileAttribBitsValid { 
    get { return _FileAttribBitsValid; }
  }
  /// <summary>
  ///   The desired extended attributes of the file to open, if protocol version supports it.
  /// </summary>
  public string OtherAttributes { 
    get { return _OtherAttributes; }
  }
  /// <summary>
  ///   A unique id for the file.
  /// </summary>
  public string Handle { 
    // The value assigned here becomes the Handle that later FileRead, FileWrite and FileClose
    // events report for this file.
    get { return _Handle; }
    set { _Handle = value; }
  }
  /// <summary>
  ///   Indicates whether this event is fired before or after performing operation.
  /// </summary>
  public bool BeforeExec { 
    get { return _BeforeExec; }
  }
  /// <summary>
  ///   Indicates whether or not to deny the FileOpen operation.
  /// </summary>
  public int StatusCode {
    get { return _StatusCode; }
    set { _StatusCode = value; }
  }

  
  
}


/// <summary>
///   The class that holds event data passed to the FileRead event of the SFTPServer class.
/// </summary>
/// <remarks>
///   The FileRead event is fired when the client sends a SSH_FXP_READ request.
/// </remarks>
public class SFTPServerFileReadEventArgs : EventArgs {
  internal string Charset = null;
  internal string _ConnectionId = null;
  internal string _User = null;
  internal string _Handle = null;
  /// <summary>
  /// FileOffset is a long so that positions past 2 GB can be represented, while Length is an int.
  /// </summary>
  internal long _FileOffset = 0;
  internal int _Length = 0;
  internal int _StatusCode = 0;

  /// <summary>
  ///   A unique id for the connection.
  /// </summary>
  public string ConnectionId { 
    get { return _ConnectionId; }
  }
  /// <summary>
  ///   The user whose request triggered the event.
  /// </summary>
  public string User { 
    get { return _User; }
  }
  /// <summary>
  ///   A unique id for the file.
  /// </summary>
  public string Handle { 
    get { return _Handle; }
  }
  /// <summary>
  ///   The starting read position.
  /// </summary>
  public long FileOffset { 
    get { return _FileOffset; }
  }
  /// <summary>
  ///   The length of bytes being read starting at FileOffset.
  /// </summary>
  public int Length { 
    get { return _Length; }
  }
  /// <summary>
  ///   Indicates whether or not to deny the FileRead operation.
  /// </summary>
  public int StatusCode {
    get { return _StatusCode; }
    set { _StatusCode = value; }
  }

  
  
}


/// <summary>
///   The class that holds event data passed to the FileRemove event of the SFTPServer class.
/// </summary>
/// <remarks>
///   The FileRemove event is fired when the client sends a SSH_FXP_REMOVE request.
/// </remarks>
public class SFTPServerFileRemoveEventArgs : EventArgs {
  internal string Charset = null;
  internal string _ConnectionId = null;
  internal string _User = null;
  internal string _Path = null;
  /// <summary>
  /// BeforeExec tells a handler whether it is seeing the request before or after the removal.
  /// </summary>
  internal bool _BeforeExec = false;
  internal int _StatusCode = 0;

  /// <summary>
  ///   A unique id for the connection.
  /// </summary>
  public string ConnectionId { 
    get { return _ConnectionId; }
  }
  /// <summary>
  ///   The user whose request triggered the event.
  /// </summary>
  public string User { 
    get { return _User; }
  }
  /// <summary>
  ///   The path to the file to be removed.
  /// </summary>
  public string Path { 
    get { return _Path; }
  }
  /// <summary>
  ///   Indicates whether this event is fired before or after performing operation.
  /// </summary>
  public bool BeforeExec { 
    get { return _BeforeExec; }
  }
  /// <summary>
  ///   Indicates whether or not to deny the FileRemove operation.
  /// </summary>
  public int StatusCode {
    get { return _StatusCode; }
    set { _StatusCode = value; }
  }

  
  
}


/// <summary>
///   The class that holds event data passed to the FileRename event of the SFTPServer class.
/// </summary>
/// <remarks>
///   The FileRename event is fired when the client sends a SSH_FXP_RENAME request.
/// </remarks>
public class SFTPServerFileRenameEventArgs : EventArgs {
  internal string Charset = null;
  internal string _ConnectionId = null;
  internal string _User = null;
  internal string _Path = null;
  /// <summary>
  /// Path and NewPath are both read-only. A handler can approve or deny the rename but cannot
  /// redirect it.
  /// </summary>
  internal string _NewPath = null;
  internal int _Flags = 0;
  internal bool _BeforeExec = false;
  internal int _StatusCode = 0;

  /// <summary>
  ///   A unique id for the connection.
  /// </summary>
  public string ConnectionId { 
    get { return _ConnectionId; }
  }
  /// <summary>
  ///   The user whose request triggered the event.
  /// </summary>
  public string User { 
    get { return _User; }
  }
  /// <summary>
  ///   The path to the file to be renamed.
  /// </summary>
  public string Path { 
    get { return _Path; }
  }
  /// <summary>
  ///   The destination path of the file after renaming.
  /// </summary>
  public string NewPath { 
    get { return _NewPath; }
  }
  /// <summary>
  ///   The flags parameter from the request.
  /// </summary>
  public int Flags { 
    get { return _Flags; }
  }
  /// <summary>
  ///   Indicates whether this event is fired before or after performing operation.
  /// </summary>
  public bool BeforeExec { 
    get { return _BeforeExec; }
  }
  /// <summary>
  ///   Indicates whether or not to deny the FileRename operation.
  /// </summary>
  public int StatusCode {
    get { return _StatusCode; }
    set { _StatusCode = value; }
  }

  
  
}


/// <summary>
///   The class that holds event data passed to the FileWrite event of the SFTPServer class.
/// </summary>
/// <remarks>
///   The FileWrite event is fired when the client sends a SSH_FXP_WRITE request.
/// </remarks>
public class SFTPServerFileWriteEventArgs : EventArgs {
  internal string Charset = null;
  internal string _ConnectionId = null;
  internal string _User = null;
  internal string _Handle = null;
  /// <summary>
  /// This class carries an offset but no length or data, unlike FileRead.
  /// </summary>
  internal long _FileOffset = 0;
  internal bool _BeforeExec = false;
  internal int _StatusCode = 0;

  /// <summary>
  ///   A unique id for the connection.
  /// </summary>
  public string ConnectionId { 
    get { return _ConnectionId; }
  }
  /// <summary>
  ///   The user whose request triggered the event.
  /// </summary>
  public string User { 
    get { return _User; }
  }
  /// <summary>
  ///   The file handle.
  /// </summary>
  public string Handle { 
    get { return _Handle; }
  }
  /// <summary>
  ///   The starting write position.
  /// </summary>
  public long FileOffset { 
    get { return _FileOffset; }
  }
  /// <summary>
  ///   Indicates whether this event is fired before or after performing operation.
  /// </summary>
  public bool BeforeExec { 
    get { return _BeforeExec; }
  }
  /// <summary>
  ///   Indicates whether or not to deny the FileWrite operation.
  /// </summary>
  public int StatusCode {
    get { return _StatusCode; }
    set { _StatusCode = value; }
  }

  
  
}


/// <summary>
///   The class that holds event data passed to the GetAttributes event of the SFTPServer class.
/// </summary>
/// <remarks>
///   The GetAttributes event is fired when the client requests the attributes of a file.
/// </remarks>
public class SFTPServerGetAttributesEventArgs : EventArgs {
  internal string Charset = null;
  internal string _ConnectionId = null;
  internal string _User = null;
  internal string _Path = null;
  /// <summary>
  /// Flags is read-only and comes from the request. The attribute fields below are writable, so the
  /// handler fills them in as the reply.
  /// </summary>
  internal int _Flags = 0;
  /// <summary>
  /// All attribute fields start at zero or null. Any field a handler does not set keeps that
  /// default.
  /// </summary>
  internal int _FileType = 0;
  internal long _FileSize = 0;
  internal string _FileOwner = null;
  internal string _FileGroup = null;
  internal int _FilePermissions = 0;
  internal long _FileATime = 0;
  internal long _FileCreateTime = 0;
  internal long _FileMTime = 0;
  internal int _FileAttribBits = 0;
  internal int _FileAttribBitsValid = 0;
  internal string _OtherAttributes = null;
  internal int _StatusCode = 0;

  /// <summary>
  ///   A unique id for the connection.
  /// </summary>
  public string ConnectionId { 
    get { return _ConnectionId; }
  }
  /// <summary>
  ///   The user whose request triggered the event.
  /// </summary>
  public string User { 
    get { return _User; }
  }
  /// <summary>
  ///   The path to the file for which to get attributes.
  /// </summary>
  public string Path { 
    get { return _Path; }
  }
  /// <summary>
  ///   The flags parameter from the request specifies which attributes of the file are requested.
  /// </summary>
  public int Flags { 
    get { return _Flags; }
  }
  /// <summary>
  ///   The desired type of the file.
  /// </summary>
  public int FileType { 
    get { return _FileType; }
    set { _FileType = value; }
  }
  /// <summary>
  ///   The desired size of the file.
  /// </summary>
  public long FileSize { 
    get { return _FileSize; }
    set { _FileSize = value; }
  }
  /// <summary>
  ///   The desired owner of the file.
  /// </summary>
  public string FileOwner { 
    get { return _FileOwner; }
    set { _FileOwner = value; }
  }
  /// <summary>
  ///   The desired group of the file.
  /// </summary>
  public string FileGroup { 
    get { return _FileGroup; }
    set { _FileGroup = value; }
  }
  /// <summary>
  ///   The desired permissions of the file.
  /// </summary>
  public int FilePermissions { 
    get { return _FilePermissions; }
    set { _FilePermissions = value; }
  }
  /// <summary>
  ///   The desired access time of the file.
  /// </summary>
  public long FileATime { 
    get { return _FileATime; }
    set { _FileATime = value; }
  }
  /// <summary>
  ///   The desired create time of the file.
  /// </summary>
  public long FileCreateTime { 
    get { return _FileCreateTime; }
    set { _FileCreateTime = value; }
  }
  /// <summary>
  ///   The desired modification time of the file.
  /// </summary>
  public long FileMTime { 
    get { return _FileMTime; }
    set { _FileMTime = value; }
  }
  /// <summary>
  ///   The desired attributes of the file.
  /// </summary>
  public int FileAttribBits { 
    get { return _FileAttribBits; }
    set { _FileAttribBits = value; }
  }
  /// <summary>
  ///   The desired attributes bits that are valid of the file.
  /// </summary>
  public int FileAttribBitsValid { 
    get { return _FileAttribBitsValid; }
    set { _FileAttribBitsValid = value; }
  }
  /// <summary>
  ///   The desired extended attributes of the file.
  /// </summary>
  public string OtherAttributes { 
    get { return _OtherAttributes; }
    set { _OtherAttributes = value; }
  }
  /// <summary>
  ///   Indicates whether or not to deny the GetAttributes operation.
  /// </summary>
  public int StatusCode {
    get { return _StatusCode; }
    set { _StatusCode = value; }
  }

  
  
}


/// <summary>
///   The class that holds event data passed to the Log event of the SFTPServer class.
/// </summary>
/// <remarks>
///   The Log event fires on a number of internal events.
/// </remarks>
public class SFTPServerLogEventArgs : EventArgs {
  /// <summary>
  /// Every member of this class is read-only to handlers, so logging cannot change how the server
  /// proceeds.
  /// </summary>
  internal string Charset = null;
  internal string _ConnectionId = null;
  internal int _LogLevel = 0;
  internal string _Message = null;
  internal string _LogType = null;

  /// <summary>
  ///   A unique id for the connection.
  /// </summary>
  public string ConnectionId { 
    get { return _ConnectionId; }
  }
  /// <summary>
  ///   The type of log message.
  /// </summary>
  public int LogLevel { 
    get { return _LogLevel; }
  }
  /// <summary>
  ///   The log message.
  /// </summary>
  public string Message { 
    get { return _Message; }
  }
  /// <summary>
  ///   The source of the log message.
  /// </summary>
  public string LogType { 
    get { return _LogType; }
  }
  
  
}


/// <summary>
///   The class that holds event data passed to the ResolvePath event of the SFTPServer class.
/// </summary>
/// <remarks>
///   The ResolvePath event is fired when the client sends a SSH_FXP_REALPATH request.
/// </remarks>
public class SFTPServerResolvePathEventArgs : EventArgs {
  internal string Charset = null;
  internal string _ConnectionId = null;
  internal string _User = null;
  internal string _OriginalPath = null;
  /// <summary>
  /// ControlFlags is read-only and comes from the request. RealPath is the writable answer.
  /// </summary>
  internal int _ControlFlags = 0;
  /// <summary>
  /// RealPath starts null. A handler that does not set it leaves the value null.
  /// </summary>
  internal string _RealPath = null;
  internal int _StatusCode = 0;

  /// <summary>
  ///   A unique id for the connection.
  /// </summary>
  public string ConnectionId { 
    get { return _ConnectionId; }
  }
  /// <summary>
  ///   The user whose request triggered the event.
  /// </summary>
  public string User { 
    get { return _User; }
  }
  /// <summary>
  ///   The path for which to return the real (absolute) path.
  /// </summary>
  public string OriginalPath { 
    get { return _OriginalPath; }
  }
  /// <summary>
  ///   The type of path resolution requested.
  /// </summary>
  public int ControlFlags { 
    get { return _ControlFlags; }
  }
  /// <summary>
  ///   The absolute path that OriginalPath resolves to.
  /// </summary>
  public string RealPath {
    get { return _RealPath; }
    set { _RealPath = value; }
  }
  /// <summary>
  ///   Indicates whether or not to deny the ResolvePath operation.
  /// </summary>
  public int StatusCode {
    get { return _StatusCode; }
    set { _StatusCode = value; }
  }

  
  
}


/// <summary>
///   The class that holds event data passed to the SetAttributes event of the SFTPServer class.
/// </summary>
/// <remarks>
///   The SetAttributes event is fired when the client sends a SSH_FXP_SETSTAT request.
/// </remarks>
public class SFTPServerSetAttributesEventArgs : EventArgs {
  internal string Charset = null;
  internal string _ConnectionId = null;
  internal string _User = null;
  internal string _Path = null;
  internal int _FileType = 0;
  internal long _FileSize = 0;
  internal string _FileOwner = null;
  internal string _FileGroup = null;
  internal int _FilePermissions = 0;
  internal long _FileATime = 0;
  internal long _FileCreateTime = 0;
  internal long _FileMTime = 0;
  internal int _FileAttribBits = 0;
  internal int _FileAttribBitsValid = 0;
  internal string _OtherAttributes = null;
  /// <summary>
  /// The requested attributes are read-only here. A handler can only inspect them and set
  /// StatusCode.
  /// </summary>
  internal bool _BeforeExec = false;
  internal int _StatusCode = 0;

  /// <summary>
  ///   A unique id for the connection.
  /// </summary>
  public string ConnectionId { 
    get { return _ConnectionId; }
  }
  /// <summary>
  ///   The user whose request triggered the event.
  /// </summary>
  public string User { 
    get { return _User; }
  }
  /// <summary>
  ///   The path to the file whose attributes are being set.
  /// </summary>
  public string Path { 
    get { return _Path; }
  }
  /// <summary>
  ///   The desired type of the file.
  /// </summary>
  public int FileType { 
    get { return _FileType; }
  }
  /// <summary>
  ///   The desired size of the file.
  /// </summary>
  public long FileSize { 
    get { return _FileSize; }
  }
  /// <summary>
  ///   The desired owner of the file.
  /// </summary>
  public string FileOwner { 
    get { return _FileOwner; }
  }
  /// <summary>
  ///   The desired group of the file.
  /// </summary>
  public string FileGroup { 
    get { return _FileGroup; }
  }
  /// <summary>
  ///   The desired permissions of the file.
  /// </summary>
  public int FilePermissions { 
    get { return _FilePermissions; }
  }
  /// <summary>
  ///   The desired access time of the file.
  /// </summary>
  public long FileATime { 
    get { return _FileATime; }
  }
  /// <summary>
  ///   The desired create time of the file.
  /// </summary>
  public long FileCreateTime { 
    get { return _FileCreateTime; }
  }
  /// <summary>
  ///   The desired modification time of the file.
  /// </summary>
  public long FileMTime { 
    get { return _FileMTime; }
  }
  /// <summary>
  ///   The desired attributes of the file.
  /// </summary>
  public int FileAttribBits { 
    get { return _FileAttribBits; }
  }
  /// <summary>
  ///   The desired attributes bits that are valid of the file.
  /// </summary>
  public int FileAttribBitsValid { 
    get { return _FileAttribBitsValid; }
  }
  /// <summary>
  ///   The desired extended attributes of the file.
  /// </summary>
  public string OtherAttributes { 
    get { return _OtherAttributes; }
  }
  /// <summary>
  ///   Indicates whether this event is fired before or after performing operation.
  /// </summary>
  public bool BeforeExec { 
    get { return _BeforeExec; }
  }
  /// <summary>
  ///   Indicates whether or not to deny the SetAttributes operation.
  /// </summary>
  public int StatusCode {
    get { return _StatusCode; }
    set { _StatusCode = value; }
  }

  
  
}


/// <summary>
///   The class that holds event data passed to the SSHStatus event of the SFTPServer class.
/// </summary>
/// <remarks>
///   The SSHStatus event is fired with information about the progress of the SSH connection negotiation.
/// </remarks>
public class SFTPServerSSHStatusEventArgs : EventArgs {
  /// <summary>
  /// Every member of this class is read-only to handlers, so the event only reports negotiation
  /// progress.
  /// </summary>
  internal string Charset = null;
  internal string _ConnectionId = null;
  internal string _Message = null;

  /// <summary>
  ///   A unique id for the connection.
  /// </summary>
  public string ConnectionId { 
    get { return _ConnectionId; }
  }
  /// <summary>
  ///   The status message from the SSH subsystem.
  /// </summary>
  public string Message { 
    get { return _Message; }
  }
  
  
}


/// <summary>
///   The class that holds event data passed to the SSHUserAuthRequest event of the SFTPServer class.
/// </summary>
/// <remarks>
///   The SSHUserAuthRequest event is fired when the client sends an SSH_MSG_USERAUTH_REQUEST request.
/// </remarks>
public class SFTPServerSSHUserAuthRequestEventArgs : EventArgs {
  internal string Charset = null;
  internal string _ConnectionId = null;
  internal string _User = null;
  internal string _Service = null;
  internal string _AuthMethod = null;
  internal string _AuthParam = null;
  /// <summary>
  /// Accept and PartialSuccess both start false. A handler that sets neither leaves both false.
  /// </summary>
  internal bool _Accept = false;
  internal bool _PartialSuccess = false;
  /// <summary>
  /// AvailableMethods and HomeDir start null and are writable, so the handler can supply them with
  /// its decision.
  /// </summary>
  internal string _AvailableMethods = null;
  internal string _HomeDir = null;
  /// <summary>
  /// KeyAlgorithm is read-only and comes from the client's request, unlike the writable decision
  /// fields above it.
  /// </summary>
  internal string _KeyAlgorithm = null;

  /// <summary>
  ///   A unique id for the connection.
  /// </summary>
  public string ConnectionId { 
    get { return _ConnectionId; }
  }
  /// <summary>
  ///   The user name to authenticate.
  /// </summary>
  public string User { 
    get { return _User; }
  }
  /// <summary>
  ///   The service requested by the client.
  /// </summary>
  public string Service { 
    get { return _Service; }
  }
  /// <summary>
  ///   The method requested to authenticate.
  /// </summary>
  public string AuthMethod { 
    get { return _AuthMethod; }
  }
  /// <summary>
  ///   The element that can be used with the AuthMethod.
  /// </summary>
  public string AuthParam { 
    get { return _AuthParam; }
  }
  /// <summary>
  ///   Indicates whether or not to authenticate the user and accept the connection.
  /// </summary>
  public bool Accept {
    get { return _Accept; }
    set { _Accept = value; }
  }
  /// <summary>
  ///   Indicates whether or not to send a partial success user authentication response.
  /// </summary>
  public bool PartialSuccess {
    // PartialSuccess is independent of Accept. Each is stored as set, with no check between them
    // in this class.
    get { return _PartialSuccess; }
    set { _PartialSuccess = value; }
  }
  /// <summary>
  ///   Authentication methods that could be used.
  /// </summary>
  public string AvailableMethods {
    get { return _AvailableMethods; }
    set { _AvailableMethods = value; }
  }
  /// <summary>
  ///   The directory to change to on connection, if any.
  /// </summary>
  public string HomeDir {
    get { return _HomeDir; }
    set { _HomeDir = value; }
  }
  /// <summary>
  ///   Key algorithm used for client authentication.
  /// </summary>
  public string KeyAlgorithm { 
    get { return _KeyAlgorithm; }
  }
  
  
}

}
