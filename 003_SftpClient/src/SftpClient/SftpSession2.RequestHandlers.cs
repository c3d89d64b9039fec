/*
 * Serves incoming file requests and drives queued remote-write transfers. Each request handler
 * reads its fields from the PacketBuffer in a fixed order and hands them to proxySession, which
 * reports its outcome through a one-element status array. A zero status sends a typed reply, with
 * the request id written at offset 5, through ReadHandleAsync, and any other status goes to
 * PumpAsync. ProcessTransferAsync is a state machine keyed on SftpConnection.ErrorCode: it opens
 * the remote file, keeps up to five write requests outstanding, matches queued replies to request
 * ids in order, and finally marks the transfer 99 and removes it.
 */
using System;
using System.IO;
using System.Threading.Tasks;

namespace SftpClient {

	internal sealed partial class SftpSession2 : SshChannel {

		#region HandleStatAsync
		private async Task HandleStatAsync(PacketBuffer packet) {
			int id = packet.ReadInt32();
			string path = packet.ReadEncoded("UTF-8");
			// Which fields are present depends on retryCount, so the reads must stay in this
			// order. Here flags is read only when retryCount exceeds 3; otherwise it keeps the
			// default.
			int flags = 65535;
			if (retryCount > 3)
			{
				flags = packet.ReadInt32();
			}
			bool byHandle = ReadFirstByte(packet) == 8;
			// The array acts as an out parameter. If proxySession is null it stays 0, so a success
			// reply goes out with default attributes.
			int[] status = new int[1];
			ArchiveEntry attributes = new ArchiveEntry();
			if (proxySession != null) proxySession.OT(path, byHandle, flags, attributes, status);
			if (status[0] == 0)
			{
				PacketBuffer reply = FileProtocol.CreateHeader(105);
				reply.WriteIntAt(5, id);
				attributes.Write(reply, retryCount);
				await ReadHandleAsync(reply);
			}
			else
			{
				await PumpAsync(id, status[0]);
			}
		}
		#endregion

		#region HandleRemoveFileAsync
		private async Task HandleRemoveFileAsync(PacketBuffer packet) {
			int id = packet.ReadInt32();
			string path = packet.ReadEncoded("UTF-8");
			int[] status = new int[1];
			if (proxySession != null) proxySession.Op(path, status);
			await PumpAsync(id, status[0]);
		}
		#endregion

		#region HandleRenameAsync
		private async Task HandleRenameAsync(PacketBuffer packet) {
			int id = packet.ReadInt32();
			string oldPath = packet.ReadEncoded("UTF-8");
			string newPath = packet.ReadEncoded("UTF-8");
			int flags = 0;
			if (retryCount > 3)
			{
				flags = packet.ReadInt32();
			}
			int[] status = new int[1];
			if (proxySession != null) proxySession.OT(oldPath, newPath, flags, status);
			await PumpAsync(id, status[0]);
		}
		#endregion

		#region HandleRemoveDirectoryAsync
		private async Task HandleRemoveDirectoryAsync(PacketBuffer packet) {
			int id = packet.ReadInt32();
			string path = packet.ReadEncoded("UTF-8");
			int[] status = new int[1];
			if (proxySession != null) proxySession.OO(path, status);
			await PumpAsync(id, status[0]);
		}
		#endregion

		#region HandleMakeDirectoryAsync
		private async Task HandleMakeDirectoryAsync(PacketBuffer packet) {
			int id = packet.ReadInt32();
			string path = packet.ReadEncoded("UTF-8");
			ArchiveEntry attributes = new ArchiveEntry(packet, retryCount);
			int[] status = new int[1];
			if (proxySession != null) proxySession.Z(path, attributes, status);
			await PumpAsync(id, status[0]);
		}
		#endregion

		#region HandleSetStatAsync
		private async Task HandleSetStatAsync(PacketBuffer packet) {
			int id = packet.ReadInt32();
			string path = packet.ReadEncoded("UTF-8");
			bool byHandle = ReadFirstByte(packet) == 10;
			ArchiveEntry attributes = new ArchiveEntry(packet, retryCount);
			int[] status = new int[1];
			if (proxySession != null) proxySession.Z(path, byHandle, attributes, status);
			await PumpAsync(id, status[0]);
		}
		#endregion

		#region HandleOpenAsync
		private async Task HandleOpenAsync(PacketBuffer packet) {
			int id = packet.ReadInt32();
			string path = packet.ReadEncoded("UTF-8");
			int access = 0;
			// Access is read only from retryCount 5 upward, which is a higher threshold than the
			// other handlers use. It comes before openFlags in the packet.
			if (retryCount >= 5)
			{
				access = packet.ReadInt32();
			}
			int openFlags = packet.ReadInt32();
			ArchiveEntry attributes = new ArchiveEntry(packet, retryCount);
			int[] status = new int[1];
			// If proxySession is null, the status stays 0 and this empty handle is what gets
			// returned.
			string[] handle = new string[] { "" };
			if (proxySession != null) proxySession.H(path, access, openFlags, attributes, handle, status);
			if (status[0] == 0)
			{
				PacketBuffer reply = FileProtocol.CreateHeader(102);
				reply.WriteIntAt(5, id);
				reply.WriteString(handle[0]);
				await ReadHandleAsync(reply);
			}
			else
			{
				await PumpAsync(id, status[0]);
			}
		}
		#endregion

		#region HandleReadAsync
		private async Task HandleReadAsync(PacketBuffer packet) {
			int id = packet.ReadInt32();
			string handle = packet.ReadDecoded();
			long offset = packet.ReadInt64();
			int length = packet.ReadInt32();
			// The length is clamped before allocation. For example, -4 becomes 0, and 1,000,000
			// with a bufferCapacity of 32768 becomes 32768.
			if (length < 0)
			{
				length = 0;
			}
			else if (length > bufferCapacity)
			{
				length = bufferCapacity;
			}
			int[] status = new int[1];
			byte[] buffer = new byte[length];
			int bytesRead = proxySession == null ? 0 : proxySession.Op(handle, offset, length, buffer, status);
			if (status[0] == 0)
			{
				PacketBuffer reply = FileProtocol.CreateHeader(103);
				reply.WriteIntAt(5, id);
				// Only bytesRead bytes are sent, so a short read gives a shorter reply than the
				// requested length.
				reply.WriteBlockRange(buffer, 0, bytesRead);
				await ReadHandleAsync(reply);
			}
			else
			{
				await PumpAsync(id, status[0]);
			}
		}
		#endregion

		#region HandleWriteAsync
		private async Task HandleWriteAsync(PacketBuffer packet) {
			int id = packet.ReadInt32();
			string handle = packet.ReadDecoded();
			long offset = packet.ReadInt64();
			byte[] data = packet.ReadBlock();
			int[] status = new int[1];
			// The write is awaited before the status reply, so the reply reflects the finished
			// write.
			if (proxySession != null) await proxySession.OO(handle, data, offset, status);
			await PumpAsync(id, status[0]);
		}
		#endregion

		#region ProcessTransferAsync
		/// <summary>
		/// Each call performs one state step. It returns false when state 2 or 4 has no usable
		/// queued reply, and in that case the state is left unchanged.
		/// </summary>
		private async Task<bool> ProcessTransferAsync(SftpConnection operation) {
			bool result = true;
			switch (operation.ErrorCode)
			{
				// State 0 chooses between opening the file and writing straight away, depending on
				// whether a SessionId already exists.
				case 0:
					if (operation.SessionId == null)
					{
						operation.ErrorCode = 1;
						goto case 1;
					}
					operation.ErrorCode = 3;
					goto case 3;
				case 1:
					{
						PacketBuffer openRequest = FileProtocol.BuildOpenRequest(operation.HostName, operation.UserName, operation.Status, operation.BytesReceived, errorCode, requestId, 2, streamMode, "\\", ((SessionBase)GetSession()).GetCharset());
						// The open request's id is queued so that state 2 can match the reply
						// against it.
						int openId = await ReadHandleAsync(openRequest);
						operation.AddRequestId(openId);
						operation.ErrorCode = 2;
						break;
					}
				case 2:
					{
						if (operation.GetPacketCount() == 0)
						{
							result = false;
							break;
						}
						int expectedId = operation.PeekRequestId();
						bool opened = true;
						PacketBuffer reply = operation.PeekPacket();
						// On an SshException, MaxPacketSize counts consecutive failures and a
						// login is retried. The sixth consecutive failure rethrows, and earlier
						// failures return to state 1 to resend the open.
						try
						{
							await WriteChunkAsync(reply, 102, 0, expectedId, "Open remote file");
						}
						catch (SshException ex)
						{
							opened = false;
							operation.MaxPacketSize++;
							await LoginAsync(operation.HostName, operation.UserName);
							if (operation.MaxPacketSize > 5) throw ex;
						}
						if (opened)
						{
							// A successful open resets the failure count, and the reply's block
							// becomes the SessionId used for writes.
							operation.MaxPacketSize = 0;
							operation.SessionId = reply.ReadBlock();
						}
						operation.RemoveRequestId();
						operation.DequeuePacket();
						if (opened) operation.ErrorCode = 3; else operation.ErrorCode = 1;
						// The cache key is HostName and UserName concatenated with no separator.
						if (opened) StoreCacheEntry(string.Concat(operation.HostName, operation.UserName), false, operation.SessionId);
						break;
					}
				case 3:
					// At most five write requests are outstanding at once, and writing stops once
					// Offset reaches Timeout, which acts as the total length here. An IOException
					// skips the counter updates and is passed on to the caller.
					while (operation.GetRequestIdCount() < 5 && operation.Offset < operation.Timeout)
					{
						// The chunk is the remaining length capped at bufferCapacity. For example,
						// a Timeout of 100000 and an Offset of 98304 with capacity 32768 gives
						// 1696.
						int chunkLength = operation.Timeout - (int)operation.Offset > bufferCapacity ? bufferCapacity : operation.Timeout - (int)operation.Offset;
						PacketBuffer writeRequest = FileProtocol.CreateTransformRequest(operation.SessionId, operation.BytesReceived, operation.Nonce, (int)operation.Offset, chunkLength, requestId, greetingBytes, commandBytes);
						int writeId = await ReadHandleAsync(writeRequest);
						operation.BytesReceived += chunkLength;
						operation.Offset += chunkLength;
						operation.AddRequestId(writeId);
					}
					// If nothing is outstanding and Offset already equals Timeout, for example
					// when Timeout is 0, the transfer finishes here without ever entering state 4.
					operation.ErrorCode = 4;
					if (operation.GetRequestIdCount() == 0 && operation.Offset == operation.Timeout)
					{
						operation.ErrorCode = 99;
						RemoveOperation(operation);
					}
					break;
				case 4:
					{
						if (operation.GetPacketCount() == 0)
						{
							result = false;
							break;
						}
						int expectedId = operation.PeekRequestId();
						// When the queued reply's int at offset 1 is greater than the oldest
						// outstanding id, the step returns false and waits.
						if (expectedId < operation.PeekPacket().ReadIntAt(1))
						{
							result = false;
							break;
						}
						PacketBuffer reply = operation.PeekPacket();
						// Exceptions from this call are not caught here, so the request id and the
						// packet stay queued.
						await WriteChunkAsync(reply, 101, 0, expectedId, "Write remote file");
						operation.RemoveRequestId();
						operation.DequeuePacket();
						int index = -1;
						bool[] cancel = new bool[1];
						try
						{
							// These fields hold the transfer's values only while logger.T runs.
							// The finally block resets them even if the call throws.
							lastActivityTicks = operation.BytesSent;
							sessionTag = operation.HostName;
							logger.T(operation.Banner, 0, operation.Language, operation.UserName, operation.HostName, operation.Offset, index, operation.Nonce, cancel);
						}
						finally
						{
							lastActivityTicks = 0L;
							sessionTag = "";
						}
						// While requests remain outstanding the state stays 4. Once none remain, a
						// completed transfer is removed, and otherwise state 3 sends more chunks.
						if (operation.GetRequestIdCount() == 0)
						{
							if (operation.Offset == operation.Timeout)
							{
								operation.ErrorCode = 99;
								RemoveOperation(operation);
							}
							else
							{
								operation.ErrorCode = 3;
							}
						}
						break;
					}
				// State 99 and any unknown value do nothing and return true.
				default:
					break;
			}
			return result;
		}
		#endregion
	}
}
