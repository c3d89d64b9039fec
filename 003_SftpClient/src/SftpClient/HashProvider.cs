// The hash engine behind CryptoDispatcher's hash calls. The dispatcher picks a FIPS, a native or
// a managed provider; on this framework all three run the same code: .NET's MD5 and RIPEMD-160,
// the project's own SHA-1, SHA-2, SHA-3, Keccak and SHAKE classes, and BLAKE2b from Argon2Provider.
// MD2 and MD4 are not available here.
global using FipsHashProvider = SftpClient.HashProvider;
global using NativeHashProvider = SftpClient.HashProvider;
global using ManagedHashProvider = SftpClient.HashProvider;
using System;
using System.Globalization;
using System.Security.Cryptography;

namespace SftpClient {
  internal sealed class HashProvider : ICipherState {
    private string name;
    private HashAlgorithm first;
    private HashAlgorithm second;
    private byte[] hash;

    /// <summary>Whether the platform's own classes compute this hash (MD5, SHA-1 and SHA-2).</summary>
    public static bool M(string algorithm) {
      // Only these five give true; other names, including ones Create accepts, give false.
      switch (Normalize(algorithm)) {
        case "md5": case "sha1": case "sha256": case "sha384": case "sha512": return true;
      }
      return false;
    }

    private static string Normalize(string algorithm) {
      // "SHA-256", "sha_256" and "SHA256" all become "sha256"; '/' stays, hence "sha512/224".
      return algorithm.ToLower(CultureInfo.InvariantCulture).Replace("-", "").Replace("_", "");
    }

    internal static HashAlgorithm Create(string algorithm) {
      KeccakHash keccak;
      switch (Normalize(algorithm)) {
        case "sha1": return new Sha1Hash();
        case "md5": return MD5.Create();
        case "sha256": return new Sha256Hash();
        case "sha224": return new Sha224Hash();
        case "sha512": return new Sha512Hash();
        case "sha512/224": return new Sha512224Hash();
        case "sha512/256": return new Sha512256Hash();
        case "sha384": return new Sha384Hash();
        case "sha3224": return new Sha3224Hash();
        case "sha3256": return new Sha3256Hash();
        case "sha3384": return new Sha3384Hash();
        // SHA3-512 is KeccakHash left as is. The keccak names take the same classes, which derive
        // from KeccakHash, and switch the padding below.
        case "sha3512": return new KeccakHash();
        case "keccak224": keccak = new Sha3224Hash(); break;
        case "keccak256": keccak = new Sha3256Hash(); break;
        case "keccak384": keccak = new Sha3384Hash(); break;
        case "keccak512": keccak = new KeccakHash(); break;
        case "shake128": return new Shake128Hash();
        case "shake256": return new Shake256Hash();
        // "md160" is accepted as another name for RIPEMD-160.
        case "ripemd160": case "md160": return new RIPEMD160Managed();
        case "blake2b": return new Blake2bHash();
        default: throw new CryptographicException("Could not create hash algorithm: \"" + algorithm + "\" is not supported by this implementation.");
      }
      // Keccak is SHA-3 with the original 0x01 padding byte.
      keccak.SetSha3Padding(true);
      keccak.Initialize();
      return keccak;
    }

    /// <summary>BLAKE2b-512 (the one Argon2 uses) as a HashAlgorithm.</summary>
    private sealed class Blake2bHash : HashAlgorithm {
      private Argon2Provider.Blake2b state = new Argon2Provider.Blake2b(64);
      public Blake2bHash() { HashSizeValue = 512; }
      /// <summary>
      /// A fresh 64-byte state lets the object hash again after a final.
      /// </summary>
      public override void Initialize() { state = new Argon2Provider.Blake2b(64); }
      protected override void HashCore(byte[] array, int ibStart, int cbSize) {
        // HashCore can get a slice of a larger array, so only that slice is copied out for
        // Blake2b.
        byte[] part = new byte[cbSize];
        Array.Copy(array, ibStart, part, 0, cbSize);
        state.Update(part);
      }
      protected override byte[] HashFinal() { return state.Final(); }
    }

    public void Initialize(string algorithm) {
      name = algorithm;
      hash = null;
      if (Normalize(algorithm) == "md5sha1") {
        // The TLS 1.0 handshake hash: MD5 followed by SHA-1, 36 bytes.
        first = MD5.Create();
        second = new Sha1Hash();
      } else {
        first = Create(algorithm);
        second = null;
      }
    }

    public void Update(byte[] data, int offset, int count, bool final) {
      first.TransformBlock(data, offset, count, null, 0);
      if (second != null) second.TransformBlock(data, offset, count, null, 0);
      // After a final update the digest is fixed, and GetHash returns it until Reset or
      // Initialize.
      if (final) Finish();
    }

    private void Finish() {
      first.TransformFinalBlock(new byte[0], 0, 0);
      if (second == null) {
        hash = first.Hash;
      } else {
        second.TransformFinalBlock(new byte[0], 0, 0);
        hash = new byte[first.Hash.Length + second.Hash.Length];
        Array.Copy(first.Hash, 0, hash, 0, first.Hash.Length);
        Array.Copy(second.Hash, 0, hash, first.Hash.Length, second.Hash.Length);
      }
    }

    public byte[] GetHash() {
      // Asking for the hash without a final update finishes it now.
      if (hash == null) Finish();
      return hash;
    }

    public void Reset() {
      // Before any Initialize this does nothing.
      if (name != null) Initialize(name);
    }

    public ICipherState Clone() {
      HashProvider copy = new HashProvider();
      copy.name = name;
      // The copy shares the finished digest array, if there is one.
      copy.hash = hash;
      copy.first = CloneState(first);
      copy.second = second == null ? null : CloneState(second);
      return copy;
    }

    /// <summary>
    /// Only classes derived from these four can copy a running state; MD5 and RIPEMD-160 here
    /// throw.
    /// </summary>
    private static HashAlgorithm CloneState(HashAlgorithm algorithm) {
      if (algorithm is Sha1Hash) return (HashAlgorithm)((Sha1Hash)algorithm).Clone();
      if (algorithm is Sha256Hash) return (HashAlgorithm)((Sha256Hash)algorithm).Clone();
      if (algorithm is Sha512Hash) return (HashAlgorithm)((Sha512Hash)algorithm).Clone();
      if (algorithm is KeccakHash) return (HashAlgorithm)((KeccakHash)algorithm).Clone();
      throw new CryptographicException("The running state of this hash cannot be copied.");
    }
  }
}
