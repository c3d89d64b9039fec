namespace SftpClient {
  /// <summary>
  /// One PKCS #11 slot as LoadSlotList found it. Fields in the order PKCS11ListSlots prints them:
  /// slot id (G), description (j), manufacturer (d), removable (A), token label (kbr), token
  /// model (c) and token serial number (v).
  /// </summary>
  internal sealed class Pkcs11SlotInfo {
    public int G;
    public string j;
    public string d;
    public bool A;
    public string kbr;
    public string c;
    public string v;

    public Pkcs11SlotInfo(int slotId, string description, string manufacturer, bool removable, string label, string model, string serialNumber) {
      G = slotId;
      j = description;
      d = manufacturer;
      A = removable;
      kbr = label;
      c = model;
      v = serialNumber;
    }
  }
}
