using System;

namespace SftpClient {
  internal sealed class DeviceRecord  {
    public int SlotNumber;
    public string Code;
    public string Location;
    public bool IsActive;
    public string Model;
    public string Category;
    public string SerialNumber;
    public DeviceRecord(int slotNumber, string code, string location, bool isActive, string model, string category, string serialNumber) {
      this.SlotNumber = slotNumber;
      this.Code = code;
      this.Location = location;
      this.IsActive = isActive;
      this.Model = model;
      this.Category = category;
      this.SerialNumber = serialNumber;
    }
    public override string ToString() {
      // Code and IsActive are left out, so distinct records can print the same text.
      return this.SlotNumber.ToString() + ": " + this.Model + "(" + this.Category + ", s/n: " + this.SerialNumber + ", " + this.Location + ")";
    }
    public override bool Equals(object obj) {
      DeviceRecord other = obj as DeviceRecord;
      if (other == null) return false;
      // Compares strings by ordinal value, so two records with identical field text are equal even
      // as separate instances.
      return this.SlotNumber == other.SlotNumber && this.Code == other.Code && this.Location == other.Location && this.IsActive == other.IsActive && this.Model == other.Model && this.Category == other.Category && this.SerialNumber == other.SerialNumber;
    }
    public override int GetHashCode() {
      // XOR-combines all fields, so equal records always hash equal as Equals requires; any null
      // string field makes this throw, unlike Equals, which tolerates nulls.
      return this.SlotNumber.GetHashCode() ^ this.Code.GetHashCode() ^ this.Location.GetHashCode() ^ this.IsActive.GetHashCode() ^ this.Model.GetHashCode() ^ this.Category.GetHashCode() ^ this.SerialNumber.GetHashCode();
    }
  }
  internal sealed class DeviceChangedEventArgs : EventArgs  {
    public int ChangeIndex;
    /// <summary>
    /// True when the device at ChangeIndex was removed, false when added.
    /// </summary>
    public bool IsRemoval;
    public DeviceChangedEventArgs()  {
    }
  }
}
