/*
 * Runs a command on an SSH session channel through an "exec" request and streams input to it in
 * 16384-byte chunks. ReadPendingData drives a state machine kept in WindowSize: 0 starts a run, 1
 * copies OutputStream, 2 copies the file named by GetSubsystem, and 3 sends EOF, waits for the
 * channel to be disposed, then returns to 0. Failures are stored in Failure and reported through
 * Connection.OnCommandComplete. ReleaseResources reports the final outcome and resets the channel.
 */
using System;
using System.IO;
using System.Threading.Tasks;
namespace SftpClient {
internal sealed class RemoteCommand : SessionChannel {
private CryptoStream stdInFile = null;
public RemoteCommand(string name) : base(name) {
SetUsePty(false);
}
public override void OnReset() {
SetUsePty(false);
base.OnReset();
}
public override async Task OpenAsync(SshEngine engine)
{
await base.OpenAsync(engine);
// A PTY is requested only when this returns true; the exec request is sent either way.
if (GetRemoteChannelId())
{
await engine.RequestPtyAsync(this, GetTerminalType(), GetWindowSize(), GetRows(), GetPendingCount(), StringUtil.FromBytes(GetPayload()));
}
await engine.SendChannelRequestAsync(this, "exec", GetFileName());
SetDisposed(false);
// State 0 makes the next ReadPendingData call begin a fresh run.
WindowSize = 0;
}
public override void CopyStateFrom(SshChannel other) {
base.CopyStateFrom(other);
}
public override async Task CloseAsync() {
if ((Active) && (WindowSize != 0)) await ReadPendingData();
}
public async Task<string> ReadPendingData() {
// While Active is true, each call runs one step and returns; otherwise it loops until state 3
// finishes.
do {
try {
// A stored failure aborts a run already under way; in state 0 it is cleared instead.
if (WindowSize != 0 && Failure != null) throw Failure;
switch (WindowSize) {
case 0:
Failure = null;
if (Active) ChannelId = Connection.NewChannelId();
WindowSize = 1;
break;
case 1:
// When OutputStream is null or reads zero bytes, the file stage begins.
if (OutputStream != null && await SendStdInChunk()) break;
// With an empty subsystem no file is opened, so SendStdInFileChunk moves straight to state 3.
OpenStdInFile();
WindowSize = 2;
await SendStdInFileChunk();
break;
case 2:
await SendStdInFileChunk();
break;
}
}
catch (Exception ex) {
try {
this.stdInFile.Close();
}
catch (Exception) {}
this.stdInFile = null;
Failure = ex as SshException ?? new SshException(ex);
Connection.OnCommandComplete(ChannelId, Failure.GetCode(), Failure.GetDescription());
WindowSize = 3;
}
// State 3 sends EOF, waits for the remote exit when the session still has channels, then
// resets to state 0.
if (WindowSize == 3) {
await SendEofAsync();
if (GetSession() != null &&
GetSession().GetChannelCount() > 0) {
await IsDisposed();
}
WindowSize = 0;
break;
}
} while (!Active);
// When Active is true, a failure reaches callers only through OnCommandComplete, because state 3
// has reset the state to 0.
if (!Active && Failure != null) throw Failure;
return ChannelId;
}
private async Task<bool> SendStdInChunk() {
try {
byte[] buffer = new byte[16384];
int count = await OutputStream.ReadAsync(
buffer,
0,
buffer.Length);
if (count > 0) {
await WriteRangeAsync(buffer, 0, count);
return true;
}
return false;
}
catch (IOException e) {
throw new SshException(305, "Could not send std in to executing command: " + SshException.Describe(e));
}
}
private void OpenStdInFile() {
if (!StringUtil.IsNullOrEmpty(GetSubsystem())) {
try {
this.stdInFile = new CryptoStream(GetSubsystem());
Connection.Log("[StdInFile] Start sending \"" + Subsystem + "\".");
// RemoteWindow now counts file bytes sent; after two full chunks it is 32768.
this.RemoteWindow = 0;
}
catch (Exception e) {
throw new SshException(305, "An I/O exception has occurred: " + SshException.Describe(e));
}
}
}
private async Task SendStdInFileChunk() {
if (this.stdInFile != null) {
try {
byte[] buffer = new byte[16384];
int count = await this.stdInFile.ReadAsync(
buffer,
0,
buffer.Length);
if (count > 0) {
await WriteRangeAsync(
buffer,
0,
count);
RemoteWindow += count;
Connection.Log("[StdInFile] " + RemoteWindow + " bytes sent for \"" + Subsystem + "\".");
return;
}
Connection.Log("[StdInFile] Finish sending \"" + Subsystem + "\".");
}
catch (IOException e) {
throw new SshException(305, "An I/O exception has occurred: " + SshException.Describe(e));
}
try {
this.stdInFile.Close();
}
catch (Exception) {}
this.stdInFile = null;
}
// Clearing Subsystem keeps a later run from sending the same file again.
Subsystem = "";
WindowSize = 3;
}
public async Task IsDisposed() {
while (!((SessionChannel)this).IsDisposed()) {
await ((CommandSource)Connection).PollAsync();
// A dropped connection before the channel is disposed raises code 1001 instead of polling forever.
if (!((SessionChannel)this).IsDisposed() && !(Connection.IsConnected())) {
throw new SshException(1001, "Command execution failed: server disconnected before the process exited.");
}
}
try {
await SendCloseAsync();
}
catch (SshException e) {
// A failed close is reported rather than thrown.
Connection.OnCommandComplete(ChannelId, e.GetCode(), e.GetDescription());
}
}
public override void ReleaseResources() {
SetDisposed(true);
if (Active) {
// With no failure stored, the outcome is reported as code 0 with empty text.
int code = Failure != null ?  Failure.GetCode() : 0;
string text = Failure != null ?  Failure.GetDescription() : "";
Connection.OnCommandComplete(ChannelId, code, text, GetWindowSize2());
}
Utilities.Ignore(Handle);
Reset();
}
}
}
