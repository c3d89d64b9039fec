/*
 * Holds a device record for one numbered slot and the event data for a change in a slot, both as
 * plain public fields. DeviceRecord values compare by all seven fields, and their hash code is
 * built from the same fields, so they can serve as dictionary keys or set members.
 */
using System;

namespace SftpClient {
  internal sealed class DeviceRecord  {
    public int SlotNumber;
    public string Description;
    public string Manufacturer;
    public bool IsRemovable;
    public string Label;
    public string Model;
    public string SerialNumber;
    /// <summary>
    /// Stores each argument as given, with no checks.
    /// </summary>
    public DeviceRecord(int slotNumber, string description, string manufacturer, bool removable, string label, string model, string serialNumber) {
      this.SlotNumber = slotNumber;
      this.Description = description;
      this.Manufacturer = manufacturer;
      this.IsRemovable = removable;
      this.Label = label;
      this.Model = model;
      this.SerialNumber = serialNumber;
    }
    public override string ToString() {
      // Description and IsRemovable are left out, so distinct records can print the same text.
      return this.SlotNumber.ToString() + ": " + this.Label + "(" + this.Model + ", s/n: " + this.SerialNumber + ", " + this.Manufacturer + ")";
    }
    public override bool Equals(object obj) {
      DeviceRecord other = obj as DeviceRecord;
      if (other == null) return false;
      // String == compares by value, so two separately built records with matching text are equal.
      return this.SlotNumber == other.SlotNumber && this.Description == other.Description && this.Manufacturer == other.Manufacturer && this.IsRemovable == other.IsRemovable && this.Label == other.Label && this.Model == other.Model && this.SerialNumber == other.SerialNumber;
    }
    public override int GetHashCode() {
      // XOR of every field that Equals checks, so equal records always give equal hashes.
      return this.SlotNumber.GetHashCode() ^ this.Description.GetHashCode() ^ this.Manufacturer.GetHashCode() ^ this.IsRemovable.GetHashCode() ^ this.Label.GetHashCode() ^ this.Model.GetHashCode() ^ this.SerialNumber.GetHashCode();
    }
  }
  internal sealed class DeviceChangedEventArgs : EventArgs  {
    public int SlotId;
    /// <summary>
    /// True when the slot SlotId now holds a token, false when it does not.
    /// </summary>
    public bool IsPresent;
    /// <summary>
    /// SlotId starts at 0 and IsPresent at false until the caller sets them.
    /// </summary>
    public DeviceChangedEventArgs()  {
    }
  }
}
