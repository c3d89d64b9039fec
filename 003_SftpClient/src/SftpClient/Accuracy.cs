/*
 * Decodes an ASN.1 SEQUENCE of up to three optional integers into the public fields: seconds, then
 * [0] milliseconds, then [1] microseconds.
 */
namespace SftpClient {
internal sealed class Accuracy {
  public int Seconds = 0;
  public int Milliseconds = 0;
  public int Microseconds = 0;
  
  public void Decode(Asn1Reader reader) {
    
    reader.BeginSequence();
    // Each part is read only when its tag comes next in this order. An absent part keeps its 0, so
    // an empty SEQUENCE yields 0/0/0.
    if (reader.HasMore() && reader.PeekTag() == 2) {
      
      Seconds = reader.ReadInteger();
    }
    if (reader.HasMore() && reader.PeekTag() == 128) {
      
      Milliseconds = reader.ReadInteger();
    }
    if (reader.HasMore() && reader.PeekTag() == 129) {
      
      Microseconds = reader.ReadInteger();
    }
    reader.EndSequence();
  }
}
}
