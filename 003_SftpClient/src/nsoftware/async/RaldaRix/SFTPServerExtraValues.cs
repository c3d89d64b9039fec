using System;
using System.ComponentModel;

namespace nsoftware.async.RaldaRix {

	// license handling --------------------------
	#pragma warning disable 1591
	internal sealed class SFTPServerExtraValues : LicenseProvider {

		/// <summary>
		/// Returns the component's license. At runtime it uses a key saved with the licensed build.
		/// Otherwise it tries to read a key and save it into the license context.
		/// </summary>
		public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
			SftpClient.LicenseData lic = null;

			// With no context there is nowhere to read or save a key, so no license is returned.
			if (context == null) {
				return null;
			}
			// Only runtime mode looks for a saved key. Design time always goes straight to the
			// reader below.
			if (context.UsageMode == LicenseUsageMode.Runtime) {
				string key = null;
				// A SecurityException leaves key null, so the code falls through to the reader
				// path instead of failing.
				try { key = context.GetSavedLicenseKey(type,(System.Reflection.Assembly)null); } catch (System.Security.SecurityException) {}
				if (key != null) {
					// The key is sent as bytes in the system default code page with a trailing
					// NUL. For example, a 5-character ASCII key gives 6 bytes.
					lic = new SftpClient.LicenseData(System.Text.Encoding.Default.GetBytes(key + "\0"));
					// The instance must be an SFTPServer for the key to be copied onto it. Any
					// other type throws at this cast.
					SFTPServer c = (SFTPServer)instance;
					c.RuntimeLicense = key;
				}
				// A saved key ends the lookup here, so the reader below never runs for it.
				if (lic != null) return lic;
			}

			// Reached at design time, or at runtime when no saved key was found.
			if (lic == null) {
				string ik = null;
				int ek = 0;
				// Any exception from the reader is swallowed and leaves ik null. In that case
				// nothing is saved.
				try { ik = SftpClient.LicenseKeyReader.GetLicenseKey(74, type, ref ek);} catch (Exception) {}
				// Saving the key in the context lets a later runtime call find it through
				// GetSavedLicenseKey.
				if (ik != null) context.SetSavedLicenseKey(type,ik);
			}
			// Every path that reaches this line returns license data built from null, even when a
			// key was just saved.
			return new SftpClient.LicenseData(null);
		}
	}
	#pragma warning restore 1591


	// event args classes -------------------------
	/// <summary>
	/// Information about a Connected event of an SSHClient component.
	/// </summary>
        public class SSHClientConnectedEventArgs : EventArgs {

		/// <summary>
		/// The status code indicating the success or failure of the current event.
		/// </summary>
		public int StatusCode {
			get { return _StatusCode; }
		}
		internal int _StatusCode = 0;

		/// <summary>
		/// The description of the current event.
		/// </summary>
		public string Description {
			get { return _Description; }
		}
		internal string _Description = null;

		/// <summary>
		/// Each args class keeps an internal Charset that the component fills in. The string forms
		/// of byte properties decode through it.
		/// </summary>
		internal string Charset = null;

		/// <summary>
		/// Instantiates a new event args class.
		/// </summary>
		public SSHClientConnectedEventArgs() { }
	}

	/// <summary>
	/// Information about a ConnectionStatus event of an SSHClient component.
	/// </summary>
        public class SSHClientConnectionStatusEventArgs : EventArgs {

		/// <summary>
		/// The text of the message provided by the server or internal layer.
		/// </summary>
		public string ConnectionEvent {
			get { return _ConnectionEvent; }
		}
		internal string _ConnectionEvent = null;

		/// <summary>
		/// The text of the connection status message returned by the server.
		/// </summary>
		public int StatusCode {
			get { return _StatusCode; }
		}
		internal int _StatusCode = 0;

		/// <summary>
		/// Description of the status code (if provided by server on particular events).
		/// </summary>
		public string Description {
			get { return _Description; }
		}
		internal string _Description = null;

		internal string Charset = null;

		/// <summary>
		/// Instantiates a new event args class.
		/// </summary>
		public SSHClientConnectionStatusEventArgs() { }
	}

	/// <summary>
	/// Information about a Disconnected event of an SSHClient component.
	/// </summary>
        public class SSHClientDisconnectedEventArgs : EventArgs {

		/// <summary>
		/// The status code indicating the success or failure of the current event.
		/// </summary>
		public int StatusCode {
			get { return _StatusCode; }
		}
		internal int _StatusCode = 0;

		/// <summary>
		/// The description of the current event.
		/// </summary>
		public string Description {
			get { return _Description; }
		}
		internal string _Description = null;

		internal string Charset = null;

		/// <summary>
		/// Instantiates a new event args class.
		/// </summary>
		public SSHClientDisconnectedEventArgs() { }
	}

	/// <summary>
	/// Information about a Error event of an SSHClient component.
	/// </summary>
        public class SSHClientErrorEventArgs : EventArgs {

		/// <summary>
		/// The error code, if any.
		/// </summary>
		public int ErrorCode {
			get { return _ErrorCode; }
		}
		internal int _ErrorCode = 0;

		/// <summary>
		/// The description of the error.
		/// </summary>
		public string Description {
			get { return _Description; }
		}
		internal string _Description = null;

		internal string Charset = null;

		/// <summary>
		/// Instantiates a new event args class.
		/// </summary>
		public SSHClientErrorEventArgs() { }
	}

	/// <summary>
	/// Information about a Log event of an SSHClient component.
	/// </summary>
        public class SSHClientLogEventArgs : EventArgs {

		/// <summary>
		/// The log level for this message, as defined in the Logger component.
		/// </summary>
		public int LogLevel {
			get { return _LogLevel; }
		}
		internal int _LogLevel = 0;

		/// <summary>
		/// Descriptive message of important events.
		/// </summary>
		public string Message {
			get { return _Message; }
		}
		internal string _Message = null;

		/// <summary>
		/// The type of log message, as in the associated LogTypes input parameter.
		/// </summary>
		public string LogType {
			get { return _LogType; }
		}
		internal string _LogType = null;

		internal string Charset = null;

		/// <summary>
		/// Instantiates a new event args class.
		/// </summary>
		public SSHClientLogEventArgs() { }
	}

	/// <summary>
	/// Information about a SSHChannelClosed event of an SSHClient component.
	/// </summary>
        public class SSHClientSSHChannelClosedEventArgs : EventArgs {

		/// <summary>
		/// The Channel ID.
		/// </summary>
		public string ChannelId {
			get { return _ChannelId; }
		}
		internal string _ChannelId = null;

		internal string Charset = null;

		/// <summary>
		/// Instantiates a new event args class.
		/// </summary>
		public SSHClientSSHChannelClosedEventArgs() { }
	}

	/// <summary>
	/// Information about a SSHChannelData event of an SSHClient component.
	/// </summary>
        public class SSHClientSSHChannelDataEventArgs : EventArgs {

		/// <summary>
		/// The Channel ID.
		/// </summary>
		public string ChannelId {
			get { return _ChannelId; }
		}
		internal string _ChannelId = null;

		/// <summary>
		/// The received data.
		/// </summary>
		public byte[] ChannelDataB {
			get { return _ChannelDataB; }
		}
		/// <summary>
		/// The received data.
		/// </summary>
		public string ChannelData {
			// Decoded again on every read using Charset. Read ChannelDataB when the raw bytes or
			// repeated access matter.
			get { return SftpClient.TextDecoder.Decode(ChannelDataB, Charset); }
		}
		internal byte[] _ChannelDataB = null;

		/// <summary>
		/// Whether the ChannelData parameter ends with an end-of-line string.
		/// </summary>
		public bool ChannelDataEOLFound {
			get { return _ChannelDataEOLFound; }
		}
		/// <summary>
		/// Lets a handler tell whether this chunk finished a line or more data for the same line
		/// may follow.
		/// </summary>
		internal bool _ChannelDataEOLFound = false;

		internal string Charset = null;

		/// <summary>
		/// Instantiates a new event args class.
		/// </summary>
		public SSHClientSSHChannelDataEventArgs() { }
	}

	/// <summary>
	/// Information about a SSHChannelEOF event of an SSHClient component.
	/// </summary>
        public class SSHClientSSHChannelEOFEventArgs : EventArgs {

		/// <summary>
		/// The Channel ID.
		/// </summary>
		public string ChannelId {
			get { return _ChannelId; }
		}
		internal string _ChannelId = null;

		internal string Charset = null;

		/// <summary>
		/// Instantiates a new event args class.
		/// </summary>
		public SSHClientSSHChannelEOFEventArgs() { }
	}

	/// <summary>
	/// Information about a SSHChannelOpened event of an SSHClient component.
	/// </summary>
        public class SSHClientSSHChannelOpenedEventArgs : EventArgs {

		/// <summary>
		/// The Channel ID.
		/// </summary>
		public string ChannelId {
			get { return _ChannelId; }
		}
		internal string _ChannelId = null;

		internal string Charset = null;

		/// <summary>
		/// Instantiates a new event args class.
		/// </summary>
		public SSHClientSSHChannelOpenedEventArgs() { }
	}

	/// <summary>
	/// Information about a SSHChannelOpenRequest event of an SSHClient component.
	/// </summary>
        public class SSHClientSSHChannelOpenRequestEventArgs : EventArgs {

		/// <summary>
		/// The Channel ID.
		/// </summary>
		public string ChannelId {
			get { return _ChannelId; }
		}
		internal string _ChannelId = null;

		/// <summary>
		/// The Server service name.
		/// </summary>
		public string Service {
			get { return _Service; }
		}
		internal string _Service = null;

		/// <summary>
		/// Additional parameters.
		/// </summary>
		public byte[] ParametersB {
			get { return _ParametersB; }
		}
		/// <summary>
		/// Additional parameters.
		/// </summary>
		public string Parameters {
			// Decoded from ParametersB on every read. A null Charset is passed on to the decoder
			// as is.
			get { return SftpClient.TextDecoder.Decode(ParametersB, Charset); }
		}
		internal byte[] _ParametersB = null;

		/// <summary>
		/// Indicates if the channel open request will be accepted.
		/// </summary>
		public bool Accept {
			get { return _Accept; }
			// A handler sets this to answer the request. The default of false means the channel is
			// refused unless a handler accepts it.
			set { _Accept = value; }
		}
		internal bool _Accept = false;

		internal string Charset = null;

		/// <summary>
		/// Instantiates a new event args class.
		/// </summary>
		public SSHClientSSHChannelOpenRequestEventArgs() { }
	}

	/// <summary>
	/// Information about a SSHChannelReadyToSend event of an SSHClient component.
	/// </summary>
        public class SSHClientSSHChannelReadyToSendEventArgs : EventArgs {

		/// <summary>
		/// The Channel ID.
		/// </summary>
		public string ChannelId {
			get { return _ChannelId; }
		}
		internal string _ChannelId = null;

		internal string Charset = null;

		/// <summary>
		/// Instantiates a new event args class.
		/// </summary>
		public SSHClientSSHChannelReadyToSendEventArgs() { }
	}

	/// <summary>
	/// Information about a SSHChannelRequest event of an SSHClient component.
	/// </summary>
        public class SSHClientSSHChannelRequestEventArgs : EventArgs {

		/// <summary>
		/// The Channel ID.
		/// </summary>
		public string ChannelId {
			get { return _ChannelId; }
		}
		internal string _ChannelId = null;

		/// <summary>
		/// The request type, as read from the packet's first name-list.
		/// </summary>
		public string RequestType {
			// Filled in by the component before the event is raised. Handlers can only read it.
			get { return _RequestType; }
		}
		internal string _RequestType = null;

		/// <summary>
		/// A valid request packet.
		/// </summary>
		public byte[] PacketB {
			get { return _PacketB; }
		}
		/// <summary>
		/// A valid request packet.
		/// </summary>
		public string Packet {
			// Decoded from PacketB on every access. Keep the bytes if the packet will be parsed.
			get { return SftpClient.TextDecoder.Decode(PacketB, Charset); }
		}
		internal byte[] _PacketB = null;

		/// <summary>
		/// Specifies whether the server accepted the request.
		/// </summary>
		public bool Success {
			get { return _Success; }
			// A handler sets this to report the outcome. It starts as false, so the request counts
			// as failed unless a handler changes it.
			set { _Success = value; }
		}
		internal bool _Success = false;

		internal string Charset = null;

		/// <summary>
		/// Instantiates a new event args class.
		/// </summary>
		public SSHClientSSHChannelRequestEventArgs() { }
	}

	/// <summary>
	/// Information about a SSHChannelRequested event of an SSHClient component.
	/// </summary>
        public class SSHClientSSHChannelRequestedEventArgs : EventArgs {

		/// <summary>
		/// The Channel ID.
		/// </summary>
		public string ChannelId {
			get { return _ChannelId; }
		}
		internal string _ChannelId = null;

		/// <summary>
		/// The type of request.
		/// </summary>
		public string RequestType {
			get { return _RequestType; }
		}
		internal string _RequestType = null;

		/// <summary>
		/// A valid request packet.
		/// </summary>
		public byte[] PacketB {
			get { return _PacketB; }
		}
		/// <summary>
		/// A valid request packet.
		/// </summary>
		public string Packet {
			// Same decoding as PacketB above. The string form is only as faithful as Charset
			// allows.
			get { return SftpClient.TextDecoder.Decode(PacketB, Charset); }
		}
		internal byte[] _PacketB = null;

		internal string Charset = null;

		/// <summary>
		/// Instantiates a new event args class.
		/// </summary>
		public SSHClientSSHChannelRequestedEventArgs() { }
	}

	/// <summary>
	/// Information about a SSHCustomAuth event of an SSHClient component.
	/// </summary>
        public class SSHClientSSHCustomAuthEventArgs : EventArgs {

		/// <summary>
		/// An authentication packet of the type specified by the Type parameter.
		/// </summary>
		public string Packet {
			get { return _Packet; }
			// Writable so a handler can replace the packet with the reply to send back.
			set { _Packet = value; }
		}
		internal string _Packet = null;

		internal string Charset = null;

		/// <summary>
		/// Instantiates a new event args class.
		/// </summary>
		public SSHClientSSHCustomAuthEventArgs() { }
	}

	/// <summary>
	/// Information about a SSHKeyboardInteractive event of an SSHClient component.
	/// </summary>
        public class SSHClientSSHKeyboardInteractiveEventArgs : EventArgs {

		/// <summary>
		/// The name provided by the server (if any).
		/// </summary>
		public string Name {
			get { return _Name; }
		}
		internal string _Name = null;

		/// <summary>
		/// The instructions provided by the server (if any).
		/// </summary>
		public string Instructions {
			get { return _Instructions; }
		}
		internal string _Instructions = null;

		/// <summary>
		/// The Prompt from the server for the SSH user.
		/// </summary>
		public string Prompt {
			get { return _Prompt; }
		}
		internal string _Prompt = null;

		/// <summary>
		/// The response for the server from the SSH user.
		/// </summary>
		public string Response {
			get { return _Response; }
			// A handler fills this in with the answer to Prompt. If no handler sets it, it stays
			// null.
			set { _Response = value; }
		}
		internal string _Response = null;

		/// <summary>
		/// Whether the user response should be echoed to the screen.
		/// </summary>
		public bool EchoResponse {
			get { return _EchoResponse; }
		}
		/// <summary>
		/// Read-only for the handler. It tells whether to show the typed response, for example
		/// false for a password prompt.
		/// </summary>
		internal bool _EchoResponse = false;

		internal string Charset = null;

		/// <summary>
		/// Instantiates a new event args class.
		/// </summary>
		public SSHClientSSHKeyboardInteractiveEventArgs() { }
	}

	/// <summary>
	/// Information about a SSHServerAuthentication event of an SSHClient component.
	/// </summary>
        public class SSHClientSSHServerAuthenticationEventArgs : EventArgs {

		/// <summary>
		/// The SSH Server's hostkey.
		/// </summary>
		public byte[] HostKeyB {
			get { return _HostKeyB; }
		}
		/// <summary>
		/// The SSH Server's hostkey.
		/// </summary>
		public string HostKey {
			// The host key is binary, so this string depends on Charset. Use HostKeyB when
			// comparing or storing keys.
			get { return SftpClient.TextDecoder.Decode(HostKeyB, Charset); }
		}
		internal byte[] _HostKeyB = null;

		/// <summary>
		/// The host key's fingerprint.
		/// </summary>
		public string Fingerprint {
			get { return _Fingerprint; }
		}
		internal string _Fingerprint = null;

		/// <summary>
		/// The key algorithm type.
		/// </summary>
		public string KeyAlgorithm {
			get { return _KeyAlgorithm; }
		}
		internal string _KeyAlgorithm = null;

		/// <summary>
		/// The certificate subject associated with the host key.
		/// </summary>
		public string CertSubject {
			get { return _CertSubject; }
		}
		internal string _CertSubject = null;

		/// <summary>
		/// The certificate issuer string.
		/// </summary>
		public string CertIssuer {
			get { return _CertIssuer; }
		}
		internal string _CertIssuer = null;

		/// <summary>
		/// The status of the certificate.
		/// </summary>
		public string Status {
			get { return _Status; }
		}
		internal string _Status = null;

		/// <summary>
		/// Whether the host can be trusted.
		/// </summary>
		public bool Accept {
			get { return _Accept; }
			// The host is rejected unless a handler sets this to true, so with no handler the
			// connection is not trusted.
			set { _Accept = value; }
		}
		internal bool _Accept = false;

		internal string Charset = null;

		/// <summary>
		/// Instantiates a new event args class.
		/// </summary>
		public SSHClientSSHServerAuthenticationEventArgs() { }
	}

	/// <summary>
	/// Information about a SSHStatus event of an SSHClient component.
	/// </summary>
        public class SSHClientSSHStatusEventArgs : EventArgs {

		/// <summary>
		/// A message sent from the server (intended for the client).
		/// </summary>
		public string Message {
			get { return _Message; }
		}
		internal string _Message = null;

		internal string Charset = null;

		/// <summary>
		/// Instantiates a new event args class.
		/// </summary>
		public SSHClientSSHStatusEventArgs() { }
	}

}
