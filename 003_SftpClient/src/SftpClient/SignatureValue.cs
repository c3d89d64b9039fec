/*
 * Decodes a SEQUENCE of a digest algorithm identifier followed by the OCTET STRING kept in
 * Signature.
 */
namespace SftpClient {
internal sealed class SignatureValue {
  public AlgorithmIdentifier3 DigestAlgorithm = new AlgorithmIdentifier3();
  public byte[] Signature = new byte[0];
  
  
  
  public void Decode(Asn1Reader reader) {
    reader.BeginSequence();
    DigestAlgorithm.ReadFrom(reader);
    
    Signature = reader.ReadOctetString();
    
    reader.EndSequence();
  }
}
}
