/*
 * Decodes a CMS ContentInfo. It reads the content type OID, opens the explicit [0] wrapper, and
 * hands the inner content to the body class that matches that type. Each decode fills one of
 * RawContent, SignedData, EnvelopedData or EncryptedData, and the others stay null. Plain data
 * content is kept as raw bytes.
 */
using System;
namespace SftpClient {
internal sealed class ContentInfo {
  public string ContentType = "";
  public byte[] RawContent = null;
  public SignedDataBody SignedData = null;
  public EnvelopedDataBody EnvelopedData = null;
  public EncryptedDataBody EncryptedData = null;
  
  public void Decode(Asn1Reader reader) {
    
    reader.BeginSequence();
    ContentType = reader.ReadOid();
    reader.BeginTag(160);
    if (ContentType.Equals("1.2.840.113549.1.7.1")) {
      // Tag 36 is a constructed OCTET STRING, and its chunks are appended in order into one array.
      // A primitive OCTET STRING is read in one piece.
      if (reader.PeekTag() == 36) {
        ByteBuffer2 buffer = new ByteBuffer2();
        reader.BeginTag(36);
        while (reader.HasMore()) {
          
          buffer.Append(reader.ReadOctetString());
        }
        reader.EndTag();
        RawContent = buffer.ToArray();
        
      } else {
        RawContent = reader.ReadOctetString();
      }
    } else {
      if (ContentType.Equals("1.2.840.113549.1.7.2")) {
        SignedData = new SignedDataBody();
        SignedData.Decode(reader);
      } else {
        if (ContentType.Equals("1.2.840.113549.1.7.3")) {
          EnvelopedData = new EnvelopedDataBody();
          EnvelopedData.Decode(reader);
        } else {
          if (ContentType.Equals("1.2.840.113549.1.7.6")) {
            this.EncryptedData = new EncryptedDataBody();
            this.EncryptedData.Decode(reader);
          } else {
            // Any other content type throws SshException 446 with the OID in the message, while
            // the [0] wrapper and the SEQUENCE are still open.
            throw new SshException(446, "Unsupported ContentInfo.contentType " + ContentType);
          }
        }
      }
    }
    reader.EndTag();
    reader.EndSequence();
  }
}
}
