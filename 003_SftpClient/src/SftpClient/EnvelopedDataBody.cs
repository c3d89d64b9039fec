/*
 * Decodes an enveloped-data body in encoded order. The parts are version, optional [0] originator
 * info, a SET of recipient infos, the encrypted content info, and optional [1] unprotected
 * attributes. Optional parts stay null unless their tag is next. RecipientInfos gets one entry per
 * SET element.
 */
using System;
using System.Collections.Generic;
namespace SftpClient {
internal sealed class EnvelopedDataBody {
  public int Version = 0;
  public OriginatorInfo OriginatorInfo = null;
  public List<RecipientInfo> RecipientInfos = new List<RecipientInfo>();
  public EncryptedContentInfo EncryptedContentInfo = new EncryptedContentInfo();
  public UnprotectedAttributes UnprotectedAttributes = null;
  
  public void Decode(Asn1Reader reader) {
    
    reader.BeginSequence();
    Version = reader.ReadInteger();
    int tag = reader.PeekTag();
    if (tag == 160) {
      OriginatorInfo = new OriginatorInfo();
      OriginatorInfo.Decode(reader, tag);
    }
    reader.BeginSet();
    while (reader.HasMore()) {
      RecipientInfo recipientInfo = new RecipientInfo();
      recipientInfo.Decode(reader);
      RecipientInfos.Add(recipientInfo);
    }
    reader.EndSet();
    EncryptedContentInfo.Decode(reader);
    if (reader.HasMore()) {
      
      tag = reader.PeekTag();
      if (tag == 161) {
        UnprotectedAttributes = new UnprotectedAttributes();
        // Tag is set to 161 so that UnprotectedAttributes.Decode opens the [1] wrapper instead of
        // its default SET tag 49.
        UnprotectedAttributes.Tag = tag;
        UnprotectedAttributes.Decode(reader);
      }
    }
    reader.EndSequence();
  }
}
}
