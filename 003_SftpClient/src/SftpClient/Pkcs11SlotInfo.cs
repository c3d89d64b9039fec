namespace SftpClient {
  /// <summary>
  /// One PKCS #11 slot as LoadSlotList found it. Fields in the order PKCS11ListSlots prints them;
  /// Label, Model and SerialNumber are the token's.
  /// </summary>
  internal sealed class Pkcs11SlotInfo {
    public int SlotId;
    public string Description;
    public string Manufacturer;
    public bool IsRemovable;
    public string Label;
    public string Model;
    public string SerialNumber;

    public Pkcs11SlotInfo(int slotId, string description, string manufacturer, bool removable, string label, string model, string serialNumber) {
      SlotId = slotId;
      Description = description;
      Manufacturer = manufacturer;
      IsRemovable = removable;
      Label = label;
      Model = model;
      SerialNumber = serialNumber;
    }
  }
}
