using System;
using SftpClient;
using System.Text;
using System.ComponentModel;
namespace nsoftware.RaldaRix
{
/// <summary>
/// License provider for SSHClient. At runtime it returns a license built from a saved key when
/// there is one. In every other case it tries to look up a key and save it into the context, and
/// then returns an empty license instead of throwing, whatever allowExceptions says.
/// </summary>
internal sealed class SSHClientExtraValues : LicenseProvider {
    public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
      ComponentLicense l_context = null;
      // A null context gives no license at all, which differs from the empty ComponentLicense
      // returned further down.
      if (context == null) return null;
      if (context.UsageMode == LicenseUsageMode.Runtime) {
        string l_licenseKey = null;
        try {
          // At runtime only a key saved earlier in the license context is used; a
          // SecurityException from a restricted context is swallowed and the key stays null.
          l_licenseKey = context.GetSavedLicenseKey(type, null);
        }
        catch (System.Security.SecurityException) {
        }
        if (l_licenseKey != null) {
          // The key is stored with a trailing NUL so the byte form ends in a terminator;
          // Encoding.Default is the system ANSI code page, so non-ASCII keys depend on the
          // machine.
          l_context = new ComponentLicense(System.Text.Encoding.Default.GetBytes(l_licenseKey + "\0"));
          // The cast throws InvalidCastException if instance is not an SSHClient, including when
          // it is null.
          SSHClient this_instance = (SSHClient)instance;
          this_instance.RuntimeLicense = l_licenseKey;
        }
        // Only a runtime context that holds a saved key returns early. A design-time context, or a
        // runtime one with no key, falls through to the lookup below.
        if (l_context != null) return l_context;
      }
      if (l_context == null) {
        string l_savedKey = null;
        int lErrCode = 0;
        try {
          // Any exception from the lookup is swallowed, so a failed lookup acts like a missing
          // key; lErrCode is set but never read here.
          l_savedKey = LicenseHelper.f(92, type, ref lErrCode);
        }
        catch (Exception) {
        }
        // The key is saved only when one was found, so a later runtime call can pick it up through
        // GetSavedLicenseKey.
        if (l_savedKey != null) context.SetSavedLicenseKey(type, l_savedKey);
      }
    // This is reached even after a key is saved, so the license returned here never holds key
    // bytes.
    return new ComponentLicense(null);
   }
  }
}

namespace nsoftware.RaldaRix {
	#region Event Args Classes
	/// <summary>
	///   The event arg class of <see cref="SShellConnected" /> event.
	/// </summary>
    public class SShellConnectedEventArgs : EventArgs {
	
		/// <summary>
		///   The status code.
		/// </summary>
		public int StatusCode { get { return _StatusCode; } }
		/// <summary>
		///   A description of the status.
		/// </summary>
		public string Description { get { return _Description; } }
		/// <summary>
		/// Charset is the name passed to TextDecoder2.e by the string-valued properties of these
		/// event classes; null leaves the choice to that decoder.
		/// </summary>
		internal string Charset = null;

		internal int _StatusCode = 0;
		internal string _Description = null;
    }	

	/// <summary>
	///   The event arg class of <see cref="SShellConnectionStatus" /> event.
	/// </summary>
    public class SShellConnectionStatusEventArgs : EventArgs {
	
		/// <summary>
		///   The connection event name.
		/// </summary>
		public string ConnectionEvent { get { return _ConnectionEvent; } }
		/// <summary>
		///   Status code indicating the result.
		/// </summary>
		public int StatusCode { get { return _StatusCode; } }
		/// <summary>
		///   A description of the status.
		/// </summary>
		public string Description { get { return _Description; } }
		internal string Charset = null;

		internal string _ConnectionEvent = null;
		internal int _StatusCode = 0;
		internal string _Description = null;
    }	

	/// <summary>
	///   The event arg class of <see cref="SShellDisconnected" /> event.
	/// </summary>
    public class SShellDisconnectedEventArgs : EventArgs {
	
		/// <summary>
		///   The status code.
		/// </summary>
		public int StatusCode { get { return _StatusCode; } }
		/// <summary>
		///   A description of the status.
		/// </summary>
		public string Description { get { return _Description; } }
		internal string Charset = null;

		internal int _StatusCode = 0;
		internal string _Description = null;
    }	

	/// <summary>
	///   The event arg class of <see cref="SShellError" /> event.
	/// </summary>
    public class SShellErrorEventArgs : EventArgs {
	
		/// <summary>
		///   The error code.
		/// </summary>
		public int ErrorCode { get { return _ErrorCode; } }
		/// <summary>
		///   A description of the error.
		/// </summary>
		public string Description { get { return _Description; } }
		internal string Charset = null;

		internal int _ErrorCode = 0;
		internal string _Description = null;
    }	

	/// <summary>
	///   The event arg class of <see cref="SShellLog" /> event.
	/// </summary>
    public class SShellLogEventArgs : EventArgs {
	
		/// <summary>
		///   Indicates the level being logged [1-3].
		/// </summary>
		public int LogLevel { get { return _LogLevel; } }
		/// <summary>
		///   The traced message.
		/// </summary>
		public string Message { get { return _Message; } }
		/// <summary>
		///   Indicates the type of log entry. Possible values are SEND, RECV, INFO, ERROR.
		/// </summary>
		public string LogType { get { return _LogType; } }
		internal string Charset = null;

		internal int _LogLevel = 0;
		internal string _Message = null;
		internal string _LogType = null;
    }	

	/// <summary>
	///   The event arg class of <see cref="SShellSSHCustomAuth" /> event.
	/// </summary>
    public class SShellSSHCustomAuthEventArgs : EventArgs {
	
		/// <summary>
		///   The SSH userauth request message packet that will be sent by the client.
		/// </summary>
		public string Packet { get { return _Packet; } 
			// Handlers may replace the packet; the setter writes straight into the field the
			// component reads back after the event.
			set { _Packet = value; }
 }
		internal string Charset = null;

		internal string _Packet = null;
    }	

	/// <summary>
	///   The event arg class of <see cref="SShellSSHKeyboardInteractive" /> event.
	/// </summary>
    public class SShellSSHKeyboardInteractiveEventArgs : EventArgs {
	
		/// <summary>
		///   A name from the server that identifies the keyboard interactive challenge.
		/// </summary>
		public string Name { get { return _Name; } }
		/// <summary>
		///   The instructions that came from the server.
		/// </summary>
		public string Instructions { get { return _Instructions; } }
		/// <summary>
		///   The challenge or "prompt" from the server.
		/// </summary>
		public string Prompt { get { return _Prompt; } }
		/// <summary>
		///   The user's response to the challenge.
		/// </summary>
		public string Response { get { return _Response; } 
			// The response is written by the handler and read back by the component once the event
			// returns; a null value is stored as is.
			set { _Response = value; }
 }
		/// <summary>
		///   Whether or not the response should be masked (echoed) while the user is typing.
		/// </summary>
		public bool EchoResponse { get { return _EchoResponse; } }
		internal string Charset = null;

		internal string _Name = null;
		internal string _Instructions = null;
		internal string _Prompt = null;
		internal string _Response = null;
		internal bool _EchoResponse = false;
    }	

	/// <summary>
	///   The event arg class of <see cref="SShellSSHServerAuthentication" /> event.
	/// </summary>
    public class SShellSSHServerAuthenticationEventArgs : EventArgs {
	
		/// <summary>
		///   The server's public key, as binary data.
		/// </summary>
		public byte[] HostKeyB { get { return _HostKeyB; } }
		/// <summary>
		///   This is the HostKeyB property encoded as a String.
		/// </summary>
		public string HostKey { get { return TextDecoder2.e(_HostKeyB, Charset); } }
		/// <summary>
		///   The fingerprint for the hostkey.
		/// </summary>
		public string Fingerprint { get { return _Fingerprint; } }
		/// <summary>
		///   The algorithm of the hostkey.
		/// </summary>
		public string KeyAlgorithm { get { return _KeyAlgorithm; } }
		/// <summary>
		///   If the SSHCert component is used, this property will contain the subject name of the server's certificate.
		/// </summary>
		public string CertSubject { get { return _CertSubject; } }
		/// <summary>
		///   If the SSHCert component is used, this property will contain the issuer of the server's certificate.
		/// </summary>
		public string CertIssuer { get { return _CertIssuer; } }
		/// <summary>
		///   If the SSHCert component is used, this property will describe whether the cert status can be validated.
		/// </summary>
		public string Status { get { return _Status; } }
		/// <summary>
		///   Whether or not the authentication is accepted.
		/// </summary>
		public bool Accept { get { return _Accept; } 
			// Accept starts as false, so the host key is refused unless a handler sets it to true.
			set { _Accept = value; }
 }
		internal string Charset = null;

		internal byte[] _HostKeyB = null;
		internal string _Fingerprint = null;
		internal string _KeyAlgorithm = null;
		internal string _CertSubject = null;
		internal string _CertIssuer = null;
		internal string _Status = null;
		internal bool _Accept = false;
    }	

	/// <summary>
	///   The event arg class of <see cref="SShellSSHStatus" /> event.
	/// </summary>
    public class SShellSSHStatusEventArgs : EventArgs {
	
		/// <summary>
		///   Information about the status of the SSH connection.
		/// </summary>
		public string Message { get { return _Message; } }
		internal string Charset = null;

		internal string _Message = null;
    }	

	/// <summary>
	///   The event arg class of <see cref="SShellStderr" /> event.
	/// </summary>
    public class SShellStderrEventArgs : EventArgs {
	
		/// <summary>
		///   The output received from the remote host's Stderr stream, as binary data.
		/// </summary>
		public byte[] TextB { get { return _TextB; } }
		/// <summary>
		///   This is the TextB property encoded as a String .
		/// </summary>
		public string Text { get { return TextDecoder2.e(_TextB, Charset); } }
		internal string Charset = null;

		internal byte[] _TextB = null;
    }	

	/// <summary>
	///   The event arg class of <see cref="SShellStdout" /> event.
	/// </summary>
    public class SShellStdoutEventArgs : EventArgs {
	
		/// <summary>
		///   The output received from the remote host's Stdout stream, as binary data.
		/// </summary>
		public byte[] TextB { get { return _TextB; } }
		/// <summary>
		///   This is the TextB property encoded as a String .
		/// </summary>
		public string Text { get { return TextDecoder2.e(_TextB, Charset); } }
		internal string Charset = null;

		internal byte[] _TextB = null;
    }	
	#endregion
}
