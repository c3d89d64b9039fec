namespace SftpClient {
  internal interface IValueTable : IKeyProvider2, IValueReaderBase, IBytesProvider, IValueAccessor {
    /// <summary>
    /// The CRT form of the private key: the public exponent, both primes, their exponents and the
    /// coefficient (the private exponent comes from IKeyProvider2).
    /// </summary>
    ValueItem GetPublicExponent();
    ValueItem GetPrimeP();
    ValueItem GetPrimeQ();
    ValueItem GetExponentP();
    ValueItem GetExponentQ();
    ValueItem GetCoefficient();
  }
}
