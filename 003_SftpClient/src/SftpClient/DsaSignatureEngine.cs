// The managed DSA engine behind ManagedDsa2 (FIPS 186 signatures on System.Numerics.BigInteger);
// key generation uses the platform's DSA. ManagedDsa2 calls it by the short names below.
using System;
using System.Numerics;
using System.Security.Cryptography;

namespace SftpClient {
  internal sealed class DsaSignatureEngine {
    private static readonly RandomNumberGenerator Random = RandomNumberGenerator.Create();
    private DSAParameters key;
    private int format;

    /// <summary>Size in bits of the keys Q generates.</summary>
    public int KeySize = 1024;

    /// <summary>Imports the key.</summary>
    public void dq(DSAParameters parameters) { key = parameters; }

    /// <summary>Clears the signature format.</summary>
    public void a() { format = 0; }

    /// <summary>Signature format: 0 gives r || s, each as long as Q; any other value a DER SEQUENCE of two INTEGERs.</summary>
    public void S(int signatureFormat) { format = signatureFormat; }

    /// <summary>Generates a key of KeySize bits.</summary>
    public DSAParameters Q(bool includePrivate, bool unused) {
      using (DSACryptoServiceProvider dsa = new DSACryptoServiceProvider(KeySize)) {
        dsa.PersistKeyInCsp = false;
        key = dsa.ExportParameters(true);
        return dsa.ExportParameters(includePrivate);
      }
    }

    /// <summary>The leftmost bits of the hash, as many as Q has (FIPS 186-4, 4.6).</summary>
    private BigInteger HashValue(byte[] hash, BigInteger q) {
      int qBytes = key.Q.Length;
      BigInteger z = BigNum.FromMagnitude(1, StringHelper.SubArray(hash, 0, Math.Min(hash.Length, qBytes)));
      int qBits = (int)Math.Ceiling(BigInteger.Log(q, 2) + 1e-9);
      int zBits = 8 * Math.Min(hash.Length, qBytes);
      return zBits > qBits ? z >> (zBits - qBits) : z;
    }

    /// <summary>Signs a hash.</summary>
    public byte[] S(byte[] hash, string hashAlgorithm) {
      if (key.X == null) throw new CryptographicException("DSA error: the key has no private part.");
      BigInteger p = BigNum.FromMagnitude(1, key.P), q = BigNum.FromMagnitude(1, key.Q), g = BigNum.FromMagnitude(1, key.G), x = BigNum.FromMagnitude(1, key.X);
      BigInteger z = HashValue(hash, q);
      byte[] buffer = new byte[key.Q.Length + 8];
      BigInteger r, s;
      do {
        BigInteger k;
        do {
          lock (Random) Random.GetBytes(buffer);
          k = BigNum.FromMagnitude(1, buffer) % q;
        } while (k.IsZero);
        r = BigInteger.ModPow(g, k, p) % q;
        s = (BigInteger.ModPow(k, q - 2, q) * (z + x * r)) % q;
      } while (r.IsZero || s.IsZero);
      int size = key.Q.Length;
      if (format == 0) {
        byte[] result = new byte[2 * size];
        Array.Copy(CipherKey.S(BigNum.Unsigned(r), size), 0, result, 0, size);
        Array.Copy(CipherKey.S(BigNum.Unsigned(s), size), 0, result, size, size);
        return result;
      }
      AsnBuilder writer = new AsnBuilder();
      writer.BeginSequence();
      writer.WriteIntegerBytes(BigNum.Signed(r));
      writer.WriteIntegerBytes(BigNum.Signed(s));
      writer.EndSequence();
      return writer.GetBytes();
    }

    /// <summary>Verifies a signature (r || s, or a DER SEQUENCE) over a hash.</summary>
    public bool W(byte[] signature, string hashAlgorithm, byte[] hash) {
      BigInteger p = BigNum.FromMagnitude(1, key.P), q = BigNum.FromMagnitude(1, key.Q), g = BigNum.FromMagnitude(1, key.G), y = BigNum.FromMagnitude(1, key.Y);
      BigInteger r, s;
      int size = key.Q.Length;
      if (signature.Length == 2 * size) {
        r = BigNum.FromMagnitude(1, StringHelper.SubArray(signature, 0, size));
        s = BigNum.FromMagnitude(1, StringHelper.SubArray(signature, size, size));
      } else {
        try {
          Asn1Reader reader = new Asn1Reader(signature);
          reader.BeginSequence();
          r = BigNum.FromMagnitude(1, reader.ReadIntegerBytes());
          s = BigNum.FromMagnitude(1, reader.ReadIntegerBytes());
        } catch (Exception) {
          return false;
        }
      }
      if (r.Sign <= 0 || r >= q || s.Sign <= 0 || s >= q) return false;
      BigInteger w = BigInteger.ModPow(s, q - 2, q);
      BigInteger u1 = (HashValue(hash, q) * w) % q;
      BigInteger u2 = (r * w) % q;
      BigInteger v = (BigInteger.ModPow(g, u1, p) * BigInteger.ModPow(y, u2, p)) % p % q;
      return v == r;
    }
  }
}
