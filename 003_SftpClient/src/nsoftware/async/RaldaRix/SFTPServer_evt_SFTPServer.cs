/*
 * Event argument classes for an SFTP server, one per event, all built the same way: each public
 * property is backed by an internal underscore field that code in the same assembly fills before
 * raising the event. Read-only properties describe the request or connection to the handler. The
 * few settable properties (StatusCode, Accept, Handle, RealPath, the certificate fields and the
 * GetAttributes attribute fields) are the only members a handler can change on these objects.
 * Every field starts at 0, 0L, false or null, so any settable property a handler leaves alone
 * keeps that default.
 */
using System;

namespace nsoftware.async.RaldaRix {

	/// <summary>
	/// Connection result (ConnectionId, StatusCode, Description) is read-only, while the four Cert*
	/// properties have setters, so a handler can put certificate store type, store, password and
	/// subject on the object; they start as 0 and null.
	/// </summary>
	public class SFTPServerConnectedEventArgs : System.EventArgs {
		public string ConnectionId { get {return _ConnectionId;}}
		public int StatusCode { get {return _StatusCode;}}
		public string Description { get {return _Description;}}
		public int CertStoreType { get {return _CertStoreType;} set {_CertStoreType = value;}}
		public string CertStore { get {return _CertStore;} set {_CertStore = value;}}
		public string CertPassword { get {return _CertPassword;} set {_CertPassword = value;}}
		public string CertSubject { get {return _CertSubject;} set {_CertSubject = value;}}

		/// <summary>
		/// Charset is internal and no public property returns it, so handlers cannot see it; the
		/// same field appears in every class here.
		/// </summary>
		internal string Charset = null;

		internal string _ConnectionId = null;
		internal int _StatusCode = 0;
		internal string _Description = null;
		internal int _CertStoreType = 0;
		internal string _CertStore = null;
		internal string _CertPassword = null;
		internal string _CertSubject = null;
	}

	/// <summary>
	/// Address and Port are read-only. Accept starts false, so a handler that never sets it leaves
	/// this object saying the connection is not accepted.
	/// </summary>
	public class SFTPServerConnectionRequestEventArgs : System.EventArgs {
		public string Address { get {return _Address;}}
		public int Port { get {return _Port;}}
		public bool Accept { get {return _Accept;} set {_Accept = value;}}

		internal string Charset = null;

		internal string _Address = null;
		internal int _Port = 0;
		internal bool _Accept = false;
	}

	/// <summary>
	/// Carries the new directory's path and a full attribute set, all read-only; StatusCode is the
	/// only member a handler can set and starts at 0.
	/// </summary>
	public class SFTPServerDirCreateEventArgs : System.EventArgs {
		public string ConnectionId { get {return _ConnectionId;}}
		public string User { get {return _User;}}
		public string Path { get {return _Path;}}
		public int FileType { get {return _FileType;}}
		public long FileSize { get {return _FileSize;}}
		public string FileOwner { get {return _FileOwner;}}
		public string FileGroup { get {return _FileGroup;}}
		public int FilePermissions { get {return _FilePermissions;}}
		public long FileATime { get {return _FileATime;}}
		public long FileCreateTime { get {return _FileCreateTime;}}
		public long FileMTime { get {return _FileMTime;}}
		/// <summary>
		/// FileAttribBits and FileAttribBitsValid are two separate ints with no link enforced here;
		/// both are passed through as set by the raising code.
		/// </summary>
		public int FileAttribBits { get {return _FileAttribBits;}}
		public int FileAttribBitsValid { get {return _FileAttribBitsValid;}}
		public string OtherAttributes { get {return _OtherAttributes;}}
		/// <summary>
		/// BeforeExec is read-only, so the handler learns its value but cannot change it; it
		/// defaults to false.
		/// </summary>
		public bool BeforeExec { get {return _BeforeExec;}}
		public int StatusCode { get {return _StatusCode;} set {_StatusCode = value;}}

		internal string Charset = null;

		internal string _ConnectionId = null;
		internal string _User = null;
		internal string _Path = null;
		internal int _FileType = 0;
		internal long _FileSize = 0L;
		internal string _FileOwner = null;
		internal string _FileGroup = null;
		internal int _FilePermissions = 0;
		internal long _FileATime = 0L;
		internal long _FileCreateTime = 0L;
		internal long _FileMTime = 0L;
		internal int _FileAttribBits = 0;
		internal int _FileAttribBitsValid = 0;
		internal string _OtherAttributes = null;
		internal bool _BeforeExec = false;
		internal int _StatusCode = 0;
	}

	/// <summary>
	/// Identifies the directory by connection, user and path only; a handler can answer only
	/// through StatusCode.
	/// </summary>
	public class SFTPServerDirListEventArgs : System.EventArgs {
		public string ConnectionId { get {return _ConnectionId;}}
		public string User { get {return _User;}}
		public string Path { get {return _Path;}}
		public bool BeforeExec { get {return _BeforeExec;}}
		public int StatusCode { get {return _StatusCode;} set {_StatusCode = value;}}

		internal string Charset = null;

		internal string _ConnectionId = null;
		internal string _User = null;
		internal string _Path = null;
		internal bool _BeforeExec = false;
		internal int _StatusCode = 0;
	}

	/// <summary>
	/// Same members as SFTPServerDirListEventArgs, read-only except StatusCode.
	/// </summary>
	public class SFTPServerDirRemoveEventArgs : System.EventArgs {
		public string ConnectionId { get {return _ConnectionId;}}
		public string User { get {return _User;}}
		public string Path { get {return _Path;}}
		public bool BeforeExec { get {return _BeforeExec;}}
		public int StatusCode { get {return _StatusCode;} set {_StatusCode = value;}}

		internal string Charset = null;

		internal string _ConnectionId = null;
		internal string _User = null;
		internal string _Path = null;
		internal bool _BeforeExec = false;
		internal int _StatusCode = 0;
	}

	/// <summary>
	/// Unlike the request events, StatusCode here has no setter, so every member of a disconnect is
	/// read-only.
	/// </summary>
	public class SFTPServerDisconnectedEventArgs : System.EventArgs {
		public string ConnectionId { get {return _ConnectionId;}}
		public int StatusCode { get {return _StatusCode;}}
		public string Description { get {return _Description;}}

		internal string Charset = null;

		internal string _ConnectionId = null;
		internal int _StatusCode = 0;
		internal string _Description = null;
	}

	/// <summary>
	/// Reports a failure as a read-only ErrorCode and Description; nothing on this object can be
	/// changed by a handler.
	/// </summary>
	public class SFTPServerErrorEventArgs : System.EventArgs {
		public string ConnectionId { get {return _ConnectionId;}}
		public int ErrorCode { get {return _ErrorCode;}}
		public string Description { get {return _Description;}}

		internal string Charset = null;

		internal string _ConnectionId = null;
		internal int _ErrorCode = 0;
		internal string _Description = null;
	}

	/// <summary>
	/// Handle is read-only here, while in SFTPServerFileOpenEventArgs it is settable; StatusCode is
	/// the only writable member.
	/// </summary>
	public class SFTPServerFileCloseEventArgs : System.EventArgs {
		public string ConnectionId { get {return _ConnectionId;}}
		public string User { get {return _User;}}
		public string Path { get {return _Path;}}
		public string Handle { get {return _Handle;}}
		public int StatusCode { get {return _StatusCode;} set {_StatusCode = value;}}

		internal string Charset = null;

		internal string _ConnectionId = null;
		internal string _User = null;
		internal string _Path = null;
		internal string _Handle = null;
		internal int _StatusCode = 0;
	}

	/// <summary>
	/// Open request with DesiredAccess, Flags and the file's attributes all read-only; a handler
	/// may set Handle and StatusCode.
	/// </summary>
	public class SFTPServerFileOpenEventArgs : System.EventArgs {
		public string ConnectionId { get {return _ConnectionId;}}
		public string User { get {return _User;}}
		public string Path { get {return _Path;}}
		public int DesiredAccess { get {return _DesiredAccess;}}
		public int Flags { get {return _Flags;}}
		public int FileType { get {return _FileType;}}
		public long FileSize { get {return _FileSize;}}
		public string FileOwner { get {return _FileOwner;}}
		public string FileGroup { get {return _FileGroup;}}
		public int FilePermissions { get {return _FilePermissions;}}
		public long FileATime { get {return _FileATime;}}
		public long FileCreateTime { get {return _FileCreateTime;}}
		public long FileMTime { get {return _FileMTime;}}
		public int FileAttribBits { get {return _FileAttribBits;}}
		public int FileAttribBitsValid { get {return _FileAttribBitsValid;}}
		public string OtherAttributes { get {return _OtherAttributes;}}
		/// <summary>
		/// Handle is settable in this class only and starts null; FileRead, FileWrite and FileClose
		/// each expose a Handle of the same string type read-only.
		/// </summary>
		public string Handle { get {return _Handle;} set {_Handle = value;}}
		public bool BeforeExec { get {return _BeforeExec;}}
		public int StatusCode { get {return _StatusCode;} set {_StatusCode = value;}}

		internal string Charset = null;

		internal string _ConnectionId = null;
		internal string _User = null;
		internal string _Path = null;
		internal int _DesiredAccess = 0;
		internal int _Flags = 0;
		internal int _FileType = 0;
		internal long _FileSize = 0L;
		internal string _FileOwner = null;
		internal string _FileGroup = null;
		internal int _FilePermissions = 0;
		internal long _FileATime = 0L;
		internal long _FileCreateTime = 0L;
		internal long _FileMTime = 0L;
		internal int _FileAttribBits = 0;
		internal int _FileAttribBitsValid = 0;
		internal string _OtherAttributes = null;
		internal string _Handle = null;
		internal bool _BeforeExec = false;
		internal int _StatusCode = 0;
	}

	/// <summary>
	/// Describes a read by handle, a long FileOffset and an int Length; this class has no member
	/// holding the data itself.
	/// </summary>
	public class SFTPServerFileReadEventArgs : System.EventArgs {
		public string ConnectionId { get {return _ConnectionId;}}
		public string User { get {return _User;}}
		public string Handle { get {return _Handle;}}
		public long FileOffset { get {return _FileOffset;}}
		/// <summary>
		/// Length is an int while FileOffset is a long, so one read request is bounded by int range
		/// but can start anywhere in a long offset.
		/// </summary>
		public int Length { get {return _Length;}}
		public int StatusCode { get {return _StatusCode;} set {_StatusCode = value;}}

		internal string Charset = null;

		internal string _ConnectionId = null;
		internal string _User = null;
		internal string _Handle = null;
		internal long _FileOffset = 0L;
		internal int _Length = 0;
		internal int _StatusCode = 0;
	}

	/// <summary>
	/// Same shape as the directory remove arguments: path identity plus BeforeExec, with only
	/// StatusCode writable.
	/// </summary>
	public class SFTPServerFileRemoveEventArgs : System.EventArgs {
		public string ConnectionId { get {return _ConnectionId;}}
		public string User { get {return _User;}}
		public string Path { get {return _Path;}}
		public bool BeforeExec { get {return _BeforeExec;}}
		public int StatusCode { get {return _StatusCode;} set {_StatusCode = value;}}

		internal string Charset = null;

		internal string _ConnectionId = null;
		internal string _User = null;
		internal string _Path = null;
		internal bool _BeforeExec = false;
		internal int _StatusCode = 0;
	}

	/// <summary>
	/// Holds both the old Path and NewPath plus an int Flags, all read-only; a handler answers only
	/// through StatusCode.
	/// </summary>
	public class SFTPServerFileRenameEventArgs : System.EventArgs {
		public string ConnectionId { get {return _ConnectionId;}}
		public string User { get {return _User;}}
		public string Path { get {return _Path;}}
		public string NewPath { get {return _NewPath;}}
		public int Flags { get {return _Flags;}}
		public bool BeforeExec { get {return _BeforeExec;}}
		public int StatusCode { get {return _StatusCode;} set {_StatusCode = value;}}

		internal string Charset = null;

		internal string _ConnectionId = null;
		internal string _User = null;
		internal string _Path = null;
		internal string _NewPath = null;
		internal int _Flags = 0;
		internal bool _BeforeExec = false;
		internal int _StatusCode = 0;
	}

	/// <summary>
	/// Gives handle and long FileOffset for a write but, unlike the read arguments, no Length, and
	/// no data member either.
	/// </summary>
	public class SFTPServerFileWriteEventArgs : System.EventArgs {
		public string ConnectionId { get {return _ConnectionId;}}
		public string User { get {return _User;}}
		public string Handle { get {return _Handle;}}
		public long FileOffset { get {return _FileOffset;}}
		public bool BeforeExec { get {return _BeforeExec;}}
		public int StatusCode { get {return _StatusCode;} set {_StatusCode = value;}}

		internal string Charset = null;

		internal string _ConnectionId = null;
		internal string _User = null;
		internal string _Handle = null;
		internal long _FileOffset = 0L;
		internal bool _BeforeExec = false;
		internal int _StatusCode = 0;
	}

	/// <summary>
	/// Mirror image of SFTPServerSetAttributesEventArgs: here every attribute property has a
	/// setter, so a handler fills in type, size, owner, group, permissions, times and attribute
	/// bits; only ConnectionId, User, Path and Flags are read-only, and there is no BeforeExec.
	/// </summary>
	public class SFTPServerGetAttributesEventArgs : System.EventArgs {
		public string ConnectionId { get {return _ConnectionId;}}
		public string User { get {return _User;}}
		public string Path { get {return _Path;}}
		public int Flags { get {return _Flags;}}
		public int FileType { get {return _FileType;} set {_FileType = value;}}
		public long FileSize { get {return _FileSize;} set {_FileSize = value;}}
		public string FileOwner { get {return _FileOwner;} set {_FileOwner = value;}}
		public string FileGroup { get {return _FileGroup;} set {_FileGroup = value;}}
		public int FilePermissions { get {return _FilePermissions;} set {_FilePermissions = value;}}
		public long FileATime { get {return _FileATime;} set {_FileATime = value;}}
		public long FileCreateTime { get {return _FileCreateTime;} set {_FileCreateTime = value;}}
		/// <summary>
		/// The three time values are longs defaulting to 0L, so a handler that sets only some of
		/// them leaves the rest at zero.
		/// </summary>
		public long FileMTime { get {return _FileMTime;} set {_FileMTime = value;}}
		public int FileAttribBits { get {return _FileAttribBits;} set {_FileAttribBits = value;}}
		public int FileAttribBitsValid { get {return _FileAttribBitsValid;} set {_FileAttribBitsValid = value;}}
		public string OtherAttributes { get {return _OtherAttributes;} set {_OtherAttributes = value;}}
		/// <summary>
		/// StatusCode is settable alongside the attributes, so a handler can return attribute
		/// values and a status on the same object.
		/// </summary>
		public int StatusCode { get {return _StatusCode;} set {_StatusCode = value;}}

		internal string Charset = null;

		internal string _ConnectionId = null;
		internal string _User = null;
		internal string _Path = null;
		internal int _Flags = 0;
		internal int _FileType = 0;
		internal long _FileSize = 0L;
		internal string _FileOwner = null;
		internal string _FileGroup = null;
		internal int _FilePermissions = 0;
		internal long _FileATime = 0L;
		internal long _FileCreateTime = 0L;
		internal long _FileMTime = 0L;
		internal int _FileAttribBits = 0;
		internal int _FileAttribBitsValid = 0;
		internal string _OtherAttributes = null;
		internal int _StatusCode = 0;
	}

	/// <summary>
	/// Log entry with an int LogLevel, a string LogType and the Message, all read-only.
	/// </summary>
	public class SFTPServerLogEventArgs : System.EventArgs {
		public string ConnectionId { get {return _ConnectionId;}}
		public int LogLevel { get {return _LogLevel;}}
		public string Message { get {return _Message;}}
		public string LogType { get {return _LogType;}}

		internal string Charset = null;

		internal string _ConnectionId = null;
		internal int _LogLevel = 0;
		internal string _Message = null;
		internal string _LogType = null;
	}

	/// <summary>
	/// OriginalPath and ControlFlags come in read-only; RealPath is settable and starts null, so a
	/// handler that does not assign it leaves RealPath null.
	/// </summary>
	public class SFTPServerResolvePathEventArgs : System.EventArgs {
		public string ConnectionId { get {return _ConnectionId;}}
		public string User { get {return _User;}}
		public string OriginalPath { get {return _OriginalPath;}}
		public int ControlFlags { get {return _ControlFlags;}}
		public string RealPath { get {return _RealPath;} set {_RealPath = value;}}
		public int StatusCode { get {return _StatusCode;} set {_StatusCode = value;}}

		internal string Charset = null;

		internal string _ConnectionId = null;
		internal string _User = null;
		internal string _OriginalPath = null;
		internal int _ControlFlags = 0;
		internal string _RealPath = null;
		internal int _StatusCode = 0;
	}

	/// <summary>
	/// Carries the same attribute set as SFTPServerDirCreateEventArgs and
	/// SFTPServerFileOpenEventArgs, but all of it read-only; a handler can only set StatusCode.
	/// </summary>
	public class SFTPServerSetAttributesEventArgs : System.EventArgs {
		public string ConnectionId { get {return _ConnectionId;}}
		public string User { get {return _User;}}
		public string Path { get {return _Path;}}
		public int FileType { get {return _FileType;}}
		public long FileSize { get {return _FileSize;}}
		public string FileOwner { get {return _FileOwner;}}
		public string FileGroup { get {return _FileGroup;}}
		public int FilePermissions { get {return _FilePermissions;}}
		public long FileATime { get {return _FileATime;}}
		public long FileCreateTime { get {return _FileCreateTime;}}
		public long FileMTime { get {return _FileMTime;}}
		public int FileAttribBits { get {return _FileAttribBits;}}
		public int FileAttribBitsValid { get {return _FileAttribBitsValid;}}
		public string OtherAttributes { get {return _OtherAttributes;}}
		public bool BeforeExec { get {return _BeforeExec;}}
		public int StatusCode { get {return _StatusCode;} set {_StatusCode = value;}}

		internal string Charset = null;

		internal string _ConnectionId = null;
		internal string _User = null;
		internal string _Path = null;
		internal int _FileType = 0;
		internal long _FileSize = 0L;
		internal string _FileOwner = null;
		internal string _FileGroup = null;
		internal int _FilePermissions = 0;
		internal long _FileATime = 0L;
		internal long _FileCreateTime = 0L;
		internal long _FileMTime = 0L;
		internal int _FileAttribBits = 0;
		internal int _FileAttribBitsValid = 0;
		internal string _OtherAttributes = null;
		internal bool _BeforeExec = false;
		internal int _StatusCode = 0;
	}

	/// <summary>
	/// Two read-only strings, ConnectionId and Message, with nothing a handler can set.
	/// </summary>
	public class SFTPServerSSHStatusEventArgs : System.EventArgs {
		public string ConnectionId { get {return _ConnectionId;}}
		public string Message { get {return _Message;}}

		internal string Charset = null;

		internal string _ConnectionId = null;
		internal string _Message = null;
	}

	/// <summary>
	/// User, Service, AuthMethod, AuthParam and KeyAlgorithm are read-only; Accept, PartialSuccess,
	/// AvailableMethods and HomeDir have setters.
	/// </summary>
	public class SFTPServerSSHUserAuthRequestEventArgs : System.EventArgs {
		public string ConnectionId { get {return _ConnectionId;}}
		public string User { get {return _User;}}
		public string Service { get {return _Service;}}
		public string AuthMethod { get {return _AuthMethod;}}
		public string AuthParam { get {return _AuthParam;}}
		/// <summary>
		/// Accept and PartialSuccess both start false, so an untouched handler leaves both false on
		/// this object.
		/// </summary>
		public bool Accept { get {return _Accept;} set {_Accept = value;}}
		public bool PartialSuccess { get {return _PartialSuccess;} set {_PartialSuccess = value;}}
		/// <summary>
		/// AvailableMethods and HomeDir are strings starting null, unchanged unless a handler
		/// assigns them.
		/// </summary>
		public string AvailableMethods { get {return _AvailableMethods;} set {_AvailableMethods = value;}}
		public string HomeDir { get {return _HomeDir;} set {_HomeDir = value;}}
		public string KeyAlgorithm { get {return _KeyAlgorithm;}}

		internal string Charset = null;

		internal string _ConnectionId = null;
		internal string _User = null;
		internal string _Service = null;
		internal string _AuthMethod = null;
		internal string _AuthParam = null;
		internal bool _Accept = false;
		internal bool _PartialSuccess = false;
		internal string _AvailableMethods = null;
		internal string _HomeDir = null;
		internal string _KeyAlgorithm = null;
	}
}
