/*
 * Runs 3DES encryption and decryption through native BCrypt calls wrapped by BCryptDhNative.
 * Initialize opens the algorithm provider, sets the chaining mode and, for CFB, the feedback block
 * length, then imports the key into an unmanaged buffer. Encrypt and Decrypt must come after
 * Initialize, and both reuse the key handle and pass the feedback array to every native call as
 * the IV. Padding is added on the final Encrypt and removed on the final Decrypt through
 * PaddingHelper. Dispose or the finalizer frees the key, the key buffer and the algorithm handle.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace SftpClient
{
  internal sealed class TripleDesCipher
{
  private const int StatusNotSupported = -1073741637;
  private System.Security.Cryptography.CipherMode cipherMode;
  private System.Security.Cryptography.PaddingMode padding;
  private byte[] feedback;
  /// <summary>
  /// 0 in ECB, so no IV is passed to the native calls; 8 in every other mode.
  /// </summary>
  private int feedbackSize;
  /// <summary>
  /// Bytes per cipher block as returned by GetBlockSize: 8, except in CFB, where it comes from
  /// feedbackBits.
  /// </summary>
  private int blockBytes = 8;
  /// <summary>
  /// Native algorithm, key and key-object handles. Zero means nothing is held, which releaseKey and
  /// Close check before freeing.
  /// </summary>
  private IntPtr halg = IntPtr.Zero;
  private IntPtr hkey = IntPtr.Zero;
  private IntPtr keyBuf = IntPtr.Zero;

  public void Initialize(byte[] key, byte[] iv, bool encrypt, System.Security.Cryptography.CipherMode mode, System.Security.Cryptography.PaddingMode paddingMode, int feedbackBits)
  {
    int ret = 0;
    padding = paddingMode;
    cipherMode = mode;
    // A 16-byte two-key 3DES key is widened to 24 bytes by repeating its first 8 bytes as the
    // third key, giving K1 K2 K1.
    if (key.Length == 16) {
      byte[] tempKey = new byte[24];
      Array.Copy(key, 0, tempKey, 0, 16);
      Array.Copy(key, 0, tempKey, 16, 8);
      key = tempKey;
    }
    // ECB uses no IV. Other modes copy the IV into an 8-byte feedback buffer, so iv must be at
    // most 8 bytes long.
    if (mode == System.Security.Cryptography.CipherMode.ECB) {
      feedback = null;
      feedbackSize = 0;
    } else {
      feedback = new byte[8];
      feedbackSize = 8;
      System.Buffer.BlockCopy(iv, 0, feedback, 0, iv.Length);
    }
    // open algorithm without HMAC flag
    ret = BCryptDhNative.OpenAlgorithmProvider(out halg, "3DES", null, 0);
    if (ret != 0) throw new SshException(1003, "Cannot open 3DES algorithm provider.");
    byte[] cipherModeAsBytes;
    // Maps the mode to a BCrypt chaining-mode string, which is passed as UTF-16 bytes; unsupported
    // modes throw code 1001.
    if (mode == System.Security.Cryptography.CipherMode.CBC) cipherModeAsBytes = Encoding.Unicode.GetBytes(BCryptDhNative.ChainingModeCbc); else if (mode == System.Security.Cryptography.CipherMode.ECB) cipherModeAsBytes = Encoding.Unicode.GetBytes(BCryptDhNative.ChainingModeEcb); else if (mode == System.Security.Cryptography.CipherMode.CFB) cipherModeAsBytes = Encoding.Unicode.GetBytes(BCryptDhNative.ChainingModeCfb); else if (mode == (System.Security.Cryptography.CipherMode)6) cipherModeAsBytes = Encoding.Unicode.GetBytes(BCryptDhNative.ChainingModeEcb); else throw new SshException(1001, "Invalid cipher mode.");
    BCryptDhNative.SetStringProperty(halg, BCryptDhNative.ChainingModeProperty, cipherModeAsBytes); // set chaining mode property to passed value.
    if (mode == System.Security.Cryptography.CipherMode.CFB)
    {
      // The CFB block length is the feedback size in bytes: 8 feedback bits give a 1-byte block,
      // and 64 bits give 8.
      blockBytes = feedbackBits / 8;
      byte[] blockBytesAsBytes = BitConverter.GetBytes(blockBytes);
      ret = BCryptDhNative.SetProperty(halg, BCryptDhNative.MessageBlockLengthProperty, blockBytesAsBytes, 0);
      if (ret == StatusNotSupported) {
        if (blockBytes == 8) throw new SshException(1001, "CFB 128 cipher mode is not supported.");
      }
      else if (ret != 0)
      {
        throw new SshException(1001, "Failed to set cipher mode. Error code: " + ret.ToString());
      }
    }
    else
    {
      blockBytes = 8;
    }
    // Frees any key from an earlier Initialize before a new key object is sized and allocated.
    releaseKey();
    // get key buffer size.
    byte[] objectLength = BCryptDhNative.GetProperty(halg, BCryptDhNative.ObjectLengthProperty);
    // ObjectLength is the size BCrypt needs for the key object. It lives in unmanaged memory that
    // must outlive hkey.
    int keySize = BitConverter.ToInt32(objectLength, 0);
    // init key.
    keyBuf = Marshal.AllocHGlobal(keySize);
    // setup key blob
    byte[] keyBlob = new byte[BCryptDhNative.KeyDataBlobMagic.Length + 4 + 4 + key.Length];
    int offset = 0;
    Array.Copy(BCryptDhNative.KeyDataBlobMagic, 0, keyBlob, offset, BCryptDhNative.KeyDataBlobMagic.Length);
    offset += BCryptDhNative.KeyDataBlobMagic.Length;
    keyBlob[offset] = 1;
    offset += 4;
    byte[] keyLengthBytes = BitConverter.GetBytes(key.Length);
    Array.Copy(keyLengthBytes, 0, keyBlob, offset, 4);
    offset += 4;
    Array.Copy(key, 0, keyBlob, offset, key.Length);

    // Imports the blob into keyBuf. hkey then serves every later Encrypt and Decrypt call.
    ret = (int)BCryptDhNative.ImportKey(halg, IntPtr.Zero, BCryptDhNative.KeyDataBlob, out hkey, keyBuf, keySize, keyBlob, keyBlob.Length, 0);
    if (ret != 0) {
      throw new SshException(1004, "Cannot import key. Error code: " + ret.ToString());
    }
  }

  public System.Security.Cryptography.CipherMode GetCipherMode()
  {
    return cipherMode;
  }

  public System.Security.Cryptography.PaddingMode GetPaddingMode()
  {
    return padding;
  }

  public int GetBlockSize()
  {
    return blockBytes;
  }

  /// <summary>
  /// Encrypts whole 8-byte blocks through the native call. On the final call with padding, it pads
  /// the trailing partial block to 8 bytes and encrypts that too. For example, 21 bytes with PKCS7
  /// give 16 bytes from the loop plus one padded block, 24 in all. Non-final calls must be block
  /// multiples.
  /// </summary>
  public int Encrypt(byte[] input, int inputOffset, int inputCount, byte[] output, int outputOffset, bool final)
  {
    int ret = 0;

    int partialBytes;
    // With no padding and a 1-byte CFB block, any length is accepted. Otherwise the remainder
    // modulo 8 counts as a partial block.
    if (padding == System.Security.Cryptography.PaddingMode.None && blockBytes == 1) {
        partialBytes = 0;
    } else {
        partialBytes = inputCount % 8;
    }
    if (final)
    {
      if (partialBytes > 0 && padding == System.Security.Cryptography.PaddingMode.None) throw new SshException(1002, "Length is not a multiple of InputBlockSize and Padding is set to None.");
      // Output must hold the input rounded up to the next block: 21 input bytes need 24 free
      // bytes, and 16 also need 24, since a full padding block is added.
      if (padding != System.Security.Cryptography.PaddingMode.None && output.Length  - outputOffset < inputCount + blockBytes - partialBytes)  throw new SshException(1005, "The output buffer is too small.");
    } else
    {
      if (partialBytes > 0)	throw new SshException(1005, "Length must be a multiple of InputBlockSize.");
    }
    int total = 0;
    int bytesDone;
    int bytesToEncrypt = inputCount - partialBytes;

    byte[] mb = input;
    byte[] ob = output;
    while (bytesToEncrypt > total)
    {
      bytesToEncrypt = inputCount - partialBytes - total;
      // When the data does not start at index 0, it is copied to a fresh buffer so the native call
      // reads from its start. Output offsets are handled the same way.
      if (inputOffset > 0) {
        mb = new byte[bytesToEncrypt];
        Array.Copy(input, inputOffset, mb, 0, mb.Length);
      }
      if (outputOffset > 0)
        ob = new byte[bytesToEncrypt];
      ret = BCryptDhNative.Encrypt(hkey, mb, bytesToEncrypt, IntPtr.Zero, feedback, feedbackSize, ob, ob.Length, out bytesDone, 0);
      if (ret != 0) throw new SshException(1005, "Encrypt Error: " + ret);
      if (outputOffset  > 0)
        Array.Copy(ob, 0, output, outputOffset, bytesDone);
      total += bytesDone;
      inputOffset += bytesDone;
      outputOffset += bytesDone;
    }

    // Pads the trailing partialBytes into one 8-byte block and encrypts it in place. With no
    // partial bytes, the block is entirely padding.
    if (final && padding != System.Security.Cryptography.PaddingMode.None)
    {
      mb = new byte[8];
      Array.Copy(input, inputOffset, mb, 0, partialBytes);
      PaddingHelper.Pad(mb, partialBytes, 8 - partialBytes, padding);
      ret = BCryptDhNative.Encrypt(hkey, mb, mb.Length, IntPtr.Zero, feedback, feedbackSize, mb, mb.Length, out bytesDone, 0);
      if (ret != 0) throw new SshException(1005, "Encrypt Error: " + ret);
      Array.Copy(mb, 0, output, outputOffset, bytesDone);
      total += bytesDone;
    }
    return total;
  }

  /// <summary>
  /// Zero input returns 0 at once. Input must be a multiple of the block size. On the final call
  /// with padding, the decrypted data is unpadded and copied back to outputOffset, and the returned
  /// count is the unpadded length.
  /// </summary>
  public int Decrypt(byte[] input, int inputOffset, int inputCount, byte[] output, int outputOffset, bool final)
  {
    if (inputCount == 0) return 0;
    int ret = 0;
    if (final)
    {
      if (output.Length  - outputOffset < blockBytes) throw new SshException(1005, "The output buffer is too small.");
    }
    if (inputCount % blockBytes > 0) throw new SshException(1005, "Length must be a multiple of InputBlockSize.");
    int total = 0;
    int bytesDone;
    int bytesToDecrypt = inputCount;
    byte[] mb = input;
    byte[] ob = output;
    while (bytesToDecrypt > total)
    {
      bytesToDecrypt = inputCount - total;
      if (inputOffset > 0) {
        mb = new byte[bytesToDecrypt];
        Array.Copy(input, inputOffset, mb, 0, mb.Length);
      }
      if (outputOffset > 0)
        ob = new byte[bytesToDecrypt];
      ret = BCryptDhNative.Decrypt(hkey, mb, bytesToDecrypt, IntPtr.Zero, feedback, feedbackSize, ob, ob.Length, out bytesDone, 0);
      if (ret != 0) throw new SshException(1005, "Decrypt Error: " + ret);
      if (outputOffset > 0)
        Array.Copy(ob, 0, output, outputOffset + total, bytesDone);
      total += bytesDone;
      inputOffset += bytesDone;
    }

    if (final && padding != System.Security.Cryptography.PaddingMode.None)
    {
      ob = PaddingHelper.Unpad(output, outputOffset, total, padding);
      Array.Copy(ob, 0, output, outputOffset, ob.Length);
      total = ob.Length;
    }
    return total;
  }

  public void Dispose()
  {
    Close(true);
    GC.SuppressFinalize(this);
  }

  private void Close(bool disposing)
  {
    // The key is destroyed before the algorithm provider it came from is closed.
    releaseKey();
    // Free algorithm handle
    if (halg != IntPtr.Zero)
    {
      BCryptDhNative.CloseAlgorithmProvider(halg, 0);
      halg = IntPtr.Zero;
    }
  }

  private void releaseKey()
  {
    // Free key handle
    if (hkey != IntPtr.Zero)
    {
      BCryptDhNative.DestroyKey(hkey);
      hkey = IntPtr.Zero;
    }
    if (keyBuf != IntPtr.Zero)
    {
      Marshal.FreeHGlobal(keyBuf);
      keyBuf = IntPtr.Zero;
    }
  }

  /// <summary>
  /// Frees the native handles and the unmanaged key buffer if Dispose was not called.
  /// </summary>
  ~TripleDesCipher() { Close(false); }

}
}
