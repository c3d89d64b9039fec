/*
 * Holds one DSA key as a native key handle plus a cached DSAParameters copy, and signs or verifies
 * hashes with that handle. ImportKey packs the parameters into one of two blob layouts, chosen by
 * the size of P, and imports the blob. GenerateParameters creates a new native key only when no
 * handle is held, then reads it back through ExportKey, which parses either layout into fresh
 * parameters. SignData and VerifyData need a handle from one of those paths. Reset releases the
 * handle and clears every cached field, and nonzero native statuses outside VerifyData go through
 * CheckStatus.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using SftpClient;
using nsoftware.RaldaRix;

namespace SftpClient {
  internal sealed class CngDsa : IDsaSigner {
  private static String algorithmName = "DSA";

  /// <summary>
  /// Native key handle shared by every method; IntPtr.Zero means no key is loaded, which makes
  /// SignData and VerifyData throw and makes ExportParametersCore generate a new key.
  /// </summary>
  private IntPtr keyHandle = IntPtr.Zero;
  /// <summary>
  /// Cached copy of the last imported or exported parameters; ExportParameters returns it without
  /// reading the native key, so after ImportKey it holds the imported value as left by
  /// CryptoHelper.cT.
  /// </summary>
  private DSAParameters parameters = new DSAParameters();

  public void ImportParameters(DSAParameters value) {
  ImportKey(value);
  }

  /// <summary>
  /// Releases the native key and nulls every array field, so a later export or signature needs a
  /// fresh import or generation.
  /// </summary>
  public void Reset() {
  if (keyHandle != IntPtr.Zero) {
  NCryptDsaNative.j(ref keyHandle);
  keyHandle = IntPtr.Zero;
  }
  parameters.P = null;
  parameters.Q = null;
  parameters.G = null;
  parameters.Y = null;
  parameters.X = null;
  parameters.J = null;
  parameters.Seed = null;
  parameters.Counter = 0;
  }

  public DSAParameters ExportParameters() {
  return parameters;
  }

  /// <summary>
  /// keySize only matters when no key is held, so after ImportKey the imported key is exported and
  /// keySize is ignored.
  /// </summary>
  public DSAParameters GenerateParameters(int keySize) {
  return ExportParametersCore(keySize, true);
  }

  /// <summary>
  /// Builds a key blob from value and imports it, replacing any previous handle. The layout comes
  /// from the bit length of P, counted as P.Length * 8: a 128-byte P gives 1024 and the first
  /// layout, a 256-byte P gives 2048 and the second, and anything under 512 or over 3072 bits
  /// throws. P, Q, G and Y must be non-null, and the private blob type is used only when X is
  /// non-empty.
  /// </summary>
  public void ImportKey(DSAParameters value) {
  uint status = 0;
  parameters = value;
  CryptoHelper.cT(ref parameters);
  IntPtr providerHandle = IntPtr.Zero;
  if (keyHandle != IntPtr.Zero) {
  NCryptDsaNative.j(ref keyHandle);
  keyHandle = IntPtr.Zero;
  }
  status = NCryptDsaNative.x(out providerHandle, NCryptDsaNative.agq, 0);
  if (status != 0) {
  CheckStatus(status);
  }
  Byte[] magic;
  String blobType;
  BufferComparer blob = new BufferComparer();
  int keyBits = parameters.P.Length * 8;
  if (keyBits >= 512 && keyBits <= 1024) {
  if (parameters.X != null && parameters.X.Length != 0) {
  magic = BCryptDhNative.J;
  blobType = BCryptDhNative.agi;
  } else {
  magic = BCryptDhNative.afw;
  blobType = BCryptDhNative.agj;
  }
  blob.L(magic);
  blob.L(StringUtil.At(keyBits / 8, 4));
  // With a seed, the 4-byte counter and the seed are written; without one, four 0xff bytes and
  // Q.Length 0xff bytes fill the same places, and ExportKey treats a counter of -1 as no seed.
  if (parameters.Seed != null && parameters.Seed.Length != 0) {
  blob.L(StringUtil.Ay(parameters.Counter, 4));
  blob.L(parameters.Seed);
  } else {
  blob.L(new byte[] {0xff, 0xff, 0xff, 0xff});
  for (var i = 0; i < parameters.Q.Length; i++) blob.W(0xff);
  }
  blob.L(parameters.Q);
  blob.L(parameters.P);
  blob.L(parameters.G);
  blob.L(parameters.Y);
  // Reference comparison that is true only when the private branch above picked this magic, so X
  // is appended only to private blobs.
  if (magic == BCryptDhNative.J) {
  blob.L(parameters.X);
  }
  } else if (keyBits > 1024 && keyBits <= 3072) {
  if (parameters.X != null && parameters.X.Length != 0) {
  magic = BCryptDhNative.X;
  blobType = BCryptDhNative.agi;
  } else {
  magic = BCryptDhNative.M;
  blobType = BCryptDhNative.agj;
  }
  blob.L(magic);
  blob.L(StringUtil.At(keyBits / 8, 4));
  // The second layout adds two 4-byte fields, both written as 1, before the seed and Q lengths;
  // ExportKey passes over them with its 12-byte step.
  blob.L(StringUtil.At(1L, 4));
  blob.L(StringUtil.At(1L, 4));
  if (parameters.Seed != null && parameters.Seed.Length != 0) {
  blob.L(StringUtil.At(parameters.Seed.Length, 4));
  blob.L(StringUtil.At(parameters.Q.Length, 4));
  blob.L(StringUtil.Ay(parameters.Counter, 4));
  blob.L(parameters.Seed);
  } else {
  // Without a seed, the seed-length field is Q.Length, matching the Q.Length 0xff bytes written in
  // the seed's place.
  blob.L(StringUtil.At(parameters.Q.Length, 4));
  blob.L(StringUtil.At(parameters.Q.Length, 4));
  blob.L(new byte[] {0xff, 0xff, 0xff, 0xff});
  for (var i = 0; i < parameters.Q.Length; i++) blob.W(0xff);
  }
  blob.L(parameters.Q);
  blob.L(parameters.P);
  blob.L(parameters.G);
  blob.L(parameters.Y);
  if (magic == BCryptDhNative.X) {
  blob.L(parameters.X);
  }
  } else {
  throw new SshException("Inner Error: Unsupported key size");
  }
  // The provider handle opened above is released in finally even when the import status throws.
  try {
  status = NCryptDsaNative.t(providerHandle, IntPtr.Zero, blobType, IntPtr.Zero, out keyHandle, blob.V(), blob.Q(), 0);
  if (status != 0) {
  CheckStatus(status);
  }
  } finally {
  NCryptDsaNative.j(ref providerHandle);
  }
  }

  /// <summary>
  /// Generates a key only when none is held, then overwrites the cached parameters with the
  /// exported ones; with includePrivate false, X is left null.
  /// </summary>
  public DSAParameters ExportParametersCore(int keySize, bool includePrivate) {
  if (keyHandle == IntPtr.Zero) {
  GenerateKey(keySize);
  }
  ExportKey(includePrivate, ref parameters);
  return parameters;
  }

  /// <summary>
  /// Opens a provider, creates a key under the name in algorithmName, and sets its export policy.
  /// Only for a positive keySize does it also set the length in bits before the last call; 0 or
  /// below leaves the length unset.
  /// </summary>
  private void GenerateKey(int keySize) {
  uint status = 0;
  IntPtr providerHandle = IntPtr.Zero;
  if (keyHandle != IntPtr.Zero) {
  NCryptDsaNative.j(ref keyHandle);
  }

  try {
  status = NCryptDsaNative.x(out providerHandle, NCryptDsaNative.agq, 0);

  if (status != 0) {
  CheckStatus(status);
  }
  String algorithm = algorithmName;
  status = NCryptDsaNative.x(providerHandle, out keyHandle, algorithm, null, 0, 0);
  if (status != 0) {
  CheckStatus(status);
  }
  byte[] exportPolicy = BitConverter.GetBytes(NCryptDsaNative.agr);
  status = NCryptDsaNative.G(keyHandle, "Export Policy", exportPolicy, exportPolicy.Length, 0x80000000);
  if (status != 0) {
  CheckStatus(status);
  }
  if (keySize > 0) {
  byte[] lengthBytes = BitConverter.GetBytes(keySize);
  status = NCryptDsaNative.G(keyHandle, "Length", lengthBytes, lengthBytes.Length, 0);
  if (status != 0) {
  CheckStatus(status);
  }
  }
  status = NCryptDsaNative.G(keyHandle, 0);
  if (status != 0) {
  CheckStatus(status);
  }
  } finally {
  NCryptDsaNative.j(ref providerHandle);
  }
  }

  /// <summary>
  /// Two-call pattern: the first call passes a null buffer to learn blobSize, and the second fills
  /// a buffer of that size. The blob's first four bytes pick the layout and whether X is present,
  /// and unknown magic throws.
  /// </summary>
  private void ExportKey(bool includePrivate, ref DSAParameters result) {
  uint status = 0;
  int blobSize = 0;
  String blobType;
  blobType = includePrivate ? BCryptDhNative.agi : BCryptDhNative.agj;
  status = NCryptDsaNative.q(keyHandle, IntPtr.Zero, blobType, IntPtr.Zero, null, 0, out blobSize, 0);
  if (status != 0) {
  CheckStatus(status);
  }

  Byte[] blob = new byte[blobSize];
  status = NCryptDsaNative.q(keyHandle, IntPtr.Zero, blobType, IntPtr.Zero, blob, blob.Length, out blobSize, 0);
  if (status != 0) {
  CheckStatus(status);
  }
  result = new DSAParameters();
  String exportedType = "";
  int offset = 0;
  bool isVersion2 = false;
  if (BufferComparer.a(blob, 0, BCryptDhNative.afw, offset, 4)) {
  exportedType = BCryptDhNative.agj;
  } else if (BufferComparer.a(blob, 0, BCryptDhNative.J, offset, 4)) {
  exportedType = BCryptDhNative.agi;
  } else if (BufferComparer.a(blob, 0, BCryptDhNative.M, offset, 4)) {
  isVersion2 = true;
  exportedType = BCryptDhNative.agj;
  } else if (BufferComparer.a(blob, 0, BCryptDhNative.X, offset, 4)) {
  isVersion2 = true;
  exportedType = BCryptDhNative.agi;
  } else {
  throw new SshException("Specified DSA keys are invalid.");
  }
  offset += 4;
  // In the first layout, seed, Q and X are fixed at 20 bytes, and P, G and Y take keyLength bytes
  // each. For keyLength 128, the counter sits at 8, seed at 12, Q at 32, P at 52, G at 180, Y at
  // 308 and X at 436.
  if (!isVersion2) {
  int keyLength = (int) StringUtil.RG(blob, offset, 4);
  offset += 4;
  result.Counter = (int) StringUtil.RS(blob, offset, 4);
  offset += 4;
  result.Seed = new byte[20];
  Array.Copy(blob, offset, result.Seed, 0, 20);
  offset += 20;
  result.Q = new byte[20];
  Array.Copy(blob, offset, result.Q, 0, 20);
  offset += 20;
  result.P = new byte[keyLength];
  Array.Copy(blob, offset, result.P, 0, keyLength);
  offset += keyLength;
  result.G = new byte[keyLength];
  Array.Copy(blob, offset, result.G, 0, keyLength);
  offset += keyLength;
  result.Y = new byte[keyLength];
  Array.Copy(blob, offset, result.Y, 0, keyLength);
  offset += keyLength;
  if (exportedType == BCryptDhNative.agi) {
  result.X = new byte[20];
  Array.Copy(blob, offset, result.X, 0, 20);
  }
  } else {
  // In the second layout, the seed and group lengths size Seed, Q and X. For seed 32, group 32 and
  // key 256, the seed starts at 28, Q at 60, P at 92, G at 348, Y at 604 and X at 860.
  int keyLength = (int) StringUtil.RG(blob, offset, 4);
  offset += 12;
  int seedLength = (int) StringUtil.RG(blob, offset, 4);
  offset += 4;
  int groupLength = (int) StringUtil.RG(blob, offset, 4);
  offset += 4;
  result.Counter = (int) StringUtil.RS(blob, offset, 4);
  offset += 4;
  result.Seed = new byte[seedLength];
  Array.Copy(blob, offset, result.Seed, 0, seedLength);
  offset += seedLength;
  result.Q = new byte[groupLength];
  Array.Copy(blob, offset, result.Q, 0, groupLength);
  offset += groupLength;
  result.P = new byte[keyLength];
  Array.Copy(blob, offset, result.P, 0, keyLength);
  offset += keyLength;
  result.G = new byte[keyLength];
  Array.Copy(blob, offset, result.G, 0, keyLength);
  offset += keyLength;
  result.Y = new byte[keyLength];
  Array.Copy(blob, offset, result.Y, 0, keyLength);
  offset += keyLength;
  if (exportedType == BCryptDhNative.agi) {
  result.X = new byte[groupLength];
  Array.Copy(blob, offset, result.X, 0, groupLength);
  }
  }

  // A counter of -1 matches the 0xff fill ImportKey writes when there is no seed, so Seed is
  // dropped and Counter reset to 0.
  if (result.Counter == -1) {
  result.Counter = 0;
  result.Seed = null;
  }
  }

  /// <summary>
  /// Signs the given hash, not raw data, with the held key: the first call learns the signature
  /// length and the second fills a buffer of that length.
  /// </summary>
  public byte[] SignData(byte[] hash, String hashAlgorithm, int flags) {
  byte[] signature = null;
  uint status = 0;
  int signatureLength = 0;
  if (keyHandle == IntPtr.Zero) {
  throw new SshException("Specified DSA keys are invalid.");
  }

  status = NCryptDsaNative.X(keyHandle, IntPtr.Zero, hash, hash.Length, null, 0, out signatureLength, 0);
  if (status != 0) {
  CheckStatus(status);
  }
  signature = new byte[signatureLength];
  status = NCryptDsaNative.X(keyHandle, IntPtr.Zero, hash, hash.Length, signature, signature.Length, out signatureLength, 0);
  if (status != 0) {
  CheckStatus(status);
  }
  return signature;
  }

  /// <summary>
  /// Any nonzero status yields false rather than an exception, so a bad signature and a native
  /// error look the same to the caller.
  /// </summary>
  public bool VerifyData(byte[] signature, byte[] hash, String hashAlgorithm) {
  if (keyHandle == IntPtr.Zero) {
  throw new SshException("Specified DSA keys are invalid.");
  }
  uint status = NCryptDsaNative.j(keyHandle, IntPtr.Zero, hash, hash.Length, signature, signature.Length, 0);
  return status == 0;
  }

  /// <summary>
  /// Four known codes get fixed messages; any other nonzero code is printed in lowercase hex, so
  /// 0x80090030 becomes "Inner Error: 0x80090030".
  /// </summary>
  private void CheckStatus(uint status) {
    if (status == 0) return;
    else if (status == 0x80090026) {
  throw new SshException("Inner Error: The supplied handle is invalid.");
  } else if (status == 0x80090028) {
  throw new SshException("Inner Error: The buffer supplied to a function was too small.");
  } else if (status == 0x80090029) {
  throw new SshException("Inner Error: The requested operation is not supported.");
  } else if (status == 0x80090027) {
  throw new SshException("Inner Error: The parameter is incorrect.");
  } else {
  throw new SshException("Inner Error: 0x" + Convert.ToString((long) status, 16));
  }
  }
  }
}
