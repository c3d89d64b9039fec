/*
 * Decodes one recipient entry by dispatching on its first tag. A plain SEQUENCE (48) goes to
 * KeyTransRecipientInfo. Constructed context tags [1] through [4] (161–164) go to the
 * key-agreement, KEK, password and other forms, and each is passed its tag.
 */
namespace SftpClient {
internal sealed class RecipientInfo {
  public KeyTransRecipientInfo KeyTransInfo = null;
  public KeyAgreeRecipientInfo KeyAgreeInfo = null;
  public KekRecipientInfo KekInfo = null;
  public PasswordRecipientInfo PasswordInfo = null;
  public OtherRecipientInfo OtherInfo = null;
  
  public void Decode(Asn1Reader reader) {
    // When nothing is left, or the tag matches no branch, nothing is read and all five fields stay
    // null.
    if (!reader.HasMore()) {return;}
    int tag = reader.PeekTag();
    if (tag == 48) {
      KeyTransInfo = new KeyTransRecipientInfo();
      KeyTransInfo.Decode(reader);
    } else {
      if (tag == 161) {
        KeyAgreeInfo = new KeyAgreeRecipientInfo();
        KeyAgreeInfo.Decode(reader, 161);
      } else {
        if (tag == 162) {
          KekInfo = new KekRecipientInfo();
          KekInfo.Decode(reader, 162);
        } else {
          if (tag == 163) {
            PasswordInfo = new PasswordRecipientInfo();
            PasswordInfo.Decode(reader, 163);
          } else {
            if (tag == 164) {
              OtherInfo = new OtherRecipientInfo();
              OtherInfo.Decode(reader, 164);
            }
          }
        }
      }
    }
  }
}
}
