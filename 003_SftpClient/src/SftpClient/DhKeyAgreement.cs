/*
 * Runs a Diffie-Hellman exchange through native calls in BCryptDhNative, with big numbers passed
 * in and out as BigNum. GenerateKeyPair loads a caller-supplied prime and generator into a new key
 * and reads the private and public values from its exported blob. DeriveSecret and
 * DeriveSharedSecret both lead into DeriveSharedSecretCore. That method imports the peer's public
 * value and the local key pair as two key blobs, agrees a secret and derives bytes from it,
 * optionally with a hash name plus prepend and append buffers. Each method opens its own handles
 * and unmanaged buffers and releases them in a finally block, keeping no state between calls.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using SftpClient;
using nsoftware.RaldaRix;

namespace SftpClient {
  internal sealed class DhKeyAgreement {
  /// <summary>
  /// keySize is in bits and becomes keyLength in bytes, so 2048 gives 256; more than 4096 bits
  /// throws before any native call. The result is {private, public}, in that order.
  /// </summary>
  public static BigNum[] GenerateKeyPair(BigNum generator, BigNum prime, int keySize) {
  IntPtr algorithmHandle = IntPtr.Zero;
  IntPtr keyHandle = IntPtr.Zero;
  var keyLength = keySize / 8;

  if (keyLength > 512) throw new SshException(1004, "The DH key size should less than or equal to 4096 bits.");

  // Prime and generator go through CryptoHelper.K with keyLength and are then copied as exactly
  // keyLength bytes, so the results must be at least that long.
  var primeBytes = CryptoHelper.K(keyLength, prime.D());
  var generatorBytes = CryptoHelper.K(keyLength, generator.D());


  int status = BCryptDhNative.e(out algorithmHandle, BCryptDhNative.N, null, 0);
  if (status != 0) throw new SshException(1003, "Cannot open Diffie Hellman algorithm provider.");

  try {
  status = BCryptDhNative.T(algorithmHandle, out keyHandle, keyLength * 8, 0);
  if (status != 0) throw new SshException(1004, "Cannot generate Diffie Hellman key pair.");

  // Parameter blob: 4-byte total length, 4-byte magic, 4-byte key length, then prime and generator
  // at keyLength bytes each. For keyLength 256 that is 12 + 512 = 524 bytes, and the length fields
  // come from BitConverter in host byte order.
  int blobLength = 12 + keyLength * 2;
  var parameterBlob = new byte[blobLength];
  var lengthBytes = BitConverter.GetBytes(blobLength);
  var keyLengthBytes = BitConverter.GetBytes(keyLength);

  var offset = 0;
  Array.Copy(lengthBytes, 0, parameterBlob, offset, 4); offset += 4;
  Array.Copy(BCryptDhNative.afy, 0, parameterBlob, offset, 4); offset += 4;
  Array.Copy(keyLengthBytes, 0, parameterBlob, offset, 4); offset += 4;
  Array.Copy(primeBytes, 0, parameterBlob, offset, keyLength); offset += keyLength;
  Array.Copy(generatorBytes, 0, parameterBlob, offset, keyLength); offset += keyLength;

  status = BCryptDhNative.V(keyHandle, BCryptDhNative.agk, parameterBlob, 0);
  if (status != 0) throw new SshException(1004, "Cannot import Diffie Hellman parameters.");

  status = BCryptDhNative.O(keyHandle, 0);
  if (status != 0) throw new SshException(1004, "Cannot generate Diffie Hellman key pair.");


  // Two-call export: the first call passes no buffer to learn exportSize, and the second fills a
  // buffer of that size.
  int exportSize = 0;
  status = BCryptDhNative.b(keyHandle, IntPtr.Zero, BCryptDhNative.agl, null, 0, out exportSize, 0);
  if (status != 0) throw new SshException(1004, "Cannot generate Diffie Hellman key pair.");

  var keyBlob = new byte[exportSize];
  status = BCryptDhNative.b(keyHandle, IntPtr.Zero, BCryptDhNative.agl, keyBlob, keyBlob.Length, out exportSize, 0);
  if (status != 0) throw new SshException(1004, "Cannot generate Diffie Hellman key pair.");

  // Reads one part length from offset 4 and takes the third and fourth parts after the 8-byte
  // header as public and private. With a part length of 256, the public value starts at 520 and
  // the private at 776.
  int partLength = (int) StringUtil.RG(keyBlob, 4, 4);
  var publicBytes = new byte[partLength];
  var privateBytes = new byte[partLength];

  Array.Copy(keyBlob, 8 + 2 * partLength, publicBytes, 0, partLength);
  Array.Copy(keyBlob, 8 + 3 * partLength, privateBytes, 0, partLength);

    BigNum[] result = new BigNum[2];
    result[0] = new BigNum(1, privateBytes);
    result[1] = new BigNum(1, publicBytes);

  return result;

  } finally {
  // Runs on success and on every throw after the provider opened, releasing only handles that were
  // set.
  if (algorithmHandle != IntPtr.Zero) BCryptDhNative.F(algorithmHandle, 0);
  if (keyHandle != IntPtr.Zero) BCryptDhNative.T(keyHandle);
  }
  }


  /// <summary>
  /// Passes no own public value, so DeriveSharedSecretCore writes keyLength zero bytes in its place
  /// in the private blob.
  /// </summary>
  public static byte[] DeriveSecret(BigNum peerPublic, BigNum ownPrivate, BigNum prime, BigNum generator) {
  return DeriveSharedSecret(peerPublic, null, ownPrivate, prime, generator);
  }

  /// <summary>
  /// Uses the agn derivation with no hash name and no prepend or append bytes, so the core returns
  /// the secret byte-reversed.
  /// </summary>
  public static byte[] DeriveSharedSecret(BigNum peerPublic, BigNum ownPublic, BigNum ownPrivate, BigNum prime, BigNum generator) {
  return DeriveSharedSecretCore(peerPublic, ownPublic, ownPrivate, prime, generator, BCryptDhNative.agn, null, null, null);
  }

  public static byte[] DeriveSharedSecretCore(BigNum peerPublic, BigNum ownPublic, BigNum ownPrivate, BigNum prime, BigNum generator, String kdf, String hashAlgorithm, byte[] secretPrepend, byte[] secretAppend) {
  IntPtr algorithmHandle = IntPtr.Zero;
  IntPtr publicKeyHandle = IntPtr.Zero;
  IntPtr privateKeyHandle = IntPtr.Zero;
  IntPtr secretHandle = IntPtr.Zero;
  IntPtr prependBuffer = IntPtr.Zero;
  IntPtr appendBuffer = IntPtr.Zero;
  IntPtr hashNameBuffer = IntPtr.Zero;
  BCryptDhNative.CryptBuffer[] kdfBuffers = new BCryptDhNative.CryptBuffer[3];
  GCHandle kdfBuffersHandle = default(GCHandle);
  byte[] keyBlob = null;

  int status = BCryptDhNative.e(out algorithmHandle, BCryptDhNative.N, null, 0);
  if (status != 0) throw new SshException(1003, "Cannot open Diffie Hellman algorithm provider.");

  try {
  var primeBytes = prime.D();
  // Rounds the prime's byte length to a multiple of 8, rounding up when the remainder is 4 or more
  // and down otherwise: 257 gives 256, 252 gives 256, and 129 gives 128.
  var keyLength = primeBytes.Length - (primeBytes.Length % 8) + ((primeBytes.Length % 8) < 4 ? 0 : 8);

  if (keyLength > 512) throw new SshException(1004, "The DH key size should less than or equal to 4096 bits.");

  var peerPublicBytes = CryptoHelper.K(keyLength, peerPublic.D());
  byte[] ownPublicBytes;
  if (ownPublic == null) {
  ownPublicBytes = new byte[keyLength];
  } else {
  ownPublicBytes = CryptoHelper.K(keyLength, ownPublic.D());
  }
  var ownPrivateBytes = CryptoHelper.K(keyLength, ownPrivate.D());
  primeBytes = CryptoHelper.K(keyLength, primeBytes);
  var generatorBytes = CryptoHelper.K(keyLength, generator.D());

  // keyBlob is sized for the larger private blob and reused; the first import uses only 8 + 3 *
  // keyLength bytes, holding magic, key length, prime, generator and the peer's public value.
  int blobSize = 8 + keyLength * 4;
  keyBlob = new byte[blobSize];

  var keyLengthBytes = BitConverter.GetBytes(keyLength);
  int blobLength = 8 + keyLength * 3;
  int offset = 0;
  Array.Copy(BCryptDhNative.afz, 0, keyBlob, offset, 4); offset += 4;
  Array.Copy(keyLengthBytes, 0, keyBlob, offset, 4); offset += 4;
  Array.Copy(primeBytes, 0, keyBlob, offset, keyLength); offset += keyLength;
  Array.Copy(generatorBytes, 0, keyBlob, offset, keyLength); offset += keyLength;
  Array.Copy(peerPublicBytes, 0, keyBlob, offset, keyLength);

  status = BCryptDhNative.p(algorithmHandle, IntPtr.Zero, BCryptDhNative.agm, ref publicKeyHandle, keyBlob, blobLength, 0);
  if (status != 0) throw new SshException(1004, "Cannot import Diffie Hellman key pair. A");

  // The second blob uses the full 8 + 4 * keyLength bytes, adding own public and private values
  // after the same header, prime and generator.
  blobLength = 8 + keyLength * 4;
  offset = 0;
  Array.Copy(BCryptDhNative.aga, 0, keyBlob, offset, 4); offset += 4;
  Array.Copy(keyLengthBytes, 0, keyBlob, offset, 4); offset += 4;
  Array.Copy(primeBytes, 0, keyBlob, offset, keyLength); offset += keyLength;
  Array.Copy(generatorBytes, 0, keyBlob, offset, keyLength); offset += keyLength;
  Array.Copy(ownPublicBytes, 0, keyBlob, offset, keyLength); offset += keyLength;
  Array.Copy(ownPrivateBytes, 0, keyBlob, offset, keyLength);

  status = BCryptDhNative.p(algorithmHandle, IntPtr.Zero, BCryptDhNative.agl, ref privateKeyHandle, keyBlob, blobLength, 0);
  if (status != 0) throw new SshException(1004, "Cannot import Diffie Hellman key pair.");

  // Wipes the buffer that held the private value once it has been imported.
  Array.Clear(keyBlob, 0, keyBlob.Length);

  status = BCryptDhNative.c(privateKeyHandle, publicKeyHandle, ref secretHandle, 0);
  if (status != 0) throw new SshException(1005, "Cannot do Diffie Hellman key exchange.");

  uint secretLength = 0;
  BCryptDhNative.CryptBufferDesc parameterList = new BCryptDhNative.CryptBufferDesc();
  // Only the ago derivation gets a parameter list; for any other kdf, parameterList stays default
  // with no buffers. hashAlgorithm must be non-null on this path.
  if (kdf == BCryptDhNative.ago) {
  kdfBuffers[0].O = BCryptDhNative.agc;
  // Byte length of the UTF-16 name including its terminator, so "SHA256" gives (6 + 1) * 2 = 14.
  kdfBuffers[0].F = (hashAlgorithm.Length + 1) * 2;
  hashNameBuffer = Marshal.StringToCoTaskMemUni(hashAlgorithm);
  kdfBuffers[0].q = hashNameBuffer;

  kdfBuffers[1].O = BCryptDhNative.agd;
  // A null or empty prepend leaves a zero length and a zero pointer, and the append buffer below
  // follows the same rule.
  kdfBuffers[1].F = (secretPrepend == null) ? 0 : secretPrepend.Length;
  if(secretPrepend != null && secretPrepend.Length != 0) { prependBuffer = Marshal.AllocHGlobal(secretPrepend.Length); Marshal.Copy(secretPrepend, 0, prependBuffer, secretPrepend.Length); }
  kdfBuffers[1].q = prependBuffer;

  kdfBuffers[2].O = BCryptDhNative.age;
  kdfBuffers[2].F = (secretAppend == null) ? 0 : secretAppend.Length;
  if(secretAppend != null && secretAppend.Length != 0) { appendBuffer = Marshal.AllocHGlobal(secretAppend.Length); Marshal.Copy(secretAppend, 0, appendBuffer, secretAppend.Length); }
  kdfBuffers[2].q = appendBuffer;

  parameterList.A = kdfBuffers.Length;
  // Pins kdfBuffers and takes the address of its first element to pass the parameter array to native code.
  kdfBuffersHandle = GCHandle.Alloc(kdfBuffers, GCHandleType.Pinned);
  parameterList.F = kdfBuffersHandle.AddrOfPinnedObject();
  parameterList.W = 0;
  }
  // Same two-call sizing: the first call learns secretLength, and the second fills a buffer of
  // that length.
  status = BCryptDhNative.y(secretHandle, kdf, ref parameterList, null, 0, out secretLength, 0);
  if (status != 0) throw new SshException(1005, "Cannot derive Diffie Hellman key pair.");

  byte[] secret = new byte[(int)secretLength];
  status = BCryptDhNative.y(secretHandle, kdf, ref parameterList, secret, secretLength, out secretLength, 0);
  if (status != 0) throw new SshException(1005, "Cannot derive Diffie Hellman key pair.");

  // Only the agn derivation reverses the whole secret; other kdf values return the bytes as the
  // second call produced them.
  if (kdf == BCryptDhNative.agn) {
  Array.Reverse(secret, 0, secret.Length);
  }

  return secret;

  } finally {
  // Frees each unmanaged buffer, the pin on kdfBuffers and each native handle whether derivation
  // succeeded or threw, skipping any still zero or unallocated.
  if (hashNameBuffer != IntPtr.Zero) {
  Marshal.FreeCoTaskMem(hashNameBuffer);
  }
  if (kdfBuffersHandle.IsAllocated) kdfBuffersHandle.Free();
  if (appendBuffer != IntPtr.Zero) Marshal.FreeHGlobal(appendBuffer);
  if (prependBuffer != IntPtr.Zero) Marshal.FreeHGlobal(prependBuffer);

  if (secretHandle != IntPtr.Zero) BCryptDhNative.m(secretHandle);
  if (publicKeyHandle != IntPtr.Zero) BCryptDhNative.T(publicKeyHandle);
  if (privateKeyHandle != IntPtr.Zero) BCryptDhNative.T(privateKeyHandle);
  if (algorithmHandle != IntPtr.Zero) BCryptDhNative.F(algorithmHandle, 0);
  }
  }
  }
}
