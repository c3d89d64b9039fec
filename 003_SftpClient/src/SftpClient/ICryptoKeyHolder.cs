/*
 * Disposable ICryptoTransform that also exposes its key bytes and accepts a tag.
 */
using System;
using System.Security.Cryptography;

namespace SftpClient {
  internal interface ICryptoKeyHolder : ICryptoTransform, IDisposable {
    byte[] GetKeyBytes();
    void SetTag(byte[] tag);
  }
}
