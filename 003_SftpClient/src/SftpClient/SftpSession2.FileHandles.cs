/*
 * Runs remote file requests (opening, closing and a space query) as resumable state machines whose
 * progress is stored in each operation's ErrorCode, plus small helpers that queue new requests
 * through CreateRequest and DispatchAsync. At state 0 the request packet is built and sent, and
 * the number returned by ReadHandleAsync is queued on the operation. At state 2 the matching reply
 * is consumed once one is queued; otherwise the method returns, so a later call can resume. Any
 * exception is stored on the operation as an SshException and moves it to 11. Each state machine
 * then turns 11 into 99 and calls RemoveOperation, so finished and failed operations both leave
 * the session. The space query stores its results in the shared bytesSent and bytesReceived
 * fields.
 */
using System;
using System.Threading.Tasks;

namespace SftpClient
{
    internal sealed partial class SftpSession2 : SshChannel
    {
        /// <summary>
        /// Re-entered with the same operation until it reaches 99; which block runs depends on the
        /// ErrorCode left by the previous call.
        /// </summary>
        private async Task OpenFileAsync(SftpConnection operation)
        {
            try
            {
                // The local state copy lets the send block fall straight through into the reply
                // block in the same call, without waiting for another invocation.
                int state = operation.ErrorCode;
                if (state == 0)
                {
                    // Uses the operation's IsFlushing flag to choose between 4 and 3, and passes
                    // the session charset so the path is encoded consistently with the rest of the
                    // session.
                    PacketBuffer request = FileProtocol.CreateOpenRequest(operation.HostName, operation.UserName, operation.IsFlushing ? 4 : 3, 0L, this.errorCode, operation.Mode, operation.IsAuthenticated, operation.IsReadOnly, "\\", ((SessionBase)this.GetSession()).GetCharset());
                    int requestNumber = await this.ReadHandleAsync(request);
                    // The request number is queued before ErrorCode moves to 2, so the reply block
                    // always finds a number to pair with the first queued packet.
                    operation.AddRequestId(requestNumber);
                    operation.ErrorCode = 2;
                    state = 2;
                }
                if (state == 2)
                {
                    if (operation.GetPacketCount() == 0)
                    {
                        // If this returns normally, ErrorCode stays 2 and the operation stays
                        // registered, so a later call with a queued reply can finish it; anything
                        // it throws reaches the catch below and ends the operation.
                        await this.GetSession().ThrowPendingErrors();
                    }
                    else
                    {
                        int requestNumber = operation.PeekRequestId();
                        PacketBuffer reply = operation.PeekPacket();
                        await this.WriteChunkAsync(reply, 102, 0, requestNumber, "Open remote file");
                        // The block read from the reply becomes the operation's Signature;
                        // CloseFileAsync later writes that same Signature into its request.
                        operation.Signature = reply.ReadBlock();
                        operation.RemoveRequestId();
                        // The request number and the packet are both removed, keeping the two
                        // queues aligned for any later reply.
                        operation.DequeuePacket();
                        operation.ErrorCode = 11;
                    }
                }
            }
            catch (Exception ex)
            {
                if (ex is SshException)
                {
                    operation.LastException = (SshException)ex;
                }
                else
                {
                    operation.LastException = new SshException(ex);
                }
                this.logger.u(operation.Banner, operation.LastException.y(), operation.LastException.b(), operation.Language, operation.UserName);
                // Forcing 11 here sends failed operations through the same removal step as
                // successful ones.
                operation.ErrorCode = 11;
            }
            if (operation.ErrorCode == 11)
            {
                operation.ErrorCode = 99;
                this.RemoveOperation(operation);
            }
        }

        /// <summary>
        /// Dispatches the buffered pendingData as a type 25 request, then clears the field only
        /// after DispatchAsync completes.
        /// </summary>
        private async Task FlushBufferAsync()
        {
            SftpConnection operation;
            operation = this.CreateRequest(25);
            operation.Signature = this.pendingData;
            await this.DispatchAsync(operation);
            this.pendingData = null;
        }

        /// <summary>
        /// Same as FlushBufferAsync, but it sends the caller's array and leaves pendingData
        /// untouched.
        /// </summary>
        private async Task WriteBytesAsync(byte[] data)
        {
            SftpConnection operation;
            operation = this.CreateRequest(25);
            operation.Signature = data;
            await this.DispatchAsync(operation);
        }

        /// <summary>
        /// Uses the same 0 → 2 → 11 → 99 progression as OpenFileAsync, but sends only a header plus
        /// the operation's Signature and reads nothing from the reply.
        /// </summary>
        private async Task CloseFileAsync(SftpConnection operation)
        {
            try
            {
                int state = operation.ErrorCode;
                if (state == 0)
                {
                    PacketBuffer request = FileProtocol.CreateHeader(4);
                    request.WriteBlock(operation.Signature);
                    int requestNumber = await this.ReadHandleAsync(request);
                    operation.AddRequestId(requestNumber);
                    operation.ErrorCode = 2;
                    state = 2;
                }
                if (state == 2)
                {
                    if (operation.GetPacketCount() == 0)
                    {
                        await this.GetSession().ThrowPendingErrors();
                    }
                    else
                    {
                        int requestNumber = operation.PeekRequestId();
                        PacketBuffer reply = operation.PeekPacket();
                        await this.WriteChunkAsync(reply, 101, 0, requestNumber, "Close Handle");
                        operation.RemoveRequestId();
                        operation.DequeuePacket();
                        operation.ErrorCode = 11;
                    }
                }
            }
            catch (Exception ex)
            {
                if (ex is SshException)
                {
                    operation.LastException = (SshException)ex;
                }
                else
                {
                    operation.LastException = new SshException(ex);
                }
                this.logger.u(operation.Banner, operation.LastException.y(), operation.LastException.b(), operation.Language, operation.UserName);
                operation.ErrorCode = 11;
            }
            if (operation.ErrorCode == 11)
            {
                operation.ErrorCode = 99;
                this.RemoveOperation(operation);
            }
        }

        /// <summary>
        /// When fromCache is true, it returns the Banner of the newly created operation without
        /// dispatching it. Otherwise it dispatches the operation and returns an empty string, so
        /// callers get nothing from the return value in that case.
        /// </summary>
        private async Task<string> ReadStatusAsync(bool fromCache)
        {
            string result;
            SftpConnection operation;
            operation = this.CreateRequest(16);
            operation.HostName = this.localRoot;
            if (fromCache)
            {
                result = operation.Banner;
                return result;
            }
            await this.DispatchAsync(operation);
            result = "";
            return result;
        }

        /// <summary>
        /// Follows the same cache-or-dispatch pattern as ReadStatusAsync, with request type 3 and
        /// no host name set.
        /// </summary>
        private async Task<string> GetCurrentDirectoryAsync(bool fromCache)
        {
            string result;
            SftpConnection operation;
            operation = this.CreateRequest(3);
            if (fromCache)
            {
                result = operation.Banner;
                return result;
            }
            await this.DispatchAsync(operation);
            result = "";
            return result;
        }

        private async Task<string> GetRealPathAsync(bool canonical, bool fromCache)
        {
            string result;
            SftpConnection operation;
            // The canonical flag chooses the request type: true gives 4 and false gives 5.
            operation = this.CreateRequest(canonical ? 4 : 5);
            if (fromCache)
            {
                result = operation.Banner;
                return result;
            }
            await this.DispatchAsync(operation);
            result = "";
            return result;
        }

        private async Task GetFileSystemStatsAsync(SftpConnection operation)
        {
            try
            {
                int state = operation.ErrorCode;
                if (state == 0)
                {
                    PacketBuffer request = FileProtocol.CreateHeader(200);
                    request.WriteString("statvfs@openssh.com");
                    request.WriteEncodedString(operation.HostName, ((SftpVersionInfo)this).S());
                    int requestNumber = await this.ReadHandleAsync(request);
                    operation.AddRequestId(requestNumber);
                    operation.ErrorCode = 2;
                    state = 2;
                }
                if (state == 2)
                {
                    if (operation.GetPacketCount() == 0)
                    {
                        await this.GetSession().ThrowPendingErrors();
                        // Setting state to -1 skips every later block in this call, while
                        // ErrorCode stays 2 so the next call waits again.
                        state = -1;
                    }
                    else
                    {
                        int requestNumber = operation.PeekRequestId();
                        PacketBuffer reply = operation.PeekPacket();
                        try
                        {
                            await this.WriteChunkAsync(reply, 201, 0, requestNumber, "Statvfs");
                            // The reply carries eleven 64-bit values; only the first, third and
                            // fourth are kept, and the rest are read only to move past them.
                            long blockSize = reply.ReadInt64();
                            reply.ReadInt64();
                            long totalBlocks = reply.ReadInt64();
                            long freeBlocks = reply.ReadInt64();
                            reply.ReadInt64();
                            reply.ReadInt64();
                            reply.ReadInt64();
                            reply.ReadInt64();
                            reply.ReadInt64();
                            reply.ReadInt64();
                            reply.ReadInt64();
                            // The values are blocks times block size; for example, a block size of
                            // 4096 with 250 free and 1000 total blocks gives bytesSent 1,024,000
                            // and bytesReceived 4,096,000.
                            this.bytesSent = freeBlocks * blockSize;
                            this.bytesReceived = totalBlocks * blockSize;
                            operation.ErrorCode = 11;
                            state = 11;
                        }
                        catch (SshException ex)
                        {
                            // Both figures are zeroed, so a failed parse never leaves values from
                            // an earlier query in place.
                            this.bytesReceived = 0L;
                            this.bytesSent = 0L;
                            this.logger.O(ex.GetHashCode(), ex.b());
                            operation.LastException = ex;
                        }
                        // Only the failure path reaches here; a statvfs error sets LastException,
                        // which leads to state 3 and the fallback request.
                        if (state != 11)
                        {
                            operation.RemoveRequestId();
                            operation.DequeuePacket();
                            if (operation.LastException != null)
                            {
                                operation.ErrorCode = 3;
                                state = 3;
                            }
                            else
                            {
                                operation.ErrorCode = 11;
                                state = 11;
                            }
                        }
                    }
                }
                // The fallback reuses the same host name and encoding as the first request, and
                // queues its own request number.
                if (state == 3)
                {
                    PacketBuffer request = FileProtocol.CreateHeader(200);
                    request.WriteString("space-available");
                    request.WriteEncodedString(operation.HostName, ((SftpVersionInfo)this).S());
                    int requestNumber = await this.ReadHandleAsync(request);
                    operation.AddRequestId(requestNumber);
                    operation.ErrorCode = 4;
                    state = 4;
                }
                if (state == 4)
                {
                    if (operation.GetPacketCount() == 0)
                    {
                        await this.GetSession().ThrowPendingErrors();
                        state = -1;
                    }
                    else
                    {
                        int requestNumber = operation.PeekRequestId();
                        PacketBuffer reply = operation.PeekPacket();
                        try
                        {
                            await this.WriteChunkAsync(reply, 201, 0, requestNumber, "Query avaliable space");
                            // The reply holds four 64-bit values followed by a 32-bit value, which
                            // is read but not used.
                            long bytesOnDevice = reply.ReadInt64();
                            long unusedOnDevice = reply.ReadInt64();
                            long bytesAvailableToUser = reply.ReadInt64();
                            long unusedAvailableToUser = reply.ReadInt64();
                            reply.ReadInt32();
                            // Device figures take priority and user figures are used only when the
                            // device value is 0; for example, unusedOnDevice 0 and
                            // unusedAvailableToUser 500 give bytesSent 500.
                            this.bytesSent = unusedOnDevice > 0L ? unusedOnDevice : unusedAvailableToUser;
                            this.bytesReceived = bytesOnDevice > 0L ? bytesOnDevice : bytesAvailableToUser;
                            // Clearing the error recorded by the failed statvfs attempt keeps the
                            // check below from rethrowing it once the fallback succeeds.
                            operation.LastException = null;
                        }
                        catch (SshException ex)
                        {
                            this.bytesReceived = 0L;
                            this.bytesSent = 0L;
                            operation.LastException = ex;
                        }
                        operation.RemoveRequestId();
                        operation.DequeuePacket();
                        operation.ErrorCode = 11;
                        state = 11;
                    }
                }
                // A remaining error is rethrown into the outer catch, which ends the operation
                // with that exception recorded.
                if (state == 11 && operation.LastException != null)
                {
                    throw operation.LastException;
                }
            }
            catch (Exception ex)
            {
                if (ex is SshException)
                {
                    operation.LastException = (SshException)ex;
                }
                else
                {
                    operation.LastException = new SshException(ex);
                }
                this.logger.u(operation.Banner, operation.LastException.y(), operation.LastException.b(), operation.Language, operation.UserName);
                operation.ErrorCode = 11;
            }
            if (operation.ErrorCode == 11)
            {
                operation.ErrorCode = 99;
                this.RemoveOperation(operation);
            }
        }
    }
}
