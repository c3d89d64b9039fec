// The DER writer under the short names the DerStreamWriter pieces call: AsnBuilder does the work.
global using DerStreamWriter = SftpClient.AsnBuilder;

namespace SftpClient {
  internal sealed partial class AsnBuilder {
    /// <summary>
    /// Each short name forwards to one AsnBuilder method. The g and b names are overloads: g()
    /// closes a sequence, g(byte[]) writes an integer, b(int, byte[]) writes a TLV and b(string) a
    /// T61 string.
    /// </summary>
    public void M() { BeginSequence(); }
    public void g() { EndSequence(); }
    public void f() { BeginSet(); }
    public void U() { EndSet(); }
    public void o(int tag) { BeginTag(tag); }
    public void L() { EndConstructed(); }
    public void b(int tag, byte[] data) { WriteTlv(tag, data); }
    public void D(int tag, byte[] data) { WriteTaggedBits(tag, data); }
    public void a(byte[] data) { WriteRaw(data); }
    public void g(byte[] data) { WriteIntegerBytes(data); }
    public void I(int value) { WriteInteger(value); }
    public void C(bool value) { WriteBoolean(value); }
    public void r() { WriteNull(); }
    public void V(byte[] data) { WriteBitString(data); }
    public void J(byte[] data) { WriteOctetString(data); }
    public void N(string text) { WriteOctetText(text); }
    public void e(string text) { WriteUtf8String(text); }
    public void h(string text) { WriteIa5String(text); }
    public void b(string text) { WriteT61String(text); }
    public void z(string text) { WriteBmpString(text); }
    public void Kx(string text) { WritePrintableString(text); }
    public void KK(string time) { WriteTime(time); }
    public void Kw(string oid) { WriteOid(oid); }
    public byte[] e() { return GetBytes(); }
    /// <summary>
    /// KS is the only static name here and needs no writer instance.
    /// </summary>
    public static bool KS(string text) { return IsPrintable(text); }
  }
}
