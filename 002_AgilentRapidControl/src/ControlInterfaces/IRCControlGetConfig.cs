using System;
using System.Runtime.InteropServices;

namespace Agilent.RapidControl.ControlInterfaces
{
  /// <summary>
  /// This interface provides configuration settings in order to
  /// devices can request certain configuration settings.
  /// </summary>
  [Guid("63CEFC48-5473-4831-BF8F-60E488CA3182")]
  [InterfaceType(ComInterfaceType.InterfaceIsDual)]
  [ComVisible(true)]
  public interface IRCControlGetConfig : IRCControlIFBase
  {
       /// <summary>
    /// This method calls the instrument for custom configuration.
    /// </summary>
    void GetConfigSettings(out string xmlConfig);
  }
}
