/*
 * Drives single remote file requests as resumable step machines, and starts other requests through
 * small dispatch wrappers. Each handler reads its current step from the operation's ErrorCode. It
 * sends a request built by FileProtocol and records the returned id with AddRequestId, then on a
 * later pass checks the queued reply through WriteChunkAsync before dequeuing it. Steps are
 * written back to ErrorCode, so a call that finds no reply yet returns and the next call resumes
 * at that step. Any exception becomes the operation's LastException and moves it to step 11, where
 * listeners may be told the result, the step is set to 99 and RemoveOperation drops it.
 */
using System;
using System.Threading.Tasks;

namespace SftpClient {
    internal sealed partial class SftpSession2 : SshChannel {
        /// <summary>
        /// Opens a remote file and then closes the returned handle, in steps 0, 2, 7 and 8; the
        /// close request needs the open reply, so each pass runs only as far as the queued replies
        /// allow.
        /// </summary>
        private async Task ExecuteOperationAsync(SftpConnection operation) {
            try {
                // A failure recorded on an earlier pass is rethrown so it goes through the catch
                // below, which logs it again and moves the operation straight to the finishing
                // step.
                if (operation.LastException != null)
                    throw operation.LastException;
                int step = operation.ErrorCode;

                if (step == 0) {
                    string localPath = operation.UserName;
                    // A UserName that already starts with the normalized separator is used as
                    // given; otherwise BuildFullPath joins it with HostName, and both calls depend
                    // on IsReadOnly.
                    if (!operation.UserName.StartsWith(FileProtocol.NormalizeSeparator(operation.IsReadOnly, "\\"), StringComparison.Ordinal))
                        localPath = FileProtocol.BuildFullPath(operation.IsReadOnly, operation.HostName, operation.UserName);

                    // Besides the operation's own settings, the open request takes a zero offset,
                    // the session field errorCode and the session charset.
                    PacketBuffer openRequest = FileProtocol.CreateOpenRequest(operation.HostName, localPath, operation.Status, 0L, errorCode, operation.Mode, operation.IsAuthenticated, operation.IsReadOnly, "\\", ((SessionBase)GetSession()).GetCharset());
                    // ReadHandleAsync sends the request, and its result is queued as the id the
                    // reply is matched against in step 2.
                    operation.AddRequestId(await ReadHandleAsync(openRequest));
                    operation.ErrorCode = step = 2;
                }

                if (step == 2) {
                    // With no reply queued, pending session errors are awaited; if none is thrown,
                    // step -1 skips the blocks below in this pass while ErrorCode stays 2, so the
                    // next call waits here again.
                    if (operation.GetPacketCount() == 0) {
                        await GetSession().ThrowPendingErrors();
                        step = -1;
                    } else {
                        // Id and reply are peeked rather than removed, so they leave the queues
                        // only after WriteChunkAsync, given 102 for this check, returns without
                        // throwing.
                        int fileId = operation.PeekRequestId();
                        PacketBuffer handle = operation.PeekPacket();
                        await WriteChunkAsync(handle, 102, 0, fileId, "Open remote file");

                        // The block read from the reply is kept in SessionId and written into the
                        // close request in step 7.
                        operation.SessionId = handle.ReadBlock();
                        operation.RemoveRequestId();
                        operation.DequeuePacket();
                        operation.ErrorCode = step = 7;
                    }
                }

                if (step == 7) {
                    // The close request carries only the stored SessionId block after a header
                    // built from 4.
                    PacketBuffer closeRequest = FileProtocol.CreateHeader(4);
                    closeRequest.WriteBlock(operation.SessionId);
                    operation.AddRequestId(await ReadHandleAsync(closeRequest));
                    operation.ErrorCode = step = 8;
                }

                if (step == 8) {
                    if (operation.GetPacketCount() == 0) {
                        // The step is left unchanged, so ErrorCode stays 8 and a later call checks
                        // again for the close reply.
                        await GetSession().ThrowPendingErrors();
                    } else {
                        int handleId = operation.PeekRequestId();
                        PacketBuffer closeHandle = operation.PeekPacket();
                        await WriteChunkAsync(closeHandle, 101, 0, handleId, "Close file handle");

                        operation.RemoveRequestId();
                        operation.DequeuePacket();
                        // Only ErrorCode is set to 11, because the finishing check below reads
                        // ErrorCode and not the local step.
                        operation.ErrorCode = 11;
                    }
                }
            } catch (Exception ex) {
                // Other exceptions are wrapped, so LastException holds an SshException with a code
                // and description for logging.
                operation.LastException = (ex as SshException) ?? new SshException(ex);
                logger.LogError(operation.Banner, operation.LastException.GetCode(), operation.LastException.GetDescription(), operation.Language, operation.UserName);
                operation.ErrorCode = 11;
            }

            // Reached after success or failure; a null LastException reports code 0 and an empty
            // description, and OnFileOpened is called only when Banner is non-empty.
            if (operation.ErrorCode == 11) {
                if (!StringUtil.IsNullOrEmpty(operation.Banner)) {
                    int code = (operation.LastException == null) ? 0 : operation.LastException.GetCode();
                    string desc = (operation.LastException == null) ? "" : operation.LastException.GetDescription();
                    logger.OnFileOpened(operation.Banner, code, desc, operation.UserName, operation.HostName);
                }
                operation.ErrorCode = 99;
                RemoveOperation(operation);
            }
        }

        /// <summary>
        /// With fromCache, the Banner of the newly created request of type 6 is returned and
        /// nothing is dispatched; otherwise the request is awaited through DispatchAsync and an
        /// empty string is returned.
        /// </summary>
        private async Task<string> ListDirectoryAsync(bool fromCache) {
            SftpConnection context = CreateRequest(6);
            if (fromCache)
                return context.Banner;

            await DispatchAsync(context);
            return "";
        }

        /// <summary>
        /// Deletes one path in two steps: step 0 sends a request built from header 13 and the
        /// encoded path, and step 2 checks the reply against 101 and finishes.
        /// </summary>
        private async Task DeleteFileAsync(SftpConnection operation) {
            try {
                if (operation.LastException != null)
                    throw operation.LastException;
                int step = operation.ErrorCode;

                if (step == 0) {
                    string localPath = operation.UserName;
                    if (!operation.UserName.StartsWith(FileProtocol.NormalizeSeparator(operation.IsReadOnly, "\\"), StringComparison.Ordinal))
                        localPath = FileProtocol.BuildFullPath(operation.IsReadOnly, operation.HostName, operation.UserName);

                    PacketBuffer request = FileProtocol.CreateHeader(13);
                    request.WriteEncodedString(localPath, ((SessionBase)GetSession()).GetCharset());
                    operation.AddRequestId(await ReadHandleAsync(request));
                    operation.ErrorCode = step = 2;
                }

                if (step == 2) {
                    if (operation.GetPacketCount() == 0) {
                        // Without a reply, ErrorCode stays 2, so the next call comes back to this
                        // check.
                        await GetSession().ThrowPendingErrors();
                    } else {
                        int fileId = operation.PeekRequestId();
                        PacketBuffer handle = operation.PeekPacket();
                        await WriteChunkAsync(handle, 101, 0, fileId, "File delete");

                        operation.RemoveRequestId();
                        operation.DequeuePacket();
                        operation.ErrorCode = 11;
                    }
                }
            } catch (Exception ex) {
                operation.LastException = (ex as SshException) ?? new SshException(ex);
                logger.LogError(operation.Banner, operation.LastException.GetCode(), operation.LastException.GetDescription(), operation.Language, operation.UserName);
                operation.ErrorCode = 11;
            }

            if (operation.ErrorCode == 11) {
                // Code and description are worked out before the Banner test, giving 0 and an
                // empty string when no exception was recorded.
                int code = (operation.LastException == null) ? 0 : operation.LastException.GetCode();
                string desc = (operation.LastException == null) ? "" : operation.LastException.GetDescription();
                if (!StringUtil.IsNullOrEmpty(operation.Banner))
                    logger.OnFileDeleted(operation.Banner, code, desc, operation.UserName, operation.HostName);
                operation.ErrorCode = 99;
                RemoveOperation(operation);
            }
        }

        private async Task<string> ResolveLocalPathAsync(string inputPath, bool fromCache) {
            // The input path is stored in Comment before the fromCache check, so it is set even
            // when the cached Banner is returned and nothing is dispatched.
            SftpConnection context = CreateRequest(7);
            context.Comment = inputPath;
            if (fromCache)
                return context.Banner;

            await DispatchAsync(context);
            return "";
        }

        /// <summary>
        /// Renames with Comment as the source path and UserName as the target path, in the same
        /// two-step pattern as delete.
        /// </summary>
        private async Task RenameFileAsync(SftpConnection operation) {
            try {
                if (operation.LastException != null)
                    throw operation.LastException;
                int step = operation.ErrorCode;

                if (step == 0) {
                    string sourcePath = operation.Comment;
                    // Only the source gets the separator check; the target on the next lines
                    // always goes through BuildFullPath.
                    if (!operation.Comment.StartsWith(FileProtocol.NormalizeSeparator(operation.IsReadOnly, "\\"), StringComparison.Ordinal))
                        sourcePath = FileProtocol.BuildFullPath(operation.IsReadOnly, operation.HostName, operation.Comment);

                    string targetPath = FileProtocol.BuildFullPath(operation.IsReadOnly, operation.HostName, operation.UserName);
                    PacketBuffer request = FileProtocol.CreateHeader(18);
                    // The target path is written before the source path, both in the session
                    // charset.
                    request.WriteEncodedString(targetPath, ((SessionBase)GetSession()).GetCharset());
                    request.WriteEncodedString(sourcePath, ((SessionBase)GetSession()).GetCharset());
                    operation.AddRequestId(await ReadHandleAsync(request));
                    operation.ErrorCode = step = 2;
                }

                if (step == 2) {
                    if (operation.GetPacketCount() == 0) {
                        await GetSession().ThrowPendingErrors();
                    } else {
                        int fileId = operation.PeekRequestId();
                        PacketBuffer handle = operation.PeekPacket();
                        await WriteChunkAsync(handle, 101, 0, fileId, "File rename");

                        operation.RemoveRequestId();
                        operation.DequeuePacket();
                        operation.ErrorCode = 11;
                    }
                }
            } catch (Exception ex) {
                operation.LastException = (ex as SshException) ?? new SshException(ex);
                logger.LogError(operation.Banner, operation.LastException.GetCode(), operation.LastException.GetDescription(), operation.Language, operation.UserName);
                operation.ErrorCode = 11;
            }

            if (operation.ErrorCode == 11) {
                int code = (operation.LastException == null) ? 0 : operation.LastException.GetCode();
                string desc = (operation.LastException == null) ? "" : operation.LastException.GetDescription();
                if (!StringUtil.IsNullOrEmpty(operation.Banner))
                    logger.OnFileRenamed(operation.Banner, code, desc, operation.UserName, operation.HostName, operation.Comment);
                operation.ErrorCode = 99;
                RemoveOperation(operation);
            }
        }

        private async Task<bool> FileExistsAsync(bool fromCache) {
            // With fromCache this returns false without dispatching; otherwise the result is the
            // IsClosed flag left on the request after DispatchAsync completes.
            SftpConnection context = CreateRequest(20);
            if (fromCache)
                return false;

            await DispatchAsync(context);
            return context.IsClosed;
        }

        /// <summary>
        /// Queries one path and records the outcome in IsClosed; unlike the other step handlers, it
        /// does not rethrow a stored LastException first and sends no listener notification when it
        /// finishes.
        /// </summary>
        private async Task GetPropertiesAsync(SftpConnection operation) {
            try {
                int step = operation.ErrorCode;

                if (step == 0) {
                    string localPath = operation.UserName;
                    if (!localPath.StartsWith(FileProtocol.NormalizeSeparator(operation.IsReadOnly, "\\"), StringComparison.Ordinal))
                        localPath = FileProtocol.BuildFullPath(operation.IsReadOnly, operation.HostName, localPath);

                    PacketBuffer request = FileProtocol.CreateHeader(17);
                    request.WriteEncodedString(localPath, ((SessionBase)GetSession()).GetCharset());
                    // When the session field errorCode is 4 or more, an extra Int32 zero follows
                    // the path.
                    if (errorCode >= 4)
                        request.WriteInt32(0);

                    operation.AddRequestId(await ReadHandleAsync(request));
                    operation.ErrorCode = step = 2;
                }

                if (step == 2) {
                    if (operation.GetPacketCount() == 0) {
                        await GetSession().ThrowPendingErrors();
                    } else {
                        int fileId = operation.PeekRequestId();
                        PacketBuffer handle = operation.PeekPacket();
                        // Here 105 and 2 are passed to the reply check, unlike the 101 and 0 used
                        // for delete and rename.
                        await WriteChunkAsync(handle, 105, 2, fileId, "Get file properties");

                        // Example: a reply whose first byte is 101 and whose Int32 at offset 5 is
                        // 2 gives IsClosed false, and any other value at that offset gives true; a
                        // reply starting with 105 gives true, and any other first byte gives
                        // false.
                        if (ReadFirstByte(handle) == 101)
                            operation.IsClosed = handle.ReadIntAt(5) != 2;
                        else
                            operation.IsClosed = ReadFirstByte(handle) == 105;

                        operation.RemoveRequestId();
                        operation.DequeuePacket();
                        operation.ErrorCode = 11;
                    }
                }
            } catch (Exception ex) {
                operation.LastException = (ex as SshException) ?? new SshException(ex);
                logger.LogError(operation.Banner, operation.LastException.GetCode(), operation.LastException.GetDescription(), operation.Language, operation.UserName);
                operation.ErrorCode = 11;
            }

            if (operation.ErrorCode == 11) {
                // No result is reported to listeners here; the outcome is left in IsClosed and
                // LastException.
                operation.ErrorCode = 99;
                RemoveOperation(operation);
            }
        }

        private async Task<ArchiveEntry> GetDirectoryInfoAsync(bool fromCache) {
            // A non-null cachedDirectory returns at once, so no request is created; with fromCache
            // and no cached value, the request is created but null is returned without
            // dispatching.
            if (cachedDirectory != null)
                return cachedDirectory;

            SftpConnection context = CreateRequest(13);
            if (fromCache)
                return null;

            await DispatchAsync(context);
            // After dispatch, the result is the AuthState value left on the request.
            return context.AuthState;
        }
    }
}
