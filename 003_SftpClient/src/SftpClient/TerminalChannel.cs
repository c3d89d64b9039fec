using System.Text.RegularExpressions;

namespace SftpClient
{
    /// <summary>
    /// A shell or exec channel of the sync engine: terminal settings (a pty is requested when
    /// UseTerminal is set), the command with its line end, stdin from data or a file, and the exit
    /// status. Output goes to the session's stdout/stderr events under the operation's id.
    /// </summary>
    internal abstract class TerminalChannel : ChannelCore
    {
        private bool useTerminal = false;
        private string terminalType = "vt100";
        private int terminalWidth = 80;
        private int terminalHeight = 24;
        private bool terminalUsePixel = false;
        private byte[] terminalModes = ByteConstants.Empty;
        private string commandEol = "\r\n";
        protected internal string Command = "";
        private byte[] stdInData = null;
        private string stdInFile = "";
        protected internal int ExitStatus = 0;
        protected internal bool Exited = false;

        protected TerminalChannel(string name) : base(name) {}

        public bool GetUseTerminal() { return useTerminal; }
        public void SetUseTerminal(bool value) { useTerminal = value; }
        public string GetTerminalType() { return terminalType; }
        public void SetTerminalType(string value) { terminalType = value; }
        public int GetTerminalWidth() { return terminalWidth; }
        public void SetTerminalWidth(int value) { terminalWidth = value; }
        public int GetTerminalHeight() { return terminalHeight; }
        public void SetTerminalHeight(int value) { terminalHeight = value; }
        public bool GetTerminalUsePixel() { return terminalUsePixel; }
        public void SetTerminalUsePixel(bool value) { terminalUsePixel = value; }
        public byte[] GetTerminalModes() { return terminalModes; }
        public void SetTerminalModes(byte[] value) { terminalModes = value ?? ByteConstants.Empty; }
        public string GetCommandEol() { return commandEol; }
        public void SetCommandEol(string value) { commandEol = value ?? ""; }
        public void SetCommand(string value) { Command = value ?? ""; }
        public void SetStdInData(byte[] value) { stdInData = value; }
        public void SetStdInFile(string value) { stdInFile = value ?? ""; }
        public bool HasExited() { return Exited; }
        public void CloseStdIn() { SendClose(); }

        public override void CopyFrom(ChannelCore other)
        {
            TerminalChannel source = (TerminalChannel)other;
            useTerminal = source.useTerminal;
            terminalType = source.terminalType;
            terminalWidth = source.terminalWidth;
            terminalHeight = source.terminalHeight;
            terminalUsePixel = source.terminalUsePixel;
            terminalModes = source.terminalModes;
            commandEol = source.commandEol;
            stdInData = source.stdInData;
            stdInFile = source.stdInFile;
        }

        public override void Reset()
        {
            useTerminal = false;
            terminalType = "vt100";
            terminalWidth = 80;
            terminalHeight = 24;
            terminalUsePixel = false;
            terminalModes = ByteConstants.Empty;
            commandEol = "\r\n";
            Command = "";
            stdInData = null;
            stdInFile = "";
        }

        // Opens the channel and, when a terminal is wanted, its pty.
        public override void OnChannelOpened(SecureTransferSession session)
        {
            base.OnChannelOpened(session);
            // Cleared on every open, since Reset leaves them as they were. Without this a reused
            // channel would report the previous command's exit.
            Exited = false;
            ExitStatus = 0;
            if (useTerminal) {
                // The terminal modes go to the pty request as a string built from the stored
                // bytes.
                session.RequestPtyForChannel(this, terminalType, terminalWidth, terminalHeight, terminalUsePixel, StringHelper.BytesToString(terminalModes));
            }
        }

        // Starts the command; a synchronous call returns when it has finished.
        public string Execute()
        {
            // Cleared first so the wait below does not end at once on an error from an earlier
            // command.
            LastError = null;
            // Only an asynchronous call gets a fresh operation id. A synchronous call reports its
            // events under the empty id.
            TransferId = Async ? Session.NextOperationId() : "";
            // Set before StartCommand, because StartCommand may call Complete at once and set Step
            // back to 0. Setting it afterwards would leave the wait below running forever.
            Step = 1;
            StartCommand();
            byte[] input = stdInData;
            // stdInData wins. The file is read only when the data is null or empty. A missing file
            // throws here, after the command has already started.
            if ((input == null || input.Length == 0) && stdInFile.Length > 0) input = System.IO.File.ReadAllBytes(stdInFile);
            // Input is written only after the command has started.
            if (input != null && input.Length > 0) Deliver(input, 0, input.Length);
            if (!Async) {
                lock (SyncRoot) {
                    // Complete pulses SyncRoot. Step and LastError are checked again after every
                    // wake, and a lost connection ends the wait with an exception.
                    while (Step != 0 && LastError == null) {
                        if (!Session.IsConnected()) throw new EngineException(1001, "Connection closed while the command ran.");
                        ((RecordingSession)Session).WaitUntilDeadline();
                    }
                }
                // A synchronous caller gets the channel's error thrown. An asynchronous one learns
                // of it only through OnExecuteComplete.
                if (LastError != null) throw LastError;
            }
            return TransferId;
        }

        protected abstract void StartCommand();

        protected byte[] CommandBytes(string text)
        {
            return StringHelper.GetBytes(text, ((ICharsetProvider)Session).GetCharset());
        }

        // Ends the running command and reports it.
        protected void Complete()
        {
            // Runs at most once per command. A prompt match and OnClosed can both reach it.
            if (Step == 0) return;
            Step = 0;
            // Code 0 with empty text means success. The remote exit status is reported separately.
            int code = LastError == null ? 0 : LastError.GetCode();
            string text = LastError == null ? "" : LastError.GetMessage();
            Session.OnExecuteComplete(TransferId, code, text, ExitStatus);
            // Wakes the synchronous Execute. SyncRoot may be null, and then nothing waits.
            if (SyncRoot != null) lock (SyncRoot) { ThreadHelper.PulseAll(SyncRoot); }
        }

        public override void ReceiveData(ByteReader packet) { OnOutput(packet.ReadBytes()); }

        protected virtual void OnOutput(byte[] data) { Session.OnStdoutData(TransferId, this, data); }

        public override void ReceiveExtendedData(ByteReader packet)
        {
            // Only extended data of type 1 goes to stderr. Any other type is dropped unread.
            if (packet.ReadInt() == 1) Session.OnStderrData(TransferId, this, packet.ReadBytes());
        }

        public override void HandleRequest(string requestType, ByteReader packet, bool[] handled)
        {
            if (requestType.Equals("exit-status")) {
                // exit-signal below sets Exited but leaves ExitStatus at whatever it held, 0 after
                // an open.
                ExitStatus = packet.ReadInt();
                Exited = true;
                // handled is an out flag. Request types not listed here leave it untouched.
                handled[0] = true;
            } else if (requestType.Equals("exit-signal")) {
                Exited = true;
                handled[0] = true;
            }
        }

        public override void OnClosed()
        {
            base.OnClosed();
            // A close counts as an exit even when no exit-status arrived.
            Exited = true;
            Complete();
        }
    }

    /// <summary>An interactive shell: each command is written to it and ends at the shell prompt.</summary>
    internal sealed class ShellChannel2 : TerminalChannel
    {
        private byte[] shellPrompt = ByteConstants.Empty;
        private string shellPromptExpression = "";
        private byte[] extraUserPrompt = ByteConstants.Empty;
        private byte[] extraUser = ByteConstants.Empty;
        private byte[] extraPasswordPrompt = ByteConstants.Empty;
        private byte[] extraPassword = ByteConstants.Empty;
        private EscapeSequenceFilter2 ansiFilter = null;
        private string recent = "";

        /// <summary>
        /// Both the constructor and Reset turn the terminal on, because the base Reset turns it
        /// off.
        /// </summary>
        public ShellChannel2(string name) : base(name) { SetUseTerminal(true); }

        public byte[] GetShellPrompt() { return shellPrompt; }
        public void SetShellPrompt(byte[] value) { shellPrompt = value ?? ByteConstants.Empty; }
        public string GetShellPromptExpression() { return shellPromptExpression; }
        public void SetShellPromptExpression(string value) { shellPromptExpression = value ?? ""; }
        public byte[] GetExtraUserPrompt() { return extraUserPrompt; }
        public void SetExtraUserPrompt(byte[] value) { extraUserPrompt = value ?? ByteConstants.Empty; }
        public byte[] GetExtraUser() { return extraUser; }
        public void SetExtraUser(byte[] value) { extraUser = value ?? ByteConstants.Empty; }
        public byte[] GetExtraPasswordPrompt() { return extraPasswordPrompt; }
        public void SetExtraPasswordPrompt(byte[] value) { extraPasswordPrompt = value ?? ByteConstants.Empty; }
        public byte[] GetExtraPassword() { return extraPassword; }
        public void SetExtraPassword(byte[] value) { extraPassword = value ?? ByteConstants.Empty; }
        public EscapeSequenceFilter2 GetAnsiFilter() { return ansiFilter; }
        public void SetAnsiFilter(EscapeSequenceFilter2 value) { ansiFilter = value; }

        public override void CopyFrom(ChannelCore other)
        {
            base.CopyFrom(other);
            ShellChannel2 source = (ShellChannel2)other;
            shellPrompt = source.shellPrompt;
            shellPromptExpression = source.shellPromptExpression;
            extraUserPrompt = source.extraUserPrompt;
            extraUser = source.extraUser;
            extraPasswordPrompt = source.extraPasswordPrompt;
            extraPassword = source.extraPassword;
            ansiFilter = source.ansiFilter;
        }

        public override void Reset()
        {
            base.Reset();
            // base.Reset has just set useTerminal to false.
            SetUseTerminal(true);
            shellPrompt = ByteConstants.Empty;
            shellPromptExpression = "";
            extraUserPrompt = ByteConstants.Empty;
            extraUser = ByteConstants.Empty;
            extraPasswordPrompt = ByteConstants.Empty;
            extraPassword = ByteConstants.Empty;
            ansiFilter = null;
        }

        public override void OnChannelOpened(SecureTransferSession session)
        {
            base.OnChannelOpened(session);
            // Output kept from a previous session must not match a prompt.
            recent = "";
            // The shell is started once, on open. Each command is written to it later by
            // StartCommand.
            session.StartChannelService(this, "shell", null);
        }

        // Writes the command; without a prompt to wait for it ends at once.
        protected override void StartCommand()
        {
            // Cleared before writing, so the prompt shown before the command is not taken as its
            // end.
            recent = "";
            byte[] line = CommandBytes(Command + GetCommandEol());
            Deliver(line, 0, line.Length);
            // With no prompt to watch, Step is already 0 when the command's output arrives, so
            // that output ends nothing.
            if (shellPrompt.Length == 0 && shellPromptExpression.Length == 0) Complete();
        }

        protected override void OnOutput(byte[] data)
        {
            // Filtered before both the event and the matching, so prompts are compared against
            // filtered text.
            if (ansiFilter != null) data = ansiFilter.Filter(data);
            base.OnOutput(data);
            recent += StringHelper.AI(data, ((ICharsetProvider)Session).GetCharset());
            // Only the last 4096 characters are kept, so a prompt longer than that never matches.
            if (recent.Length > 4096) recent = recent.Substring(recent.Length - 4096);
            // The user prompt is checked first, then the password prompt, then the shell prompt.
            // Answers are sent even when no command runs. The expression is regex syntax, wrapped
            // in a group and anchored to the end of recent.
            if (EndsWith(extraUserPrompt)) Answer(extraUser);
            else if (EndsWith(extraPasswordPrompt)) Answer(extraPassword);
            else if (Step != 0 && (EndsWith(shellPrompt) || shellPromptExpression.Length > 0 && Regex.IsMatch(recent, "(" + shellPromptExpression + ")$"))) {
                // Cleared so the same prompt tail cannot end the next command.
                recent = "";
                Complete();
            }
        }

        private bool EndsWith(byte[] prompt)
        {
            // An empty prompt never matches. The bytes are decoded in the session charset and
            // compared ordinally.
            return prompt.Length > 0 && recent.EndsWith(StringHelper.AI(prompt, ((ICharsetProvider)Session).GetCharset()), System.StringComparison.Ordinal);
        }

        private void Answer(byte[] text)
        {
            recent = "";
            // The answer ends with the command line end; e.g. "user" with "\r\n" sends 6 bytes.
            byte[] eol = CommandBytes(GetCommandEol());
            byte[] data = new byte[text.Length + eol.Length];
            System.Array.Copy(text, data, text.Length);
            System.Array.Copy(eol, 0, data, text.Length, eol.Length);
            Deliver(data, 0, data.Length);
        }
    }

    /// <summary>One remote command on an exec channel; it ends when the server closes the channel.</summary>
    internal sealed class ExecChannel2 : TerminalChannel
    {
        public ExecChannel2(string name) : base(name) {}

        protected override void StartCommand()
        {
            Exited = false;
            // The command goes in the exec request itself, without the line end the shell appends.
            Session.StartChannelService(this, "exec", Command);
        }
    }
}
