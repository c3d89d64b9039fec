using System;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;
using SftpClient;

namespace nsoftware.RaldaRix {
   /// <summary>
   /// Not meant to be instantiated by user code, used with RaldaRix classes.
   /// </summary>
   internal sealed class SFTPServerExtraValues : LicenseProvider {
      /// <summary>
      /// Returns null only when there is no context; every other path ends with a ComponentLicense,
      /// so a missing or unreadable key still yields a license object rather than an exception,
      /// whatever allowExceptions says.
      /// </summary>
      public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
         ComponentLicense license = null;
         if (context == null) return null;

         // A saved key is only looked up at run time; in design mode this block is skipped and the
         // key is read and saved for the type instead.
         if (context.UsageMode == LicenseUsageMode.Runtime) {
            String key = null;
            try {
               // A security exception while reading the saved key is swallowed and leaves key
               // null, so the method falls through to the path that reads a key and saves it for
               // the type.
               key = context.GetSavedLicenseKey(type, null);
            }
            catch(System.Security.SecurityException) {};

            if (key != null) {
               // The key is passed with a trailing NUL character, converted with the system
               // default ANSI code page, so the bytes depend on the machine's code page.
               license = new ComponentLicense(Encoding.Default.GetBytes(key + "\0"));
               // The instance is cast to SFTPServer without a check, so this provider must only be
               // attached to that type; any other instance throws InvalidCastException here, after
               // the license object has been built.
               SFTPServer c = ((SFTPServer)instance);
               // The component receives the saved key as its RuntimeLicense before the license is
               // returned.
               c.RuntimeLicense = key;
            }

            // Returning here skips the code below that saves the key, so a key that was found at
            // run time is never written back.
            if (license != null) return license;
         }

         // Reached in design mode, or at run time when no saved key was found; license is always
         // null at this point.
         if (license == null) {
            string key = null;
            int l = 0;
            try {
               // Any exception from this call is swallowed, leaving key null so that nothing is
               // saved.
               key = LicenseHelper.f(74, type, ref l);
            }
            catch(Exception) {
            }
            // The key is saved for the type only when one was obtained; a null key leaves the
            // saved key unchanged.
            if (key != null) context.SetSavedLicenseKey(type, key);
         }

         // Both the design-time path and the run-time path without a key end here, with a license
         // whose key bytes are null.
         return new ComponentLicense(null);
      }
   }


	/// <summary>
	/// This event is fired if RaldaRix establishes a connection to the SSH Server.
	/// </summary>
	/// <remarks>
	/// The RaldaRix control fires the Connected event if it successfully connects to the server.
	/// 
	/// After the event fires, the control will either send or receive data depending on the type of service.
	/// </remarks>
  	public class SSHClientConnectedEventArgs : EventArgs {

		/// <summary>
		/// Current status code.
		/// </summary>
		/// <remarks>
		/// This parameter and the description parameter give information about the connection's progress.
		/// </remarks>
		public int StatusCode {
			get { return _StatusCode; }
		}
		internal int _StatusCode = 0;

		/// <summary>
		/// Human-readable description of the status code.
		/// </summary>
		/// <remarks>
		/// This parameter and the StatusCode parameter give information about the connection's progress.
		/// </remarks>
		public string Description {
			get { return _Description; }
		}
		internal string _Description = null;


		/// <summary>
		/// Charset is internal and has no default, so its value is set only by the code that builds
		/// this object.
		/// </summary>
		internal string Charset = null;
	}


	/// <summary>
	/// Fires when a connection status message is received from SSH.
	/// </summary>
	/// <remarks>
	/// StatusCode and Description give information about the current status of SSH.
	/// </remarks>
  	public class SSHClientConnectionStatusEventArgs : EventArgs {

		/// <summary>
		/// The ConnectionEvent.
		/// </summary>
		public string ConnectionEvent {
			get { return _ConnectionEvent; }
		}
		internal string _ConnectionEvent = null;

		/// <summary>
		/// A numeric status code.
		/// </summary>
		public int StatusCode {
			get { return _StatusCode; }
		}
		internal int _StatusCode = 0;

		/// <summary>
		/// A human-readable string describing the status that was received.
		/// </summary>
		public string Description {
			get { return _Description; }
		}
		internal string _Description = null;


		internal string Charset = null;
	}


	/// <summary>
	/// This event is fired when the control is disconnected, either as a result of a call to Disconnect, or an error that terminates the connection.
	/// </summary>
	/// <remarks>
	/// The RaldaRix control fires the Disconnected event after the Connected event whenever the control is shutting down its connection to the server. 
	/// 
	/// This happens if the Disconnect method is called, the control detects the connection as closed by the server, or as the result of an error condition. 
	/// 
	/// The reason for the disconnection is given in the StatusCode and Description parameters. 
	/// 
	/// </remarks>
  	public class SSHClientDisconnectedEventArgs : EventArgs {

		/// <summary>
		/// Current status code.
		/// </summary>
		/// <remarks>
		/// Provides more detailed information about the reason for the disconnection.
		/// </remarks>
		public int StatusCode {
			get { return _StatusCode; }
		}
		internal int _StatusCode = 0;

		/// <summary>
		/// Human-readable description of the status code.
		/// </summary>
		/// <remarks>
		/// Provides more detailed information about the reason for the disconnection.
		/// </remarks>
		public string Description {
			get { return _Description; }
		}
		internal string _Description = null;


		internal string Charset = null;
	}


	/// <summary>
	/// Information about errors during data delivery.
	/// </summary>
	/// <remarks>
	/// The ErrorCode and Description parameters provide more information about the error.
	/// </remarks>
  	public class SSHClientErrorEventArgs : EventArgs {

		/// <summary>
		/// The error code.
		/// </summary>
		public int ErrorCode {
			get { return _ErrorCode; }
		}
		internal int _ErrorCode = 0;

		/// <summary>
		/// A human-readable description of the error.
		/// </summary>
		public string Description {
			get { return _Description; }
		}
		internal string _Description = null;


		internal string Charset = null;
	}


	/// <summary>
	/// This event is fired every time a log message is generated by RaldaRix.
	/// </summary>
	/// <remarks>
	/// The LogType parameter indicates the type of data being logged, such as Packet or Event; LogLevel indicates the verbosity of the returned log message.
	/// 
	/// Please refer to the LogSettings, LogTypes, and LogLevels section of the product help for more detailed information.
	/// </remarks>
  	public class SSHClientLogEventArgs : EventArgs {

		/// <summary>
		/// A log level from 0 to 4.
		/// </summary>
		/// <remarks>
		/// A lower number indicates a more important log message, and the value 0 indicates that the log message should always be logged. The default value (unless set elsewhere) is 0.
		/// </remarks>
		public int LogLevel {
			get { return _LogLevel; }
		}
		internal int _LogLevel = 0;

		/// <summary>
		/// The message.
		/// </summary>
		/// <remarks>
		/// This is the string that will be written to the log. The format of this message is determined by RaldaRix.
		/// </remarks>
		public string Message {
			get { return _Message; }
		}
		internal string _Message = null;

		/// <summary>
		/// The log message type.
		/// </summary>
		/// <remarks>
		/// The LogType parameter indicates the type of data being logged, such as Packet or Event.
		/// 
		/// Please refer to the LogSettings, LogTypes, and LogLevels section of the product help for more information.
		/// </remarks>
		public string LogType {
			get { return _LogType; }
		}
		internal string _LogType = null;


		internal string Charset = null;
	}


	/// <summary>
	/// Fires every time an SSH Channel Closed message is received from the server.
	/// </summary>
	/// <remarks>
	/// After this event is fired unless SSH_EV_NONE was requested in the SSH message, <b>SendChannelEOF</b> or <b>ResumeEvent</b> should be called to finish the close operation.
	/// </remarks>
  	public class SSHClientSSHChannelClosedEventArgs : EventArgs {

		/// <summary>
		/// A unique string identifying the channel.
		/// </summary>
		public string ChannelId {
			get { return _ChannelId; }
		}
		internal string _ChannelId = null;


		internal string Charset = null;
	}


	/// <summary>
	/// Fires every time SSH Channel Data is received from the server on an active channel.
	/// </summary>
  	public class SSHClientSSHChannelDataEventArgs : EventArgs {

		/// <summary>
		/// A unique string identifying the channel.
		/// </summary>
		public string ChannelId {
			get { return _ChannelId; }
		}
		internal string _ChannelId = null;

		/// <summary>
		/// Data sent on the channel.
		/// </summary>
		public byte[] ChannelDataB {
			get { return _ChannelDataB; }
		}
		internal byte[] _ChannelDataB = null;

		/// <summary>
		/// Data sent on the channel.
		/// </summary>
		public string ChannelData {
			// Decoded on every read from the raw bytes using Charset; ChannelDataB is the value
			// kept, and this string is not cached.
			get { return TextDecoder2.e(ChannelDataB, Charset); }
		}

		/// <summary>
		/// Indicates if the last character of ChannelData ends an end-of-line delimiter (as specified in the EOLRule).
		/// </summary>
		public bool ChannelDataEOLFound {
			get { return _ChannelDataEOLFound; }
		}
		/// <summary>
		/// Tells whether the data ends with a line delimiter, so a handler joining chunks can tell
		/// a complete line from a partial one.
		/// </summary>
		internal bool _ChannelDataEOLFound = false;


		internal string Charset = null;
	}


	/// <summary>
	/// Fires every time an SSH Channel End of File message is received from the server.
	/// </summary>
	/// <remarks>
	/// After this event is fired unless SSH_EV_NONE was requested in the SSH message, <b>SendChannelClosed</b> or <b>ResumeEvent</b> should be called to finish the close operation.
	/// </remarks>
  	public class SSHClientSSHChannelEOFEventArgs : EventArgs {

		/// <summary>
		/// A unique string identifying the channel.
		/// </summary>
		public string ChannelId {
			get { return _ChannelId; }
		}
		internal string _ChannelId = null;


		internal string Charset = null;
	}


	/// <summary>
	/// Fires every time an SSH Channel Opened message is received from the server.
	/// </summary>
  	public class SSHClientSSHChannelOpenedEventArgs : EventArgs {

		/// <summary>
		/// A unique string identifying the channel.
		/// </summary>
		public string ChannelId {
			get { return _ChannelId; }
		}
		internal string _ChannelId = null;


		internal string Charset = null;
	}


	/// <summary>
	/// Fires every time the server opens a channel over SSH.
	/// </summary>
	/// <remarks>
	/// The Accept parameter indicates whether the channel is to be opened. If the channel is accepted it will open otherwise an SSH error will be sent to the server in response.
	/// </remarks>
  	public class SSHClientSSHChannelOpenRequestEventArgs : EventArgs {

		/// <summary>
		/// A unique string identifying the channel.
		/// </summary>
		public string ChannelId {
			get { return _ChannelId; }
		}
		internal string _ChannelId = null;

		/// <summary>
		/// The type of channel opened.
		/// </summary>
		public string Service {
			get { return _Service; }
		}
		internal string _Service = null;

		/// <summary>
		/// Additional messages like the X11 connection string preceded the open channel request.
		/// </summary>
		public byte[] ParametersB {
			get { return _ParametersB; }
		}
		internal byte[] _ParametersB = null;

		/// <summary>
		/// Additional messages like the X11 connection string preceded the open channel request.
		/// </summary>
		public string Parameters {
			// Decoded from ParametersB on each read with the current Charset; a null Charset or
			// null bytes are passed straight to the decoder.
			get { return TextDecoder2.e(ParametersB, Charset); }
		}

		/// <summary>
		/// Indicates whether the channel is accepted or declined.
		/// </summary>
		public bool Accept {
			// Accept starts as false, so a request is declined unless a handler sets it to true.
			get { return _Accept; }
			set { _Accept = value; }
		}
		/// <summary>
		/// The default is false, meaning an open request with no handler, or a handler that leaves
		/// this unchanged, is declined.
		/// </summary>
		internal bool _Accept = false;


		internal string Charset = null;
	}


	/// <summary>
	/// Fires every time an SSH Channel Ready To Send message is received from the server.
	/// </summary>
  	public class SSHClientSSHChannelReadyToSendEventArgs : EventArgs {

		/// <summary>
		/// A unique string identifying the channel.
		/// </summary>
		public string ChannelId {
			get { return _ChannelId; }
		}
		internal string _ChannelId = null;


		internal string Charset = null;
	}


	/// <summary>
	/// Fires every time the server sends a request on an SSH Channel.
	/// </summary>
	/// <remarks>
	/// If passed to the channel, the Success parameter can be used to indicate success or failure of the operation. 
	/// </remarks>
  	public class SSHClientSSHChannelRequestEventArgs : EventArgs {

		/// <summary>
		/// A unique string identifying the channel.
		/// </summary>
		public string ChannelId {
			get { return _ChannelId; }
		}
		internal string _ChannelId = null;

		/// <summary>
		/// The type of service requested.
		/// </summary>
		public string RequestType {
			get { return _RequestType; }
		}
		internal string _RequestType = null;

		/// <summary>
		/// Data sent on the channel with the request.
		/// </summary>
		public byte[] PacketB {
			get { return _PacketB; }
		}
		internal byte[] _PacketB = null;

		/// <summary>
		/// Data sent on the channel with the request.
		/// </summary>
		public string Packet {
			// Decoded from PacketB on each read with the current Charset; use PacketB where exact
			// bytes are needed.
			get { return TextDecoder2.e(PacketB, Charset); }
		}

		/// <summary>
		/// Indicates if the request is successful.
		/// </summary>
		public bool Success {
			get { return _Success; }
			set { _Success = value; }
		}
		/// <summary>
		/// Success defaults to false, so the request counts as failed unless a handler sets it.
		/// </summary>
		internal bool _Success = false;


		internal string Charset = null;
	}


	/// <summary>
	/// Fires every time an SSH Channel Request message is received from the server.
	/// </summary>
  	public class SSHClientSSHChannelRequestedEventArgs : EventArgs {

		/// <summary>
		/// A unique string identifying the SSH Channel.
		/// </summary>
		public string ChannelId {
			get { return _ChannelId; }
		}
		internal string _ChannelId = null;

		/// <summary>
		/// The type of SSH Channel Request Message.
		/// </summary>
		/// <remarks>
		/// Channel request messages are also casually referred to as &quot;exec-requests&quot; or SSH_MSG_CHANNEL_REQUST messages in some SSH terminology.
		/// </remarks>
		public string RequestType {
			get { return _RequestType; }
		}
		internal string _RequestType = null;

		/// <summary>
		/// The packet of data that came with the SSH Channel Request.
		/// </summary>
		public byte[] PacketB {
			get { return _PacketB; }
		}
		internal byte[] _PacketB = null;

		/// <summary>
		/// The packet of data that came with the SSH Channel Request.
		/// </summary>
		public string Packet {
			// Decoded from PacketB on each read with the current Charset; PacketB holds the exact
			// bytes.
			get { return TextDecoder2.e(PacketB, Charset); }
		}


		internal string Charset = null;
	}


	/// <summary>
	/// Fires when a custom SSH user authentication method sends a new request.
	/// </summary>
	/// <remarks>
	/// This event is fired by SSH when it receives a request from the server for user authentication using a method of the type CUSTOM. Create a response and assign the event's Packet parameter to it.
	/// </remarks>
  	public class SSHClientSSHCustomAuthEventArgs : EventArgs {

		/// <summary>
		/// The packet to be sent to the server in response.
		/// </summary>
		public string Packet {
			get { return _Packet; }
			set { _Packet = value; }
		}
		/// <summary>
		/// Unlike the other packet fields, this response is kept as a string with no byte form, and
		/// it stays null unless a handler sets it.
		/// </summary>
		internal string _Packet = null;


		internal string Charset = null;
	}


	/// <summary>
	/// Fires when keyboard-interactive authentication has been accepted by the ssh server.
	/// </summary>
	/// <remarks>
	/// This event is fired by <b>SSH</b> when it received an keyboard-interactive authentication request from the server. Your implementation should assess the request and set the <b>Response</b> parameter accordingly.
	/// </remarks>
  	public class SSHClientSSHKeyboardInteractiveEventArgs : EventArgs {

		/// <summary>
		/// Name of the authentication method.
		/// </summary>
		public string Name {
			get { return _Name; }
		}
		internal string _Name = null;

		/// <summary>
		/// Instructions from the server.
		/// </summary>
		public string Instructions {
			get { return _Instructions; }
		}
		internal string _Instructions = null;

		/// <summary>
		/// Prompt requiring an answer.
		/// </summary>
		public string Prompt {
			get { return _Prompt; }
		}
		internal string _Prompt = null;

		/// <summary>
		/// The response to the prompt.
		/// </summary>
		/// <remarks>
		/// Should be set by the user in response to the value of <i>Prompt</i>.
		/// </remarks>
		public string Response {
			get { return _Response; }
			set { _Response = value; }
		}
		/// <summary>
		/// Response stays null unless a handler sets it.
		/// </summary>
		internal string _Response = null;

		/// <summary>
		/// Whether to hide (i.e. mask it as asterix) response during input.
		/// </summary>
		public bool EchoResponse {
			get { return _EchoResponse; }
		}
		/// <summary>
		/// This field is false by default and has no public setter; only code inside the library
		/// can set it.
		/// </summary>
		internal bool _EchoResponse = false;


		internal string Charset = null;
	}


	/// <summary>
	/// Fires when RaldaRix receives the server's authentication information.
	/// </summary>
	/// <remarks>
	/// This event is fired when SSH receives the authentication information from the SSH Server. The server's host public key (HostKeyB), fingerprint, key algorithm, and certificate subject and issuer are provided.
	/// 
	/// In addition, a status message is returned in the Status parameter.
	/// 
	/// Set the Accept parameter to False if the server is not to be trusted. (This will cause an error and the component will fail.)
	/// </remarks>
  	public class SSHClientSSHServerAuthenticationEventArgs : EventArgs {

		/// <summary>
		/// The server's raw public key data.
		/// </summary>
		public byte[] HostKeyB {
			get { return _HostKeyB; }
		}
		internal byte[] _HostKeyB = null;

		/// <summary>
		/// The server's raw public key data.
		/// </summary>
		public string HostKey {
			// The host key is decoded as text from HostKeyB with the current Charset; binary key
			// data may not come through intact, so compare keys through HostKeyB.
			get { return TextDecoder2.e(HostKeyB, Charset); }
		}

		/// <summary>
		/// The fingerprint of the server's host public key.
		/// </summary>
		public string Fingerprint {
			get { return _Fingerprint; }
		}
		internal string _Fingerprint = null;

		/// <summary>
		/// The server's public key algorithm.
		/// </summary>
		public string KeyAlgorithm {
			get { return _KeyAlgorithm; }
		}
		internal string _KeyAlgorithm = null;

		/// <summary>
		/// The server's certificate subject.
		/// </summary>
		public string CertSubject {
			get { return _CertSubject; }
		}
		internal string _CertSubject = null;

		/// <summary>
		/// The server's certificate issuer.
		/// </summary>
		public string CertIssuer {
			get { return _CertIssuer; }
		}
		internal string _CertIssuer = null;

		/// <summary>
		/// The status of the server's authentication.
		/// </summary>
		public string Status {
			get { return _Status; }
		}
		internal string _Status = null;

		/// <summary>
		/// Whether or not to accept the server host key.
		/// </summary>
		public bool Accept {
			get { return _Accept; }
			set { _Accept = value; }
		}
		/// <summary>
		/// Accept defaults to false, so the host key is rejected unless a handler sets this to
		/// true.
		/// </summary>
		internal bool _Accept = false;


		internal string Charset = null;
	}


	/// <summary>
	/// Fires when an SSH Status message is received from the server.
	/// </summary>
  	public class SSHClientSSHStatusEventArgs : EventArgs {

		/// <summary>
		/// The text of the message sent in the SSH Status Message from the server.
		/// </summary>
		public string Message {
			get { return _Message; }
		}
		internal string _Message = null;


		internal string Charset = null;
	}

}
