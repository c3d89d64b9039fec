/*
 * Pairs a module device ID with that module's configuration string. Both are settable strings.
 */
using System;
using System.Runtime.InteropServices;

namespace Agilent.RapidControl.DataInterfaces
{
  [Guid("F9AFEAF8-F979-4a1c-9B00-24F5B2D19F5F")]
  [InterfaceType(ComInterfaceType.InterfaceIsDual)]
  [ComVisible(true)]
  public interface IRCCombinedConfigModuleInfo
  {
    string ModuleDeviceID { get; set; }
    string ModuleConfiguration { get; set; }
  }
}
