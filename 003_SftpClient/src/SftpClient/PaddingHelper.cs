// Block padding for TripleDesCipher (CNG encrypts whole blocks only): adds it before the last block and strips it after.
using System;
using System.Security.Cryptography;

namespace SftpClient {
  internal static class PaddingHelper {
    /// <summary>Fills count bytes of block from offset with the padding of the given mode.</summary>
    public static void Pad(byte[] block, int offset, int count, PaddingMode padding) {
      byte[] random = padding == PaddingMode.ISO10126 ? CryptoFactory.RandomBytes(count) : null;
      for (int i = 0; i < count; i++) {
        bool last = i == count - 1;
        switch (padding) {
          case PaddingMode.PKCS7: block[offset + i] = (byte)count; break;
          case PaddingMode.ANSIX923: block[offset + i] = last ? (byte)count : (byte)0; break;
          case PaddingMode.ISO10126: block[offset + i] = last ? (byte)count : random[i]; break;
          default: block[offset + i] = 0; break;
        }
      }
    }

    /// <summary>The count bytes at offset without their padding; the last byte gives its length (Zeros drops trailing zeros).</summary>
    public static byte[] Unpad(byte[] data, int offset, int count, PaddingMode padding) {
      int padLength = 0;
      if (padding == PaddingMode.Zeros) {
        while (padLength < count && data[offset + count - 1 - padLength] == 0) padLength++;
      } else if (padding != PaddingMode.None && count > 0) {
        padLength = data[offset + count - 1];
        if (padLength == 0 || padLength > count) throw new CryptographicException("Invalid padding. This may be an indication that the key is incorrect.");
      }
      byte[] result = new byte[count - padLength];
      Array.Copy(data, offset, result, 0, result.Length);
      return result;
    }
  }
}
