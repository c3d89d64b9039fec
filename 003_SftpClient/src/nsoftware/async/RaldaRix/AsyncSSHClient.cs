using System;
using System.ComponentModel;

namespace nsoftware.@async.RaldaRix {

  using SftpClient;

  /// <summary>
  /// The event arguments class for the SShell.OnConnected event.
  /// </summary>  
  /// <remarks>
  /// <para>This event is fired immediately after a connection completes (or fails). </para>
  /// <para><b>Further Information</b></para>
  /// <para>If an error has occurred on connect, the parameters StatusCode and Description will contain information about the error.</para>
  /// </remarks>
  public class SShellConnectedEventArgs : System.EventArgs {
    /// <summary>
    /// The charset is set by the component, not by the handler, and each args class keeps its own
    /// copy. It decides how any byte data in the event is turned into text.
    /// </summary>
    internal string Charset = null;
    
    /// <summary>
    /// Contains the status code and message returned by the control.
    /// </summary>
    /// <remarks>
    /// <para>Contains the status code sent by the server to the client upon connection. </para>
    /// <para>This will typically be 0 for a connection that has been successfully established. </para>
    /// <para><b>Further Information</b></para>
    /// <para>Refer to this property when an error occurs to determine what caused the error.</para>
    /// </remarks>
    public int StatusCode {
      get {
        return _StatusCode;
      }
    }
    /// <summary>
    /// The default of 0 matches the value a successful connection reports.
    /// </summary>
    internal int _StatusCode = 0;
    
    /// <summary>
    /// Contains the status code and message returned by the control.
    /// </summary>
    /// <remarks>
    /// <para>Contains the status description sent by the server to the client upon connection. </para>
    /// <para>This will commonly be 'OK' for a connection that has been successfully established. </para>
    /// <para><b>Further Information</b></para>
    /// <para>Refer to this property when an error occurs to determine what caused the error.</para>
    /// </remarks>
    public string Description {
      get {
        return _Description;
      }
    }
    /// <summary>
    /// This field stays null until the component fills in the server's description.
    /// </summary>
    internal string _Description = null;
    
    /// <summary>
    /// The public parameterless constructor leaves every field at its default until the component
    /// sets the internal fields.
    /// </summary>
    public SShellConnectedEventArgs(){}
  }

  /// <summary>
  /// The event arguments class for the SShell.OnConnectionStatus event.
  /// </summary>  
  /// <remarks>
  /// The SShell.OnConnectionStatus event is fired to indicate changes in the connection state.
  /// </remarks>
  public class SShellConnectionStatusEventArgs : System.EventArgs {
    internal string Charset = null;
    
    /// <summary>
    /// Contains a description of the current connection event.
    /// </summary>
    /// <remarks>
    /// <para>Contains a description of the current connection event. </para>
    /// </remarks>
    public string ConnectionEvent {
      get {
        return _ConnectionEvent;
      }
    }
    internal string _ConnectionEvent = null;
    
    /// <summary>
    /// Contains the status code and message of the control.
    /// </summary>
    /// <remarks>
    /// <para>Contains the ssh session's current status code. </para>
    /// <para>This will typically be 0 for a connection that has been successfully established. </para>
    /// </remarks>
    public int StatusCode {
      get {
        return _StatusCode;
      }
    }
    /// <summary>
    /// The default of 0 matches the status reported for an established session.
    /// </summary>
    internal int _StatusCode = 0;
    
    /// <summary>
    /// Contains the status code and message returned by the control.
    /// </summary>
    /// <remarks>
    /// <para>Contains the ssh session's current status description. </para>
    /// <para>This will commonly be 'OK' for a connection that has been successfully established. </para>
    /// </remarks>
    public string Description {
      get {
        return _Description;
      }
    }
    /// <summary>
    /// This field stays null until the component fills in the session's description.
    /// </summary>
    internal string _Description = null;
    
    public SShellConnectionStatusEventArgs(){}
  }

  /// <summary>
  /// The event arguments class for the SShell.OnDisconnected event.
  /// </summary>  
  /// <remarks>
  /// <para>This event is fired when the connection is closed.</para>
  /// <para><b>Further Information</b></para>
  /// <para>This happens when either side calls Disconnect or if the connection is dropped unexpectedly due to an error.</para>
  /// </remarks>
  public class SShellDisconnectedEventArgs : System.EventArgs {
    internal string Charset = null;

    /// <summary>
    /// This buffer is static, so a single array is shared across every instance and every thread
    /// that uses this class.
    /// </summary>
    internal static char[] ScratchChars;
    
    /// <summary>
    /// Contains the status code and message returned by the control.
    /// </summary>
    /// <remarks>
    /// <para>Contains the status code sent by the server to the client upon intentional disconnection of the connection. </para>
    /// <para>Contains a status code describing why the control was unexpectedly disconnected. </para>
    /// <para>This will typically be 0 for a connection that has been intentionally closed. </para>
    /// <para><b>Further Information</b></para>
    /// <para>Refer to this parameter when an error occurs to determine what caused the error.</para>
    /// </remarks>
    public int StatusCode {
      get {
        return _StatusCode;
      }
    }
    /// <summary>
    /// The default of 0 matches the status reported for an intentional close.
    /// </summary>
    internal int _StatusCode = 0;
    
    /// <summary>
    /// Contains the status code and message returned by the control.
    /// </summary>
    /// <remarks>
    /// <para>Contains the status description sent by the server to the client upon intentional disconnection. </para>
    /// <para>Contains a status description describing why the control was unexpectedly disconnected.</para>
    /// <para>This will commonly be 'OK' for a connection that has been intentionally closed. </para>
    /// <para><b>Further Information</b></para>
    /// <para>Refer to this parameter when an error occurs to determine what caused the error.</para>
    /// </remarks>
    public string Description {
      get {
        return _Description;
      }
    }
    /// <summary>
    /// This field stays null until the component fills in the reason for the disconnect.
    /// </summary>
    internal string _Description = null;
    
    public SShellDisconnectedEventArgs(){}
  }

  /// <summary>
  /// The event arguments class for the SShell.OnError event.
  /// </summary>  
  /// <remarks>
  /// The SShell.OnError event is fired when information is available about errors during data delivery. 
  /// </remarks>
  public class SShellErrorEventArgs : System.EventArgs {
    internal string Charset = null;
    
    /// <summary>
    /// Contains the provided error code.
    /// </summary>
    /// <remarks>
    /// Contains the provided error code. 
    /// </remarks>
    public int ErrorCode {
      get {
        return _ErrorCode;
      }
    }
    /// <summary>
    /// This field stays 0 until the component assigns the actual error code.
    /// </summary>
    internal int _ErrorCode = 0;
    
    /// <summary>
    /// Contains a description of the error.
    /// </summary>
    /// <remarks>
    /// Contains a description of the error. 
    /// </remarks>
    public string Description {
      get {
        return _Description;
      }
    }
    internal string _Description = null;
    
    public SShellErrorEventArgs(){}
  }

  /// <summary>
  /// The event arguments class for the SShell.OnLog event.
  /// </summary>  
  /// <remarks>
  /// <para>This event fires once for each log message from the control. </para>
  /// <para><b>Further Information</b></para>
  /// <para>The verbosity of the log is set using the LogLevel property. By default LogLevel is set at 0, which will generate no messages. Increasing LogLevel will inform the control to emit messages for more events.</para>
  /// </remarks>
  public class SShellLogEventArgs : System.EventArgs {
    internal string Charset = null;
    
    /// <summary>
    /// Contains the verbosity level of the log message.
    /// </summary>
    /// <remarks>
    /// Contains the verbosity level of the log message. 
    /// </remarks>
    public int LogLevel {
      get {
        return _LogLevel;
      }
    }
    /// <summary>
    /// This field stays 0 until the component assigns the message's verbosity level.
    /// </summary>
    internal int _LogLevel = 0;
    
    /// <summary>
    /// Contains the control-generated information log.
    /// </summary>
    /// <remarks>
    /// Contains the control-generated information log.
    /// </remarks>
    public string Message {
      get {
        return _Message;
      }
    }
    internal string _Message = null;
    
    /// <summary>
    /// Contains the source of the log message.
    /// </summary>
    /// <remarks>
    /// Contains the source of the log message.
    /// </remarks>
    public string LogType {
      get {
        return _LogType;
      }
    }
    internal string _LogType = null;
    
    public SShellLogEventArgs(){}
  }

  /// <summary>
  /// The event arguments class for the SShell.OnSSHCustomAuth event.
  /// </summary>  
  /// <remarks>
  /// The SShell.OnSSHCustomAuth event is fired with the packets to authenticate the SSH protocol.
  /// </remarks>
  public class SShellSSHCustomAuthEventArgs : System.EventArgs {
    internal string Charset = null;
    
    /// <summary>
    /// The packet data being sent to the remote host for authentication.
    /// </summary>
    /// <remarks>
    /// <para>Contains a packet used to authenticate. </para>
    /// <para><b>Further Information</b></para>
    /// <para>
    /// This value should be Base64-encoded before being sent to the remote host.
    /// If SSHAuthMode is set to "custom", then the OnSSHCustomAuth event will be fired each time a 
    /// packet from the server becomes available, this returned data should be sent to the server. Each time the OnSSHCustomAuth event
    /// is fired, this value should be returned from the data received by the server. 
    /// At the end of the authentication process, if the authentication fails, the connection will be closed and the control 
    /// will fire the OnDisconnect event.  If the authentication succeeds, the connection will be successfully established and the 
    /// control will fire the OnConnected event. Please note that unlike other events in this control, both the input and output for 
    /// this event are Base64-encoded strings.</para>
    /// </remarks>
    public string Packet {
      get {
        return _Packet;
      }
      // The handler replaces the packet with the reply to send back. Both the incoming and
      // outgoing values are Base64 strings, as described in the remarks above.
      set { 
        _Packet = value;
      }
    }
    /// <summary>
    /// This field starts null and holds the packet in Base64 form.
    /// </summary>
    internal string _Packet = null;
    
    public SShellSSHCustomAuthEventArgs(){}
  }

  /// <summary>
  /// The event arguments class for the SShell.OnSSHKeyboardInteractive event.
  /// </summary>  
  /// <remarks>
  /// <para>The SShell.OnSSHKeyboardInteractive event is fired for interactive authentication when the server requests keyboard input.</para>
  /// </remarks>
  public class SShellSSHKeyboardInteractiveEventArgs : System.EventArgs {
    internal string Charset = null;
    
    /// <summary>
    /// Reason for the authentication request. 
    /// </summary>
    /// <remarks>
    /// <para>
    /// The server may set this to indicate that a password change is required along with the prompt requesting 
    /// the new password (and any confirmation). It is up to the client to determine if a password is expired by 
    /// monitoring for this text (or possibly other text), and the set the AuthMode property or respond accordingly. 
    /// </para>
    /// </remarks>
    public string Name {
      get {
        return _Name;
      }
    }
    /// <summary>
    /// The name, instructions and prompt below are all read-only to handlers and come from the
    /// server.
    /// </summary>
    internal string _Name = null;
    
    /// <summary>
    /// Additional information about the authentication request.
    /// </summary>
    /// <remarks>
    /// <para>
    /// The server may include instructions to indicate how the user should respond to the prompt. 
    /// </para>
    /// </remarks>
    public string Instructions {
      get {
        return _Instructions;
      }
    }
    internal string _Instructions = null;
    
    /// <summary>
    /// The exact prompt sent by the server. 
    /// </summary>
    /// <remarks>
    /// <para>
    /// This value is supplied by the server. The control attempts to determine in advance whether this prompt represents 
    /// a password. If so, the prompt passed into the OnSSHKeyboardInteractive event will be "password: ". Otherwise, this property will contain 
    /// the exact prompt sent by the server. 
    /// </para>
    /// </remarks>
    public string Prompt {
      get {
        return _Prompt;
      }
    }
    /// <summary>
    /// This field holds either the server's exact prompt or the fixed password prompt, as described
    /// above.
    /// </summary>
    internal string _Prompt = null;
    
    /// <summary>
    /// The returned response.
    /// </summary>
    /// <remarks>
    /// <para>
    /// Assign this property to the appropriate value returned by the user to this prompt as entered. 
    /// </para>
    /// </remarks>
    public string Response {
      get {
        return _Response;
      }
      // The handler writes the user's answer here, and it starts null until a handler assigns it.
      set { 
        _Response = value;
      }
    }
    internal string _Response = null;
    
    /// <summary>
    /// Whether to echo the response. 
    /// </summary>
    /// <remarks>
    /// <para>
    /// The control tries to determine in advance if a prompt represents a password (or other text not to be displayed to the user). 
    /// If so, this field will be set, and the user should not echo the text typed for the response.  
    /// For example, the response may be held by the program or displayed using '*'s. . 
    /// </para>
    /// </remarks>
    public bool EchoResponse {
      get {
        return _EchoResponse;
      }
    }
    /// <summary>
    /// The default is false. The component sets this value before the event fires, and handlers
    /// only read it.
    /// </summary>
    internal bool _EchoResponse = false;
    
    public SShellSSHKeyboardInteractiveEventArgs(){}
  }

  /// <summary>
  /// The event arguments class for the SShell.OnSSHServerAuthentication event.
  /// </summary>  
  /// <remarks>
  /// The SShell.OnSSHServerAuthentication event is fired after the server has sent its host key and offered an public key digital certificate for inspection.
  /// </remarks>
  public class SShellSSHServerAuthenticationEventArgs : System.EventArgs {
    internal string Charset = null;
    
    /// <summary>
    /// Contains the server's host key.
    /// </summary>
    /// <remarks>
    /// <para>
    /// The control will fire this event once upon logon to the server.
    /// </para>
    /// <para><b>Further Information</b></para>
    /// <para>This is the raw host key data received from the server. It is the raw content passed to the class as part of the SSH2 protocol. To get a digest of the key that would be familiar in various traditional SSH implementations, use the HostKeyFingerprint property.</para>
    /// <para>Note that although this property is of the byte[] type, the contents may be string data, and can be converted to the appropriate format using the encoding/decoding methods provided by the class (see AuthData).</para>
    /// </remarks>
    public byte[] HostKeyB {
      get {
        return _HostKeyB;
      }
    }
    /// <summary>
    /// This field holds the raw key bytes exactly as received. HostKey is derived from it each
    /// time, never stored separately.
    /// </summary>
    internal byte[] _HostKeyB = null;
    
    /// <summary>
    /// Contains the server's host key.
    /// </summary>
    /// <remarks>
    /// The control will fire this event once upon logon to the server.
    /// </remarks>
    public string HostKey {
      get {
        // The text is decoded from the raw bytes on every read using this object's Charset, so the
        // result depends on Charset at the time of access rather than at construction.
        return SftpClient.TextDecoder.Decode(HostKeyB, Charset);
      }
    }
    
    /// <summary>
    /// Contains the fingerprint of the server's host key.
    /// </summary>
    /// <remarks>
    /// The control will fire this event once upon logon to the server.
    /// </remarks>
    public string Fingerprint {
      get {
        return _Fingerprint;
      }
    }
    /// <summary>
    /// The fingerprint, algorithm and certificate fields below are read-only and are filled in by
    /// the component before the event fires.
    /// </summary>
    internal string _Fingerprint = null;
    
    /// <summary>
    /// Contains the public key algorithm of the server's host key.
    /// </summary>
    /// <remarks>
    /// The control will fire this event once upon logon to the server.
    /// </remarks>
    public string KeyAlgorithm {
      get {
        return _KeyAlgorithm;
      }
    }
    internal string _KeyAlgorithm = null;
    
    /// <summary>
    /// Contains the server's certificate subject fields, if any.
    /// </summary>
    /// <remarks>
    /// <para>
    /// The control will fire this event once upon logon to the server.
    /// </para>
    /// </remarks>
    public string CertSubject {
      get {
        return _CertSubject;
      }
    }
    internal string _CertSubject = null;
    
    /// <summary>
    /// Contains the server's certificate issuer fields, if any.
    /// </summary>
    /// <remarks>
    /// <para>
    /// The control will fire this event once upon logon to the server.
    /// </para>
    /// </remarks>
    public string CertIssuer {
      get {
        return _CertIssuer;
      }
    }
    internal string _CertIssuer = null;
    
    /// <summary>
    /// The status flags from the result of certificate verification.
    /// </summary>
    /// <remarks>
    /// <para>
    /// The control will fire this event once upon logon to the server.
    /// </para>
    /// </remarks>
    public string Status {
      get {
        return _Status;
      }
    }
    /// <summary>
    /// The certificate verification flags are kept as text.
    /// </summary>
    internal string _Status = null;
    
    /// <summary>
    /// Indicates whether to accept the server's host key.
    /// </summary>
    /// <remarks>
    /// <para>
    /// Set this parameter to true (1) to accept the server's host key and proceed with the connection, or false (0, default) to abort the handshake. 
    /// </para>
    /// </remarks>
    public bool Accept {
      get {
        return _Accept;
      }
      // This property is writable so the handler can change the outcome. It starts false, so a
      // handler that never sets it leaves the host key rejected.
      set { 
        _Accept = value;
      }
    }
    /// <summary>
    /// The default false means the handshake is aborted unless a handler explicitly accepts the
    /// key.
    /// </summary>
    internal bool _Accept = false;
    
    public SShellSSHServerAuthenticationEventArgs(){}
  }

  /// <summary>
  /// The event arguments class for the SShell.OnSSHStatus event.
  /// </summary>  
  /// <remarks>
  /// The SShell.OnSSHStatus event is fired with for informational messages during SSH connection and key exchange.
  /// </remarks>
  public class SShellSSHStatusEventArgs : System.EventArgs {
    internal string Charset = null;
    
    /// <summary>
    /// Contains SSH status message returned by the control.
    /// </summary>
    /// <remarks>
    /// Contains the status description returned by the ssh subsystem.
    /// </remarks>
    public string Message {
      get {
        return _Message;
      }
    }
    internal string _Message = null;
    
    public SShellSSHStatusEventArgs(){}
  }

  /// <summary>
  /// The event arguments class for the SShell.OnStderr event.
  /// </summary>  
  /// <remarks>
  /// <para>SShell.OnStderr fires when standard error messages are sent from the remote SSH server.</para>
  /// </remarks>
  public class SShellStderrEventArgs : System.EventArgs {
    internal string Charset = null;
    
    /// <summary>
    /// Contains the current chunk of data received.
    /// </summary>
    /// <remarks>
    /// <para>
    /// This is the raw text data received. 
    /// </para>
    /// <para><b>Further Information</b></para>
    /// <para>This is the raw error data received. Note that although this property is of the byte[] type, the contents may be string data, and can be converted to the appropriate format using the encoding/decoding methods provided by the class (see Output).</para>
    /// </remarks>
    public byte[] TextB {
      get {
        return _TextB;
      }
    }
    /// <summary>
    /// This field holds the raw stderr chunk. Text is only a decoded view of these bytes.
    /// </summary>
    internal byte[] _TextB = null;
    
    /// <summary>
    /// Contains the current chunk of data received.
    /// </summary>
    /// <remarks>
    /// <para>
    /// This is the raw error data received. 
    /// </para>
    /// </remarks>
    public string Text {
      get {
        // The text is decoded from TextB on every access with the current Charset, so a consumer
        // that needs exact bytes should read TextB instead.
        return SftpClient.TextDecoder.Decode(TextB, Charset);
      }
    }
    
    public SShellStderrEventArgs(){}
  }

  /// <summary>
  /// The event arguments class for the SShell.OnStdout event.
  /// </summary>  
  /// <remarks>
  /// <para>SShell.OnStdout fires when output data is sent from the remote SSH server.</para>
  /// </remarks>
  public class SShellStdoutEventArgs : System.EventArgs {
    internal string Charset = null;
    
    /// <summary>
    /// Contains the current chunk of data received.
    /// </summary>
    /// <remarks>
    /// <para>
    /// This is the raw text data received. 
    /// </para>
    /// <para><b>Further Information</b></para>
    /// <para>This is the raw output data received. Note that although this property is of the byte[] type, the contents may be string data, and can be converted to the appropriate format using the encoding/decoding methods provided by the class (see Output).</para>
    /// </remarks>
    public byte[] TextB {
      get {
        return _TextB;
      }
    }
    /// <summary>
    /// This field holds the raw stdout chunk. Text is only a decoded view of these bytes.
    /// </summary>
    internal byte[] _TextB = null;
    
    /// <summary>
    /// Contains the current chunk of data received.
    /// </summary>
    /// <remarks>
    /// <para>
    /// This is the raw text data received. 
    /// </para>
    /// </remarks>
    public string Text {
      get {
        // The text is rebuilt from TextB with the current Charset on every read. Decoding a chunk
        // on its own can split a multibyte character that continues in the next chunk.
        return SftpClient.TextDecoder.Decode(TextB, Charset);
      }
    }
    
    /// <summary>
    /// The public parameterless constructor leaves TextB null until the component fills it in.
    /// </summary>
    public SShellStdoutEventArgs(){}
  }
}
