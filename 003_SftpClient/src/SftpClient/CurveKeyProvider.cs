// The elliptic-curve engine behind CryptoDispatcher's EdDSA and key-agreement calls, on
// System.Numerics.BigInteger: Ed25519 signatures with the ctx/ph variants (RFC 8032), X25519
// (RFC 7748), and ECDH and ECDSA on nistp256/384/521 (FIPS 186-4). Ed448 and X448 are not
// available here. The dispatcher picks a platform or a managed provider; both run this code.
global using PlatformEdDsaProvider = SftpClient.CurveKeyProvider;
global using ManagedEdDsaProvider = SftpClient.CurveKeyProvider;
using System;
using System.Globalization;
using System.Numerics;
using System.Security.Cryptography;

namespace SftpClient {
  /// <summary>
  /// Curve codes 0 to 2 pick a NIST curve by index, 3 is Ed25519 and 5 is X25519. GenerateKey
  /// rejects any other code.
  /// </summary>
  internal sealed class CurveKeyProvider : ICryptoKeyOps {
    private static readonly RandomNumberGenerator Random = RandomNumberGenerator.Create();
    private CipherKey key = new CipherKey();
    private int signMode;

    private static byte[] RandomBytes(int count) {
      byte[] b = new byte[count];
      // The lock keeps threads from using the one shared generator at the same time.
      lock (Random) Random.GetBytes(b);
      return b;
    }

    /// <summary>
    /// The C# remainder keeps the sign of a, so a negative remainder is shifted into 0 to m-1. For
    /// example, Mod(-3, 7) is 4.
    /// </summary>
    private static BigInteger Mod(BigInteger a, BigInteger m) { BigInteger r = a % m; return r.Sign < 0 ? r + m : r; }

    /// <summary>
    /// This is Fermat inversion, so m must be prime. A multiple of m gives 0 rather than an error.
    /// </summary>
    private static BigInteger Inverse(BigInteger a, BigInteger m) { return BigInteger.ModPow(Mod(a, m), m - 2, m); }

    private static BigInteger FromBigEndian(byte[] b) {
      // The extra zero byte at the top keeps the value positive. Without it, the single byte 0x80
      // would read as -128.
      byte[] le = new byte[b.Length + 1];
      for (int i = 0; i < b.Length; i++) le[i] = b[b.Length - 1 - i];
      return new BigInteger(le);
    }

    private static byte[] ToBigEndian(BigInteger v, int length) {
      byte[] le = v.ToByteArray();
      // Only the low length bytes are kept, so the value must fit. ToByteArray may add a zero sign
      // byte, as in FF 00 for 255, and that byte is dropped when it does not fit.
      byte[] r = new byte[length];
      for (int i = 0; i < le.Length && i < length; i++) r[length - 1 - i] = le[i];
      return r;
    }

    private static BigInteger FromLittleEndian(byte[] b) {
      // The extra zero byte keeps the value positive, as in FromBigEndian.
      byte[] le = new byte[b.Length + 1];
      Array.Copy(b, le, b.Length);
      return new BigInteger(le);
    }

    private static byte[] ToLittleEndian(BigInteger v, int length) {
      byte[] le = v.ToByteArray();
      byte[] r = new byte[length];
      Array.Copy(le, r, Math.Min(length, le.Length));
      return r;
    }

    /// <summary>A key held by a Windows key handle (CNG); this build has no such store.</summary>
    public void h(IntPtr handle, string name) {
      throw new CryptographicException("EC error: keys held by a native key handle need the Windows key store.");
    }

    public void ImportKey(CipherKey value) { key = value; }

    public CipherKey ExportKey() { return key; }

    public void Reset() { signMode = 0; }

    public void SetKeySize(int mode) { signMode = mode; }

    public CipherKey GenerateKey(int curve) {
      CipherKey k = new CipherKey();
      k.dH(CipherKey.dR(curve));
      if (curve == 3) {
        // Any 32 bytes serve as an Ed25519 seed, because the scalar comes from hashing them.
        k.P = RandomBytes(32);
        k.G = Ed25519.PublicKey(k.P);
      } else if (curve == 5) {
        k.P = RandomBytes(32);
        // X25519 clamps the scalar itself, so the raw random bytes are stored.
        k.G = X25519(k.P, Basepoint9());
      } else if (curve >= 0 && curve <= 2) {
        NistCurve c = NistCurve.Get(curve);
        BigInteger d;
        // Eight spare bytes make the bias of reducing mod N negligible. Zero is drawn again
        // because the private scalar must lie in 1 to N-1.
        do { d = Mod(FromBigEndian(RandomBytes(c.Size + 8)), c.N); } while (d.IsZero);
        BigInteger[] q = c.Multiply(d, c.Gx, c.Gy);
        k.x = ToBigEndian(d, c.Size);
        k.iux = ToBigEndian(q[0], c.Size);
        k.iuy = ToBigEndian(q[1], c.Size);
      } else {
        throw new CryptographicException("EC error: curve " + CipherKey.dG(curve) + " is not supported by this implementation.");
      }
      return k;
    }

    /// <summary>
    /// No prehash and an empty context give plain Ed25519, with no dom2 prefix.
    /// </summary>
    public byte[] Sign(byte[] data) { return SignWithContext(data, false, new byte[0]); }

    public bool Verify(byte[] data, byte[] signature) { return VerifyWithContext(data, signature, false, new byte[0]); }

    /// <summary>
    /// For the NIST curves, data is taken as a hash already computed, and prehashed and context are
    /// ignored.
    /// </summary>
    public byte[] SignWithContext(byte[] data, bool prehashed, byte[] context) {
      if (key.iva == 3) {
        if (key.P == null) throw new CryptographicException("EdDSA error: the key has no private part.");
        return Ed25519.Sign(key.P, data, prehashed, context);
      }
      if (key.iva >= 0 && key.iva <= 2) {
        if (key.x == null) throw new CryptographicException("ECDSA error: the key has no private part.");
        return NistCurve.Get(key.iva).Sign(FromBigEndian(key.x), data);
      }
      throw new CryptographicException("EC error: this key cannot sign.");
    }

    public bool VerifyWithContext(byte[] data, byte[] signature, bool prehashed, byte[] context) {
      if (key.iva == 3) return Ed25519.Verify(key.G, data, signature, prehashed, context);
      if (key.iva >= 0 && key.iva <= 2) return NistCurve.Get(key.iva).Verify(FromBigEndian(key.iux), FromBigEndian(key.iuy), data, signature);
      throw new CryptographicException("EC error: this key cannot verify.");
    }

    /// <summary>Key agreement with the peer's public key; mode 99 returns the raw shared secret.</summary>
    public byte[] Agree(CipherKey peer, int mode, byte[] salt, byte[] info, byte[] secret) {
      if (mode != 99) throw new CryptographicException("EC error: key derivation mode " + mode.ToString() + " is not supported by this implementation.");
      if (key.iva == 5) {
        byte[] shared = X25519(key.P, peer.G);
        int zero = 0;
        // OR-ing every byte finds an all-zero result, which RFC 7748 says to reject. Small-order
        // peer points produce it.
        foreach (byte b in shared) zero |= b;
        if (zero == 0) throw new CryptographicException("X25519: the peer's key gives an all-zero secret.");
        return shared;
      }
      if (key.iva >= 0 && key.iva <= 2) {
        NistCurve c = NistCurve.Get(key.iva);
        BigInteger px = FromBigEndian(peer.iux), py = FromBigEndian(peer.iuy);
        // A point off the curve is rejected before the private scalar is multiplied by it.
        if (!c.IsOnCurve(px, py)) throw new CryptographicException("ECDH: the peer's point is not on the curve.");
        BigInteger[] s = c.Multiply(FromBigEndian(key.x), px, py);
        if (s == null) throw new CryptographicException("ECDH: the shared point is the point at infinity.");
        // Only the x-coordinate, padded to the field size, is returned as the secret.
        return ToBigEndian(s[0], c.Size);
      }
      throw new CryptographicException("EC error: curve " + CipherKey.dG(key.iva) + " is not supported for key agreement by this implementation.");
    }

    /// <summary>Agreement followed by a named KDF; nothing calls it and this build has no such KDF.</summary>
    public byte[] DeriveKey(CipherKey peer, string algorithm, byte[] salt, byte[] info, byte[] secret, byte[] label, byte[] context) {
      throw new CryptographicException("EC error: key derivation with " + algorithm + " is not supported by this implementation.");
    }

    // X25519 (RFC 7748, 5)

    private static byte[] Basepoint9() { byte[] u = new byte[32]; u[0] = 9; return u; }

    internal static byte[] X25519(byte[] scalar, byte[] uBytes) {
      BigInteger p = (BigInteger.One << 255) - 19;
      byte[] k = (byte[])scalar.Clone();
      // Clamping clears the low three bits, clears bit 255 and sets bit 254, as RFC 7748 requires.
      k[0] &= 248; k[31] &= 127; k[31] |= 64;
      byte[] u = (byte[])uBytes.Clone();
      // The top bit of u is ignored. Values from p up to 2^255-1 are reduced mod p on the next
      // line.
      u[31] &= 127;
      BigInteger kk = FromLittleEndian(k), x1 = FromLittleEndian(u) % p;
      // The ladder starts with (x2, z2) as the neutral point and (x3, z3) as u. a24 is the RFC
      // 7748 constant for curve25519.
      BigInteger x2 = 1, z2 = 0, x3 = x1, z3 = 1, a24 = 121665;
      int swap = 0;
      // The clamped scalar has bit 254 as its highest set bit, so the ladder starts there.
      for (int t = 254; t >= 0; t--) {
        int kt = (int)((kk >> t) & 1);
        // swap is set only when the current bit differs from the previous one, so the pair is
        // exchanged only on a change.
        swap ^= kt;
        if (swap == 1) { BigInteger tx = x2; x2 = x3; x3 = tx; BigInteger tz = z2; z2 = z3; z3 = tz; }
        swap = kt;
        BigInteger a = Mod(x2 + z2, p), aa = a * a % p, b = Mod(x2 - z2, p), bb = b * b % p, e = Mod(aa - bb, p);
        BigInteger c = Mod(x3 + z3, p), d = Mod(x3 - z3, p), da = d * a % p, cb = c * b % p;
        x3 = BigInteger.ModPow(da + cb, 2, p);
        z3 = x1 * BigInteger.ModPow(Mod(da - cb, p), 2, p) % p;
        x2 = aa * bb % p;
        z2 = e * ((aa + a24 * e) % p) % p;
      }
      // This applies the swap still pending from the last bit.
      if (swap == 1) { x2 = x3; z2 = z3; }
      // If z2 is zero its inverse is also zero, so the result is all zeros, which Agree rejects.
      return ToLittleEndian(x2 * Inverse(z2, p) % p, 32);
    }

    // Ed25519 (RFC 8032, 5.1), extended coordinates (X, Y, Z, T).

    private static class Ed25519 {
      private static readonly BigInteger P = (BigInteger.One << 255) - 19;
      /// <summary>
      /// L is the order of the group the base point generates.
      /// </summary>
      private static readonly BigInteger L = (BigInteger.One << 252) + BigInteger.Parse("27742317777372353535851937790883648493");
      private static readonly BigInteger D = Mod(-121665 * Inverse(121666, P), P);
      /// <summary>
      /// This is a square root of -1 mod p. It corrects a root candidate that is off by that
      /// factor.
      /// </summary>
      private static readonly BigInteger SqrtM1 = BigInteger.ModPow(2, (P - 1) / 4, P);
      private static readonly BigInteger[] B = Base();

      private static BigInteger[] Base() {
        // The base point has y = 4/5 and an even x.
        BigInteger y = Mod(4 * Inverse(5, P), P);
        BigInteger x = RecoverX(y, 0);
        return new BigInteger[] { x, y, 1, x * y % P };
      }

      private static BigInteger RecoverX(BigInteger y, int sign) {
        BigInteger x2 = Mod((y * y - 1) * Inverse(D * y * y + 1, P), P);
        // x = 0 has no odd form, so a request for sign 1 fails.
        if (x2.IsZero) { if (sign == 1) return -1; return 0; }
        // Since p mod 8 is 5, x2^((p+3)/8) is a square root of either x2 or -x2.
        BigInteger x = BigInteger.ModPow(x2, (P + 3) / 8, P);
        if (Mod(x * x - x2, P) != 0) x = x * SqrtM1 % P;
        // -1 tells the caller that y gives no point on the curve.
        if (Mod(x * x - x2, P) != 0) return -1;
        if ((int)(x & 1) != sign) x = P - x;
        return x;
      }

      private static BigInteger[] Add(BigInteger[] p, BigInteger[] q) {
        // The same formula also doubles a point, so Multiply uses it for both steps.
        BigInteger a = Mod((p[1] - p[0]) * (q[1] - q[0]), P), b = Mod((p[1] + p[0]) * (q[1] + q[0]), P);
        BigInteger c = 2 * p[3] * q[3] % P * D % P, d = 2 * p[2] * q[2] % P;
        BigInteger e = Mod(b - a, P), f = Mod(d - c, P), g = (d + c) % P, h = (b + a) % P;
        return new BigInteger[] { e * f % P, g * h % P, f * g % P, e * h % P };
      }

      private static BigInteger[] Multiply(BigInteger s, BigInteger[] point) {
        // (0, 1, 1, 0) is the neutral point. The loop starts at least one bit above the top bit of
        // s, so a rounding error in Log cannot skip a bit. Leading zero bits only double the
        // neutral point.
        BigInteger[] q = { 0, 1, 1, 0 };
        for (int i = (int)Math.Ceiling(BigInteger.Log(BigInteger.Max(s, 1), 2)) + 1; i >= 0; i--) {
          q = Add(q, q);
          if (((s >> i) & 1) == 1) q = Add(q, point);
        }
        return q;
      }

      private static byte[] Encode(BigInteger[] point) {
        // Z is divided out first, so equal points always give equal bytes.
        BigInteger zi = Inverse(point[2], P);
        BigInteger x = point[0] * zi % P, y = point[1] * zi % P;
        byte[] r = ToLittleEndian(y, 32);
        // The low bit of x goes into the top bit, which y never uses because y < p.
        r[31] |= (byte)((int)(x & 1) << 7);
        return r;
      }

      private static BigInteger[] Decode(byte[] s) {
        if (s == null || s.Length != 32) return null;
        byte[] yb = (byte[])s.Clone();
        int sign = yb[31] >> 7;
        yb[31] &= 127;
        BigInteger y = FromLittleEndian(yb);
        // A y at or above p is a non-canonical encoding and is rejected.
        if (y >= P) return null;
        BigInteger x = RecoverX(y, sign);
        if (x.Sign < 0) return null;
        return new BigInteger[] { x, y, 1, x * y % P };
      }

      private static byte[] Sha512(params byte[][] parts) {
        Sha512Hash hash = new Sha512Hash();
        foreach (byte[] part in parts) hash.TransformBlock(part, 0, part.Length, null, 0);
        hash.TransformFinalBlock(new byte[0], 0, 0);
        return hash.Hash;
      }

      /// <summary>dom2 for Ed25519ctx and Ed25519ph; plain Ed25519 has none.</summary>
      private static byte[] Dom(bool prehashed, byte[] context) {
        if (!prehashed && (context == null || context.Length == 0)) return new byte[0];
        byte[] label = System.Text.Encoding.ASCII.GetBytes("SigEd25519 no Ed25519 collisions");
        byte[] ctx = context ?? new byte[0];
        byte[] r = new byte[label.Length + 2 + ctx.Length];
        Array.Copy(label, r, label.Length);
        r[label.Length] = (byte)(prehashed ? 1 : 0);
        // The context length takes a single byte, as dom2 defines it.
        r[label.Length + 1] = (byte)ctx.Length;
        Array.Copy(ctx, 0, r, label.Length + 2, ctx.Length);
        return r;
      }

      private static BigInteger Scalar(byte[] h) {
        byte[] a = new byte[32];
        Array.Copy(h, a, 32);
        // This is the same clamping as in X25519: a multiple of 8 with bit 254 set.
        a[0] &= 248; a[31] &= 127; a[31] |= 64;
        return FromLittleEndian(a);
      }

      public static byte[] PublicKey(byte[] seed) {
        return Encode(Multiply(Scalar(Sha512(seed)), B));
      }

      public static byte[] Sign(byte[] seed, byte[] message, bool prehashed, byte[] context) {
        byte[] h = Sha512(seed);
        BigInteger a = Scalar(h);
        byte[] prefix = new byte[32];
        Array.Copy(h, 32, prefix, 0, 32);
        // Ed25519ph signs the SHA-512 of the message instead of the message itself.
        byte[] m = prehashed ? Sha512(message) : message;
        byte[] dom = Dom(prehashed, context);
        // The public key is recomputed from the seed, so it always matches the private part.
        byte[] publicKey = Encode(Multiply(a, B));
        // The nonce comes from the secret hash half and the message. Signing therefore needs no
        // randomness, and the same input always gives the same signature.
        BigInteger r = FromLittleEndian(Sha512(dom, prefix, m)) % L;
        byte[] rEncoded = Encode(Multiply(r, B));
        BigInteger k = FromLittleEndian(Sha512(dom, rEncoded, publicKey, m)) % L;
        BigInteger s = (r + k * a) % L;
        byte[] signature = new byte[64];
        Array.Copy(rEncoded, signature, 32);
        Array.Copy(ToLittleEndian(s, 32), 0, signature, 32, 32);
        return signature;
      }

      public static bool Verify(byte[] publicKey, byte[] message, byte[] signature, bool prehashed, byte[] context) {
        if (signature == null || signature.Length != 64) return false;
        BigInteger[] a = Decode(publicKey);
        byte[] rEncoded = new byte[32], sBytes = new byte[32];
        Array.Copy(signature, rEncoded, 32);
        Array.Copy(signature, 32, sBytes, 0, 32);
        BigInteger[] r = Decode(rEncoded);
        BigInteger s = FromLittleEndian(sBytes);
        // An s at or above L is rejected, so no second encoding of a valid signature is accepted.
        if (a == null || r == null || s >= L) return false;
        byte[] m = prehashed ? Sha512(message) : message;
        BigInteger k = FromLittleEndian(Sha512(Dom(prehashed, context), rEncoded, publicKey, m)) % L;
        // This checks [s]B = R + [k]A. Comparing the encodings compares affine points.
        byte[] left = Encode(Multiply(s, B));
        byte[] right = Encode(Add(r, Multiply(k, a)));
        for (int i = 0; i < 32; i++) if (left[i] != right[i]) return false;
        return true;
      }
    }

    // Short-Weierstrass curves y^2 = x^3 - 3x + b (affine coordinates).

    private sealed class NistCurve {
      public BigInteger Prime, B, Gx, Gy, N;
      public int Size;
      /// <summary>
      /// Index 0, 1 and 2 give the three curves. 32, 48 and 66 are the field lengths in bytes, and
      /// 66 bytes hold 521 bits.
      /// </summary>
      private static readonly NistCurve[] Curves = { new NistCurve(EcCurveInfo.J(0), 32), new NistCurve(EcCurveInfo.J(1), 48), new NistCurve(EcCurveInfo.J(2), 66) };

      private NistCurve(EcCurveInfo info, int size) {
        Prime = FromBigEndian(info.h); B = FromBigEndian(info.x); Gx = FromBigEndian(info.T); Gy = FromBigEndian(info.ivu); N = FromBigEndian(info.q); Size = size;
      }

      public static NistCurve Get(int curve) { return Curves[curve]; }

      public bool IsOnCurve(BigInteger x, BigInteger y) {
        // Both coordinates must lie in 0 to p-1 before the equation is checked.
        if (x.Sign < 0 || x >= Prime || y.Sign < 0 || y >= Prime) return false;
        return Mod(y * y - (x * x * x - 3 * x + B), Prime).IsZero;
      }

      /// <summary>Point addition; null is the point at infinity.</summary>
      private BigInteger[] Add(BigInteger[] p, BigInteger[] q) {
        if (p == null) return q;
        if (q == null) return p;
        BigInteger lambda;
        // Equal x means q is either p or its negative. A point and its negative sum to infinity;
        // otherwise this is doubling, where a = -3 gives 3x^2 - 3.
        if (p[0] == q[0]) {
          if (Mod(p[1] + q[1], Prime).IsZero) return null;
          lambda = Mod((3 * p[0] * p[0] - 3) * Inverse(2 * p[1], Prime), Prime);
        } else {
          lambda = Mod((q[1] - p[1]) * Inverse(q[0] - p[0], Prime), Prime);
        }
        BigInteger x = Mod(lambda * lambda - p[0] - q[0], Prime);
        return new BigInteger[] { x, Mod(lambda * (p[0] - x) - p[1], Prime) };
      }

      public BigInteger[] Multiply(BigInteger k, BigInteger x, BigInteger y) {
        BigInteger[] result = null, addend = { x, y };
        // A k of zero or below leaves result null, the point at infinity.
        while (k.Sign > 0) {
          if (!k.IsEven) result = Add(result, addend);
          addend = Add(addend, addend);
          k >>= 1;
        }
        return result;
      }

      private BigInteger HashValue(byte[] hash) {
        BigInteger z = FromBigEndian(hash);
        // nBits is the bit length of N. The 1e-9 guards against Log landing just below a whole
        // number.
        int nBits = (int)Math.Ceiling(BigInteger.Log(N, 2) + 1e-9);
        // Only the leftmost nBits of the hash are used. For example, a 64-byte hash on the 256-bit
        // curve is shifted right by 256 bits.
        return hash.Length * 8 > nBits ? z >> (hash.Length * 8 - nBits) : z;
      }

      /// <summary>ECDSA over a hash; the signature is r || s, each as long as the field.</summary>
      public byte[] Sign(BigInteger d, byte[] hash) {
        BigInteger z = HashValue(hash), r, s;
        do {
          BigInteger k;
          // A fresh k is drawn for each try, with eight spare bytes so the reduction mod N has
          // negligible bias.
          do { k = Mod(FromBigEndian(RandomBytes(Size + 8)), N); } while (k.IsZero);
          r = Mod(Multiply(k, Gx, Gy)[0], N);
          s = Mod(Inverse(k, N) * (z + r * d), N);
        } while (r.IsZero || s.IsZero);
        byte[] sig = new byte[2 * Size];
        Array.Copy(ToBigEndian(r, Size), sig, Size);
        Array.Copy(ToBigEndian(s, Size), 0, sig, Size, Size);
        return sig;
      }

      public bool Verify(BigInteger qx, BigInteger qy, byte[] hash, byte[] signature) {
        if (signature == null || signature.Length != 2 * Size || !IsOnCurve(qx, qy)) return false;
        byte[] rb = new byte[Size], sb = new byte[Size];
        Array.Copy(signature, rb, Size);
        Array.Copy(signature, Size, sb, 0, Size);
        BigInteger r = FromBigEndian(rb), s = FromBigEndian(sb);
        // r and s must both lie in 1 to N-1.
        if (r.Sign <= 0 || r >= N || s.Sign <= 0 || s >= N) return false;
        BigInteger w = Inverse(s, N);
        // This computes u1 G + u2 Q with u1 = z/s and u2 = r/s. The signature holds when the
        // point's x mod N equals r.
        BigInteger[] point = Add(Multiply(Mod(HashValue(hash) * w, N), Gx, Gy), Multiply(Mod(r * w, N), qx, qy));
        return point != null && Mod(point[0], N) == r;
      }
    }
  }
}
