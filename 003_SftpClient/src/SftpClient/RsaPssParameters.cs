/*
 * Decodes and encodes RSA-PSS parameters: a SEQUENCE whose four optional members are each wrapped
 * in an explicit context tag [0]–[3] (160–163). Null fields and a SaltLength of 20 stand for
 * absent members, and Encode writes only the members that differ from these values.
 */
namespace SftpClient {
internal sealed class RsaPssParameters {
  public AlgorithmIdentifier3 HashAlgorithm = null;
  public AlgorithmIdentifier3 MaskGenAlgorithm = null;
  public int SaltLength = 20;
  public byte[] TrailerField = null;
  
  public void Decode(Asn1Reader reader) {
    reader.BeginSequence();
    // Members are matched by tag in any order. Each explicit wrapper is opened before its content
    // is read and closed afterwards.
    while (reader.HasMore()) {
      int tag = reader.PeekTag();
      reader.BeginTag(tag);
      switch (tag) {
        case 160: {
          HashAlgorithm = new AlgorithmIdentifier3();
          HashAlgorithm.ReadFrom(reader);
          break;
        }
        case 161: {
          this.MaskGenAlgorithm = new AlgorithmIdentifier3();
          this.MaskGenAlgorithm.ReadFrom(reader);
          break;
        }
        case 162: {
          SaltLength = reader.ReadInteger();
          break;
        }
        case 163: {
          TrailerField = reader.ReadBytes();
          break;
        }
      }
      reader.EndTag();
    }
    reader.EndSequence();
  }
  public void Encode(AsnBuilder builder) {
    builder.BeginSequence();
    if (HashAlgorithm != null) {
      builder.BeginTag(160);
      HashAlgorithm.WriteTo(builder);
      builder.EndConstructed();
    }
    if (MaskGenAlgorithm != null) {
      builder.BeginTag(161);
      MaskGenAlgorithm.WriteTo(builder);
      builder.EndConstructed();
    }
    // A SaltLength of 20 is left out, so decoding the output restores 20. For example, 32 is
    // written as [2] holding INTEGER 32.
    if (SaltLength != 20) {
      builder.BeginTag(162);
      builder.WriteInteger(SaltLength);
      builder.EndConstructed();
    }
    if (TrailerField != null) {
      builder.BeginTag(163);
      // TrailerField bytes are written as the content of an INTEGER (tag 2) inside [3].
      builder.WriteTlv(2, TrailerField);
      builder.EndConstructed();
    }
    builder.EndSequence();
  }
}
}
