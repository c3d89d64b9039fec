/*
 * Decodes a SEQUENCE of a salt OCTET STRING followed by an integer iteration count.
 */
namespace SftpClient {
internal sealed class SaltAndIterations {
  public byte[] Salt = new byte[0];
  public int IterationCount = 0;
  
  public void Decode(Asn1Reader reader) {
    
    reader.BeginSequence();
    Salt = reader.ReadOctetString();
    IterationCount = reader.ReadInteger();
    reader.EndSequence();
  }
}
}
