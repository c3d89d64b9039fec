/*
 * Declares a string hash helper, a three-field record struct and the interfaces the SftpClient
 * namespace uses for services and event callbacks. The service interfaces cover session opening, a
 * byte sink, RSA key handling, a symmetric cipher, logging and remote file operations. The event
 * interfaces fall into two groups. Most extend ISshEvents and add Int32-first connect, disconnect
 * and error callbacks. IConnectionEvents, ISessionEvents and ISftpEvents stand alone, and their
 * connection callbacks take a leading string.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
/// <summary>
/// Hashes a string to 32 bits by folding in each UTF-16 code unit with XOR and then multiplying by
/// a fixed constant.
/// </summary>
internal sealed class StringHashing {
	internal static UInt32 ComputeStringHash(String s) {
		// A null string keeps this default and yields 0. An empty string skips the loop and yields
		// the starting constant, so null and empty always hash apart.
		UInt32 hashcode = default(UInt32);
		if (s != null) {
			hashcode = 0x811C9DC5;
			Int32 i = 0;
			while (i < s.Length) {
				// The XOR comes before the multiply, so each char changes the value that the
				// multiplication then spreads. The product overflows UInt32 and depends on
				// unchecked arithmetic to wrap modulo 2^32. For example, "A" hashes to (0x41 ^
				// 0x811C9DC5) * 16777619, keeping only the low 32 bits.
				hashcode = ((UInt32)s[i]^hashcode) * 16777619;
				i++;
			}
		}
		return hashcode;
	}
}
namespace SftpClient {
	/// <summary>
	/// A plain struct of two pointer-sized values and a 32-bit length. C# structs get sequential
	/// layout by default, so this field order is also the memory order. Its total size differs
	/// between 32-bit and 64-bit processes because IntPtr does.
	/// </summary>
	struct NativeRecord {
		public System.IntPtr Handle;
		public System.Int32 Length;
		public System.IntPtr Pointer;
	}
	#region Wrapper Interfaces
	/// <summary>
	/// WriteFileChunkAsync in IFileOperations is the only other Task-returning member, so
	/// completion or failure of opening is reported through the returned Task.
	/// </summary>
	interface ISessionOpener {
		System.Threading.Tasks.Task OpenSessionAsync(CertificateContext p0, CertificateContext p1, string p2, string p3, System.Collections.Generic.List<System.String> p4, byte[] p5, System.Collections.Generic.List<System.Byte[]> p6);
	}
	/// <summary>
	/// The write members return nothing; bytes only come back out as one array from ReadAll.
	/// </summary>
	interface IDataSink {
		void WriteNamed(string p0, byte[] p1);
		void WriteBlock(byte[] p0, int p1, int p2, bool p3);
		void Flush();
		byte[] ReadAll();
	}
	/// <summary>
	/// Key material moves in and out as System.Security.Cryptography.RSAParameters values, whether
	/// set, read back or generated. The transform members work on byte arrays plus string and flag
	/// options.
	/// </summary>
	interface IKeyProvider {
		void SetParameters(System.Security.Cryptography.RSAParameters p0);
		void Clear();
		System.Security.Cryptography.RSAParameters GetParameters();
		System.Security.Cryptography.RSAParameters GenerateParameters(Int32 p0);
		byte[] Encrypt(byte[] p0, Boolean p1, byte[] p2, string p3, string p4);
		byte[] Decrypt(byte[] p0, Boolean p1, byte[] p2, string p3, string p4);
		byte[] Sign(byte[] p0, string p1, Boolean p2, string p3, Int32 p4);
		Boolean Verify(byte[] p0, byte[] p1, string p2, Boolean p3, string p4, Int32 p5, Boolean p6);
	}
	/// <summary>
	/// Configuration arrives in a single Initialize call that takes the standard CipherMode and
	/// PaddingMode enums. The Final variants keep the same array, two-int, flag shape as Encrypt
	/// and Decrypt.
	/// </summary>
	interface ICipher {
		void Initialize(string p0, byte[] p1, byte[] p2, Boolean p3, System.Security.Cryptography.CipherMode p4, System.Security.Cryptography.PaddingMode p5, string p6);
		byte[] Encrypt(byte[] p0, Int32 p1, Int32 p2, Boolean p3);
		byte[] Decrypt(byte[] p0, Int32 p1, Int32 p2, Boolean p3);
		void TransformInPlace(byte[] p0, Int32 p1, byte[] p2, Boolean p3);
		byte[] EncryptFinal(byte[] p0, int p1, int p2, bool p3);
		byte[] DecryptFinal(byte[] p0, int p1, int p2, bool p3);
	}
	/// <summary>
	/// Every member takes an Int32 first; LogData carries two byte arrays alongside their string
	/// forms and two more Int32 values.
	/// </summary>
	interface ILogSink {
		void Log(Int32 p0, string p1);
		void LogDetail(Int32 p0, string p1, string p2, Boolean p3, String p4, String p5, String p6);
		void LogProgress(Int32 p0, Int32 p1);
		void LogData(byte[] p0, String p1, byte[] p2, String p3, Int32 p4, Int32 p5);
	}
	/// <summary>
	/// Adds connection lifecycle and stdout/stderr callbacks on top of ISshEvents. Its member list
	/// is identical to IStatusEvents, so one class can satisfy both with a single set of methods.
	/// </summary>
	interface IClientEvents : ISshEvents {
		void FireConnected(Int32 p0, string p1);
		void FireConnectionStatus(string p0, Int32 p1, string p2);
		void FireDisconnected(Int32 p0, string p1);
		void FireError(Int32 p0, string p1);
		void FireStderr(Byte[] p0);
		void FireStdout(Byte[] p0);
	}
	/// <summary>
	/// Every member except LogPacket ends with an Int32[] argument, and the entry-related members
	/// pass ArchiveEntry objects. ReadFileChunk is the only member with a non-void, non-Task
	/// result.
	/// </summary>
	interface IFileOperations {
		void ExpandPathPattern(string p0, Int32 p1, string[] p2, string[] p3, Int32[] p4);
		void StatEntry(string p0, Boolean p1, Int32 p2, ArchiveEntry p3, Int32[] p4); 
		void SetEntryAttributes(string p0, Boolean p1, ArchiveEntry p2, Int32[] p3);
		void CreateDirectory(string p0, ArchiveEntry p1, Int32[] p2);
		void CheckDirectory(string p0, Int32[] p1);
		void OpenDirectory(string p0, string[] p1, Int32[] p2);
		void ReadDirectoryEntry(string p0, string[] p1, ArchiveEntry p2, Int32[] p3);
		void OpenFile(string p0, Int32 p1, Int32 p2, ArchiveEntry p3, string[] p4, Int32[] p5);
		void CloseHandle(string p0, Int32[] p1);
		Int32 ReadFileChunk(String p0, Int64 p1, Int32 p2, Byte[] p3, Int32[] p4);
		System.Threading.Tasks.Task WriteFileChunkAsync(string p0, System.Byte[] p1, System.Int64 p2, System.Int32[] p3);
		void RenameFile(string p0, string p1, Int32 p2, Int32[] p3);
		void RemoveFile(String p0, Int32[] p1);
		void LogPacket(PacketBuffer p0, Boolean p1);
	}
	/// <summary>
	/// Uses On names and does not extend ISshEvents. Even so, OnKeyboardInteractive, OnLog and
	/// OnServerAuthentication have the same parameter lists as the matching ISshEvents members.
	/// </summary>
	interface IFileEvents {
		void OnConnected(Int32 p0, string p1);
		void OnDisconnected(Int32 p0, string p1);
		void OnConnectionStatus(string p0, Int32 p1, string p2);
		void OnError(Int32 p0, string p1);
		void OnStatusMessage(string p0, string p1);
		void OnKeyboardInteractive(string p0, string p1, string p2, string[] p3, Boolean p4);
		void OnStatus(string p0);
		void OnLog(Int32 p0, string p1, string p2);
		void OnServerAuthentication(byte[] p0, string p1, string p2, string p3, string p4, string p5, Boolean[] p6);
	}
	/// <summary>
	/// Repeats the five ISshEvents members with identical signatures but does not inherit
	/// ISshEvents. An implementer therefore converts to ISshEvents only if it also lists that
	/// interface.
	/// </summary>
	interface IConnectionEvents {
		void FireConnected(string p0, Int32 p1, string p2);
		void FireConnectionRequest(string p0, Int32 p1, Boolean[] p2);
		void FireDataIn(string p0, Byte[] p1, Boolean p2);
		void FireDisconnected(string p0, Int32 p1, string p2);
		void FireError(string p0, Int32 p1, string p2);
		void FireSSHKeyboardInteractive(string p0, string p1, string p2, string[] p3, Boolean p4);
		void FireSSHStatus(string p0);
		void FireLog(Int32 p0, string p1, string p2);
		void FireSSHServerAuthentication(Byte[] p0, string p1, string p2, string p3, string p4, string p5, Boolean[] p6);
		void FireSSHCustomAuth(string[] p0);
		void FireReconnectAttempt(String p0, Int32 p1, Int32 p2, Int32 p3, Int32 p4, Int32 p5, Int32 p6, Int32 p7, Boolean[] p8);
	}
	/// <summary>
	/// Every member starts with a string. FireSSHStatus and FireLog carry one more string than
	/// their ISshEvents counterparts, so they are distinct shapes and not the shared ones.
	/// </summary>
	interface ISessionEvents {
		void FireConnectionRequest(string p0, Int32 p1, Boolean[] p2);
		void FireConnected(string p0, Int32 p1, string p2, Int32[] p3, string[] p4, string[] p5, string[] p6);
		void FireDisconnected(string p0, Int32 p1, string p2);
		void FireError(string p0, Int32 p1, string p2);
		void FireSSHChannelClosed(string p0, string p1);
		void FireSSHChannelDataIn(string p0, String p1, Byte[] p2);
		void FireSSHChannelOpened(string p0, String p1);
		void FireSSHChannelOpenRequest(string p0, String p1, String p2, Byte[] p3, Boolean[] p4);
		void FireSSHChannelRequest(string p0, String p1, String p2, Byte[] p3, Boolean[] p4);
		void FireSSHChannelRequested(string p0, String p1, String p2, Byte[] p3);
		void FireSSHChannelReadyToSend(string p0, String p1);
		void FireSSHChannelEOF(string p0, String p1);
		void FireSSHServiceRequest(string p0, string p1, Boolean[] p2);
		void FireSSHStatus(string p0, string p1);
		void FireLog(string p0, Int32 p1, string p2, string p3);
		/// <summary>
		/// Differs from the ISftpEvents member of the same name, which has an extra String[] before
		/// its final String.
		/// </summary>
		void FireSSHUserAuthRequest(string p0, String p1, String p2, String p3, String p4, Boolean[] p5, Boolean[] p6, String[] p7, String p8);
		void FireSSHTunnelRequested(String p0, Int32 p1, String p2, Int32[] p3, Boolean[] p4);
		void FireSSHTunnelClosed(String p0, String p1, Int32 p2);
	}
	/// <summary>
	/// Shares its connection and error shapes with IClientEvents and adds the transfer and
	/// directory-listing callbacks.
	/// </summary>
	interface ITransferEvents : ISshEvents {
		void FireConnected(Int32 p0, string p1);
		void FireConnectionStatus(string p0, Int32 p1, string p2);
		void FireDirList(string p0, string p1, Boolean p2, Int64 p3, string p4, Boolean p5);
		void FireDisconnected(Int32 p0, string p1);
		void FireEndTransfer(Int32 p0, string p1, string p2);
		void FireError(Int32 p0, string p1, string p2, string p3);
		void FireStartTransfer(Int32 p0, string p1, string p2);
		void FireTransfer(Int32 p0, string p1, string p2, Int64 p3, Int32 p4, Byte[] p5, Boolean[] p6);
	}
	/// <summary>
	/// Its channel callbacks start with a single string, where the ISessionEvents versions take two
	/// strings before the data.
	/// </summary>
	interface IChannelNotifier : ISshEvents {
		void FireConnected(Int32 p0, string p1);
		void FireConnectionStatus(string p0, Int32 p1, string p2);
		void FireDisconnected(Int32 p0, string p1);
		void FireError(Int32 p0, string p1);
		void FireSSHChannelClosed(string p0);
		void FireSSHChannelData(string p0, Byte[] p1, Boolean p2);
		void FireSSHChannelOpenRequest(string p0, String p1, Byte[] p2, Boolean[] p3);
		void FireSSHChannelOpened(string p0);
		void FireSSHChannelRequest(string p0, String p1, Byte[] p2, Boolean[] p3);
		void FireSSHChannelRequested(string p0, String p1, Byte[] p2);
		void FireSSHChannelReadyToSend(string p0);
		void FireSSHChannelEOF(string p0);
	}
	/// <summary>
	/// Base callbacks inherited by IClientEvents, ITransferEvents, IChannelNotifier, IStatusEvents,
	/// IFileTransferEvents and ITunnelEvents. It appears after several of them, which C# allows
	/// because declaration order in a namespace doesn't matter.
	/// </summary>
	interface ISshEvents {
		void FireSSHKeyboardInteractive(string p0, string p1, string p2, string[] p3, Boolean p4);
		void FireSSHStatus(string p0);
		void FireLog(Int32 p0, string p1, string p2);
		void FireSSHServerAuthentication(Byte[] p0, string p1, string p2, string p3, string p4, string p5, Boolean[] p6);
		void FireSSHCustomAuth(string[] p0);
	}
	interface IStatusEvents : ISshEvents {
		void FireConnected(Int32 p0, string p1);
		void FireConnectionStatus(string p0, Int32 p1, string p2);
		void FireDisconnected(Int32 p0, string p1);
		void FireError(Int32 p0, string p1);
		void FireStderr(Byte[] p0);
		void FireStdout(Byte[] p0);
	}
	/// <summary>
	/// Every member from FireResolvePath onward ends with an Int32[] argument. FireSetAttributes
	/// and FireDirCreate have exactly the same parameter list.
	/// </summary>
	interface ISftpEvents {
		void FireConnectionRequest(string p0, Int32 p1, Boolean[] p2);
		void FireConnected(string p0, Int32 p1, string p2, Int32[] p3, string[] p4, string[] p5, string[] p6);
		void FireDisconnected(string p0, Int32 p1, string p2);
		void FireError(string p0, Int32 p1, string p2);
		void FireSSHStatus(string p0, string p1);
		void FireLog(string p0, Int32 p1, string p2, string p3);
		void FireSSHUserAuthRequest(string p0, String p1, String p2, String p3, String p4, Boolean[] p5, Boolean[] p6, String[] p7, String[] p8, String p9);
		void FireResolvePath(string p0, String p1, String p2, Int32 p3, String[] p4, Int32[] p5);
		void FireGetAttributes(string p0, String p1, String p2, Int32 p3, Int32[] p4, Int64[] p5, String[] p6, String[] p7, Int32[] p8, Int64[] p9, Int64[] p10, Int64[] p11, Int32[] p12, Int32[] p13, String[] p14, Int32[] p15);
		void FireSetAttributes(string p0, String p1, String p2, Int32 p3, Int64 p4, String p5, String p6, Int32 p7, Int64 p8, Int64 p9, Int64 p10, Int32 p11, Int32 p12, String p13, Boolean p14, Int32[] p15);
		void FireDirList(string p0, String p1, String p2, Boolean p3, Int32[] p4);
		void FireDirCreate(string p0, String p1, String p2, Int32 p3, Int64 p4, String p5, String p6, Int32 p7, Int64 p8, Int64 p9, Int64 p10, Int32 p11, Int32 p12, String p13, Boolean p14, Int32[] p15);
		void FireDirRemove(string p0, String p1, String p2, Boolean p3, Int32[] p4);
		void FireFileOpen(string p0, String p1, String p2, Int32 p3, Int32 p4, Int32 p5, Int64 p6, String p7, String p8, Int32 p9, Int64 p10, Int64 p11, Int64 p12, Int32 p13, Int32 p14, String p15, String[] p16, Boolean p17, Int32[] p18);
		void FireFileRead(string p0, String p1, String p2, Int64 p3, Int32 p4, Int32[] p5);
		void FireFileWrite(string p0, String p1, String p2, Int64 p3, Boolean p4, Int32[] p5);
		void FireFileRename(string p0, String p1, String p2, String p3, Int32 p4, Boolean p5, Int32[] p6);
		void FireFileRemove(string p0, String p1, String p2, Boolean p3, Int32[] p4);
		void FireFileClose(string p0, String p1, String p2, String p3, Int32[] p4);
	}
	/// <summary>
	/// FireError, FireStartTransfer, FireTransfer and FireEndTransfer carry more strings than the
	/// ITransferEvents members of the same names. A class implementing both interfaces therefore
	/// needs separate overloads for them.
	/// </summary>
	interface IFileTransferEvents : ISshEvents {
		void FireConnected(Int32 p0, string p1);
		void FireConnectionStatus(string p0, Int32 p1, string p2);
		void FireDisconnected(Int32 p0, string p1);
		void FireError(Int32 p0, string p1, string p2, string p3, string p4);
		void FireStartTransfer(Int32 p0, string p1, string p2, string p3, String[] p4);
		void FireTransfer(Int32 p0, string p1, string p2, string p3, Int64 p4, Int32 p5, Byte[] p6);
		void FireEndTransfer(Int32 p0, string p1, string p2, string p3);
	}
	/// <summary>
	/// Matches IChannelNotifier except that FireSSHChannelOpenRequest has its own longer parameter
	/// list. It also adds FireReconnectAttempt, with the same signature as in IConnectionEvents.
	/// </summary>
	interface ITunnelEvents : ISshEvents {
		void FireConnected(Int32 p0, string p1);
		void FireConnectionStatus(string p0, Int32 p1, string p2);
		void FireDisconnected(Int32 p0, string p1);
		void FireError(Int32 p0, string p1);
		void FireSSHChannelClosed(string p0);
		void FireSSHChannelData(string p0, Byte[] p1, Boolean p2);
		void FireSSHChannelOpened(string p0);
		void FireSSHChannelOpenRequest(string p0, String p1, String p2, Int32 p3, String p4, Int32 p5, Boolean[] p6);
		void FireSSHChannelRequest(string p0, String p1, Byte[] p2, Boolean[] p3);
		void FireSSHChannelRequested(string p0, String p1, Byte[] p2);
		void FireSSHChannelEOF(string p0);
		void FireReconnectAttempt(String p0, Int32 p1, Int32 p2, Int32 p3, Int32 p4, Int32 p5, Int32 p6, Int32 p7, Boolean[] p8);
        void FireSSHChannelReadyToSend(string p0);
    }
	#endregion
}
