namespace SftpClient {
using System;

/// <summary>
/// SShell's engine (sync twin of the async ShellSession): one interactive shell on a session
/// channel opened at logon. Each command is written to it; when ShellPrompt or
/// ShellPromptExpression is set, the call waits until the shell shows that prompt again.
/// </summary>
internal sealed class ProtocolEngine : ExecChannel {
  private IStderrEvents events = null;
  private byte[] shellPrompt = ByteConstants.Empty;
  private string shellPromptExpression = "";
  private byte[] extraUserPrompt = ByteConstants.Empty;
  private byte[] extraUser = ByteConstants.Empty;
  private byte[] extraPasswordPrompt = ByteConstants.Empty;
  private byte[] extraPassword = ByteConstants.Empty;
  private string recent = "";
  private bool promptSeen = false;

  public ProtocolEngine(object owner, object context) : base(owner, context) {
    // Without IStderrEvents on the owner, events stay null and the On* callbacks below do nothing.
    if (owner is IStderrEvents) events = (IStderrEvents)owner;
    ((RecordingSession)this).SetSynchronizeEvents(true);
    SetUseMasterThread(true);
    Init();
  }

  private void Init() {
    useTerminal = true;
    terminalType = "vt100";
    // All five share one empty array; that is harmless because setters replace it and never write
    // into it.
    shellPrompt = extraUserPrompt = extraUser = extraPasswordPrompt = extraPassword = ByteConstants.Empty;
    shellPromptExpression = "";
    recent = "";
  }

  public override void ResetOnReset() {
    base.ResetOnReset();
    Init();
  }

  public override void SetEventTarget(object target) {
    if (target is IStderrEvents) events = (IStderrEvents)target;
    base.SetEventTarget(target);
  }

  public override void ClearEventTarget() {
    events = null;
    base.ClearEventTarget();
  }

  private bool WaitsForPrompt() {
    // With neither set, logon and each command return right after writing, without waiting for
    // output.
    return shellPrompt.Length > 0 || shellPromptExpression.Length > 0;
  }

  protected internal override string GetOrSetConfig(ChannelRequest request) {
    if (request.a("ShellPrompt")) {
      // A get returns the value; a set falls through to return "".
      if (request.U()) return StringHelper.BytesToString(shellPrompt);
      shellPrompt = StringHelper.StringToBytes(request.GetRawValue());
    } else if (request.a("ShellPromptExpression")) {
      if (request.U()) return shellPromptExpression;
      shellPromptExpression = request.GetRawValue();
    } else if (request.a("ExtraUserPrompt")) {
      if (request.U()) return StringHelper.BytesToString(extraUserPrompt);
      extraUserPrompt = StringHelper.StringToBytes(request.GetRawValue());
    } else if (request.a("ExtraUser")) {
      if (request.U()) return StringHelper.BytesToString(extraUser);
      extraUser = StringHelper.StringToBytes(request.GetRawValue());
    } else if (request.a("ExtraPasswordPrompt")) {
      if (request.U()) return StringHelper.BytesToString(extraPasswordPrompt);
      extraPasswordPrompt = StringHelper.StringToBytes(request.GetRawValue());
    } else if (request.a("ExtraPassword")) {
      if (request.U()) return StringHelper.BytesToString(extraPassword);
      extraPassword = StringHelper.StringToBytes(request.GetRawValue());
    } else if (request.a("UpdateTerminalSize") && request.U()) {
      if (useTerminal && stdChannel != null) SendWindowChange(stdChannel, terminalWidth, terminalHeight, terminalUsePixel);
    } else if (request.a("StripANSI")) {
      if (request.U()) return HasOutputFilter() ? "True" : "False";
      SetOutputFilter(request.D());
    } else {
      return base.GetOrSetConfig(request);
    }
    return "";
  }

  // Logon: after the transport and user authentication, the shell channel opens (pty first).
  protected internal override void StartSession() {
    base.StartSession();
    // Cleared before the channel opens so that only this logon's output can end the first wait.
    promptSeen = false;
    recent = "";
    stdChannel = OpenChannel2("session");
    if (useTerminal) {
      // The pty is requested before the shell starts, so the shell gets the terminal at launch.
      RequestPtyForChannel(stdChannel, terminalType, terminalWidth, terminalHeight, terminalUsePixel, StringHelper.AV(encodedTerminalModes));
    }
    StartChannelService(stdChannel, "shell", null);
    // Input pumping starts before the wait so prompts for extra user or password can be answered
    // during it.
    PumpStdInStream();
    WaitForPrompt();
  }

  public override void RunCommand(string command) {
    lock (izr) {
      // A null or empty command returns without writing or waiting.
      if (command == null || command.Length == 0) return;
      try {
        BeginBlockingCall();
        if (!IsConnected()) SetConnected(true);
        // Cleared before writing so that a prompt seen earlier cannot end this wait at once.
        promptSeen = false;
        recent = "";
        // The line ending is added once: a command that already ends with it is sent as is.
        if (!command.EndsWith(GetCommandEol(), StringComparison.Ordinal)) command += GetCommandEol();
        pendingCommandText = command;
        WriteStdInText(command);
        WaitForPrompt();
      } finally {
        // Pairs with BeginBlockingCall even when the write or the wait throws.
        PopThread();
      }
    }
  }

  private void WaitForPrompt() {
    if (!WaitsForPrompt()) return;
    lock (izr) {
      // Rechecked after every wake, since a wake can come from the deadline or another
      // notification; a disconnect before the prompt throws 1001.
      while (!promptSeen) {
        ((RecordingSession)this).WaitUntilDeadline();
        if (!promptSeen && !IsConnected()) {
          throw new EngineException(1001, "The server disconnected before the shell prompt arrived.");
        }
      }
    }
  }

  public override void OnConnected(int code, string description) {
    if (events != null) events.FireConnected(code, description);
  }

  public override void OnDisconnected(int code, string description) {
    if (events != null) events.FireDisconnected(code, description);
  }

  public override void OnError(int code, string description) {
    if (events != null) events.FireError(code, description);
  }

  public override void OnStdErrData(byte[] data) {
    if (events != null) events.FireStderr(data);
  }

  // Output reaches the owner first; then extra user/password prompts are answered, else the
  // shell prompt ends the wait.
  public override void OnStdOutData(byte[] data) {
    if (events != null) events.FireStdout(data);
    // Without prompt settings, output is only passed on and not buffered.
    if (!WaitsForPrompt()) return;
    string charset = ((ICharsetProvider)this).D();
    recent += StringHelper.AI(data, charset);
    // Only the last 4096 characters are kept; prompts are matched at the end, so older text is not
    // needed.
    if (recent.Length > 4096) recent = recent.Substring(recent.Length - 4096);
    // Extra prompts take priority over the shell prompt; each answer clears the buffer, so the
    // same prompt is not answered twice.
    if (EndsWithPrompt(extraUserPrompt, charset)) {
      Answer(extraUser, charset);
    } else if (EndsWithPrompt(extraPasswordPrompt, charset)) {
      Answer(extraPassword, charset);
    } else if (EndsWithPrompt(shellPrompt, charset) || shellPromptExpression.Length > 0 && new AttributeRegex(shellPromptExpression, 2).IsMatch(recent)) {
      recent = "";
      promptSeen = true;
      ThreadHelper.k(izr);
    }
  }

  // An empty prompt never matches; trailing spaces after the prompt are allowed ("$  " ends with "$").
  private bool EndsWithPrompt(byte[] prompt, string charset) {
    if (prompt.Length == 0) return false;
    string text = StringHelper.AI(prompt, charset);
    // Only spaces are trimmed: "$ \n" does not end with "$".
    return recent.EndsWith(text, StringComparison.Ordinal) || recent.TrimEnd(' ').EndsWith(text, StringComparison.Ordinal);
  }

  private void Answer(byte[] text, string charset) {
    recent = "";
    string line = StringHelper.AI(text, charset);
    // The line ending is added once, as for commands.
    if (!line.EndsWith(GetCommandEol(), StringComparison.Ordinal)) line += GetCommandEol();
    WriteStdInText(line);
  }
}
}
