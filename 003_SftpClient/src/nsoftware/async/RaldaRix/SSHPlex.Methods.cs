/*
 * Exposes an asynchronous, component-style surface over one shared engine object held in obj.
 * Three properties read and write engine settings synchronously. Each operation is a pair of
 * methods: the overload without a token forwards CancellationToken.None to the overload that does
 * the work. That overload runs RTKCheck, awaits a guard of its own unless the component is
 * disposed, and stores the caller's token on obj through SessionBase.SetCancellationToken. It then
 * awaits one engine call, and in finally it clears the token and releases the guard. SshException
 * failures go to CheckCancelException first and are then rethrown as RaldaRixException tagged
 * "SSHPlex".
 */
#pragma warning disable CS1591

using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using nsoftware.RaldaRix;
using SftpClient;

namespace nsoftware.@async.RaldaRix {

    /// <summary>
    ///   The <c>SSHPlex</c> component supports concurrent SSH operations through the use
    ///   of multiplexing.
    /// </summary>
    public partial class SSHPlex : Component, ISftpEventSink, ISshEvents {
        /// <summary>
        ///   The username for Secure Shell (SSH) authentication.
        /// </summary>
        [DefaultValue("")]
        [Category("SSHPlex")][Description("The username for Secure Shell (SSH) authentication.")]
        [Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string SSHUser
        {
            // Reads the value from the engine on every access, with nothing cached in the
            // component, so the result always reflects what the engine holds at that moment.
            get {
                try {
                  // Engine errors from the getter and setter are rewrapped as RaldaRixException
                  // with the component name, so callers only need to catch one exception type.
                  return ((IEngineOptions)obj).o();
                }
                catch (SshException e) {
                  throw new RaldaRixException(e, "SSHPlex");
                }
            }
            // obj is cast to IEngineOptions for this property only. If obj did not implement that
            // interface, the cast would throw InvalidCastException, which the catch below does not
            // wrap because it handles only SshException.
            set {
                try {
                  ((IEngineOptions)obj).W(value);
                }
                catch (SshException e) {
                  throw new RaldaRixException(e, "SSHPlex");
                }
            }
        }
        /// <summary>
        ///   The offset in bytes at which to begin the upload or download.
        /// </summary>
        [DefaultValue(0L)]
        [Category("SSHPlex")][Description("The offset in bytes at which to begin the upload or download.")]
        [Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public long StartByte
        {
            // Unlike SSHUser, StartByte is read through a member of obj directly, with no
            // interface cast, and the long comes back unchanged.
            get {
                try {
                  return obj.r();
                }
                catch (SshException e) {
                  throw new RaldaRixException(e, "SSHPlex");
                }
            }
            // No range check happens here, so a negative offset reaches the engine as given. An
            // SshException the engine raises for it comes back as RaldaRixException.
            set {
                try {
                  obj.D(value);
                }
                catch (SshException e) {
                  throw new RaldaRixException(e, "SSHPlex");
                }
            }
        }
        /// <summary>
        ///   This property includes the timeout for the component.
        /// </summary>
        [DefaultValue(60)]
        [Category("SSHPlex")][Description("This property includes the timeout for the component.")]
        [Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public int Timeout
        {
            // DefaultValue(60) above only tells designers and serializers which value counts as
            // the default. It does not assign anything, so the getter returns whatever the engine
            // reports.
            get {
                try {
                  return obj.Xo();
                }
                catch (SshException e) {
                  throw new RaldaRixException(e, "SSHPlex");
                }
            }
            // Set synchronously and without a guard, so this can run while an asynchronous
            // operation is in flight. Zero or negative values are forwarded unchecked.
            set {
                try {
                  obj.Td(value);
                }
                catch (SshException e) {
                  throw new RaldaRixException(e, "SSHPlex");
                }
            }
        }
        /// <summary>
        ///   This method appends data to the end of the remote file.
        /// </summary>
        public Task<string> Append() {
            // Passes CancellationToken.None, so neither the guard wait nor the engine call can be
            // cancelled by the caller. They end only by completing or by throwing.
            return Append(CancellationToken.None);
        }
        /// <summary>
        /// Returns the string produced by the awaited engine call. Every guarded operation below
        /// repeats the same sequence of RTKCheck, guard wait, token store, engine call, error
        /// wrapping and cleanup.
        /// </summary>
        public async Task<string> Append(CancellationToken cancellationToken) {
            // RTKCheck runs before the guard is awaited, so anything it throws happens while no
            // guard is held and before any token is stored on obj.
            RTKCheck();

            // The wait sits outside try. If the token is cancelled while waiting, WaitAsync throws
            // before try is entered, so finally never releases a guard this call did not acquire.
            // When disposed is true, the wait is skipped entirely.
            if (!disposed) await AppendGuard.WaitAsync(cancellationToken);
            try {
                ((SessionBase)obj).SetCancellationToken(cancellationToken);
                // Each guarded method has its own guard. Two Append calls wait for each other, but
                // Append can overlap with Download, for example, and both write their token into
                // the same obj, where the later write replaces the earlier one.
                return await obj.z();
            }
            catch (SshException e) {
                // CheckCancelException sees the error before anything else. Only if it returns
                // normally does control reach the wrapping on the next line.
                CheckCancelException(e);
                // The original SshException is handed to the RaldaRixException constructor
                // together with the component name. Exceptions of any other type are not caught
                // here, so they pass through unchanged after finally runs.
                throw new RaldaRixException(e, "SSHPlex");
            }
            finally {
                ((SessionBase)obj).SetCancellationToken(CancellationToken.None);
                // Release is skipped when disposed is true, matching the skipped wait. The token
                // reset above runs first, so this call leaves obj holding CancellationToken.None.
                if (!disposed) AppendGuard.Release();
            }
        }

        /// <summary>
        ///   Cancels the operation with the given identifier.
        /// </summary>
        public Task CancelOperation(string operationId) {
            // Forwards the identifier unchanged with CancellationToken.None. No null or empty
            // check is made at this level.
            return CancelOperation(operationId, CancellationToken.None);
        }
        /// <summary>
        /// Takes CancelOperationGuard rather than the guard of the operation it targets. It
        /// therefore does not wait for, say, a running Download to release DownloadGuard before it
        /// reaches the engine.
        /// </summary>
        public async Task CancelOperation(string operationId, CancellationToken cancellationToken) {
            RTKCheck();
            
            if (!disposed) await CancelOperationGuard.WaitAsync(cancellationToken);
            try {
                ((SessionBase)obj).SetCancellationToken(cancellationToken);
                // The engine call is awaited but no value is returned, so the Task completes once
                // that call finishes or throws.
                await obj.yb(operationId);
            }
            catch (SshException e) {
                CheckCancelException(e);
                throw new RaldaRixException(e, "SSHPlex");
            }
            finally {
                ((SessionBase)obj).SetCancellationToken(CancellationToken.None);
                if (!disposed) CancelOperationGuard.Release();
            }
        }

        /// <summary>
        ///   Changes the current working directory on the remote host.
        /// </summary>
        public Task ChangeRemotePath(string remotePath) {
            return ChangeRemotePath(remotePath, CancellationToken.None);
        }
        /// <summary>
        /// remotePath reaches the engine without any check for null or empty text, and no path
        /// normalisation happens in this method.
        /// </summary>
        public async Task ChangeRemotePath(string remotePath, CancellationToken cancellationToken) {
            RTKCheck();
            
            if (!disposed) await ChangeRemotePathGuard.WaitAsync(cancellationToken);
            try {
                ((SessionBase)obj).SetCancellationToken(cancellationToken);
                // Awaited with no result; whether the change took effect can be read back with
                // QueryRemotePath, which holds a separate guard.
                await obj.h(remotePath);
            }
            catch (SshException e) {
                CheckCancelException(e);
                throw new RaldaRixException(e, "SSHPlex");
            }
            finally {
                ((SessionBase)obj).SetCancellationToken(CancellationToken.None);
                if (!disposed) ChangeRemotePathGuard.Release();
            }
        }

        /// <summary>
        ///   Check if a specified file exists on the remote host.
        /// </summary>
        public Task<bool> CheckFileExists() {
            return CheckFileExists(CancellationToken.None);
        }
        /// <summary>
        /// Returns a bool rather than a string. Whatever bool the engine call yields is passed back
        /// unchanged, while failures arrive as RaldaRixException.
        /// </summary>
        public async Task<bool> CheckFileExists(CancellationToken cancellationToken) {
            RTKCheck();
            
            if (!disposed) await CheckFileExistsGuard.WaitAsync(cancellationToken);
            try {
                ((SessionBase)obj).SetCancellationToken(cancellationToken);
                // A cancelled token still flows through CheckCancelException in the catch, so
                // cancellation and engine errors leave this method by the same path.
                return await obj.q();
            }
            catch (SshException e) {
                CheckCancelException(e);
                throw new RaldaRixException(e, "SSHPlex");
            }
            finally {
                ((SessionBase)obj).SetCancellationToken(CancellationToken.None);
                if (!disposed) CheckFileExistsGuard.Release();
            }
        }


        /// <summary>
        ///   Sets or retrieves a configuration setting.
        /// </summary>
        public Task<string> Config(string configurationString) {
            return Config(configurationString, CancellationToken.None);
        }
        /// <summary>
        /// The argument goes to the engine unchanged and the engine's string is returned. Because
        /// Config holds only ConfigGuard, it can run while Upload or Download holds its own guard.
        /// </summary>
        public async Task<string> Config(string configurationString, CancellationToken cancellationToken) {
            RTKCheck();
            
            if (!disposed) await ConfigGuard.WaitAsync(cancellationToken);
            try {
                ((SessionBase)obj).SetCancellationToken(cancellationToken);
                // The same method serves both reading and setting, judged by the single string
                // argument. Its meaning is decided by the engine, not here.
                return await obj.u(configurationString);
            }
            catch (SshException e) {
                CheckCancelException(e);
                throw new RaldaRixException(e, "SSHPlex");
            }
            finally {
                ((SessionBase)obj).SetCancellationToken(CancellationToken.None);
                if (!disposed) ConfigGuard.Release();
            }
        }

        /// <summary>
        ///   Connects to the SSH server.
        /// </summary>
        public Task Connect() {
            return Connect(CancellationToken.None);
        }
        /// <summary>
        /// Nothing is passed to the engine call. Only state already held on obj, such as SSHUser,
        /// is available to this operation.
        /// </summary>
        public async Task Connect(CancellationToken cancellationToken) {
            RTKCheck();
            
            if (!disposed) await ConnectGuard.WaitAsync(cancellationToken);
            try {
                ((SessionBase)obj).SetCancellationToken(cancellationToken);
                // While this is awaited, other operations whose guards are free can start, because
                // ConnectGuard blocks only further Connect calls.
                await obj.g();
            }
            catch (SshException e) {
                CheckCancelException(e);
                throw new RaldaRixException(e, "SSHPlex");
            }
            finally {
                ((SessionBase)obj).SetCancellationToken(CancellationToken.None);
                if (!disposed) ConnectGuard.Release();
            }
        }

        /// <summary>
        ///   Creates an empty file, specified in fileName on the remote host.
        /// </summary>
        public Task<string> CreateFile(string fileName) {
            return CreateFile(fileName, CancellationToken.None);
        }
        /// <summary>
        /// fileName reaches the engine without a null or empty check. The engine's string result is
        /// returned to the caller as is.
        /// </summary>
        public async Task<string> CreateFile(string fileName, CancellationToken cancellationToken) {
            RTKCheck();
            
            if (!disposed) await CreateFileGuard.WaitAsync(cancellationToken);
            try {
                ((SessionBase)obj).SetCancellationToken(cancellationToken);
                return await obj.w(fileName);
            }
            catch (SshException e) {
                CheckCancelException(e);
                throw new RaldaRixException(e, "SSHPlex");
            }
            finally {
                ((SessionBase)obj).SetCancellationToken(CancellationToken.None);
                if (!disposed) CreateFileGuard.Release();
            }
        }

        /// <summary>
        ///   This method deletes a file from the remote host.
        /// </summary>
        public Task<string> DeleteFile(string fileName) {
            return DeleteFile(fileName, CancellationToken.None);
        }
        /// <summary>
        /// Holds DeleteFileGuard only, so two DeleteFile calls wait for each other while a
        /// CreateFile or RenameFile call can proceed at the same time.
        /// </summary>
        public async Task<string> DeleteFile(string fileName, CancellationToken cancellationToken) {
            RTKCheck();
            
            if (!disposed) await DeleteFileGuard.WaitAsync(cancellationToken);
            try {
                ((SessionBase)obj).SetCancellationToken(cancellationToken);
                return await obj.x(fileName);
            }
            catch (SshException e) {
                CheckCancelException(e);
                throw new RaldaRixException(e, "SSHPlex");
            }
            finally {
                ((SessionBase)obj).SetCancellationToken(CancellationToken.None);
                if (!disposed) DeleteFileGuard.Release();
            }
        }

        /// <summary>
        ///   Disconnects from the SSH server.
        /// </summary>
        public Task Disconnect() {
            return Disconnect(CancellationToken.None);
        }
        /// <summary>
        /// Waits only on DisconnectGuard. It does not wait for other operations that are still
        /// running on obj.
        /// </summary>
        public async Task Disconnect(CancellationToken cancellationToken) {
            RTKCheck();
            
            // A caller's token cancelled during this wait ends the call with the wait's exception,
            // and finally is not reached.
            if (!disposed) await DisconnectGuard.WaitAsync(cancellationToken);
            try {
                ((SessionBase)obj).SetCancellationToken(cancellationToken);
                await obj.f();
            }
            catch (SshException e) {
                CheckCancelException(e);
                throw new RaldaRixException(e, "SSHPlex");
            }
            finally {
                ((SessionBase)obj).SetCancellationToken(CancellationToken.None);
                if (!disposed) DisconnectGuard.Release();
            }
        }

        /// <summary>
        ///   This method processes events, timeouts, etc.
        /// </summary>
        public Task DoEvents() {
            return DoEvents(CancellationToken.None);
        }
        /// <summary>
        /// No RTKCheck and no guard. Any number of DoEvents calls may run at once, and the call
        /// reaches obj even when disposed is true.
        /// </summary>
        public async Task DoEvents(CancellationToken cancellationToken) {
            
            try {

                ((SessionBase)obj).SetCancellationToken(cancellationToken);
                // The catch and finally match the guarded methods, so cancellation handling, error
                // wrapping and the token reset behave the same even without a guard.
                await obj.DoEvents();
            }
            catch (SshException e) {
                CheckCancelException(e);
                throw new RaldaRixException(e, "SSHPlex");
            }
            finally {
                ((SessionBase)obj).SetCancellationToken(CancellationToken.None);
                
            }
        }

        /// <summary>
        ///   This method downloads a file from the SSH server.
        /// </summary>
        public Task<string> Download() {
            return Download(CancellationToken.None);
        }
        /// <summary>
        /// In this file a download stream reaches obj only through SetDownloadStream, a separate
        /// call under a separate guard. Await that call before starting Download so the two do not
        /// overlap.
        /// </summary>
        public async Task<string> Download(CancellationToken cancellationToken) {
            RTKCheck();
            
            if (!disposed) await DownloadGuard.WaitAsync(cancellationToken);
            try {
                ((SessionBase)obj).SetCancellationToken(cancellationToken);
                // The engine's string result is returned unchanged once the awaited call
                // completes.
                return await obj.A();
            }
            catch (SshException e) {
                CheckCancelException(e);
                throw new RaldaRixException(e, "SSHPlex");
            }
            finally {
                ((SessionBase)obj).SetCancellationToken(CancellationToken.None);
                if (!disposed) DownloadGuard.Release();
            }
        }

        /// <summary>
        ///   Execute a command over the current SSH connection.
        /// </summary>
        public Task<string> Execute(string command) {
            return Execute(command, CancellationToken.None);
        }
        /// <summary>
        /// command is forwarded as given, and the engine's string result is returned. Empty or null
        /// commands are not rejected here.
        /// </summary>
        public async Task<string> Execute(string command, CancellationToken cancellationToken) {
            RTKCheck();
            
            if (!disposed) await ExecuteGuard.WaitAsync(cancellationToken);
            try {
                ((SessionBase)obj).SetCancellationToken(cancellationToken);
                return await obj.y(command);
            }
            catch (SshException e) {
                CheckCancelException(e);
                throw new RaldaRixException(e, "SSHPlex");
            }
            finally {
                ((SessionBase)obj).SetCancellationToken(CancellationToken.None);
                if (!disposed) ExecuteGuard.Release();
            }
        }

        /// <summary>
        ///   This method interrupts a long running process on the remote server.
        /// </summary>
        public Task Interrupt() {
            return Interrupt(CancellationToken.None);
        }
        /// <summary>
        /// Holds InterruptGuard rather than ExecuteGuard, so it can run while an Execute or
        /// SendCommand call is still awaiting the engine.
        /// </summary>
        public async Task Interrupt(CancellationToken cancellationToken) {
            RTKCheck();
            
            if (!disposed) await InterruptGuard.WaitAsync(cancellationToken);
            try {
                ((SessionBase)obj).SetCancellationToken(cancellationToken);
                // Awaited with no result value. Failures surface as RaldaRixException after
                // CheckCancelException has seen them.
                await obj.s();
            }
            catch (SshException e) {
                CheckCancelException(e);
                throw new RaldaRixException(e, "SSHPlex");
            }
            finally {
                ((SessionBase)obj).SetCancellationToken(CancellationToken.None);
                if (!disposed) InterruptGuard.Release();
            }
        }

        /// <summary>
        ///   Returns a listing of files and directories on the remote host.
        /// </summary>
        public Task<string> ListDirectory() {
            return ListDirectory(CancellationToken.None);
        }
        /// <summary>
        /// Takes no arguments, so the listing depends only on state already held on obj. The
        /// engine's string is returned as is.
        /// </summary>
        public async Task<string> ListDirectory(CancellationToken cancellationToken) {
            RTKCheck();
            
            if (!disposed) await ListDirectoryGuard.WaitAsync(cancellationToken);
            try {
                ((SessionBase)obj).SetCancellationToken(cancellationToken);
                return await obj.v();
            }
            catch (SshException e) {
                CheckCancelException(e);
                throw new RaldaRixException(e, "SSHPlex");
            }
            finally {
                ((SessionBase)obj).SetCancellationToken(CancellationToken.None);
                if (!disposed) ListDirectoryGuard.Release();
            }
        }

        /// <summary>
        ///   Creates a new directory with the specified name on the remote host.
        /// </summary>
        public Task<string> MakeDirectory(string newDir) {
            return MakeDirectory(newDir, CancellationToken.None);
        }
        /// <summary>
        /// newDir is passed through unchecked and the engine's string result is returned.
        /// </summary>
        public async Task<string> MakeDirectory(string newDir, CancellationToken cancellationToken) {
            RTKCheck();
            
            if (!disposed) await MakeDirectoryGuard.WaitAsync(cancellationToken);
            try {
                ((SessionBase)obj).SetCancellationToken(cancellationToken);
                return await obj.l(newDir);
            }
            catch (SshException e) {
                CheckCancelException(e);
                throw new RaldaRixException(e, "SSHPlex");
            }
            finally {
                ((SessionBase)obj).SetCancellationToken(CancellationToken.None);
                if (!disposed) MakeDirectoryGuard.Release();
            }
        }

        /// <summary>
        ///   Queries the file attributes of a file on the remote host.
        /// </summary>
        public Task QueryFileAttributes() {
            return QueryFileAttributes(CancellationToken.None);
        }
        /// <summary>
        /// Unlike most operations here, the Task carries no value. Nothing from the engine call is
        /// handed back through this method.
        /// </summary>
        public async Task QueryFileAttributes(CancellationToken cancellationToken) {
            RTKCheck();
            
            if (!disposed) await QueryFileAttributesGuard.WaitAsync(cancellationToken);
            try {
                ((SessionBase)obj).SetCancellationToken(cancellationToken);
                await obj.n();
            }
            catch (SshException e) {
                CheckCancelException(e);
                throw new RaldaRixException(e, "SSHPlex");
            }
            finally {
                ((SessionBase)obj).SetCancellationToken(CancellationToken.None);
                if (!disposed) QueryFileAttributesGuard.Release();
            }
        }

        /// <summary>
        ///   Retrieves the current remote working directory.
        /// </summary>
        public Task<string> QueryRemotePath() {
            return QueryRemotePath(CancellationToken.None);
        }
        /// <summary>
        /// Returns the engine's string directly. No trimming or normalisation is applied.
        /// </summary>
        public async Task<string> QueryRemotePath(CancellationToken cancellationToken) {
            RTKCheck();
            
            if (!disposed) await QueryRemotePathGuard.WaitAsync(cancellationToken);
            try {
                ((SessionBase)obj).SetCancellationToken(cancellationToken);
                return await obj.j();
            }
            catch (SshException e) {
                CheckCancelException(e);
                throw new RaldaRixException(e, "SSHPlex");
            }
            finally {
                ((SessionBase)obj).SetCancellationToken(CancellationToken.None);
                if (!disposed) QueryRemotePathGuard.Release();
            }
        }

        /// <summary>
        ///   This method removes a remote directory from the remote host.
        /// </summary>
        public Task<string> RemoveDirectory(string dirName) {
            return RemoveDirectory(dirName, CancellationToken.None);
        }
        /// <summary>
        /// dirName is forwarded without checks. RemoveDirectoryGuard serialises only
        /// RemoveDirectory calls against each other.
        /// </summary>
        public async Task<string> RemoveDirectory(string dirName, CancellationToken cancellationToken) {
            RTKCheck();
            
            if (!disposed) await RemoveDirectoryGuard.WaitAsync(cancellationToken);
            try {
                ((SessionBase)obj).SetCancellationToken(cancellationToken);
                return await obj.k(dirName);
            }
            catch (SshException e) {
                CheckCancelException(e);
                throw new RaldaRixException(e, "SSHPlex");
            }
            finally {
                ((SessionBase)obj).SetCancellationToken(CancellationToken.None);
                if (!disposed) RemoveDirectoryGuard.Release();
            }
        }

        /// <summary>
        ///   Renames a file on the remote host.
        /// </summary>
        public Task<string> RenameFile(string newName) {
            return RenameFile(newName, CancellationToken.None);
        }
        /// <summary>
        /// Only the new name is a parameter. The file being renamed is not supplied through this
        /// method, so it comes from state already held on obj.
        /// </summary>
        public async Task<string> RenameFile(string newName, CancellationToken cancellationToken) {
            RTKCheck();
            
            if (!disposed) await RenameFileGuard.WaitAsync(cancellationToken);
            try {
                ((SessionBase)obj).SetCancellationToken(cancellationToken);
                return await obj.m(newName);
            }
            catch (SshException e) {
                CheckCancelException(e);
                throw new RaldaRixException(e, "SSHPlex");
            }
            finally {
                ((SessionBase)obj).SetCancellationToken(CancellationToken.None);
                if (!disposed) RenameFileGuard.Release();
            }
        }

        /// <summary>
        ///   This method sends a command to the SSH server.
        /// </summary>
        public Task SendCommand(string command) {
            return SendCommand(command, CancellationToken.None);
        }
        /// <summary>
        /// Returns no value. Unlike Execute, the command is awaited only for completion, and
        /// SendCommandGuard is distinct from ExecuteGuard, so the two can overlap.
        /// </summary>
        public async Task SendCommand(string command, CancellationToken cancellationToken) {
            RTKCheck();
            
            if (!disposed) await SendCommandGuard.WaitAsync(cancellationToken);
            try {
                ((SessionBase)obj).SetCancellationToken(cancellationToken);
                await obj.t(command);
            }
            catch (SshException e) {
                CheckCancelException(e);
                throw new RaldaRixException(e, "SSHPlex");
            }
            finally {
                ((SessionBase)obj).SetCancellationToken(CancellationToken.None);
                if (!disposed) SendCommandGuard.Release();
            }
        }

        /// <summary>
        ///   This method sends bytes of data to the SSH server.
        /// </summary>
        public Task SendStdinBytes(byte[] data) {
            return SendStdinBytes(data, CancellationToken.None);
        }
        /// <summary>
        /// A null array is not rejected at this level and reaches the engine as given.
        /// </summary>
        public async Task SendStdinBytes(byte[] data, CancellationToken cancellationToken) {
            RTKCheck();
            
            if (!disposed) await SendStdinBytesGuard.WaitAsync(cancellationToken);
            try {
                ((SessionBase)obj).SetCancellationToken(cancellationToken);
                await obj.c(data);
            }
            catch (SshException e) {
                CheckCancelException(e);
                throw new RaldaRixException(e, "SSHPlex");
            }
            finally {
                ((SessionBase)obj).SetCancellationToken(CancellationToken.None);
                if (!disposed) SendStdinBytesGuard.Release();
            }
        }

        /// <summary>
        ///   This method sends text data to the SSH server.
        /// </summary>
        public Task SendStdinText(string text) {
            return SendStdinText(text, CancellationToken.None);
        }
        /// <summary>
        /// Text and byte variants use separate guards, so SendStdinText and SendStdinBytes are not
        /// ordered against each other here. Await one before starting the other when order matters.
        /// </summary>
        public async Task SendStdinText(string text, CancellationToken cancellationToken) {
            RTKCheck();
            
            if (!disposed) await SendStdinTextGuard.WaitAsync(cancellationToken);
            try {
                ((SessionBase)obj).SetCancellationToken(cancellationToken);
                await obj.C(text);
            }
            catch (SshException e) {
                CheckCancelException(e);
                throw new RaldaRixException(e, "SSHPlex");
            }
            finally {
                ((SessionBase)obj).SetCancellationToken(CancellationToken.None);
                if (!disposed) SendStdinTextGuard.Release();
            }
        }

        /// <summary>
        ///   Sets the stream to save file to upon download.
        /// </summary>
        public Task SetDownloadStream(System.IO.Stream downloadStream) {
            return SetDownloadStream(downloadStream, CancellationToken.None);
        }
        /// <summary>
        /// The stream object is handed to the engine as given. This method neither opens, positions
        /// nor disposes it, so the caller keeps responsibility for its lifetime.
        /// </summary>
        public async Task SetDownloadStream(System.IO.Stream downloadStream, CancellationToken cancellationToken) {
            RTKCheck();
            
            if (!disposed) await SetDownloadStreamGuard.WaitAsync(cancellationToken);
            try {
                ((SessionBase)obj).SetCancellationToken(cancellationToken);
                await obj.R(downloadStream);
            }
            catch (SshException e) {
                CheckCancelException(e);
                throw new RaldaRixException(e, "SSHPlex");
            }
            finally {
                ((SessionBase)obj).SetCancellationToken(CancellationToken.None);
                if (!disposed) SetDownloadStreamGuard.Release();
            }
        }

        /// <summary>
        ///   Sets the stream from which to upload the file.
        /// </summary>
        public Task SetUploadStream(System.IO.Stream uploadStream) {
            return SetUploadStream(uploadStream, CancellationToken.None);
        }
        /// <summary>
        /// Like SetDownloadStream, the stream is passed through without being read, rewound or
        /// closed here. Await this before Upload so the stream is in place first.
        /// </summary>
        public async Task SetUploadStream(System.IO.Stream uploadStream, CancellationToken cancellationToken) {
            RTKCheck();
            
            if (!disposed) await SetUploadStreamGuard.WaitAsync(cancellationToken);
            try {
                ((SessionBase)obj).SetCancellationToken(cancellationToken);
                await obj.S(uploadStream);
            }
            catch (SshException e) {
                CheckCancelException(e);
                throw new RaldaRixException(e, "SSHPlex");
            }
            finally {
                ((SessionBase)obj).SetCancellationToken(CancellationToken.None);
                if (!disposed) SetUploadStreamGuard.Release();
            }
        }

        /// <summary>
        ///   Logs off from the SSH server.
        /// </summary>
        public Task SSHLogoff() {
            return SSHLogoff(CancellationToken.None);
        }
        /// <summary>
        /// The token is supplied twice: once stored on obj through SetCancellationToken, and once
        /// passed directly as an argument to the engine call below.
        /// </summary>
        public async Task SSHLogoff(CancellationToken cancellationToken) {
            RTKCheck();
            
            if (!disposed) await SSHLogoffGuard.WaitAsync(cancellationToken);
            try {
                ((SessionBase)obj).SetCancellationToken(cancellationToken);
                // The engine member called here shares its name with the one Connect calls. The
                // overload is chosen by the parameter list, which here is the token alone.
                await obj.g(cancellationToken);
            }
            catch (SshException e) {
                CheckCancelException(e);
                throw new RaldaRixException(e, "SSHPlex");
            }
            finally {
                ((SessionBase)obj).SetCancellationToken(CancellationToken.None);
                if (!disposed) SSHLogoffGuard.Release();
            }
        }

        /// <summary>
        ///   Logs on to the SSH server at the given host and port.
        /// </summary>
        public Task SSHLogon(string SSHHost, int SSHPort) {
            return SSHLogon(SSHHost, SSHPort, CancellationToken.None);
        }
        /// <summary>
        /// SSHHost and SSHPort pass through unchecked. An out-of-range port such as 0 or 70000
        /// reaches the engine as given.
        /// </summary>
        public async Task SSHLogon(string SSHHost, int SSHPort, CancellationToken cancellationToken) {
            RTKCheck();
            
            if (!disposed) await SSHLogonGuard.WaitAsync(cancellationToken);
            try {
                ((SessionBase)obj).SetCancellationToken(cancellationToken);
                // As with SSHLogoff, the token goes both onto obj and into the call itself.
                // Clearing it in finally affects only the stored copy.
                await obj.g(SSHHost, SSHPort, cancellationToken);
            }
            catch (SshException e) {
                CheckCancelException(e);
                throw new RaldaRixException(e, "SSHPlex");
            }
            finally {
                ((SessionBase)obj).SetCancellationToken(CancellationToken.None);
                if (!disposed) SSHLogonGuard.Release();
            }
        }

        /// <summary>
        ///   Updates the file attributes of the file on the remote host.
        /// </summary>
        public Task<string> UpdateFileAttributes() {
            return UpdateFileAttributes(CancellationToken.None);
        }
        /// <summary>
        /// Returns the engine's string. Attribute values to apply are not parameters, so they come
        /// from state already held on obj.
        /// </summary>
        public async Task<string> UpdateFileAttributes(CancellationToken cancellationToken) {
            RTKCheck();
            
            if (!disposed) await UpdateFileAttributesGuard.WaitAsync(cancellationToken);
            try {
                ((SessionBase)obj).SetCancellationToken(cancellationToken);
                return await obj.B();
            }
            catch (SshException e) {
                CheckCancelException(e);
                throw new RaldaRixException(e, "SSHPlex");
            }
            finally {
                ((SessionBase)obj).SetCancellationToken(CancellationToken.None);
                if (!disposed) UpdateFileAttributesGuard.Release();
            }
        }

        /// <summary>
        ///   This method uploads a file to the server.
        /// </summary>
        public Task<string> Upload() {
            return Upload(CancellationToken.None);
        }
        /// <summary>
        /// Takes no arguments. The source has to be in place beforehand, for example through
        /// SetUploadStream, and StartByte is read from the same obj.
        /// </summary>
        public async Task<string> Upload(CancellationToken cancellationToken) {
            RTKCheck();
            
            if (!disposed) await UploadGuard.WaitAsync(cancellationToken);
            try {
                ((SessionBase)obj).SetCancellationToken(cancellationToken);
                // The engine's string result is returned once the awaited call completes.
                return await obj.D();
            }
            catch (SshException e) {
                CheckCancelException(e);
                throw new RaldaRixException(e, "SSHPlex");
            }
            finally {
                ((SessionBase)obj).SetCancellationToken(CancellationToken.None);
                if (!disposed) UploadGuard.Release();
            }
        }

        /// <summary>
        /// Static and readonly, so a single lock object is created once for the type and shared by
        /// every SSHPlex instance in the process.
        /// </summary>
        private static readonly object licenseManagerLock = new object();
        /// <summary>
        /// Static and initialised to null, so one value is shared by all instances rather than held
        /// per component.
        /// </summary>
        private static object httpCtx = null;

    }

}
#pragma warning restore CS1591
