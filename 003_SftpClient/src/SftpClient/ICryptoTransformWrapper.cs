/*
 * Disposable ICryptoTransform whose tag can be both read and set, whereas ICryptoKeyHolder only
 * sets it.
 */
using System;
using System.Security.Cryptography;

namespace SftpClient {
  internal interface ICryptoTransformWrapper : ICryptoTransform, IDisposable {
    byte[] GetTag();
    void SetTag(byte[] tag);
  }
}
