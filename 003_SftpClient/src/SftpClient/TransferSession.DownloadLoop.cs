/*
 * Runs a batch of file transfers over one session by keeping several TransferItem objects in
 * flight at once. Each item advances through the step values that the branches below compare with
 * qH() and pass to o(). When ehm is empty, a start item is built from the session fields;
 * otherwise ehm entries are taken two at a time, with at most ehn items in flight. Each pass over
 * the items sends the request the current step needs, awaits a(), handles at most one queued
 * reply, then reports the outcome and drops finished items. Start-item errors reach the caller,
 * queued-item errors go to J, and dn and Yr run on every exit.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using nsoftware.RaldaRix;

namespace SftpClient {
  internal partial class TransferSession : IEngineOptions, IClientCallbacks {
    internal async Task RunTransferLoopAsync()
    {
      ItemList items = new ItemList();
      // Set only when this call builds the start item, and later decides whether an item error
      // ends the whole loop or is reported through J.
      bool isFirst = false;

      // The start item is built only when ehm is empty, so a single transfer and a queued batch
      // are never mixed in one call.
      if (ehm.Count <= 0)
      {
        isFirst = true;
        TransferItem startItem = new TransferItem(ego, null);
        // In the read branch, a Retries value above 0 is compared against the bytes downloaded so
        // far, and 0 skips that check.
        startItem.Retries = egt;
        // Start and total are both set to egs, so the first read request begins at that offset.
        startItem.SetStartByte(egs);
        startItem.SetTotalBytes(egs);
        startItem.SetRemoteFile(egp);
        startItem.SetLocalFile(ego);
        startItem.Pending.S(ehf);

        // With eie set the item starts at step 0, whose request is later answered as "Get file
        // properties"; otherwise it starts at step 3, which sends the open request directly.
        if (eie)
          startItem.Pending.o(0);
        else
          startItem.Pending.o(3);

        try
        {
          // A non-null egq selects BeginUploadStream, and otherwise the item downloads to egp.
          if (egq != null)
            startItem.BeginUploadStream(egq, bkq);
          else
            startItem.BeginDownloadToFile(egp, Y);
        }
        catch (SshException firstError)
        {
          // Streams opened before the failure are closed, and a second SshException during cleanup
          // is swallowed so the caller receives the first error.
          try
          {
            await startItem.CloseStreamsAsync();
          }
          catch (SshException)
          {
          }
          throw firstError;
        }

        items.Add(startItem);
        X(1, startItem.GetRemoteFile(), startItem.GetLocalFile());
        // egs is cleared after it is applied to the start item, because the step-3 open request
        // also reads egs.
        egs = 0L;
        startItem = null;
      }

      // When Tw returns false, error 32000 is raised before any request is sent, after Yr receives
      // the items built so far.
      if (!Tw())
      {
        string closedMessage = "Connection closed unexpectedly.";
        await Yr(items);
        throw new SshException(32000, closedMessage);
      }

      try
      {
        // The loop keeps running while queued entries remain or any item is still in the list.
        while (ehm.Count > 0 || items.Count > 0)
        {
          if (ehm.Count > 0)
          {
            // With egi set, any remaining queued entries are abandoned once no item is in flight.
            if (egi && items.Count == 0)
              break;

            // A new item needs two entries in ehm and a free slot below ehn. For example, ehn = 4
            // with 3 items admits one more.
            while ((egi == false) && (ehm.Count >= 2) && (items.Count < ehn))
            {
              string headerText = null;
              string pendingLocalPath = null;

              if (!Tw())
              {
                string connectionMessage = "Connection closed unexpectedly.";
                throw new SshException(32000, connectionMessage);
              }

              headerText = (string)ehm[0];
              pendingLocalPath = (string)ehm[1];
              // Both calls remove index 0, so together they drop the pair that was just read.
              ehm.RemoveAt(0);
              ehm.RemoveAt(0);

              try
              {
                // The first entry of the pair goes to SetLocalFile, and the second goes to
                // SetRemoteFile and BeginDownloadToFile.
                TransferItem newItem = new TransferItem(headerText, null);
                newItem.SetRemoteFile(pendingLocalPath);
                newItem.SetLocalFile(headerText);
                newItem.Pending.S(ehf);

                if (eie)
                  newItem.Pending.o(0);
                else
                  newItem.Pending.o(3);

                newItem.BeginDownloadToFile(pendingLocalPath, Y);
                X(1, newItem.GetRemoteFile(), newItem.GetLocalFile());

                if (newItem != null)
                  items.Add(newItem);

                newItem = null;
              }
              catch (SshException queueError)
              {
                // A queued download that fails to start is reported through J with both paths, and
                // the rest of the batch continues.
                J(queueError.y(), queueError.b(), pendingLocalPath, headerText);
              }
            }
          }

          // For each item, at most one request is sent for its step, and at most one queued reply
          // is handled.
          for (int itemIndex = 0; itemIndex < items.Count; itemIndex++)
          {
            if (!Tw())
            {
              string abortMessage = "Connection closed unexpectedly.";
              throw new SshException(32000, abortMessage);
            }

            TransferItem item = (TransferItem)items[itemIndex];

            // Idle items are set to step 1 and skipped, and the cleanup after this loop removes
            // them.
            if (item.IsIdle())
            {
              item.Pending.o(1);
              continue;
            }

            // With egi set, items at step 3 or below jump to 10, and items at 4 or 5 move to 6 so
            // their handle is closed. Items at step 6 or higher are left alone.
            if (egi && !item.Pending.qB())
            {
              if (3 < item.Pending.qH() && item.Pending.qH() < 6)
                item.Pending.o(6);
              else if (!(item.Pending.qH() > 3))
                item.Pending.o(10);
            }

            if ((item.Pending.qH() == 0) && !item.Pending.qB())
            {
              // The path sent in this request comes from GetLocalFile, so an empty value raises
              // 1107.
              if (item.GetLocalFile().Length == 0)
              {
                string missingRemoteMessage = "You must set RemoteFile before attempting a download or upload.";
                throw new SshException(1107, missingRemoteMessage);
              }

              string localPath = item.GetLocalFile();
              // A path that does not begin with the normalized ehc prefix is expanded by
              // BuildFullPath using ehc and egn.
              if (!localPath.StartsWith(FileProtocol.NormalizeSeparator(ehc, SessionBase.backslash), StringComparison.Ordinal))
                localPath = FileProtocol.BuildFullPath(ehc, egn, item.GetLocalFile());
              PacketBuffer openCommand = FileProtocol.CreateHeader((byte)17);
              openCommand.WriteEncodedString(localPath, ((SessionBase)this).GetCharset());
              // The extra 65535 field is written only when egd is 4 or higher.
              if (egd >= 4)
                openCommand.WriteInt32(65535);

              await Yp(openCommand);
              item.Pending.W(E);
              item.Pending.o(2);
              localPath = null;
              openCommand = null;
            }
            else if ((item.Pending.qH() == 3) && !item.Pending.qB())
            {
              PacketBuffer packetB = FileProtocol.CreateOpenRequest(egn, item.GetLocalFile(), egl, egs, egd, egf, Y, ehc, SessionBase.backslash, ((SessionBase)this).GetCharset());
              await Yp(packetB);
              item.Pending.W(E);
              item.Pending.o(4);
              packetB = null;
            }
            else if ((item.Pending.qH() == 5) && !item.Pending.qB())
            {
              // chunkOffset is the gap between GetTotalBytes and J(), and fileOffset is where the
              // next read request starts.
              long chunkOffset = item.GetTotalBytes() - item.J();
              long fileOffset = item.GetTotalBytes();

              // A read is sent when GetTransferredBytes is 0 or still above fileOffset and qd() is
              // 0. Past that point, reads continue only while the gap stays below egm.hw().
              if ((((item.GetTransferredBytes() == 0) || (fileOffset > item.GetTransferredBytes())) && (item.Pending.qd() == 0)) || ((fileOffset <= item.GetTransferredBytes()) && (chunkOffset < egm.hw())))
              {
                PacketBuffer packetC = FileProtocol.CreateHeader((byte)5);
                packetC.WriteBlock(item.S());
                packetC.WriteInt64(fileOffset);

                // The request length is clamped so the gap never passes egm.hw(). With egu =
                // 32768, egm.hw() = 10000 and a gap of 4000, 6000 bytes are requested; otherwise
                // egu bytes are requested.
                if ((egm.hw() < (chunkOffset + egu)) && (chunkOffset < egm.hw()))
                {
                  packetC.WriteLong32(egm.hw() - chunkOffset);
                  item.SetTotalBytes(fileOffset + egm.hw() - chunkOffset);
                }
                else
                {
                  packetC.WriteInt32(egu);
                  item.SetTotalBytes(fileOffset + egu);
                }

                await Yp(packetC);
                item.Pending.W(E);
                packetC = null;
              }
            }
            else if ((item.Pending.qH() == 6) && !item.Pending.qB())
            {
              PacketBuffer closeCommand = FileProtocol.CreateHeader((byte)4);
              closeCommand.WriteBlock(item.S());

              await Yp(closeCommand);
              item.Pending.W(E);
              item.Pending.o(7);
              closeCommand = null;
            }

            await ((CommandSource)this).a();

            SshException lastError = null;
            try
            {
              // Among items whose qd() is above 0, the scan picks the one with the lowest qq()
              // below E. It reassigns item to that candidate, so everything after this point acts
              // on it rather than on the item at itemIndex.
              if (egy.Count > 0)
              {
                int indexA = E;

                for (int loopIndex = 0; loopIndex < items.Count; loopIndex++)
                {
                  TransferItem candidate = (TransferItem)items[loopIndex];
                  if (candidate.Pending.qd() > 0 && candidate.Pending.qq() < indexA)
                  {
                    item = candidate;
                    indexA = candidate.Pending.qq();
                  }
                }

                // If the first reply in egy carries a number above that qq(), continue skips the
                // rest of this iteration, including the completion handling.
                if (((PacketBuffer)egy[0]).ReadIntAt(1) > indexA)
                  continue;

                switch (item.Pending.qH())
                {
                  case 2:
                    PacketBuffer packetE = await Q(105, 0, indexA, "Get file properties");

                    // The ArchiveEntry is kept on Pending so that step 4 can copy its values onto
                    // the item after the open reply.
                    item.Pending.R = new ArchiveEntry(packetE, egd);
                    item.Pending.L(indexA);
                    item.Pending.o(3);

                    packetE = null;

                    break;
                  case 4:
                    PacketBuffer openReply = await Q(102, 0, indexA, "Open remote file");

                    item.y(openReply.ReadBlock());

                    // R is non-null only after a step-2 reply has been handled, so items that
                    // started at step 3 keep their existing values.
                    if (item.Pending.R != null)
                    {
                      item.SetTransferredBytes(item.Pending.R.Size);
                      item.SetContentLength(item.Pending.R.AccessTime);
                      item.SetResumeOffset(item.Pending.R.ModifiedTime);
                      item.SetFileSize(item.Pending.R.CreatedTime);
                    }

                    item.Pending.L(indexA);
                    item.Pending.o(5);
                    openReply = null;

                    break;
                  case 5: // Read
                    PacketBuffer packetI = null;
                    try
                    {
                      packetI = await Q(103, 1, indexA, "Read remote file");
                    }
                    catch (SshException exceptionA)
                    {
                      // When egj is 23 and GetTotalBytes exceeds GetTransferredBytes, a failed
                      // read becomes a one-byte 101 packet. The 101 branch below then moves the
                      // item to closing instead of throwing.
                      if (egj == 23 && item.GetTotalBytes() > item.GetTransferredBytes())
                      {
                        packetI = new PacketBuffer();
                        packetI.WriteRawByte((byte)101);
                      }
                      else
                        throw exceptionA;
                    }

                    item.Pending.L(indexA);

                    if (SshSession.ReadMessageId(packetI) == 103)
                    {
                      bool flagB = false;
                      byte[] bufferA = packetI.ReadBlock();

                      // A block that crosses the Retries cap is cut short. For example, Retries =
                      // 1000 with 900 downloaded and a 256-byte block passes 100 to StringUtil.S
                      // and sets flagB.
                      if (item.Retries > 0 && ((long)bufferA.Length + item.GetDownloadedBytes()) > item.Retries)
                      {
                        bufferA = StringUtil.S(bufferA, 0, (int)(item.Retries - item.GetDownloadedBytes()));
                        flagB = true;
                      }

                      item.SetStartByte(item.J() + bufferA.Length);
                      // Once J() reaches GetTransferredBytes, GetTotalBytes is set to that value,
                      // which becomes the next read offset.
                      if (item.J() == item.GetTransferredBytes())
                        item.SetTotalBytes(item.GetTransferredBytes());
                      item.AddDownloadedBytes(bufferA.Length);

                      AttributeSet localStream = item.GetUploadStream();

                      if (localStream != null)
                      {
                        // ReplacePatternAsync is used only when egf is 1 and
                        // HasDifferentContent(ehi, ehh) is true; otherwise the block goes to pl
                        // unchanged.
                        if (egf == 1 && FileProtocol.HasDifferentContent(ehi, ehh))
                          await FileProtocol.ReplacePatternAsync(localStream, bufferA, ehh, ehi);
                        else
                          localStream.pl(bufferA);
                      }

                      // The percentage is J() over GetTransferredBytes, truncated, so 512 of 2048
                      // gives 25. It is -1 when GetTransferredBytes is 0.
                      int indexC = item.GetTransferredBytes() != 0 ? (int)((double)item.J() / (double)item.GetTransferredBytes() * 100) : -1;

                      // The flag is passed to j in an array and read back after j returns, and a
                      // true value moves the item to step 6.
                      bool[] flags = new bool[] { flagB };

                      j(1, item.GetRemoteFile(), item.GetLocalFile(), item.J(), indexC, bufferA, flags);

                      if (flags[0] == true)
                        item.Pending.o(6);

                      bufferA = null;
                      localStream = null;
                      flags = null;
                    }
                    else if (SshSession.ReadMessageId(packetI) == 101)
                    {
                      // A 101 reply ends reading only when egj is 1, or when egj is 23 and
                      // GetTotalBytes is above GetTransferredBytes; otherwise the item stays at
                      // step 5.
                      if (egj == 1 || (egj == 23 && item.GetTotalBytes() > item.GetTransferredBytes()))
                        item.Pending.o(6);
                    }

                    packetI = null;

                    break;
                  case 7: // Close
                    PacketBuffer closeReply = null;

                    try
                    {
                      closeReply = await Q(103, 1, indexA, "Close file handle");
                    }
                    catch (SshException closeError)
                    {
                      // A failed close is reported through OnStatus and treated as a 101 reply, so
                      // the item can still reach step 10.
                      OnStatus(closeError.y(), SshException.P(closeError));
                      closeReply = new PacketBuffer();
                      closeReply.WriteRawByte((byte)101);
                    }

                    item.Pending.L(indexA);

                    if ((SshSession.ReadMessageId(closeReply) == 101) && (item.Pending.qd() == 0))
                      item.Pending.o(10);

                    closeReply = null;

                    break;
                }
              }
            }
            catch (SshException exceptionC)
            {
              lastError = exceptionC;
            }
            catch (IOException ioError)
            {
              // An IOException is turned into error 304, so it takes the same reporting path as an
              // SshException.
              string ioMessage = "Cannot write LocalFile: " + SshException.P(ioError);
              lastError = new SshException(304, ioMessage);
              ioMessage = null;
            }

            bool completed = false;

            // Streams are closed when the item reaches step 10 or when this iteration raised any
            // error.
            if ((item.Pending.qH() == 10) || (lastError != null))
            {
              await item.CloseStreamsAsync();

              // For error 1103 only, an ErrorNotifier built on the remote file is run before the
              // error is reported.
              if (lastError != null && lastError.y() == 1103)
              {
                ErrorNotifier nestedState = new ErrorNotifier(item.GetRemoteFile());
                nestedState.D();
                nestedState = null;
              }

              completed = true;
            }

            if (lastError != null)
            {
              if (isFirst)
                throw lastError;
              else
                J(lastError.y(), lastError.b(), item.GetRemoteFile(), item.GetLocalFile());
            }
            else if (completed)
            {
              // Success is reported through Q, and k also runs when ehe is set.
              Q(1, item.GetRemoteFile(), item.GetLocalFile());
              if (ehe)
                k(item.GetRemoteFile(), item.U(), item.GetResumeOffset(), item.GetFileSize());
            }

            item = null;
            lastError = null;
          }

          int countB = 0;
          // The index advances only when nothing is removed, so the element that shifts into a
          // removed slot is still checked.
          while (countB < items.Count)
          {
            TransferItem fileB = (TransferItem)items[countB];

            if (fileB.IsIdle() || fileB.Pending.qH() == 10 || fileB.Pending.qH() == 1)
              items.RemoveAt(countB);
            else
              countB++;
          }
        }
      }
      finally
      {
        // dn and then Yr run on both normal exit and exceptions, with whatever items remain in the
        // list.
        await dn();
        await Yr(items);
      }
    }
  }
}
