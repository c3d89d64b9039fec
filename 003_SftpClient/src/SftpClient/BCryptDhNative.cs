// Windows CNG (bcrypt.dll) declarations as TripleDesCipher calls them: algorithm handles, properties, key import, encrypt/decrypt.
using System;
using System.Runtime.InteropServices;

namespace SftpClient {
  internal static class BCryptDhNative {
    // Property and chaining-mode names; the values are null-terminated as CNG reads them.
    public const string ChainingModeProperty = "ChainingMode";
    /// <summary>
    /// The explicit terminator is part of the value passed to CNG; dropping it changes the bytes
    /// the property receives.
    /// </summary>
    public const string ChainingModeCbc = "ChainingModeCBC\0";
    public const string ChainingModeEcb = "ChainingModeECB\0";
    public const string ChainingModeCfb = "ChainingModeCFB\0";
    public const string MessageBlockLengthProperty = "MessageBlockLength";
    public const string ObjectLengthProperty = "ObjectLength";
    public const string KeyDataBlob = "KeyDataBlob";
    /// <summary>BCRYPT_KEY_DATA_BLOB_MAGIC ("KDBM") as it starts a key data blob.</summary>
    public static readonly byte[] KeyDataBlobMagic = BitConverter.GetBytes(0x4d42444b);

    [DllImport("bcrypt.dll", EntryPoint = "BCryptOpenAlgorithmProvider", CharSet = CharSet.Unicode)]
    public static extern int OpenAlgorithmProvider(out IntPtr algorithm, string algorithmId, string implementation, int flags);

    [DllImport("bcrypt.dll", EntryPoint = "BCryptCloseAlgorithmProvider")]
    public static extern int CloseAlgorithmProvider(IntPtr algorithm, int flags);

    [DllImport("bcrypt.dll", EntryPoint = "BCryptSetProperty", CharSet = CharSet.Unicode)]
    public static extern int SetProperty(IntPtr handle, string property, byte[] input, int inputLength, int flags);

    public static int SetProperty(IntPtr handle, string property, byte[] input, int flags) {
      // Null input throws here rather than reaching CNG.
      return SetProperty(handle, property, input, input.Length, flags);
    }

    public static int SetStringProperty(IntPtr handle, string property, byte[] value) {
      // The whole array is sent as the value with flags 0, so it must already hold the encoded
      // string with its terminator.
      return SetProperty(handle, property, value, value.Length, 0);
    }

    [DllImport("bcrypt.dll", EntryPoint = "BCryptGetProperty", CharSet = CharSet.Unicode)]
    private static extern int GetProperty(IntPtr handle, string property, byte[] output, int outputLength, out int resultLength, int flags);

    /// <summary>The property's value; an error status gives an empty array.</summary>
    public static byte[] GetProperty(IntPtr handle, string property) {
      int length;
      // The first call passes a null buffer so CNG reports only the size it needs in length; the
      // second call fills a buffer of that size.
      if (GetProperty(handle, property, null, 0, out length, 0) != 0) return new byte[0];
      byte[] value = new byte[length];
      // Any nonzero status, on either call, gives an empty array, so a caller cannot tell a failed
      // read from an empty property.
      if (GetProperty(handle, property, value, length, out length, 0) != 0) return new byte[0];
      return value;
    }

    [DllImport("bcrypt.dll", EntryPoint = "BCryptImportKey", CharSet = CharSet.Unicode)]
    public static extern int ImportKey(IntPtr algorithm, IntPtr importKey, string blobType, out IntPtr key, IntPtr keyObject, int keyObjectLength, byte[] input, int inputLength, int flags);

    [DllImport("bcrypt.dll", EntryPoint = "BCryptDestroyKey")]
    public static extern int DestroyKey(IntPtr key);

    [DllImport("bcrypt.dll", EntryPoint = "BCryptEncrypt")]
    public static extern int Encrypt(IntPtr key, byte[] input, int inputLength, IntPtr paddingInfo, byte[] iv, int ivLength, byte[] output, int outputLength, out int resultLength, int flags);

    [DllImport("bcrypt.dll", EntryPoint = "BCryptDecrypt")]
    public static extern int Decrypt(IntPtr key, byte[] input, int inputLength, IntPtr paddingInfo, byte[] iv, int ivLength, byte[] output, int outputLength, out int resultLength, int flags);
  }
}
