// Stand-in for the outside assembly the SSH library imports for Kerberos: Kerberos (or Negotiate)
// authentication through Windows SSPI (secur32.dll), with the members the library calls. Off
// Windows SSPI is missing and these calls fail with an error that says so.
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace nsoftware.Sys.Internal.Public {
  /// <summary>The last Win32 error as an exception.</summary>
  public class CSystemException : Exception {
    public CSystemException() : base(new Win32Exception(Marshal.GetLastWin32Error()).Message) {}
  }

  public sealed class Kerberos : IDisposable {
    private const int SEC_E_OK = 0;
    private const int SEC_I_CONTINUE_NEEDED = 0x00090312;
    private const uint SECPKG_CRED_OUTBOUND = 2;
    private const uint ISC_REQ_DELEGATE = 0x1, ISC_REQ_MUTUAL_AUTH = 0x2, ISC_REQ_ALLOCATE_MEMORY = 0x100, ISC_REQ_INTEGRITY = 0x10000;
    private const uint SECBUFFER_DATA = 1, SECBUFFER_TOKEN = 2;
    private const uint SECPKG_ATTR_SIZES = 0, SECPKG_ATTR_NAMES = 1;

    [StructLayout(LayoutKind.Sequential)]
    private struct SecHandle { public IntPtr Lower; public IntPtr Upper; public bool IsSet { get { return Lower != IntPtr.Zero || Upper != IntPtr.Zero; } } }

    [StructLayout(LayoutKind.Sequential)]
    private struct SecBuffer { public uint Size; public uint Type; public IntPtr Data; }

    [StructLayout(LayoutKind.Sequential)]
    private struct SecBufferDesc { public uint Version; public uint Count; public IntPtr Buffers; }

    [StructLayout(LayoutKind.Sequential)]
    private struct SecPkgContextSizes { public uint MaxToken, MaxSignature, BlockSize, SecurityTrailer; }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    private struct AuthIdentity {
      public string User; public int UserLength; public string Domain; public int DomainLength;
      public string Password; public int PasswordLength; public int Flags;
    }

    [DllImport("secur32.dll", CharSet = CharSet.Unicode)]
    private static extern int AcquireCredentialsHandle(string principal, string package, uint use, IntPtr logonId, ref AuthIdentity identity, IntPtr getKey, IntPtr getKeyArg, ref SecHandle credential, out long expiry);
    [DllImport("secur32.dll", CharSet = CharSet.Unicode, EntryPoint = "AcquireCredentialsHandle")]
    private static extern int AcquireDefaultCredentialsHandle(string principal, string package, uint use, IntPtr logonId, IntPtr identity, IntPtr getKey, IntPtr getKeyArg, ref SecHandle credential, out long expiry);
    [DllImport("secur32.dll", CharSet = CharSet.Unicode)]
    private static extern int InitializeSecurityContext(ref SecHandle credential, IntPtr context, string target, uint flags, uint reserved1, uint dataRep, IntPtr input, uint reserved2, ref SecHandle newContext, ref SecBufferDesc output, out uint attributes, out long expiry);
    [DllImport("secur32.dll", CharSet = CharSet.Unicode, EntryPoint = "InitializeSecurityContext")]
    private static extern int ContinueSecurityContext(ref SecHandle credential, ref SecHandle context, string target, uint flags, uint reserved1, uint dataRep, ref SecBufferDesc input, uint reserved2, ref SecHandle newContext, ref SecBufferDesc output, out uint attributes, out long expiry);
    [DllImport("secur32.dll")]
    private static extern int MakeSignature(ref SecHandle context, uint qop, ref SecBufferDesc message, uint sequence);
    [DllImport("secur32.dll", EntryPoint = "VerifySignature")]
    private static extern int SspiVerifySignature(ref SecHandle context, ref SecBufferDesc message, uint sequence, out uint qop);
    [DllImport("secur32.dll", EntryPoint = "QueryContextAttributesW")]
    private static extern int QueryContextAttributes(ref SecHandle context, uint attribute, out SecPkgContextSizes sizes);
    [DllImport("secur32.dll", EntryPoint = "QueryContextAttributesW")]
    private static extern int QueryContextNames(ref SecHandle context, uint attribute, out IntPtr names);
    [DllImport("secur32.dll")]
    private static extern int QuerySecurityContextToken(ref SecHandle context, out IntPtr token);
    [DllImport("secur32.dll")]
    private static extern int FreeContextBuffer(IntPtr buffer);
    [DllImport("secur32.dll")]
    private static extern int DeleteSecurityContext(ref SecHandle context);
    [DllImport("secur32.dll")]
    private static extern int FreeCredentialsHandle(ref SecHandle credential);
    [DllImport("kernel32.dll", SetLastError = true)]
    private static extern bool CloseHandle(IntPtr handle);

    // Process-wide credential cache (SetCacheCredentials); the expiration is in seconds.
    private static readonly object cacheLock = new object();
    private static bool cacheCredentials;
    private static int credentialExpiration = 36000;
    private static SecHandle cachedCredential;
    private static DateTime cachedAt;

    private string protocol = "Kerberos";
    private string user, password, domain;
    private SecHandle credential;
    private bool ownsCredential;
    private SecHandle context;

    public static void SetCacheCredentials(bool cache) { cacheCredentials = cache; }
    public static bool GetCacheCredentials() { return cacheCredentials; }
    public static int GetCredentialExpiration() { return credentialExpiration; }
    public static void SetCredentialExpiration(int seconds) { credentialExpiration = seconds; }

    public static void ReleaseCachedCredentials() {
      lock (cacheLock) {
        if (cachedCredential.IsSet) FreeCredentialsHandle(ref cachedCredential);
        cachedCredential = default(SecHandle);
      }
    }

    /// <summary>"Kerberos" or "Negotiate" (the SSPI package).</summary>
    public void SetProtocol(string name) { protocol = string.IsNullOrEmpty(name) ? "Kerberos" : name; }
    public bool IsKerberos() { return string.Equals(protocol, "Kerberos", StringComparison.OrdinalIgnoreCase); }

    public void SetCredentials(string user, string password, string domain) {
      this.user = user; this.password = password; this.domain = domain;
    }

    public void AcquireCredentials(string principal, bool delegation) {
      lock (cacheLock) {
        if (cacheCredentials && cachedCredential.IsSet && (DateTime.UtcNow - cachedAt).TotalSeconds < credentialExpiration) {
          credential = cachedCredential;
          ownsCredential = false;
          return;
        }
        SecHandle handle = default(SecHandle);
        long expiry;
        int status;
        string who = string.IsNullOrEmpty(principal) ? null : principal;
        if (!string.IsNullOrEmpty(user)) {
          var identity = new AuthIdentity {
            User = user, UserLength = user.Length, Domain = domain ?? "", DomainLength = (domain ?? "").Length,
            Password = password ?? "", PasswordLength = (password ?? "").Length, Flags = 2 /* unicode */
          };
          status = AcquireCredentialsHandle(who, protocol, SECPKG_CRED_OUTBOUND, IntPtr.Zero, ref identity, IntPtr.Zero, IntPtr.Zero, ref handle, out expiry);
        } else {
          status = AcquireDefaultCredentialsHandle(who, protocol, SECPKG_CRED_OUTBOUND, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, ref handle, out expiry);
        }
        Check(status, "Cannot acquire " + protocol + " credentials");
        if (cacheCredentials) {
          if (cachedCredential.IsSet) FreeCredentialsHandle(ref cachedCredential);
          cachedCredential = handle;
          cachedAt = DateTime.UtcNow;
          ownsCredential = false;
        } else ownsCredential = true;
        credential = handle;
      }
    }

    /// <summary>One step of the handshake: input is the server's token (null at first); returns true while more steps follow.</summary>
    public bool Authenticate(string target, bool mutual, bool delegation, byte[] input, out byte[] output) {
      if (!credential.IsSet) AcquireCredentials(null, delegation);
      uint flags = ISC_REQ_ALLOCATE_MEMORY | ISC_REQ_INTEGRITY | (mutual ? ISC_REQ_MUTUAL_AUTH : 0) | (delegation ? ISC_REQ_DELEGATE : 0);
      var outBuffer = new SecBuffer { Type = SECBUFFER_TOKEN };
      GCHandle outPin = GCHandle.Alloc(outBuffer, GCHandleType.Pinned);
      GCHandle inData = default(GCHandle), inPin = default(GCHandle);
      try {
        var outDesc = new SecBufferDesc { Count = 1, Buffers = outPin.AddrOfPinnedObject() };
        uint attributes;
        long expiry;
        int status;
        if (!context.IsSet) {
          status = InitializeSecurityContext(ref credential, IntPtr.Zero, target, flags, 0, 0x10, IntPtr.Zero, 0, ref context, ref outDesc, out attributes, out expiry);
        } else {
          input = input ?? new byte[0];
          inData = GCHandle.Alloc(input, GCHandleType.Pinned);
          var inBuffer = new SecBuffer { Size = (uint)input.Length, Type = SECBUFFER_TOKEN, Data = inData.AddrOfPinnedObject() };
          inPin = GCHandle.Alloc(inBuffer, GCHandleType.Pinned);
          var inDesc = new SecBufferDesc { Count = 1, Buffers = inPin.AddrOfPinnedObject() };
          status = ContinueSecurityContext(ref credential, ref context, target, flags, 0, 0x10, ref inDesc, 0, ref context, ref outDesc, out attributes, out expiry);
        }
        if (status != SEC_E_OK && status != SEC_I_CONTINUE_NEEDED) Check(status, "Kerberos authentication failed");
        var produced = (SecBuffer)Marshal.PtrToStructure(outPin.AddrOfPinnedObject(), typeof(SecBuffer));
        output = new byte[produced.Size];
        if (produced.Data != IntPtr.Zero) {
          Marshal.Copy(produced.Data, output, 0, output.Length);
          FreeContextBuffer(produced.Data);
        }
        return status == SEC_I_CONTINUE_NEEDED;
      } finally {
        outPin.Free();
        if (inPin.IsAllocated) inPin.Free();
        if (inData.IsAllocated) inData.Free();
      }
    }

    /// <summary>The message integrity code of data under the established context.</summary>
    public byte[] Sign(byte[] data) {
      SecPkgContextSizes sizes;
      Check(QueryContextAttributes(ref context, SECPKG_ATTR_SIZES, out sizes), "Cannot query the Kerberos context");
      byte[] signature = new byte[sizes.MaxSignature];
      int status = Signature(data, signature, true);
      Check(status, "Cannot sign with the Kerberos context");
      return signature;
    }

    public void VerifySignature(byte[] data, byte[] signature) {
      Check(Signature(data, signature, false), "The Kerberos signature does not verify");
    }

    private int Signature(byte[] data, byte[] signature, bool make) {
      GCHandle d = GCHandle.Alloc(data, GCHandleType.Pinned), s = GCHandle.Alloc(signature, GCHandleType.Pinned);
      var buffers = new[] {
        new SecBuffer { Size = (uint)data.Length, Type = SECBUFFER_DATA, Data = d.AddrOfPinnedObject() },
        new SecBuffer { Size = (uint)signature.Length, Type = SECBUFFER_TOKEN, Data = s.AddrOfPinnedObject() }
      };
      GCHandle b = GCHandle.Alloc(buffers, GCHandleType.Pinned);
      try {
        var desc = new SecBufferDesc { Count = 2, Buffers = b.AddrOfPinnedObject() };
        if (make) return MakeSignature(ref context, 0, ref desc, 0);
        uint qop;
        return SspiVerifySignature(ref context, ref desc, 0, out qop);
      } finally {
        b.Free(); s.Free(); d.Free();
      }
    }

    /// <summary>The authenticated user's name once a context exists, else this process's user.</summary>
    public string GetUserName() {
      IntPtr names;
      if (context.IsSet && QueryContextNames(ref context, SECPKG_ATTR_NAMES, out names) == SEC_E_OK) {
        IntPtr name = Marshal.ReadIntPtr(names);
        string result = Marshal.PtrToStringUni(name);
        FreeContextBuffer(name);
        return result;
      }
      return string.IsNullOrEmpty(user) ? Environment.UserName : user;
    }

    public IntPtr GetTokenHandle() {
      IntPtr token;
      Check(QuerySecurityContextToken(ref context, out token), "Cannot get the Kerberos token");
      return token;
    }

    public void CloseTokenHandle(IntPtr handle) { CloseHandle(handle); }

    /// <summary>The realm for a host: its domain part in upper case, else this machine's domain.</summary>
    public string GetDefaultRealm(string host) {
      int dot = host == null ? -1 : host.IndexOf('.');
      return dot > 0 ? host.Substring(dot + 1).ToUpperInvariant() : Environment.UserDomainName.ToUpperInvariant();
    }

    public void Dispose() {
      if (context.IsSet) DeleteSecurityContext(ref context);
      context = default(SecHandle);
      if (ownsCredential && credential.IsSet) FreeCredentialsHandle(ref credential);
      credential = default(SecHandle);
    }

    private static void Check(int status, string what) {
      if (status != SEC_E_OK) throw new Win32Exception(status, what + " (0x" + status.ToString("X8") + ").");
    }
  }
}
