/*
 * Holds one key bag's local key ID, friendly name, and encrypted or plain key.
 */
namespace SftpClient {
  internal class KeyBagEntry {
    internal string LocalKeyId = "";
    internal string FriendlyName = "";
    internal EncryptedPrivateKey EncryptedKey = null;
    internal PrivateKeyInfo PlainKey = null;

    public KeyBagEntry() {}
  }
}
