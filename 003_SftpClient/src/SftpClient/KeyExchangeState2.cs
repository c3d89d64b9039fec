// The (EC)DHE key exchange of TlsConnection: the base with its factories, ECDH on CryptoDispatcher's
// curve keys and finite-field DH on the RFC 7919 ffdhe groups.
using System;
using System.Numerics;

namespace SftpClient {
  internal abstract class KeyExchangeState2 {
    protected int group;
    protected byte[] sharedSecret;

    /// <summary>An ECDH exchange (the curve is set with EcdhKeyExchange2.W).</summary>
    public static KeyExchangeState2 V() { return new EcdhKeyExchange2(); }
    /// <summary>A DH exchange whose group this side picks (k).</summary>
    public static KeyExchangeState2 U() { return new DhKeyExchange2(); }
    /// <summary>A DH exchange whose group the peer sends (J, S).</summary>
    public static KeyExchangeState2 Q() { return new DhKeyExchange2(); }

    /// <summary>The TLS named group id.</summary>
    public int S() { return group; }
    /// <summary>Creates this side's key pair.</summary>
    public abstract void X();
    /// <summary>Takes the peer's public value.</summary>
    public abstract void iG(byte[] peerPublic);
    /// <summary>This side's public value as ServerKeyExchange/ClientKeyExchange carry it.</summary>
    public abstract byte[] iq();
    /// <summary>This side's public value as a TLS 1.3 key share carries it.</summary>
    public abstract byte[] iB();
    /// <summary>The shared secret (TLS 1.2 form).</summary>
    public abstract byte[] iT();
    /// <summary>Strength of the exchange in bits.</summary>
    public abstract int Bits();

    /// <summary>Computes the TLS 1.3 shared secret that ip returns.</summary>
    public virtual void id() { sharedSecret = iT(); }
    public byte[] ip() { return sharedSecret; }

    // Finite-field members; an ECDH exchange has none.
    public virtual void k(bool export, int sizeOrGroup, bool tls13) { throw new EngineException(278, "Not a Diffie-Hellman key exchange."); }
    public virtual void J(byte[] prime) { throw new EngineException(278, "Not a Diffie-Hellman key exchange."); }
    public virtual void S(byte[] generator) { throw new EngineException(278, "Not a Diffie-Hellman key exchange."); }
    public virtual byte[] M() { return new byte[0]; }
    public virtual byte[] J() { return new byte[0]; }
  }

  internal sealed class EcdhKeyExchange2 : KeyExchangeState2 {
    private CipherKey key;
    private CipherKey peer;
    private bool tls13;

    private static int CurveOf(int namedGroup) {
      switch (namedGroup) {
        case 23: return 0;
        case 24: return 1;
        case 25: return 2;
        case 29: return 5;
        case 30: return 6;
      }
      throw new EngineException(278, "Unsupported elliptic curve group: " + namedGroup);
    }

    /// <summary>The TLS named group of a CipherKey curve id.</summary>
    public static int a(int curve) {
      switch (curve) {
        case 0: return 23;
        case 1: return 24;
        case 2: return 25;
        case 5: return 29;
        case 6: return 30;
      }
      throw new EngineException(278, "The certificate's curve has no TLS named group.");
    }

    public void W(int namedGroup, bool tls13) {
      CurveOf(namedGroup);
      group = namedGroup;
      this.tls13 = tls13;
    }

    public int b() { return group; }

    /// <summary>Creates the key pair on the chosen curve.</summary>
    public void y() { key = CryptoDispatcher.GenerateEdDsaKeyParameters(CurveOf(group)); }

    /// <summary>Fixed ECDH: the peer's public key is its certificate key.</summary>
    public void y(CipherKey peerKey) {
      peer = peerKey;
      group = a(peerKey.iva);
    }

    /// <summary>Fixed ECDH: this side's key is its certificate key.</summary>
    public void U(CipherKey ownKey) {
      key = ownKey;
      group = a(ownKey.iva);
    }

    public override void X() { y(); }

    public override void iG(byte[] peerPublic) { peer = new CipherKey(CurveOf(group), peerPublic); }

    public override byte[] iq() { return key.iux == null ? key.G : key.dB(false); }

    public override byte[] iB() { return iq(); }

    public override byte[] iT() { return CryptoDispatcher.DeriveAgreementSecret(key, peer); }

    public override int Bits() {
      switch (CurveOf(group)) {
        case 1: return 384;
        case 2: return 521;
        case 6: return 448;
      }
      return 256;
    }
  }

  internal sealed class DhKeyExchange2 : KeyExchangeState2 {
    // RFC 7919: p = 2^b - 2^(b-64) + ([2^(b-130) e] + X) * 2^64 - 1, generator 2.
    private static readonly int[] GroupBits = { 2048, 3072, 4096, 6144, 8192 };
    private static readonly int[] GroupX = { 560316, 2625351, 5736041, 15705020, 10965728 };
    private static readonly BigInteger[] Primes = new BigInteger[5];

    private BigInteger prime;
    private BigInteger generator = 2;
    private BigInteger privateValue;
    private BigInteger publicValue;
    private BigInteger peerValue;

    private static BigInteger FfdhePrime(int index) {
      lock (Primes) {
        if (Primes[index].IsZero) {
          int bits = GroupBits[index];
          // floor(2^(b-130) * e) from the series sum of 1/k!, with 64 guard bits.
          BigInteger term = BigInteger.One << (bits - 130 + 64), sum = 0;
          for (int k = 1; !term.IsZero; k++) { sum += term; term /= k; }
          sum >>= 64;
          Primes[index] = (BigInteger.One << bits) - (BigInteger.One << (bits - 64)) + ((sum + GroupX[index]) << 64) - 1;
        }
        return Primes[index];
      }
    }

    private int PrimeLength() { return BigNum.Unsigned(prime).Length; }

    /// <summary>Picks the group: a TLS 1.3 ffdhe group id, or (TLS 1.2) the ffdhe group of at least size bits.</summary>
    public override void k(bool export, int sizeOrGroup, bool tls13) {
      int index;
      if (tls13) {
        index = sizeOrGroup - 256;
        if (index < 0 || index >= GroupBits.Length) throw new EngineException(278, "Unsupported Diffie-Hellman group: " + sizeOrGroup);
        group = sizeOrGroup;
      } else {
        index = 0;
        while (index < GroupBits.Length - 1 && GroupBits[index] < sizeOrGroup) index++;
      }
      prime = FfdhePrime(index);
      generator = 2;
      X();
    }

    public override void J(byte[] value) { prime = BigNum.FromMagnitude(1, value); }
    public override void S(byte[] value) { generator = BigNum.FromMagnitude(1, value); }
    public override byte[] M() { return BigNum.Unsigned(prime); }
    public override byte[] J() { return BigNum.Unsigned(generator); }

    public override void X() {
      byte[] random = CryptoDispatcher.GenerateRandomBytes(64);
      privateValue = BigNum.FromMagnitude(1, random) % (prime - 2) + 1;
      publicValue = BigInteger.ModPow(generator, privateValue, prime);
    }

    public override void iG(byte[] peerPublic) {
      peerValue = BigNum.FromMagnitude(1, peerPublic);
      if (peerValue <= 1 || peerValue >= prime - 1) throw new EngineException(286, "Invalid Diffie-Hellman public value.");
    }

    public override byte[] iq() { return BigNum.Unsigned(publicValue); }
    public override byte[] iB() { return CipherKey.S(BigNum.Unsigned(publicValue), PrimeLength()); }
    public override byte[] iT() { return BigNum.Unsigned(BigInteger.ModPow(peerValue, privateValue, prime)); }
    public override void id() { sharedSecret = CipherKey.S(BigNum.Unsigned(BigInteger.ModPow(peerValue, privateValue, prime)), PrimeLength()); }
    public override int Bits() { return PrimeLength() * 8; }
  }
}
