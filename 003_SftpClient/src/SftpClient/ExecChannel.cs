/*
 * Runs a remote command over an SSH channel held in stdChannel, and leaves starting the command to
 * subclasses through RunCommand. Output packets for stdChannel are first copied raw to the
 * optional stdOutStream or stdErrStream. They then pass through the optional escape-sequence
 * filter and reach the abstract OnStdOutData or OnStdErrData callbacks. Standard input goes
 * straight to the channel once it exists; before that it is parked in stdInStream until
 * PumpStdInStream sends it. Exit status and exit-signal text are captured from channel requests,
 * and every setting can be read or written by name through GetOrSetConfig.
 */
namespace SftpClient {
using System;
internal abstract class ExecChannel : SshClient {
  public abstract void RunCommand(string text) /* throws EngineException */;
  
  public abstract void OnStdErrData(byte[] data) /* throws EngineException */;
  
  public abstract void OnStdOutData(byte[] data) /* throws EngineException */;
  
  /// <summary>
  /// useTerminal and terminalType are not touched by ResetState, so they keep their values across
  /// ResetOnReset.
  /// </summary>
  protected internal bool useTerminal = true;
  protected internal string terminalType = "vt100";
  /// <summary>
  /// SetCommandEol stores "" in place of null, so this field is never null after a set.
  /// </summary>
  protected internal string commandEol = "\n";
  protected internal string pendingCommandText = "";
  /// <summary>
  /// Holds a file name deferred by SendStdInFile; it is set back to "" once a send finishes or
  /// fails, and ResetState leaves it alone.
  /// </summary>
  protected internal string pendingStdInFile = "";
  protected internal SshChannel3 stdChannel = null;
  /// <summary>
  /// Opcode/value pairs ended by a zero opcode; the default single zero byte means no modes, and
  /// GetTerminalModes renders it as "".
  /// </summary>
  protected internal byte[] encodedTerminalModes = new byte[1];
  /// <summary>
  /// Filled from an "exit-status" request on stdChannel.
  /// </summary>
  protected internal int exitStatus = 0;
  /// <summary>
  /// Filled from an "exit-signal" request on stdChannel.
  /// </summary>
  protected internal string errorMessage = "";
  /// <summary>
  /// Set when stdChannel closes and cleared again by ResetForNewCommand.
  /// </summary>
  protected internal bool channelClosed = false;
  protected internal TransferStream stdInStream = null;
  protected internal TransferStream stdOutStream = null;
  protected internal TransferStream stdErrStream = null;
  protected internal int terminalWidth = 80;
  protected internal int terminalHeight = 24;
  protected internal bool terminalUsePixel = false;
  /// <summary>
  /// When true, closing stdChannel also calls Disconnect for the whole session.
  /// </summary>
  protected internal bool disconnectOnChannelClose = true;
  /// <summary>
  /// Applied after the raw bytes have gone to the std streams, so the streams get unfiltered data
  /// and only the callbacks see filtered data.
  /// </summary>
  protected internal EscapeSequenceFilter2 outputFilter = null;

  public ExecChannel(object host, object context) : base (host, context)  /* throws EngineException */ {
    ResetState();
  }

  /// <summary>
  /// Restores per-command defaults and drops any attached std streams. A close that throws
  /// IOException is ignored so the reset always runs to the end.
  /// </summary>
  private void ResetState() {
    commandEol = "\n";
    pendingCommandText = "";
    stdChannel = null;
    encodedTerminalModes = new byte[1];
    exitStatus = 0;
    errorMessage = "";
    channelClosed = false;
    terminalWidth = 80;
    terminalHeight = 24;
    terminalUsePixel = false;
    disconnectOnChannelClose = true;
    outputFilter = null;

    if (this.stdInStream != null) {
      try {
        this.stdInStream.Hn();
      }
      catch (System.IO.IOException) {
        // ignore
      }
      this.stdInStream = null;
    }
    if (stdOutStream != null) {
      try {
        stdOutStream.Hn();
      }
      catch (System.IO.IOException) {
        // ignore
      }
      stdOutStream = null;
    }
    if (stdErrStream != null) {
      try {
        stdErrStream.Hn();
      }
      catch (System.IO.IOException) {
        // ignore
      }
      stdErrStream = null;
    }
  }

  public void Execute(string text) /* throws EngineException */ {
    RunCommand(text);
  }

  public bool HasOutputFilter() {
    return outputFilter != null;
  }

  public void SetOutputFilter(bool enabled) {
    if (enabled) outputFilter = new EscapeSequenceFilter2(); else outputFilter = null;
  }

  public string GetCommandEol() {
    return commandEol;
  }

  public void SetCommandEol(string value) {
    commandEol = value != null ? value : "";
  }

  public string GetTerminalType() {
    return terminalType;
  }

  public void SetTerminalType(string value) {
    terminalType = value;
  }

  /// <summary>
  /// Reads an opcode byte, stops at a zero opcode, and otherwise reads its value; the order matches
  /// what SetTerminalModes writes.
  /// </summary>
  public string GetTerminalModes() {
    ByteReader reader = new ByteReader(encodedTerminalModes);
    byte opcode = 0;
    StringAccumulator text = new StringAccumulator();
    while ((opcode = reader.t()) != 0) {
      if (text.h() > 0) {
        text.ci(",");
      }
      // Renders each pair as "opcode=value" joined by commas, such as "53=0,128=38400";
      // SetTerminalModes reads this same form back.
      text.ci(opcode.ToString() + "=" + reader.N());
    }
    return text.U();
  }

  /// <summary>
  /// For "53=0,128=38400" it writes opcode 53, value 0, opcode 128, value 38400 and a closing 0. An
  /// opcode above 255 makes byte.Parse throw OverflowException.
  /// </summary>
  public void SetTerminalModes(string modes) /* throws EngineException */ {
    string[] pairs = StringHelper.Tu(modes, ",", true);
    ByteReader writer = new ByteReader();

    for (int n = 0; n < pairs.Length; n++) {
      string[] pair = StringHelper.Tu(pairs[n], "=", true);
      byte opcode = byte.Parse(pair[0]);
      // Zero is the end marker in the encoding, so a zero opcode ends parsing and any later pairs
      // are ignored.
      if (opcode == 0) {
        break;
      }
      writer.VV(opcode);
      writer.Vp(int.Parse(pair[1]));
    }
    // The terminator is appended after the loop, so the stored buffer always ends with the zero
    // opcode that GetTerminalModes stops at.
    writer.Va(0);
    encodedTerminalModes = writer.I();
  }

  public int GetExitStatus() {
    return exitStatus;
  }

  public string GetErrorMessage() {
    return errorMessage;
  }

  public void WriteStdIn(byte[] data) {
    WriteStdInBytes(data);
  }

  public void WriteStdInText(string text) /* throws EngineException */ {
    WriteStdInBytes(StringHelper.hD(text, ((ICharsetProvider)this).D()));    
  }

  /// <summary>
  /// With an open channel the bytes are delivered at once. Otherwise stdInStream is replaced by a
  /// memory stream over this data, so only the last call made before the channel exists is kept for
  /// PumpStdInStream.
  /// </summary>
  public void WriteStdInBytes(byte[] data) {
    if (stdChannel != null) {
      stdChannel.Deliver(data, 0, data.Length);
    } else {
      stdInStream = new MemoryInputStream(data);
    }
  }

  /// <summary>
  /// Copies stdInStream to stdChannel in 16 KB chunks until Tx returns 0 or less. stdChannel must
  /// be set whenever stdInStream is not null. An IOException becomes error 305.
  /// </summary>
  protected internal void PumpStdInStream() /* throws EngineException */ {
    if (stdInStream != null) {
      try {
        int count = 0;
        byte[] buffer = new byte[1024 * 16];
        while ((count = stdInStream.Tx(buffer, 0, buffer.Length)) > 0) {
          stdChannel.Deliver(buffer, 0, count);
        }
      }
      catch (System.IO.IOException ex) {
        string message = "Could not send std in to executing command: " + EngineException.e(ex);
        throw new EngineException(ex, 305, message);
      }        
    }
  }

  /// <summary>
  /// Defers the file when there is no channel or the close has already been sent. Otherwise it
  /// streams the file in 16 KB chunks, logging the running total after each chunk.
  /// </summary>
  protected internal void SendStdInFile(string fileName) /* throws EngineException */ {
    //Not overwrite any existing data.
    if (stdChannel == null || stdChannel.IsCloseSent()) {
      pendingStdInFile = fileName;
    }
    else {
      TransferStream file = null;
      bool stopped = false;

      try {
        file = new LocalFileReader(fileName);
        int count = 0;
        long total = 0;
        byte[] buffer = new byte[1024 * 16];
        LogInfo("[StdInFile] Start sending \"" + fileName + "\".");

        while ((count = file.Tx(buffer, 0, buffer.Length)) > 0) {
          stdChannel.Deliver(buffer, 0, count);

          // total is a long, so the logged count stays correct past 2 GB.
          total += count;
          LogInfo("[StdInFile] " + total + " bytes sent for \"" + fileName + "\".");

          // An error recorded in PendingSessionError while a chunk was being sent stops the file early without
          // throwing.
          if (PendingSessionError != null) {
            LogInfo("[StdInFile] " + PendingSessionError.J());
            stopped = true;
            break;
          }
        }
        if (!stopped) LogInfo("[StdInFile] Finish sending \"" + fileName + "\".");
      }
      catch (System.IO.IOException ex) {
        throw new EngineException(305, "An I/O exception has occurred: " + EngineException.e(ex));
      }
      finally {
        // Errors while closing the local file are swallowed so that the finally block can still
        // clear pendingStdInFile.
        if (file != null) {
          try {
            file.Hn();
          }
          catch (System.Exception) { }
          file = null;
        }
        //flag to notify that sending files is done.
        pendingStdInFile = "";
      }
    }
  }

  /// <summary>
  /// Clears this class's state before the base reset runs.
  /// </summary>
  public override void ResetOnReset() {
    ResetState();
    base.ResetOnReset();
  }

  public void SendCommand(string text) /* throws EngineException */ {
    Execute(text);
  }

  public override void WriteBytes(byte[] data) /* throws EngineException */ {
    WriteRaw(data, 0, data.Length);
  }

  /// <summary>
  /// Unlike WriteStdInBytes, data written before stdChannel exists is dropped, not buffered.
  /// </summary>
  public virtual void WriteRaw(byte[] data, int offset, int length) /* throws EngineException */ {
    if (stdChannel != null) {
      stdChannel.Deliver(data, offset, length);
    }
  }

  public override void CloseChannel() /* throws EngineException */ {
    WaitForCompletion();
  }

  /// <summary>
  /// When U() is true the current value is returned as text; otherwise the request's value is
  /// stored and "" is returned. Names not listed here go to the base class.
  /// </summary>
  protected internal override string GetOrSetConfig(ChannelRequest request) /* throws EngineException */ {
    if (request.a("CommandEOL")) {
      if (request.U()) return GetCommandEol();
      SetCommandEol(request.P());
    } else if (request.a("TerminalModes")) {
      if (request.U()) return GetTerminalModes();
      SetTerminalModes(request.P());
    } else if (request.a("EncodedTerminalModes")) {
      if (request.U()) return StringHelper.AV(encodedTerminalModes);
      encodedTerminalModes = StringHelper.AP(request.P());
    } else if (request.a("TerminalWidth")) {
      if (request.U()) return "" + terminalWidth;
      terminalWidth = request.V();
    } else if (request.a("TerminalHeight")) {
      if (request.U()) return "" + terminalHeight;
      terminalHeight = request.V();
    } else if (request.a("TerminalUsePixel")) {
      if (request.U()) return "" + terminalUsePixel;
      terminalUsePixel = request.D();
    } else if (request.a("StdInFile") && !request.U()) {
      SendStdInFile(request.P());
    } else if (request.a("DisconnectOnChannelClose")) {
      if (request.U()) return "" + disconnectOnChannelClose;
      disconnectOnChannelClose = request.D();
    } else if (request.a("UseTerminal")) {
      if (request.U()) return "" + useTerminal;
      useTerminal = request.D();      
    } else if (request.a("TerminalType")) {
      if (request.U()) return GetTerminalType();
      SetTerminalType(request.I());
    } else {
      return base.GetOrSetConfig(request);
    }
    return "";
  }

  /// <summary>
  /// Clears the previous command's pending text and closed flag before the blocking call starts.
  /// </summary>
  internal void ResetForNewCommand() {
    pendingCommandText = "";
    channelClosed = false;

    BeginBlockingCall();
  }

  /// <summary>
  /// Close notices for other channels are ignored.
  /// </summary>
  protected internal override void OnChannelClosed(SshChannel3 ch) /* throws EngineException */ {
    if (ch == stdChannel) {
      channelClosed = true;
      ThreadHelper.k(izr);
      if (disconnectOnChannelClose) Disconnect();
    }
  }

  /// <summary>
  /// Handles data packets for stdChannel. A failed write to stdOutStream is reported as 304, and
  /// the stream is dropped so later packets skip it, but the callback still gets the data.
  /// </summary>
  protected internal override void OnChannelOpened(SshChannel3 ch, ByteReader packet) /* throws EngineException */ {
    if (ch == stdChannel) {
      byte[] data = packet.AA();

      //send to StdOutStream.
      if (stdOutStream != null) {
        try {
          stdOutStream.Tu(data, 0, data.Length);
        }
        catch (System.IO.IOException ex) {
          OnError(304, "Could not write to StdOutStream: " + EngineException.e(ex));
          stdOutStream = null;
        }
      }
      if (outputFilter != null) data = outputFilter.Filter(data);
      OnStdOutData(data);
    }
  }

  protected internal override void OnChannelExtendedData(SshChannel3 ch, ByteReader packet) /* throws EngineException */ {
    if (ch == stdChannel) {
      // The extended-data type code comes before the payload; only type 1 is routed to stderr, and
      // any other type is reported as 304 and discarded.
      int dataType = packet.N();
      if (dataType == 1) { //only accept DataTypeCode = 1
        byte[] data = packet.AA();

        //send to StdErrStream.
        if (this.stdErrStream != null) {
          try {
            this.stdErrStream.Tu(data, 0, data.Length);
          }
          catch (System.IO.IOException ex) {
            OnError(304, "Could not write to StdErrStream: " + EngineException.e(ex));
            stdErrStream = null;
          }
        }
        if (outputFilter != null) data = outputFilter.Filter(data);
        OnStdErrData(data);
      } else {
        OnError(304, "Unexpected channel extended data type: " + dataType + ".");
      }
    }
  }

  /// <summary>
  /// passOn[0] tells the caller whether to pass the request on; it is true on every path except the
  /// OpenSSH keepalive case, which returns early.
  /// </summary>
  protected internal override void OnChannelRequest(SshChannel3 ch, string requestType, ByteReader packet, bool[] passOn) /* throws EngineException */ {
    if (ch == stdChannel) {
      if (requestType.Equals("exit-status")) {
        exitStatus = packet.N();
      } else if (requestType.Equals("exit-signal")) {
        // Skips the signal name and core-dumped flag before the error message and the language tag
        // after it, so only the error message is kept.
        packet.AW();
        packet.y();
        errorMessage = packet.Vf("UTF-8");
        packet.AW();
      } else if (IsOpenSshCompatible() && requestType.Equals("keepalive@openssh.com")) {
        // When OpenSSHCompatible is set, the keepalive request on this channel is not passed on.
        passOn[0] = false;
        return;
      }
    }
    passOn[0] = true;
  }

  /// <summary>
  /// nullBytes is built from nullString during static initialization, so nullString must stay
  /// declared above it.
  /// </summary>
  protected internal static string nullString = "\0";
  protected internal static byte[] nullBytes = StringHelper.AP(nullString);
}
}
