/*
 * Runs shell commands, exec commands, SCP transfers and SFTP file operations over one SSH
 * connection. A numeric channel type picks among them: 0 shell, 1 exec, 2 SCP, 3 SFTP. The
 * constructor builds four template channels. Public methods check the channel type, validate input
 * and pass a numeric operation code to RunOperation. Under the session lock, RunOperation opens
 * the needed channel and runs the work either on the template or on a fresh async copy of it.
 * Operations that yield an id sit in a pending table until a completion callback removes them, and
 * channel callbacks are forwarded to an optional event sink taken from the owner.
 */
namespace SftpClient {
    /// <summary>
    /// Session subclass that also implements the callbacks its channels report through. Every
    /// forwarding method checks _events first, so with an owner that is not an IFtpFileEvents all
    /// notifications are dropped.
    /// </summary>
    internal sealed class SecureTransferSession : SshClient, ITransferCallbacks {
        /// <summary>
        /// Set once by the SCP branch of CloseSession. While it is true, a second close request
        /// returns at once.
        /// </summary>
        private bool _scpCloseRequested = false;
        /// <summary>
        /// Same one-shot latch, used by the SFTP branch of CloseSession.
        /// </summary>
        private bool _sftpCloseRequested = false;
        /// <summary>
        /// Selects which template channel the accessors and operations use: 0 shell, 1 exec, 2 SCP,
        /// 3 SFTP, as named by GetChannelTypeName. With any other value the type-switched getters
        /// return empty text or false.
        /// </summary>
        private int _channelType = 0;
        /// <summary>
        /// Maps an operation id string to the CommandEntry of the channel running it. RunOperation
        /// adds entries and the On*Complete callbacks remove them.
        /// </summary>
        private System.Collections.Hashtable _pendingOperations = new System.Collections.Hashtable();
        /// <summary>
        /// Incremented by NextOperationId and never reset here.
        /// </summary>
        private int _operationCounter = 0;
        /// <summary>
        /// Template shell channel. Synchronous commands run on it directly, and async commands run
        /// on copies of it.
        /// </summary>
        private ShellChannel2 _shellChannel = null;
        private ExecChannel2 _execChannel = null;
        private ScpCommand _scpChannel = null;
        /// <summary>
        /// The one SFTP channel used for every SFTP operation. No copies are made, so async SFTP
        /// work is told apart only by id on this channel.
        /// </summary>
        private SftpSession4 _sftpChannel = null;
        /// <summary>
        /// Result of the last existence check (operation 16). CheckRemoteFileExists reads it right
        /// after running that check.
        /// </summary>
        private bool _fileExists = false;
        /// <summary>
        /// Holds attributes given to SetFileAttributes or fetched by operation 17.
        /// UpdateFileAttributes refuses to run while this is null.
        /// </summary>
        private SftpAttributes _fileAttributes = null;
        /// <summary>
        /// Directory entries gathered by ForwardDirEntry. The list is cleared when the SFTP
        /// directory is changed through operation 9 and when a new listing starts.
        /// </summary>
        private CertificateList _directoryEntries = new CertificateList();
        /// <summary>
        /// Entry formats to skip while listing. An empty array means nothing is skipped.
        /// </summary>
        private string[] _ignoredEntries = new string[0];
        /// <summary>
        /// Event sink, null unless the owner implements IFtpFileEvents.
        /// </summary>
        private IFtpFileEvents _events = null;
        /// <summary>
        /// Creates the four template channels in shell, exec, SCP, SFTP order. Each CreateChannel
        /// call picks a free channel id and registers the channel, so construction throws if no id
        /// is free.
        /// </summary>
        public SecureTransferSession(object owner, object context) : base(owner, context) {
            // Only an owner implementing IFtpFileEvents becomes the sink; any other owner still
            // works but receives no events.
            if (owner is IFtpFileEvents) {
                _events = (IFtpFileEvents)owner;
            }
            _shellChannel = (ShellChannel2)(object)this.CreateChannel(0);
            _execChannel = (ExecChannel2)(object)this.CreateChannel(1);
            _scpChannel = (ScpCommand)(object)this.CreateChannel(2);
            _sftpChannel = (SftpSession4)(object)this.CreateChannel(3);
        }
        /// <summary>
        /// Stores the type without checking it. It only affects later calls, and settings already
        /// applied to a template channel stay on that channel.
        /// </summary>
        public void SetChannelType(int channelType) {
            _channelType = channelType;
        }
        /// <summary>
        /// SCP-only setting, applied to the SCP template whatever the current channel type.
        /// </summary>
        public void SetScpFilePermissions(string value) {
            _scpChannel.SetFilePermissions(value);
        }
        /// <summary>
        /// SFTP-only setting, applied to the SFTP template whatever the current channel type.
        /// </summary>
        public void SetStartByte(long offset) {
            _sftpChannel.SetStartOffset(offset);
        }
        /// <summary>
        /// Stays true once set, since nothing here clears it.
        /// </summary>
        public bool IsScpCloseRequested() {
            return _scpCloseRequested;
        }
        public int GetChannelType() {
            return _channelType;
        }
        /// <summary>
        /// Builds an id from this object's hash code and a running counter. For a hash code of
        /// 1234, the third call gives "1234.3". The counter is incremented first, so the first id
        /// ends in ".1".
        /// </summary>
        public string NextOperationId() {
            this._operationCounter++;
            return GetHashCode().ToString() + "." + this._operationCounter.ToString();
        }
        /// <summary>
        /// Reads the SFTP start offset from the template regardless of channel type.
        /// </summary>
        public long GetStartByte() {
            return _sftpChannel.GetStartOffset();
        }
        /// <summary>
        /// Reads the SCP permission text from the template regardless of channel type.
        /// </summary>
        public string GetScpFilePermissions() {
            return _scpChannel.FilePermissions();
        }
        /// <summary>
        /// Thin alias over ExecuteCommand, so the channel type must be 0 or 1 or it throws.
        /// </summary>
        public void RunCommand(string command) {
            this.ExecuteCommand(command);
        }
        /// <summary>
        /// Second alias with the same checks and effect as RunCommand.
        /// </summary>
        public void SendCommand(string command) {
            RunCommand(command);
        }
        /// <summary>
        /// Routes to the SCP or SFTP template by channel type. With a shell or exec type the value
        /// is dropped.
        /// </summary>
        public void SetOverwrite(bool value) {
            if (_channelType == 2) {
                _scpChannel.SetOverwrite(value);
            }
            if (_channelType == 3) {
                _sftpChannel.SetOverwriteTargets(value);
            }
        }
        /// <summary>
        /// Same routing as SetOverwrite; shell and exec types ignore the path.
        /// </summary>
        public void SetLocalFile(string path) {
            if (_channelType == 2) {
                _scpChannel.SetLocalPath(path);
            }
            if (_channelType == 3) {
                _sftpChannel.SetLocalPath(path);
            }
        }
        /// <summary>
        /// Alias of SetRemotePath, which holds the per-type behaviour.
        /// </summary>
        public void ChangeRemotePath(string path) {
            this.SetRemotePath(path);
        }
        /// <summary>
        /// For SCP, only the directory name is stored. For SFTP, operation 9 changes the directory
        /// on the channel at once, which also clears the cached directory entries.
        /// </summary>
        public void SetRemotePath(string path) {
            if (_channelType == 2) {
                _scpChannel.SetRemoteDirectory(path);
            }
            if (_channelType == 3) {
                this.RunOperation(9, (object)path);
            }
        }
        /// <summary>
        /// Alias of GetRemotePath.
        /// </summary>
        public string QueryRemotePath() {
            return GetRemotePath();
        }
        /// <summary>
        /// SCP and SFTP each store the name on their own template; other types drop it.
        /// </summary>
        public void SetRemoteFileName(string name) {
            if (_channelType == 2) {
                _scpChannel.SetRemoteFileName(name);
            }
            if (_channelType == 3) {
                _sftpChannel.SetRemoteFile(name);
            }
        }
        /// <summary>
        /// Returns false for shell and exec types, which have no overwrite flag here.
        /// </summary>
        public bool GetOverwrite() {
            if (_channelType == 2) {
                return _scpChannel.Overwrite();
            } else if (_channelType == 3) {
                return _sftpChannel.IsOverwriteTargets();
            } else return false;
        }
        /// <summary>
        /// Gives an empty string for shell and exec types.
        /// </summary>
        public string GetLocalFile() {
            if (_channelType == 2) {
                return _scpChannel.LocalPath();
            } else if (_channelType == 3) {
                return _sftpChannel.GetLocalPath();
            } else return "";
        }
        /// <summary>
        /// For SFTP, the channel is opened first when the session is connected but the channel is
        /// not. That way the current directory is read from an opened channel; when disconnected,
        /// it is read as it stands.
        /// </summary>
        public string GetRemotePath() {
            if (_channelType == 2) {
                return _scpChannel.RemoteDirectory();
            } else if (_channelType == 3) {
                if (IsConnected() && !((ChannelCore)_sftpChannel).IsOpen()) _sftpChannel.OnChannelOpened(this);
                return _sftpChannel.GetCurrentDirectory();
            } else return "";
        }
        /// <summary>
        /// Gives an empty string for shell and exec types.
        /// </summary>
        public string GetRemoteFileName() {
            if (_channelType == 2) {
                return _scpChannel.RemoteFileName();
            } else if (_channelType == 3) {
                return _sftpChannel.GetRemoteFile();
            } else return "";
        }
        /// <summary>
        /// Sends input to the shell (type 0) or the exec channel (any other type). An open channel
        /// gets the bytes at once, and a closed one has them stored with SetStdInData. Only the
        /// shell is opened on demand here.
        /// </summary>
        public void WriteBytes(byte[] data) {
            if (_channelType == 0 && !((ChannelCore)_shellChannel).IsOpen()) {
                _shellChannel.OnChannelOpened(this);
            }
            TerminalChannel channel;
            // Types 2 and 3 also select the exec channel here, because the test is only against
            // zero.
            if (_channelType != 0) channel = _execChannel; else channel = _shellChannel;
            if (channel.IsOpen()) {
                channel.Deliver(data, 0, data.Length);
            } else {
                channel.SetStdInData(data);
            }
        }
        /// <summary>
        /// Alias of WriteBytes.
        /// </summary>
        public void WriteData(byte[] data) {
            WriteBytes(data);
        }
        /// <summary>
        /// Encodes with the charset this session reports before writing, so the byte count can
        /// differ from the character count.
        /// </summary>
        public void WriteText(string text) {
            WriteBytes(StringHelper.GetBytes(text, ((ICharsetProvider)this).GetCharset()));
        }
        /// <summary>
        /// Returns the live table, not a snapshot. Callers see entries come and go as operations
        /// start and complete.
        /// </summary>
        public System.Collections.Hashtable GetPendingOperations() {
            return _pendingOperations;
        }
        /// <summary>
        /// Only stores the value; nothing is sent until UpdateFileAttributes runs.
        /// </summary>
        public void SetFileAttributes(SftpAttributes attributes) {
            _fileAttributes = attributes;
        }
        /// <summary>
        /// Requires SFTP. Operation 17 overwrites _fileAttributes with the channel's cached
        /// attributes, replacing anything set through SetFileAttributes.
        /// </summary>
        public void RequestFileAttributes() {
            this.RequireChannelType(3);
            this.RunOperation(17, (object)null);
        }
        /// <summary>
        /// Always fetches again before returning, so a value set with SetFileAttributes is replaced
        /// by the fetched one.
        /// </summary>
        public SftpAttributes GetFileAttributes() {
            RequestFileAttributes();
            return _fileAttributes;
        }
        /// <summary>
        /// When not connected, returns false without running any operation. Otherwise operation 16
        /// runs the check on the SFTP channel, stores the result and returns it.
        /// </summary>
        public bool CheckRemoteFileExists() {
            this.RequireChannelType(3);
            if (!IsConnected()) return false; else {
                this.RunOperation(16, (object)null);
                return _fileExists;
            }
        }
        /// <summary>
        /// Alias of CheckRemoteFileExists, with the same SFTP requirement.
        /// </summary>
        public bool CheckFileExists() {
            return CheckRemoteFileExists();
        }
        /// <summary>
        /// Live list filled during listings and cleared at the start of the next listing or SFTP
        /// directory change.
        /// </summary>
        public CertificateList GetDirectoryEntries() {
            return _directoryEntries;
        }
        /// <summary>
        /// Resets the base session first and then each of the four template channels. Async copies
        /// made by RunOperation are not touched here.
        /// </summary>
        public override void ResetOnReset() {
            base.ResetOnReset();
            _shellChannel.Reset();
            _execChannel.Reset();
            _scpChannel.Reset();
            _sftpChannel.Reset();
        }
        /// <summary>
        /// Reads or writes one named setting. Each branch matches a name, returns the current value
        /// as text for a get, and otherwise applies the value to the relevant channel. Names not
        /// handled here go to the base class. A set, or a get whose branch returns nothing, ends
        /// with an empty string.
        /// </summary>
        protected internal override string GetOrSetConfig(ChannelRequest setting) {
            // Prompt settings always act on the shell template whatever the channel type,
            // converting between text and bytes through StringHelper.
            if (setting.Matches("ShellPrompt")) {
                if (setting.IsGet()) {
                    return StringHelper.BytesToString(_shellChannel.GetShellPrompt());
                }
                _shellChannel.SetShellPrompt(StringHelper.StringToBytes(setting.GetValue()));
            } else if (setting.Matches("ShellPromptExpression")) {
                if (setting.IsGet()) {
                    return _shellChannel.GetShellPromptExpression();
                }
                _shellChannel.SetShellPromptExpression(setting.GetValue());
            } else if (setting.Matches("UseTerminal")) {
                if (setting.IsGet()) {
                    if (_channelType == 0) return ((TerminalChannel)_shellChannel).GetUseTerminal().ToString() ?? "";
                    if (_channelType == 1) return _execChannel.GetUseTerminal().ToString() ?? "";
                }
                if (_channelType == 0) ((TerminalChannel)_shellChannel).SetUseTerminal(setting.GetBool());
                if (_channelType == 1) _execChannel.SetUseTerminal(setting.GetBool());
            } else if (setting.Matches("TerminalType")) {
                if (setting.IsGet()) {
                    if (_channelType == 0) return _shellChannel.GetTerminalType();
                    if (_channelType == 1) return _execChannel.GetTerminalType();
                }
                if (_channelType == 0) ((TerminalChannel)_shellChannel).SetTerminalType(setting.GetText());
                if (_channelType == 1) _execChannel.SetTerminalType(setting.GetText());
            } else if (setting.Matches("ExtraUserPrompt")) {
                if (setting.IsGet()) {
                    return StringHelper.BytesToString(_shellChannel.GetExtraUserPrompt());
                }
                _shellChannel.SetExtraUserPrompt(StringHelper.StringToBytes(setting.GetValue()));
            } else if (setting.Matches("ExtraUser")) {
                if (setting.IsGet()) {
                    return StringHelper.BytesToString(_shellChannel.GetExtraUser());
                }
                _shellChannel.SetExtraUser(StringHelper.StringToBytes(setting.GetValue()));
            } else if (setting.Matches("ExtraPasswordPrompt")) {
                if (setting.IsGet()) {
                    return StringHelper.BytesToString(_shellChannel.GetExtraPasswordPrompt());
                }
                _shellChannel.SetExtraPasswordPrompt(StringHelper.StringToBytes(setting.GetValue()));
            } else if (setting.Matches("ExtraPassword")) {
                if (setting.IsGet()) {
                    return StringHelper.BytesToString(_shellChannel.GetExtraPassword());
                }
                _shellChannel.SetExtraPassword(StringHelper.StringToBytes(setting.GetValue()));
            } else if (setting.Matches("UpdateTerminalSize") && setting.IsGet()) {
                // Nothing is sent when the shell does not use a terminal. Otherwise the shell is
                // opened if needed so the window-change request has a channel, and its stored
                // width, height and pixel flag are sent.
                if (((TerminalChannel)_shellChannel).GetUseTerminal()) {
                    if (!((ChannelCore)_shellChannel).IsOpen()) _shellChannel.OnChannelOpened(this);
                    SendWindowChange(_shellChannel, ((TerminalChannel)_shellChannel).GetTerminalWidth(), ((TerminalChannel)_shellChannel).GetTerminalHeight(), _shellChannel.GetTerminalUsePixel());
                }
            } else if (setting.Matches("StripANSI")) {
                // The filter's presence is the flag: any installed filter reports "True".
                if (setting.IsGet()) {
                    return _shellChannel.GetAnsiFilter() != null ? "True" : "False";
                }
                // Setting true installs a new filter each time, replacing any previous one; false
                // removes it.
                if (setting.GetBool()) _shellChannel.SetAnsiFilter(new EscapeSequenceFilter2()); else _shellChannel.SetAnsiFilter(null);
            } else if (setting.Matches("CommandEOL")) {
                TerminalChannel channel;
                if (_channelType != 0) channel = _execChannel; else channel = _shellChannel;
                if (setting.IsGet()) {
                    return channel.GetCommandEol();
                }
                channel.SetCommandEol(setting.GetValue());
            } else if (setting.Matches("TerminalModes")) {
                string[] modes;
                ByteReader writer;
                if (setting.IsGet()) {
                    ByteReader reader = new ByteReader(_shellChannel.GetTerminalModes());
                    byte opcode = 0;
                    StringAccumulator text = new StringAccumulator();
                    // The encoded list is read as a one-byte code followed by a 32-bit value,
                    // repeated until a zero code. Reading code 5 with value 1, then code 7 with
                    // value 0, then a zero code gives "5=1,7=0".
                    while ((opcode = reader.ReadByte()) != 0) {
                        if (text.Length() > 0) {
                            text.Append(",");
                        }
                        text.Append(opcode.ToString() + "=" + reader.ReadUInt32().ToString());
                    }
                    return text.ToText();
                }
                // Parsing "5=1,7=0" writes byte 5, value 1, byte 7, value 0, and then the closing
                // zero code.
                modes = StringHelper.Split(setting.GetValue(), ",", true);
                writer = new ByteReader();
                for (int i = 0; i < modes.Length; i++) {
                    string[] pair = StringHelper.Split(modes[i], "=", true);
                    // byte.Parse throws for a code outside 0 to 255, and int.Parse throws for a
                    // non-numeric value, so a bad pair stops the whole set before the shell is
                    // updated.
                    byte modeCode = byte.Parse(pair[0]);
                    // A zero code ends the list early and any later pairs are ignored. The closing
                    // zero is still written exactly once below.
                    if (modeCode == 0) {
                        break;
                    }
                    writer.WriteByte(modeCode);
                    writer.WriteUInt32(int.Parse(pair[1]));
                }
                // Writing the terminator unconditionally means the stored list always ends with
                // one zero code.
                writer.WriteOpcode(0);
                _shellChannel.SetTerminalModes(writer.ToArray());
            } else if (setting.Matches("EncodedTerminalModes")) {
                if (setting.IsGet()) {
                    if (_channelType == 0) return StringHelper.BytesToString(_shellChannel.GetTerminalModes());
                    if (_channelType == 1) return StringHelper.BytesToString(_execChannel.GetTerminalModes());
                }
                if (_channelType == 0) _shellChannel.SetTerminalModes(StringHelper.StringToBytes(setting.GetValue()));
                if (_channelType == 1) _execChannel.SetTerminalModes(StringHelper.StringToBytes(setting.GetValue()));
            } else if (setting.Matches("TerminalWidth")) {
                if (setting.IsGet()) {
                    if (_channelType == 0) return ((TerminalChannel)_shellChannel).GetTerminalWidth().ToString() ?? "";
                    if (_channelType == 1) return _execChannel.GetTerminalWidth().ToString() ?? "";
                }
                if (_channelType == 0) _shellChannel.SetTerminalWidth(setting.GetInt());
                if (_channelType == 1) _execChannel.SetTerminalWidth(setting.GetInt());
            } else if (setting.Matches("TerminalHeight")) {
                if (setting.IsGet()) {
                    if (_channelType == 0) return ((TerminalChannel)_shellChannel).GetTerminalHeight().ToString() ?? "";
                    if (_channelType == 1) return _execChannel.GetTerminalHeight().ToString() ?? "";
                }
                if (_channelType == 0) _shellChannel.SetTerminalHeight(setting.GetInt());
                if (_channelType == 1) _execChannel.SetTerminalHeight(setting.GetInt());
            } else if (setting.Matches("TerminalUsePixel")) {
                if (setting.IsGet()) {
                    if (_channelType == 0) return _shellChannel.GetTerminalUsePixel().ToString() ?? "";
                    if (_channelType == 1) return ((TerminalChannel)_execChannel).GetTerminalUsePixel().ToString() ?? "";
                }
                if (_channelType == 0) _shellChannel.SetTerminalUsePixel(setting.GetBool());
                if (_channelType == 1) _execChannel.SetTerminalUsePixel(setting.GetBool());
            } else if (setting.Matches("StdInFile") && !setting.IsGet()) {
                TerminalChannel channel;
                if (_channelType != 0) channel = _execChannel; else channel = _shellChannel;
                channel.SetStdInFile(setting.GetValue());
            } else {
                // Read-only flag taken from the exec template whatever the channel type; a set of
                // this name goes on to later checks.
                if (setting.Matches("CommandHasExited") && setting.IsGet()) {
                    return _execChannel.HasExited().ToString() ?? "";
                }
                // Handled on get or set alike. PopThread sits in the finally block, so it runs
                // even when CloseStdIn throws.
                if (setting.Matches("CloseStdIn")) {
                    try {
                        _execChannel.CloseStdIn();
                    } finally {
                        PopThread();
                    }
                } else if (setting.Matches("RecursiveMode")) {
                    if (setting.IsGet()) {
                        return _scpChannel.Recursive().ToString() ?? "";
                    }
                    _scpChannel.SetRecursive(setting.GetBool());
                } else if (setting.Matches("DirectoryPermissions")) {
                    if (setting.IsGet()) {
                        return _scpChannel.DirectoryPermissions();
                    }
                    _scpChannel.SetDirectoryPermissions(setting.GetValue());
                } else if (setting.Matches("IgnoreWarning")) {
                    if (setting.IsGet()) {
                        return _scpChannel.ContinueOnError().ToString() ?? "";
                    }
                    _scpChannel.SetContinueOnError(setting.GetBool());
                } else if (setting.Matches("ServerResponseWindow")) {
                    if (setting.IsGet()) {
                        return _scpChannel.WindowSize().ToString() ?? "";
                    }
                    _scpChannel.SetWindowSize(setting.GetInt());
                } else {
                    // Read-only time text from the SCP template. A set of either name continues to
                    // the later branches.
                    if (setting.Matches("LastModifiedTime") && setting.IsGet()) {
                        return _scpChannel.ModifiedTimeText();
                    }
                    if (setting.Matches("LastAccessedTime") && setting.IsGet()) {
                        return _scpChannel.AccessTimeText();
                    }
                    // Routes to SCP or SFTP by channel type. For shell and exec, a get returns
                    // empty text and a set is ignored.
                    if (setting.Matches("PreserveFileTime")) {
                        if (setting.IsGet()) {
                            if (_channelType == 2) return _scpChannel.PreserveTime().ToString() ?? "";
                            if (_channelType == 3) return _sftpChannel.IsPreserveTimestamps().ToString() ?? "";
                        }
                        if (_channelType == 2) _scpChannel.SetPreserveTime(setting.GetBool());
                        if (_channelType == 3) _sftpChannel.SetPreserveTimestamps(setting.GetBool());
                    } else if (setting.Matches("FileTimeFormat")) {
                        if (setting.IsGet()) {
                            return _sftpChannel.GetFileTimeFormat();
                        }
                        _sftpChannel.SetFileTimeFormat(setting.GetText());
                    } else if (setting.Matches("TransferMode")) {
                        if (setting.IsGet()) {
                            return _sftpChannel.GetTransferMode().ToString() ?? "";
                        }
                        _sftpChannel.SetTransferMode(setting.GetInt());
                    } else if (setting.Matches("DisableRealPath")) {
                        if (setting.IsGet()) {
                            return (!_sftpChannel.IsAutoResolvePath()).ToString() ?? "";
                        }
                        _sftpChannel.SetAutoResolvePath(!setting.GetBool());
                    } else if (setting.Matches("MaxFileData")) {
                        if (setting.IsGet()) {
                            return _sftpChannel.GetBufferSize().ToString() ?? "";
                        }
                        // The value goes straight to the channel without a range check in this
                        // method.
                        _sftpChannel.SetBufferSize(setting.GetInt());
                    } else if (setting.Matches("ProtocolVersion")) {
                        if (setting.IsGet()) {
                            return _sftpChannel.GetRequestedVersion().ToString() ?? "";
                        }
                        _sftpChannel.SetRequestedVersion(setting.GetInt());
                    } else if (setting.Matches("IgnoreFileMaskCasing")) {
                        if (setting.IsGet()) {
                            return _sftpChannel.IsIgnoreFileMaskCase().ToString() ?? "";
                        }
                        _sftpChannel.SetIgnoreFileMaskCase(setting.GetBool());
                    } else if (setting.Matches("TransferredDataLimit")) {
                        if (setting.IsGet()) {
                            return _sftpChannel.GetByteLimit().ToString() ?? "";
                        }
                        _sftpChannel.SetByteLimit(setting.GetLong());
                    } else if (setting.Matches("ResetRemotePath")) {
                        if (setting.IsGet()) {
                            return _sftpChannel.GetCurrentDirectory();
                        }
                        _sftpChannel.SetCurrentDirectory(setting.GetValue());
                    } else if (setting.Matches("LocalEOL")) {
                        if (setting.IsGet()) {
                            return _sftpChannel.GetLocalEol() ?? "";
                        }
                        _sftpChannel.SetLocalEol(setting.GetText());
                    } else if (setting.Matches("ServerEOL")) {
                        if (setting.IsGet()) {
                            return _sftpChannel.GetNewline() ?? "";
                        }
                        _sftpChannel.SetNewline(setting.GetText());
                    } else if (setting.Matches("RealTimeUpload")) {
                        if (setting.IsGet()) {
                            return _sftpChannel.IsRealTimeUpload().ToString() ?? "";
                        }
                        _sftpChannel.SetRealTimeUpload(setting.GetBool());
                    } else if (setting.Matches("RealTimeUploadAgeLimit")) {
                        if (setting.IsGet()) {
                            return _sftpChannel.GetRealTimeUploadAgeLimit().ToString() ?? "";
                        }
                        _sftpChannel.SetRealTimeUploadAgeLimit(setting.GetInt());
                    } else if (setting.Matches("IgnoreEntries")) {
                        if (setting.IsGet()) {
                            return StringHelper.Join(_ignoredEntries, ",");
                        }
                        _ignoredEntries = StringHelper.SplitList(setting.GetValue(), ",", true, false);
                    } else {
                        // Read-only. Unlike ProtocolVersion, it reads GetSftpVersion rather than
                        // the requested version.
                        if (setting.Matches("NegotiatedProtocolVersion") && setting.IsGet()) {
                            return _sftpChannel.GetSftpVersion().ToString() ?? "";
                        }
                        if (setting.Matches("AllowBackslashInName")) {
                            if (setting.IsGet()) {
                                return _sftpChannel.IsWindowsPaths().ToString() ?? "";
                            }
                            _sftpChannel.SetWindowsPaths(setting.GetBool());
                        } else {
                            // Set-only. Unlike other sets, it returns the channel's result text
                            // instead of an empty string.
                            if (setting.Matches("ReadLink") && !setting.IsGet()) {
                                return _sftpChannel.ReadSymbolicLink(setting.GetValue(), false);
                            }
                            if (setting.Matches("MaxOutstandingPackets")) {
                                if (setting.IsGet()) {
                                    return _sftpChannel.GetMaxPendingRequests().ToString() ?? "";
                                }
                                _sftpChannel.SetMaxPendingRequests(setting.GetInt());
                            } else if (setting.Matches("FileMaskDelimiter")) {
                                if (setting.IsGet()) {
                                    return _sftpChannel.GetFileMaskDelimiter();
                                }
                                _sftpChannel.SetFileMaskDelimiter(setting.GetText());
                            } else if (setting.Matches("GetSymLinkAttrs")) {
                                if (setting.IsGet()) {
                                    return _sftpChannel.IsResolveLinks().ToString() ?? "";
                                }
                                if (!(_sftpChannel.IsResolveLinks() == setting.GetBool())) {
                                    _sftpChannel.SetResolveLinks(setting.GetBool());
                                    _sftpChannel.ClearCachedAttributes();
                                }
                            } else {
                                // The Attr* values are read-only and describe the SFTP channel's
                                // current entry. With no entry, text fields give "" and numeric
                                // ones give "-1".
                                if (setting.Matches("AttrAccessTime") && setting.IsGet()) {
                                    return _sftpChannel.GetCurrentEntry() == null ? "" : FileHelpers.FormatTimestamp(_sftpChannel.GetCurrentEntry().Size, _sftpChannel.GetFileTimeFormat(), "MM/dd/yyyy HH:mm:ss");
                                }
                                if (setting.Matches("AttrCreationTime") && setting.IsGet()) {
                                    return _sftpChannel.GetCurrentEntry() == null ? "" : FileHelpers.FormatTimestamp(_sftpChannel.GetCurrentEntry().CreateTime, _sftpChannel.GetFileTimeFormat(), "MM/dd/yyyy HH:mm:ss");
                                }
                                if (setting.Matches("AttrFileType") && setting.IsGet()) {
                                    string fileType;
                                    if (_sftpChannel.GetCurrentEntry() != null) fileType = _sftpChannel.GetCurrentEntry().Version.ToString() ?? ""; else fileType = "-1";
                                    return fileType;
                                }
                                if (setting.Matches("AttrGroupId") && setting.IsGet()) {
                                    return _sftpChannel.GetCurrentEntry() == null ? "" : _sftpChannel.GetCurrentEntry().Group;
                                }
                                if (setting.Matches("AttrLinkCount") && setting.IsGet()) {
                                    string linkCount;
                                    if (_sftpChannel.GetCurrentEntry() != null) linkCount = _sftpChannel.GetCurrentEntry().AclFlag.ToString() ?? ""; else linkCount = "-1";
                                    return linkCount;
                                }
                                if (setting.Matches("AttrOwnerId") && setting.IsGet()) {
                                    return _sftpChannel.GetCurrentEntry() == null ? "" : _sftpChannel.GetCurrentEntry().Owner;
                                }
                                if (setting.Matches("AttrPermission") && setting.IsGet()) {
                                    string permission;
                                    if (_sftpChannel.GetCurrentEntry() != null) permission = _sftpChannel.GetCurrentEntry().Permissions.ToString() ?? ""; else permission = "-1";
                                    return permission;
                                }
                                // A get returns the stored command; a set replaces it.
                                if (setting.Matches("SftpServerExec")) {
                                    if (setting.IsGet()) return _sftpChannel.GetSftpCommand();
                                    _sftpChannel.SetSftpCommand(setting.GetText());
                                } else if (setting.Matches("Append") && setting.IsGet()) {
                                    AppendFile();
                                } else if (setting.Matches("CreateFile") && !setting.IsGet()) {
                                    CreateRemoteFile(setting.GetValue());
                                } else if (setting.Matches("DeleteFile") && !setting.IsGet()) {
                                    DeleteRemoteFile(setting.GetValue());
                                } else if (setting.Matches("Download") && setting.IsGet()) {
                                    DownloadFile();
                                } else if (setting.Matches("Execute") && !setting.IsGet()) {
                                    this.ExecuteCommand(setting.GetValue());
                                } else if (setting.Matches("ListDirectory") && setting.IsGet()) {
                                    ListDirectory();
                                } else if (setting.Matches("MakeDirectory") && !setting.IsGet()) {
                                    MakeRemoteDirectory(setting.GetValue());
                                } else if (setting.Matches("RemoveDirectory") && !setting.IsGet()) {
                                    this.RemoveRemoteDirectory(setting.GetValue());
                                } else if (setting.Matches("RenameFile") && !setting.IsGet()) {
                                    this.RenameRemoteFile(setting.GetValue());
                                } else if (setting.Matches("UpdateFileAttributes") && setting.IsGet()) {
                                    UpdateFileAttributes();
                                } else if (setting.Matches("Upload") && setting.IsGet()) {
                                    UploadFile();
                                } else {
                                    // Any name not matched above, and any get or set a branch
                                    // above does not accept, is passed to the base session.
                                    return base.GetOrSetConfig(setting);
                                }
                            }
                        }
                    }
                }
            }
            // Reached after every set and after gets whose branch did not return, so sets always
            // answer with an empty string.
            return "";
        }
        /// <summary>
        /// For SFTP pairs, the plain method uses the even code and its *Result twin uses the odd
        /// code. RunOperation turns the odd code into a true flag for the channel call, and the
        /// twin returns the id it produced.
        /// </summary>
        public string AppendFileResult() {
            this.RequireChannelType(3);
            // Append uses upload codes 30 and 31, which pass false as the first flag to UploadFile
            // where Upload passes true.
            return this.RunOperation(31, (object)null);
        }
        public void AppendFile() {
            this.RequireChannelType(3);
            this.RunOperation(30, (object)null);
        }
        /// <summary>
        /// An empty name throws 1107 before anything is sent. Otherwise operation 10 makes it the
        /// channel's remote file and opens a write handle.
        /// </summary>
        public void CreateRemoteFile(string remoteFile) {
            this.RequireChannelType(3);
            if (remoteFile.Length == 0) {
                string message = "You must set RemoteFile before attempting a download or upload.";
                throw new EngineException(1107, message);
            }
            this.RunOperation(10, (object)remoteFile);
        }
        /// <summary>
        /// Same check as CreateRemoteFile, then operation 11, whose id is returned.
        /// </summary>
        public string CreateRemoteFileResult(string remoteFile) {
            this.RequireChannelType(3);
            if (remoteFile.Length == 0) {
                string message = "You must set RemoteFile before attempting a download or upload.";
                throw new EngineException(1107, message);
            }
            return this.RunOperation(11, (object)remoteFile);
        }
        /// <summary>
        /// No name check here, unlike CreateRemoteFile. The name becomes the SFTP channel's remote
        /// file before the delete runs.
        /// </summary>
        public void DeleteRemoteFile(string remoteFile) {
            this.RequireChannelType(3);
            this.RunOperation(12, (object)remoteFile);
        }
        public string DeleteRemoteFileResult(string remoteFile) {
            this.RequireChannelType(3);
            return this.RunOperation(13, (object)remoteFile);
        }
        /// <summary>
        /// SCP checks report through OnError and return without running, while the SFTP check
        /// throws 1107. SCP needs a local path or source stream, and a remote file or directory.
        /// </summary>
        public void DownloadFile() {
            RequireChannelType(2, 3);
            if (_channelType == 2) {
                if (_scpChannel.SourceFile() == null && StringHelper.IsNullOrEmpty(_scpChannel.LocalPath())) {
                    OnError(1101, "You must set LocalFile or DownloadStream before attempting to download.");
                } else if (StringHelper.IsNullOrEmpty(_scpChannel.RemoteFileName()) && StringHelper.IsNullOrEmpty(_scpChannel.RemoteDirectory())) {
                    OnError(1101, "You must set RemoteFile or RemotePath before attempting a download or upload.");
                } else this.RunOperation(5, (object)null);
            } else if (_channelType == 3) {
                if (StringHelper.IsNullOrEmpty(_sftpChannel.GetRemoteFile())) {
                    string message = "You must set RemoteFile before attempting a download or upload.";
                    throw new EngineException(1107, message);
                }
                this.RunOperation(26, (object)null);
            }
        }
        /// <summary>
        /// Same checks as DownloadFile. After an SCP error it returns an empty string instead of an
        /// id.
        /// </summary>
        public string DownloadFileResult() {
            RequireChannelType(2, 3);
            if (_channelType == 2) {
                if (_scpChannel.SourceFile() == null && StringHelper.IsNullOrEmpty(_scpChannel.LocalPath())) {
                    OnError(1101, "You must set LocalFile or DownloadStream before attempting to download.");
                    return "";
                } else if (StringHelper.IsNullOrEmpty(_scpChannel.RemoteFileName()) && StringHelper.IsNullOrEmpty(_scpChannel.RemoteDirectory())) {
                    OnError(1101, "You must set RemoteFile or RemotePath before attempting a download or upload.");
                    return "";
                } else return this.RunOperation(6, (object)null);
            } else if (_channelType == 3) {
                if (StringHelper.IsNullOrEmpty(_sftpChannel.GetRemoteFile())) {
                    string message = "You must set RemoteFile before attempting a download or upload.";
                    throw new EngineException(1107, message);
                }
                return this.RunOperation(27, (object)null);
            } else return "";
        }
        /// <summary>
        /// The empty-directory check applies only once the SFTP channel is open. When it is closed,
        /// RunOperation opens it and the listing proceeds.
        /// </summary>
        public void ListDirectory() {
            this.RequireChannelType(3);
            if (((ChannelCore)_sftpChannel).IsOpen() && _sftpChannel.GetCurrentDirectory().Length == 0) {
                throw new EngineException(1106, "You must set RemotePath before attempting to list the directory.");
            }
            this.RunOperation(24, (object)null);
        }
        public string ListDirectoryResult() {
            this.RequireChannelType(3);
            if (((ChannelCore)_sftpChannel).IsOpen() && _sftpChannel.GetCurrentDirectory().Length == 0) {
                throw new EngineException(1106, "You must set RemotePath before attempting to list the directory.");
            }
            return this.RunOperation(25, (object)null);
        }
        /// <summary>
        /// The path goes to the channel unchecked.
        /// </summary>
        public void MakeRemoteDirectory(string path) {
            this.RequireChannelType(3);
            this.RunOperation(20, (object)path);
        }
        public string MakeRemoteDirectoryResult(string path) {
            this.RequireChannelType(3);
            return this.RunOperation(21, (object)path);
        }
        /// <summary>
        /// The path goes to the channel unchecked, as in MakeRemoteDirectory.
        /// </summary>
        public void RemoveRemoteDirectory(string path) {
            this.RequireChannelType(3);
            this.RunOperation(22, (object)path);
        }
        public string RemoveRemoteDirectoryResult(string path) {
            this.RequireChannelType(3);
            return this.RunOperation(23, (object)path);
        }
        /// <summary>
        /// Only the new name is passed here; the old name is not an argument.
        /// </summary>
        public void RenameRemoteFile(string newName) {
            this.RequireChannelType(3);
            this.RunOperation(14, (object)newName);
        }
        public string RenameRemoteFileResult(string newName) {
            this.RequireChannelType(3);
            return this.RunOperation(15, (object)newName);
        }
        /// <summary>
        /// Stored on the SCP or SFTP template by channel type; shell and exec types drop it.
        /// </summary>
        public void SetDownloadStream(TransferStream stream) {
            if (_channelType == 2) {
                _scpChannel.SetSourceFile(stream);
            } else if (_channelType == 3) {
                _sftpChannel.SetDownloadStream(stream);
            }
        }
        /// <summary>
        /// Needs attributes from SetFileAttributes or a fetch; null throws 1100 before anything is
        /// sent.
        /// </summary>
        public void UpdateFileAttributes() {
            this.RequireChannelType(3);
            if (_fileAttributes == null) {
                string message = "FileAttributes must be set to a valid value before attempting to update remote file properties.";
                throw new EngineException(1100, message);
            }
            this.RunOperation(18, (object)null);
        }
        public string UpdateFileAttributesResult() {
            this.RequireChannelType(3);
            if (_fileAttributes == null) {
                string message = "FileAttributes must be set to a valid value before attempting to update remote file properties.";
                throw new EngineException(1100, message);
            }
            return this.RunOperation(19, (object)null);
        }
        /// <summary>
        /// SCP needs a remote file or directory, and an input stream or local path; failures go to
        /// OnError. SFTP throws 1107 when no remote file is set.
        /// </summary>
        public void UploadFile() {
            RequireChannelType(2, 3);
            if (_channelType == 2) {
                if (StringHelper.IsNullOrEmpty(_scpChannel.RemoteFileName()) && StringHelper.IsNullOrEmpty(_scpChannel.RemoteDirectory())) {
                    OnError(1101, "You must set RemoteFile or RemotePath before attempting a download or upload.");
                } else if (_scpChannel.InputStream() == null && StringHelper.IsNullOrEmpty(_scpChannel.LocalPath())) {
                    OnError(1101, "You must set LocalFile or DownloadStream before attempting to download.");
                } else this.RunOperation(7, (object)null);
            } else if (_channelType == 3) {
                if (StringHelper.IsNullOrEmpty(_sftpChannel.GetRemoteFile())) {
                    string message = "You must set RemoteFile before attempting a download or upload.";
                    throw new EngineException(1107, message);
                }
                this.RunOperation(28, (object)null);
            }
        }
        public string UploadFileResult() {
            RequireChannelType(2, 3);
            if (_channelType == 2) {
                if (StringHelper.IsNullOrEmpty(_scpChannel.RemoteFileName()) && StringHelper.IsNullOrEmpty(_scpChannel.RemoteDirectory())) {
                    OnError(1101, "You must set RemoteFile or RemotePath before attempting a download or upload.");
                    return "";
                } else if (_scpChannel.InputStream() == null && StringHelper.IsNullOrEmpty(_scpChannel.LocalPath())) {
                    OnError(1101, "You must set LocalFile or DownloadStream before attempting to download.");
                    return "";
                } else return this.RunOperation(8, (object)null);
            } else if (_channelType == 3) {
                if (StringHelper.IsNullOrEmpty(_sftpChannel.GetRemoteFile())) {
                    string message = "You must set RemoteFile before attempting a download or upload.";
                    throw new EngineException(1107, message);
                }
                return this.RunOperation(29, (object)null);
            } else return "";
        }
        /// <summary>
        /// Mirrors SetDownloadStream for the upload side.
        /// </summary>
        public void SetUploadStream(TransferStream stream) {
            if (_channelType == 2) {
                _scpChannel.SetInputStream(stream);
            } else if (_channelType == 3) {
                _sftpChannel.SetUploadStream(stream);
            }
        }
        /// <summary>
        /// A null or empty command is ignored silently. Shell uses operation 1 and exec uses 3;
        /// both run on the template channel and produce no tracked id.
        /// </summary>
        public void ExecuteCommand(string command) {
            RequireChannelType(0, 1);
            if (StringHelper.IsNullOrEmpty(command)) return;
            if (_channelType == 0) {
                this.RunOperation(1, (object)command);
            }
            if (_channelType == 1) {
                this.RunOperation(3, (object)command);
            }
        }
        /// <summary>
        /// Runs an async copy of the shell template (code 2) or exec template (code 4) and returns
        /// its id.
        /// </summary>
        public string ExecuteCommandResult(string command) {
            RequireChannelType(0, 1);
            if (StringHelper.IsNullOrEmpty(command)) return ""; else if (_channelType == 0) {
                return this.RunOperation(2, (object)command);
            } else if (_channelType == 1) {
                string operationId = this.RunOperation(4, (object)command);
                // Once the async copy has started, stdin file and data are cleared on the exec
                // template, so a later command on it starts with neither set.
                _execChannel.SetStdInFile("");
                _execChannel.SetStdInData((byte[])null);
                return operationId;
            } else return "";
        }
        /// <summary>
        /// Central dispatcher. Under SyncRoot it marks the session connected when needed, opens the
        /// SFTP channel for codes 9 to 31, runs the work for the code, and records any id/owner
        /// pair in the pending table. It returns that id, or empty text when the work gave none.
        /// </summary>
        private string RunOperation(int operation, object argument) {
            ShellChannel2 shell = null;
            ExecChannel2 exec = null;
            ScpCommand scp = null;
            SftpSession4 sftp = null;
            string operationId = "";
            ChannelCore owner = null;
            lock (SyncRoot) {
                // Code 9 (directory change) never marks the session connected; every other code
                // does when it is not already.
                if (operation != 9 && !IsConnected()) SetConnected(true);
                // Codes 9 to 31 are the SFTP operations. Their channel is opened on first use,
                // provided the session is connected.
                if (operation >= 9 && operation <= 31 && !((ChannelCore)_sftpChannel).IsOpen() && IsConnected()) _sftpChannel.OnChannelOpened(this);
                switch (operation) {
                // Codes 1 and 3 run the command on the template and leave owner null, so nothing
                // enters the pending table.
                case 1:
                    shell = _shellChannel;
                    shell.SetCommand((string)argument);
                    if (!((ChannelCore)shell).IsOpen()) shell.OnChannelOpened(this);
                    shell.Execute();
                    break;
                // Async variant: a new channel with its own id is copied from the template,
                // flagged async and opened. The id returned by Execute becomes the tracked
                // operation id.
                case 2:
                    shell = (ShellChannel2)(object)this.CreateChannel(0);
                    shell.CopyFrom(_shellChannel);
                    shell.SetCommand((string)argument);
                    shell.SetAsync(true);
                    if (!((ChannelCore)shell).IsOpen()) shell.OnChannelOpened(this);
                    operationId = shell.Execute();
                    owner = shell;
                    break;
                case 3:
                    exec = _execChannel;
                    exec.SetCommand((string)argument);
                    if (!exec.IsOpen()) exec.OnChannelOpened(this);
                    exec.Execute();
                    break;
                case 4:
                    exec = (ExecChannel2)(object)this.CreateChannel(1);
                    exec.CopyFrom(_execChannel);
                    exec.SetCommand((string)argument);
                    exec.SetAsync(true);
                    if (!exec.IsOpen()) exec.OnChannelOpened(this);
                    operationId = exec.Execute();
                    owner = exec;
                    break;
                // SCP codes: BuildCommandLine gets true for download and false for upload, and the
                // channel is started through ReportCommand when not open.
                case 5:
                    scp = _scpChannel;
                    scp.BuildCommandLine(true);
                    if (!scp.IsOpen()) scp.ReportCommand(this);
                    scp.Download();
                    break;
                case 6:
                    scp = (ScpCommand)(object)this.CreateChannel(2);
                    scp.CopyFrom(_scpChannel);
                    scp.BuildCommandLine(true);
                    scp.SetAsync(true);
                    if (!scp.IsOpen()) scp.ReportCommand(this);
                    operationId = scp.Download();
                    owner = scp;
                    break;
                case 7:
                    scp = _scpChannel;
                    scp.BuildCommandLine(false);
                    if (!scp.IsOpen()) scp.ReportCommand(this);
                    scp.Upload();
                    break;
                case 8:
                    scp = (ScpCommand)(object)this.CreateChannel(2);
                    scp.CopyFrom(_scpChannel);
                    scp.BuildCommandLine(false);
                    scp.SetAsync(true);
                    if (!scp.IsOpen()) scp.ReportCommand(this);
                    operationId = scp.Upload();
                    owner = scp;
                    break;
                // Clearing cached entries keeps a later listing from mixing names from the
                // previous directory.
                case 9:
                    sftp = _sftpChannel;
                    sftp.ChangeDirectory((string)argument);
                    _directoryEntries.Clear();
                    break;
                // Paired codes share a case, and the comparison with the odd code becomes the
                // boolean: 11 passes true, 10 passes false.
                case 10:
                case 11:
                    sftp = _sftpChannel;
                    sftp.SetRemoteFile((string)argument);
                    operationId = sftp.OpenWriteHandle(operation == 11);
                    owner = sftp;
                    break;
                case 12:
                case 13:
                    sftp = _sftpChannel;
                    sftp.SetRemoteFile((string)argument);
                    operationId = sftp.DeleteRemoteFile(operation == 13);
                    owner = sftp;
                    break;
                case 14:
                case 15:
                    sftp = _sftpChannel;
                    operationId = sftp.RenameRemoteFile((string)argument, operation == 15);
                    owner = sftp;
                    break;
                // Codes 16 and 17 store their results in fields and return no id, so they are
                // never tracked.
                case 16:
                    sftp = _sftpChannel;
                    _fileExists = sftp.CheckFileExists(false);
                    break;
                case 17:
                    sftp = _sftpChannel;
                    _fileAttributes = sftp.GetCachedAttributes(false);
                    break;
                case 18:
                case 19:
                    sftp = _sftpChannel;
                    operationId = sftp.SetRemoteAttributes(_fileAttributes, operation == 19);
                    owner = sftp;
                    break;
                case 20:
                case 21:
                    sftp = _sftpChannel;
                    operationId = sftp.CreateDirectory((string)argument, operation == 21);
                    owner = sftp;
                    break;
                case 22:
                case 23:
                    sftp = _sftpChannel;
                    operationId = sftp.RemoveDirectory((string)argument, operation == 23);
                    owner = sftp;
                    break;
                case 24:
                case 25:
                    sftp = _sftpChannel;
                    _directoryEntries.Clear();
                    operationId = sftp.ReadDirectoryEntries(operation == 25);
                    owner = sftp;
                    break;
                case 26:
                case 27:
                    sftp = _sftpChannel;
                    operationId = sftp.DownloadFile(operation == 27);
                    owner = sftp;
                    break;
                // Codes 28 to 31 share UploadFile. The first flag is true for 28 and 29 and false
                // for the append codes 30 and 31; the second is true for 29 and 31. Code 31, for
                // example, passes (false, true).
                case 28:
                case 29:
                case 30:
                case 31:
                    sftp = _sftpChannel;
                    operationId = sftp.UploadFile(operation == 28 || operation == 29, operation == 31 || operation == 29);
                    owner = sftp;
                    break;
                }
                // Only work that produced both an owner and a non-empty id is tracked; the
                // matching completion callback later removes it.
                if (owner != null && !StringHelper.IsNullOrEmpty(operationId)) {
                    CommandEntry entry = new CommandEntry(operationId, owner);
                    ThreadHelper.Put(_pendingOperations, operationId, entry);
                }
            }
            return operationId;
        }
        /// <summary>
        /// Unknown ids are ignored. SFTP operations are cancelled by id through the single SFTP
        /// channel; other owners are failed with code 1040 and the message below.
        /// </summary>
        public void CancelOperation(string operationId) {
            CommandEntry entry = (CommandEntry)ThreadHelper.Get(_pendingOperations, operationId);
            if (entry != null) {
                if ((object)entry.Owner is SftpSession4) {
                    _sftpChannel.CancelRequest(operationId);
                } else {
                    entry.Owner.Fail(1040, "Operation has been canceled.");
                }
            }
        }
        /// <summary>
        /// Used only in error text. The mapping gives the meaning of the channel type numbers.
        /// </summary>
        private string GetChannelTypeName(int channelType) {
            switch (channelType) {
            case 1:
                return "SExec";
            case 0:
                return "SShell";
            case 2:
                return "SCP";
            case 3:
                return "Sftp";
            default:
                return "Unknown";
            }
        }
        /// <summary>
        /// Single-type form; -1 as the alternative matches none of the four channel types.
        /// </summary>
        private void RequireChannelType(int channelType) {
            RequireChannelType(channelType, -1);
        }
        /// <summary>
        /// Returns when either type matches, otherwise throws 1039. For example,
        /// RequireChannelType(2, 3) with type 0 reports that "'SCP' or 'Sftp'" is required.
        /// </summary>
        private void RequireChannelType(int channelType, int alternativeType) {
            if (channelType == _channelType || alternativeType == _channelType) return;
            string message = "This operation cannot be completed with the selected ChannelType. A channel of type '";
            message += this.GetChannelTypeName(channelType);
            if (!(alternativeType == -1)) {
                message += "' or '";
                message += this.GetChannelTypeName(alternativeType);
            }
            message += "' is required but does not exist. Set ChannelType and try again.";
            throw new EngineException(1039, message);
        }
        /// <summary>
        /// Logs packets only above level 1. Above level 2 the formatter is asked for more detail,
        /// and the file-data flag comes from the transport settings.
        /// </summary>
        public void LogPacket(ByteReader packet, bool outgoing) {
            if (GetLogLevel() > 1) {
                OnLog(GetLogLevel(), SftpSession5.FormatPacketLog(packet, outgoing, (GetLogLevel() > 2), ((SshTransportBase)this).GetLogSftpFileData()), "Info");
            }
        }
        /// <summary>
        /// After the base session starts, the four templates are entered again in the channel
        /// table, this time keyed by GetChannelArgs.
        /// </summary>
        protected internal override void StartSession() {
            base.StartSession();
            ThreadHelper.Put(base._channels, _shellChannel.GetChannelArgs(), _shellChannel);
            ThreadHelper.Put(base._channels, _execChannel.GetChannelArgs(), _execChannel);
            ThreadHelper.Put(base._channels, _scpChannel.GetChannelArgs(), _scpChannel);
            ThreadHelper.Put(base._channels, _sftpChannel.GetChannelArgs(), _sftpChannel);
        }
        /// <summary>
        /// For SCP and SFTP, a close request latches a flag under the lock and wakes waiting
        /// threads, then waits; repeated calls return at once. SFTP also returns at once when not
        /// connected. Other types only wait for completion.
        /// </summary>
        public override void CloseSession() {
            if (_channelType == 2) {
                lock (SyncRoot) {
                    if (_scpCloseRequested) return;
                    _scpCloseRequested = true;
                    ThreadHelper.PulseAll(SyncRoot);
                }
                ((RecordingSession)this).WaitUntilDeadline();
            } else if (_channelType == 3) {
                if (!IsConnected()) return;
                lock (SyncRoot) {
                    if (_sftpCloseRequested) return;
                    _sftpCloseRequested = true;
                    ThreadHelper.PulseAll(SyncRoot);
                }
                base.WaitForCompletion();
            } else {
                WaitForCompletion();
            }
        }
        /// <summary>
        /// Runs one event poll, then walks every registered channel. A poll error is passed to each
        /// channel through Fail instead of being rethrown, and each kind of channel gets its
        /// pending events dispatched under its own condition.
        /// </summary>
        public override void PollEvents() {
            EngineException error = null;
            System.Collections.Hashtable channels;
            CertificateList closedKeys;
            System.Collections.IEnumerator keys;
            try {
                PollEvents(0);
            } catch (EngineException ex) {
                error = ex;
            }
            channels = GetChannels();
            closedKeys = new CertificateList();
            keys = ThreadHelper.GetKeys(base._channels);
            while (keys.MoveNext()) {
                string key = (string)keys.Current;
                ChannelCore channel = (ChannelCore)ThreadHelper.Get(channels, key);
                // Every channel receives the same error code and text.
                if (error != null) channel.Fail(error.GetCode(), error.GetMessageText());
                if ((object)channel is ExecChannel2) {
                    // Exec channels dispatch only when active and their status is nonzero.
                    if (channel != null && channel.IsActive() && channel.GetStatus() != 0) {
                        channel.DispatchPending();
                    }
                } else if ((object)channel is ShellChannel2) {
                    if (channel != null && channel.IsActive()) {
                        channel.DispatchPending();
                    }
                } else if ((object)channel is ScpCommand) {
                    if (channel != null && channel.IsActive()) {
                        channel.DispatchPending();
                        // An SCP channel whose close was sent and that is no longer open is marked
                        // for removal.
                        if (channel.IsCloseSent() && !channel.IsOpen()) closedKeys.Add((object)channel.GetChannelArgs());
                    }
                } else if ((object)channel is SftpSession4) {
                    // SFTP channels keep dispatching until a close has been sent, whether or not
                    // they are active.
                    if (channel != null && !channel.IsCloseSent()) {
                        channel.DispatchPending();
                    }
                }
            }
            // Removal waits until enumeration ends, because changing a Hashtable while enumerating
            // its keys makes the enumerator throw.
            for (int i = closedKeys.Count - 1; !(i < 0); i--) {
                base._channels.Remove(closedKeys[i]);
            }
        }
        /// <summary>
        /// Cancels every pending operation, then keeps polling until the completion callbacks have
        /// emptied the table. This blocks until each one reports completion, after which the base
        /// class closes.
        /// </summary>
        public override void CloseOperations(bool disposing) {
            if (ThreadHelper.GetCount((System.Collections.IDictionary)_pendingOperations) > 0) {
                System.Collections.IEnumerator operationIds = ThreadHelper.GetKeys(_pendingOperations);
                while (operationIds.MoveNext()) {
                    string operationId = (string)operationIds.Current;
                    this.CancelOperation(operationId);
                }
                while (ThreadHelper.GetCount((System.Collections.IDictionary)_pendingOperations) > 0) PollEvents();
            }
            base.CloseOperations(disposing);
        }
        /// <summary>
        /// After any SCP re-registration, every closed channel is told through OnClosed.
        /// </summary>
        protected internal override void OnChannelClosed(SshChannel3 channel) {
            // An SCP channel is put back into the channel table on close. This lets
            // PollEvents still find it and drop it once EOF is sent.
            if ((object)channel is ScpCommand) ThreadHelper.Put(GetChannels(), channel.GetChannelArgs(), channel);
            ((ChannelCore)(object)channel).OnClosed();
        }
        /// <summary>
        /// Hands the packet to the channel's ReceiveData.
        /// </summary>
        protected internal override void OnChannelOpened(SshChannel3 channel, ByteReader packet) {
            ((ChannelCore)(object)channel).ReceiveData(packet);
        }
        /// <summary>
        /// Extended-data packets go to ReceiveExtendedData on the same channel.
        /// </summary>
        protected internal override void OnChannelExtendedData(SshChannel3 channel, ByteReader packet) {
            ((ChannelCore)(object)channel).ReceiveExtendedData(packet);
        }
        /// <summary>
        /// The handled array is passed through unchanged for the channel to fill in.
        /// </summary>
        protected internal override void OnChannelRequest(SshChannel3 channel, string requestType, ByteReader packet, bool[] handled) {
            ((ChannelCore)(object)channel).HandleRequest(requestType, packet, handled);
        }
        /// <summary>
        /// Picks a free id by scanning upward from the session's next-id counter, wrapping at
        /// GetMaxChannelCount. With next id 5, ids 5 and 6 in use and a maximum of 10, id 7 is
        /// chosen. Scanning all the way back to the start throws 1020.
        /// </summary>
        private ChannelCore CreateChannel(int channelType) {
            int channelId = base._nextChannelId;
            while (ThreadHelper.Get(base._channels, channelId.ToString() ?? "") != null) {
                channelId = (channelId + 1) % GetMaxChannelCount();
                if (channelId == base._nextChannelId) {
                    throw new EngineException(1020, "No channels available.");
                }
            }
            // The counter is set to the id just taken, not past it, so the next call finds that id
            // in use and moves on.
            base._nextChannelId = channelId;
            this.LogInfo("Attempting to open \"session\" channel [" + channelId.ToString() + "].");
            ChannelCore channel = null;
            switch (channelType) {
            case 0:
                channel = new ShellChannel2(channelId.ToString() ?? "");
                break;
            case 1:
                channel = new ExecChannel2(channelId.ToString() ?? "");
                break;
            case 2:
                channel = new ScpCommand(channelId.ToString() ?? "");
                break;
            case 3:
                channel = new SftpSession4(channelId.ToString() ?? "");
                break;
            }
            // Window and packet limits come from the session maximums, and the channel is
            // registered under its id text.
            channel.SetWindow(channelId, GetMaxWindowSize(), GetMaxPacketSize());
            ThreadHelper.Put(base._channels, channelId.ToString() ?? "", channel);
            return channel;
        }
        /// <summary>
        /// This and the other forwarding methods below do nothing when there is no sink.
        /// </summary>
        public override void OnConnected(int statusCode, string description) {
            if (_events != null) {
                _events.FireConnected(statusCode, description);
            }
        }
        /// <summary>
        /// The extra argument is not forwarded to the handler.
        /// </summary>
        public override void OnConnectionStatus(string connectionEvent, int statusCode, string description, string extra) {
            if (_events != null) {
                _events.FireConnectionStatus(connectionEvent, statusCode, description);
            }
        }
        /// <summary>
        /// On an SFTP disconnect, transfer state and channel state are reset before the event is
        /// raised, so handlers see a cleared channel.
        /// </summary>
        public override void OnDisconnected(int statusCode, string description) {
            if (_channelType == 3) {
                _sftpChannel.ResetTransferState();
                ((ChannelCore)_sftpChannel).ResetState();
            }
            if (_events != null) {
                _events.FireDisconnected(statusCode, description);
            }
        }
        /// <summary>
        /// Session-level errors carry no operation id or file names.
        /// </summary>
        public override void OnError(int errorCode, string description) {
            if (_events != null) {
                _events.FireError("", errorCode, description, "", "");
            }
        }
        public void OnError(string operationId, int errorCode, string description) {
            if (_events != null) {
                _events.FireError(operationId, errorCode, description, "", "");
            }
        }
        /// <summary>
        /// Unlike the OnError overloads, this passes the local and remote file names through.
        /// </summary>
        public void ForwardError(string operationId, int errorCode, string description, string localFile, string remoteFile) {
            if (_events != null) {
                _events.FireError(operationId, errorCode, description, localFile, remoteFile);
            }
        }
        /// <summary>
        /// The channel argument is not forwarded; only the id and the bytes reach the handler.
        /// </summary>
        public void OnStderrData(string operationId, SshChannel3 channel, byte[] data) {
            if (_events != null) {
                _events.FireStderr(operationId, data);
            }
        }
        public void OnStdoutData(string operationId, SshChannel3 channel, byte[] data) {
            if (_events != null) {
                _events.FireStdout(operationId, data);
            }
        }
        /// <summary>
        /// Skips entries whose format equals one of the ignore values after those values are
        /// lowercased with the invariant culture. Skipped entries are neither stored nor reported.
        /// </summary>
        public void ForwardDirEntry(string operationId, KeyEntryInfo entry) {
            for (int i = 0; i < _ignoredEntries.Length; i++) {
                if (entry.GetFormat().Equals(_ignoredEntries[i].ToLower(System.Globalization.CultureInfo.InvariantCulture))) {
                    return;
                }
            }
            _directoryEntries.Add((object)entry);
            if (_events != null) {
                _events.FireDirList(operationId, entry.GetName(), entry.GetFormat(), entry.GetIsHidden(), entry.GetLength(), entry.GetDescription(), entry.GetIsReadOnly());
            }
        }
        public void ForwardEndTransfer(string operationId, int direction, string localFile, string remoteFile, string extra) {
            if (_events != null) {
                _events.FireEndTransfer(operationId, direction, localFile, remoteFile, extra);
            }
        }
        public void ForwardStartTransfer(string operationId, int direction, string localFile, string remoteFile, string extra, string[] fileNames) {
            if (_events != null) {
                _events.FireStartTransfer(operationId, direction, localFile, remoteFile, extra, fileNames);
            }
        }
        /// <summary>
        /// A new one-element cancel array is handed to the handler. ForwardTransfer instead takes
        /// the caller's array, so the caller can read the flag back.
        /// </summary>
        public void OnTransfer(string operationId, int direction, string localFile, string remoteFile, string extra, long bytesTransferred, int percentDone, byte[] text) {
            if (_events != null) {
                bool[] cancel = new bool[1];
                _events.FireTransfer(operationId, direction, localFile, remoteFile, extra, bytesTransferred, percentDone, text, cancel);
            }
        }
        public void ForwardTransfer(string operationId, int direction, string localFile, string remoteFile, string extra, long bytesTransferred, int percentDone, byte[] text, bool[] cancel) {
            if (_events != null) {
                _events.FireTransfer(operationId, direction, localFile, remoteFile, extra, bytesTransferred, percentDone, text, cancel);
            }
        }
        /// <summary>
        /// Each completion removes its id before raising the event, which is what lets the wait
        /// loop in CloseOperations end.
        /// </summary>
        public void OnExecuteComplete(string operationId, int errorCode, string description, int exitStatus) {
            _pendingOperations.Remove((object)operationId);
            if (_events != null) {
                _events.FireExecuteComplete(operationId, errorCode, description, exitStatus);
            }
        }
        /// <summary>
        /// Same order as OnExecuteComplete: removal first, then the event with file names.
        /// </summary>
        public void OnDownloadComplete(string operationId, int errorCode, string description, string localFile, string remoteFile, string extra) {
            _pendingOperations.Remove((object)operationId);
            if (_events != null) {
                _events.FireDownloadComplete(operationId, errorCode, description, localFile, remoteFile, extra);
            }
        }
        public void OnUploadComplete(string operationId, int errorCode, string description, string localFile, string remoteFile, string extra) {
            _pendingOperations.Remove((object)operationId);
            if (_events != null) {
                _events.FireUploadComplete(operationId, errorCode, description, localFile, remoteFile, extra);
            }
        }
        /// <summary>
        /// Append completions come from codes 30 and 31 and are removed the same way.
        /// </summary>
        public void OnAppendComplete(string operationId, int errorCode, string description, string localFile, string remoteFile, string extra) {
            _pendingOperations.Remove((object)operationId);
            if (_events != null) {
                _events.FireAppendComplete(operationId, errorCode, description, localFile, remoteFile, extra);
            }
        }
        public void OnCreateFileComplete(string operationId, int errorCode, string description, string remoteFile, string extra) {
            _pendingOperations.Remove((object)operationId);
            if (_events != null) {
                _events.FireCreateFileComplete(operationId, errorCode, description, remoteFile, extra);
            }
        }
        public void OnDeleteFileComplete(string operationId, int errorCode, string description, string remoteFile, string extra) {
            _pendingOperations.Remove((object)operationId);
            if (_events != null) {
                _events.FireDeleteFileComplete(operationId, errorCode, description, remoteFile, extra);
            }
        }
        /// <summary>
        /// Listing completions carry only the path; the entries themselves arrived earlier through
        /// ForwardDirEntry.
        /// </summary>
        public void OnListDirectoryComplete(string operationId, int errorCode, string description, string remotePath) {
            _pendingOperations.Remove((object)operationId);
            if (_events != null) {
                _events.FireListDirectoryComplete(operationId, errorCode, description, remotePath);
            }
        }
        public void OnMakeDirectoryComplete(string operationId, int errorCode, string description, string remotePath) {
            _pendingOperations.Remove((object)operationId);
            if (_events != null) {
                _events.FireMakeDirectoryComplete(operationId, errorCode, description, remotePath);
            }
        }
        public void OnRemoveDirectoryComplete(string operationId, int errorCode, string description, string remotePath, string extra) {
            _pendingOperations.Remove((object)operationId);
            if (_events != null) {
                _events.FireRemoveDirectoryComplete(operationId, errorCode, description, remotePath, extra);
            }
        }
        /// <summary>
        /// Carries both the old and new name to the handler after removal.
        /// </summary>
        public void OnRenameFileComplete(string operationId, int errorCode, string description, string oldName, string newName, string extra) {
            _pendingOperations.Remove((object)operationId);
            if (_events != null) {
                _events.FireRenameFileComplete(operationId, errorCode, description, oldName, newName, extra);
            }
        }
        /// <summary>
        /// Ends an attribute update started by codes 18 or 19.
        /// </summary>
        public void OnUpdateFileAttributesComplete(string operationId, int errorCode, string description, string remoteFile, string extra) {
            _pendingOperations.Remove((object)operationId);
            if (_events != null) {
                _events.FireUpdateFileAttributesComplete(operationId, errorCode, description, remoteFile, extra);
            }
        }
    }
}
