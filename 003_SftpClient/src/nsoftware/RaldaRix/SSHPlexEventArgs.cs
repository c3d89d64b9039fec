/*
 * Provides the runtime license check for the SShell component and the event-argument classes its
 * events carry. At runtime, GetLicense first looks for a license key saved in the LicenseContext.
 * If it finds one, it wraps the key in a ProductLicense and copies it onto the SShell instance's
 * RuntimeLicense. Otherwise it asks LicenseKeyProvider for a key, stores any key it gets back in
 * the context, and returns a ProductLicense built from null. Each event-argument class keeps
 * internal fields that code in the same assembly can fill and exposes them through getters; a few
 * have setters so a handler can hand a value back. Byte-array fields are decoded to text on each
 * read by ByteConverter.DecodeString, using the instance's Charset field.
 */
namespace nsoftware.RaldaRix {
  using System;
  using System.ComponentModel;
  using System.Security;
  
  /// <summary>
  /// Derives from LicenseProvider, the framework base class whose GetLicense the LicenseManager
  /// calls to get a License for a licensed type.
  /// </summary>
  internal sealed class SShellExtraValues: LicenseProvider {
    
    /// <summary>
    /// allowExceptions is never read, so this method never raises a LicenseException itself. Its
    /// results are null for a null context, a key-backed license when a saved key is found at
    /// runtime, and otherwise a license built from null.
    /// </summary>
    public override License GetLicense(LicenseContext context, Type type, Object instance, bool allowExceptions) {
      License license = null;
      // A null context returns null at once, without looking up or saving any key.
      if (context == null) {
        return null;
      }
      // Only runtime use reads a saved key. In design mode control skips to the provider lookup
      // below.
      if (context.UsageMode == LicenseUsageMode.Runtime) {
        String key = null;
	      // A null resource assembly is passed. A SecurityException is discarded and leaves key
	      // null, so the lookup falls through to the provider path instead of failing.
	      try { key = context.GetSavedLicenseKey (type, null); }
	      catch(System.Security.SecurityException e) { e = null; }
        if (key != null) {
	        // A NUL character is appended before encoding, so the license gets a zero-terminated
	        // buffer. For example, the key "ABC" becomes the four bytes 0x41 0x42 0x43 0x00.
	        // Encoding.Default is the platform's default encoding, so bytes for non-ASCII keys
	        // depend on where the code runs.
	        license = new SftpClient.ProductLicense (System.Text.Encoding.Default.GetBytes(key + "\x0"));
          // The instance must be an SShell. Any other type makes this cast throw
          // InvalidCastException.
          SShell c = (SShell)instance;
          // Stores the key string as read from the context, without the NUL terminator that was
          // added for the byte buffer.
          c.RuntimeLicense = key;
        }
        // A constructed license is never null, so any saved key ends the call here.
        if (license != null) {
          return license;
        }
      }
      // Reached with license still null: either in design mode, or at runtime when no saved key
      // was found.
      if (license == null) {
        string s2 = null;
        int ret = 0;
	      // The constant 63 and ret are passed as given; ret is not read afterwards. Any exception
	      // is discarded and leaves s2 null, so a failed lookup just skips saving.
	      try { s2 = SftpClient.LicenseKeyProvider.GetLicenseKey(63, type, ref ret); }
        catch(Exception e) { e = null; }
        if (s2 != null) {
	        // The base LicenseContext ignores this call. A design-time context records the key so
	        // it can be embedded and later read back by GetSavedLicenseKey at runtime.
	        context.SetSavedLicenseKey (type, s2);
        }
      }
      // Whether or not a key was found or saved, this path returns a license built from null
      // rather than null.
      return new SftpClient.ProductLicense (null);
    }
    
  }

  

  /// <summary>
  /// Arguments for an append completion. Fields keep their defaults (null strings, ErrorCode 0)
  /// until assigned, and handlers can only read them.
  /// </summary>
  public class SSHPlexAppendCompleteEventArgs : EventArgs {
    
    /// <summary>
    /// Charset is the character set that the classes with byte-array fields pass to DecodeString.
    /// This class has no byte fields, so nothing here reads it.
    /// </summary>
    internal String Charset = null;
    internal String _OperationId = null;
    public String OperationId {
      get { return _OperationId; }
    }
    
    internal int _ErrorCode = 0;
    public int ErrorCode {
      get { return _ErrorCode; }
    }
    
    internal String _ErrorDescription = null;
    public String ErrorDescription {
      get { return _ErrorDescription; }
    }
    
    internal String _LocalFile = null;
    public String LocalFile {
      get { return _LocalFile; }
    }
    
    internal String _RemoteFile = null;
    public String RemoteFile {
      get { return _RemoteFile; }
    }
    
    internal String _RemotePath = null;
    public String RemotePath {
      get { return _RemotePath; }
    }
    
  }

  /// <summary>
  /// Carries a connect result as a numeric StatusCode plus its Description text.
  /// </summary>
  public class SSHPlexConnectedEventArgs : EventArgs {
    
    internal String Charset = null;
    internal int _StatusCode = 0;
    public int StatusCode {
      get { return _StatusCode; }
    }
    
    internal String _Description = null;
    public String Description {
      get { return _Description; }
    }
    
  }

  /// <summary>
  /// Like the connected and disconnected arguments, but adds a ConnectionEvent string naming which
  /// connection event is being reported.
  /// </summary>
  public class SSHPlexConnectionStatusEventArgs : EventArgs {
    
    internal String Charset = null;
    internal String _ConnectionEvent = null;
    public String ConnectionEvent {
      get { return _ConnectionEvent; }
    }
    
    internal int _StatusCode = 0;
    public int StatusCode {
      get { return _StatusCode; }
    }
    
    internal String _Description = null;
    public String Description {
      get { return _Description; }
    }
    
  }

  /// <summary>
  /// Has the same read-only fields as the delete-file completion arguments; only the class differs.
  /// </summary>
  public class SSHPlexCreateFileCompleteEventArgs : EventArgs {
    
    internal String Charset = null;
    internal String _OperationId = null;
    public String OperationId {
      get { return _OperationId; }
    }
    
    internal int _ErrorCode = 0;
    public int ErrorCode {
      get { return _ErrorCode; }
    }
    
    internal String _ErrorDescription = null;
    public String ErrorDescription {
      get { return _ErrorDescription; }
    }
    
    internal String _RemoteFile = null;
    public String RemoteFile {
      get { return _RemoteFile; }
    }
    
    internal String _RemotePath = null;
    public String RemotePath {
      get { return _RemotePath; }
    }
    
  }

  public class SSHPlexDeleteFileCompleteEventArgs : EventArgs {
    
    internal String Charset = null;
    internal String _OperationId = null;
    public String OperationId {
      get { return _OperationId; }
    }
    
    internal int _ErrorCode = 0;
    public int ErrorCode {
      get { return _ErrorCode; }
    }
    
    internal String _ErrorDescription = null;
    public String ErrorDescription {
      get { return _ErrorDescription; }
    }
    
    internal String _RemoteFile = null;
    public String RemoteFile {
      get { return _RemoteFile; }
    }
    
    internal String _RemotePath = null;
    public String RemotePath {
      get { return _RemotePath; }
    }
    
  }

  /// <summary>
  /// Describes one directory entry per event. DirEntry holds the whole entry text, and the other
  /// fields hold parts of it.
  /// </summary>
  public class SSHPlexDirListEventArgs : EventArgs {
    
    internal String Charset = null;
    internal String _OperationId = null;
    public String OperationId {
      get { return _OperationId; }
    }
    
    internal String _DirEntry = null;
    public String DirEntry {
      get { return _DirEntry; }
    }
    
    internal String _FileName = null;
    public String FileName {
      get { return _FileName; }
    }
    
    /// <summary>
    /// IsDir and IsSymlink are separate flags and both default to false. FileSize defaults to 0 and
    /// is a long, so sizes above 2 GB fit.
    /// </summary>
    internal bool _IsDir = false;
    public bool IsDir {
      get { return _IsDir; }
    }
    
    internal long _FileSize = 0;
    public long FileSize {
      get { return _FileSize; }
    }
    
    /// <summary>
    /// FileTime is kept as a string; no date parsing happens in this class.
    /// </summary>
    internal String _FileTime = null;
    public String FileTime {
      get { return _FileTime; }
    }
    
    internal bool _IsSymlink = false;
    public bool IsSymlink {
      get { return _IsSymlink; }
    }
    
  }

  public class SSHPlexDisconnectedEventArgs : EventArgs {
    
    internal String Charset = null;
    internal int _StatusCode = 0;
    public int StatusCode {
      get { return _StatusCode; }
    }
    
    internal String _Description = null;
    public String Description {
      get { return _Description; }
    }
    
  }

  /// <summary>
  /// Download completion carries both LocalFile and RemoteFile, so a handler can match the local
  /// copy to its source.
  /// </summary>
  public class SSHPlexDownloadCompleteEventArgs : EventArgs {
    
    internal String Charset = null;
    internal String _OperationId = null;
    public String OperationId {
      get { return _OperationId; }
    }
    
    internal int _ErrorCode = 0;
    public int ErrorCode {
      get { return _ErrorCode; }
    }
    
    internal String _ErrorDescription = null;
    public String ErrorDescription {
      get { return _ErrorDescription; }
    }
    
    internal String _LocalFile = null;
    public String LocalFile {
      get { return _LocalFile; }
    }
    
    internal String _RemoteFile = null;
    public String RemoteFile {
      get { return _RemoteFile; }
    }
    
    internal String _RemotePath = null;
    public String RemotePath {
      get { return _RemotePath; }
    }
    
  }

  /// <summary>
  /// Direction is a plain int with no enum, and the same field appears on the start-transfer and
  /// transfer arguments.
  /// </summary>
  public class SSHPlexEndTransferEventArgs : EventArgs {
    
    internal String Charset = null;
    internal String _OperationId = null;
    public String OperationId {
      get { return _OperationId; }
    }
    
    internal int _Direction = 0;
    public int Direction {
      get { return _Direction; }
    }
    
    internal String _LocalFile = null;
    public String LocalFile {
      get { return _LocalFile; }
    }
    
    internal String _RemoteFile = null;
    public String RemoteFile {
      get { return _RemoteFile; }
    }
    
    internal String _RemotePath = null;
    public String RemotePath {
      get { return _RemotePath; }
    }
    
  }

  /// <summary>
  /// The identifier property here is spelled operationId, unlike OperationId on the other classes,
  /// so code reading it must use this exact name.
  /// </summary>
  public class SSHPlexErrorEventArgs : EventArgs {
    
    internal String Charset = null;
    internal String _operationId = null;
    public String operationId {
      get { return _operationId; }
    }
    
    internal int _ErrorCode = 0;
    public int ErrorCode {
      get { return _ErrorCode; }
    }
    
    /// <summary>
    /// In this class the message is in Description, not ErrorDescription as on the completion
    /// classes.
    /// </summary>
    internal String _Description = null;
    public String Description {
      get { return _Description; }
    }
    
    internal String _LocalFile = null;
    public String LocalFile {
      get { return _LocalFile; }
    }
    
    internal String _RemoteFile = null;
    public String RemoteFile {
      get { return _RemoteFile; }
    }
    
  }

  public class SSHPlexExecuteCompleteEventArgs : EventArgs {
    
    internal String Charset = null;
    internal String _OperationId = null;
    public String OperationId {
      get { return _OperationId; }
    }
    
    internal int _ErrorCode = 0;
    public int ErrorCode {
      get { return _ErrorCode; }
    }
    
    internal String _ErrorDescription = null;
    public String ErrorDescription {
      get { return _ErrorDescription; }
    }
    
    /// <summary>
    /// ExitStatus is separate from ErrorCode, so a handler can check both when a command finishes.
    /// </summary>
    internal int _ExitStatus = 0;
    public int ExitStatus {
      get { return _ExitStatus; }
    }
    
  }

  /// <summary>
  /// Reports only the RemotePath of a finished listing; the entries themselves come through the
  /// directory-list arguments.
  /// </summary>
  public class SSHPlexListDirectoryCompleteEventArgs : EventArgs {
    
    internal String Charset = null;
    internal String _OperationId = null;
    public String OperationId {
      get { return _OperationId; }
    }
    
    internal int _ErrorCode = 0;
    public int ErrorCode {
      get { return _ErrorCode; }
    }
    
    internal String _ErrorDescription = null;
    public String ErrorDescription {
      get { return _ErrorDescription; }
    }
    
    internal String _RemotePath = null;
    public String RemotePath {
      get { return _RemotePath; }
    }
    
  }

  public class SSHPlexLogEventArgs : EventArgs {
    
    internal String Charset = null;
    /// <summary>
    /// LogLevel is an int and LogType a string; neither is checked against a fixed set here.
    /// </summary>
    internal int _LogLevel = 0;
    public int LogLevel {
      get { return _LogLevel; }
    }
    
    internal String _Message = null;
    public String Message {
      get { return _Message; }
    }
    
    internal String _LogType = null;
    public String LogType {
      get { return _LogType; }
    }
    
  }

  public class SSHPlexMakeDirectoryCompleteEventArgs : EventArgs {
    
    internal String Charset = null;
    internal String _OperationId = null;
    public String OperationId {
      get { return _OperationId; }
    }
    
    internal int _ErrorCode = 0;
    public int ErrorCode {
      get { return _ErrorCode; }
    }
    
    internal String _ErrorDescription = null;
    public String ErrorDescription {
      get { return _ErrorDescription; }
    }
    
    internal String _RemotePath = null;
    public String RemotePath {
      get { return _RemotePath; }
    }
    
  }

  /// <summary>
  /// Adds DirectoryName alongside RemotePath, so both the directory and the path it was under are
  /// available.
  /// </summary>
  public class SSHPlexRemoveDirectoryCompleteEventArgs : EventArgs {
    
    internal String Charset = null;
    internal String _OperationId = null;
    public String OperationId {
      get { return _OperationId; }
    }
    
    internal int _ErrorCode = 0;
    public int ErrorCode {
      get { return _ErrorCode; }
    }
    
    internal String _ErrorDescription = null;
    public String ErrorDescription {
      get { return _ErrorDescription; }
    }
    
    internal String _DirectoryName = null;
    public String DirectoryName {
      get { return _DirectoryName; }
    }
    
    internal String _RemotePath = null;
    public String RemotePath {
      get { return _RemotePath; }
    }
    
  }

  public class SSHPlexRenameFileCompleteEventArgs : EventArgs {
    
    internal String Charset = null;
    internal String _OperationId = null;
    public String OperationId {
      get { return _OperationId; }
    }
    
    internal int _ErrorCode = 0;
    public int ErrorCode {
      get { return _ErrorCode; }
    }
    
    internal String _ErrorDescription = null;
    public String ErrorDescription {
      get { return _ErrorDescription; }
    }
    
    internal String _RemoteFile = null;
    public String RemoteFile {
      get { return _RemoteFile; }
    }
    
    internal String _RemotePath = null;
    public String RemotePath {
      get { return _RemotePath; }
    }
    
    /// <summary>
    /// NewFileName is the only field that sets this class apart from the other file completion
    /// arguments.
    /// </summary>
    internal String _NewFileName = null;
    public String NewFileName {
      get { return _NewFileName; }
    }
    
  }

  public class SSHPlexSSHCustomAuthEventArgs : EventArgs {
    
    internal String Charset = null;
    /// <summary>
    /// Packet has a setter, so a handler can replace the value and the raising code can read it
    /// back after the handler returns.
    /// </summary>
    internal String _Packet = null;
    public String Packet {
      get { return _Packet; }
      set { _Packet = value; }
    }
    
  }

  public class SSHPlexSSHKeyboardInteractiveEventArgs : EventArgs {
    
    internal String Charset = null;
    internal String _Name = null;
    public String Name {
      get { return _Name; }
    }
    
    internal String _Instructions = null;
    public String Instructions {
      get { return _Instructions; }
    }
    
    internal String _Prompt = null;
    public String Prompt {
      get { return _Prompt; }
    }
    
    /// <summary>
    /// Response is the only writable field here. A handler fills it with the answer to Prompt, and
    /// it stays null if the handler sets nothing.
    /// </summary>
    internal String _Response = null;
    public String Response {
      get { return _Response; }
      set { _Response = value; }
    }
    
    /// <summary>
    /// EchoResponse is read-only and defaults to false.
    /// </summary>
    internal bool _EchoResponse = false;
    public bool EchoResponse {
      get { return _EchoResponse; }
    }
    
  }

  public class SSHPlexSSHServerAuthenticationEventArgs : EventArgs {
    
    internal String Charset = null;
    /// <summary>
    /// The getter returns the array reference itself, not a copy. Changing its elements changes the
    /// stored field, and later HostKey reads will see that change.
    /// </summary>
    internal byte[] _HostKeyB = null;
    public byte[] HostKeyB {
      get { return _HostKeyB; }
    }
    /// <summary>
    /// Decodes _HostKeyB with this instance's Charset on every read, so each access builds a new
    /// string.
    /// </summary>
    public String HostKey {
      get { return SftpClient.ByteConverter.DecodeString(_HostKeyB, Charset); }
    }
    
    internal String _Fingerprint = null;
    public String Fingerprint {
      get { return _Fingerprint; }
    }
    
    internal String _KeyAlgorithm = null;
    public String KeyAlgorithm {
      get { return _KeyAlgorithm; }
    }
    
    internal String _CertSubject = null;
    public String CertSubject {
      get { return _CertSubject; }
    }
    
    internal String _CertIssuer = null;
    public String CertIssuer {
      get { return _CertIssuer; }
    }
    
    internal String _Status = null;
    public String Status {
      get { return _Status; }
    }
    
    /// <summary>
    /// Accept starts as false. It becomes true only if a handler sets it, so a handler that does
    /// nothing leaves the host key unaccepted.
    /// </summary>
    internal bool _Accept = false;
    public bool Accept {
      get { return _Accept; }
      set { _Accept = value; }
    }
    
  }

  /// <summary>
  /// Holds only a status Message string, besides the unused Charset.
  /// </summary>
  public class SSHPlexSSHStatusEventArgs : EventArgs {
    
    internal String Charset = null;
    internal String _Message = null;
    public String Message {
      get { return _Message; }
    }
    
  }

  public class SSHPlexStartTransferEventArgs : EventArgs {
    
    internal String Charset = null;
    internal String _OperationId = null;
    public String OperationId {
      get { return _OperationId; }
    }
    
    internal int _Direction = 0;
    public int Direction {
      get { return _Direction; }
    }
    
    internal String _LocalFile = null;
    public String LocalFile {
      get { return _LocalFile; }
    }
    
    internal String _RemoteFile = null;
    public String RemoteFile {
      get { return _RemoteFile; }
    }
    
    internal String _RemotePath = null;
    public String RemotePath {
      get { return _RemotePath; }
    }
    
    /// <summary>
    /// FilePermissions is the only settable field in this class, so a handler can supply or change
    /// it before the transfer proceeds.
    /// </summary>
    internal String _FilePermissions = null;
    public String FilePermissions {
      get { return _FilePermissions; }
      set { _FilePermissions = value; }
    }
    
  }

  public class SSHPlexStderrEventArgs : EventArgs {
    
    internal String Charset = null;
    internal String _OperationId = null;
    public String OperationId {
      get { return _OperationId; }
    }
    
    /// <summary>
    /// TextB returns the stored byte array, and Text decodes that same array with Charset each time
    /// Text is read.
    /// </summary>
    internal byte[] _TextB = null;
    public byte[] TextB {
      get { return _TextB; }
    }
    public String Text {
      get { return SftpClient.ByteConverter.DecodeString(_TextB, Charset); }
    }
    
  }

  /// <summary>
  /// Same shape as the stderr arguments: raw bytes in TextB, decoded on demand through Text.
  /// </summary>
  public class SSHPlexStdoutEventArgs : EventArgs {
    
    internal String Charset = null;
    internal String _OperationId = null;
    public String OperationId {
      get { return _OperationId; }
    }
    
    internal byte[] _TextB = null;
    public byte[] TextB {
      get { return _TextB; }
    }
    public String Text {
      get { return SftpClient.ByteConverter.DecodeString(_TextB, Charset); }
    }
    
  }

  public class SSHPlexTransferEventArgs : EventArgs {
    
    internal String Charset = null;
    internal String _OperationId = null;
    public String OperationId {
      get { return _OperationId; }
    }
    
    internal int _Direction = 0;
    public int Direction {
      get { return _Direction; }
    }
    
    internal String _LocalFile = null;
    public String LocalFile {
      get { return _LocalFile; }
    }
    
    internal String _RemoteFile = null;
    public String RemoteFile {
      get { return _RemoteFile; }
    }
    
    internal String _RemotePath = null;
    public String RemotePath {
      get { return _RemotePath; }
    }
    
    /// <summary>
    /// BytesTransferred is a long and PercentDone an int. Both default to 0, and this class does
    /// not compute either value.
    /// </summary>
    internal long _BytesTransferred = 0;
    public long BytesTransferred {
      get { return _BytesTransferred; }
    }
    
    internal int _PercentDone = 0;
    public int PercentDone {
      get { return _PercentDone; }
    }
    
    internal byte[] _TextB = null;
    public byte[] TextB {
      get { return _TextB; }
    }
    /// <summary>
    /// Decodes the transferred bytes with Charset on each read; TextB gives the same data
    /// undecoded.
    /// </summary>
    public String Text {
      get { return SftpClient.ByteConverter.DecodeString(_TextB, Charset); }
    }
    
    /// <summary>
    /// Cancel defaults to false. A handler sets it to true to ask that the transfer stop; it has no
    /// effect unless the raising code reads it back.
    /// </summary>
    internal bool _Cancel = false;
    public bool Cancel {
      get { return _Cancel; }
      set { _Cancel = value; }
    }
    
  }

  /// <summary>
  /// Has the same read-only fields as the create-file and delete-file completion arguments.
  /// </summary>
  public class SSHPlexUpdateFileAttributesCompleteEventArgs : EventArgs {
    
    internal String Charset = null;
    internal String _OperationId = null;
    public String OperationId {
      get { return _OperationId; }
    }
    
    internal int _ErrorCode = 0;
    public int ErrorCode {
      get { return _ErrorCode; }
    }
    
    internal String _ErrorDescription = null;
    public String ErrorDescription {
      get { return _ErrorDescription; }
    }
    
    internal String _RemoteFile = null;
    public String RemoteFile {
      get { return _RemoteFile; }
    }
    
    internal String _RemotePath = null;
    public String RemotePath {
      get { return _RemotePath; }
    }
    
  }

  /// <summary>
  /// Mirrors the download completion fields: OperationId, error code and text, and the local and
  /// remote file and path.
  /// </summary>
  public class SSHPlexUploadCompleteEventArgs : EventArgs {
    
    internal String Charset = null;
    internal String _OperationId = null;
    public String OperationId {
      get { return _OperationId; }
    }
    
    internal int _ErrorCode = 0;
    public int ErrorCode {
      get { return _ErrorCode; }
    }
    
    internal String _ErrorDescription = null;
    public String ErrorDescription {
      get { return _ErrorDescription; }
    }
    
    internal String _LocalFile = null;
    public String LocalFile {
      get { return _LocalFile; }
    }
    
    internal String _RemoteFile = null;
    public String RemoteFile {
      get { return _RemoteFile; }
    }
    
    internal String _RemotePath = null;
    public String RemotePath {
      get { return _RemotePath; }
    }
    
  }
}
