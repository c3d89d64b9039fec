/*
 * Partial SftpSession2 code that runs file-attribute and directory requests as resumable state
 * machines over a shared SftpConnection. Each operation's ErrorCode holds its current step: one
 * step sends a request through ReadHandleAsync and records its id, and the next step takes the
 * queued reply and checks it with WriteChunkAsync. When no reply is queued yet, a step awaits the
 * session's ReceiveAsync and returns, so the method must be called again to resume. Failures go to
 * LastException and step 11; the operation is then marked 99 and removed.
 */
using System;
using System.Net.Sockets;
using System.Threading.Tasks;
namespace SftpClient {
internal sealed partial class SftpSession2 : SshChannel {
/// <summary>
/// Builds a request of type 10 with the path in Locale; when useCache is true it returns the
/// request's Banner without dispatching, otherwise it dispatches the request and yields an empty
/// string.
/// </summary>
private async System.Threading.Tasks.Task<string>RenameAsync(string path,bool useCache){
SftpConnection operation;
operation=CreateRequest(10);
operation.Locale=path;
if(useCache) {
return operation.Banner;
}
await DispatchAsync(operation);

return "";
}

/// <summary>
/// Same pattern as RenameAsync, using request type 9.
/// </summary>
private async System.Threading.Tasks.Task<string>ReadFileAsync(string path,bool useCache){
SftpConnection operation;
operation=this.CreateRequest(9);
operation.Locale=path;
if(useCache) {
return operation.Banner;
}
await this.DispatchAsync(operation);

return "";
}

/// <summary>
/// Same pattern, with request type 12 and the entry in AuthState instead of a path.
/// </summary>
private async System.Threading.Tasks.Task<string>CreateFolderAsync(ArchiveEntry properties,bool useCache){
SftpConnection operation;
operation=this.CreateRequest(12);
operation.AuthState=properties;
if(useCache) {
return operation.Banner;
}
await this.DispatchAsync(operation);

return "";
}

private async System.Threading.Tasks.Task GetFilePropertiesAsync(SftpConnection operation){
string path;
PacketBuffer packet;
PacketBuffer reply;
int id;
try {
// Step 0 sends the query and moves to step 2. A later call can enter the method directly at step 2
// to read the reply.
if(operation.ErrorCode==0) {
path=operation.UserName;
// A path not starting with the normalized separator is joined to HostName to make it absolute.
if(!path.StartsWith(FileProtocol.NormalizeSeparator(operation.IsReadOnly,"\\"),System.StringComparison.Ordinal)) {
path=FileProtocol.BuildFullPath(operation.IsReadOnly,operation.HostName,path);
}
packet=FileProtocol.CreateHeader(operation.IsDisposed?(byte)(7):(byte)(17));
packet.WriteEncodedString(path,(((SessionBase)(this.GetSession())).GetCharset()));
// When errorCode is 4 or more, an Int32 of 65535 follows the path.
if(errorCode>=4) {
packet.WriteInt32(65535);
}
id=await ReadHandleAsync(packet);
operation.AddRequestId(id);
operation.ErrorCode=2;
}
if(operation.ErrorCode==2) {
// With no reply queued, ErrorCode stays 2, so the next call resumes here.
if(operation.GetPacketCount()==0) {
await this.GetSession().ReceiveAsync();
}
else {
id=operation.PeekRequestId();
reply=operation.PeekPacket();
await WriteChunkAsync(reply,105,0,id,"Get file properties");
operation.AuthState=new ArchiveEntry(reply,errorCode);
operation.RemoveRequestId();
operation.DequeuePacket();
operation.ErrorCode=11;
}
}
}
catch(System.Exception ex) {
// Wrapping any other exception in SshException gives the logger a code and a message in every
// case.
operation.LastException=ex as SshException??new SshException(ex);
logger.ReportError(operation.Banner,operation.LastException.GetCode(),operation.LastException.GetMessage(),operation.Language,operation.UserName);
operation.ErrorCode=11;
}
// Success and failure both arrive at step 11, which ends the operation.
if(operation.ErrorCode==11) {
operation.ErrorCode=99;
RemoveOperation(operation);
}
}

private async System.Threading.Tasks.Task ApplyFilePropertiesAsync(SftpConnection operation){
bool finished=false;
PacketBuffer request;
PacketBuffer reply;
int id;
string path;
int code;
string message;
try {
// An exception stored by an earlier call is rethrown, so it goes straight to the catch and step
// 11.
if(operation.LastException!=null) throw operation.LastException;
while(!finished)
{
switch(operation.ErrorCode) {
// With errorCode 4 or more, the file is opened first to get a handle; otherwise attributes are set
// by path in step 9.
case 0:if(errorCode>=4) {
operation.ErrorCode=3;
}
else {
operation.ErrorCode=9;
}
break ;
// The open request is built from the session's own fields, not from the operation.
case 3:request=FileProtocol.CreateOpenRequest(localRoot,fileName,14,bytesTotal,errorCode,requestId,isStrict,streamMode,"\\",((SessionBase)this.GetSession()).GetCharset());
id=await ReadHandleAsync(request);
operation.AddRequestId(id);
operation.ErrorCode=4;
break ;
// A waiting step sets finished and leaves ErrorCode unchanged, so the next call picks up the reply
// here.
case 4:if(operation.GetPacketCount()==0) {
await this.GetSession().ReceiveAsync();
finished=true;
break ;
}
id=operation.PeekRequestId();
reply=operation.PeekPacket();
await WriteChunkAsync(reply,102,0,id,"Open remote file");
// Storing the handle in SessionId makes steps 9 and 10 use handle-based requests and close the
// handle afterwards.
operation.SessionId=reply.ReadBlock();
operation.RemoveRequestId();
operation.DequeuePacket();
operation.ErrorCode=9;
break ;
case 9:request=null;
if(operation.SessionId != null) {
request=FileProtocol.CreateHeader((byte)(10));
request.WriteBlock(operation.SessionId);
}
else {
path=FileProtocol.BuildFullPath(streamMode,localRoot,fileName);
request=FileProtocol.CreateHeader((byte)(9));
request.WriteEncodedString(path,((SftpVersionInfo)(this)).GetCharset());
path=null;
}
// The attributes from AuthState are appended whichever request form was chosen, encoded according
// to errorCode.
operation.AuthState.Write(request,errorCode);
id=await ReadHandleAsync(request);
operation.AddRequestId(id);
operation.ErrorCode=10;
break ;
case 10:if(operation.GetPacketCount()==0) {
await this.GetSession().ReceiveAsync();
finished=true;
break ;
}
id=operation.PeekRequestId();
reply=operation.PeekPacket();
await WriteChunkAsync(reply,101,0,id,"Set file properties");
operation.RemoveRequestId();
operation.DequeuePacket();
// An opened handle must be closed in steps 7 and 8 before the operation can finish.
if(operation.SessionId != null) {
operation.ErrorCode=7;
}
else {
operation.ErrorCode=11;
}
break ;
case 7:request=FileProtocol.CreateHeader((byte)(4));
request.WriteBlock(operation.SessionId);
id=await ReadHandleAsync(request);
operation.AddRequestId(id);
operation.ErrorCode=8;
break ;
case 8:if(operation.GetPacketCount()==0) {
await this.GetSession().ReceiveAsync();
finished=true;
break ;
}
id=operation.PeekRequestId();
reply=operation.PeekPacket();
await WriteChunkAsync(reply,101,0,id,"Close file handle");
operation.RemoveRequestId();
operation.DequeuePacket();
operation.ErrorCode=11;
break ;
default:finished=true;
break ;
}
}
}
catch(System.Exception ex) {
operation.LastException=ex as SshException??new SshException(ex);
logger.ReportError(operation.Banner,operation.LastException.GetCode(),operation.LastException.GetMessage(),operation.Language,operation.UserName);
operation.ErrorCode=11;
}
if(operation.ErrorCode == 11) {
// With no exception, the report carries code 0 and an empty message.
code=((operation.LastException==null) ?0:operation.LastException.GetCode());
message=((operation.LastException==null) ?"":operation.LastException.GetMessage());
// The outcome is reported only when Banner is non-empty.
if(!(StringUtil.IsNullOrEmpty(operation.Banner))) {
logger.ReportAttributesSet(operation.Banner,code,message,operation.UserName,operation.HostName);
}
operation.ErrorCode=99;
RemoveOperation(operation);
message=null;
}
}

private async System.Threading.Tasks.Task CreateDirectoryAsync(SftpConnection operation){
bool finished=false;
string prefix;
string[] pathParts;
int partIndex;
PacketBuffer request;
PacketBuffer reply;
int id;
int code;
string message;
try {
if(operation.LastException != null) throw operation.LastException;
while(!finished)
{
switch(operation.ErrorCode) {
// If Locale starts with SeparatorText, the walk starts from "/". Otherwise it starts from
// HostName.
case 0:prefix="";
if(operation.Locale.StartsWith(SshAlgorithmLists.SeparatorText,System.StringComparison.Ordinal)) {
prefix="/";
}
else {
prefix=operation.HostName;
}
// The parts are queued in Messages, and Locale is reset to the prefix. Each pass of step 1 then
// adds one part, so the directories are checked from the outermost inward.
pathParts=StringUtil.Split(operation.Locale,SshAlgorithmLists.SeparatorText);
operation.Locale=prefix;
for(partIndex=0;partIndex<pathParts.Length;partIndex++)
{
operation.Messages.Add(pathParts[partIndex]);
}
operation.ErrorCode=1;
break ;
// Once every part has been handled, the operation ends at step 11.
case 1:if(operation.Messages.Count == 0) {
operation.ErrorCode=11;
finished=true;
break ;
}
operation.Locale=FileProtocol.BuildFullPath(operation.IsReadOnly,operation.Locale,((string)(operation.Messages[0])));
operation.Messages.RemoveAt(0);
if(!operation.Locale.StartsWith(FileProtocol.NormalizeSeparator(operation.IsReadOnly,"\\"),System.StringComparison.Ordinal)) {
operation.Locale=FileProtocol.BuildFullPath(operation.IsReadOnly,operation.HostName,operation.Locale);
}
request=FileProtocol.CreateHeader((byte)(17));
request.WriteEncodedString(operation.Locale,(((SessionBase)(this.GetSession())).GetCharset()));
if(errorCode>=4) {
request.WriteInt32(0);
}
id=await ReadHandleAsync(request);
operation.AddRequestId(id);
operation.ErrorCode=2;
break ;
case 2:if(operation.GetPacketCount() == 0) {
await this.GetSession().ReceiveAsync();
finished=true;
break ;
}
id=operation.PeekRequestId();
reply=operation.PeekPacket();
// Here WriteChunkAsync gets 2 where the other calls pass 0. The reply type is then inspected
// directly below.
await WriteChunkAsync(reply,105,2,id,"Get file properties");
operation.RemoveRequestId();
operation.DequeuePacket();
// A type-101 reply whose Int32 at offset 5 is 2 leads to creating the directory in step 5. Any
// other 101 reply, or a 105 reply, moves on to the next part. Any other reply type also leads to
// creation.
if(ReadFirstByte(reply) == 101) {
if(reply.ReadIntAt(5) == 2) {
operation.ErrorCode=5;
}
else {
operation.ErrorCode=1;
}
}
else if(ReadFirstByte(reply) == 105) {
operation.ErrorCode=1;
}
else {
operation.ErrorCode=5;
}
break ;
// The create request carries the current Locale and an Int32 of 0.
case 5:request=FileProtocol.CreateHeader((byte)(14));
request.WriteEncodedString(operation.Locale,(((SessionBase)(this.GetSession())).GetCharset()));
request.WriteInt32(0);
// The extra byte is added only when the agreed version (retryCount) is 4 or more.
if(retryCount>=4) {
request.WriteByte(2);
}
id=await ReadHandleAsync(request);
operation.AddRequestId(id);
operation.ErrorCode=6;
break ;
case 6:if(operation.GetPacketCount() == 0) {
await this.GetSession().ReceiveAsync();
finished=true;
break ;
}
id=operation.PeekRequestId();
reply=operation.PeekPacket();
await WriteChunkAsync(reply,101,0,id,"Make directory");
operation.RemoveRequestId();
operation.DequeuePacket();
// After each create, the walk returns to step 1, so each missing ancestor is made before its
// child.
operation.ErrorCode=1;
break ;
default:finished=true;
break ;
}
}
}
catch(System.Exception ex) {
operation.LastException=ex as SshException??new SshException(ex);
logger.ReportError(operation.Banner,operation.LastException.GetCode(),operation.LastException.GetMessage(),operation.Language,operation.UserName);
operation.ErrorCode=11;
}
// The final report uses code 0 and an empty message when nothing failed, and is skipped when
// Banner is empty.
if(operation.ErrorCode == 11) {
code=((operation.LastException==null) ?0:operation.LastException.GetCode());
message=((operation.LastException==null) ?"":operation.LastException.GetMessage());
if(!(StringUtil.IsNullOrEmpty(operation.Banner))) {
logger.ReportDirectoryCreated(operation.Banner,code,message,operation.HostName);
}
operation.ErrorCode=99;
RemoveOperation(operation);
message=null;
}
}
}
}
