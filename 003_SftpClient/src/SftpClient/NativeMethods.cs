using System;
using System.Runtime.InteropServices;

namespace SftpClient
{
  /// <summary>
  /// The CryptoAPI / NCrypt calls of the certificate manager (Windows only; the callers check
  /// ICharsetProvider.W() first): key storage provider keys (a, k, y, L, m, h), CryptoAPI key
  /// containers (jae, jag, jaf, j), OID names (e, P) and system store enumeration (P, e()).
  /// </summary>
  internal static class NativeMethods {
    /// <summary>
    /// Signature CertEnumSystemStore calls for each system store; returning false from it stops the
    /// enumeration.
    /// </summary>
    internal delegate bool EnumStoresCallback(IntPtr pvSystemStore, uint dwFlags, IntPtr pStoreInfo, IntPtr pReserved, IntPtr pvArg);

    /// <summary>
    /// Sequential layout keeps the field order of the native buffer struct, which NCryptImportKey
    /// reads through a pointer.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    private struct NCryptBuffer { public int cbBuffer; public int BufferType; public IntPtr pvBuffer; }

    [StructLayout(LayoutKind.Sequential)]
    private struct NCryptBufferDesc { public int ulVersion; public int cBuffers; public IntPtr pBuffers; }

    /// <summary>
    /// Read from the buffer NCryptEnumKeys returns; with CharSet.Unicode both strings are UTF-16
    /// pointers in native memory.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    private struct NCryptKeyName { public string pszName; public string pszAlgid; public int dwLegacyKeySpec; public int dwFlags; }

    [DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
    private static extern int NCryptOpenStorageProvider(out IntPtr phProvider, string pszProviderName, uint dwFlags);

    [DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
    private static extern int NCryptOpenKey(IntPtr hProvider, out IntPtr phKey, string pszKeyName, uint dwLegacyKeySpec, uint dwFlags);

    [DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
    private static extern int NCryptImportKey(IntPtr hProvider, IntPtr hImportKey, string pszBlobType, ref NCryptBufferDesc pParameterList, out IntPtr phKey, byte[] pbData, int cbData, uint dwFlags);

    [DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
    private static extern int NCryptExportKey(IntPtr hKey, IntPtr hExportKey, string pszBlobType, IntPtr pParameterList, byte[] pbOutput, int cbOutput, out int pcbResult, uint dwFlags);

    [DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
    private static extern int NCryptSetProperty(IntPtr hObject, string pszProperty, byte[] pbInput, int cbInput, uint dwFlags);

    [DllImport("ncrypt.dll")]
    private static extern int NCryptFinalizeKey(IntPtr hKey, uint dwFlags);

    [DllImport("ncrypt.dll")]
    private static extern int NCryptDeleteKey(IntPtr hKey, uint dwFlags);

    [DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
    private static extern int NCryptEnumKeys(IntPtr hProvider, string pszScope, out IntPtr ppKeyName, ref IntPtr ppEnumState, uint dwFlags);

    [DllImport("ncrypt.dll")]
    private static extern int NCryptFreeBuffer(IntPtr pvInput);

    [DllImport("ncrypt.dll")]
    private static extern int NCryptFreeObject(IntPtr hObject);

    [DllImport("advapi32.dll", EntryPoint = "CryptAcquireContextW", CharSet = CharSet.Unicode, SetLastError = true)]
    internal static extern bool jae(ref IntPtr phProv, string pszContainer, string pszProvider, uint dwProvType, uint dwFlags);

    [DllImport("advapi32.dll", EntryPoint = "CryptReleaseContext", SetLastError = true)]
    internal static extern bool jag(IntPtr hProv, uint dwFlags);

    [DllImport("advapi32.dll", EntryPoint = "CryptGetProvParam", SetLastError = true)]
    internal static extern bool jaf(IntPtr hProv, uint dwParam, byte[] pbData, ref int pdwDataLen, uint dwFlags);

    [DllImport("advapi32.dll", EntryPoint = "CryptGetKeyParam", SetLastError = true)]
    internal static extern bool j(IntPtr hKey, uint dwParam, byte[] pbData, ref int pdwDataLen, uint dwFlags);

    // CryptFindOIDInfo: dwKeyType 3 (CRYPT_OID_INFO_ALGID_KEY) looks the algorithm id up in the buffer.
    [DllImport("crypt32.dll", EntryPoint = "CryptFindOIDInfo")]
    internal static extern IntPtr e(uint dwKeyType, byte[] pvKey, int dwGroupId);

    [DllImport("crypt32.dll", EntryPoint = "CertEnumSystemStore", SetLastError = true)]
    internal static extern bool P(int dwFlags, IntPtr pvSystemStoreLocationPara, IntPtr pvArg, EnumStoresCallback pfnEnum);

    // The name (pwszName) of a CRYPT_OID_INFO, after cbSize and pszOID.
    internal static string P(IntPtr oidInfo) {
      // A null result (no matching OID info) gives an empty name instead of a read from address
      // zero.
      if (oidInfo == IntPtr.Zero) return "";
      return Marshal.PtrToStringUni(Marshal.ReadIntPtr(oidInfo, IntPtr.Size)) ?? "";
    }

    /// <summary>
    /// Meaningful only right after a failing import declared with SetLastError = true; any later
    /// interop call may overwrite it.
    /// </summary>
    internal static int e() { return Marshal.GetLastWin32Error(); }

    private static void Check(int status, string what) {
      // Every nonzero NCrypt status is a failure; negative statuses print as their 32-bit two's
      // complement, e.g. -1 gives "0xFFFFFFFF".
      if (status != 0) throw new EngineException(221, what + " failed: 0x" + status.ToString("X8"));
    }

    // Whether the key storage provider holds a key of that name.
    internal static bool a(string keyName, string provider) {
      IntPtr hProv, hKey;
      // A provider that cannot be opened counts as holding no such key, not as an error.
      if (NCryptOpenStorageProvider(out hProv, provider, 0) != 0) return false;
      try {
        // Any open failure, not only "not found", reports false; the key handle is freed only when
        // the open succeeded.
        if (NCryptOpenKey(hProv, out hKey, keyName, 0, 0) != 0) return false;
        NCryptFreeObject(hKey);
        return true;
      } finally { NCryptFreeObject(hProv); }
    }

    // Imports a key blob under keyName (flags: 128 replace, 32 machine key); a TPM key gets its
    // migration password before it is finalized.
    internal static void k(string keyName, byte[] blob, uint flags, int keyType, string provider, string blobType, string migrationPassword) {
      IntPtr hProv, hKey;
      Check(NCryptOpenStorageProvider(out hProv, provider, 0), "Opening the key storage provider");
      // The name and its buffer live in unmanaged memory because the import reads them through
      // pointers; both are freed in the outer finally, after the provider call.
      IntPtr name = Marshal.StringToHGlobalUni(keyName);
      IntPtr buffer = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(NCryptBuffer)));
      try {
        // cbBuffer counts UTF-16 bytes including the terminator: "abc" gives (3 + 1) * 2 = 8.
        NCryptBuffer nameBuffer = new NCryptBuffer { cbBuffer = (keyName.Length + 1) * 2, BufferType = 45, pvBuffer = name };
        // fDeleteOld is false because the memory was just allocated and holds no structure to
        // release.
        Marshal.StructureToPtr(nameBuffer, buffer, false);
        NCryptBufferDesc parameters = new NCryptBufferDesc { ulVersion = 0, cBuffers = 1, pBuffers = buffer };
        bool password = !string.IsNullOrEmpty(migrationPassword);
        // The extra flag goes only with a migration password, the one case in which the key is
        // finalized explicitly below.
        Check(NCryptImportKey(hProv, IntPtr.Zero, blobType, ref parameters, out hKey, blob, blob.Length, flags | (password ? 0x400u : 0u)), "Importing the key");
        try {
          if (password) {
            byte[] value = System.Text.Encoding.Unicode.GetBytes(migrationPassword);
            // The password is passed as UTF-16 bytes without a terminator.
            Check(NCryptSetProperty(hKey, "PCP_MIGRATIONPASSWORD", value, value.Length, 0), "Setting the migration password");
            // The property must be set before finalizing; the order of these two calls matters.
            Check(NCryptFinalizeKey(hKey, 0), "Finalizing the key");
          }
        } finally { NCryptFreeObject(hKey); }
      } finally {
        Marshal.FreeHGlobal(buffer);
        Marshal.FreeHGlobal(name);
        // The provider is released last, after the key handle and the parameter memory.
        NCryptFreeObject(hProv);
      }
    }

    // Deletes the provider's key of that name (flags: 32 machine key).
    internal static void k(string keyName, uint flags, string provider) {
      IntPtr hProv, hKey;
      Check(NCryptOpenStorageProvider(out hProv, provider, 0), "Opening the key storage provider");
      try {
        // flags reach the open so a machine key is found; hKey is not freed after the delete
        // because a successful NCryptDeleteKey releases the handle itself.
        Check(NCryptOpenKey(hProv, out hKey, keyName, 0, flags), "Opening the key");
        Check(NCryptDeleteKey(hKey, 0), "Deleting the key");
      } finally { NCryptFreeObject(hProv); }
    }

    // The PKCS#8 private key of a software KSP key, or of a provider's key that a migration
    // password (TPM) lets out.
    internal static byte[] y(string keyName) { return y(keyName, "Microsoft Software Key Storage Provider", ""); }

    internal static byte[] y(string keyName, string provider, string migrationPassword) {
      IntPtr hProv, hKey;
      Check(NCryptOpenStorageProvider(out hProv, provider, 0), "Opening the key storage provider");
      try {
        Check(NCryptOpenKey(hProv, out hKey, keyName, 0, 0), "Opening the key");
        try {
          // The password has to be on the key before the export, which it governs.
          if (!string.IsNullOrEmpty(migrationPassword)) {
            byte[] value = System.Text.Encoding.Unicode.GetBytes(migrationPassword);
            Check(NCryptSetProperty(hKey, "PCP_MIGRATIONPASSWORD", value, value.Length, 0), "Setting the migration password");
          }
          int size;
          // The first call, with no buffer, only reports the size needed.
          Check(NCryptExportKey(hKey, IntPtr.Zero, "PKCS8_PRIVATEKEY", IntPtr.Zero, null, 0, out size, 0), "Exporting the key");
          byte[] blob = new byte[size];
          Check(NCryptExportKey(hKey, IntPtr.Zero, "PKCS8_PRIVATEKEY", IntPtr.Zero, blob, blob.Length, out size, 0), "Exporting the key");
          // The second call may write fewer bytes than first reported, so the array is trimmed to
          // the real length.
          if (size != blob.Length) Array.Resize(ref blob, size);
          return blob;
        } finally { NCryptFreeObject(hKey); }
      } finally { NCryptFreeObject(hProv); }
    }

    // Opens a key storage provider for m's key enumeration; h closes it.
    internal static IntPtr L(string provider) {
      // The caller owns this handle and must pass it to h.
      IntPtr hProv;
      Check(NCryptOpenStorageProvider(out hProv, provider, 0), "Opening the key storage provider");
      return hProv;
    }

    /// <summary>
    /// enumState starts at IntPtr.Zero; a nonzero status, including the normal end of the keys,
    /// frees and zeroes it, so the same variable can start a new enumeration. False does not tell
    /// an error from the end.
    /// </summary>
    internal static bool m(IntPtr hProvider, ref IntPtr enumState, uint flags, ref string name, ref string algorithm, ref int legacyKeySpec, ref int keyFlags) {
      IntPtr keyName;
      if (NCryptEnumKeys(hProvider, null, out keyName, ref enumState, flags) != 0) {
        if (enumState != IntPtr.Zero) { NCryptFreeBuffer(enumState); enumState = IntPtr.Zero; }
        return false;
      }
      // PtrToStructure copies the strings into managed ones, so the native buffer can be freed on
      // the next line.
      NCryptKeyName item = (NCryptKeyName)Marshal.PtrToStructure(keyName, typeof(NCryptKeyName));
      NCryptFreeBuffer(keyName);
      name = item.pszName;
      algorithm = item.pszAlgid;
      legacyKeySpec = item.dwLegacyKeySpec;
      keyFlags = item.dwFlags;
      return true;
    }

    internal static void h(IntPtr hProvider) { NCryptFreeObject(hProvider); }
  }

  /// <summary>
  /// A CryptoAPI key container: e opens it (e() its handle), J fetches its key of a key spec (L()
  /// that key's handle), S gives the provider type for a provider name.
  /// </summary>
  internal sealed class KeyEnumerator {
    [DllImport("advapi32.dll", SetLastError = true)]
    private static extern bool CryptGetUserKey(IntPtr hProv, uint dwKeySpec, out IntPtr phUserKey);

    /// <summary>
    /// Filled by jae through the ref; zero until a container is opened.
    /// </summary>
    private IntPtr provider = IntPtr.Zero;
    private IntPtr key = IntPtr.Zero;

    public void AcquireContext(string providerName, string container, uint flags) {
      // A null provider name becomes "" here, and that is what jae receives.
      uint type = GetProviderType(ref providerName);
      if (!NativeMethods.jae(ref provider, container, providerName, type, flags))
        throw new EngineException(221, "Could not open key container: error " + NativeMethods.e());
    }

    public IntPtr GetProvider() { return provider; }

    /// <summary>
    /// Overwrites the previous key handle on every call, whether or not it succeeds.
    /// </summary>
    public bool GetUserKey(int keySpec) { return CryptGetUserKey(provider, (uint)keySpec, out key); }

    public IntPtr GetUserKeyHandle() { return key; }

    // PROV_DSS_DH (13) for DSS providers, PROV_RSA_AES (24) for the AES ones, else PROV_RSA_FULL (1).
    public static uint GetProviderType(ref string providerName) {
      if (providerName == null) providerName = "";
      // Case-sensitive and checked before "AES", so a name containing both gives 13, and "dss"
      // matches neither.
      if (providerName.IndexOf("DSS", StringComparison.Ordinal) >= 0) return 13u;
      if (providerName.IndexOf("AES", StringComparison.Ordinal) >= 0) return 24u;
      return 1u;
    }
  }
}
