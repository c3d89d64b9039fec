/*
 * Decodes the content type OID and the optional explicit [0] content. For the timestamp-token type
 * 1.2.840.113549.1.9.16.1.4, the inner OCTET STRING is parsed as TstInfo. For any other type, the
 * content is kept as bytes. Both fields stay null when the content is absent.
 */
using System;
namespace SftpClient {
internal sealed class EncapsulatedContentInfo {
  public string ContentType = "";
  public byte[] Content = null;
  public TstInfo TstInfo = null;
  
  public void Decode(Asn1Reader reader) {
    
    reader.BeginSequence();
    ContentType = reader.ReadOid();
    if (reader.HasMore()) {
      reader.BeginTag(160);
      
      if (ContentType.Equals("1.2.840.113549.1.9.16.1.4")) {
        reader.BeginTag(4);
        // The mark is set before TstInfo is decoded and fetched after it, so Content holds the
        // marked bytes behind the parsed TstInfo.
        reader.MarkPosition();
        
        
        TstInfo = new TstInfo();
        TstInfo.Decode(reader);
        Content = reader.GetMarkedBytes();
        
        reader.EndTag();
      } else {
        Content = reader.ReadBytes();
      }
      reader.EndTag();
    }
    reader.EndSequence();
  }
}
}
