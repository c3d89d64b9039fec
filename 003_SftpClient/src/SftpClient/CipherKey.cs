// Elliptic-curve key values (NIST curves, Ed25519/Ed448 and X25519/X448) as the engine passes
// them around: the curve id, the curve OID, the public point or public bytes and the private
// value. The async side names the same holder EdDsaKey. Some pieces call the short names kept at
// the end of this file.
global using EdDsaKey = SftpClient.CipherKey;
using System;

namespace SftpClient {
  internal sealed class CipherKey {
    // Curve ids: 0 nistp256, 1 nistp384, 2 nistp521, 3 Ed25519, 4 Ed448, 5 X25519, 6 X448.
    private static readonly string[] Oids = { "1.2.840.10045.3.1.7", "1.3.132.0.34", "1.3.132.0.35", "1.3.101.112", "1.3.101.113", "1.3.101.110", "1.3.101.111" };
    private static readonly string[] Names = { "nistp256", "nistp384", "nistp521", "ed25519", "ed448", "x25519", "x448" };
    private static readonly string[] OtherNames = { "secp256r1", "secp384r1", "secp521r1", "curve25519-ed", "curve448-ed", "curve25519", "curve448" };
    private static readonly int[] Bits = { 256, 384, 521, 256, 456, 256, 448 };
    private static readonly int[] FieldBytes = { 32, 48, 66, 32, 57, 32, 56 };

    /// <summary>Curve id, -1 while no curve is set.</summary>
    public int iva = -1;
    /// <summary>Curve OID.</summary>
    public string iuz = "";
    /// <summary>Public point coordinates of a Weierstrass curve key, padded to the field size.</summary>
    public byte[] iux;
    public byte[] iuy;
    /// <summary>Private scalar of a Weierstrass curve key.</summary>
    public byte[] x;
    /// <summary>Public and private key bytes of an Edwards or Montgomery curve key.</summary>
    public byte[] G;
    public byte[] P;

    public CipherKey() {
    }

    /// <summary>A public key on curve: the raw key bytes, or an encoded point for the NIST curves.</summary>
    public CipherKey(int curve, byte[] publicData) {
      dH(dR(curve));
      if (IsRawKeyCurve(curve)) G = publicData;
      else dd(publicData);
    }

    public int CurveId { get { return iva; } set { iva = value; } }
    public byte[] PublicKey { get { return G; } }
    public byte[] PublicKeyBytes { get { return G; } }

    public bool IsEdwardsCurve() { return iva == 3 || iva == 4; }

    private static bool IsRawKeyCurve(int curve) { return curve >= 3 && curve <= 6; }

    /// <summary>Sets the curve from its OID or one of its names.</summary>
    public void dH(string name) {
      iva = dl(name);
      iuz = iva == -1 ? name : Oids[iva];
    }

    /// <summary>The curve OID.</summary>
    public string dd() { return iuz; }

    /// <summary>Sets the public point from its encoding: 04 || X || Y (uncompressed).</summary>
    public void dd(byte[] point) {
      int size = z();
      if (point == null || point.Length != 2 * size + 1 || point[0] != 4) throw new EngineException(280, "Invalid EC point encoding.");
      iux = StringHelper.SubArray(point, 1, size);
      iuy = StringHelper.SubArray(point, 1 + size, size);
    }

    /// <summary>The public point as 04 || X || Y, or 02/03 || X when compressed.</summary>
    public byte[] dB(bool compressed) {
      int size = z();
      byte[] px = S(iux, size);
      if (compressed) {
        byte[] c = new byte[size + 1];
        c[0] = (byte)(((iuy[iuy.Length - 1] & 1) == 0) ? 2 : 3);
        Array.Copy(px, 0, c, 1, size);
        return c;
      }
      byte[] py = S(iuy, size);
      byte[] result = new byte[2 * size + 1];
      result[0] = 4;
      Array.Copy(px, 0, result, 1, size);
      Array.Copy(py, 0, result, 1 + size, size);
      return result;
    }

    public byte[] EncodePoint(bool compressed) { return dB(compressed); }
    public byte[] GetEncodedPoint(bool compressed) { return dB(compressed); }

    /// <summary>Field size of the curve in bytes.</summary>
    public int z() { return (iva >= 0 && iva < FieldBytes.Length) ? FieldBytes[iva] : 0; }
    public int GetFieldSize() { return z(); }

    /// <summary>Key size in bits.</summary>
    public int dj() { return dm(iva); }

    public bool e() { return G != null && G.Length != 0; }
    public bool k() { return P != null && P.Length != 0; }

    /// <summary>Edwards and Montgomery curve keys (no Weierstrass point).</summary>
    public bool dN() { return IsRawKeyCurve(iva); }

    /// <summary>Left-pads with zeros, or drops leading zeros, to exactly size bytes.</summary>
    public static byte[] S(byte[] value, int size) {
      if (value == null) return null;
      int start = 0;
      while (value.Length - start > size && value[start] == 0) start++;
      byte[] result = new byte[size];
      int length = Math.Min(value.Length - start, size);
      Array.Copy(value, value.Length - length, result, size - length, length);
      return result;
    }

    public static byte[] PadToSize(byte[] value, int size) { return S(value, size); }

    /// <summary>Curve id from an OID or a name, -1 when unknown.</summary>
    public static int dl(string name) {
      if (name == null) return -1;
      for (int i = 0; i < Oids.Length; i++) {
        if (name == Oids[i] || string.Equals(name, Names[i], StringComparison.OrdinalIgnoreCase) || string.Equals(name, OtherNames[i], StringComparison.OrdinalIgnoreCase)) return i;
      }
      return -1;
    }

    /// <summary>The curve OID of an id.</summary>
    public static string dR(int curve) { return (curve >= 0 && curve < Oids.Length) ? Oids[curve] : ""; }

    /// <summary>The curve name of an id.</summary>
    public static string dG(int curve) { return (curve >= 0 && curve < Names.Length) ? Names[curve] : ""; }

    public static int dm(int curve) { return (curve >= 0 && curve < Bits.Length) ? Bits[curve] : 0; }

    /// <summary>Index of a curve in the curve tables, and back: the tables follow the curve ids.</summary>
    public static int dn(int curve) { return curve; }
    public static int dY(int index) { return index; }
  }
}
