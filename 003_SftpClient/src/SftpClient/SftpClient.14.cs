using System;
using System.IO;
using System.Net.Sockets;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
namespace SftpClient{
internal sealed class PacketBuffer2{
public byte[] Data = null;
public long Position = (long)(0);
internal PacketBuffer2(byte[] data){
Data = data;
}
}
}

namespace SftpClient{
internal sealed class SessionContext{
public int MaxPacketSize = (int)(0);
public bool HasRequestId(int requestId){
return (requestIds.Contains(requestId));
}
public void EnqueuePacket(ByteReader packet){
lock(this){
FileHelpers.InsertByPriority(packet, packets);
}
}
public ByteReader PeekPacket(){
return (ByteReader)(packets[0]);
}
public void DequeuePacket(){
lock(this){
packets.RemoveAt(0);
}
}
public int GetPacketCount(){
return packets.Count;
}
public void AddRequestId(int requestId){
lock(this){
requestIds.Add((object)(requestId));
}
}
public int PeekRequestId(){
return (int)(requestIds[0]);
}
public void RemoveRequestId(){
lock(this){
requestIds.RemoveAt(0);
}
}
public int GetRequestIdCount(){
return requestIds.Count;
}
public int ReadTimeout = (int)(0);
public string HomeDirectory = "";
public string UserName = "";
public byte[] SessionKey = null;
public int SequenceNumber = (int)(0);
public long BytesSent = (long)(0);
public long BytesReceived = (long)(0);
public long LastActivityTicks = (long)(0);
public long ConnectedTicks = (long)(0);
public int RetryCount = (int)(0);
public int ErrorCount = (int)(0);
public byte[] ChallengeBytes = null;
public bool IsEnabled = true;
public bool IsAuthenticated = false;
public bool AllowPasswordAuth = false;
public bool AllowKeyAuth = true;
public bool IsReadOnly = false;
public bool IsClosing = false;
public bool IsCompressed = false;
public bool IsDisposed = false;
public bool IsTrusted = false;
public int MinVersion = (int)(3);
public int MaxRetries = (int)(0);
public int DirBufferSize = (int)(8);
public int WindowSize = (int)(0);
public int PendingRequests = (int)(0);
public int ExtensionCount = (int)(0);
public long StartTicks = (long)(0);
public long TimeoutTicks = (long)(0);
public string Banner = "";
public string Prompt = "";
public string KeyExchangeAlgorithms = "";
public string CipherAlgorithms = "";
public string MacAlgorithms = "";
public string CertificatePath = "";
public TransferStream InputStream = null;
public TransferStream OutputStream = null;
public byte[] ReadBuffer = null;
public byte[] WriteBuffer = null;
public byte[] SessionBuffer = null;
public ZonedDateTime KeyStore = null;
public SftpAttributes Attributes = null;
public void CloseStreams(){
if(InputStream != null){
try{
InputStream.Hc();
}catch(System.IO.IOException){
}
if(IsEnabled == true){
try{
InputStream.Hn();
}catch(System.IO.IOException){
}
}
InputStream = null;
}
if(OutputStream != null){
if(IsEnabled == true){
try{
OutputStream.Hn();
}catch(System.IO.IOException){
}
}
OutputStream = null;
}
}
public CertificateList Extensions = (CertificateList)(new CertificateList());
public EngineException LastError = null;
private CertificateList requestIds = (CertificateList)(new CertificateList());
private CertificateList packets = (CertificateList)(new CertificateList());
}
}

namespace SftpClient{
internal sealed class SftpAttributes{
internal int Flags = (int)(0);
internal int Version = (int)(1);
internal bool DirectoryFlag = false;
internal bool SymlinkFlag = false;
internal long ModifiedTime = 0L;
public static uint ReservedFlagBit = (uint)2147483648;
public static long TimeMultiplier = (long)(1000L);
internal long AccessTime = (long)(0);
internal string Owner = "";
internal string Group = "";
internal int Permissions = (int)(0);
internal long Size = (long)(0);
internal int ExtendedType = (int)(0);
internal long CreateTime = (long)(0);
internal int ExtendedCount = (int)(0);
internal long AllocationSize = (long)(0);
internal int ExtendedFlags = (int)(0);
internal string ExtraInfo = "";
internal int LinkCount = (int)(0);
internal int GroupId = (int)(0);
internal int Uid = (int)(0);
internal string ExtendedValue = "";
internal int AclFlag = (int)(0);
internal string AclData = "";
internal SftpAttributes(){
}
internal SftpAttributes(ByteReader reader, int version){
Flags = reader.N();
if(!(version < 4)){
Version = reader.t();
DirectoryFlag = (Version == 2 ? true : false);
SymlinkFlag = (Version == 3 ? true : false);
}
if((Flags & 1) == 1){
ModifiedTime = reader.z();
}
if(version >= 6 && (Flags & 1024) == 1024){
AccessTime = reader.z();
}
if(version < 4){
if((Flags & 2) == 2){
Owner = (reader.N()).ToString();
Group = (reader.N()).ToString();
}
}else{
if((Flags & 128) == 128){
Owner = reader.AW();
Group = reader.AW();
}
}
if((Flags & 4) == 4){
Permissions = reader.N();
if(version < 4){
DirectoryFlag = (((Permissions & 61440) == 16384 ? true : false));
SymlinkFlag = (((Permissions & 61440) == 40960 ? true : false));
}
}
if(version < 4){
if((Flags & 8) == 8){
Size = ((long)(reader.N()) * TimeMultiplier);
AllocationSize = ((long)(reader.N()) * TimeMultiplier);
}
}else{
if((Flags & 8) == 8){
Size = (reader.z() * TimeMultiplier);
if((Flags & 256) == 256){
ExtendedType = reader.N();
}
}
if((Flags & 16) == 16){
CreateTime = (reader.z() * TimeMultiplier);
if((Flags & 256) == 256){
ExtendedCount = reader.N();
}
}
if((Flags & 32) == 32){
AllocationSize = (reader.z() * TimeMultiplier);
if((Flags & 256) == 256){
reader.N();
}
}
if((Flags & 32768) == 32768){
reader.z();
if((Flags & 256) == 256){
reader.N();
}
}
}
if(version >= 4 && (Flags & 64) == 64){
ExtraInfo = reader.AW();
}
if(version >= 5 && (Flags & 512) == 512){
LinkCount = reader.N();
if(!(version < 6)){
GroupId = reader.N();
}
}
if(!(version < 6)){
if((Flags & 2048) == 2048){
Uid = reader.t();
}
if((Flags & 4096) == 4096){
ExtendedValue = reader.AW();
}
if((Flags & 8192) == 8192){
AclFlag = reader.N();
}
if((Flags & 16384) == 16384){
AclData = reader.AW();
}
}
if((Flags & (long)(ReservedFlagBit)) == (long)(ReservedFlagBit)){
for(int count=reader.N(), index=(int)(0); index < count; index++){
reader.AW();
reader.AW();
}
}
}
public void WriteTo(ByteReader packet, int version){
int mask = (int)(0);
if(!(version < 6)){
mask = Flags & (int)(31741);
} else if(!(version < 5)){
mask = Flags & (int)(1021);
} else if(!(version < 4)){
mask = Flags & (int)(509);
} else{
mask = Flags & (int)(15);
}
packet.Vp(mask);
if(!(version < 4)){
packet.Va(Version);
}
if((mask & 1) == 1){
packet.Vu(ModifiedTime);
}
if(version < 4){
if((mask & 2) == 2){
if(Owner.Length == 0){
Owner = "0";
}
if(Group.Length == 0){
Group = "0";
}
try{
packet.Vp((int)(int.Parse(Owner)));
}catch(System.Exception){
packet.Vp((int)(0));
}
try{
packet.Vp((int)(int.Parse(Group)));
}catch(System.Exception){
packet.Vp((int)(0));
}
}
}else{
if((mask & 128) == 128){
packet.Vc(Owner);
packet.Vc(Group);
}
}
if((mask & 4) == 4){
packet.Vp(Permissions);
}
if(version < 4){
if((mask & 8) == 8){
packet.Vp((int)(Size / TimeMultiplier));
packet.Vp((int)(AllocationSize / TimeMultiplier));
}
}else{
if((mask & 8) == 8){
packet.Vu(Size / TimeMultiplier);
if((mask & 256) == 256){
packet.Vp(ExtendedType);
}
}
if((mask & 16) == 16){
packet.Vu(CreateTime / TimeMultiplier);
if((mask & 256) == 256){
packet.Vp(ExtendedCount);
}
}
if((mask & 32) == 32){
packet.Vu(AllocationSize / TimeMultiplier);
if((mask & 256) == 256){
packet.Vp(ExtendedFlags);
}
}
}
if(version >= 4 && (mask & 64) == 64){
packet.Vc(ExtraInfo);
}
if(version >= 5 && (mask & 512) == 512){
packet.Vp(LinkCount);
if(!(version < 6)){
packet.Vp(GroupId);
}
}
if(!(version < 6)){
if((mask & 2048) == 2048){
packet.Va(Uid);
}
if((mask & 4096) == 4096){
packet.Vc(ExtendedValue);
}
if((mask & 8192) == 8192){
packet.Vp(AclFlag);
}
if((mask & 16384) == 16384){
packet.Vc(AclData);
}
}
}
public string ToPermissionString(){
byte[] chars = (byte[])(StringHelper.Ay(""));
if(DirectoryFlag == true || GetVersion() == 2) chars[0] = 100;
if(SymlinkFlag == true || GetVersion() == 3) chars[0] = 108;
for(int bit=(int)(256), index=(int)(1); bit > 0; bit/=2, index++){
if(!((bit & Permissions) == bit)) chars[index] = 45;
}
return StringHelper.AI(chars);
}
public int GetFlags(){
return Flags;
}
public void SetFlags(int value){
Flags = value;
}
public long GetSize(){
return Size;
}
public void SetSize(long value){
Size = value;
}
public int GetExtendedType(){
return ExtendedType;
}
public void SetExtendedType(int value){
ExtendedType = value;
}
public string GetExtraInfo(){
return ExtraInfo;
}
public void SetExtraInfo(string value){
ExtraInfo = value;
}
public long GetAccessTime(){
return AccessTime;
}
public void SetAccessTime(long value){
AccessTime = value;
}
public int GetLinkCount(){
return LinkCount;
}
public void SetLinkCount(int value){
LinkCount = value;
}
public int GetGroupId(){
return GroupId;
}
public void SetGroupId(int value){
GroupId = value;
}
public long GetCreateTime(){
return CreateTime;
}
public void SetCreateTime(long value){
CreateTime = value;
}
public int GetExtendedCount(){
return ExtendedCount;
}
public void SetExtendedCount(int value){
ExtendedCount = value;
}
public long GetModifiedTime(){
return ModifiedTime;
}
public void SetModifiedTime(long value){
ModifiedTime = value;
}
public int GetVersion(){
return Version;
}
public void SetVersion(int value){
Version = value;
}
public string GetGroup(){
return Group;
}
public void SetGroup(string value){
Group = value;
}
public bool IsDirectory(){
return DirectoryFlag;
}
public bool IsSymlink(){
return SymlinkFlag;
}
public int GetAclFlag(){
return AclFlag;
}
public void SetAclFlag(int value){
AclFlag = value;
}
public string GetAclData(){
return AclData;
}
public void SetAclData(string value){
AclData = value;
}
public string GetExtendedValue(){
return ExtendedValue;
}
public void SetExtendedValue(string value){
ExtendedValue = value;
}
public long GetAllocationSize(){
return AllocationSize;
}
public void SetAllocationSize(long value){
AllocationSize = value;
}
public int GetExtendedFlags(){
return ExtendedFlags;
}
public void SetExtendedFlags(int value){
ExtendedFlags = value;
}
public string GetOwner(){
return Owner;
}
public void SetOwner(string value){
Owner = value;
}
public int GetPermissions(){
return Permissions;
}
public void SetPermissions(int value){
Permissions = value;
}
public string GetPermissionOctal(){
return System.Convert.ToString(Permissions, 8);
}
public void SetPermissionOctal(string value){
if(StringHelper.AN(value)){
Permissions = (int)(0);
}else Permissions = System.Convert.ToInt32(value, 8);
}
public int GetUid(){
return Uid;
}
public void SetUid(int value){
Uid = value;
}
public object Clone(){
return MemberwiseClone();
}
}
}

namespace SftpClient{
internal sealed class SftpServer: SshServer{
private IFileOps listener = null;
public SftpServer(object owner, object context): base(owner, context){
if(owner is IFileOps){
listener = (IFileOps)(owner);
}
InitDefaults();
}
private void InitDefaults(){
protocolVersion = (int)(3);
rootDirectory = "";
serverEol = "\r\n";
this.kG((int)(262144));
this.kD((int)(262144));
a((bool)(true));
}
public override void SetActive(bool active){
if(active == ((TcpServer)this).IsListening()){
}else{
if(active == true){
if(rootDirectory != null && rootDirectory.Length > 0 && !FileHelpers.IsDirectoryPath(rootDirectory)){
throw new EngineException(2001, "The path specified by RootDirectory is not valid: (" + rootDirectory + ").");
}
}
base.SetActive(active);
}
}
public override void SetListener(object value){
if(value is IFileOps){
listener = (IFileOps)(value);
}
}
public SftpSession3 GetHandle(string connectionId){
return (SftpSession3)(M(connectionId));
}
public int GetProtocolVersion(){
return protocolVersion;
}
public void SetProtocolVersion(int version){
if(!(version > 0)){
version = (int)(1);
} else if(version > 6){
version = (int)(6);
}
protocolVersion = version;
}
private int protocolVersion = (int)(3);
public string GetServerEol(){
return serverEol;
}
public void SetServerEol(string eol){
serverEol = eol;
}
private string rootDirectory = "";
public string GetRootDirectory(){
return rootDirectory;
}
public void SetRootDirectory(string path){
if(path == null){
path = "";
}
rootDirectory = path;
}
private string serverEol = "\r\n";
private bool unixStyleDateFormat = (bool)(false);
public bool GetUnixStyleDateFormat(){
return unixStyleDateFormat;
}
public void SetUserPublicKeys(string connectionId, string[] keys){
SftpSession3 session = (SftpSession3)(M(connectionId));
if(session != null){
session.SetExtensions(keys);
}
}
public override void Reset(){
base.Reset();
InitDefaults();
}
protected internal override string HandleSetting(ChannelRequest request){
if(request.a("ProtocolVersion")){
if(request.U()){
return (this.GetProtocolVersion()).ToString();
}else this.SetProtocolVersion(request.V());
} else if(request.a("ServerEOL")){
if(request.U()){
return this.GetServerEol();
}else this.SetServerEol(request.P());
} else if(request.a("LongName")){
string connectionId = request.e();
SftpSession3 session = GetHandle(connectionId);
if(session != null){
if(request.U()){
return session.GetLastPath();
}else session.SetLastPath(request.P());
}
} else if(request.a("DirListBufferSize")){
string connectionId = request.e();
SftpSession3 session = GetHandle(connectionId);
if(session != null){
if(request.U()){
return (session.GetMaxBatchSize()).ToString();
}else session.SetMaxBatchSize(request.V());
}
} else if(request.a("SFTPErrorMessage") || request.a("StatusDescription")){
string connectionId = request.e();
SftpSession3 session = GetHandle(connectionId);
if(session != null){
if(request.U()){
return session.GetErrorText();
}else session.SetErrorText(request.P());
}
} else if(request.a("RestrictUserToHomeDir")){
string connectionId = request.e();
SftpSession3 session = GetHandle(connectionId);
if(session != null){
if(request.U()){
return (session.GetConnectionName()).ToString();
}else session.SetRestrictToRoot(request.D());
}
} else if(request.a("RootDirectory") || request.a("UserRootDirectory")){
string connectionId = request.e();
SftpSession3 session = GetHandle(connectionId);
if(session != null){
if(request.U()){
return session.GetCurrentDirectory();
}else session.SetPendingOutput(request.P());
}
} else if(request.a("ResolveOwnerAndGroup")){
string connectionId = request.e();
SftpSession3 session = GetHandle(connectionId);
if(session != null){
if(request.U()){
return (session.GetPassword()).ToString();
}else session.SetAllowWrite(request.D());
}
} else if(request.a("UnixStyleDateFormat")){
if(request.U()) return (unixStyleDateFormat).ToString();
unixStyleDateFormat = request.D();
}else
{
return base.HandleSetting(request);
}

return "";
}
protected internal override ClientConnection2 CreateConnection(System.Net.Sockets.Socket socket, string connectionId){
SftpSession3 connection = (SftpSession3)(new SftpSession3(this, socket, connectionId));
connection.pN(Q());
connection.pM(h());
connection.pD(a());
connection.pk(k());
connection.pW(U());
connection.pQ(this.W());
string[] algorithms = (string[])(this.N());
if(algorithms.Length == 0){
throw new EngineException(1005, "The specified certificate does not support any configured SSHPublicKeyAlgorithms.");
}
connection.pC(algorithms);
connection.pb(this.xx());
connection.pt(this.xt());
connection.pz(this.xE());
connection.SetMaxVersion(this.GetProtocolVersion());
connection.SetPendingOutput(this.GetRootDirectory());
connection.dR("LogDebug=" + (xg()).ToString());
connection.dK(dR());
connection.L(xB());
connection.yk(this.xs());
connection.f(xa());
connection.b(this.xy());
connection.D(this.xQ());
connection.y(xc());
connection.C(this.xh());
connection.X(this.xR());
return connection;
}
protected internal override void OnConnectionRequest(string address, int port, bool[] accept){
if(listener != null){
listener.FireConnectionRequest(address, port, accept);
}
}
protected internal override void OnError(string connectionId, int errorCode, string description){
if(listener != null){
listener.FireError(connectionId, errorCode, description);
}
}
public override void OnUserAuthenticated(string connectionId, string user){
base.OnUserAuthenticated(connectionId, user);
mn(user);
}
public override void OnAuthRequest(string connectionId, string user, string service, string authMethod, string authParam, bool[] accept, bool[] partialSuccess, string[] availableMethods, string keyAlgorithm){
SftpSession3 session = (SftpSession3)(b()[(object)(connectionId)]);
string[] homeDirectory = (string[])(new string[]{""});
FireAuthRequest(connectionId, user, service, authMethod, authParam, accept, partialSuccess, availableMethods, homeDirectory, keyAlgorithm);
if(accept[0] == true){
session.SetRootDirectory(homeDirectory[0]);
session.SetActiveDirectory(user);
}
}
public void FireAuthRequest(string connectionId, string user, string service, string authMethod, string authParam, bool[] accept, bool[] partialSuccess, string[] availableMethods, string[] homeDirectory, string keyAlgorithm){
if(listener != null){
listener.FireSSHUserAuthRequest(connectionId, user, service, authMethod, authParam, accept, partialSuccess, availableMethods, homeDirectory, keyAlgorithm);
}
}
public override void OnOpenChannel(string connectionId, string channelId, string service, byte[] data, bool[] accept){
LogInfo(connectionId, "Received open channel request for " + service + " service.");
if(StringHelper.hF(service, "session")){
accept[0] = (bool)(true);
}else
accept[0] = (bool)(false);

}
public override void OnGlobalRequest(string connectionId, string request, byte[] data){
base.OnGlobalRequest(connectionId, request, data);
}
public override void OnChannelRequest(string connectionId, string channelId, string requestType, byte[] packet, bool[] accept){
if(StringHelper.hF(requestType, "subsystem") == true){
ByteReader reader = new ByteReader(packet);
reader.t();
reader.N();
reader.AW();
reader.y();
string subsystem = reader.AW();
SftpSession3 session = GetHandle(connectionId);
LogInfo(connectionId, "Received channel request for subsystem " + subsystem + ".");
if(StringHelper.hF(subsystem, "sftp")){
if(session.GetEndpoint().Length == 0) session.SetEndpoint(channelId);
accept[0] = (bool)(true);
return;
}
}
LogInfo(connectionId, "Received channel request for " + requestType + " .");
accept[0] = (bool)(false);
}
public override void OnChannelData(string connectionId, string channelId, string dataType, byte[] data){
base.OnChannelData(connectionId, channelId, dataType, data);
}
public override void OnServiceRequest(string connectionId, string service, bool[] accept){
LogInfo(connectionId, "Received request for service " + service + ".");
if(StringHelper.hF(service, "ssh-userauth")){
accept[0] = (bool)(true);
}else
accept[0] = (bool)(false);
}
public void LogInfo(string connectionId, string message){
OnStatus(connectionId, message);
OnLog(connectionId, (int)(1), message, "Info");
}
public override void OnStatus(string connectionId, string message){
if(listener != null){
listener.FireSSHStatus(connectionId, message);
}
}
public override void OnLog(string connectionId, int logLevel, string message, string logType){
if(listener != null){
listener.FireLog(connectionId, logLevel, message, logType);
}
}
public override void OnDisconnecting(string connectionId, SshChannel3 channel){
base.OnDisconnecting(connectionId, channel);
this.t((bool)(false), (bool)(false));
}
public override void OnConnected(string connectionId, int statusCode, string description, int[] codes, string[] values, string[] names, string[] details){
base.OnConnected(connectionId, statusCode, description, codes, values, names, details);
if(listener != null){
listener.FireConnected(connectionId, statusCode, description, codes, values, names, details);
}
}
protected internal override void OnDisconnected(string connectionId, int statusCode, string description){
base.OnDisconnected(connectionId, statusCode, description);
if(listener != null){
listener.FireDisconnected(connectionId, statusCode, description);
}
}
public void FireResolvePath(string connectionId, string user, string path, int operation, string[] realPath, int[] statusCode){
if(listener != null){
listener.FireResolvePath(connectionId, user, path, operation, realPath, statusCode);
}
}
public void FireDirList(string connectionId, string user, string path, bool beforeExec, int[] statusCode){
if(listener != null){
listener.FireDirList(connectionId, user, path, beforeExec, statusCode);
}
}
public void FireFileClose(string connectionId, string user, string path, string handle, int[] statusCode){
if(listener != null){
listener.FireFileClose(connectionId, user, path, handle, statusCode);
}
}
public void FireGetAttributes(string connectionId, string user, string path, int flags, SftpAttributes attributes, int[] statusCode){
if(listener != null){
int[] version = (int[])(new int[]{attributes.GetVersion()});
long[] modifiedTime = (long[])(new long[]{attributes.GetModifiedTime()});
string[] owner = (string[])(new string[]{attributes.GetOwner()});
string[] group = (string[])(new string[]{attributes.GetGroup()});
int[] permissions = (int[])(new int[]{attributes.GetPermissions()});
long[] size = (long[])(new long[]{attributes.GetSize()});
long[] createTime = (long[])(new long[]{attributes.GetCreateTime()});
long[] allocationSize = (long[])(new long[]{attributes.GetAllocationSize()});
int[] linkCount = (int[])(new int[]{attributes.GetLinkCount()});
int[] groupId = (int[])(new int[]{attributes.GetGroupId()});
string[] attributeText = (string[])(new string[]{FileHelpers.BuildAttributeString(attributes)});
listener.FireGetAttributes(connectionId, user, path, flags, version, modifiedTime, owner, group, permissions, size, createTime, allocationSize, linkCount, groupId, attributeText, statusCode);
if(statusCode[0] == (int)(0)){
attributes.SetVersion(version[0]);
attributes.SetModifiedTime(modifiedTime[0]);
attributes.SetOwner(owner[0]);
attributes.SetGroup(group[0]);
attributes.SetPermissions(permissions[0]);
attributes.SetSize(size[0]);
attributes.SetCreateTime(createTime[0]);
attributes.SetAllocationSize(allocationSize[0]);
attributes.SetLinkCount(linkCount[0]);
attributes.SetGroupId(groupId[0]);
FileHelpers.ParseAttributes(attributes, attributeText[0]);
}
}
}
public void FireDirCreate(string connectionId, string user, string path, SftpAttributes attributes, bool beforeExec, int[] statusCode){
if(listener != null){
listener.FireDirCreate(connectionId, user, path, attributes.GetVersion(), attributes.GetModifiedTime(), attributes.GetOwner(), attributes.GetGroup(), attributes.GetPermissions(), attributes.GetSize(), attributes.GetCreateTime(), attributes.GetAllocationSize(), attributes.GetLinkCount(), attributes.GetGroupId(), FileHelpers.BuildAttributeString(attributes), beforeExec, statusCode);
}
}
public void FireDirRemove(string connectionId, string user, string path, bool beforeExec, int[] statusCode){
if(listener != null){
listener.FireDirRemove(connectionId, user, path, beforeExec, statusCode);
}
}
public void FireSetAttributes(string connectionId, string user, string path, SftpAttributes attributes, bool beforeExec, int[] statusCode){
if(listener != null){
listener.FireSetAttributes(connectionId, user, path, attributes.GetVersion(), attributes.GetModifiedTime(), attributes.GetOwner(), attributes.GetGroup(), attributes.GetPermissions(), attributes.GetSize(), attributes.GetCreateTime(), attributes.GetAllocationSize(), attributes.GetLinkCount(), attributes.GetGroupId(), FileHelpers.BuildAttributeString(attributes), beforeExec, statusCode);
}
}
public void FireFileOpen(string connectionId, string user, string path, int desiredAccess, int flags, SftpAttributes attributes, string[] handle, bool beforeExec, int[] statusCode){
if(listener != null){
listener.FireFileOpen(connectionId, user, path, desiredAccess, flags, attributes.GetVersion(), attributes.GetModifiedTime(), attributes.GetOwner(), attributes.GetGroup(), attributes.GetPermissions(), attributes.GetSize(), attributes.GetCreateTime(), attributes.GetAllocationSize(), attributes.GetLinkCount(), attributes.GetGroupId(), FileHelpers.BuildAttributeString(attributes), handle, beforeExec, statusCode);
}
}
public void FireFileRead(string connectionId, string user, string handle, long offset, int length, int[] statusCode){
if(listener != null){
listener.FireFileRead(connectionId, user, handle, offset, length, statusCode);
}
}
public void FireFileWrite(string connectionId, string user, string handle, long offset, bool beforeExec, int[] statusCode){
if(listener != null){
listener.FireFileWrite(connectionId, user, handle, offset, beforeExec, statusCode);
}
}
public void FireFileRename(string connectionId, string user, string path, string newPath, int flags, bool beforeExec, int[] statusCode){
if(listener != null){
listener.FireFileRename(connectionId, user, path, newPath, flags, beforeExec, statusCode);
}
}
public void FireFileRemove(string connectionId, string user, string path, bool beforeExec, int[] statusCode){
if(listener != null){
listener.FireFileRemove(connectionId, user, path, beforeExec, statusCode);
}
}
}
}
