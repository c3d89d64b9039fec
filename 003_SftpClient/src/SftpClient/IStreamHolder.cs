namespace SftpClient {
  /// <summary>A private key as a certificate store hands it out.</summary>
  internal interface IStreamHolder {
    /// <summary>The key's encoded form.</summary>
    byte[] OR();
  }

  /// <summary>A public key as a certificate store hands it out.</summary>
  internal interface IPropertyHolder {
    /// <summary>The key's encoded form.</summary>
    byte[] OR();
  }

  /// <summary>The private half of a key pair (KeyObjectBase.GetPrivateKey).</summary>
  internal interface IValueReaderBase {}

  /// <summary>The public half of a key pair (KeyObjectBase.GetPublicKey).</summary>
  internal interface IValueWriterBase {}
}
