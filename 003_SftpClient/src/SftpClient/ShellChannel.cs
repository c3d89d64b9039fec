/*
 * Runs a shell or command over one SSH channel and keeps its terminal settings: type, size, modes
 * and end-of-line text. Input bytes go straight to the channel, or are held as a stdin stream
 * while no channel exists. Output and stderr data from that channel are copied to optional
 * streams, passed through an optional escape-sequence filter and handed to abstract receive
 * methods. Named settings are read or written through HandleRequestAsync, and unknown names go to
 * the base class. The channel's exit-status and exit-signal requests are recorded for the caller.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace SftpClient {
  abstract class ShellChannel : SessionBase {

    public abstract Task WriteTextAsync2(string text);
    public abstract void ReceiveStdErr(byte[] data);
    public abstract Task ReceiveStdOutAsync(byte[] data);

    protected internal bool UseTerminal = true;
    protected internal string TerminalTypeName = "vt100";
    protected internal string EolSequence = "\n";
    protected internal EscapeSequenceFilter Filter = null;
    protected internal string ReceivedText = "";
    /// <summary>
    /// Holds a stdin file path while no usable channel exists; SendStdInFileAsync clears it when it
    /// finishes.
    /// </summary>
    protected internal string ExtraText = "";
    protected internal ByteStream StdOutStream = null;
    protected internal ByteStream StdErrStream = null;
    protected internal SshChannel2 Channel = null;
    /// <summary>
    /// Opcode byte and Int32 value pairs ending in a zero byte; the default single zero byte is an
    /// empty list.
    /// </summary>
    protected internal byte[] EncodedTerminalModes = new byte[1];
    protected internal int ExitStatus = 0;
    protected internal string ErrorMessage = "";
    protected internal bool EofSent = false;
    protected internal ByteStream StdInStream = null;
    protected internal int TerminalWidth = 80;
    protected internal int TerminalHeight = 24;
    protected internal bool TerminalUsePixel = false;
    protected internal bool DisconnectOnChannelClose = true;

    protected internal static string NullString = "\0";
    protected internal static byte[] NullTerminatorBytes = StringUtil.yG(NullString);

    public ShellChannel(object owner, object settings) : base(owner, settings) {
      // The constructor also runs Reset, so the fields start in a known state.
      Reset();
    }

    /// <summary>
    /// UseTerminal, TerminalTypeName and ExtraText are left as they are here, so they survive a
    /// reset.
    /// </summary>
    private void Reset() {
      EolSequence = "\n";
      ReceivedText = "";
      Channel = null;
      EncodedTerminalModes = new byte[1];
      ExitStatus = 0;
      ErrorMessage = "";
      EofSent = false;
      TerminalWidth = 80;
      TerminalHeight = 24;
      TerminalUsePixel = false;
      DisconnectOnChannelClose = true;
      Filter = null;
      // Each stream is closed and close errors are swallowed so the reset always finishes; the
      // field is nulled either way.
      if (StdInStream != null) {
        try {
          StdInStream.pv();
        }
        catch (System.IO.IOException ioErr) {
        }
        StdInStream = null;
      }
      if (StdOutStream != null) {
        try {
          StdOutStream.pv();
        }
        catch (System.IO.IOException ioErr) {
        }
        StdOutStream = null;
      }
      if (StdErrStream != null) {
        try {
          StdErrStream.pv();
        }
        catch (System.IO.IOException ioErr) {
        }
        StdErrStream = null;
      }
    }

    async public Task WriteStringAsync(string thingToExec) {
      await WriteTextAsync2(thingToExec);
    }

    public bool HasFilter() {
      return Filter != null;
    }

    public void EnableFilter(bool value) {
      if (value) Filter = new EscapeSequenceFilter();
      else Filter = null;
    }

    public string GetEol() {
      return EolSequence;
    }

    public void SetEol(string value) {
      // A null EOL is stored as an empty string, so GetEol never returns null.
      EolSequence = value == null ? "" : value;
    }

    public string GetTerminalType() {
      return TerminalTypeName;
    }

    public void SetTerminalType(string value) {
      TerminalTypeName = value;
    }

    public string GetTerminalModes() {
      PacketBuffer tos = new PacketBuffer(EncodedTerminalModes);
      byte term_code = 0;
      TextBuilder ds = new TextBuilder();
      // Reads an opcode, stops at the zero terminator, then reads its Int32 value; pairs are
      // joined as "code=value" with commas.
      while ((term_code = tos.ReadByte()) != 0) {
        if (ds.P() > 0) {
          ds.Bi(",");
        }
        ds.Bi(term_code.ToString() + "=" + tos.ReadInt32().ToString());
      }
      return ds.L();
    }

    public void SetTerminalModes(string value) {
      string[] els = StringUtil.V(value, ",", true);
      PacketBuffer tpk = new PacketBuffer();
      for (int i = 0; i < els.Length; i++) {
        string[] parts = StringUtil.V(els[i], "=", true);
        // byte.Parse throws on text that is not a number or is above 255; a zero opcode ends the
        // list and later entries are dropped.
        byte term_code = byte.Parse(parts[0]);
        if (term_code == 0) {
          break;
        }
        tpk.WriteRawByte(term_code);
        tpk.WriteInt32(((int)(int.Parse(parts[1]))));
      }
      tpk.WriteByte(0);
      // Example: "3=127,53=0" is stored as 3, Int32 127, 53, Int32 0 and a closing 0, and
      // GetTerminalModes gives back "3=127,53=0".
      EncodedTerminalModes = tpk.ToArray();
    }

    public int GetExitStatus() {
      return ExitStatus;
    }

    public string GetErrorMessage() {
      return ErrorMessage;
    }

    async public Task SendDataAsync(byte[] data) {
      await WriteDataAsync(data);
    }

    async public Task WriteEncodedStringAsync(string txt) {

      await WriteDataAsync(StringUtil.Af(txt, GetCharset()));
    }

    async public Task WriteDataAsync(byte[] bytes) {

      // With no channel yet, the bytes replace any earlier StdInStream, which PumpStdInAsync later
      // reads.
      if (Channel != null) {
        await Channel.WriteRangeAsync(bytes, 0, bytes.Length);
      }
      else {
        StdInStream = new ByteArrayStream(bytes);
      }
    }

    async public Task WriteToChannelAsync(byte[] bytes, int iOffset, int iLen) {

      // Channel must already be set, because this call does not check it.
      await Channel.WriteRangeAsync(bytes, iOffset, iLen);
    }

    async protected internal Task PumpStdInAsync() {

      // Nothing is sent when no stdin stream was set.
      if (StdInStream == null) {
        return;
      }
      
      try {
        int iCount;
        byte[] buffer = new byte[16384];
        // Copies the stream in 16 KB chunks until a read returns 0; I/O errors are rethrown as
        // SshException 305.
        while ((iCount = await StdInStream.e(buffer, 0, buffer.Length)) > 0) {
          await Channel.WriteRangeAsync(buffer, 0, iCount);
        }
      }
      catch (System.IO.IOException ioErr) {
        string strError;
        strError = "Could not send std in to executing command: " + SshException.P(ioErr);
        throw new SshException(ioErr, 305, strError);
      }
    }

    async protected internal Task SendStdInFileAsync(string str1) {

      // When there is no channel, or its close is already sent, only the path is remembered and
      // nothing is read.
      if ((Channel == null) || (Channel.IsCloseSent())) {
        ExtraText = str1;
        return;
      }
 
      FileReadStream fisHdl = null;
      bool bProcessed = false;

      try {
        fisHdl = new FileReadStream(str1);
        int iCount = 0;
        long iTotal = 0;

        byte[] buffer = new byte[16384];

        kf("[StdInFile] Start sending \"" + str1 + "\".");

        while ((iCount = await fisHdl.e(buffer, 0, buffer.Length)) > 0) {
          await Channel.WriteRangeAsync(buffer, 0, iCount);
          iTotal = iTotal + iCount;
          kf("[StdInFile] " + iTotal + " bytes sent for \"" + str1 + "\".");
          // After each chunk a pending error stops the loop; it is logged and the finish message
          // is skipped.
          if (pendingError != null) {
            kf("[StdInFile] " + pendingError.b());
            bProcessed = true;
            break;
          }
        }

        if (!bProcessed) kf("[StdInFile] Finish sending \"" + str1 + "\".");

      }
      catch (System.IO.IOException ioErr) {
        throw new SshException(305, "An I/O exception has occurred: " + SshException.P(ioErr));
      }
      finally {
        if (fisHdl != null) {
          try {
            fisHdl.pv();
          }
          catch (Exception exception) {
          }
          fisHdl = null;
        }
        // ExtraText is cleared and the file is closed whether sending worked or failed; errors on
        // close are ignored.
        ExtraText = "";
      }            
    }

    async public override Task ResetAsync() {

      // Local state is cleared before the base reset runs.
      Reset();
      await base.ResetAsync();
    }

    async public Task WriteTextAsync(string text) {
      await WriteStringAsync(text);
    }

    async override public Task WriteChannelDataAsync(byte[] data) {
      await WriteChannelSegmentAsync(data, 0, data.Length);
    }

    async public virtual Task WriteChannelSegmentAsync(byte[] str2, int str3, int str4) {

      if (Channel != null) {
        await Channel.WriteRangeAsync(str2, str3, str4);
      }
    }

    async override public Task SendEndOfInputAsync() {
      await Tc();
    }
    
    async protected internal override Task<string> HandleRequestAsync(ConfigurationRequest request) {
      // Setter branches leave the result empty; each getter branch returns the current value as
      // text.
      string result = "";

      if (request.W("CommandEOL")) {
        if (request.U()) {
          result = GetEol();
        }
        else {
          SetEol(request.P());
        }
      }
      else if (request.W("TerminalModes")) {
        if (request.U()) {
          result = GetTerminalModes();
        }
        else {
          SetTerminalModes(request.P());
        }
      }
      else if (request.W("EncodedTerminalModes")) {
        if (request.U()) {
          result = StringUtil.pN(EncodedTerminalModes);
        }
        else {
          EncodedTerminalModes = StringUtil.yG(request.P());
        }
      }
      else if (request.W("TerminalWidth")) {
        if (request.U()) {
          result = TerminalWidth + "";
        }
        else {
          TerminalWidth = request.V();
        }
      }
      else if (request.W("TerminalHeight")) {
        if (request.U()) {
          result = TerminalHeight + "";
        }
        else {
          TerminalHeight = request.V();
        }
      }
      else if (request.W("TerminalUsePixel")) {
        if (request.U()) {
          result = TerminalUsePixel + "";
        }
        else {
          TerminalUsePixel = request.D();
        }
      }
      else if (request.W("StdInFile") && !request.U()) {
        await SendStdInFileAsync(request.P());
      }
      else if (request.W("DisconnectOnChannelClose")) {
        if (request.U()) {
          result = DisconnectOnChannelClose + "";
        }
        else {
          DisconnectOnChannelClose = request.D();
        }
      }
      else if (request.W("UseTerminal")) {
        if (request.U()) {
          result = UseTerminal + "";
        }
        else {
          UseTerminal = request.D();
        }
      }
      else if (request.W("TerminalType")) {
        if (request.U()) {
          result = GetTerminalType();
        }
        else {
          SetTerminalType(request.I());
        }
        
      }
      else {
        // Names not matched above are passed to the base class.
        result = await base.HandleRequestAsync(request);
      }

      return result;
    }

    protected internal override void HandleChannelRequest(SshChannel2 channel, string requestType, PacketBuffer packet, bool[] allowDefault) {
      // Only requests on this session's own channel are inspected; requests on any other channel
      // get default handling.
      if (channel == Channel) {
        if (requestType.Equals("exit-status")) {
          ExitStatus = packet.ReadInt32();
        }
        else if (requestType.Equals("exit-signal")) {
          // exit-signal payload: signal name, core-dumped flag, error message, language tag. Only
          // the message is kept as ErrorMessage; the other fields are read only to move past them.
          packet.ReadDecoded();
          packet.ReadBool();
          ErrorMessage = packet.ReadEncoded("UTF-8");
          packet.ReadDecoded();
        }
        else if ((dT()) && (requestType.Equals("keepalive@openssh.com"))) {
          // do not allow default processing
          allowDefault[0] = false;
          return;
        }
      }
      allowDefault[0] = true;
    }

    internal void ResetOutput() {
      ReceivedText = "";
      EofSent = false;
      // Clears the collected text and the EOF flag before Ti() runs.
      Ti();
    }

    async protected internal override Task OnEofReceivedAsync(SshChannel2 channel) {

      if (channel == Channel) {
        // EofSent is set when the peer's EOF arrives on this channel; K() is awaited only if
        // DisconnectOnChannelClose is set.
        EofSent = true;
        Utilities.Ignore(syncObject);
        if (DisconnectOnChannelClose) {
          await K();
        }
      }
    }

    async protected internal override Task OnDataReceivedAsync(SshChannel2 channel, PacketBuffer blob) {

      if (channel == Channel) {
        byte[] data = blob.ReadBlock();

        // The raw, unfiltered bytes go to StdOutStream first, so the stream gets the exact server
        // output even when the filter is on.
        if (StdOutStream != null) {
          try {
            await StdOutStream.L(data, 0, data.Length);
          }
          catch (System.IO.IOException ioErr) {
            OnStatus(304, "Could not write to StdOutStream: " + SshException.P(ioErr));
            // After a failed write the stream is dropped, so later data skips it, but data still
            // reaches ReceiveStdOutAsync.
            StdOutStream = null;
          }
        }

        if (Filter != null) data = Filter.Filter(data);

        await ReceiveStdOutAsync(data);
      }
    }

    async protected internal override Task OnExtendedDataAsync(SshChannel2 channel, PacketBuffer blob) {

      if (channel == Channel) {
        // Type code 1 is SSH stderr data; any other type code is reported with status 304 and its
        // data is dropped.
        int type_code = blob.ReadInt32();
        if (type_code == 1) {
          byte[] data_buf = blob.ReadBlock();
          if (StdErrStream != null) {
            try {
              await StdErrStream.L(data_buf, 0, data_buf.Length);
            }
            catch (System.IO.IOException ioErr) {
              OnStatus(304, "Could not write to StdErrStream: " + SshException.P(ioErr));
              StdErrStream = null;
            }
          }

          if (Filter != null) data_buf = Filter.Filter(data_buf);

          // Unlike stdout, stderr is delivered by a call that is not awaited.
          ReceiveStdErr(data_buf);
        }
        else {
          OnStatus(304, "Unexpected channel extended data type: " + type_code + ".");
        }
      }
    }
  }
}
