// The "MD5SHA1" hash of TLS 1.0/1.1: MD5 and SHA-1 of the same data, concatenated (36 bytes).
using System.Security.Cryptography;

namespace SftpClient {
  internal sealed class Md5Sha1Hash : HashAlgorithm {
    private readonly HashAlgorithm md5 = MD5.Create();
    private readonly HashAlgorithm sha1 = SHA1.Create();

    /// <summary>
    /// 36 bytes times 8 gives 288 bits.
    /// </summary>
    public Md5Sha1Hash() { HashSizeValue = 288; }

    public override void Initialize() { md5.Initialize(); sha1.Initialize(); }

    protected override void HashCore(byte[] array, int offset, int count) {
      // Both hashes get the same bytes. A null output buffer means only the state is updated.
      md5.TransformBlock(array, offset, count, null, 0);
      sha1.TransformBlock(array, offset, count, null, 0);
    }

    protected override byte[] HashFinal() {
      md5.TransformFinalBlock(new byte[0], 0, 0);
      sha1.TransformFinalBlock(new byte[0], 0, 0);
      byte[] result = new byte[36];
      // MD5 fills bytes 0 to 15 and SHA-1 fills bytes 16 to 35.
      md5.Hash.CopyTo(result, 0);
      sha1.Hash.CopyTo(result, 16);
      // The reset makes the next hash start from empty input.
      Initialize();
      return result;
    }
  }
}
