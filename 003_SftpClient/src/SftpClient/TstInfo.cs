/*
 * Decodes a timestamp token info SEQUENCE. The required parts are version, policy OID, message
 * imprint, serial number and generation time. These are followed by optional accuracy, ordering
 * flag, nonce, TSA name and extensions.
 */
using System;
using System.Collections.Generic;
namespace SftpClient {
internal sealed class TstInfo {
  public int Version = 1;
  public string Policy = "";
  public MessageImprint MessageImprint = new MessageImprint();
  public byte[] SerialNumber = SessionBase.emptyBytes;
  public string GenTime = "";
  public Accuracy Accuracy = null;
  public bool Ordering = false;
  public byte[] Nonce = null;
  public GeneralName2 Tsa = null;
  public List<X509Extension> Extensions = null;
  
  public void Decode(Asn1Reader reader) {
    
    reader.BeginSequence();
    Version = reader.ReadInteger();
    Policy = reader.ReadOid();
    MessageImprint.Decode(reader);
    SerialNumber = reader.ReadBytes();
    GenTime = reader.ReadGeneralizedTime();
    // Optional parts are checked in a fixed order by tag: SEQUENCE 48, BOOLEAN 1, INTEGER 2, [0],
    // [1]. A part that appears out of that order is not read. Absent parts keep their defaults,
    // such as Ordering false and Nonce null.
    if (reader.HasMore()) {
      if (reader.PeekTag() == 48) {
        Accuracy = new Accuracy();
        Accuracy.Decode(reader);
      }
      if (reader.HasMore() && reader.PeekTag() == 1) {
        
        Ordering = reader.ReadBoolean();
      }
      if (reader.HasMore() && reader.PeekTag() == 2) {
        
        Nonce = reader.ReadBytes();
      }
      if (reader.HasMore() && reader.PeekTag() == 160) {
        reader.BeginTag(160);
        Tsa = new GeneralName2();
        Tsa.ReadFrom(reader);
        reader.EndTag();
      }
      if (reader.HasMore() && reader.PeekTag() == 161) {
        Extensions = new List<X509Extension>();
        X509Extension.ReadTaggedInto(reader, 161, Extensions);
      }
    }
    reader.EndSequence();
  }
}
}
