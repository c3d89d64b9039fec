// PrimeSieveSearch names it BigNumber2.
global using BigNumber2 = SftpClient.BigNum;
using System;
using System.Globalization;
using System.Numerics;

namespace SftpClient {
  /// <summary>An arbitrary-size integer (the key and prime arithmetic of the sync engine) on System.Numerics.BigInteger.</summary>
  internal sealed class BigNum {
    private readonly BigInteger value;

    public static readonly BigNum afb = new BigNum(BigInteger.Zero);
    public static readonly BigNum afc = new BigNum(BigInteger.One);

    private BigNum(BigInteger value) { this.value = value; }

    /// <summary>sign -1, 0 or 1 and the big-endian magnitude.</summary>
    public BigNum(int sign, byte[] magnitude) { value = FromMagnitude(sign, magnitude); }

    public BigNum(string text, int radix) { value = Parse(text, radix); }

    internal static BigInteger FromMagnitude(int sign, byte[] magnitude) {
      // The extra top byte stays zero, so BigInteger reads the magnitude as non-negative even when
      // its first byte has the high bit set: {0x80} becomes 128, not -128.
      byte[] le = new byte[magnitude.Length + 1];
      for (int i = 0; i < magnitude.Length; i++) le[i] = magnitude[magnitude.Length - 1 - i];
      BigInteger v = new BigInteger(le);
      // A sign of 0 gives zero whatever the magnitude holds. Any positive sign keeps the magnitude
      // as it is.
      return sign < 0 ? -v : (sign == 0 ? BigInteger.Zero : v);
    }

    internal static BigInteger Parse(string text, int radix) {
      // The leading "0" stops HexNumber from reading a first digit of 8 to f as a negative two's
      // complement value: "ff" gives 255, not -1.
      if (radix == 16) return BigInteger.Parse("0" + text, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
      if (radix == 10) return BigInteger.Parse(text, CultureInfo.InvariantCulture);
      BigInteger v = BigInteger.Zero;
      // Other radixes go digit by digit. Convert.ToInt32 accepts only radix 2, 8, 10 or 16, so any
      // other radix throws here.
      foreach (char c in text) v = v * radix + Convert.ToInt32(c.ToString(), radix);
      return v;
    }

    internal static string ToRadix(BigInteger v, int radix) {
      if (radix == 10) return v.ToString(CultureInfo.InvariantCulture);
      if (v.Sign < 0) return "-" + ToRadix(-v, radix);
      if (v.IsZero) return "0";
      string digits = "";
      // Digits come out in lower case, least significant first, and are prepended: 255 in radix 16
      // gives "ff". The digit table only reaches radix 36.
      while (!v.IsZero) { digits = "0123456789abcdefghijklmnopqrstuvwxyz"[(int)(v % radix)] + digits; v /= radix; }
      return digits;
    }

    /// <summary>The big-endian two's complement form.</summary>
    internal static byte[] Signed(BigInteger v) {
      // ToByteArray is little-endian two's complement, so reversing it gives the big-endian form:
      // 128 becomes {0x00, 0x80}.
      byte[] le = v.ToByteArray();
      Array.Reverse(le);
      return le;
    }

    /// <summary>The big-endian magnitude without a sign byte.</summary>
    internal static byte[] Unsigned(BigInteger v) {
      byte[] be = Signed(BigInteger.Abs(v));
      // Abs values with the top bit set carry a 0x00 sign byte, which is dropped here: 128 gives
      // {0x80}. Zero keeps its single byte.
      if (be.Length > 1 && be[0] == 0) {
        byte[] r = new byte[be.Length - 1];
        Buffer.BlockCopy(be, 1, r, 0, r.Length);
        return r;
      }
      return be;
    }

    internal static int BitLength(BigInteger v) {
      // A negative value counts the bits of its two's complement form without the sign bit: -1
      // gives 0 and -128 gives 7.
      if (v.Sign < 0) v = -v - 1;
      int bits = 0;
      while (!v.IsZero) { v >>= 1; bits++; }
      return bits;
    }

    internal static BigInteger ModInverse(BigInteger a, BigInteger m) {
      // Extended Euclid. r1 starts inside [0, m), so a negative a works too.
      BigInteger r0 = m, r1 = ((a % m) + m) % m, t0 = 0, t1 = 1;
      while (!r1.IsZero) {
        BigInteger q = r0 / r1;
        BigInteger r = r0 - q * r1; r0 = r1; r1 = r;
        BigInteger t = t0 - q * t1; t0 = t1; t1 = t;
      }
      // A gcd other than 1 means there is no inverse. This includes a ≡ 0, where the loop never
      // runs and r0 stays m.
      if (r0 != 1) throw new ArithmeticException("The number has no inverse modulo m.");
      // t0 can be negative, so it is brought into [0, m): 3 mod 7 gives 5, since 3·5 = 2·7 + 1.
      return ((t0 % m) + m) % m;
    }

    /// <summary>
    /// C# % keeps the dividend's sign. This form returns a value in [0, m) for positive m: -3 mod 7
    /// gives 4.
    /// </summary>
    internal static BigInteger Mod(BigInteger a, BigInteger m) { return ((a % m) + m) % m; }

    public static BigNum e(long v) { return new BigNum(new BigInteger(v)); }

    public BigNum k(BigNum other) { return new BigNum(value + other.value); }
    public BigNum B(BigNum other) { return new BigNum(value - other.value); }
    public BigNum T(BigNum other) { return new BigNum(value * other.value); }
    public BigNum L(BigNum m) { return new BigNum(Mod(value, m.value)); }
    public BigNum x(BigNum m) { return new BigNum(ModInverse(value, m.value)); }
    public BigNum s(BigNum exponent, BigNum m) { return new BigNum(BigInteger.ModPow(value, exponent.value, m.value)); }
    public int w(BigNum other) { return value.CompareTo(other.value); }
    /// <summary>
    /// The explicit cast throws OverflowException outside the int range.
    /// </summary>
    public int l() { return (int)value; }
    public int r() { return BitLength(value); }
    public string Q(int radix) { return ToRadix(value, radix); }
    public byte[] D() { return Unsigned(value); }
    public byte[] ToByteArray() { return Signed(value); }

    // The names PrimeSieveSearch calls.
    public static BigNum Zero { get { return afb; } }
    public static BigNum One { get { return afc; } }
    public static BigNum FromInt64(long v) { return e(v); }
    public BigNum Add(BigNum other) { return k(other); }
    public BigNum Subtract(BigNum other) { return B(other); }
    public BigNum Multiply(BigNum other) { return T(other); }
    /// <summary>
    /// BigInteger division truncates toward zero: -7 / 2 gives -3.
    /// </summary>
    public BigNum Divide(BigNum other) { return new BigNum(value / other.value); }
    public BigNum Mod(BigNum m) { return L(m); }
    public BigNum ModInverse(BigNum m) { return x(m); }
    public int CompareTo(BigNum other) { return w(other); }
    public int ToInt32() { return l(); }
    public int BitCount() { return r(); }

    /// <summary>
    /// Equality is by value, and GetHashCode follows the same value.
    /// </summary>
    public override bool Equals(object obj) { return obj is BigNum b && b.value == value; }
    public override int GetHashCode() { return value.GetHashCode(); }
  }
}
