namespace SftpClient {
  internal interface IKeyProvider2 : IValueReaderBase, IBytesProvider, IValueAccessor {
    /// <summary>
    /// Returns the private exponent.
    /// </summary>
    ValueItem GetPrivateExponent();
  }
}
