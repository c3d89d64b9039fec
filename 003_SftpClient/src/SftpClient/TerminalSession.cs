/*
 * Runs a shell over an SSH session channel and can answer prompts on its own. OpenAsync requests a
 * PTY and shell, then, if a final expectation is set, pumps the connection until SendDataAsync
 * reports a match. Incoming channel data passes through HandleRequestAsync, the optional filter
 * and receivedBuffer; a match on the first or second expectation writes back the paired response.
 * GetStatus is a state machine kept in WindowSize (0 send command, 2 wait, 3 report), which
 * CloseAsync runs while the channel is Active.
 */
using System;
using System.CodeDom.Compiler;
using System.Threading.Tasks;
using System.Windows.Forms;
namespace SftpClient {
    internal sealed class TerminalSession : SessionChannel {
        /// <summary>
        /// Two expect/response pairs plus a final expectation given as bytes or as a pattern. An
        /// expectation of zero length never matches, and unless a final one is set, SendDataAsync
        /// does no matching at all.
        /// </summary>
        private byte[] firstExpect = PlatformInfo.j;
        private byte[] firstResponse = PlatformInfo.j;
        private byte[] secondExpect = PlatformInfo.j;
        private byte[] secondResponse = PlatformInfo.j;
        private byte[] finalExpect = PlatformInfo.j;
        private string finalPattern = "";
        /// <summary>
        /// Accumulates incoming data for matching. CopyStateFrom shares this same instance with the
        /// other session rather than building a new one.
        /// </summary>
        private BufferComparer receivedBuffer = new BufferComparer();
        /// <summary>
        /// When null, payloads are passed on unchanged.
        /// </summary>
        private EscapeSequenceFilter filter = null;
        public TerminalSession(string name) : base(name) {
        }
        public void SetFirstExpect(byte[] data) {
            firstExpect = data;
        }
        /// <summary>
        /// Despite its name, this synchronously stores the response sent for firstExpect.
        /// </summary>
        public void ReadOutputAsync(byte[] data) {
            firstResponse = data;
        }
        public void SetSecondExpect(byte[] data) {
            secondExpect = data;
        }
        public void SetSecondResponse(byte[] data) {
            secondResponse = data;
        }
        public void SetFinalExpect(byte[] data) {
            finalExpect = data;
        }
        public void SetExtension(string pattern) {
            finalPattern = pattern;
        }
        /// <summary>
        /// These accessors return the fields exactly as stored; go by the returned field, not by
        /// the method name.
        /// </summary>
        public byte[] HasDelimiter() {
            return firstExpect;
        }
        public byte[] HasPendingData() {
            return firstResponse;
        }
        public byte[] IsClosed2() {
            return secondExpect;
        }
        public byte[] GetChannelType() {
            return secondResponse;
        }
        public byte[] GetTerminalType() {
            return finalExpect;
        }
        public string Reset() {
            return finalPattern;
        }
        public BufferComparer GetBufferLimit() {
            return receivedBuffer;
        }
        public void SetFilter(EscapeSequenceFilter value) {
            filter = value;
        }
        public EscapeSequenceFilter GetFileName() {
            return filter;
        }
        /// <summary>
        /// Restores PTY defaults (vt100, 80x24, non-interactive, PlatformInfo.j payload) and clears
        /// every expectation and the buffer before the base reset.
        /// </summary>
        public override void OnReset() {
            SetUsePty(true);
            SetTerminalType("vt100");
            SetColumns(80);
            SetRows(24);
            SetInteractive(false);
            SetPayload(PlatformInfo.j);
            firstExpect = PlatformInfo.j;
            firstResponse = PlatformInfo.j;
            secondExpect = PlatformInfo.j;
            secondResponse = PlatformInfo.j;
            finalExpect = PlatformInfo.j;
            finalPattern = "";
            receivedBuffer.a();
            base.OnReset();
        }
        public override async Task OpenAsync(SshEngine engine) {
            await base.OpenAsync(engine);
            // A PTY is requested only when GetRemoteChannelId() is true; the payload bytes are
            // sent as a string.
            if (GetRemoteChannelId()) {
                await engine.i(this, base.GetTerminalType(), GetWindowSize(), GetRows(), GetPendingCount(), StringUtil.pN(GetPayload()));
            }
            await engine.A(this, "shell", null);
            // Blocks until SendDataAsync sets the disposed flag on a final match, so a final
            // expectation that never arrives keeps this loop pumping.
            if (finalExpect.Length > 0 || (finalPattern != null && finalPattern.Length > 0)) {
                while (!IsDisposed()) {
                    await ((CommandSource) Connection).a();
                }
            }
            // The disposed flag served as the match signal, so it is cleared, with the buffer, so
            // that GetStatus starts at state 0 with no earlier output.
            SetDisposed(false);
            GetBufferLimit().a();
            WindowSize = 0;
        }
        /// <summary>
        /// Each field is copied by reference after casting, so other must be a TerminalSession or
        /// the cast throws.
        /// </summary>
        public override void CopyStateFrom(SshChannel other) {
            firstExpect = ((TerminalSession) other).firstExpect;
            firstResponse = ((TerminalSession) other).firstResponse;
            secondExpect = ((TerminalSession) other).secondExpect;
            secondResponse = ((TerminalSession) other).secondResponse;
            finalExpect = ((TerminalSession) other).finalExpect;
            finalPattern = ((TerminalSession) other).finalPattern;
            receivedBuffer = ((TerminalSession) other).receivedBuffer;
            filter = ((TerminalSession) other).filter;
            base.CopyStateFrom(other);
        }
        public override async Task CloseAsync() {
            if (Active) {
                await GetStatus();
            }
        }
        public async Task<string> GetStatus() {
            while (true) {
                try {
                    // WindowSize holds the state here, not a window size: 0 sends the command, 2
                    // waits for the final expectation, and 3 reports and resets.
                    switch (WindowSize) {
                        case 0:
                            // With no command set, nothing is sent; the state stays at 0 on an
                            // active channel and moves to the reporting step otherwise.
                            if (StringUtil.yi(base.GetFileName())) {
                                if (!Active) WindowSize = 3;
                                break;
                            }
                            if (Active) {
                                // When Active, ChannelId is replaced by the value from
                                // Connection.qp(), and that value is what this method returns.
                                ChannelId = Connection.qp();
                            }
                            byte[] command = StringUtil.yG(base.GetFileName());
                            await WriteRangeAsync(command, 0, command.Length);
                            WindowSize = 2;
                            break;
                        case 2:
                            // Without a final expectation there is nothing to wait for, so it goes
                            // straight to reporting.
                            if (finalExpect.Length > 0 || (finalPattern != null && finalPattern.Length > 0)) {
                                do {
                                    await ((CommandSource) Connection).a();
                                } while (!Active && !IsDisposed());
                                if (IsDisposed()) WindowSize = 3;
                            } else {
                                WindowSize = 3;
                            }
                            break;
                    }
                } catch (Exception ex) {
                    // Every failure becomes an SshException, which is reported on the channel with
                    // its code and description before moving to state 3.
                    Failure = ex is SshException ? (SshException) ex : new SshException(ex);
                    Connection.a(ChannelId, Failure.y(), Failure.b());
                    WindowSize = 3;
                }

                if (WindowSize == 3) {
                    if (Active) {
                        // Without a failure, the report carries code 0 and an empty description.
                        // Clearing the command name means the next pass sends nothing.
                        int code = (Failure != null) ? Failure.y() : 0;
                        string description = (Failure != null) ? Failure.b() : "";
                        Connection.a(ChannelId, code, description, GetWindowSize2());
                        SetFileName("");
                    }

                    WindowSize = 0;
                    break;
                }

                // While Active, each call performs one step and returns. Otherwise it loops until
                // state 3 resets to 0.
                if (Active) {
                    break;
                }
            }

            // A stored failure is rethrown only when the channel is not Active.
            if (Active == false && Failure != null) {
                throw Failure;
            }

            return ChannelId;
        }
        /// <summary>
        /// Forwards the data to the connection, and does nothing when no connection is set.
        /// </summary>
        public override void ReceiveData(byte[] data) {
            if (Connection != null) {
                Connection.V(ChannelId, this, data);
            }
        }
        public override async Task SendDataAsync(byte[] data) {
            await base.SendDataAsync(data);
            // Example: when firstExpect matches the buffered output, firstResponse plus the suffix
            // is written. The first pair takes precedence, and the final check runs only when
            // neither pair matched.
            if (finalExpect.Length > 0 || (finalPattern != null && finalPattern.Length > 0)) {
                receivedBuffer.L(data);
                if (MatchesExpect(receivedBuffer.V(), firstExpect)) {
                    await WriteBufferAsync(WithLineEnding(firstResponse));
                } else if (MatchesExpect(receivedBuffer.V(), secondExpect)) {
                    await WriteBufferAsync(WithLineEnding(secondResponse));
                } else {
                    SetDisposed(MatchesExpect(receivedBuffer.V(), finalExpect) || MatchesPattern(receivedBuffer.V(), finalPattern));
                }
                receivedBuffer.Q(data);
            }
        }
        public override async Task HandleRequestAsync(PacketBuffer packet) {
            // Channel data goes through SendDataAsync, so it takes part in expect matching.
            byte[] payload = packet.ReadBlock();
            if (filter != null) payload = filter.Filter(payload);
            await SendDataAsync(payload);
        }
        public override async Task HandleExtendedDataAsync(PacketBuffer packet) {
            int dataType = packet.ReadInt32();
            // Type 1 is the SSH stderr stream. It goes to ReceiveData and is never matched against
            // the expectations. Any other type is reported as an error.
            if (dataType == 1) {
                byte[] payload = packet.ReadBlock();
                if (filter != null) payload = filter.Filter(payload);
                ReceiveData(payload);
            } else {
                Connection.a(ChannelId, 304, "Unexpected channel extended data type: " + dataType + ".");
            }
        }
        /// <summary>
        /// Appends the base-class suffix string unless the text already ends with it, compared
        /// ordinally. With suffix S, "yes" becomes "yesS", while "yesS" is left as it is.
        /// </summary>
        private byte[] WithLineEnding(byte[] data) {
            String text = StringUtil.pN(data);
            if (!text.EndsWith(base.HasPendingData(), StringComparison.Ordinal)) {
                text = text + base.HasPendingData();
            }
            return StringUtil.yG(text);
        }
        private bool MatchesExpect(byte[] received, byte[] expected) {
            if (expected.Length == 0) return false;
            bool matched = BufferComparer.J(received, expected);
            if (!matched) {
                // Trailing spaces may have been trimmed, retry without trailing spaces.
                int length = received.Length;
                while (length > 0 && received[length-1] == 32) length--; // 32 - space
                // Example: "ok  " (4 bytes) trims to "ok" and is retried. Input made only of
                // spaces trims to length 0, so no retry happens.
                if (length > 0 && length < received.Length) {
                    byte[] trimmed = new byte[length];
                    Array.Copy(received, 0, trimmed, 0, length);
                    matched = BufferComparer.J(trimmed, expected);
                }
            }
            return matched;
        }
        private bool MatchesPattern(byte[] received, string pattern) {
            if (pattern != null && pattern.Length > 0) {
                // A new matcher with option 2 is built on each call. A null or empty pattern never
                // matches.
                AttributeRegex matcher = new AttributeRegex(pattern, 2);
                return matcher.e(StringUtil.pN(received));
            }
            return false;
        }
    }
}
