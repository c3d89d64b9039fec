using System;
using System.Runtime.InteropServices;
using Agilent.RapidControl.DataInterfaces;

namespace Agilent.RapidControl.ControlInterfaces
{
    /// <summary>
    /// This class provides information on the injection, as well as a sample identifier (for barcode information).    
    /// </summary>
  [Guid("AD12EEC9-57F9-4f55-8BBD-D302543E96CD")]
  [InterfaceType(ComInterfaceType.InterfaceIsDual)]
  [ComVisible(true)]
  public interface IRCControlInjectionInfo : IRCControlIFBase 
  {
      /// <summary>
      /// This method presents an injection information class which is preset (overwrites current settings; instrument settings usually e.g. from HMI)
      /// </summary>
      /// <param name="injectInfo"></param>
      void PresetInjectionInfo(IRCInjectionInfo injectInfo);

      /// <summary>
      /// This method checks wether preset information is complete, true if complete.
      /// </summary>
      /// <returns></returns>
      bool IsPresetInjectionInfoComplete();
  }
}
