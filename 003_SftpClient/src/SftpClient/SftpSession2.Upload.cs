/*
 * Drives one upload or append job as a resumable state machine whose current state is kept in
 * Job.ErrorCode, and answers a few incoming protocol requests. Each call to ProcessPortAsync runs
 * states back to back until it has to wait for a reply, then returns; the next call re-enters at
 * the stored state. Each request gets an id from ReadHandleAsync, queued on the job, and the
 * following state pairs it with the queued reply through WriteChunkAsync. Errors are stored in
 * Job.LastException and force state 11, which closes the job, fires end and result events, marks
 * it 99 and removes it. PumpAsync builds the status replies that the directory and handle handlers
 * fall back on.
 */
using System;
using System.IO;
using System.Threading.Tasks;

namespace SftpClient {
   internal sealed partial class SftpSession2 : SshChannel {

      /// <summary>
      /// Advances an upload operation by one or more steps, depending on its current state.
      /// </summary>
      internal async Task ProcessPortAsync(SftpConnection Job) {
         // Any exception from any state lands in the catch below, which records it and forces
         // state 11 so the finishing block closes and reports the job.
         try {
            // A failure stored on an earlier call is rethrown at once, sending the job straight to
            // the finishing path instead of running more states.
            if (Job.LastException != null) throw Job.LastException;
            bool done = false;
            // Stops when a state must wait for a reply, when writes are still unacknowledged, or
            // at an unknown state.
            while (!done) {
               switch (Job.ErrorCode) {
                  case 0: {
                     // One-element array lets CreateUploadStream hand back the local file size.
                     long[] fileSizeHolder = new long[1];
                     AttributeSet sink = null;
                     try {
                        // A stream already on the job is used as is; only without one is a local
                        // stream opened from Job.Language at Job.Position.
                        if (Job.SecondaryTransport == null) {
                           sink = TransferItem.CreateUploadStream(Job.Language, fileSizeHolder, Job.Position);
                        }
                     } catch (SshException) {
                        if (sink != null) {
                           try {
                              sink.Close();
                           } catch (IOException) {
                           }
                        }
                        throw;
                     }
                     // Remote writes start at the resume position unless state 4 later replaces
                     // it.
                     Job.BytesReceived = Job.Position;
                     // Status 4 goes straight to opening the remote file (state 3); status 5 first
                     // asks for the remote file's properties (states 1 and 2).
                     if (Job.Status == 4) Job.ErrorCode = 3; else if (Job.Status == 5) Job.ErrorCode = 1;
                     SshException errorA = null;
                     try {
                        if (Job.SecondaryTransport != null) {
                           try {
                              // The caller's stream is advanced past the part already sent; a
                              // failed skip becomes SshException 305 so the cleanup below runs.
                              if (Job.Position > 0L) Job.SecondaryTransport.Skip(Job.Position);
                           } catch (IOException) {
                              throw new SshException(305, "Failed to skip '" + Job.Position + "' bytes for upload stream.");
                           }
                           Job.ShouldCloseStreams = logger.IsCloseStreamsEnabled();
                           try {
                              // WindowSize is the total that progress is measured against; for
                              // Status 4 with Position 100 and 900 bytes left it is 1000. A
                              // failure to get the length leaves WindowSize unchanged.
                              Job.WindowSize = Job.SecondaryTransport.GetLength() + (Job.Status == 4 ? Job.Position : 0L);
                           } catch (Exception) {
                           }
                        } else {
                           Job.SecondaryTransport = sink;
                           Job.ShouldCloseStreams = true;
                           // Here fileSizeHolder holds the whole local file size: a 1000-byte file
                           // at Position 100 gives 1000 for Status 4 and 900 otherwise.
                           Job.WindowSize = fileSizeHolder[0] - (Job.Status == 4 ? 0L : Job.Position);
                        }
                        // Status 4 counts bytes already sent in Offset so the percentage and the
                        // completion test in state 6 line up with WindowSize.
                        if (Job.Status == 4) Job.Offset = Job.Position;
                     } catch (SshException ex) {
                        errorA = ex;
                     }
                     // The job is closed before the error is rethrown; a failure while closing is
                     // swallowed so the first error is the one reported.
                     if (errorA != null) {
                        try {
                           await Job.CloseAsync();
                        } catch (SshException) {
                        }
                        throw errorA;
                     }
                     string[] paths = new string[] { "" };
                     // The start event fires once here, and done ends this call, so the next call
                     // starts at state 1 or 3.
                     logger.FireTransfer(Job.Banner, 0, Job.Language, Job.UserName, Job.HostName, paths);
                     done = true;
                     break;
                  }

                  case 1: {
                     string localPath = Job.UserName;
                     // A path not starting with the separator, as normalized for IsReadOnly, is
                     // combined with Job.HostName through BuildFullPath.
                     if (!localPath.StartsWith(FileProtocol.NormalizeSeparator(Job.IsReadOnly, "\\"), StringComparison.Ordinal)) {
                        localPath = FileProtocol.BuildFullPath(Job.IsReadOnly, Job.HostName, Job.UserName);
                     }
                     PacketBuffer cmd = FileProtocol.CreateHeader(17);
                     cmd.WriteEncodedString(localPath, ((SessionBase)GetSession()).GetCharset());
                     // The extra 65535 value is only written when the session's errorCode field is
                     // 4 or higher.
                     if (!(errorCode < 4)) {
                        cmd.WriteInt32(65535);
                     }
                     // The returned id is queued on the job so state 2 can pair it with its reply.
                     int cmdCount = await ReadHandleAsync(cmd);
                     Job.AddRequestId(cmdCount);
                     Job.ErrorCode = 2;
                     break;
                  }

                  case 2: {
                     // No reply yet: wait for session data and return; the job re-enters this same
                     // state on the next call.
                     if (Job.GetPacketCount() == 0) {
                        await GetSession().WaitForDataAsync();
                        done = true;
                        break;
                     }
                     int attributesHandleLength = Job.PeekRequestId();
                     PacketBuffer attributesPacket = Job.PeekPacket();
                     // A failed properties request is ignored; AuthState then stays null and state
                     // 4 keeps BytesReceived at Position.
                     try {
                        await WriteChunkAsync(attributesPacket, 105, 0, attributesHandleLength, "Get file properties");
                        Job.AuthState = new ArchiveEntry(attributesPacket, errorCode);
                     } catch (SshException) {
                     }
                     // Id and packet are removed together so the two queues stay aligned.
                     Job.RemoveRequestId();
                     Job.DequeuePacket();
                     Job.ErrorCode = 3;
                     break;
                  }

                  case 3: {
                     // The open request is built from the paths, Status, Position, Mode, the job
                     // flags and the session charset.
                     PacketBuffer openRequest = FileProtocol.CreateOpenRequest(Job.HostName, Job.UserName, Job.Status, Job.Position, errorCode, Job.Mode, Job.IsAuthenticated, Job.IsReadOnly, "\\", ((SessionBase)GetSession()).GetCharset());
                     int openStatusCode = await ReadHandleAsync(openRequest);
                     Job.AddRequestId(openStatusCode);
                     Job.ErrorCode = 4;
                     break;
                  }

                  case 4: {
                     if (Job.GetPacketCount() == 0) {
                        await GetSession().WaitForDataAsync();
                        done = true;
                        break;
                     }
                     int lengthValue = Job.PeekRequestId();
                     PacketBuffer commitCommand = Job.PeekPacket();
                     await WriteChunkAsync(commitCommand, 102, 0, lengthValue, "Open remote file");
                     // The handle read from this reply is used by every write request and by the
                     // close request in state 7.
                     Job.SessionId = commitCommand.ReadBlock();
                     // For an append with known remote properties, writing starts at the remote
                     // size instead of Position.
                     if (Job.Status == 5 && Job.AuthState != null) {
                        Job.BytesReceived = Job.AuthState.Size;
                     }
                     bytesTotal = 0L;
                     Job.RemoveRequestId();
                     Job.DequeuePacket();
                     Job.ErrorCode = 5;
                     break;
                  }

                  case 5: {
                     int nextStep = 6;
                     // Keeps up to SendBufferSize writes outstanding; with SendBufferSize 4 and
                     // one pending, three more chunks are read and sent.
                     while (Job.GetRequestIdCount() < Job.SendBufferSize) {
                        // In IsConnected mode Credential holds a deadline Priority seconds ahead,
                        // set on the first pass.
                        if (Job.IsConnected && Job.Credential == null) {
                           Job.Credential = new AsnTime().AddSeconds(Job.Priority);
                        }
                        // Each chunk gets a fresh NextSequence-byte buffer; Nonce keeps the last
                        // one for the progress event.
                        Job.Nonce = new byte[Job.NextSequence];
                        int position = await Job.SecondaryTransport.ReadAsync(Job.Nonce, 0, Job.Nonce.Length);
                        // At end of data in IsConnected mode, reading is retried while CompareTo2
                        // against the current time is positive; otherwise the loop stops.
                        if (!(position > 0)) {
                           if (Job.IsConnected && Job.Credential.CompareTo2(AsnTime.Create()) > 0) {
                              continue;
                           }
                           // Closing (state 7) is chosen only when no writes are pending;
                           // otherwise state 6 collects their replies first.
                           if (Job.GetRequestIdCount() == 0) {
                              nextStep = 7;
                           }
                           break;
                        }
                        // The write carries position bytes of Nonce for remote offset
                        // BytesReceived, plus Mode and the key fields.
                        PacketBuffer flushCommand = FileProtocol.CreateTransformRequest(Job.SessionId, Job.BytesReceived, Job.Nonce, 0, position, Job.Mode, Job.PrivateKey, Job.PublicKey);
                        int attempt = await ReadHandleAsync(flushCommand);
                        Job.AddRequestId(attempt);
                        // BytesReceived is the next remote offset and Offset the progress count;
                        // both grow by the bytes just sent.
                        Job.BytesReceived += position;
                        Job.Offset += position;
                     }
                     Job.ErrorCode = nextStep;
                     break;
                  }

                  case 6: {
                     if (Job.GetPacketCount() == 0) {
                        await GetSession().WaitForDataAsync();
                        done = true;
                        break;
                     }
                     int segment = Job.PeekRequestId();
                     PacketBuffer segmentCommand = Job.PeekPacket();
                     await WriteChunkAsync(segmentCommand, 101, 0, segment, "Write remote file");
                     Job.RemoveRequestId();
                     Job.DequeuePacket();
                     // Percent is only computed when WindowSize is nonzero and not IsConnected,
                     // else -1; Offset 250 of WindowSize 1000 gives 25.
                     int percentDone = !(Job.WindowSize == 0L || Job.IsConnected) ? (int)((double)Job.Offset / Job.WindowSize * 100d) : -1;
                     // Event handlers may set cancelFlags[0] to stop the upload.
                     bool[] cancelFlags = new bool[1];
                     logger.FireTransfer(Job.Banner, 0, Job.Language, Job.UserName, Job.HostName, Job.Offset, percentDone, Job.Nonce, cancelFlags);
                     // Each acknowledged write pushes the IsConnected deadline another Priority
                     // seconds ahead.
                     if (Job.IsConnected) {
                        Job.Credential = new AsnTime().AddSeconds(Job.Priority);
                     }
                     // The next step is chosen only once every pending write is acknowledged:
                     // cancel, or Offset reaching WindowSize outside IsConnected mode, goes to
                     // close, otherwise state 5 sends more.
                     if (Job.GetRequestIdCount() == 0) {
                        if (cancelFlags[0] || Job.Offset == Job.WindowSize && !Job.IsConnected) {
                           Job.ErrorCode = 7;
                        } else {
                           Job.ErrorCode = 5;
                        }
                     } else {
                        done = true;
                     }
                     break;
                  }

                  case 7: {
                     // The close request carries the handle obtained in state 4.
                     PacketBuffer flagCommand = FileProtocol.CreateHeader(4);
                     flagCommand.WriteBlock(Job.SessionId);
                     int fstatResultCode = await ReadHandleAsync(flagCommand);
                     Job.AddRequestId(fstatResultCode);
                     Job.ErrorCode = 8;
                     break;
                  }

                  case 8: {
                     if (Job.GetPacketCount() == 0) {
                        await GetSession().WaitForDataAsync();
                        done = true;
                        break;
                     }
                     int closeHandleLength = Job.PeekRequestId();
                     PacketBuffer closeHandlePacket = Job.PeekPacket();
                     await WriteChunkAsync(closeHandlePacket, 101, 0, closeHandleLength, "Close file handle");
                     Job.RemoveRequestId();
                     Job.DequeuePacket();
                     // A reply whose first byte is 101 moves on, to state 9 when IsBusy, else to
                     // 11; any other reply ends the call with the job left in state 8.
                     if (ReadFirstByte(closeHandlePacket) == 101) {
                        Job.ErrorCode = Job.IsBusy ? 9 : 11;
                     } else {
                        done = true;
                     }
                     break;
                  }

                  case 9: {
                     // ApplyFileTimes builds the properties request from the job's fields.
                     PacketBuffer finishCommand = ApplyFileTimes(Job);
                     int finishCode = await ReadHandleAsync(finishCommand);
                     Job.AddRequestId(finishCode);
                     Job.ErrorCode = 10;
                     break;
                  }

                  case 10: {
                     if (Job.GetPacketCount() == 0) {
                        await GetSession().WaitForDataAsync();
                        done = true;
                        break;
                     }
                     int finishCount = Job.PeekRequestId();
                     PacketBuffer closeCommand = Job.PeekPacket();
                     await WriteChunkAsync(closeCommand, 101, 0, finishCount, "Set file properties");
                     Job.RemoveRequestId();
                     Job.DequeuePacket();
                     Job.ErrorCode = 11;
                     break;
                  }

                  // Any other state, including 11 and 99, ends the loop.
                  default:
                     done = true;
                     break;
               }
            }
         } catch (Exception caught) {
            // Other exceptions are wrapped so every failure offers the same code and message
            // accessors.
            if (caught is SshException) Job.LastException = (SshException)caught; else Job.LastException = new SshException(caught);
            logger.FireError(Job.Banner, Job.LastException.GetCode(), Job.LastException.GetMessage(), Job.Language, Job.UserName);
            Job.ErrorCode = 11;
         }

         // Without a stored error the result events report code 0 and an empty message; result
         // events fire only when Banner is not empty.
         if (Job.ErrorCode == 11) {
            await Job.CloseAsync();
            logger.FireEndTransfer(Job.Banner, 0, Job.Language, Job.UserName, Job.HostName);
            if (!StringUtil.IsEmpty(Job.Banner)) {
               int errorCodeOut = Job.LastException == null ? 0 : Job.LastException.GetCode();
               string errorMessage = Job.LastException == null ? "" : Job.LastException.GetMessage();
               if (Job.Status == 5) logger.FireAppendResult(Job.Banner, errorCodeOut, errorMessage, Job.Language, Job.UserName, Job.HostName);
               if (Job.Status == 4) logger.FireUploadResult(Job.Banner, errorCodeOut, errorMessage, Job.Language, Job.UserName, Job.HostName);
            }
            // State 99 makes any later call end at once through the default case.
            Job.ErrorCode = 99;
            RemoveOperation(Job);
         }
      }

      /// <summary>
      /// Sends a status reply with the given code and its message.
      /// </summary>
      internal async Task PumpAsync(int offset, int length) {
         // The message text is looked up from the status code.
         string encodedText = FileProtocol.GetErrorMessage(length);
         PacketBuffer writePacket = FileProtocol.CreateHeader(101);
         // The request id is written at byte 5 of the header, then the code, the message and
         // currentDirectory.
         writePacket.WriteIntAt(5, offset);
         writePacket.WriteInt32(length);
         writePacket.WriteEncodedString(encodedText, "UTF-8");
         writePacket.WriteString(currentDirectory);
         await ReadHandleAsync(writePacket);
      }

      /// <summary>
      /// Negotiates the protocol version and sends the version reply.
      /// </summary>
      internal async Task HandlePacketAsync(PacketBuffer versionPacket) {
         // A client version of zero or less counts as 1; the result is the lower of it and
         // openFlags, so client 6 with openFlags 3 gives 3.
         int protocolVersion = versionPacket.ReadInt32();
         if (!(protocolVersion > 0)) {
            protocolVersion = 1;
         }
         retryCount = Math.Min(protocolVersion, openFlags);
         GetSession().LogInfo("Negotiated SFTP protocol draft version: " + retryCount);
         versionPacket = FileProtocol.CreateHeader(2);
         versionPacket.WriteInt32(retryCount);
         // Only versions above 3 get the "newline" extension with commandBytes as its value.
         if (retryCount > 3) {
            versionPacket.WriteString("newline");
            versionPacket.WriteString(StringUtil.BytesToString(commandBytes));
         }
         await ReadHandleAsync(versionPacket);
      }

      /// <summary>
      /// Opens a directory through the handler and replies with a handle or a status.
      /// </summary>
      internal async Task HandleReplyAsync(PacketBuffer requestPacket) {
         // The request holds the id, then a UTF-8 path.
         int requestId = requestPacket.ReadInt32();
         string pathText = requestPacket.ReadEncoded("UTF-8");
         string[] pathOut = new string[] { "" };
         int[] statusOut = new int[1];
         // Without proxySession, statusOut stays 0 and pathOut stays empty, so a handle reply with
         // an empty handle is sent.
         if (proxySession != null) proxySession.OpenDirectory(pathText, pathOut, statusOut);
         if (statusOut[0] == 0) {
            PacketBuffer openPacket = FileProtocol.CreateHeader(102);
            openPacket.WriteIntAt(5, requestId);
            openPacket.WriteString(pathOut[0]);
            await ReadHandleAsync(openPacket);
         } else {
            // A nonzero status is answered with a status reply instead of a handle.
            await PumpAsync(requestId, statusOut[0]);
         }
      }

      /// <summary>
      /// Closes a handle through the handler and replies with the resulting status.
      /// </summary>
      internal async Task CheckStatusAsync(PacketBuffer statusPacket) {
         int requestId = statusPacket.ReadInt32();
         // The handle text is read with ReadDecoded rather than an explicit UTF-8 read.
         string pathText = statusPacket.ReadDecoded();
         int[] statusOut = new int[1];
         // Without proxySession, statusOut stays 0 and status 0 is replied.
         if (proxySession != null) proxySession.CloseHandle(pathText, statusOut);
         await PumpAsync(requestId, statusOut[0]);
      }
   }
}
