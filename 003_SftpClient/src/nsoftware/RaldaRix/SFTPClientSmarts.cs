/*
 * Event argument classes for an SFTP client, one per event it can raise: connection and status
 * changes, directory entries, transfer start, progress and end, errors, logging and SSH
 * authentication steps. Values arrive through internal fields that code in the same assembly fills
 * before raising the event, and public properties expose them, mostly read-only. Packet, Response,
 * Accept and Cancel also have setters, so a handler can change them. Every class carries a Charset
 * field, and the two byte-array properties, HostKeyB and TextB, are turned into text by passing it
 * with the bytes to TextDecoder2.GetString.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Design;
using SftpClient;
namespace nsoftware.RaldaRix {
#region Event Classes
	#region SFTPClient
	
	/// <summary>
	/// Fields are internal rather than private so the raising code can fill them directly; public
	/// callers see only getters, so a handler cannot change the status it is told about.
	/// </summary>
	public class SFTPClientConnectedEventArgs: EventArgs {

		/// <summary>
		/// Unused inside this class; it keeps every event argument class in the same shape, though
		/// only the host-key and transfer classes read it.
		/// </summary>
		internal string Charset = null;
		
		internal int _StatusCode = 0;
		public int StatusCode { 
			get { return _StatusCode; }
		}
		
		internal string _Description = null;
		public string Description { 
			get { return _Description; }
		}
	}
	
	
	public class SFTPClientConnectionStatusEventArgs: EventArgs {

		internal string Charset = null;
		
		internal string _ConnectionEvent = null;
		public string ConnectionEvent { 
			get { return _ConnectionEvent; }
		}
		
		internal int _StatusCode = 0;
		public int StatusCode { 
			get { return _StatusCode; }
		}
		
		internal string _Description = null;
		public string Description { 
			get { return _Description; }
		}
	}
	
	public class SFTPClientDirListEventArgs: EventArgs {

		internal string Charset = null;
		
		internal string _DirEntry = null;
		public string DirEntry { 
			get { return _DirEntry; }
		}
		
		internal string _FileName = null;
		public string FileName { 
			get { return _FileName; }
		}
		
		internal bool _IsDir = false;
		public bool IsDir { 
			get { return _IsDir; }
		}
		
		internal long _FileSize = 0;
		public long FileSize { 
			get { return _FileSize; }
		}
		
		internal string _FileTime = null;
		public string FileTime { 
			get { return _FileTime; }
		}
		
		internal bool _IsSymlink = false;
		public bool IsSymlink { 
			get { return _IsSymlink; }
		}
	}
	
	public class SFTPClientDisconnectedEventArgs: EventArgs {

		internal string Charset = null;
		
		internal int _StatusCode = 0;
		public int StatusCode { 
			get { return _StatusCode; }
		}
		
		internal string _Description = null;
		public string Description { 
			get { return _Description; }
		}
	}
	
	
	public class SFTPClientEndTransferEventArgs: EventArgs {

		internal string Charset = null;
		
		/// <summary>
		/// An int with no named values here; the same field appears on the start, progress and end
		/// transfer arguments, so a handler can match the three events of one transfer.
		/// </summary>
		internal int _Direction = 0;
		public int Direction { 
			get { return _Direction; }
		}
		
		internal string _LocalFile = null;
		public string LocalFile { 
			get { return _LocalFile; }
		}
		
		internal string _RemoteFile = null;
		public string RemoteFile { 
			get { return _RemoteFile; }
		}
	}
	
	
	public class SFTPClientErrorEventArgs: EventArgs {

		internal string Charset = null;

		internal int _ErrorCode = 0;
		public int ErrorCode { 
			get { return _ErrorCode; }
		}

		internal string _Description = null;
		public string Description { 
			get { return _Description; }
		}
		
		internal string _LocalFile = null;
		public string LocalFile { 
			get { return _LocalFile; }
		}
		
		internal string _RemoteFile = null;
		public string RemoteFile { 
			get { return _RemoteFile; }
		}
	}
	
	public class SFTPClientLogEventArgs: EventArgs {

		internal string Charset = null;
		
		internal int _LogLevel = 0;
		public int LogLevel { 
			get { return _LogLevel; }
		}
		
		internal string _Message = null;
		public string Message { 
			get { return _Message; }
		}
		
		internal string _LogType = null;
		public string LogType { 
			get { return _LogType; }
		}
	}
	
	
	public class SFTPClientSSHCustomAuthEventArgs: EventArgs {

		internal string Charset = null;
		
		/// <summary>
		/// The only member of this class, and it has a setter, so the handler both reads the
		/// incoming packet and writes back a replacement in the same object.
		/// </summary>
		internal string _Packet = null;
		public string Packet {
			get { return _Packet; }
			set { _Packet = value; }
		}
	}
	
	
	public class SFTPClientSSHKeyboardInteractiveEventArgs: EventArgs {

		internal string Charset = null;
		
		internal string _Name = null;
		public string Name { 
			get { return _Name; }
		}
		
		internal string _Instructions = null;
		public string Instructions { 
			get { return _Instructions; }
		}
		
		internal string _Prompt = null;
		public string Prompt { 
			get { return _Prompt; }
		}
		
		/// <summary>
		/// Starts null; unlike Name, Instructions, Prompt and EchoResponse, it has a setter, so a
		/// handler can fill it in for the prompt it was shown.
		/// </summary>
		internal string _Response = null;
		public string Response {
			get { return _Response; }
			set { _Response = value; }
		}
		
		internal bool _EchoResponse = false;
		public bool EchoResponse { 
			get { return _EchoResponse; }
		}
	}

	public class SFTPClientSSHServerAuthenticationEventArgs : EventArgs {

		internal string Charset = null;

		/// <summary>
		/// Raw key bytes; HostKey below is derived from them and holds no copy of its own.
		/// </summary>
		internal byte[] _HostKeyB = null;
		public byte[] HostKeyB {
			get { return _HostKeyB;}
		}

		/// <summary>
		/// Not stored: each read decodes HostKeyB again with the current Charset, so reading it
		/// twice does the work twice, and a change to Charset changes the result.
		/// </summary>
		public string HostKey { 
			get { return TextDecoder2.GetString(HostKeyB,Charset);}
		}
		
		internal string _Fingerprint = null;
		public string Fingerprint { 
			get { return _Fingerprint; }
		}
		
		internal string _KeyAlgorithm = null;
		public string KeyAlgorithm { 
			get { return _KeyAlgorithm; }
		}
		
		internal string _CertSubject = null;
		public string CertSubject { 
			get { return _CertSubject; }
		}
		
		internal string _CertIssuer = null;
		public string CertIssuer { 
			get { return _CertIssuer; }
		}
		
		internal string _Status = null;
		public string Status { 
			get { return _Status; }
		}
		
		/// <summary>
		/// Starts false, so a handler that never sets it leaves the key not accepted.
		/// </summary>
		internal bool _Accept = false;
		public bool Accept {
			get { return _Accept; }
			set { _Accept = value; }
		}
	}
	
	public class SFTPClientSSHStatusEventArgs: EventArgs {

		internal string Charset = null;
		
		internal string _Message = null;
		public string Message { 
			get { return _Message; }
		}
	}
	
	public class SFTPClientStartTransferEventArgs: EventArgs {
		
		internal string Charset = null;

		internal int _Direction = 0;
		public int Direction { 
			get { return _Direction; }
		}
		
		internal string _LocalFile = null;
		public string LocalFile { 
			get { return _LocalFile; }
		}
		
		internal string _RemoteFile = null;
		public string RemoteFile { 
			get { return _RemoteFile; }
		}
	}
	
	public class SFTPClientTransferEventArgs: EventArgs {

		internal string Charset = null;
		
		internal int _Direction = 0;
		public int Direction { 
			get { return _Direction; }
		}

		internal string _LocalFile = null;
		public string LocalFile { 
			get { return _LocalFile; }
		}

		internal string _RemoteFile = null;
		public string RemoteFile { 
			get { return _RemoteFile; }
		}

		internal long _BytesTransferred = 0;
		public long BytesTransferred { 
			get { return _BytesTransferred; }
		}

		/// <summary>
		/// An int; with no other code here, a handler sees whatever the raising code stored, and 0
		/// until it sets a value.
		/// </summary>
		internal int _PercentDone = 0;
		public int PercentDone { 
			get { return _PercentDone; }
		}

		/// <summary>
		/// Only TextB and Text expose this buffer; Text decodes it on each read, like HostKey
		/// above.
		/// </summary>
		internal byte[] _TextB = null;

		public byte[] TextB {
			get { return _TextB;}
		}

		public string Text { 
			get { return TextDecoder2.GetString(TextB,Charset);}
		}
		
		/// <summary>
		/// Starts false; a handler sets it to true to flag the transfer in progress. No code in
		/// this class acts on it.
		/// </summary>
		internal bool _Cancel = false;
		public bool Cancel {
			get { return _Cancel; }
			set { _Cancel = value; }
		}
	}
	#endregion
    #endregion
} // namespace
