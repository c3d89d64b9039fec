namespace SftpClient {
  /// <summary>
  /// Public key view: a modulus from IValueAccessor plus a public exponent.
  /// </summary>
  internal interface IFieldSource : IValueWriterBase, IBytesProvider, IValueAccessor {
    ValueItem GetPublicExponent();
  }
}
