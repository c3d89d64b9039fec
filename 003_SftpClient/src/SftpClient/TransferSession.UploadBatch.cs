/*
 * Sends local data to remote files over an SFTP session by moving each transfer item through
 * numbered states, keeping several requests in flight at once. When no file names are queued, one
 * item is built from the session's own file names and start offset. In that case any error aborts
 * the run. Otherwise items are taken from queuedFiles in local/remote name pairs, up to
 * maxConcurrentFiles at a time. Each pass of the loop sends the next request for every item whose
 * state allows it, pumps incoming data, and matches a received response to the item with the
 * lowest outstanding request id. At the end, remaining replies are drained and items released
 * before any held exception is rethrown.
 */
using System;
using System.IO;
using System.Threading.Tasks;

namespace SftpClient
{
  internal partial class TransferSession : IEngineOptions , IClientCallbacks
  {
    public async Task RunTransferAsync()
    {
      ItemList requestQueue = new ItemList ();

      // True only when this method built its own single item; then a transfer error aborts the
      // whole run instead of being reported per file.
      bool isQueueOwner = false ;
      // When true, a failed open reply propagates instead of being reported through FireError with
      // the item skipped.
      bool resolveRemoteFiles = false ;

      PrepareTransfer();

      if (queuedFiles.Count == 0)
      {
        isQueueOwner = true ;
        resolveRemoteFiles = true ;

        // One-element array used as an out slot: CreateUploadStream stores the stream length in
        // bufLen[0].
        long[] bufLen = new long[1]  ;
        AttributeSet lf = null ;

        try
        {
          // With a caller-supplied uploadStream no stream is created here, so lf stays null.
          if (uploadStream == null)
          {
            lf = TransferItem.CreateUploadStream (remoteFileName, bufLen, startByte) ;
          }
        }
        catch( SshException se )
        {
          SshException ioe = se;
          if (lf != null)
          {
            try
            {
              lf.Close() ;
            }
            catch ( System.IO.IOException closeException)
            {
              // nothing
            }
          }
          throw ioe;
        }

        TransferItem pio = new TransferItem (localFileName, null) ;

        pio.Retries = retryCount ;
        pio.SetStartByte ( startByte ) ;
        pio.SetRemoteFile (remoteFileName) ;

        pio.SetLocalFile (localFileName) ;
        pio.Pending.SetLimit ( pendingLimit ) ;
        // The initial state depends on operation: 4 starts at state 3 and opens directly, while 5
        // starts at state 0 and first requests the remote file's attributes. Any other value
        // leaves whatever state Pending already holds.
        if (operation == 4)
          pio.Pending.SetState ( 3 ) ;
        else
          if (operation == 5)
          pio.Pending.SetState ( 0 ) ;

        SshException trappedException = null ;

        try
        {
          if (uploadStream != null)
          {
            try
            {
              // Skipping positions the caller's stream at the resume offset; a failure becomes
              // code 305 so the trap below closes everything.
              if (startByte > 0) 
                uploadStream.Skip (startByte) ;
            }
            catch (System.IO.IOException ioe)
            {
              throw new SshException (305, "Failed to skip '" + startByte + "' bytes for upload stream.") ;
            }
            pio.BeginDownloadToStream ("", uploadStream, closeStreamOnFinish);

            try
            {
              // The total is the stream length plus startByte under operation 4. For example,
              // length 700 and startByte 300 give 1000, which matches the 300 counted as uploaded
              // below. Errors here are ignored and leave the total unset.
              pio.SetTransferredBytes (uploadStream.GetLength () + ( operation == 4 ? startByte : 0));
            }
            catch (System.Exception)
            {
            }
          }
          else
          {
            pio.BeginDownloadToStream (remoteFileName, lf, true);
            // Under operation 4 the full length is the total; otherwise startByte is subtracted,
            // e.g. 1000 - 300 = 700.
            pio.SetTransferredBytes (bufLen[0] - ( operation == 4 ? 0 : startByte));
          }

          // Counting startByte as already uploaded makes progress start at the resume point.
          if (operation == 4)
            pio.AddUploadedBytes (startByte) ;
        }
        catch (SshException e)
        {
          trappedException = e;
        }

        // Streams and handle are closed before rethrowing so a failed setup leaves nothing open;
        // close errors are swallowed to keep the original error.
        if (trappedException != null)
        {
          try
          {
            await pio.CloseStreamsAsync () ;
            await CloseHandleAsync (pio.GetHandle ()) ;
          }
          catch (SshException)
          {
          }
          SshException ioe = trappedException;
          throw ioe ;
        }

        requestQueue.Add ( pio) ;
        FireStartTransfer ( 0, pio.GetRemoteFile (), pio.GetLocalFile () ) ;

        bufLen = null ;
        lf = null ;
        pio = null ;
      }

      // The single item is released before throwing, so its stream is not left open.
      if (!(IsConnected()))
      {
        await ReleaseItemsAsync (requestQueue);
        throw new SshException(32000, "Connection closed unexpectedly.");
      }

      // One read buffer is shared by every item and bounds the payload of each write request.
      byte[] readBuffer = new byte[bufferSize] ;
      // Holds the bytes of the most recent write from any item, for FireTransfer; it is copied
      // because readBuffer is reused.
      byte[] lastChunk = null ;

      SshException transferError = null ;

      Exception pendingException = null ;

      int itemIndex = 0 ;
      try
      {
        // Runs while names remain to be started or items remain in flight.
        while (queuedFiles.Count > 0 || requestQueue.Count > 0)
        {
          if (queuedFiles.Count > 0)
          {
            // After an interruption the loop ends only once no item is in flight, so open items
            // can still close.
            if (interrupted && requestQueue.Count == 0)
              break;

            // queuedFiles alternates local and remote names, so each new item consumes two
            // entries, and at most maxConcurrentFiles items run together.
            while ( !interrupted && queuedFiles.Count >= 2 && requestQueue.Count < maxConcurrentFiles)
            {
              if (!(IsConnected()))
                throw new SshException(32000, "Connection closed unexpectedly.");

              String localFile = (String) queuedFiles [0];
              String remoteFile = (String) queuedFiles [1];
              queuedFiles.RemoveAt(0);
              queuedFiles.RemoveAt(0);
              try
              {
                TransferItem rp = new TransferItem (localFile, null);

                rp.SetRemoteFile (remoteFile);

                rp.SetLocalFile (localFile);

                rp.Pending.SetLimit (pendingLimit);

                if (operation == 4)
                  rp.Pending.SetState ( 3 ) ;
                else if (operation == 5)
                  rp.Pending.SetState ( 0 ) ;

                long[] size = new long[1] ;

                AttributeSet dis = null;
                try
                {
                  // Queued files start at offset 0; startByte applies only to the single-item
                  // path.
                  dis = TransferItem.CreateUploadStream (remoteFile, size, 0) ;

                  rp.BeginDownloadToStream ( remoteFile, dis, true) ;

                  rp.SetTransferredBytes (size[0]) ;

                  FireStartTransfer ( 0, rp.GetRemoteFile (), rp.GetLocalFile () ) ;
                }
                catch( SshException se )
                {
                  SshException ioe = se;
                  if (dis != null)
                  {
                    try
                    {
                      dis.Close () ;
                    }
                    catch (System.IO.IOException closeException)
                    {
                      // nothing
                    }
                  }
                  throw ioe;
                }

                if (rp != null)
                {
                  requestQueue.Add ( rp) ;
                }
                rp = null ;
                size = null ;
                dis = null ;
              }
              catch (SshException itemException)
              {
                // A setup failure drops just this pair after reporting it; the loop continues with
                // the next pair.
                FireError (itemException.GetCode (), itemException.GetMessage (), remoteFile, localFile) ;
              }
            }
          }

          for (itemIndex = 0 ; itemIndex < requestQueue.Count ; itemIndex ++)
          {
            if (!(IsConnected()))
              throw new SshException(32000, "Connection closed unexpectedly.");

            TransferItem item = (TransferItem) requestQueue [itemIndex] ;

            // State 1 marks items to be removed by the cleanup loop.
            if (item.IsIdle())
            {
              item.Pending.SetState ( 1 ) ;

              // startup failed, so skip processing
              continue;
            }

            // On interruption, items not awaiting a reply go from state 4 or 5 to 6, so their
            // handle is closed, and from state 3 or below straight to 10. For example, an item
            // writing in state 5 sends its close on this pass.
            if (interrupted && !item.Pending.IsWaiting())
            {
              if (3 < item.Pending.GetState () && item.Pending.GetState () < 6)
                item.Pending.SetState (6);
              else if (item.Pending.GetState () <= 3)
                item.Pending.SetState (10);
            }

            // Only operation 5 sends request 17 for the remote attributes; other operations move
            // to state 3 and open on the next pass.
            if (item.Pending.GetState () == 0 && !item.Pending.IsWaiting())
            {
              if (operation == 5)
              {
                if (item.GetLocalFile ().Length == 0)
                  throw new SshException(1107, "You must set RemoteFile before attempting a download or upload.");

                String mgp = item.GetLocalFile ();

                // Paths not starting with the separator are made absolute under remotePath.
                if (!(mgp.StartsWith(FileProtocol.NormalizeSeparator(windowsPaths, SessionBase.backslash), StringComparison.Ordinal)))

                  mgp = FileProtocol.BuildFullPath( windowsPaths, remotePath, item.GetLocalFile () ) ;

                PacketBuffer bq = FileProtocol.CreateHeader ((byte) 17);
                bq.WriteEncodedString ( mgp, ((SessionBase)this).GetCharset() ) ;


                // From protocol version 4 this request carries a flags word after the path; 65535
                // sets all of its low 16 bits.
                if (protocolVersion >= 4)
                  bq.WriteInt32 ( 65535 );

                await SendPacketAsync (bq);

                // Storing the id lets the receive phase match the reply to this item.
                item.Pending.SetRequestId ( nextRequestId ) ;
                item.Pending.SetState ( 2 ) ;

                mgp = null ;
                bq = null ;
              }
              else
              {
                item.Pending.SetState ( 3 ) ;
                continue;
              }
            }
            else if (item.Pending.GetState () == 3 && !item.Pending.IsWaiting())

            {

              if (item.GetLocalFile ().Length  == 0)
                throw new SshException ( 1107, "You must set RemoteFile before attempting a download or upload.");

              // Builds the open request from remotePath, the item's name, operation, startByte,
              // transferMode, overwrite and path style; the reply is handled in state 4.
              PacketBuffer bq = FileProtocol.CreateOpenRequest ( remotePath, item.GetLocalFile (), operation, startByte, protocolVersion, transferMode, overwrite, windowsPaths, SessionBase.backslash, ((SessionBase)this).GetCharset() ) ;
              await SendPacketAsync (bq);

              item.Pending.SetRequestId ( nextRequestId ) ;

              item.Pending.SetState ( 4 ) ;
              bq = null ;
            }
            else if (item.Pending.GetState () == 5 && !item.Pending.IsWaiting())
            {
              // With waitForData, a deadline waitSeconds ahead is set the first time; empty reads
              // before it keep the item in state 5.
              if ( waitForData && item.GetProgress () == null )
                item.SetProgress ( new AsnTime  ().AddSeconds( waitSeconds )) ;

              int qc = 0;
              try
              {
                qc= await item.GetDownloadStream ().ReadAsync(readBuffer,0,readBuffer.Length) ;
                if (qc > 0)
                {
                  PacketBuffer wk = null;
                  // The write request carries the handle, the current offset and then the data.
                  wk= FileProtocol.CreateHeader ((byte) 6);
                  wk.WriteBlock ( item.GetHandle ()) ;
                  wk.WriteInt64 ( item.GetStartByte ()) ;

                  int originalLength = qc ;

                  // In transferMode 1 with differing line endings, the chunk is rewritten and its
                  // length may change. If each one-byte ending becomes two bytes, 100 bytes with
                  // 10 endings become 110. Unless waitForData is set, the total then grows by 10,
                  // so percentages stay right.
                  if (transferMode == 1 && FileProtocol.HasDifferentContent (localEol, remoteEol) )
                  {
                    lastChunk = FileProtocol.ReplaceBytes ( readBuffer, localEol, remoteEol, qc );
                    qc = lastChunk.Length;

                    wk.WriteBlockRange( lastChunk, 0, qc ) ;

                    if (!waitForData)
                      item.SetTransferredBytes (item.GetTransferredBytes () + ( qc - originalLength ) ) ;
                  }
                  else
                  {
                    wk.WriteBlockRange( readBuffer, 0, qc ) ;
                    lastChunk = new byte[qc] ;
                    Array.Copy (readBuffer, 0, lastChunk, 0, qc) ;
                  }

                  await SendPacketAsync (wk);

                  item.Pending.SetRequestId ( nextRequestId ) ;

                  // The offset advances by the bytes actually sent after conversion, so the next
                  // write follows directly.
                  item.SetStartByte ( item.GetStartByte () + qc) ;

                  item.AddUploadedBytes(qc) ;

                  wk = null;
                }
                else
                {
                  // While the stored deadline still compares greater than now, an empty read just
                  // waits.
                  if ( waitForData && item.GetProgress ().CompareTo2 (AsnTime.Create ()) >0 ) {
                    continue ;
                  }
                  // At end of input, closing starts only once every outstanding write has been
                  // acknowledged.
                  if (item.Pending.GetOutstanding () == 0)
                    item.Pending.SetState ( 6 ) ;
                }
              }
              catch (SshException readFailure)
              {
                // Errors are held in transferError and acted on after the receive phase.
                transferError = readFailure;
              }
              catch (System.IO.IOException readException)
              {
                transferError = new SshException ( 305, "Cannot read LocalFile: " + SshException.Describe(readException)) ;
              }
            }
            else if (item.Pending.GetState () == 6 && !item.Pending.IsWaiting())
            {
              // State 6 sends request 4 with the handle; state 7 waits for its reply.
              PacketBuffer fj = FileProtocol.CreateHeader ((byte) 4) ;
              fj.WriteBlock ( item.GetHandle ()) ;
              await SendPacketAsync (fj);

              item.Pending.SetRequestId ( nextRequestId ) ;
              item.Pending.SetState ( 7 );
              fj = null;

            }
            else if (item.Pending.GetState () == 8 && !item.Pending.IsWaiting())

            {
              // State 8 sends the attribute-setting request; state 9 waits for its reply.
              PacketBuffer ajs = BuildSetAttributesPacket (item);
              await SendPacketAsync (ajs);

              item.Pending.SetRequestId (nextRequestId) ;
              item.Pending.SetState ( 9 );
              ajs = null;
            }

            await ((CommandSource)this).PumpAsync ();

            try
            {
              if (receivedPackets.Count > 0)
              {
                // The reply is matched to the item with the smallest outstanding request id, and
                // item is reassigned to it. The state handled below may therefore belong to an
                // item other than the one just sent for.
                int minNextRequestId = nextRequestId;
                for (int i = 0; i < requestQueue.Count; i++)
                {
                  TransferItem rq = (TransferItem)requestQueue[i];
                  if (rq.Pending.GetOutstanding() > 0 && rq.Pending.GetRequestId() < minNextRequestId)
                  {
                    item = rq;
                    minNextRequestId = rq.Pending.GetRequestId();
                  }
                }

                // If the id in the first received packet is past the lowest outstanding id, it
                // belongs to no awaited request yet, and this item's receive step is skipped.
                if (((PacketBuffer)receivedPackets[0]).ReadIntAt(1) > minNextRequestId)
                  continue;

                // The attribute reply is optional: a failure leaves Attributes null and the item
                // still moves on to open.
                if (item.Pending.GetState () == 2) {
                  try {
                    PacketBuffer opReq = await ReceiveResponseAsync (105, 0, minNextRequestId, "Get file properties");
                    item.Pending.Attributes = new ArchiveEntry (opReq, protocolVersion);
                  } catch (SshException) { }
                  item.Pending.Acknowledge (minNextRequestId) ;
                  item.Pending.SetState (3) ;
                }
                else if (item.Pending.GetState () == 4)
                {
                  PacketBuffer yg = null ;

                  // The single-item run lets an open failure abort. Queued items instead close
                  // their local stream, end in state 10 and report only that file.
                  if (resolveRemoteFiles)
                  {
                    yg = await ReceiveResponseAsync (102, 0, minNextRequestId, "Open remote file");
                  }
                  else
                  {
                    try
                    {
                      yg = await ReceiveResponseAsync (102, 0, minNextRequestId, "Open remote file");

                    }
                    catch (SshException e)
                    {
                      if (item.GetDownloadStream () != null)
                      {
                        try
                        {
                          item.GetDownloadStream ().Close () ;
                        }
                        catch (System.IO.IOException closeException)
                        {
                          // nothing
                        }
                      }

                      item.Pending.Acknowledge (minNextRequestId) ;
                      item.Pending.SetState (10) ;

                      FireError (e.GetCode (), e.GetMessage (), item.GetRemoteFile () , item.GetLocalFile ()) ;
                      continue ;
                    }
                  }

                  if (transferError == null)
                  {

                    item.SetHandle (yg.ReadBlock ()) ;

                    // Under operation 5 writing begins at the remote size, e.g. a remote size of
                    // 4096 makes the first write offset 4096.
                    if (operation == 5 && item.Pending.Attributes != null)
                      item.SetStartByte ( item.Pending.Attributes.Size ) ;

                    item.Pending.SetState ( 5 );

                  }

                  // CreateOpenRequest reads startByte, so resetting it confines the resume offset
                  // to the first open.
                  startByte = 0 ;

                  item.Pending.Acknowledge (minNextRequestId) ;

                  yg = null ;

                }
                else if (item.Pending.GetState () == 5)
                {
                  try
                  {
                    await ReceiveResponseAsync (101, 0, minNextRequestId, "Write remote file");
                  }
                  catch (SshException e)
                  {
                    // Code 1103 with writes still outstanding lowers the pending limit to that
                    // count and keeps going; otherwise the error is rethrown.
                    if (e.GetCode () == 1103) {
                      item.Pending.Acknowledge (minNextRequestId) ;
                      if (item.Pending.GetOutstanding () > 0)
                      {
                        
                        item.Pending.SetLimit (item.Pending.GetOutstanding ()) ;
                        continue ;
                      }
                    }
                    throw e;
                  }

                  item.Pending.Acknowledge (minNextRequestId) ;

                  // Truncated percentage of uploaded over total, e.g. 250 of 1000 gives 25; it is
                  // -1 when the total is 0 or waitForData is set.
                  int prc = (item.GetTransferredBytes () != 0 && !waitForData) ? (int) ((((double) item.GetUploadedBytes ())/((double) item.GetTransferredBytes ()))*( 100 )) : -1 ;
                  // ik is an out flag; a handler setting it moves the item to state 6 to close
                  // early.
                  bool[] ik = new bool[1];
                  FireTransfer (0, item.GetRemoteFile (), item.GetLocalFile (), item.GetUploadedBytes (), prc, lastChunk, ik);
                  if (ik[0])
                    item.Pending.SetState ( 6 ) ;

                  // Each acknowledged write renews the wait deadline.
                  if (waitForData)
                    item.SetProgress ( new AsnTime  ().AddSeconds( waitSeconds )) ;
                }
                else if (item.Pending.GetState () == 7)
                {
                  PacketBuffer axv = await ReceiveResponseAsync (103, 1, minNextRequestId, "Close file handle");

                  item.Pending.Acknowledge (minNextRequestId) ;
                  // The state changes only on a 101 reply with nothing outstanding: to 8 if
                  // attributes are to be set and no interruption occurred, else to 10.
                  if (SshSession.ReadMessageId(axv) == 101 && item.Pending.GetOutstanding () == 0) 
                  {
                    if (setFileAttributes && !interrupted) item.Pending.SetState ( 8 ) ;
                    else item.Pending.SetState ( 10 ) ;
                  }
                }
                else if (item.Pending.GetState () == 9)
                {
                  PacketBuffer bm = await ReceiveResponseAsync (101, 0, minNextRequestId, "Set file properties");

                  item.Pending.Acknowledge (minNextRequestId) ;
                  if (SshSession.ReadMessageId(bm) == 101 && item.Pending.GetOutstanding () == 0) {
                    item.Pending.SetState ( 10 ) ;
                  }

                }
              }
            }
            catch (SshException responseFailure)
            {
              transferError = responseFailure;
            }

            // Items that finished or failed have their streams closed in the same pass.
            bool closed = false ;
            if (item.Pending.GetState () == 10 || transferError != null)
            {
              await item.CloseStreamsAsync ();
              closed = true;
            }

            // The queue owner aborts on error; otherwise the error is reported, the item ended and
            // transferError cleared so it does not carry over to the next item.
            if (transferError != null)
            {
              if (isQueueOwner)
                throw transferError ;
              FireError (transferError.GetCode (), transferError.GetMessage (), item.GetRemoteFile () , item.GetLocalFile ()) ;
              item.Pending.SetState (10) ;
              transferError = null ;
            }
            else if (closed)
            {
              FireEndTransfer (0, item.GetRemoteFile (), item.GetLocalFile ()) ;
            }

          }

          // The index advances only when nothing is removed, since RemoveAt shifts later items
          // down.
          for (itemIndex = 0 ; itemIndex < requestQueue.Count ;  )
          {
            if ( ((TransferItem) requestQueue [itemIndex]).IsIdle () || 
              ((TransferItem) requestQueue [itemIndex]).Pending.GetState () == 10 || 
              ((TransferItem) requestQueue [itemIndex]).Pending.GetState () == 1)
              requestQueue.RemoveAt ( itemIndex) ;
            else
              itemIndex ++ ;
          }
        }
      }
      catch (Exception failure)
      {
        // Held rather than thrown so draining and release still run.
        pendingException = failure;

      }

      // Outstanding replies are consumed before the items are released.
      await DrainResponsesAsync ();

      await ReleaseItemsAsync (requestQueue);

      // Rethrows with the original stack trace preserved.
      if (pendingException != null)
        System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(pendingException).Throw();
    }
  }
}
