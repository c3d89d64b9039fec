using System;
using System.Runtime.InteropServices;

namespace Agilent.RapidControl.ControlInterfaces
{
  /// <summary>
  /// This class provides access to get/set hardware properties. This allows the Agilent
  /// ACQ process components to persist data inside the instrument.
  /// </summary>
  [Obsolete("IRCControlHardwareItem has been depreciated. Use resource interfaces (IRCResources) instead.")]
  [Guid("0FA33A1F-8E39-4280-8CEC-BE2F951B3F59")]
  [InterfaceType(ComInterfaceType.InterfaceIsDual)]
  [ComVisible(true)]
  public interface IRCControlHardwareItem : IRCControlIFBase
  {
    /// <summary>
    /// Retrieves a string from the specified identifier. This enables store/retrieve of properties
    /// inside AcqWork. For C# use only. For C++, see the COM interface.
    /// </summary>
    /// <param name="Identifier">Identifier.</param>
    /// <param name="HardwareItem">Retreived item.</param>
    void GetHardwareItem(string Identifier, out String HardwareItem);

    /// <summary>
    /// Retrieves an integer from the specified identifier. This enables store/retrieve of properties
    /// inside AcqWork.
    /// </summary>
    /// <param name="Identifier">Identifier.</param>
    /// <param name="HardwareItem">Retreived item.</param>
    void GetHardwareItemInt(string Identifier, out int HardwareItem);

    /// <summary>
    /// Retrieves a Double from the specified identifier. This enables store/retrieve of properties
    /// inside AcqWork.
    /// </summary>
    /// <param name="Identifier">Identifier.</param>
    /// <param name="HardwareItem">Retreived item.</param>
    void GetHardwareItemDouble(string Identifier, out double HardwareItem);

    /// <summary>
    /// Sets a hardware item (string). This enables store/retrieve of properties
    /// inside AcqWork.
    /// </summary>
    /// <param name="Identifier">Identifier.</param>
    /// <param name="HardwareItem">Hardware Item.</param>
    void SetHardwareItem(string Identifier, string HardwareItem);

    /// <summary>
    /// Sets a hardware item (int). This enables store/retrieve of properties
    /// inside AcqWork.
    /// </summary>
    /// <param name="Identifier">Identifier.</param>
    /// <param name="HardwareItem">Hardware Item.</param>
    void SetHardwareItemInt(string Identifier, int HardwareItem);

    /// <summary>
    /// Sets a hardware item (Double). This enables store/retrieve of properties
    /// inside AcqWork.
    /// </summary>
    /// <param name="Identifier">Identifier.</param>
    /// <param name="HardwareItem">Hardware Item.</param>
    void SetHardwareItemDouble(string Identifier, double HardwareItem);
  }
}
