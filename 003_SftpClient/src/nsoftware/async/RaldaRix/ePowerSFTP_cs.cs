/*
 * Supplies a runtime license for the SExec component and defines the argument objects passed to
 * the SFTP client's events. GetLicense first tries a key saved in the license context at runtime;
 * if it finds one, it wraps the key's bytes in a LicenseData, copies the key onto the SExec
 * instance and returns. Otherwise it reads a key through LicenseKeyReader, saves any key it gets
 * back into the context, and returns a LicenseData built from null. Each event-args class keeps
 * its data in internal fields that the raising code fills before the event fires, and exposes them
 * through getters. Properties with setters (Packet, Response, Accept, Cancel) are how a handler
 * passes a value back to that code.
 */
using System;
using System.ComponentModel;
using System.Text;

namespace nsoftware.@async.RaldaRix {

internal sealed class SExecExtraValues : LicenseProvider {
  /// <summary>
  /// A null context yields null at once. Runtime lookup failures are absorbed rather than thrown,
  /// so both lookup paths end in a LicenseData unless the cast or property assignment below throws.
  /// </summary>
  public override System.ComponentModel.License GetLicense(System.ComponentModel.LicenseContext context, System.Type type, object instance, bool allowExceptions) {
    SftpClient.LicenseData lic = null;
    if (context == null) {
      return null;
    }

    if (context.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) {
      String key = null;
      // A SecurityException while reading the saved key is swallowed, so the key stays null and
      // control falls through to the key-reader path.
      try {
        key = context.GetSavedLicenseKey(type, null);
      }
      catch (System.Security.SecurityException) {
      }
      if (key != null) {
        // The key is encoded with the system default encoding and a trailing NUL byte is appended.
        // For example, "AB" becomes the bytes for 'A', 'B' and then 0.
        lic = new SftpClient.LicenseData(Encoding.Default.GetBytes(key + "\x00"));
        // Precondition: instance must be an SExec. Any other type throws InvalidCastException, and
        // a null instance throws when RuntimeLicense is assigned.
        SExec p = (SExec) instance;
        p.RuntimeLicense = key;
      }
      // Only a key found in the context returns early. Without one, execution reaches the reader
      // path, even in runtime mode.
      if (lic != null) {
        return lic;
      }
    }


    // Reached outside runtime mode, and at runtime when no saved key was found.
    if (lic == null) {
      String key2 = null;

      // Passed by ref so the reader can report a serial length. The value is not read again in
      // this method.
      int serialLength = 0;

      try {
        key2 = SftpClient.LicenseKeyReader.ReadKey(83, type, ref serialLength);
      }
      catch (Exception) {
        key2 = null;
      }
      if (key2 != null) {
        // Stores the key in the context against this type, which is where GetSavedLicenseKey looks
        // on the runtime path.
        context.SetSavedLicenseKey (type, key2);
      }
    }

    // Returned whether or not key2 was found, and it carries null data instead of the key bytes.
    lic = new SftpClient.LicenseData (null);
    return lic;
  }
}
public class SFTPClientConnectedEventArgs : EventArgs {
  
  /// <summary>
  /// Charset is internal and is used only by getters that decode byte-backed fields, such as
  /// HostKey and Text further down.
  /// </summary>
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
public class SFTPClientConnectionStatusEventArgs : EventArgs {
  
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
public class SFTPClientDirListEventArgs : EventArgs {
  
  internal String Charset = null;
  
  internal String _DirEntry = null;
  public String DirEntry {
    get { return _DirEntry; }
  }
  
  internal String _FileName = null;
  public String FileName {
    get { return _FileName; }
  }
  
  internal bool _IsDir = false;
  public bool IsDir {
    get { return _IsDir; }
  }
  
  internal long _FileSize = 0L;
  public long FileSize {
    get { return _FileSize; }
  }
  
  internal String _FileTime = null;
  public String FileTime {
    get { return _FileTime; }
  }
  
  internal bool _IsSymlink = false;
  public bool IsSymlink {
    get { return _IsSymlink; }
  }
}
public class SFTPClientDisconnectedEventArgs : EventArgs {
  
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
public class SFTPClientEndTransferEventArgs : EventArgs {
  
  internal String Charset = null;
  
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
}
public class SFTPClientErrorEventArgs : EventArgs {
  
  internal String Charset = null;
  
  internal int _ErrorCode = 0;
  public int ErrorCode {
    get { return _ErrorCode; }
  }
  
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
public class SFTPClientLogEventArgs : EventArgs {
  
  internal String Charset = null;
  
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
public class SFTPClientSSHCustomAuthEventArgs : EventArgs {
  
  /// <summary>
  /// Static, so one array is shared by every instance of this class.
  /// </summary>
  internal static int[] PacketCodes;
  
  internal String Charset = null;
  
  internal String _Packet = null;
  public String Packet {
    get { return _Packet; }

    // Writable so a handler can supply the packet contents that the raising code reads back after
    // the event.
    set { _Packet = value; }
  }
}
public class SFTPClientSSHKeyboardInteractiveEventArgs : EventArgs {
  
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
  
  internal String _Response = null;
  public String Response {
    get { return _Response; }

    // The handler's answer to Prompt. The raising code reads it once the handler returns.
    set { _Response = value; }
  }
  
  /// <summary>
  /// Set by the raising code, so handlers cannot change it.
  /// </summary>
  internal bool _EchoResponse = false;
  public bool EchoResponse {
    get { return _EchoResponse; }
  }
}
public class SFTPClientSSHServerAuthenticationEventArgs : EventArgs {
  
  internal String Charset = null;
  
  internal byte[] _HostKeyB = null;
  public byte[] HostKeyB {
    get { return _HostKeyB; }
  }
  /// <summary>
  /// Decodes _HostKeyB with Charset on every read. HostKeyB gives the undecoded bytes.
  /// </summary>
  public String HostKey {
    get { return SftpClient.TextDecoder.Decode(_HostKeyB, Charset); }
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
  
  internal bool _Accept = false;
  public bool Accept {
    get { return _Accept; }

    // Starts false, so the host key counts as not accepted unless a handler sets this to true.
    set { _Accept = value; }
  }
}
public class SFTPClientSSHStatusEventArgs : EventArgs {
  
  internal String Charset = null;
  
  internal String _Message = null;
  public String Message {
    get { return _Message; }
  }
}
public class SFTPClientStartTransferEventArgs : EventArgs {
  
  internal String Charset = null;
  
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
}
public class SFTPClientTransferEventArgs : EventArgs {
  
  internal String Charset = null;
  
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
  
  internal long _BytesTransferred = 0L;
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
  /// Same decoding as HostKey: _TextB is decoded with Charset each time the property is read.
  /// </summary>
  public String Text {
    get { return SftpClient.TextDecoder.Decode(_TextB, Charset); }
  }
  
  internal bool _Cancel = false;
  public bool Cancel {
    get { return _Cancel; }

    // Starts false. A handler can set it so the raising code sees the new value once the event
    // returns.
    set { _Cancel = value; }
  }
}
}
