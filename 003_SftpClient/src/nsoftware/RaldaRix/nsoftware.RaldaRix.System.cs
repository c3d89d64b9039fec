/*
 * Event argument types for the SExec events carry status codes, descriptions, log entries,
 * authentication prompts and command output to handlers. Each class keeps its data in internal
 * fields that start at their defaults and exposes them through properties. Packet, Response and
 * Accept are also settable, so a handler can change those values. Byte payloads appear twice: raw
 * as HostKeyB or TextB, and as a string built on each read by passing those bytes and the
 * instance's Charset to SftpClient.TextDecoder2.e.
 */
namespace nsoftware.RaldaRix {
using System;

#pragma warning disable 1591

public class SExecConnectedEventArgs : EventArgs {
  public int StatusCode {
    get {
      return _StatusCode;
    }
  }

  public string Description {
    get {
      return _Description;
    }
  }

  internal string Charset = null;
  internal int _StatusCode = 0;
  internal string _Description = null;

  #region SExecConnectedEventArgs Constructors

  public SExecConnectedEventArgs() {
  }

  #endregion

}

public class SExecConnectionStatusEventArgs : EventArgs {
  public string ConnectionEvent {
    get {
      return _ConnectionEvent;
    }
  }

  public int StatusCode {
    get {
      return _StatusCode;
    }
  }

  public string Description {
    get {
      return _Description;
    }
  }

  internal string Charset = null;
  internal string _ConnectionEvent = null;
  internal int _StatusCode = 0;
  internal string _Description = null;

  #region SExecConnectionStatusEventArgs Constructors

  public SExecConnectionStatusEventArgs() {
  }

  #endregion

}

public class SExecDisconnectedEventArgs : EventArgs {
  public int StatusCode {
    get {
      return _StatusCode;
    }
  }

  public string Description {
    get {
      return _Description;
    }
  }

  internal string Charset = null;
  internal int _StatusCode = 0;
  internal string _Description = null;

  #region SExecDisconnectedEventArgs Constructors

  public SExecDisconnectedEventArgs() {
  }

  #endregion

}

public class SExecErrorEventArgs : EventArgs {
  /// <summary>
  /// Reads 0 until _ErrorCode is assigned.
  /// </summary>
  public int ErrorCode {
    get {
      return _ErrorCode;
    }
  }

  public string Description {
    get {
      return _Description;
    }
  }

  internal string Charset = null;
  internal int _ErrorCode = 0;
  internal string _Description = null;

  #region SExecErrorEventArgs Constructors

  public SExecErrorEventArgs() {
  }

  #endregion

}

public class SExecLogEventArgs : EventArgs {
  /// <summary>
  /// Reads 0 until _LogLevel is assigned, like every int field here.
  /// </summary>
  public int LogLevel {
    get {
      return _LogLevel;
    }
  }

  public string Message {
    get {
      return _Message;
    }
  }

  public string LogType {
    get {
      return _LogType;
    }
  }

  internal string Charset = null;
  internal int _LogLevel = 0;
  internal string _Message = null;
  internal string _LogType = null;

  #region SExecLogEventArgs Constructors

  public SExecLogEventArgs() {
  }

  #endregion

}

public class SExecSSHCustomAuthEventArgs : EventArgs {
  /// <summary>
  /// Settable: a handler's assignment replaces _Packet, which otherwise stays null.
  /// </summary>
  public string Packet {
    get {
      return _Packet;
    }
    set {
      _Packet = value;
    }
  }

  internal string Charset = null;
  internal string _Packet = null;

  #region SExecSSHCustomAuthEventArgs Constructors

  public SExecSSHCustomAuthEventArgs() {
  }

  #endregion

}

public class SExecSSHKeyboardInteractiveEventArgs : EventArgs {
  public string Name {
    get {
      return _Name;
    }
  }

  public string Instructions {
    get {
      return _Instructions;
    }
  }

  public string Prompt {
    get {
      return _Prompt;
    }
  }

  /// <summary>
  /// Settable and null until a handler or internal code assigns it.
  /// </summary>
  public string Response {
    get {
      return _Response;
    }
    set {
      _Response = value;
    }
  }

  /// <summary>
  /// Read-only and false unless _EchoResponse is set.
  /// </summary>
  public bool EchoResponse {
    get {
      return _EchoResponse;
    }
  }

  internal string Charset = null;
  internal string _Name = null;
  internal string _Instructions = null;
  internal string _Prompt = null;
  internal string _Response = null;
  internal bool _EchoResponse = false;

  #region SExecSSHKeyboardInteractiveEventArgs Constructors

  public SExecSSHKeyboardInteractiveEventArgs() {
  }

  #endregion

}

public class SExecSSHServerAuthenticationEventArgs : EventArgs {
  /// <summary>
  /// Returns the stored array reference, so changing its elements changes the bytes that HostKey
  /// later uses.
  /// </summary>
  public byte[] HostKeyB {
    get {
      return _HostKeyB;
    }
  }

  /// <summary>
  /// Recomputed from HostKeyB and Charset on every read; nothing is cached.
  /// </summary>
  public string HostKey {
    get {
      return SftpClient.TextDecoder2.e(HostKeyB, Charset);
    }
  }

  public string Fingerprint {
    get {
      return _Fingerprint;
    }
  }

  public string KeyAlgorithm {
    get {
      return _KeyAlgorithm;
    }
  }

  public string CertSubject {
    get {
      return _CertSubject;
    }
  }

  public string CertIssuer {
    get {
      return _CertIssuer;
    }
  }

  public string Status {
    get {
      return _Status;
    }
  }

  /// <summary>
  /// False by default, from _Accept's initializer, until a handler sets it.
  /// </summary>
  public bool Accept {
    get {
      return _Accept;
    }
    set {
      _Accept = value;
    }
  }

  /// <summary>
  /// Passed with HostKeyB to SftpClient.TextDecoder2.e in HostKey; stays null unless assigned.
  /// </summary>
  internal string Charset = null;
  internal byte[] _HostKeyB = null;
  internal string _Fingerprint = null;
  internal string _KeyAlgorithm = null;
  internal string _CertSubject = null;
  internal string _CertIssuer = null;
  internal string _Status = null;
  internal bool _Accept = false;

  #region SExecSSHServerAuthenticationEventArgs Constructors

  public SExecSSHServerAuthenticationEventArgs() {
  }

  #endregion

}

public class SExecSSHStatusEventArgs : EventArgs {
  public string Message {
    get {
      return _Message;
    }
  }

  internal string Charset = null;
  internal string _Message = null;

  #region SExecSSHStatusEventArgs Constructors

  public SExecSSHStatusEventArgs() {
  }

  #endregion

}

public class SExecStderrEventArgs : EventArgs {
  /// <summary>
  /// Returns the stored array itself, not a copy.
  /// </summary>
  public byte[] TextB {
    get {
      return _TextB;
    }
  }

  /// <summary>
  /// Built on every read from TextB and Charset, so a Charset change alters later results.
  /// </summary>
  public string Text {
    get {
      return SftpClient.TextDecoder2.e(TextB, Charset);
    }
  }

  internal string Charset = null;
  internal byte[] _TextB = null;

  #region SExecStderrEventArgs Constructors

  public SExecStderrEventArgs() {
  }

  #endregion

}

public class SExecStdoutEventArgs : EventArgs {
  /// <summary>
  /// Returns the stored array itself, not a copy.
  /// </summary>
  public byte[] TextB {
    get {
      return _TextB;
    }
  }

  /// <summary>
  /// Built on every read from TextB and Charset; same scheme as the stderr case.
  /// </summary>
  public string Text {
    get {
      return SftpClient.TextDecoder2.e(TextB, Charset);
    }
  }

  internal string Charset = null;
  internal byte[] _TextB = null;

  #region SExecStdoutEventArgs Constructors

  public SExecStdoutEventArgs() {
  }

  #endregion

}

#pragma warning restore 1591

}
