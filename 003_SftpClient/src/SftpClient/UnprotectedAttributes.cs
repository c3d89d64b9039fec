/*
 * Reads and writes a list of attribute values wrapped in one tag. That tag is the SET tag 49 by
 * default, or another tag passed to the constructor or set on Tag. Decode clears the list first,
 * and Encode writes the attributes back in stored order.
 */
using System.Collections.Generic;
namespace SftpClient {
internal sealed class UnprotectedAttributes {
  public UnprotectedAttributes() :  this (49) {
  }
  private System.Collections.Generic.List<AttributeValues> attributes = new System.Collections.Generic.List<AttributeValues>();
  public int Tag = 49;
  
  public UnprotectedAttributes(int tag) {
    this.Tag = tag;
  }
  public void Decode(Asn1Reader reader) {
    attributes.Clear();
    reader.BeginTag(Tag);
    while(reader.HasMore()) {
      AttributeValues attribute = new AttributeValues();
      attribute.ReadFrom(reader);
      attributes.Add(attribute);
    }
    reader.EndTag();
  }
  public void Encode(AsnBuilder builder) {
    builder.BeginTag(Tag);
    for (int i = 0; i < attributes.Count; i++) {
      AttributeValues attribute = attributes[i];
      attribute.WriteTo(builder);
    }
    builder.EndConstructed();
  }
  /// <summary>
  /// A fresh builder is used, so the returned bytes hold only this tagged list.
  /// </summary>
  public byte[] EncodeToBytes() {
    AsnBuilder builder = new AsnBuilder();
    Encode(builder);
    return builder.GetBytes();
  }
}
}
