namespace SftpClient {
  internal interface IValueTable : IKeyProvider2, IValueReaderBase, IBytesProvider, IValueAccessor {
    /// <summary>
    /// Private key parts: the exponent, both primes, their exponents and the coefficient.
    /// </summary>
    ValueItem GetPrivateExponent();
    ValueItem GetPrimeP();
    ValueItem GetPrimeQ();
    ValueItem GetExponentP();
    ValueItem GetExponentQ();
    ValueItem GetCoefficient();
  }
}
