/*
 * Opens the caller's tag, reads the algorithm identifier, and then reads the public key through
 * ReadBitString.
 */
namespace SftpClient {
internal sealed class OriginatorPublicKey {
  public AlgorithmIdentifier3 Algorithm = new AlgorithmIdentifier3();
  public byte[] PublicKey = SessionBase.emptyBytes;
  
  public void Decode(Asn1Reader reader, int tag) {
    reader.BeginTag(tag);
    
    Algorithm.ReadFrom(reader);
    
    PublicKey = reader.ReadBitString();
    
    reader.EndSequence();
  }
}
}
