/*
 * Runs commands and file transfers over an SSH connection. A pseudo-terminal shell on a session
 * channel carries text commands, and the XML-like replies are parsed into a list of named objects.
 * Uploads and downloads each open their own "psfile" channel. Public operations require the idle
 * state 1, connect on demand and close again only if they opened the connection, then return the
 * state to 1. Incoming packets reach HandleRequestAsync, which routes them by state, while wait
 * loops pump DoEventsAsync until isDone or awaitingHeader changes. Errors the server reports are
 * kept in pendingError and rethrown after cleanup, and events go to the attached sink if there is
 * one.
 */
namespace SftpClient {
  using System;
  using System.Text;
  using System.IO;
  using System.Threading.Tasks;

  internal sealed partial class SecureShellClient : IEngineOptions, IPathRequests {
    /// <summary>Resets the component to its initial state.</summary>
    private void Initialize() {
      // Channel references are only dropped here, not closed; the state value 1 set below is the
      // idle value that EnsureIdle requires before any operation starts.
      sessionChannel = null;
      fileChannel = null;
      isDone = false;
      parser = null;
      results = new ItemList();
      resultCount = 0;
      streamingMode = false;
      oemSerialNumber = "";
      // This encoding turns command text into bytes in SendCommandAsync and turns reply bytes back
      // into text in HandleRequestAsync.
      encoding = "ISO-8859-1";
      this.localFile = "";
      remotePath = "";
      encryptionPassword = "";
      startOffset = 0;
      awaitingHeader = false;
      state = 1;
      creationTime = 0;
      accessTime = 0;
      fileSize = 0;
      preserveAttributes = false;
      currentObject = null;

      // Only IOException from Close is swallowed, so a failing stream cannot stop the rest of the
      // reset; the field is nulled either way.
      if (inputStream != null) {
        try
        {
          inputStream.Close();
        }
        catch(System.IO.IOException)
        {
        }
        inputStream = null;
      }

      if (outputStream != null) {
        try
        {
          outputStream.Close();
        }
        catch(System.IO.IOException)
        {
        }
        outputStream = null;
      }

      ((CommandSource)this).Reset(true);
    }

    public override void AttachSink(object e) {
      // The typed sink reference is kept only when the object implements IFileEvents, while the
      // base class receives every object passed in.
      if (e is IFileEvents) {
        sink = (IFileEvents) e;
      }
      base.AttachSink(e);
    }

    public string GetEncoding() {
      return encoding;
    }

    public void SetEncoding(string def) {
      encoding = def;
    }

    public bool IsAuthenticated() {
      // Returns the preserveAttributes flag, which StartUploadAsync and DownloadAsync check before
      // sending or applying file size and times.
      return preserveAttributes;
    }

    public override async Task OpenAsync() {
      // Resetting before the base open clears streams, results and state left from any earlier use
      // of the component.
      Initialize();
      await base.OpenAsync();
    }

    public override async Task ConnectAsync(string address, int port) {
      // A version string is set only when the OEM serial number is non-empty, and this happens
      // before the connection is made.
      if (oemSerialNumber != null && oemSerialNumber.Length > 0) {
        SetRemoteVersion("SSH-2.0-BribeNex! SSH sno=" + oemSerialNumber);
      }

      int t = GetAuthMethod();

      // Auth method values 4 and 1 throw error 702 before any network work; every other value
      // connects.
      switch (t) {
        case 4:
          throw new SshException(702, "'Keyboard-Interactive' authentication not supported at this time.");
        case 1:
          throw new SshException(702, "'Multifactor' authentication not supported at this time.");
        default:
          await base.ConnectAsync(address, port);
          break;
      }

      SshException failure = null;
      // If opening the session channel, pseudo-terminal or shell fails, the channels are closed
      // before the same exception is rethrown, so no half-open session stays referenced.
      try
      {
        fileChannel = null;
        sessionChannel = await ((IEngineOptions)this).RequestChannelAsync("session");
        // The pseudo-terminal is requested as 80 columns by 24 rows.
        await RequestPtyAsync(sessionChannel, "psterm", 80, 24, false, "\0");

        await SendServiceRequestAsync(sessionChannel, "shell", "");

      }
      catch (SshException q)
      {
        failure = q;
      }
      if (failure != null)
      {
        await CloseChannelAsync();
        throw failure;
      }

    }

    public override async Task WaitForSessionAsync() {
      // When a session channel exists, a single byte 3 is sent on it and any send failure is
      // ignored; isDone is then set so any wait loop in progress exits on its next pass.
      if (sessionChannel != null && sessionChannel.Length > 0) {
        byte[] bytes = {3};

        try
        {
          await SendChannelPayloadAsync(sessionChannel, bytes);
        }
        catch (Exception)
        {
        }

        isDone = true;
      } else {
        await base.CloseAsync5();
      }
    }

    public override async Task CloseChannelAsync() {
      await base.CloseChannelAsync();

      // Both channel fields are cleared after the base close, so later code sees no open channel.
      fileChannel = sessionChannel = null;
    }

    public void ClearRequests() {
      // Empties the result list and its counter; SendCommandAsync calls this before each command,
      // and CompleteObject calls it in streaming mode.
      results.Clear();
      resultCount = 0;
    }

    /// <summary>Starts a process on the server.</summary>
    public new async Task RequestChannelAsync(string command) {
      // This method hides the base member of the same name and runs a command; channel opening
      // elsewhere goes through the IEngineOptions cast instead.
      EnsureIdle();

      await ExecuteAsync(command);
    }

    private async Task ExecuteAsync(string command) {
      // restoreTimeouts records that this call opened the connection itself, so the connection is
      // closed again at the end.
      bool restoreTimeouts = false;
      Exception ex = null;

      if (!IsConnected()) {
        await ConnectAsync(GetHostName(), ((SshSession)this).GetLocalPort2());
        restoreTimeouts = true;
      }

      try
      {
        // Commands run in state 1, which makes HandleRequestAsync send the incoming channel text
        // to the XML parser.
        SetState(1);

        await SendCommandAsync(command);

      }
      catch (Exception eq)
      {
        ex = eq;
      }
      // The parser is dropped before any rethrow, so late packets after the command find parser
      // null and are ignored.
      parser = null;

      SetState(1);

      if (restoreTimeouts) {
        await CloseChannelAsync();
      }

      if (ex != null)
      {
        // Capture keeps the original stack trace; a local exception takes precedence over
        // pendingError, which is checked only when the command itself did not throw.
        System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex).Throw();
      }

      if (pendingError != null) {
        throw pendingError;
      }
    }

    public void SetOutputStream(AttributeSet stream) {
      outputStream = stream;
    }

    public async Task RunSessionAsync() {
      // Upload entry point: busy check, connect on demand, state 2 during the transfer, then
      // EndOperation and a return to state 1 whether or not it failed.
      EnsureIdle();
      bool restoreTimeouts = false;
      Exception ex = null;

      if (!IsConnected()) {
        await ConnectAsync(GetHostName(), ((SshSession)this).GetLocalPort2());
        restoreTimeouts = true;
      }

      try
      {
        ResetInternalState();
        SetState(2);
        await UploadAsync();

        // A server-reported error stored during the transfer becomes the thrown exception here, so
        // cleanup below still runs before it surfaces.
        if (pendingError != null) {
          throw pendingError;
        }
        
      }
      catch (Exception eq)
      {
        ex = eq;
      }
      EndOperation();
      SetState(1);

      if (restoreTimeouts) {
        await CloseChannelAsync();
      }

      if (ex != null)
      {
        System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex).Throw();
      }

    }

    /// <summary>Uploads a local file to the server.</summary>
    private async Task UploadAsync() {
      Exception error = null;
      // mg is the local source stream, opened at startOffset so a transfer can begin partway
      // through the file.
      fileChannel = null;
      AttributeSet mg = null;

      try {
        try {
          isDone = false;
          mg = new CryptoStream(localFile);
          mg.Seek(startOffset);

          // With a non-empty password, a 32-byte key and a 16-byte IV are derived and the source
          // is wrapped in an AES CBC/PKCS7 cipher stream; any setup failure becomes error 2801.
          if (encryptionPassword != null && encryptionPassword.Length > 0) {
            try {
              byte[] key = new byte[32];
              byte[] iv = new byte[16];
              AesKeyGenerator keyAgreement = new AesKeyGenerator();
              keyAgreement.SetPassword(encryptionPassword);
              keyAgreement.DeriveKey(0, key, iv, false);
              var cipher = CryptoHelper.CreateCipher("AES", key, iv, System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.PKCS7, 128, true);
              mg = new CryptoReadStream(mg, cipher);
              key = null;
              iv = null;
              keyAgreement = null;
              cipher = null;
            }catch(Exception) {
              throw new SshException(2801, "Error setting up encryption streams.");
            }
          }

          // The outputStream field holds this source stream, and the send loop below reads from
          // it.
          SetOutputStream(mg);

          await StartUploadAsync();

          // File bytes are sent only when the header reply did not report an error; with code 99,
          // pendingError is set and the loop is skipped.
          if (pendingError == null) {
            byte[] buf = new byte[4096];
            int rc = 0;
            while ((rc = await outputStream.ReadAsync(buf, 0, buf.Length)) > 0) {
              // Each read is copied to exactly rc bytes, so the final partial buffer is not
              // padded; a 10,000-byte file goes out as 4096, 4096 and 1808 bytes.
              await SendChannelPayloadAsync(fileChannel, StringUtil.CopyBytes(buf, 0, rc));
            }
            buf = null;
          }
        }
        catch(System.IO.IOException e) {
          // IOException is wrapped as SshException, and the outer catch then stores every
          // exception so the cleanup below always runs.
          throw new SshException(e);
        }
      }
      catch (Exception e) {
        error = e;
      }

      // Cleanup order: close the source, clear outputStream, then call SendHeaderAsync on the file
      // channel with its errors ignored, and only then rethrow.
      if (mg != null) {
        try {
          mg.Close();
        }
        catch(System.IO.IOException) {
        }
        SetOutputStream(null);
      }

      if (fileChannel != null) {
        try {
          await SendHeaderAsync(fileChannel);
        }catch(Exception) {
        }
    
        fileChannel = null;
      }

      if (error != null) {
        System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
      }
    }

    /// <summary>Upload the file specified by RemotePath.</summary>
    private async Task StartUploadAsync() {
      // The upload request is one packet: byte 0, the UTF-8 remote path, the int64 start offset,
      // then int64 creation time, access time and size.
      fileChannel = await ((IEngineOptions)this).RequestChannelAsync("psfile");
      await SendServiceRequestAsync(fileChannel, "ps-put-file", "");
      PacketBuffer psobj = new PacketBuffer();
      psobj.WriteByte(0);
      psobj.WriteEncodedString(remotePath, "UTF-8");

      psobj.WriteInt64(startOffset);

      creationTime = 0;
      accessTime = 0;
      fileSize = 0;
      ErrorNotifier fileinfo = new ErrorNotifier(localFile);

      // All three attributes stay 0 unless IsAuthenticated is true and the local file exists; a
      // size lookup failure leaves fileSize at 0.
      if (IsAuthenticated() && fileinfo.Exists()) {
        try {
          fileSize = fileinfo.GetLength();
        }catch(Exception) {
        }
        creationTime = new AsnTime(System.IO.File.GetCreationTimeUtc(localFile)).ToUnixMilliseconds();
        accessTime = new AsnTime(System.IO.File.GetLastAccessTimeUtc(localFile)).ToUnixMilliseconds();
      }

      psobj.WriteInt64(creationTime);
      psobj.WriteInt64(accessTime);
      psobj.WriteInt64(fileSize);

      // awaitingHeader is set before sending so that a reply arriving during the send is still
      // treated as the header.
      awaitingHeader = true;

      await SendChannelPayloadAsync(fileChannel, psobj.ToArray());

      // The loop waits until HandleRequestAsync or FinishTransferAsync clears awaitingHeader, or
      // isDone is set; if the connection drops, error 1502 is thrown.
      while(awaitingHeader && !isDone) {
        await ((CommandSource)this).DoEventsAsync();
        if (!IsConnected()) {
          throw new SshException(1502, "Server disconnected while waiting for file to upload.");
        }
      }

    }

    public void SetInputStream(AttributeSet stream) {
      inputStream = stream;
    }

    public async Task ReceiveDataAsync() {
      // Download entry point with the same structure as RunSessionAsync, using state 3 and without
      // an EndOperation call.
      EnsureIdle();
      bool restoreTimeouts = false;
      Exception ex = null;

      if (!IsConnected()) {
        await ConnectAsync(GetHostName(), ((SshSession)this).GetLocalPort2());
        restoreTimeouts = true;
      }

      try
      {
        SetState(3);

        await DownloadAsync();

        if (pendingError != null) {
          throw pendingError;
        }

      }
      catch (Exception eq)
      {
        ex = eq;
      }

      SetState(1);

      if (restoreTimeouts) {
        await CloseChannelAsync();
      }

      if (ex != null)
      {
        System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex).Throw();
      }
    }

    /// <summary>Download the file specified by RemotePath.</summary>
    private async Task DownloadAsync() {
      Exception error = null;
      fileChannel = null;
      AttributeSet stream = null;

      try {
        try {
          isDone = false;
          // The local target is opened with a flag that is true only when startOffset is above 0.
          stream = new EncryptingStream2(localFile, startOffset > 0);

          if (encryptionPassword != null && encryptionPassword.Length > 0) {
            try {
              byte[] key = new byte[32];
              byte[] iv = new byte[16];
              AesKeyGenerator keyAgreement = new AesKeyGenerator();
              keyAgreement.SetPassword(encryptionPassword);
              keyAgreement.DeriveKey(0, key, iv, false);
              // Same key derivation as the upload path, but the cipher is created with its last
              // argument false and wraps the file being written.
              var cipher = CryptoHelper.CreateCipher("AES", key, iv, System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.PKCS7, 128, false);
              stream = new EncryptingStream(stream, cipher);
              key = null;
              iv = null;
              keyAgreement = null;
              cipher = null;
            }catch(Exception) {
              throw new SshException(2801, "Error setting up decryption streams.");
            }
          }

          SetInputStream(stream);

          await StartDownloadAsync();

          // Unlike StartUploadAsync, the download start does not wait itself; this loop waits for
          // isDone, which is set by error code 99, by FinishTransferAsync or by
          // WaitForSessionAsync.
          while (!isDone) {
            await ((CommandSource)this).DoEventsAsync();
            if (!IsConnected()) {
              throw new SshException(1502, "Server disconnected while waiting for file to download.");
            }
          }

          // The flush pushes any bytes still buffered in the stream before it is closed in the
          // cleanup below.
          await inputStream.FlushAsync();
        }
        catch(System.IO.IOException e) {
          throw new SshException(e);
        }
      }
      catch (Exception e) {
        error = e;
      }

      if (stream != null) {
        try {
          stream.Close();
        }
        catch(System.IO.IOException) {
        }

        // Size and times from the server header are applied only when IsAuthenticated is true;
        // each step has its own try block, so one failure does not skip the others.
        if (IsAuthenticated()) {
          try {
            new ErrorNotifier(localFile).SetLength(fileSize);
          }catch(Exception) {
          }
          try {
            System.IO.File.SetCreationTime(localFile, new AsnTime(creationTime).ToDateTime());
          }catch {
          }
          try {
            System.IO.File.SetLastAccessTimeUtc(localFile, new AsnTime(accessTime).ToDateTime());
          }catch {
          }
        }
        SetInputStream(null);
      }

      if (fileChannel != null) {
        try {
          // As in the upload path, SendHeaderAsync is called on the file channel with its errors
          // ignored, before any stored error is rethrown.
          await SendHeaderAsync(fileChannel);
        }catch(Exception) {
        }

        fileChannel = null;
      }

      if (error != null) {
        System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
      }
    }

    private async Task StartDownloadAsync() {
      // The download request carries byte 0, the UTF-8 remote path and the int64 start offset; the
      // reply header is parsed later in HandleRequestAsync under state 3.
      fileChannel = await ((IEngineOptions)this).RequestChannelAsync("psfile");
      await SendServiceRequestAsync(fileChannel, "ps-get-file", "");
      PacketBuffer psobj = new PacketBuffer();
      psobj.WriteByte(0);
      psobj.WriteEncodedString(remotePath, "UTF-8");
      psobj.WriteInt64(startOffset);

      awaitingHeader = true;

      await SendChannelPayloadAsync(fileChannel, psobj.ToArray());
    }

    protected internal override async Task<string> GetPropertyAsync(ConfigurationRequest request) {
      // Each named property returns its value as a string on get and "" on set; any other name is
      // passed to the base class.
      if (request.IsNamed("StreamingMode")) {
        if (request.IsGet()) {
          return streamingMode.ToString();
        }
        streamingMode = request.GetBoolValue();
        return "";
      }
      if (request.IsNamed("Encoding")) {
        if (request.IsGet()) {
          return GetEncoding();
        }
        SetEncoding(request.GetValue());
        return "";
      }
      if (request.IsNamed("OEMSerialNumber")) {
        if (request.IsGet()) {
          return oemSerialNumber;
        }
        oemSerialNumber = request.GetValue();
        return "";
      }
      return await base.GetPropertyAsync(request);
    }

    private void SetState(int value) {
      state = value;
      // Only a non-idle state clears pendingError, so each transfer starts without an error left
      // from before, while the return to state 1 keeps it for the caller.
      if (value != 1) {
        pendingError = null;
      }
    }

    private void EnsureIdle() {
      // Error 143 is thrown when any state other than 1 is current, which blocks overlapping
      // operations.
      if (state != 1) {
        throw new SshException(143, "Component is busy.");
      }
    }

    private async Task SendCommandAsync(string command) {
      ClearRequests();
      isDone = false;

      // Each command gets a fresh parser that calls back into this object; an empty command
      // returns right after this setup, without sending anything or waiting.
      parser = new XmlStreamParser(this, this);
      parser.SetTrackElements(false);

      if (command == null || command.Length == 0) {
        return;
      }

      // The NUL terminator is added before encoding, so the command "Get-Item x" goes out as 11
      // bytes in ISO-8859-1.
      byte[] data = StringUtil.EncodeString(command + "\0", encoding);
      await SendChannelPayloadAsync(sessionChannel, data);

      // isDone becomes true when a reply chunk ends with NUL, when a psobjlist element closes, or
      // through FinishTransferAsync.
      while (!isDone) {
        await ((CommandSource)this).DoEventsAsync();
        if (!IsConnected()) {
          throw new SshException(1502, "Server disconnected while waiting for command to finish");
        }
      }
    }

    private void BeginPsObject(ItemList args) {
      // Starts a new current object, whose label comes from the first baseType attribute; the loop
      // stops at that match.
      currentObject = new NamedValueCollection();
      for (int i = 0; i < args.Count; i++) {
        XmlAttribute arg = (XmlAttribute) args[i];
        if (arg.GetLocalName().Equals("baseType")) {
          currentObject.SetLabel(arg.GetValue());
          return;
        }
      }
    }

    private void BeginNetObject(ItemList args) {
      // Starts a new current object; type sets the label and value sets the value, and a repeated
      // attribute overwrites the earlier one.
      currentObject = new NamedValueCollection();
      for (int i = 0; i < args.Count; i++) {
        XmlAttribute arg = (XmlAttribute) args[i];
        if (arg.GetLocalName().Equals("type")) {
          currentObject.SetLabel(arg.GetValue());
        }
        else if (arg.GetLocalName().Equals("value")) {
          currentObject.SetValue(arg.GetValue());
        }
      }
    }

    private void AddProperty(ItemList args) {
      NamedValue prop = new NamedValue();
      for (int i = 0; i < args.Count; i++) {
        XmlAttribute arg = (XmlAttribute) args[i];
        if (arg.GetLocalName().Equals("name")) {
          prop.SetKey(arg.GetValue());
        }
        else if (arg.GetLocalName().Equals("type")) {
          prop.SetDescription(arg.GetValue());
        }
        else if (arg.GetLocalName().Equals("isnull")) {
          // isnull counts as true only for "true" in any letter case; "TRUE" enables the property,
          // while "1" does not.
          bool val = StringUtil.EqualsIgnoreCase("true", arg.GetValue());
          prop.SetEnabled(val);
        }
        else if (arg.GetLocalName().Equals("value")) {
          prop.SetValue(arg.GetValue());
        }
      }
      // The property is added to whichever object the last psobj or netobj element started.
      currentObject.Add(prop);
    }

    private void HandleException(ItemList args) {
      string type = "";
      string message = "";
      for (int i = 0; i < args.Count; i++) {
        XmlAttribute arg = (XmlAttribute) args[i];
        if (arg.GetLocalName().Equals("type")) {
          type = arg.GetValue();
        }
        else if (arg.GetLocalName().Equals("message")) {
          message = arg.GetValue();
        }
      }
      // The type "IOError" with the message "denied" gives the text "IOError: denied"; the error
      // event fires at once, but the exception is stored rather than thrown, so parsing goes on.
      string text = type + ": " + message;
      OnErrorReceived(1503, text);
      pendingError = new SshException(1503, text);
    }

    private void CompleteObject(NamedValueCollection args) {
      // In streaming mode the list is emptied before each add, so results holds at most one
      // object, the latest one.
      if (streamingMode) {
        ClearRequests();
      }
      results.Add(args);
      OnProgress(args.GetLabel(), args.GetValue());
    }

    protected internal override void ProcessHeader(string connectionId, string name, string value, string[] result, bool flag) {
      // Every header query is answered with an empty string.
      result[0] = "";
    }

    protected internal override void OnTextReceived(string info) {
      if (sink != null) {
        sink.FireText(info);
      }
    }

    public override void OnStatus(int code, string message, string detail) {
      if (sink != null) {
        sink.FireStatus(code, message, detail);
      }
    }

    protected internal override void OnDataReceived(byte[] data, string datatype, string direction, string localfile, string remotefile, string alias, bool[] cancel) {
      if (sink != null) {
        sink.FireData(data, datatype, direction, localfile, remotefile, alias, cancel);
      }
    }

    /// <summary>
    /// The request is only forwarded to the sink; unlike SendChannelRequestAsync below, the base
    /// method is not called.
    /// </summary>
    public override async Task SendRequestAsync(int cid, string optval) {
      if (sink != null) {
        sink.FireRequest(cid, optval);
      }
    }

    public override void OnChannelEvent(string name, int code, string description, string extra) {
      if (sink != null) {
        // The extra argument is not passed on to the sink.
        sink.FireChannelEvent(name, code, description);
      }
    }

    public override async Task SendChannelRequestAsync(int cid, string info) {
      if (sink != null) {
        sink.FireChannelRequest(cid, info);
      }
      await base.SendChannelRequestAsync(cid, info);
    }

    public override void OnErrorReceived(int code, string description) {
      if (sink != null) {
        sink.FireError(code, description);
      }
    }

    protected internal override async Task HandleRequestAsync(SshChannel2 channel, PacketBuffer packet) {
      try {
        // Packets arriving after completion are dropped without being read.
        if (isDone) {
          return;
        }

        if (state == 3) {
          // The header reply skips an int32 and then reads a code byte, where 99 means failure
          // with a message; if bytes remain, three int64 values follow, giving creation time,
          // access time and size.
          if (awaitingHeader) {
            packet.ReadInt32();
            int code = packet.ReadByte();
            if (code == 99) {
              pendingError = new SshException(1504, "Could not download file: " + packet.ReadDecoded());
              isDone = true;
            }
            if (packet.GetRemaining() > 0) {
              creationTime = packet.ReadInt64();
              accessTime = packet.ReadInt64();
              fileSize = packet.ReadInt64();
            }
            awaitingHeader = false;
          } else {
            // After the header, each packet's block is written straight to the target stream.
            byte[] data = packet.ReadBlock();
            await inputStream.WriteAsync(data, 0, data.Length);
          }
        } else if (state == 2) {
          // During an upload only the header reply is read; any later packets are ignored.
          if (awaitingHeader) {
            packet.ReadInt32();
            int code = packet.ReadByte();
            if (code == 99) {
              pendingError = new SshException(1504, "Could not upload file: " + packet.ReadDecoded());
              isDone = true;
            }
            awaitingHeader = false;
          }
        } else {
          byte[] arrstuff = packet.ReadBlock();
          if (arrstuff == null || arrstuff.Length == 0) {
            return;
          }

          // Command output is decoded with the configured encoding and passed to the parser; a
          // chunk ending with NUL marks the command as finished.
          string info = StringUtil.DecodeBytes(arrstuff, encoding);

          if (info == null || parser == null) {
            return;
          }

          await parser.AppendTextAsync(info);

          if (info.EndsWith("\0", StringComparison.Ordinal)) {
            isDone = true;
          }
        }
      }
      catch (System.IO.IOException e) {
        // IOException is stored rather than thrown, and the waiting operation rethrows it after
        // its cleanup.
        pendingError = new SshException(e);
      }
    }

    protected internal override async Task FinishTransferAsync(SshChannel2 channel) {
      // Clearing both flags releases whichever wait loop is running, whether it waits for a header
      // or for completion.
      awaitingHeader = false;
      isDone = true;
    }

    public void OnProgress(string label, string value) {
      if (sink != null) {
        sink.FireProgress(label, value);
      }
    }

    public void ParseResponse(string name, string type, string alias, bool isremote) {
      // This is the element-start callback from the parser; it reads the current attributes and
      // dispatches on the element type.
      ItemList args = parser.GetAttributes();
      if (type.Equals("psobj")) {
        BeginPsObject(args);
      }
      else if (type.Equals("netobj")) {
        BeginNetObject(args);
      }
      else if (type.Equals("prop")) {
        AddProperty(args);
      }
      else if (type.Equals("exception")) {
        HandleException(args);
      }
    }

    public void EndObject(string name, string type, string alias, bool isremote) {
      // The end of a psobj or netobj element commits the current object; the end of psobjlist
      // finishes the command.
      if (type.Equals("psobj") || type.Equals("netobj")) {
        CompleteObject(currentObject);
      }
      else if (type.Equals("psobjlist")) {
        isDone = true;
      }
    }

    /// <summary>
    /// These parser callbacks are left empty, so results are built only through ParseResponse and
    /// EndObject.
    /// </summary>
    public void OnStartDocument(string name) {
    }

    public void OnEndDocument(string name) {
    }

    public void OnStartElement(string name) {
    }

    public void OnAttributes(string name, string[] args) {
    }

    public void OnComment(string name) {
    }

    public void OnProcessingInstruction(string name) {
    }

    public void OnWhitespace(string name) {
    }

    public void OnText(string text, string status) {
    }

    public void OnIgnorable(string text, string status) {
    }
  }
}
