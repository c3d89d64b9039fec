/*
 * Decodes and encodes a SEQUENCE of a key-derivation identifier and an encryption-scheme
 * identifier. The derivation identifier's Parameters bytes carry a nested PBKDF2 parameter
 * structure, which Pbkdf2Params handles.
 */
namespace SftpClient {
internal sealed class Pbes2Parameters {
  public AlgorithmIdentifier3 KeyDerivationFunc = new AlgorithmIdentifier3();
  public Pbkdf2Params KdfParameters = new Pbkdf2Params();
  public AlgorithmIdentifier3 EncryptionScheme = new AlgorithmIdentifier3();
  
  public void Decode(Asn1Reader reader) {
    reader.BeginSequence();
    KeyDerivationFunc.ReadFrom(reader);
    // Parameters is parsed by a separate reader over its own bytes. When it is null or empty,
    // KdfParameters keeps its defaults, such as a null Salt and an IterationCount of 0.
    if (KeyDerivationFunc.Parameters != null && KeyDerivationFunc.Parameters.Length > 0) {
      Asn1Reader parametersReader = new Asn1Reader(KeyDerivationFunc.Parameters);
      KdfParameters.Decode(parametersReader);
    }
    EncryptionScheme.ReadFrom(reader);
    
    reader.EndSequence();
  }
  public void Encode(AsnBuilder builder) {
    AsnBuilder parametersBuilder = new AsnBuilder();
    KdfParameters.Encode(parametersBuilder);
    builder.BeginSequence();
    // KeyDerivationFunc.Parameters is overwritten with freshly encoded KdfParameters, so edits to
    // KdfParameters take effect. The algorithm OID is written as already set.
    KeyDerivationFunc.Parameters = parametersBuilder.GetBytes();
    KeyDerivationFunc.WriteTo(builder);
    EncryptionScheme.WriteTo(builder);
    
    builder.EndSequence();
  }
}
}
