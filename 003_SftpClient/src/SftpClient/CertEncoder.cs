using System;

namespace SftpClient {
  /// <summary>
  /// Certificate and key encoding helpers. This part holds the PEM and SubjectPublicKeyInfo
  /// readers that the key stores use: LA takes the body out of PEM armour, LL reads a PEM key (an RSA
  /// private key, or a "PUBLIC KEY", RFC 5280 SubjectPublicKeyInfo) into a KeyParameterStore.
  /// </summary>
  internal static partial class CertEncoder {
    private const string RsaOid = "1.2.840.113549.1.1.1";
    private const string DsaOid = "1.2.840.10040.4.1";
    private const string EcOid = "1.2.840.10045.2.1";

    /// <summary>Decodes the body of PEM armour with this label; text without armour is taken as plain base64.</summary>
    public static byte[] LA(string text, string label) {
      if (text.IndexOf("-----BEGIN " + label + "-----", StringComparison.Ordinal) >= 0) return StringHelper.V(StringHelper.Ay(text), label);
      return Convert.FromBase64String(text.Replace("\r", "").Replace("\n", "").Replace(" ", "").Replace("\t", ""));
    }

    /// <summary>Reads a PEM key into store: its RSA private key when the text holds one (CSRKey), else its public key.</summary>
    public static void LL(KeyParameterStore store, string pem) {
      System.Security.Cryptography.RSAParameters p;
      if (PfxCertStore.ReadPemKey(pem, out p)) { store.KeyType = 1; store.RsaParameters = p; return; }
      ReadSubjectPublicKeyInfo(store, LA(pem, "PUBLIC KEY"));
    }

    private static byte[] Unsigned(byte[] integer) {
      int i = 0;
      while (i < integer.Length - 1 && integer[i] == 0) i++;
      return StringHelper.SubArray(integer, i, integer.Length - i);
    }

    /// <summary>Fills store from a DER SubjectPublicKeyInfo: RSA, DSA, EC (named curves) or EdDSA.</summary>
    internal static void ReadSubjectPublicKeyInfo(KeyParameterStore store, byte[] spki) {
      Asn1Reader reader = new Asn1Reader(spki);
      reader.BeginSequence();
      reader.BeginSequence();
      string oid = reader.ReadOid();
      byte[] parameters = reader.HasMore() && !reader.IsAtEnd() ? reader.ReadElement() : null;
      reader.EndSequence();
      byte[] key = reader.ReadBitString();
      reader.EndSequence();
      if (oid == RsaOid) {
        Asn1Reader k = new Asn1Reader(key);
        k.BeginSequence();
        store.KeyType = 1;
        store.RsaParameters.Modulus = Unsigned(k.ReadIntegerBytes());
        store.RsaParameters.Exponent = Unsigned(k.ReadIntegerBytes());
      } else if (oid == DsaOid) {
        Asn1Reader p = new Asn1Reader(parameters);
        p.BeginSequence();
        store.KeyType = 2;
        store.DsaParameters.P = Unsigned(p.ReadIntegerBytes());
        store.DsaParameters.Q = Unsigned(p.ReadIntegerBytes());
        store.DsaParameters.G = Unsigned(p.ReadIntegerBytes());
        store.DsaParameters.Y = Unsigned(new Asn1Reader(key).ReadIntegerBytes());
      } else if (oid == EcOid) {
        string curve = new Asn1Reader(parameters).ReadOid();
        store.KeyType = 3;
        store.EcParameters = new CipherKey();
        store.EcParameters.dH(curve);
        if (store.EcParameters.iva < 0) throw new EngineException(280, "Unsupported EC curve " + curve + ".");
        store.EcParameters.dd(key);
      } else {
        int curve = CipherKey.dl(oid);
        if (curve != 3 && curve != 4) throw new EngineException(280, "Unsupported public key algorithm " + oid + ".");
        store.KeyType = 4;
        store.EdParameters = new CipherKey();
        store.EdParameters.dH(oid);
        store.EdParameters.G = key;
      }
    }
  }

  /// <summary>
  /// A DER certificate with the parameters of its subject public key (x); Q gives the encoding
  /// back.
  /// </summary>
  internal sealed class CertificateHolder {
    private readonly byte[] encoded;
    public KeyParameterStore x = new KeyParameterStore();

    public CertificateHolder(byte[] der) {
      encoded = der;
      Asn1Reader reader = new Asn1Reader(der);
      reader.BeginSequence();
      reader.BeginSequence();
      if (reader.PeekTag() == 0xa0) reader.ReadElement(); // version
      reader.ReadIntegerBytes();                          // serialNumber
      reader.ReadElement();                               // signature
      reader.ReadElement();                               // issuer
      reader.ReadElement();                               // validity
      reader.ReadElement();                               // subject
      CertEncoder.ReadSubjectPublicKeyInfo(x, reader.ReadElement());
    }

    public byte[] Q() { return encoded; }
  }
}
