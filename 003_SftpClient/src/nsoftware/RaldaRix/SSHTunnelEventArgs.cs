using System;
using System.ComponentModel;
using nsoftware.RaldaRix;

namespace nsoftware.RaldaRix {
    // **********************************************************************
    // // The arguments used in an Connected event handler from the SSHTunnel class.
    // This event is fired when a connection is successfully established.
    public class SSHTunnelConnectedEventArgs : System.EventArgs
   {
      // The ID of the connection.
      public string ConnectionId {
        // Identifies the connection; the same ID shows up in DataIn, Disconnected and Error for
        // that connection.
        get { return _ConnectionId; }
      }
      internal string _ConnectionId = null;

      /// <summary>
      /// The status code of the connect attempt, paired with Description.
      /// </summary>
      public int StatusCode {
        get { return _StatusCode; }
      }
      internal int _StatusCode = 0;

      // A description of the result.
      public string Description {
        get { return _Description; }
      }
      internal string _Description = null;

      // For internal use.
      internal string Charset = null;

   }

    // // The arguments used in an ConnectionRequest event handler from the SSHTunnel class.
    // This event is fired when a connection is requested to be established.
    public class SSHTunnelConnectionRequestEventArgs : System.EventArgs
   {
      // The IP address of the connecting client.
      public string Address {
        // Address and Port describe the connecting client, not the local listener.
        get { return _Address; }
      }
      internal string _Address = null;

      // The port of the connecting client.
      public int Port {
        get { return _Port; }
      }
      internal int _Port = 0;

      // A flag indicating whether the connection is accepted.
      public bool Accept {
        get { return _Accept; }
        // Accept is the only writable member of these arguments and starts as false, so the
        // handler must set it to true to accept the request.
        set { _Accept = value; }
      }
      internal bool _Accept = false;

      // For internal use.
      internal string Charset = null;

   }

    // // The arguments used in an DataIn event handler from the SSHTunnel class.
    // This event is fired when data is received on a connection.
    public class SSHTunnelDataInEventArgs : System.EventArgs
   {
      // The ID of the connection.
      public string ConnectionId {
        get { return _ConnectionId; }
      }
      internal string _ConnectionId = null;

      // The raw data.
      public byte[] TextB {
        // TextB holds the received bytes exactly as they arrived, with no decoding.
        get { return _TextB; }
      }
      internal byte[] _TextB = null;

      public string Text {
        // Text is decoded from TextB with Charset on every read and is never cached, so TextB
        // stays the authoritative raw bytes.
        get { return SftpClient.ByteConverter.e(TextB, Charset); }

      }


      // A flag indicating that the received line is terminated by an end-of-line character.
      public bool EOL {
        // EOL is true when the received data ended at an end-of-line.
        get { return _EOL; }
      }
      internal bool _EOL = false;

      // For internal use.
      internal string Charset = null;

   }

    // // The arguments used in an Disconnected event handler from the SSHTunnel class.
    // This event is fired when a connection is closed.
    public class SSHTunnelDisconnectedEventArgs : System.EventArgs
   {
      // The ID of the connection.
      public string ConnectionId {
        get { return _ConnectionId; }
      }
      internal string _ConnectionId = null;

      // Contains additional information about the event.
      public int StatusCode {
        // The status code for the close, paired with Description.
        get { return _StatusCode; }
      }
      internal int _StatusCode = 0;

      // Contains a description of the event.
      public string Description {
        get { return _Description; }
      }
      internal string _Description = null;

      // For internal use.
      internal string Charset = null;

   }

    // // The arguments used in an Error event handler from the SSHTunnel class.
    public class SSHTunnelErrorEventArgs : System.EventArgs
   {
      // The ID of the connection.
      public string ConnectionId {
        get { return _ConnectionId; }
      }
      internal string _ConnectionId = null;

      // The error code.
      public int ErrorCode {
        // The error code, paired with Description for the message text.
        get { return _ErrorCode; }
      }
      internal int _ErrorCode = 0;

      // A description of the error.
      public string Description {
        get { return _Description; }
      }
      internal string _Description = null;

      // For internal use.
      internal string Charset = null;

   }

    // // The arguments used in a Log event handler from the SSHTunnel class.
    public class SSHTunnelLogEventArgs : System.EventArgs
   {
      // A number indicating the severity of the condition being logged.
      public int LogLevel {
        // A numeric severity; its meaning depends on how the component sets log levels.
        get { return _LogLevel; }
      }
      internal int _LogLevel = 0;

      // A string of characters representing the log entry.
      public string Message {
        get { return _Message; }
      }
      internal string _Message = null;

      // The type of log event.
      public string LogType {
        get { return _LogType; }
      }
      internal string _LogType = null;

      // For internal use.
      internal string Charset = null;

   }

    // // The arguments used in an ReconnectAttempt event handler from the SSHTunnel class.
    // This event fires when this component has been disconnected and is about to retry the
    // connection.
    public class SSHTunnelReconnectAttemptEventArgs : System.EventArgs
   {
      // The host being connected to.
      public string Host {
        get { return _Host; }
      }
      internal string _Host = null;

      // The port being connected to.
      public int Port {
        get { return _Port; }
      }
      internal int _Port = 0;

      // The number of reconnect attempts so far.
      public int RetryCount {
        // RetryCount is the number of attempts made so far, and RetriesRemaining is the number
        // still left within MaxRetryCount.
        get { return _RetryCount; }
      }
      internal int _RetryCount = 0;

      // The number of attempts remaining.
      public int RetriesRemaining {
        get { return _RetriesRemaining; }
      }
      internal int _RetriesRemaining = 0;

      // The maximum number of retries allowed.
      public int MaxRetryCount {
        get { return _MaxRetryCount; }
      }
      internal int _MaxRetryCount = 0;

      //  The number of milliseconds to wait before attempting to reconnect.
      public int RetryInterval {
        // RetryInterval is in milliseconds, so a value of 5000 means a five second wait before the
        // next attempt.
        get { return _RetryInterval; }
      }
      internal int _RetryInterval = 0;

      // The type of reconnection event that's about to take place.
      public int RetryType {
        // RetryType is a plain int that says which kind of reconnect is about to happen.
        get { return _RetryType; }
      }
      internal int _RetryType = 0;

      // Gets the remote listening port that was configured for remote forwarding during the connection.
      public int RemoteListeningPort {
        // The remote forwarding port that was in use before the disconnect.
        get { return _RemoteListeningPort; }
      }
      internal int _RemoteListeningPort = 0;

      // A flag indicating whether or not to continue trying to reconnect.
      public bool Cancel {
        get { return _Cancel; }
        // Cancel starts as false; the handler sets it to true to stop further reconnect attempts.
        set { _Cancel = value; }
      }
      internal bool _Cancel = false;

      // For internal use.
      internal string Charset = null;

   }

    // // The arguments used in an SSHCustomAuth event handler from the SSHTunnel class.
    // This event is fired when a custom authentication packet is about to be sent to the server.
    public class SSHTunnelSSHCustomAuthEventArgs : System.EventArgs
   {
      // The custom auth packet to be sent.
      public string Packet {
        get { return _Packet; }
        // Packet is writable, so the handler can replace the packet before it is sent.
        set { _Packet = value; }
      }
      internal string _Packet = null;

      // For internal use.
      internal string Charset = null;

   }

    // // The arguments used in an SSHKeyboardInteractive event handler from the SSHTunnel class.
    // This event is fired if the server requires keyboard-interactive authentication.
    public class SSHTunnelSSHKeyboardInteractiveEventArgs : System.EventArgs
   {
      // The name of the Keyboard Interactive authentication session.
      public string Name {
        // Name and Instructions describe the keyboard-interactive session as a whole, while Prompt
        // is only the current question.
        get { return _Name; }
      }
      internal string _Name = null;

      // The instructions for this authentication session.
      public string Instructions {
        get { return _Instructions; }
      }
      internal string _Instructions = null;

      // The current prompt.
      public string Prompt {
        get { return _Prompt; }
      }
      internal string _Prompt = null;

      // This is the response to the current prompt.
      public string Response {
        get { return _Response; }
        // Response starts as null; the handler writes the answer to the current Prompt here.
        set { _Response = value; }
      }
      internal string _Response = null;

      // Whether or not the response should be displayed or hidden.
      public bool EchoResponse {
        // EchoResponse is read-only; it only tells the handler whether the typed response may be
        // shown.
        get { return _EchoResponse; }
      }
      internal bool _EchoResponse = false;

      // For internal use.
      internal string Charset = null;

   }

    // // The arguments used in an SSHServerAuthentication event handler from the SSHTunnel class.
    // The application should check whether the host key is valid before accepting the connection.
    public class SSHTunnelSSHServerAuthenticationEventArgs : System.EventArgs
   {
      // The host key to be authenticated.
      public byte[] HostKeyB {
        // HostKeyB holds the server's host key bytes exactly as received.
        get { return _HostKeyB; }
      }
      internal byte[] _HostKeyB = null;

      public string HostKey {
        // HostKey is decoded from HostKeyB with Charset on each read, like DataIn Text; compare
        // keys using HostKeyB when an exact byte match is needed.
        get { return SftpClient.ByteConverter.e(HostKeyB, Charset); }

      }


      // A fingerprint for the host key.
      public string Fingerprint {
        // Fingerprint, KeyAlgorithm and the certificate fields give details of the same host key
        // for the handler to check before setting Accept.
        get { return _Fingerprint; }
      }
      internal string _Fingerprint = null;

      // The key algorithm used by the host key.
      public string KeyAlgorithm {
        get { return _KeyAlgorithm; }
      }
      internal string _KeyAlgorithm = null;

      // The subject of the key's certificate.
      public string CertSubject {
        get { return _CertSubject; }
      }
      internal string _CertSubject = null;

      // The issuer of the key's certificate.
      public string CertIssuer {
        get { return _CertIssuer; }
      }
      internal string _CertIssuer = null;

      // A string identifying the status of the certificate.
      public string Status {
        // Status is a string describing the certificate's state, not a numeric code.
        get { return _Status; }
      }
      internal string _Status = null;

      // Whether the host key should be accepted.
      public bool Accept {
        get { return _Accept; }
        // Accept starts as false, so the host key is not accepted unless the handler sets it to
        // true.
        set { _Accept = value; }
      }
      internal bool _Accept = false;

      // For internal use.
      internal string Charset = null;

   }

    // // The arguments used in an SSHStatus event handler from the SSHTunnel class.
    // This event is fired for informational and logging purposes during the Secure Shell
    // authentication process with the server.
    public class SSHTunnelSSHStatusEventArgs : System.EventArgs
   {
      // A message from the SSH layer.
      public string Message {
        // Message is informational text from the SSH layer, sent during authentication.
        get { return _Message; }
      }
      internal string _Message = null;

      // For internal use.
      internal string Charset = null;

   }

}
