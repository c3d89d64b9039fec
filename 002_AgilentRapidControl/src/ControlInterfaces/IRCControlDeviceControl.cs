using System;
using System.Runtime.InteropServices;

namespace Agilent.RapidControl.ControlInterfaces
{
  /// <summary>
  /// This class provides access to the direct control of RC instruments.
  ///</summary>
  [Guid("7D847E06-1F04-487f-B0E4-0FEA4321FEF0")]
  [InterfaceType(ComInterfaceType.InterfaceIsDual)]
  [ComVisible(true)]
  public interface IRCControlDeviceControl : IRCControlIFBase
  {
    /// <summary>
    /// Passes direct control information to managed models.
    /// </summary>
    /// <param name="xmlDirectInfo">XML containing direct control information (WARNING - may change later).</param>
    void DoDirectControl(string xmlDirectInfo);

    /// <summary>
    /// Passes direct control requests and responses to managed control.
    /// </summary>
    /// <param name="xmlRequest">XML containing direct control information (WARNING - may change later).</param>
    /// <param name="xmlResponse"></param>
    void DoRequestResponse(string xmlRequest, out string xmlResponse);
  }
}
