using System;
using System.Globalization;
using System.Numerics;

namespace SftpClient {
  /// <summary>
  /// Domain parameters of the named prime curves, indexed like the curve ids of CipherKey
  /// (0 nistp256, 1 nistp384, 2 nistp521): prime (h), a (e), b (x), generator x (T) and y (ivu),
  /// order (q), cofactor (m), all big-endian.
  /// </summary>
  internal sealed class EcCurveInfo {
    public byte[] h, e, x, T, ivu, q;
    public int m = 1;
    public byte[] Seed;

    private static readonly EcCurveInfo[] Curves = {
      Named((BigInteger.One << 256) - (BigInteger.One << 224) + (BigInteger.One << 192) + (BigInteger.One << 96) - 1,
        "5ac635d8aa3a93e7b3ebbd55769886bc651d06b0cc53b0f63bce3c3e27d2604b",
        "6b17d1f2e12c4247f8bce6e563a440f277037d812deb33a0f4a13945d898c296",
        "4fe342e2fe1a7f9b8ee7eb4a7c0f9e162bce33576b315ececbb6406837bf51f5",
        "ffffffff00000000ffffffffffffffffbce6faada7179e84f3b9cac2fc632551"),
      Named((BigInteger.One << 384) - (BigInteger.One << 128) - (BigInteger.One << 96) + (BigInteger.One << 32) - 1,
        "b3312fa7e23ee7e4988e056be3f82d19181d9c6efe8141120314088f5013875ac656398d8a2ed19d2a85c8edd3ec2aef",
        "aa87ca22be8b05378eb1c71ef320ad746e1d3b628ba79b9859f741e082542a385502f25dbf55296c3a545e3872760ab7",
        "3617de4a96262c6f5d9e98bf9292dc29f8f41dbd289a147ce9da3113b5f0b8c00a60b1ce1d7e819d7a431d7c90ea0e5f",
        "ffffffffffffffffffffffffffffffffffffffffffffffffc7634d81f4372ddf581a0db248b0a77aecec196accc52973"),
      Named((BigInteger.One << 521) - 1,
        "0051953eb9618e1c9a1f929a21a0b68540eea2da725b99b315f3b8b489918ef109e156193951ec7e937b1652c0bd3bb1bf073573df883d2c34f1ef451fd46b503f00",
        "00c6858e06b70404e9cd9e3ecb662395b4429c648139053fb521f828af606b4d3dbaa14b5e77efe75928fe1dc127a2ffa8de3348b3c1856a429bf97e7e31c2e5bd66",
        "011839296a789a3bc0045c8a5fb42c7d1bd998f54449579b446817afbd17273e662c97ee72995ef42640c550b9013fad0761353c7086a272c24088be94769fd16650",
        "01fffffffffffffffffffffffffffffffffffffffffffffffffffffffffffffffffa51868783bf2f966b7fcc0148f709a5d03bb5c9b8899c47aebb6fb71e91386409")
    };

    public EcCurveInfo(byte[] prime, byte[] a, byte[] b, byte[] gx, byte[] gy, byte[] order, byte[] seed) {
      h = prime; e = a; x = b; T = gx; ivu = gy; q = order; Seed = seed;
    }

    private static EcCurveInfo Named(BigInteger prime, string b, string gx, string gy, string n) {
      // a is stored as prime - 3, since all three curves have a = -3 mod p.
      return new EcCurveInfo(Bytes(prime), Bytes(prime - 3), Hex(b), Hex(gx), Hex(gy), Hex(n), null);
    }

    /// <summary>
    /// The leading "0" stops HexNumber from reading a high first digit as a sign; "ff" alone parses
    /// as -1.
    /// </summary>
    private static byte[] Hex(string hex) { return Bytes(BigInteger.Parse("0" + hex, NumberStyles.HexNumber)); }

    private static byte[] Bytes(BigInteger value) {
      byte[] le = value.ToByteArray();
      int n = le.Length;
      while (n > 1 && le[n - 1] == 0) n--;
      byte[] be = new byte[n];
      for (int i = 0; i < n; i++) be[i] = le[n - 1 - i];
      return be;
    }

    /// <summary>The curve at index, or null.</summary>
    public static EcCurveInfo J(int index) { return index >= 0 && index < Curves.Length ? Curves[index] : null; }

    /// <summary>The index of the named curve with these parameters, or -1.</summary>
    public int y() {
      for (int i = 0; i < Curves.Length; i++) {
        EcCurveInfo c = Curves[i];
        // Seed and the cofactor m take no part in the match.
        if (Same(c.h, h) && Same(c.e, e) && Same(c.x, x) && Same(c.T, T) && Same(c.ivu, ivu) && Same(c.q, q)) return i;
      }
      return -1;
    }

    private static bool Same(byte[] a, byte[] b) {
      // A null never matches, not even another null.
      if (a == null || b == null) return false;
      // Leading zeros are skipped, so 00 01 equals 01; the last byte is kept, so zero compares as
      // one byte.
      int i = 0, j = 0;
      while (i < a.Length - 1 && a[i] == 0) i++;
      while (j < b.Length - 1 && b[j] == 0) j++;
      if (a.Length - i != b.Length - j) return false;
      for (; i < a.Length; i++, j++) if (a[i] != b[j]) return false;
      return true;
    }
  }
}
