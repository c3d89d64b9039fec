namespace SftpClient {
  internal interface IKeyProvider2 : IValueReaderBase, IBytesProvider, IValueAccessor {
    /// <summary>
    /// Returns the public exponent.
    /// </summary>
    ValueItem GetPublicExponent();
  }
}
