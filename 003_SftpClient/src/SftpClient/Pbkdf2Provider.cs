// PBKDF2 (RFC 8018, HMAC with any hash of HashProvider) behind CryptoDispatcher.DerivePbkdf2Key.
// The dispatcher uses a platform (CNG) or a managed deriver; both run this code, the platform one
// through the static call, the managed one through the setters, under their short names.
global using ManagedPbkdf2 = SftpClient.Pbkdf2Provider;
global using PlatformPbkdf2 = SftpClient.Pbkdf2Provider;
using System;

namespace SftpClient {
  internal sealed class Pbkdf2Provider {
    private string hashAlgorithm = "SHA1";
    private int keyBits = 160;
    private byte[] password = new byte[0];
    private int iterations = 1;
    private byte[] salt = new byte[0];

    public void y(string hash) { hashAlgorithm = hash; }
    /// <summary>Output length in bits.</summary>
    public void W(int bits) { keyBits = bits; }
    public void b(byte[] value) { password = value ?? new byte[0]; }
    public void k(int count) { iterations = count; }
    public void D(byte[] value) { salt = value ?? new byte[0]; }
    public byte[] a() { return Derive(hashAlgorithm, password, salt, iterations, (keyBits + 7) / 8); }

    public static byte[] k(int iterations, string hash, byte[] password, byte[] salt, int keyLength) {
      return Derive(hash, password, salt, iterations, keyLength);
    }

    private static byte[] Derive(string hash, byte[] password, byte[] salt, int iterations, int keyLength) {
      if (iterations < 1) throw new System.Security.Cryptography.CryptographicException("PBKDF2 needs at least one iteration.");
      byte[] result = new byte[keyLength];
      HmacProvider prf = new HmacProvider();
      int done = 0;
      for (uint block = 1; done < keyLength; block++) {
        prf.Initialize("hmac" + hash, password);
        prf.Update(salt, 0, salt.Length, false);
        byte[] index = { (byte)(block >> 24), (byte)(block >> 16), (byte)(block >> 8), (byte)block };
        prf.Update(index, 0, 4, true);
        byte[] u = prf.GetHash();
        byte[] t = (byte[])u.Clone();
        for (int i = 1; i < iterations; i++) {
          prf.Reset();
          prf.Update(u, 0, u.Length, true);
          u = prf.GetHash();
          for (int j = 0; j < t.Length; j++) t[j] ^= u[j];
        }
        int n = Math.Min(t.Length, keyLength - done);
        Array.Copy(t, 0, result, done, n);
        done += n;
      }
      return result;
    }
  }
}
