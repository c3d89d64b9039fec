using System;
using System.Net.Sockets;
using System.Collections;
using SftpClient;
namespace SftpClient{
  //
  //===[ BufferedSocketConnection ]=====================================================================
  //
  // Base class for the lower level connection classes: keeps received data in a ring buffer, hands it
  //  to the owner in lines, terminator-delimited blocks or fixed-size chunks, and sends data out.
  //
  internal abstract class BufferedSocketConnection:ICharsetProvider, IByteStream {
    //
    //===[ Variable Declarations ]=================================================================
    //
    private int connectMode = 0;    // 0 = wait for the connection, 1 = do not wait
    protected ClientConnection2 Owner = null;  // event sink
    protected Socket ConnectedSocket = null;  // worker socket
    protected Socket ClientSocket = null;  // listener socket
    protected bool WriteReady = false;
    protected bool BlockOnWrite = true;
    protected int    SavedCount = 0;
    protected bool   ProcessingEnabled = true;
    // Receive-data storage
    protected byte[]  ReceiveBuffer   = null; // the input ring buffer
    protected byte[]  UserBuffer   = null; // user-supplied output buffer, for zero-copy
    protected int     ReadIndex  = 0;
    protected int     ScanIndex   = 0;
    protected int     WriteIndex  = 0;
    protected int     ConnectionState  = 0;

    protected bool    HasReceived    = false;
    protected bool    CloseRequested       = false;
    protected System.Threading.Thread ReaderThread  = null;
    protected EngineException     PendingError    = null;

    protected bool    PendingStop  = false;
    protected bool    StopRequested  = false; // delayed disconnect request
    protected bool    Suspended = false;
    protected bool    AutoReceive    = true;
    private bool    initialized    = false;
    private bool    detached       = false;
    private bool    lineMode = false;
    private int     bufferSize = 2048;
    private int     readLimit   = 0;
    private int     lastLineEnd   = -1;
    // Throttling information
    protected long    BytesInWindow = 0;
    protected long    TotalBytesReceived  = 0;
    private long    rateLimit = 0;
    private long    rateWindowStart = 0;
    protected long    LastResetTick = 0;
    // Safety
    private bool     processingActive = false;
    private byte[] terminator = ICharsetProvider.izg;
    private bool     reconnectAllowed = false;
    private bool     exclusive = false;
    protected bool    PassThrough = false;
    protected bool    Redirecting = false;
    protected IChannelOps Sink = null;
    // The security layer (TLS) the data runs through, or null.
    public IChannelOps hV() { return Sink; }
    protected byte[]  SinkBuffer = null;
    private System.Collections.Hashtable  savedState = null;
    //
    //===[ BufferedSocketConnection (con) ]========================================================
    //
    public BufferedSocketConnection(ClientConnection2 d, Socket n, object @as) : base (@as) {
      Owner  = d;
      this.ClientSocket  = n;

      // Set up buffer(s)
      ReceiveBuffer  = new byte[65537];
    }
    //
    //===[ Release ]===============================================================================
    //
    public override void Release( bool d) {
      // First, free our link to the event handler
      Owner  = null;
      this.ClientSocket  = null;

      base.Release( d);
    }
    //
    //===[ SetSocket ]=============================================================================
    //
    // Disconnects, then associates this instance with a new listener socket.
    //
    public void SetSocket( object d) {
      ChangeConnection( false, false);

      ConnectedSocket = null;

      this.ClientSocket  = (Socket) d;
    }
    //
    //===[ GetConnectedSocket ]====================================================================
    //
    public object GetConnectedSocket() {
      return ConnectedSocket;
    }
    //
    //===[ SetProcessing ]=========================================================================
    //
    public void SetProcessing( bool d) {
      lock ( izr) {
        this.ProcessingEnabled = d;
        if ( d) {
          ProcessReceive();
        }
      }
    }
    //
    //===[ IsInitialized ]=========================================================================
    //
    public bool IsInitialized() {
      return initialized;
    }
    //
    //===[ IsDetached ]============================================================================
    //
    public bool IsDetached() {
      return detached;
    }
    //
    //===[ SetDetached ]===========================================================================
    //
    public void SetDetached( bool d) {
      detached = d;
    }
    //
    //===[ IsLineMode ]============================================================================
    //
    // Return whether input is split at line ends.
    //
    public bool IsLineMode() {
      return this.lineMode;
    }
    //
    //===[ SetSuppressed ]=========================================================================
    //
    // Set whether input is split at line ends.
    //
    public void SetSuppressed( bool d) {
      lock ( izr) {
        this.lineMode = d;
        if ( this.ProcessingEnabled) {
          ProcessReceive();
        }
      }
    }
    //
    //===[ GetTerminator ]=========================================================================
    //
    public byte[] GetTerminator() {
      lock ( izr) {
        return terminator;
      }
    }
    //
    //===[ SetTerminator ]=========================================================================
    //
    // Set the bytes that mark the end of an input block.
    //
    public void SetTerminator( byte[] d) {
      lock ( izr) {
        terminator = d;
        if ( this.ProcessingEnabled) {
          ProcessReceive();
        }
      }
    }
    //
    //===[ GetBufferSize ]=========================================================================
    //
    public int GetBufferSize() {
      lock ( izr) {
        return bufferSize;
      }
    }
    //
    //===[ SetBufferSize ]=========================================================================
    //
    // Set the amount of data to deliver at once, growing the input buffer if needed.
    //
    public void SetBufferSize( int d) {
      lock ( izr) {
        // The ring buffer always holds at least one byte more than the chunk size, because one
        // slot always stays empty.
        if ( !( d < ReceiveBuffer.Length)) {
          ReceiveBuffer = new byte[d+1];
        }
        bufferSize = d;
        if ( this.ProcessingEnabled) {
          ProcessReceive();
        }
      }
    }
    //
    //===[ GetReadLimit ]==========================================================================
    //
    public int GetReadLimit() {
      lock ( izr) {
        return readLimit;
      }
    }
    //
    //===[ IsSuspended ]===========================================================================
    //
    public bool IsSuspended() {
      return Suspended;
    }
    //
    //===[ SetSuspended ]==========================================================================
    //
    public void SetSuspended( bool d) {
      Suspended = d;
    }
    //
    //===[ GetPendingLength ]======================================================================
    //
    public int GetPendingLength() {
      return SavedCount;
    }
    //
    //===[ GetRateLimit ]==========================================================================
    //
    public long GetRateLimit() {
      return rateLimit;
    }
    //
    //===[ SetRateLimit ]==========================================================================
    //
    public void SetRateLimit( long d) {
      rateLimit = d;
    }
    //
    //===[ GetAutoReceive ]========================================================================
    //
    public bool GetAutoReceive() {
      return AutoReceive;
    }
    //
    //===[ SetAutoReceive ]========================================================================
    //
    public void SetAutoReceive( bool d) {
      AutoReceive = d;
    }
    //
    //===[ GetSavedState ]=========================================================================
    //
    // Return the session information held by the sink, if any, or the last one stored.
    //
    public System.Collections.Hashtable GetSavedState() {
      if ( Sink != null) savedState = Sink.GetSessionInfo();

      return savedState;
    }
    //
    //===[ ProcessReceive ]========================================================================
    //
    public void ProcessReceive() {
      RunProcessing( true);
    }
    //
    //===[ ChangeConnection ]======================================================================
    //
    // Handle a request to connect or disconnect.
    //
    public void ChangeConnection( bool d, bool n) {
      if ( d) {
        connectMode = ( n ? 0 : 1);

        WriteReady = false;

        try {
          BeginConnect();

          // Wait for the connection to establish
          if ( connectMode == 0) {
            while ( !IsEstablished()) {
              // A null socket while waiting means the connect failed or was dropped, so the loop
              // must not spin forever.
              if ( ConnectedSocket == null) throw new EngineException( 1120, "Connection dropped by remote host.");
              Owner.WaitUntilDeadline();
            }
          }
        }
        catch ( EngineException ex) {
          // The disconnect is reported only if the peer had already closed and data is still
          // buffered.
          bool      disconnect = ( ( this.ConnectionState == 2) && HasData());

          DetachSink();
          if ( disconnect) ReportDisconnect( PendingError);

          throw ex;
        }
      }
      else {
        if ( ConnectedSocket == null) return;

        DetachSink();
        ReportDisconnect( PendingError);
      }
    }
    //
    //===[ Send ]==================================================================================
    //
    // Send an entire array.
    //
    public void Send( byte[] d) {
      SendRange( d, 0, d.Length);
    }
    //
    //===[ SendRange ]=============================================================================
    //
    public void SendRange( byte[] d, int n, int @as) {
      // Make sure we're connected
      lock ( izr) {
        if ( ConnectedSocket == null) throw new EngineException( 1117, "Action impossible while not connected.");
      }

      SendInternal( d, n, @as, 1, this.BlockOnWrite);
    }
    //
    //===[ SendChunk ]=============================================================================
    //
    public void SendChunk( byte[] d, int n, int @as, int bd) {
      SendInternal( d, n, @as, bd, true);
    }
    //
    //===[ SendInternal ]==========================================================================
    //
    // Send data, either through the sink or directly.
    //
    public void SendInternal( byte[] d, int n, int @as, int bd, bool be) {
      lock ( izr) {
        // A non-blocking send is refused unless the socket has signaled it can be written;
        // WriteReady is then cleared until the next signal.
        if ( !WriteReady && !be) {
          this.NotifyWouldBlock();
          throw new EngineException( 135, "Operation would block.");
        }
        WriteReady = false;
      }

      Owner.RecordScriptCommand( 0, d, n, @as);

      // With a sink attached, application data goes through it and not straight to the socket.
      if ( Sink != null) {
        Sink.SendApplicationData( d, n, @as, bd);
      }
      else {
        SendRaw( d, n, @as, bd, be);
      }
    }
    //
    //===[ CopyFromRing ]==========================================================================
    //
    // Copy data out of the ring buffer, starting at the read index.
    //
    protected void CopyFromRing( byte[] d, int n) {
      if ( WriteIndex > this.ReadIndex) {
        // Data is contiguous from the read index when the write index is ahead of it; callers
        // never ask for more than is buffered.
        System.Array.Copy( ReceiveBuffer, this.ReadIndex, d, 0, n);
      }
      else if ( !( this.ReadIndex + n > ReceiveBuffer.Length)) {
        System.Array.Copy( ReceiveBuffer, this.ReadIndex, d, 0, n);
      }
      else {
        // Wrapped case: copy the tail of the buffer first, then the rest from index zero. With a
        // 65537-byte buffer, read index 65530 and n = 10, 7 bytes come from the end and 3 from the
        // start.
        System.Array.Copy( ReceiveBuffer, this.ReadIndex, d, 0, ReceiveBuffer.Length-this.ReadIndex);
        int nCharsRemaining = n - ( ReceiveBuffer.Length-this.ReadIndex);
        System.Array.Copy( ReceiveBuffer, 0, d, ReceiveBuffer.Length-this.ReadIndex, nCharsRemaining);
      }
    }
    //
    //===[ ReadUntilTerminator ]===================================================================
    //
    // Retrieve a block from the input buffer, ending at the given terminator or at the buffer size.
    //
    protected byte[] ReadUntilTerminator( byte[] d, ref bool n) {
      int     fd = this.ScanIndex;
      int     offset = 0;
      int     fx = d.Length;
      byte[]  fy = null;
      int     iV = this.GetBufferSize();

      // The read limit can only reduce the amount of returned data
      if ( this.GetReadLimit() > 0) {
        iV = System.Math.Min( this.GetReadLimit(), iV);
      }

      // Look for the terminator
      for ( ; ( fd = OffsetIfAvailable( this.ScanIndex, offset, fx)) != -1; offset = 1) {
        this.ScanIndex = fd;

        // Enough data collected?
        if ( ( iV > 0) && ( WrapIndex( this.ScanIndex, -ReadIndex) == iV)) {
          if ( UserBuffer != null) {
            fy = UserBuffer;
            // When a user buffer is in place, the data is copied into it and the owner is told the
            // length through UserBufferLength, because the array length no longer matches the data.
            Owner.UserBufferLength = iV;
          }
          else fy = new byte[iV];
          CopyFromRing( fy, iV);

          break;
        }

        // See if we match the terminator
        int     fc = this.ScanIndex;
        int     h = 0;

        // The match may run across the wrap point, so the index advances with WrapIndex instead of
        // plain increment.
        while ( ( h < fx) && ( this.ReceiveBuffer[fc] == d[h])) {
          fc = WrapIndex( fc, 1);
          h++;
        }

        if ( h == fx) {
          // Skip the terminator, too
          int   bh = WrapIndex( fc, -ReadIndex) - fx;

          if ( UserBuffer != null) {
            fy = UserBuffer;
            Owner.UserBufferLength = bh;
          }
          else fy = new byte[bh];
          CopyFromRing( fy, bh);

          this.ScanIndex = fc;
          n = true;

          break;
        }
      }

      return fy;
    }
    //
    //===[ OffsetIfAvailable ]=====================================================================
    //
    // Moves an index forward and returns it if at least the given number of bytes remain after it;
    //  otherwise returns -1.
    //
    protected int OffsetIfAvailable( int d, int n, int @as) {
      int     ag = WrapIndex( d, n);

      // The distance from the candidate index to the write index is the number of unread bytes
      // after it; -1 means fewer than the wanted count are available, which ends the scans.
      return ( WrapIndex( this.WriteIndex, -ag) >= @as ? ag : -1);
    }
    //
    //===[ WrapIndex ]=============================================================================
    //
    // Adds a signed offset to an index of the input buffer, wrapping around the buffer ends.
    //
    protected int WrapIndex( int d, int n) {
      int     ah = d + n;

      // Only a single wrap is handled, so the offset must lie within one buffer length of the
      // index.
      if ( ah < 0)
        ah += ReceiveBuffer.Length;
      else if ( !( ah < ReceiveBuffer.Length))
        ah -= ReceiveBuffer.Length;

      return ah;
    }
    //
    //===[ ReadLine ]==============================================================================
    //
    // Check to see if a line of input is available.
    //
    protected byte[] ReadLine() {
      int     cq = ScanIndex;
      int     offset = 0;
      byte[]  cr = null;

      // Check for a line end
      for ( ; ( cq = OffsetIfAvailable( this.ScanIndex, offset, 1)) != -1; offset = 1) {
        this.ScanIndex = cq;

        // A line ends at either CR or LF; the terminator byte is consumed but left out of the
        // returned line.
        int     cs = ReceiveBuffer[ScanIndex];

        if ( ( cs == (int) '\n') || ( cs == (int) '\r')) {
          this.ScanIndex = WrapIndex( this.ScanIndex, 1);

          int     cu = WrapIndex( ScanIndex, -ReadIndex)-1;

          if ( UserBuffer != null) {
            cr = UserBuffer;
            Owner.UserBufferLength = cu;
          }
          else cr = new byte[cu];
          CopyFromRing( cr, cu);

          // Remember the line end, to skip a following LF
          lastLineEnd = cs;
          break;
        }
      }

      return cr;
    }
    //
    //===[ ReadAvailable ]=========================================================================
    //
    // Return one buffer's worth of data, or everything when no terminator is set.
    //
    protected byte[] ReadAvailable() {
      byte[] cx = null;

      int fz = this.GetBufferSize();

      // The read limit can only reduce the amount of returned data
      if ( this.GetReadLimit() > 0) {
        fz = System.Math.Min( this.GetReadLimit(), fz);
      }

      // Deliver a full chunk whenever at least the chunk size is buffered.
      if ( !( WrapIndex( this.WriteIndex, -ReadIndex) < fz)) {
        if ( UserBuffer != null) {
          cx = UserBuffer;
          Owner.UserBufferLength = fz;
        }
        else cx = new byte[fz];
        CopyFromRing( cx, fz);

        this.ScanIndex = WrapIndex( this.ReadIndex, fz);
      }
      else if ( this.terminator.Length == 0) {
        int     da = WrapIndex( this.WriteIndex, -ReadIndex);

        if ( UserBuffer != null) {
          cx = UserBuffer;
          Owner.UserBufferLength = da;
        }
        else cx = new byte[da];
        CopyFromRing( cx, da);

        this.ScanIndex = this.WriteIndex;
      }

      return cx;
    }
    //
    //===[ GetFreeSpace ]==========================================================================
    //
    // Return the contiguous free space in the input buffer.
    //
    protected int GetFreeSpace() {
      int     i;

      // Writes never go past the buffer end, so this is only the space up to the end, not the
      // total free space.
      if ( !( this.WriteIndex < this.ReadIndex)) {
        i = this.ReceiveBuffer.Length - this.WriteIndex;
        // One slot is always left empty so that a full buffer is never mistaken for an empty one,
        // where the read index equals the write index.
        if ( this.ReadIndex == 0) i--;
      }
      else {
        // Same rule when the write index is behind the read index: stop one byte short of it.
        i = this.ReadIndex - this.WriteIndex - 1;
      }

      return i;
    }
    //
    //===[ HasData ]===============================================================================
    //
    protected bool HasData() {
      return !( this.ReadIndex == this.WriteIndex);
    }
    //
    //===[ IsEstablished ]=========================================================================
    //
    protected bool IsEstablished() {
      lock ( izr) {
        return ( this.ConnectionState == 1);
      }
    }
    //
    //===[ DetachSink ]============================================================================
    //
    // Close and drop the sink, if any, and cancel any pending operation.
    //
    protected void DetachSink() {
      lock ( izr) {
        if ( Sink != null) {

          // The session is closed only while the connection is up; states 0 and 2 mean it is not
          // connected or already closing.
          if ( ( ConnectionState != 0) && ( ConnectionState != 2)) {
            Sink.CloseSession();
          }
          // The session information is kept after the sink is dropped so that GetSavedState can
          // still return it.
          savedState = Sink.GetSessionInfo();
          Sink = null;
          SinkBuffer = null;

          Redirecting = PassThrough = false;
        }

        ClearPending();
      }
    }
    //
    //===[ Shutdown ]==============================================================================
    //
    // Clean up after a connection ends.
    //
    protected void Shutdown() {
      if ( connectMode == 0) {
        ThreadHelper.k(izr);
      }
      this.Owner.RefreshTimers( 0);
      OnError( null);

      if ( ConnectedSocket != null) {
        NotifyDisconnected();
      }
    }
    //
    //===[ FailWith ]==============================================================================
    //
    // Report a connection error to the event sink.
    //
    protected void FailWith( EngineException d) {
      if ( connectMode == 0) {
        if ( Owner.PendingSessionError == null) {
          Owner.PendingSessionError = d;
        }
      }
      OnError( d);

      ThreadHelper.k(izr);
    }
    //
    //===[ ThrottleReceive ]=======================================================================
    //
    // Wait while the current rate exceeds the rate limit.
    //
    protected void ThrottleReceive() {
      long    cc = GetCurrentRate();

      // -1 means no rate limit is set, so nothing waits.
      if ( cc < 0)  return;

      for ( ; cc > rateLimit; cc = GetCurrentRate()) {
        Owner.WaitUntilDeadline();
      }
    }
    //
    //===[ OnBytesReceived ]=======================================================================
    //
    // Account for newly received data, passing it to the sink if there is one, then process the
    //  input. Zero bytes marks the end of the connection.
    //
    protected void OnBytesReceived( int d) {
      try {
        if ( d > 0) {
          TotalBytesReceived += d;

          if ( Sink != null) {
            // The first record after attaching, when nothing had been received before, arrives in
            // the ring buffer; later ones arrive in SinkBuffer.
            if ( PassThrough) {
              Sink.ReceiveRecords( ReceiveBuffer, ReadIndex, d);
              PassThrough = false;
            }
            else {
              Sink.ReceiveRecords( SinkBuffer, 0, d);
            }

            // Data handed to the sink is not stored in the ring buffer; the sink delivers the
            // decoded data through ReadBytes.
            d = 0;
          }

          // While redirecting, the raw bytes read into SinkBuffer are moved into the ring buffer
          // once, and then the sink is dropped for good.
          if ( Redirecting) {
            if ( SinkBuffer != null) {
              System.Array.Copy( SinkBuffer, 0, ReceiveBuffer, WriteIndex, d);
            }
            else {
              d = 0;
            }
            
            Redirecting = false;
            savedState = null;
            Sink = null;
            SinkBuffer = null;
          }

          if ( Sink == null) {
            Owner.RecordScriptCommand( 1, ReceiveBuffer, WriteIndex, d);
          }
          WriteIndex = WrapIndex( WriteIndex, d);
          HasReceived = true;
        }
        else {
          // Zero bytes means the peer closed; state 2 lets RunProcessing drain the buffer and then
          // report the disconnect.
          if ( this.ConnectionState != 0)  this.ConnectionState = 2;
        }

        ProcessReceive();
      }
      catch {
      }
    }
    //
    //===[ RunProcessing ]=========================================================================
    //
    // Hand buffered input to the owner as lines, terminated blocks or chunks.
    //
    private void RunProcessing( bool d) {
      // A processing request is ignored while not connected.
      if ( d && ( this.ConnectionState == 0)) ;
      // Don't enter twice, and only run on the owner's active thread
      else if ( processingActive || ( ( Owner.ActiveThread != null) && !( System.Threading.Thread.CurrentThread == Owner.ActiveThread))) {
        ThreadHelper.k( izr);
      }
      else {
        processingActive = true;

        try {
          // The loop keeps going only while the socket is unchanged, so a disconnect or reconnect
          // made from a callback ends it.
          for ( Socket bj = ConnectedSocket; bj == ConnectedSocket; ) {

            // Skip the LF following a CR line end
            if ( !( this.lastLineEnd == -1)) {
              // The CR/LF check needs one byte to look at, so it waits until data is present.
              if ( !HasData())  break;

              if ( ( lastLineEnd == (int) '\r') && ( ReceiveBuffer[ScanIndex] == '\n')) {
                // With a count of 0 this always advances past the LF, putting read and scan
                // indexes after it.
                this.ScanIndex = this.ReadIndex = OffsetIfAvailable( this.ScanIndex, 1, 0);
              }
              lastLineEnd = -1;
            }

            // Checked after the LF skip so that a pending CR state is still cleared while
            // processing is off.
            if ( !ProcessingEnabled)  break;

            if ( HasData()) {
              byte[]  bn = null;

              // Look for line ends
              if ( IsLineMode()) {
                bn = this.ReadLine();
                if ( bn != null) {
                  // ReadIndex is advanced before the callback, so reentrant calls never see the
                  // delivered data again.
                  this.ReadIndex = this.ScanIndex;
                  this.Owner.RefreshTimers( bn == this.UserBuffer ? this.Owner.UserBufferLength : bn.Length);
                  DeliverData( bn, true);
                  continue;
                }
              }
              
              // Search for the terminator?
              if ( terminator.Length != 0) {
                bool    bo = false;

                bn = ReadUntilTerminator( terminator, ref bo);

                if ( bn != null) {
                  ReadIndex = ScanIndex;
                  Owner.RefreshTimers(bn == UserBuffer ? Owner.UserBufferLength : bn.Length);
                  DeliverData( bn, bo);
                  continue;
                }
              }
              
              // Search for a certain amount of data?
              bn = ReadAvailable();

              if ( bn != null) {
                this.ReadIndex = this.ScanIndex;
                Owner.RefreshTimers(bn == UserBuffer ? Owner.UserBufferLength : bn.Length);
                DeliverData( bn, false);
                continue;
              }
            }

            // Discard what is left once the connection is closing
            if ( d && ( this.ConnectionState == 2)) {
              ScanIndex = this.ReadIndex = this.WriteIndex;
            }
            break;
          }
        }
        finally {
          processingActive = false;

          // Perform any delayed disconnect, if needed
          if ( PendingStop && StopRequested && !HasData()) {
            StopRequested = false;
            ChangeConnection( false, false);
          }
        }

        // Finish a closing connection once all input is consumed
        if ( d && ( ConnectionState == 2) && !HasData()) {
          DetachSink();
          ReportDisconnect( PendingError);
          PendingError = null;
        }

        if ( d && ( ConnectionState == 1)) {
          this.NotifyReceived();
        }
      }
    }
    //
    //===[ GetCurrentRate ]========================================================================
    //
    // Return the current rate in bytes per second, or -1 when no rate limit is set.
    //
    private long GetCurrentRate() {
      lock ( izr) {
        long      dg = StreamUtil.CurrentUnixMilliseconds();

        // Reset the counters every minute
        if ( ( dg - LastResetTick) > 60000) {
          LastResetTick = dg;
          rateWindowStart = dg;
          BytesInWindow = 0;
        }

        if ( !( rateLimit > 0))  return -1;

        // Zero elapsed time returns 0 to avoid dividing by zero.
        if ( !( ( dg - rateWindowStart) > 0)) return 0;

        if ( BytesInWindow < 0) BytesInWindow = 0;

        // Bytes divided by elapsed seconds; for example 5000 bytes over 2500 ms gives 2000 bytes
        // per second.
        return (long) ( BytesInWindow / ( ( dg - rateWindowStart) / 1000.0));
      }
    }
    //
    //===[ ValidateState ]=========================================================================
    //
    protected virtual bool ValidateState() {
      throw new System.NotSupportedException();
    }
    //
    //===[ BeginConnect ]==========================================================================
    //
    protected virtual void BeginConnect() {
      throw new System.NotSupportedException();
    }
    //
    //===[ ClearPending ]==========================================================================
    //
    protected virtual void ClearPending() {
      throw new System.NotSupportedException();
    }
    //
    //===[ NotifyReceived ]========================================================================
    //
    public virtual void NotifyReceived() {
      throw new System.NotSupportedException();
    }
    //
    //===[ SendRaw ]===============================================================================
    //
    public virtual void SendRaw( byte[] d, int n, int @as, int bd, bool be) {
      throw new System.NotSupportedException();
    }
    //
    //===[ OnError ]===============================================================================
    //
    // Pass a connection error to the event sink.
    //
    public virtual void OnError( EngineException d) {
      Owner.OnTransportConnected( d);
    }
    //
    //===[ ReportDisconnect ]======================================================================
    //
    public virtual void ReportDisconnect( EngineException d) {
      if ( Owner != null) Owner.OnTransportDisconnected( d);
    }
    //
    //===[ DeliverData ]===========================================================================
    //
    // Pass received data to the event sink.
    //
    public virtual void DeliverData( byte[] d, bool n) {
      Owner.OnTransportDataIn( d, n);
    }
    //
    //===[ ReportFailure ]=========================================================================
    //
    public virtual void ReportFailure( EngineException d) {
      Owner.OnTransportError( d);
    }
    //
    //===[ NotifyDisconnected ]====================================================================
    //
    public virtual void NotifyDisconnected() {
      Owner.OnTransportReadyToSend();
    }
    //
    //===[ NotifyWouldBlock ]======================================================================
    //
    public virtual void NotifyWouldBlock() {
      Owner.OnTransportWouldBlock();
    }
    //
    //===[ WriteBlock ]============================================================================
    //
    public virtual void WriteBlock( int d, byte[] n) {
      Owner.OnTransportDataSent( d, n);
    }
    //
    //===[ ReadBytes ]=============================================================================
    //
    // Store data into the input buffer and process it; returns how much was taken.
    //
    public int ReadBytes( byte[] d, int n, int @as) {
      // Only what fits contiguously is taken; the caller must resend the rest, using the returned
      // count.
      int     dh = System.Math.Min( @as, this.GetFreeSpace());


      System.Array.Copy( d, n, this.ReceiveBuffer, this.WriteIndex, dh);

      Owner.RecordScriptCommand( 1, d, n, dh);
      this.WriteIndex = WrapIndex( this.WriteIndex, dh);

      ProcessReceive();

      return dh;
    }
    //
    //===[ WriteBlock ]============================================================================
    //
    public void WriteBlock( byte[] d, int n, int @as, int bd, int be) {
      SendRaw( d, n, @as, bd, true);

      // The count is stored for later use by WriteAll.
      this.SavedCount = be;
    }
    //
    //===[ WriteAll ]==============================================================================
    //
    public void WriteAll( byte[] d) {
      WriteBlock( SavedCount, d);
    }
    //
    //===[ SetCallback ]===========================================================================
    //
    public void SetCallback( EngineException d) {
    }
    //
    //===[ Flush ]=================================================================================
    //
    public void Flush() {
    }
    //
    //===[ SetBlocking ]===========================================================================
    //
    // Drop the sink and redirect further input.
    //
    public void SetBlocking( bool d) {
      lock ( izr) {
        Redirecting = true;
        PassThrough = false;
        if ( Sink != null) {
          savedState = Sink.GetSessionInfo();
          Sink = null;
        }
        ThreadHelper.k(izr);
      }

      if ( d && reconnectAllowed) {
        // State 2 makes the connection close once the input is drained.
        ConnectionState = 2;
      }
    }
    //
    //===[ Reset ]=================================================================================
    //
    public void Reset() {
      Owner.WaitUntilDeadline();
    }
    //
    //===[ GetSink ]===============================================================================
    //
    public IChannelOps GetSink() {
      return Sink;
    }
    //
    //===[ SetReconnectAllowed ]===================================================================
    //
    public void SetReconnectAllowed( bool d) {
      reconnectAllowed = d;
    }
    //
    //===[ IsReconnectAllowed ]====================================================================
    //
    public bool IsReconnectAllowed() {
      return reconnectAllowed;
    }
    //
    //===[ SetExclusive ]==========================================================================
    //
    public void SetExclusive( bool d) {
      this.exclusive = d;
    }
    //
    //===[ IsExclusive ]===========================================================================
    //
    public bool IsExclusive() {
      return this.exclusive;
    }
    //
    //===[ AttachSink ]============================================================================
    //
    // Route all further traffic through the given sink.
    //
    public void AttachSink( IChannelOps d) {
      ConnectedSocket.Blocking = true;
      SinkBuffer = new byte[20480];
      // PassThrough is set only when no data has arrived yet, so the first record is read from the
      // ring buffer.
      PassThrough = !HasReceived;
      Redirecting = false;

      Sink = d;
      Sink.StartSession((IByteStream) this);

      // Process data that has already arrived
      if ( HasReceived) {
        // The reentry flag is cleared so that the NotifyReceived call can process data that
        // arrived before the sink was attached.
        processingActive = false;
        this.NotifyReceived();
      }
    }
    //
    //===[ SetInitialReceive ]=====================================================================
    //
    public void SetInitialReceive( bool d) {
      HasReceived = d;
    }
  }
}
