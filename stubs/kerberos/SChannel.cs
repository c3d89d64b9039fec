// Stand-in for the outside assembly's SChannel layer that the library's native TLS stream
// (SecureStream) runs on: Windows SSPI (secur32.dll) and the certificate chain API (crypt32.dll),
// with the members the library calls. Off Windows these DLLs are missing and the calls fail.
// Buffer convention of this stand-in: after GetSecurityContext/DecryptData the SecBuffer array
// holds offsets into the caller's byte array (pvBuffer), which SaveExtra/LocateData read.
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;

namespace nsoftware.Sys.Internal.Public {
  /// <summary>An SSPI credentials or context handle.</summary>
  [StructLayout(LayoutKind.Sequential)]
  public sealed class SecHandle {
    public IntPtr dwLower;
    public IntPtr dwUpper;
  }

  [StructLayout(LayoutKind.Sequential)]
  public struct SecBuffer {
    public int cbBuffer;
    public uint BufferType;
    public IntPtr pvBuffer;
  }

  [StructLayout(LayoutKind.Sequential)]
  public struct SecBufferDesc {
    public int ulVersion;
    public int cBuffers;
    public IntPtr pBuffers;
  }

  [StructLayout(LayoutKind.Sequential)]
  public struct SecPkgContext_StreamSizes {
    public int cbHeader, cbTrailer, cbMaximumMessage, cBuffers, cbBlockSize;
  }

  [StructLayout(LayoutKind.Sequential)]
  public struct SecPkgContext_ConnectionInfo {
    public uint dwProtocol, aiCipher, dwCipherStrength, aiHash, dwHashStrength, aiExch, dwExchStrength;
  }

  [StructLayout(LayoutKind.Sequential)]
  public struct SecPkgContext_SessionInfo {
    public uint dwFlags;
    public uint cbSessionId;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)] public byte[] rgbSessionId;
  }

  [StructLayout(LayoutKind.Sequential)]
  public struct CERT_CHAIN_POLICY_STATUS {
    public int cbSize;
    public uint dwError;
    public int lChainIndex, lElementIndex;
    public IntPtr pvExtraPolicyStatus;
  }

  /// <summary>A failed system call, with the system's text for its code.</summary>
  public class NSSystemException : Exception {
    public int Code;
    public NSSystemException(int code) : base(NSSystem.FormatMessage(code)) { Code = code; }
  }

  public static class NSSystem {
    public static string FormatMessage(int code) { return new Win32Exception(code).Message + " (0x" + code.ToString("X8") + ")"; }
    public static string FormatLastError() { return FormatMessage(Marshal.GetLastWin32Error()); }
  }

  public static class RtlLib {
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    private struct OSVERSIONINFOEX {
      public int dwOSVersionInfoSize, dwMajorVersion, dwMinorVersion, dwBuildNumber, dwPlatformId;
      [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)] public string szCSDVersion;
      public short wServicePackMajor, wServicePackMinor, wSuiteMask;
      public byte wProductType, wReserved;
    }
    [DllImport("ntdll.dll")]
    private static extern int RtlGetVersion(ref OSVERSIONINFOEX info);

    /// <summary>The NT version, major in the high 16 bits and minor in the low 16.</summary>
    public static int GetWin32NTVersion() {
      OSVERSIONINFOEX info = new OSVERSIONINFOEX();
      info.dwOSVersionInfoSize = Marshal.SizeOf(typeof(OSVERSIONINFOEX));
      int status = RtlGetVersion(ref info);
      if (status != 0) throw new NSSystemException(status);
      return (info.dwMajorVersion << 16) | (info.dwMinorVersion & 0xFFFF);
    }
  }

  public static class WinSSL {
    [DllImport("secur32.dll")] private static extern int DeleteSecurityContext(ref SecHandleValue context);
    [DllImport("secur32.dll")] private static extern int FreeCredentialsHandle(ref SecHandleValue credential);
    [DllImport("crypt32.dll")] public static extern void CertFreeCertificateChain(IntPtr chainContext);
    [DllImport("crypt32.dll")] public static extern bool CertFreeCertificateContext(IntPtr certContext);

    public static int DeleteSecurityContext(SecHandle context) { SecHandleValue value = SecHandleValue.Of(context); return DeleteSecurityContext(ref value); }
    public static int FreeCredentialsHandle(SecHandle credential) { SecHandleValue value = SecHandleValue.Of(credential); return FreeCredentialsHandle(ref value); }
  }

  [StructLayout(LayoutKind.Sequential)]
  internal struct SecHandleValue {
    public IntPtr Lower, Upper;
    public static SecHandleValue Of(SecHandle handle) {
      SecHandleValue value = new SecHandleValue();
      if (handle != null) { value.Lower = handle.dwLower; value.Upper = handle.dwUpper; }
      return value;
    }
    public void CopyTo(SecHandle handle) { handle.dwLower = Lower; handle.dwUpper = Upper; }
  }

  /// <summary>The certificate side: credentials for SChannel and CERT_CONTEXT fields.</summary>
  public static class CertLib {
    [StructLayout(LayoutKind.Sequential)]
    private struct SCHANNEL_CRED {
      public int dwVersion, cCreds;
      public IntPtr paCred, hRootStore;
      public int cMappers;
      public IntPtr aphMappers;
      public int cSupportedAlgs;
      public IntPtr palgSupportedAlgs;
      public int grbitEnabledProtocols, dwMinimumCipherStrength, dwMaximumCipherStrength, dwSessionLifespan, dwFlags, dwCredFormat;
    }
    [DllImport("secur32.dll", CharSet = CharSet.Unicode)]
    private static extern int AcquireCredentialsHandle(string principal, string package, int use, IntPtr logonId, ref SCHANNEL_CRED data, IntPtr getKey, IntPtr getKeyArgument, ref SecHandleValue credential, out long expiry);

    private static readonly string[] AlgorithmNames = { "CALG_AES_128", "CALG_AES_192", "CALG_AES_256", "CALG_AES", "CALG_3DES", "CALG_DES", "CALG_RC4", "CALG_RC2", "CALG_MD5", "CALG_SHA1", "CALG_SHA_256", "CALG_SHA_384", "CALG_SHA_512", "CALG_RSA_KEYX", "CALG_DH_EPHEM", "CALG_ECDH_EPHEM", "CALG_ECDH", "CALG_ECDSA" };
    private static readonly int[] AlgorithmIds = { 0x660e, 0x660f, 0x6610, 0x6611, 0x6603, 0x6601, 0x6801, 0x6602, 0x8003, 0x8004, 0x800c, 0x800d, 0x800e, 0xa400, 0xaa02, 0xae06, 0xaa05, 0x2203 };

    /// <summary>
    /// SChannel credentials: protocols are SP_PROT_* bits, strongCrypto sets SCH_USE_STRONG_CRYPTO,
    /// minimumStrength the minimum cipher strength, cipherSpec a list of CALG_* names (empty or
    /// "*": the system's), certificateContext the local certificate (none: IntPtr.Zero).
    /// </summary>
    public static SecHandle AcquireCredentials(int protocols, bool isClient, bool requireClientCert, bool strongCrypto, int minimumStrength, string cipherSpec, string storeName, IntPtr certificateContext, object reserved) {
      SCHANNEL_CRED data = new SCHANNEL_CRED();
      data.dwVersion = 4;
      data.grbitEnabledProtocols = protocols & (isClient ? 0xAAAA : 0x5555);
      data.dwMinimumCipherStrength = minimumStrength;
      data.dwFlags = (isClient ? 0x8 | 0x10 : 0) | (strongCrypto ? 0x00400000 : 0);
      IntPtr certificates = IntPtr.Zero, algorithms = IntPtr.Zero;
      try {
        if (certificateContext != IntPtr.Zero) {
          certificates = Marshal.AllocHGlobal(IntPtr.Size);
          Marshal.WriteIntPtr(certificates, certificateContext);
          data.cCreds = 1;
          data.paCred = certificates;
        }
        if (!string.IsNullOrEmpty(cipherSpec) && cipherSpec.Trim() != "*") {
          string[] names = cipherSpec.ToUpperInvariant().Split(',');
          algorithms = Marshal.AllocHGlobal(4 * names.Length);
          foreach (string name in names) {
            int index = Array.IndexOf(AlgorithmNames, name.Trim());
            if (index >= 0) Marshal.WriteInt32(algorithms, 4 * data.cSupportedAlgs++, AlgorithmIds[index]);
          }
          data.palgSupportedAlgs = algorithms;
        }
        SecHandleValue handle = new SecHandleValue();
        long expiry;
        int status = AcquireCredentialsHandle(null, "Microsoft Unified Security Protocol Provider", isClient ? 2 : 1, IntPtr.Zero, ref data, IntPtr.Zero, IntPtr.Zero, ref handle, out expiry);
        if (status != 0) throw new NSSystemException(status);
        SecHandle result = new SecHandle();
        handle.CopyTo(result);
        return result;
      } finally {
        if (certificates != IntPtr.Zero) Marshal.FreeHGlobal(certificates);
        if (algorithms != IntPtr.Zero) Marshal.FreeHGlobal(algorithms);
      }
    }

    /// <summary>The certificate's DER bytes (CERT_CONTEXT pbCertEncoded/cbCertEncoded).</summary>
    public static byte[] GetDEREncoded(IntPtr certContext) {
      if (certContext == IntPtr.Zero) return null;
      IntPtr data = Marshal.ReadIntPtr(certContext, IntPtr.Size);
      int length = Marshal.ReadInt32(certContext, 2 * IntPtr.Size);
      byte[] result = new byte[length];
      Marshal.Copy(data, result, 0, length);
      return result;
    }

    public static string GetSubject(IntPtr certContext) { return new X509Certificate2(GetDEREncoded(certContext)).Subject; }
    public static string GetIssuer(IntPtr certContext) { return new X509Certificate2(GetDEREncoded(certContext)).Issuer; }
  }

  /// <summary>Walks a CERT_CHAIN_CONTEXT: its simple chains and their elements' certificates.</summary>
  public static class CertMgrLib {
    [StructLayout(LayoutKind.Sequential)]
    private struct CERT_CHAIN_PARA { public int cbSize; public int dwType; public int cUsageIdentifier; public IntPtr rgpszUsageIdentifier; }
    [DllImport("crypt32.dll", SetLastError = true)]
    private static extern bool CertGetCertificateChain(IntPtr engine, IntPtr certContext, IntPtr time, IntPtr additionalStore, ref CERT_CHAIN_PARA para, int flags, IntPtr reserved, out IntPtr chainContext);

    public static IntPtr GetChainContext(IntPtr certContext, int flags) {
      CERT_CHAIN_PARA para = new CERT_CHAIN_PARA();
      para.cbSize = Marshal.SizeOf(typeof(CERT_CHAIN_PARA));
      // CERT_CONTEXT.hCertStore: the store the peer's certificates came in.
      IntPtr store = Marshal.ReadIntPtr(certContext, 4 * IntPtr.Size);
      IntPtr chain;
      if (!CertGetCertificateChain(IntPtr.Zero, certContext, IntPtr.Zero, store, ref para, flags, IntPtr.Zero, out chain)) throw new NSSystemException(Marshal.GetLastWin32Error());
      return chain;
    }

    // CERT_CHAIN_CONTEXT and CERT_SIMPLE_CHAIN both hold a count at offset 12 and an array of
    // pointers at offset 16; CERT_CHAIN_ELEMENT holds pCertContext after its cbSize.
    public static int GetChainCount(IntPtr chainContext) { return Marshal.ReadInt32(chainContext, 12); }
    public static IntPtr GetChain(IntPtr chainContext) { return Marshal.ReadIntPtr(chainContext, 16); }
    public static IntPtr GetNextChain(IntPtr chain) { return chain + IntPtr.Size; }
    public static int GetChainElemCount(IntPtr chain) { return Marshal.ReadInt32(Marshal.ReadIntPtr(chain), 12); }
    public static IntPtr GetChainElem(IntPtr chain) { return Marshal.ReadIntPtr(Marshal.ReadIntPtr(chain), 16); }
    public static IntPtr GetNextChainElem(IntPtr element) { return element + IntPtr.Size; }
    public static IntPtr GetCertContext(IntPtr element) {
      IntPtr item = Marshal.ReadIntPtr(element);
      return item == IntPtr.Zero ? IntPtr.Zero : Marshal.ReadIntPtr(item, IntPtr.Size);
    }
  }

  /// <summary>The SChannel handshake, record and alert calls on a byte array.</summary>
  public static class SSLSockFilter {
    private const uint SECBUFFER_EMPTY = 0, SECBUFFER_DATA = 1, SECBUFFER_TOKEN = 2, SECBUFFER_EXTRA = 5, SECBUFFER_STREAM_TRAILER = 6, SECBUFFER_STREAM_HEADER = 7;

    [DllImport("secur32.dll", CharSet = CharSet.Unicode)]
    private static extern int InitializeSecurityContext(ref SecHandleValue credential, IntPtr context, string target, uint flags, int reserved1, int dataRepresentation, IntPtr input, int reserved2, ref SecHandleValue newContext, ref SecBufferDesc output, out uint attributes, out ulong expiry);
    [DllImport("secur32.dll")]
    private static extern int AcceptSecurityContext(ref SecHandleValue credential, IntPtr context, ref SecBufferDesc input, uint flags, int dataRepresentation, ref SecHandleValue newContext, ref SecBufferDesc output, out uint attributes, out ulong expiry);
    [DllImport("secur32.dll")] private static extern int EncryptMessage(ref SecHandleValue context, int qop, ref SecBufferDesc message, int sequence);
    [DllImport("secur32.dll")] private static extern int DecryptMessage(ref SecHandleValue context, ref SecBufferDesc message, int sequence, IntPtr qop);
    [DllImport("secur32.dll")] private static extern int ApplyControlToken(ref SecHandleValue context, ref SecBufferDesc input);
    [DllImport("secur32.dll", EntryPoint = "QueryContextAttributesW")] private static extern int QueryContextAttributes(ref SecHandleValue context, int attribute, IntPtr buffer);
    [DllImport("secur32.dll", EntryPoint = "FreeContextBuffer")] private static extern int FreeBuffer(IntPtr buffer);
    [DllImport("crypt32.dll", SetLastError = true)]
    private static extern bool CertVerifyCertificateChainPolicy(IntPtr policy, IntPtr chainContext, ref CERT_CHAIN_POLICY_PARA para, ref CERT_CHAIN_POLICY_STATUS status);

    [StructLayout(LayoutKind.Sequential)]
    private struct CERT_CHAIN_POLICY_PARA { public int cbSize; public int dwFlags; public IntPtr pvExtraPolicyPara; }
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    private struct SSL_EXTRA_CERT_CHAIN_POLICY_PARA { public int cbSize; public uint dwAuthType; public int fdwChecks; public string pwszServerName; }

    // A descriptor over buffers held in unmanaged memory for the length of one call.
    private sealed class Buffers : IDisposable {
      public SecBufferDesc Desc;
      private readonly IntPtr memory;
      public Buffers(SecBuffer[] items) {
        int size = Marshal.SizeOf(typeof(SecBuffer));
        memory = Marshal.AllocHGlobal(size * items.Length);
        for (int index = 0; index < items.Length; index++) Marshal.StructureToPtr(items[index], memory + index * size, false);
        Desc.ulVersion = 0;
        Desc.cBuffers = items.Length;
        Desc.pBuffers = memory;
      }
      public SecBuffer this[int index] { get { return (SecBuffer)Marshal.PtrToStructure(memory + index * Marshal.SizeOf(typeof(SecBuffer)), typeof(SecBuffer)); } }
      public void Dispose() { Marshal.FreeHGlobal(memory); }
    }

    private static SecBuffer Buffer(uint type, IntPtr data, int length) {
      SecBuffer buffer = new SecBuffer();
      buffer.BufferType = type;
      buffer.pvBuffer = data;
      buffer.cbBuffer = length;
      return buffer;
    }

    private static SecHandleValue Context(SecHandle context) { return SecHandleValue.Of(context); }

    /// <summary>A client handshake step without peer input (the ClientHello, a renegotiation or the close/alert token); alpn: an application-protocols buffer of alpnType.</summary>
    public static int InitalizeSecurityContext(SecHandle credential, string target, uint flags, ref uint attributes, ref ulong expiry, ref SecHandle context, byte[] alpn, uint alpnType, ref SecBuffer output) {
      SecHandleValue credentialValue = SecHandleValue.Of(credential), contextValue = Context(context), newContext = contextValue;
      GCHandle pin = alpn != null ? GCHandle.Alloc(alpn, GCHandleType.Pinned) : default(GCHandle);
      try {
        using (Buffers outputs = new Buffers(new SecBuffer[] { Buffer(SECBUFFER_TOKEN, IntPtr.Zero, 0) }))
        using (Buffers inputs = new Buffers(new SecBuffer[] { Buffer(alpnType, alpn != null ? pin.AddrOfPinnedObject() : IntPtr.Zero, alpn != null ? alpn.Length : 0) })) {
          IntPtr inputDesc = IntPtr.Zero, contextPointer = IntPtr.Zero;
          GCHandle descPin = default(GCHandle), contextPin = default(GCHandle);
          try {
            if (alpn != null) { descPin = GCHandle.Alloc(inputs.Desc, GCHandleType.Pinned); inputDesc = descPin.AddrOfPinnedObject(); }
            if (context != null) { contextPin = GCHandle.Alloc(contextValue, GCHandleType.Pinned); contextPointer = contextPin.AddrOfPinnedObject(); }
            int status = InitializeSecurityContext(ref credentialValue, contextPointer, target, flags, 0, 0, inputDesc, 0, ref newContext, ref outputs.Desc, out attributes, out expiry);
            if (context == null) context = new SecHandle();
            newContext.CopyTo(context);
            output = outputs[0];
            return status;
          } finally {
            if (descPin.IsAllocated) descPin.Free();
            if (contextPin.IsAllocated) contextPin.Free();
          }
        }
      } finally {
        if (pin.IsAllocated) pin.Free();
      }
    }

    /// <summary>
    /// A handshake step on the peer's bytes buffer[decryptedLength..bufferedLength): the server
    /// side accepts, the client side initializes. input gets the input region and any extra bytes.
    /// </summary>
    public static int GetSecurityContext(byte[] buffer, SecBuffer[] input, uint flags, SecHandle credential, bool server, int bufferedLength, int decryptedLength, ref SecBuffer output, ref SecHandle context, ref uint attributes, ref ulong expiry) {
      SecHandleValue credentialValue = SecHandleValue.Of(credential), contextValue = Context(context), newContext = contextValue;
      GCHandle pin = GCHandle.Alloc(buffer, GCHandleType.Pinned);
      GCHandle contextPin = GCHandle.Alloc(contextValue, GCHandleType.Pinned);
      try {
        IntPtr start = pin.AddrOfPinnedObject() + decryptedLength;
        int length = bufferedLength - decryptedLength;
        IntPtr contextPointer = context != null ? contextPin.AddrOfPinnedObject() : IntPtr.Zero;
        using (Buffers inputs = new Buffers(new SecBuffer[] { Buffer(SECBUFFER_TOKEN, start, length), Buffer(SECBUFFER_EMPTY, IntPtr.Zero, 0) }))
        using (Buffers outputs = new Buffers(new SecBuffer[] { Buffer(SECBUFFER_TOKEN, IntPtr.Zero, 0) })) {
          int status;
          if (server) {
            status = AcceptSecurityContext(ref credentialValue, contextPointer, ref inputs.Desc, flags, 0, ref newContext, ref outputs.Desc, out attributes, out expiry);
          } else {
            GCHandle descPin = GCHandle.Alloc(inputs.Desc, GCHandleType.Pinned);
            try {
              status = InitializeSecurityContext(ref credentialValue, contextPointer, null, flags, 0, 0, descPin.AddrOfPinnedObject(), 0, ref newContext, ref outputs.Desc, out attributes, out expiry);
            } finally {
              descPin.Free();
            }
          }
          if (context == null) context = new SecHandle();
          newContext.CopyTo(context);
          output = outputs[0];
          input[0] = Buffer(SECBUFFER_TOKEN, (IntPtr)decryptedLength, length);
          SecBuffer extra = inputs[1];
          input[1] = Buffer(extra.BufferType, IntPtr.Zero, extra.BufferType == SECBUFFER_EXTRA ? extra.cbBuffer : 0);
          return status;
        }
      } finally {
        pin.Free();
        contextPin.Free();
      }
    }

    /// <summary>Moves the extra bytes of the last handshake step to buffer[bufferedLength..] and counts them in.</summary>
    public static void SaveExtra(byte[] buffer, SecBuffer[] input, ref int bufferedLength) {
      if (input[1].BufferType != SECBUFFER_EXTRA || input[1].cbBuffer == 0) return;
      int from = (int)input[0].pvBuffer + input[0].cbBuffer - input[1].cbBuffer;
      Array.Copy(buffer, from, buffer, bufferedLength, input[1].cbBuffer);
      bufferedLength += input[1].cbBuffer;
    }

    /// <summary>Decrypts the records in buffer[decryptedLength..bufferedLength) in place; buffers get the offsets of the data and extra parts.</summary>
    public static int DecryptData(SecBuffer[] buffers, SecHandle context, byte[] buffer, int decryptedLength, int bufferedLength) {
      SecHandleValue contextValue = Context(context);
      GCHandle pin = GCHandle.Alloc(buffer, GCHandleType.Pinned);
      try {
        IntPtr origin = pin.AddrOfPinnedObject();
        SecBuffer[] items = new SecBuffer[buffers.Length];
        items[0] = Buffer(SECBUFFER_DATA, origin + decryptedLength, bufferedLength - decryptedLength);
        for (int index = 1; index < items.Length; index++) items[index] = Buffer(SECBUFFER_EMPTY, IntPtr.Zero, 0);
        using (Buffers message = new Buffers(items)) {
          int status = DecryptMessage(ref contextValue, ref message.Desc, 0, IntPtr.Zero);
          for (int index = 0; index < buffers.Length; index++) {
            SecBuffer item = message[index];
            if (item.pvBuffer != IntPtr.Zero) item.pvBuffer = (IntPtr)((long)item.pvBuffer - (long)origin);
            buffers[index] = item;
          }
          return status;
        }
      } finally {
        pin.Free();
      }
    }

    /// <summary>Moves the decrypted data to buffer[decryptedLength..], then the extra (undecrypted) bytes behind it.</summary>
    public static void LocateData(byte[] buffer, SecBuffer[] buffers, ref int decryptedLength, ref int bufferedLength) {
      int end = decryptedLength;
      SecBuffer? extra = null;
      foreach (SecBuffer item in buffers) {
        if (item.BufferType == SECBUFFER_DATA && item.cbBuffer > 0) {
          Array.Copy(buffer, (int)item.pvBuffer, buffer, end, item.cbBuffer);
          end += item.cbBuffer;
        } else if (item.BufferType == SECBUFFER_EXTRA && item.cbBuffer > 0) {
          extra = item;
        }
      }
      int extraLength = 0;
      if (extra.HasValue) {
        extraLength = extra.Value.cbBuffer;
        Array.Copy(buffer, bufferedLength - extraLength, buffer, end, extraLength);
      }
      decryptedLength = end;
      bufferedLength = end + extraLength;
    }

    /// <summary>Encrypts buffer[header..header+length) in place into one record; returns the record length.</summary>
    public static int Encrypt(byte[] buffer, int header, int trailer, int length, SecHandle context) {
      SecHandleValue contextValue = Context(context);
      GCHandle pin = GCHandle.Alloc(buffer, GCHandleType.Pinned);
      try {
        IntPtr origin = pin.AddrOfPinnedObject();
        SecBuffer[] items = {
          Buffer(SECBUFFER_STREAM_HEADER, origin, header),
          Buffer(SECBUFFER_DATA, origin + header, length),
          Buffer(SECBUFFER_STREAM_TRAILER, origin + header + length, trailer),
          Buffer(SECBUFFER_EMPTY, IntPtr.Zero, 0)
        };
        using (Buffers message = new Buffers(items)) {
          int status = EncryptMessage(ref contextValue, 0, ref message.Desc, 0);
          if (status != 0) throw new NSSystemException(status);
          return message[0].cbBuffer + message[1].cbBuffer + message[2].cbBuffer;
        }
      } finally {
        pin.Free();
      }
    }

    private static int ApplyToken(SecHandle context, byte[] token) {
      SecHandleValue contextValue = Context(context);
      GCHandle pin = GCHandle.Alloc(token, GCHandleType.Pinned);
      try {
        using (Buffers input = new Buffers(new SecBuffer[] { Buffer(SECBUFFER_TOKEN, pin.AddrOfPinnedObject(), token.Length) })) {
          return ApplyControlToken(ref contextValue, ref input.Desc);
        }
      } finally {
        pin.Free();
      }
    }

    /// <summary>Applies the SCHANNEL_SHUTDOWN token; the next InitalizeSecurityContext gives the close_notify.</summary>
    public static int ApplyControlToken(ref SecBuffer token, ref SecHandle context) {
      return ApplyToken(context, BitConverter.GetBytes(1));
    }

    /// <summary>Builds an alert record (SCHANNEL_ALERT_TOKEN, then one handshake step) into output.</summary>
    public static int BuildAlertMessage(ref SecBuffer output, SecHandle credential, SecHandle context, uint flags, bool server, bool fatal, uint description) {
      byte[] token = new byte[12];
      BitConverter.GetBytes(2).CopyTo(token, 0);
      BitConverter.GetBytes(fatal ? 2 : 1).CopyTo(token, 4);
      BitConverter.GetBytes(description).CopyTo(token, 8);
      int status = ApplyToken(context, token);
      if (status < 0) return status;
      uint attributes = 0;
      ulong expiry = 0;
      if (!server) return InitalizeSecurityContext(credential, null, flags, ref attributes, ref expiry, ref context, null, 0, ref output);
      SecHandleValue credentialValue = SecHandleValue.Of(credential), contextValue = Context(context), newContext = contextValue;
      GCHandle contextPin = GCHandle.Alloc(contextValue, GCHandleType.Pinned);
      try {
        using (Buffers input = new Buffers(new SecBuffer[] { Buffer(SECBUFFER_EMPTY, IntPtr.Zero, 0) }))
        using (Buffers outputs = new Buffers(new SecBuffer[] { Buffer(SECBUFFER_TOKEN, IntPtr.Zero, 0) })) {
          status = AcceptSecurityContext(ref credentialValue, contextPin.AddrOfPinnedObject(), ref input.Desc, flags, 0, ref newContext, ref outputs.Desc, out attributes, out expiry);
          output = outputs[0];
          return status;
        }
      } finally {
        contextPin.Free();
      }
    }

    private static int Query<T>(SecHandle context, int attribute, ref T value) {
      SecHandleValue contextValue = Context(context);
      IntPtr memory = Marshal.AllocHGlobal(Math.Max(Marshal.SizeOf(typeof(T)), IntPtr.Size));
      try {
        int status = QueryContextAttributes(ref contextValue, attribute, memory);
        if (status == 0) value = (T)Marshal.PtrToStructure(memory, typeof(T));
        return status;
      } finally {
        Marshal.FreeHGlobal(memory);
      }
    }

    /// <summary>The peer's certificate context (SECPKG_ATTR_REMOTE_CERT_CONTEXT).</summary>
    public static int QueryContextAttributes(SecHandle context, ref IntPtr certificate) {
      SecHandleValue contextValue = Context(context);
      IntPtr memory = Marshal.AllocHGlobal(IntPtr.Size);
      try {
        int status = QueryContextAttributes(ref contextValue, 0x53, memory);
        if (status == 0) certificate = Marshal.ReadIntPtr(memory);
        return status;
      } finally {
        Marshal.FreeHGlobal(memory);
      }
    }
    public static int QueryContextAttributes(SecHandle context, ref SecPkgContext_StreamSizes sizes) { return Query(context, 4, ref sizes); }
    public static int QueryContextAttributes(SecHandle context, ref SecPkgContext_ConnectionInfo info) { return Query(context, 0x5a, ref info); }
    public static int QueryContextAttributes(SecHandle context, ref SecPkgContext_SessionInfo info) { return Query(context, 0x5d, ref info); }

    public static IntPtr GetPVBuffer(SecBuffer buffer) { return buffer.pvBuffer; }

    public static byte[] GetBuffer(SecBuffer buffer) {
      byte[] result = new byte[buffer.cbBuffer];
      if (buffer.cbBuffer > 0 && buffer.pvBuffer != IntPtr.Zero) Marshal.Copy(buffer.pvBuffer, result, 0, buffer.cbBuffer);
      return result;
    }

    public static void FreeContextBuffer(SecBuffer buffer) {
      if (buffer.pvBuffer != IntPtr.Zero) FreeBuffer(buffer.pvBuffer);
    }

    /// <summary>CertVerifyCertificateChainPolicy with the SSL policy for hostName; false when the call itself fails.</summary>
    public static bool VerifyCertificateChainPolicy(string hostName, IntPtr chainContext, uint authType, int policyFlags, ref CERT_CHAIN_POLICY_STATUS status) {
      SSL_EXTRA_CERT_CHAIN_POLICY_PARA extra = new SSL_EXTRA_CERT_CHAIN_POLICY_PARA();
      extra.cbSize = Marshal.SizeOf(typeof(SSL_EXTRA_CERT_CHAIN_POLICY_PARA));
      extra.dwAuthType = authType;
      extra.pwszServerName = hostName;
      IntPtr extraMemory = Marshal.AllocHGlobal(extra.cbSize);
      try {
        Marshal.StructureToPtr(extra, extraMemory, false);
        CERT_CHAIN_POLICY_PARA para = new CERT_CHAIN_POLICY_PARA();
        para.cbSize = Marshal.SizeOf(typeof(CERT_CHAIN_POLICY_PARA));
        para.dwFlags = policyFlags;
        para.pvExtraPolicyPara = extraMemory;
        status.cbSize = Marshal.SizeOf(typeof(CERT_CHAIN_POLICY_STATUS));
        // CERT_CHAIN_POLICY_SSL = 4.
        return CertVerifyCertificateChainPolicy((IntPtr)4, chainContext, ref para, ref status);
      } finally {
        Marshal.DestroyStructure(extraMemory, typeof(SSL_EXTRA_CERT_CHAIN_POLICY_PARA));
        Marshal.FreeHGlobal(extraMemory);
      }
    }
  }
}
