/*
 * Decodes a SEQUENCE OF ContentInfo into Items, in encoded order. An empty SEQUENCE adds nothing,
 * and Items is not cleared before decoding.
 */
using System.Collections.Generic;
namespace SftpClient {
internal sealed class ContentInfoList {
  public List<ContentInfo> Items = new List<ContentInfo>();
  
  public void Decode(Asn1Reader reader) {
    
    reader.BeginSequence();
    while (reader.HasMore()) {
      ContentInfo item = new ContentInfo();
      item.Decode(reader);
      Items.Add(item);
    }
    reader.EndSequence();
  }
}
}
