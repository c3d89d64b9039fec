/*
 * Decodes a SEQUENCE of a hash algorithm identifier followed by the hashed message bytes.
 */
namespace SftpClient {
internal sealed class MessageImprint {
  public AlgorithmIdentifier3 HashAlgorithm = new AlgorithmIdentifier3();
  public byte[] HashedMessage = SessionBase.emptyBytes;
  
  public void Decode(Asn1Reader reader) {
    
    reader.BeginSequence();
    HashAlgorithm.ReadFrom(reader);
    HashedMessage = reader.ReadBytes();
    reader.EndSequence();
  }
}
}
