/*
 * Holds the state for one session and converts file attribute blocks to and from packets.
 * PacketBuffer2 pairs a byte array with a read position. SessionContext keeps per-session settings
 * and counters, plus two lists, one of packets and one of request ids, that are changed under a
 * lock on the context. SftpAttributes is built from a ByteReader or from setters and written back
 * with WriteTo. Both directions choose fields by the protocol version and by bits in Flags, so
 * they must use the same version to agree on the layout.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
namespace SftpClient{
internal sealed class PacketBuffer2{
public byte[] Data = null;
public long Position = (long)(0);
/// <summary>
/// Keeps the caller's array itself, not a copy, so later changes by the caller show through Data.
/// Position starts at 0.
/// </summary>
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
/// <summary>
/// Adds the packet through FileHelpers.InsertByPriority under a lock on this context, so it goes
/// wherever that helper places it rather than always at the end. PeekPacket and DequeuePacket then
/// work on index 0.
/// </summary>
public void EnqueuePacket(ByteReader packet){
lock(this){
FileHelpers.InsertByPriority(packet, packets);
}
}
/// <summary>
/// Reads without taking the lock, unlike the methods that change the list.
/// </summary>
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
/// <summary>
/// The id is boxed into the list. PeekRequestId and RemoveRequestId act on the first entry, so a
/// caller peeks at the head before removing it.
/// </summary>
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
/// <summary>
/// Each stream reference is set to null after handling, so a second call does nothing. IOException
/// from either call is swallowed so the output stream is still handled when the input stream fails.
/// </summary>
public void CloseStreams(){
if(InputStream != null){
try{
InputStream.Hc();
}catch(System.IO.IOException){
}
// Hn is called only while IsEnabled is true. The output stream gets only this call, never Hc.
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
/// <summary>
/// Bit 31 of Flags. Because Flags is an int, widening it to long sign-extends, so any negative
/// Flags passes this test in the constructor.
/// </summary>
public static uint ReservedFlagBit = (uint)2147483648;
/// <summary>
/// Scales sizes and the creation time. The constructor multiplies wire values by it and WriteTo
/// divides by it: a wire size of 5 becomes Size 5000, which is written back as 5.
/// </summary>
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
/// <summary>
/// Reads the fields in the order the flags and version require. Each flag bit adds its fields only
/// when set, so a wrong version shifts every later read.
/// </summary>
internal SftpAttributes(ByteReader reader, int version){
Flags = reader.N();
// From version 4 on, a value follows Flags. Its value 2 marks a directory and 3 a symlink.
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
// Below version 4, owner and group arrive as numbers and are kept as their decimal text.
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
// Masks the file-type bits (0xF000). 0x4000 marks a directory and 0xA000 a symlink.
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
// Bit 256 adds one extra int after each of the size, create-time, allocation and 32768 fields.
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
// This value and its optional int are read only to move the reader past them.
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
// Reads a count, then that many string pairs, and discards them.
for(int count=reader.N(), index=(int)(0); index < count; index++){
reader.AW();
reader.AW();
}
}
}
public void WriteTo(ByteReader packet, int version){
// Clears the bits this version cannot carry. The version 6 mask, 31741, drops 2, 1024, 32768 and
// bit 31, so no access time, skipped field or string-pair list is ever written. Version 5 keeps
// 1021, version 4 keeps 509, and older versions keep only 1, 2, 4 and 8.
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
// Empty names are stored back as "0". Text that does not parse as an int is written as 0, so "abc"
// goes out as 0.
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
// Fills the first character from the type and then walks the nine permission bits.
byte[] chars = (byte[])(StringHelper.Ay("-rwxrwxrwx")); // the ls -l mode template the loop below clears
if(DirectoryFlag == true || GetVersion() == 2) chars[0] = 100;
// Runs after the directory check, so a symlink mark replaces a directory mark.
if(SymlinkFlag == true || GetVersion() == 3) chars[0] = 108;
// The bit starts at 256 and halves down to 1 while the index goes from 1 to 9. Every permission
// bit that is not set turns its character into '-'. For Permissions 493 (octal 755) the result is
// "-rwxr-xr-x".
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
/// <summary>
/// Gives base-8 text, so 493 becomes "755".
/// </summary>
public string GetPermissionOctal(){
return System.Convert.ToString(Permissions, 8);
}
public void SetPermissionOctal(string value){
// When StringHelper.AN returns true, Permissions becomes 0. Otherwise the text is parsed as base
// 8, so "755" gives 493, and Convert.ToInt32 throws FormatException on digits such as 8 or 9.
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
/// <summary>
/// Every instance field is a value type or a string, so the shallow copy shares no state that can
/// be changed with the original.
/// </summary>
public object Clone(){
return MemberwiseClone();
}
}
}

