using System.Numerics;

namespace SftpClient {
  /// <summary>
  /// The arbitrary-size integer of the key-exchange and key-file code: BigNum's arithmetic under
  /// the names those pieces call.
  /// </summary>
  internal sealed class ValueItem {
    private readonly BigInteger value;

    public static readonly ValueItem iri = new ValueItem(BigInteger.One);

    private ValueItem(BigInteger value) { this.value = value; }

    /// <summary>sign -1, 0 or 1 and the big-endian magnitude.</summary>
    public ValueItem(int sign, byte[] magnitude) { value = BigNum.FromMagnitude(sign, magnitude); }

    public ValueItem(string text, int radix) { value = BigNum.Parse(text, radix); }

    public ValueItem D(ValueItem other) { return new ValueItem(value - other.value); }
    public ValueItem V(ValueItem m) { return new ValueItem(BigNum.Mod(value, m.value)); }
    public ValueItem N(ValueItem m) { return new ValueItem(BigNum.ModInverse(value, m.value)); }
    public ValueItem ModPow(ValueItem exponent, ValueItem m) { return new ValueItem(BigInteger.ModPow(value, exponent.value, m.value)); }
    public ValueItem o(ValueItem exponent, ValueItem m) { return ModPow(exponent, m); }
    public int KS(ValueItem other) { return value.CompareTo(other.value); }
    public int J() { return value.Sign; }
    public int BitLength() { return BigNum.BitLength(value); }
    public int GetBitLength() { return BitLength(); }
    public int L() { return BitLength(); }
    public string ToRadixString(int radix) { return BigNum.ToRadix(value, radix); }
    public byte[] ToByteArray() { return BigNum.Signed(value); }
    /// <summary>The signed big-endian bytes, as an SSH mpint and a DER INTEGER carry them.</summary>
    public byte[] W() { return BigNum.Signed(value); }

    public override bool Equals(object obj) { return obj is ValueItem v && v.value == value; }
    public override int GetHashCode() { return value.GetHashCode(); }
  }
}
